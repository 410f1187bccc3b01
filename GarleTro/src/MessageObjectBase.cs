using UnityEngine;
using System.Collections;

/*
 * MessageObjectBase is base class for user message objects!
 * Derive off of it, and you can create user callable events!
 */

public class MessageObjectBase : MonoBehaviour
{    
    protected MessageInfo messageInfo = null;
    public bool messageLoaded = false;
    public bool isMessageBeingRemoved = false;
	
    public MessageInfo MessageInfo { get {return messageInfo;} }
    public bool MessageLoaded { get { return messageLoaded; } }
    public bool IsMessageBeingRemoved { get { return isMessageBeingRemoved; } }

        
    public void SetMessageInfo(MessageInfo info)
    {
        messageInfo = info;
    }
    
    public virtual void StartLoadingMessageData() { }
    
    // Tells the MessageUpdate Queue that this message object is ready to be displayed
    public virtual void SendMessageToDisplayAfterDelay() { }


    // Channels message visuals on the screen here! (only called if this object is selected to be the next message to be displayed)
    public void InitMessageVisuals()
    {
        // Must run after SetMessageInfo, since every step below dereferences messageInfo and its
        // Metadata.
        DebugDisplay.AddDebugText("USERMESSAGEOBJECTBASE - InitMessage()");

        // Reset flag here in case messages have been used before and have unloaded their data
        messageLoaded = false;

        // Set some MessageInfo data based upon visuals
        messageInfo.Priority = (MessagePriorityLevel)JSONObject.LookupInt(messageInfo.Metadata, "priority");
        messageInfo.Width = JSONObject.LookupInt(messageInfo.Metadata, "width");
        messageInfo.Height = JSONObject.LookupInt(messageInfo.Metadata, "height");
        // Centers the popup on screen. For example, a 1024 wide screen and a 400 wide message give
        // XPos = 512 - 200 = 312.
        messageInfo.XPos = (CameraManager.ScreenWidth / 2.0f) - (messageInfo.Width / 2.0f);
        // Vertical center is shifted by ScreenVOffset. For example, a 768 high screen, offset 20
        // and height 300 give 384 + 20 - 150 = 254.
        messageInfo.YPos = (CameraManager.ScreenHeight / 2.0f) + CameraManager.ScreenVOffset - (messageInfo.Height / 2.0f);
        isMessageBeingRemoved = false;
    }

    // Draw normal message
    public virtual void DrawMessage() { }

    // Draw small message (called every frame when messages are off screen)
    public virtual void DrawSmallMessage() { }


    /// <summary>
    /// Tells both managers the message is active, and throws if messageInfo was never set.
    /// </summary>
    public virtual void OnStart() 
    {
        DebugDisplay.AddDebugText("UserMessageObjectBase - OnStart");
        MessageManager.MessageActivated(messageInfo.ID);
        GUIStateManager.MessageActivated(messageInfo.ID);
    }

    /// <summary>
    /// Unlike OnStart, this tolerates a missing messageInfo and only logs it.
    /// </summary>
    public virtual void OnRemoval() 
    {
        PelranoLog.Ben("UserMessageObjectBase - OnRemoval");
        if (messageInfo != null)
        {
            // The display queue is only asked to drop the message when it reports a ready current
            // message. Completion and GUI removal run either way.
            if (MessageDisplayManager.isCurrentUserMessageReady)
            {
                MessageDisplayManager.RemoveMessage(messageInfo.ID);
            }
            MessageManager.MessageCompleted(messageInfo.ID);
            GUIStateManager.MessageRemoved(messageInfo.ID);
        }
        else
        {
            PelranoLog.Ben("MessageObjectbase OnRemoval - MESSAGE INFO == NULL!!");
        }
    }

    public virtual void OnAutoFade() { }

    public virtual void OnClick() { }

    // Is the following message object equal to the new message object?
    public bool IsEqual(MessageObjectBase new_message)
    {
        // Keep this this simple at the moment - Title needs more focus, descriptions often get updated while messages are displayed
        if ((string.Equals(new_message.messageInfo.Title,this.messageInfo.Title)) &&
            (string.Equals(new_message.messageInfo.Description,this.messageInfo.Description)) &&
            (new_message.messageInfo.ID == this.messageInfo.ID))
        {
            // Matches only when ID, title and description all agree. string.Equals treats two
            // nulls as equal.
            return true;
        }
        return false;
    }
}

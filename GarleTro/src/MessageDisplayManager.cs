/*
 * Holds user messages in three static lists (loading, active and completed) and shows one at a
 * time with a fade. AddMessage parks unloaded messages in the loading list, and
 * AddLoadedMessagesToActiveMessageArray moves loaded ones into the active list. UpdateMessages,
 * run each frame, picks the highest priority loaded active message, fades it in, and once it has
 * faded out calls its OnRemoval hook. RemoveMessage then takes the current message out of the
 * active list and records it as completed, so that object never enters the active list again.
 * InitOnAwake must run first: until then the lists are null and UpdateMessages does nothing.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 1591
/// <summary>
/// Static queue that shows one user message at a time, fading it in and out, choosing the highest
/// priority loaded message.
/// </summary>
public class MessageDisplayManager
{
    public static List<MessageObjectBase> activeUserMessageArray;
    public static List<MessageObjectBase> loadingUserMessageArray;
    public static List<MessageObjectBase> completedUserMessageArray;

    public static MessageObjectBase currentUserMessageObject;
    public static bool isCurrentUserMessageReady;

    public static bool isMessageDisplayManagerActive;

    public static bool messageIsFadingOut;
    public static bool messageIsFadingIn;
    public static bool messageIsFadedOut;
    public static bool messageIsFadedIn;
    public static bool forceMessageFadingOut;

    public static float messageNormalAlpha;
    public static float messageFadeRate;
    /// <summary>
    /// Running fade level from 0 to 1, shared by fade-in and fade-out. messageCurrentAlpha copies
    /// it at the start of each step, so the drawn alpha lags one step behind until a fade ends and
    /// both are clamped together.
    /// </summary>
    public static float messageFadeValue;
    public static float messageCurrentAlpha;

    public static void InitOnAwake()
    {   
        DebugDisplay.AddDebugText("USER MESSAGE MANAGER AWAKE");

        activeUserMessageArray = new List<MessageObjectBase>();
        loadingUserMessageArray = new List<MessageObjectBase>();
        completedUserMessageArray = new List<MessageObjectBase>();

        currentUserMessageObject = null;

        isCurrentUserMessageReady = false;

        // The rate is in alpha per second. With a 0.1 second frame, each fade step moves the level
        // by 0.09.
        messageFadeRate = 0.9f;
        messageFadeValue = 0;
        messageCurrentAlpha = 0;

        messageIsFadedOut = false;
        messageIsFadingOut = false; 
        messageIsFadingIn = false;
        messageIsFadedIn = false;
        forceMessageFadingOut = false;

        isMessageDisplayManagerActive = false;

        // The direct call records the three sizes now, and TrackArray schedules MemoryManager's
        // report. The delegate added next refreshes the sizes just before each report.
        MemoryUsageLogging();
        MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
    }

    private static void MemoryUsageLogging()
    {
        MemoryManager.TrackArray("MessageDisplayManager.activeUserMessageArray", activeUserMessageArray.Capacity, activeUserMessageArray.Count);
        MemoryManager.TrackArray("MessageDisplayManager.loadingUserMessageArray", loadingUserMessageArray.Capacity, loadingUserMessageArray.Count);
        MemoryManager.TrackArray("MessageDisplayManager.completedUserMessageArray", completedUserMessageArray.Capacity, completedUserMessageArray.Count);
    }

    /// <summary>
    /// Called each frame; picks a message when none is current and advances the fade state.
    /// </summary>
    public static void UpdateMessages()
    {
        // Guards calls made before InitOnAwake, while the lists are still null.
        if(activeUserMessageArray == null)
        {
            return;
        }

        // With an empty active list nothing advances, not even a fade already running.
        if(activeUserMessageArray.Count > 0)
        {
            if(currentUserMessageObject == null)
            {
                AssignAndShowCurrentMessage();
            }

            // Fade-out is tested first, so if both fade flags are set the message fades out.
            if(messageIsFadingOut)
            {
                FadeCurrentMessageOut();
            }
            else if(messageIsFadingIn)
            {
                FadeCurrentMessageIn(); 
            }
            else if(messageIsFadedOut)
            {
                // Once faded out, the message's OnRemoval is called every frame until
                // RemoveMessage clears the current message.
                if(currentUserMessageObject != null)
                {
                    currentUserMessageObject.OnRemoval();
                }
            }
        }
    }

    public static void ActivateMessageDisplayManager()
    {
        DebugDisplay.AddDebugText("ACTIVATE USER MESSAGE MANAGER");
        isMessageDisplayManagerActive = true;
    }

    public static void DisplayMessage(MessageObjectBase new_message)
    {
        DebugDisplay.AddDebugText("USERMESSAGEMANAGER - NEW MESSAGE RECEIVED");

        AddMessage(new_message);
    }

    /// <summary>
    /// An unloaded message already in the loading list skips the first branch and goes through the
    /// same checks as a loaded one. It can therefore enter the active list early, but
    /// AssignAndShowCurrentMessage skips it until messageLoaded is true.
    /// </summary>
    public static void AddMessage(MessageObjectBase new_message)
    {
        // Unloaded messages are parked in the loading list and moved across by
        // AddLoadedMessagesToActiveMessageArray.
        if(!new_message.messageLoaded && !loadingUserMessageArray.Contains(new_message))
        {
            DebugDisplay.AddDebugText("ADD TO LOADING MESSAGE ARRAY");
            loadingUserMessageArray.Add(new_message);
            return;
        }
        else if(currentUserMessageObject == null && !activeUserMessageArray.Contains(new_message) && !completedUserMessageArray.Contains(new_message))
        {
            // With no current message the message is added once it is neither active nor completed.
            activeUserMessageArray.Add(new_message);
        }
        else
        {
            if(activeUserMessageArray.Contains(new_message))
            {
            	DebugDisplay.AddDebugText("USERMESSAGEMANAGER - adding same message - bail");
            	return;
            }
            else if(completedUserMessageArray.Contains(new_message))
            {
                DebugDisplay.AddDebugText("USERMESSAGEMANAGER - adding same message as previously completed message - bail");
                return;
            }
            else 
            {
                // With a current message set but an empty active list, the new message is not
                // added.
                if(activeUserMessageArray.Count > 0)
                {
                    // Duplicates are caught by IsEqual as well as by reference. The check against
                    // the visible current message only logs and does not change where the new
                    // message goes.
                    foreach(MessageObjectBase msg_object in activeUserMessageArray)
                    {
                        if(new_message.IsEqual(msg_object))
                        {
                            DebugDisplay.AddDebugText("USERMESSAGEMANAGER - adding same message - bail - ISEQUAL CHECK WORKS!");
                            return;
                        }
                        else if(messageCurrentAlpha > 0 && msg_object.IsEqual(currentUserMessageObject))
                        {
                            DebugDisplay.AddDebugText("CURRENT USER MESSAGE VISIBLE - DONT RE-PRIORITIZE");
                        }
                    }

                    DebugDisplay.AddDebugText("Added new message to end of array");
                    // Order in the list only breaks priority ties, since
                    // AssignAndShowCurrentMessage keeps the first of equal priorities.
                    activeUserMessageArray.Add(new_message);
                }
            }
        }
    }

    /// <summary>
    /// Moves at most one loaded message per call; Remove with null does nothing when none is found.
    /// </summary>
    public static void AddLoadedMessagesToActiveMessageArray()
    {
        MessageObjectBase temp_message = null;
        foreach(MessageObjectBase msg_object in loadingUserMessageArray)
        {
            if(msg_object.messageLoaded)
            {
                DebugDisplay.AddDebugText("LOADED MESSAGE FOUND - ADDING TO ARRAY");
                temp_message = msg_object;
                // For a loaded message AddMessage leaves the loading list alone, so this
                // enumeration stays valid; the removal itself waits until after the loop.
                AddMessage(msg_object);
                break;
            } 
        }

        loadingUserMessageArray.Remove(temp_message);
    }

    public static void AssignAndShowCurrentMessage()
    {
        DebugDisplay.AddDebugText("USERMESSAGEMANAGER - NEW MESSAGE FOUND IN ARRAY");

        MessageObjectBase ready_msg = null;
        // Unloaded messages are skipped, and the strict comparison keeps the earlier of equal
        // priorities. For example, priorities 2, 5, 5 pick the first 5.
        foreach(MessageObjectBase msg_object in activeUserMessageArray)
        {
            if(!msg_object.messageLoaded)
            {
                DebugDisplay.AddDebugText("NEW MESSAGE FOUND - NOT LOADED YET!");
            }
            else if(ready_msg == null)
            {
                ready_msg = msg_object;
            }
            else if(msg_object.MessageInfo.Priority > ready_msg.MessageInfo.Priority)
            {
                ready_msg = msg_object;
            }
        }

        // No new message is picked while a fade-in is still running.
        if(ready_msg != null && !messageIsFadingIn)
        {
            currentUserMessageObject = ready_msg;
            isCurrentUserMessageReady = true;
            messageIsFadingIn = true;
            // OnStart runs once per selection, because a set current message stops UpdateMessages
            // from calling this method until RemoveMessage clears it.
            currentUserMessageObject.OnStart();
        }
    }

    public static float GetEventStreamObjectAlpha()
    {
        // The alpha, from 0 to 1, to draw the current message with.
        return messageCurrentAlpha;
    }

    public static void FadeCurrentMessageIn()
    {
        messageIsFadingIn = true;
        messageCurrentAlpha = messageFadeValue;

        // At a rate of 0.9 per second a full fade takes about 1.1 seconds.
        messageFadeValue += messageFadeRate * Time.deltaTime;

        // Clamps at exactly 1 and hands over to messageIsFadedIn. After that UpdateMessages does
        // nothing more for this message until a fade-out starts.
        if (messageFadeValue >= 1.0f)
        {
            messageFadeValue = 1.0f;
            messageCurrentAlpha = 1.0f;
            messageIsFadingIn = false;
            messageIsFadedIn = true;
        }
    }

    public static void FadeCurrentMessageOut()
    {
        messageIsFadingOut = true;
        // Fading out starts from the current fade value, so an interrupted fade-in reverses
        // smoothly.
        messageCurrentAlpha = messageFadeValue; // set alpha value to alpha out from previous alpha fade
        
        messageFadeValue -= messageFadeRate * Time.deltaTime;

        // The test is strict, so a level landing exactly on 0 takes one more step before the fade
        // ends.
        if (messageFadeValue < 0.0f)
        {   
            messageFadeValue = 0.0f;
            messageCurrentAlpha = 0.0f;
            messageIsFadingOut = false;
            messageIsFadedOut = true;
        }
    }

    public static void DrawUserMessage()
    {
        //draws actual message contents being displayed
        currentUserMessageObject.DrawMessage();
    }

    public static void MessageClick()
    {
        // Like DrawUserMessage, this needs a current message to be set.
        currentUserMessageObject.OnClick();
    }

    public static void RemoveMessage(int message_id)
    {
        PelranoLog.Ben("USERMESSAGEMANAGER - REMOVE MESSAGE");

        // Only the current message can be removed, matched by MessageInfo.ID. Any other ID, or an
        // empty active list, leaves every list and flag unchanged.
        if (currentUserMessageObject == null)
        {
            PelranoLog.Ben("USERMESSAGEMANAGER - currentUserMessageObject == NULL");
        }
        else if (currentUserMessageObject.MessageInfo.ID != message_id || activeUserMessageArray.Count == 0)
        {
            PelranoLog.Ben("MessageDisplaymanager - Attempting to hide unassociated message - bail");
        }
        else 
        {
            // Removes every copy, since the same object may have been added more than once.
            while(activeUserMessageArray.Remove(currentUserMessageObject))
            {
                PelranoLog.Ben("USERMESSAGEMANAGER - REMOVE MESSAGE++");
            }

            MessageObjectBase msg = currentUserMessageObject;
            // Recording it as completed makes later AddMessage calls with the same object bail.
            completedUserMessageArray.Add(msg);

            // Clearing the current message lets the next UpdateMessages pick a new one. After a
            // full fade-out messageFadeValue is already 0, so the next fade-in starts from
            // transparent.
            currentUserMessageObject = null;
            messageIsFadedOut = false;
            isCurrentUserMessageReady = false;
            forceMessageFadingOut = false;
        }
    }
}

/*
 * Shows a centred welcome picture loaded from the metadata's icon-url. It closes three seconds
 * after it starts or on a click, and starts the guest login flow when the current user is a guest.
 * StartLoadingMessageData makes an outer group 10 px larger than the message on every side and
 * moves the message inside it. MessageTextureLoaded then marks the message Loaded and queues it
 * for display.
 */
using UnityEngine;

public class MOFirstDiveIn : MessageObjectBase
{
	private float	group1Width;
	private float	group1Height;
	private float	group1XPos;
	private float	group1YPos;
	private float	group1Buffer;
		
	public Texture2D  iconImg;

    public override void StartLoadingMessageData()
    {
		InitMessageVisuals();	
	
		string iconURL = JSONObject.Lookup(messageInfo.Metadata, "icon-url");

		group1Buffer			= 10;
		
		group1Width				= messageInfo.Width + group1Buffer*2;
		group1Height			= messageInfo.Height + group1Buffer*2;
		// For example, a 400 x 300 message gives a 420 x 320 group, centred on the screen, with
		// the picture at (10, 10) inside it.
		group1XPos				= CameraManager.ScreenWidth/2 - group1Width/2;
		group1YPos				= CameraManager.ScreenHeight/2 - group1Height/2;
		
		messageInfo.XPos		= group1Buffer;
		messageInfo.YPos		= group1Buffer;
		
		NetworkManager.Singleton.LoadTextureObject(iconURL, MessageTextureLoaded);
    }
	
    public void MessageTextureLoaded(Texture2D bg_texture)
    {
        // A texture left from an earlier load is destroyed before it is replaced.
        if (iconImg != null) {
            GameObject.DestroyImmediate(iconImg);
        }

        iconImg = bg_texture;
		
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
		
		MessageManager.SendMessageToDisplay(messageInfo.ID);
    }
	
	public override void OnStart()
    {
		base.OnStart();
		
		// Auto-closes after three seconds by calling OnClick.
		GUIGraffitiManager.ExecuteFuncAfterDelay(3.0f, OnClick );
    }
	
	public override void OnClick()
    {
		// isMessageBeingRemoved makes the fade and the guest login run only once, even if both the
		// timer and a click call OnClick.
		if(!isMessageBeingRemoved){
			isMessageBeingRemoved = true;
			MessageDisplayManager.FadeCurrentMessageOut();

			if( UserManager.MyUser.isGuest )
			{
				MessageManager.GuestLoginOnDive();
			}
		}else{
			DebugDisplay.AddDebugText("WELCOME MESSAGE ALREADY BEING REMOVED!");
		}
    }

    public override void OnRemoval()
    {
        base.OnRemoval();
    }
	
	public override void DrawMessage()
	{		
		GUI.BeginGroup(new Rect(group1XPos, group1YPos, group1Width, group1Height));
		
		GUI.Label (new Rect(0f, 0f, group1Width, group1Height), new GUIContent("", "NO HOVER"), "notificationBorder");
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
		}
				
        GUI.DrawTexture(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height), iconImg);
		
		GUI.Label(new Rect(0, 0, group1Width, messageInfo.YPos + messageInfo.Height + 10),new GUIContent("Dive in and explore the world's first Social Digital Ocean", "NO HOVER"), "txt-title");
		
		
        // An invisible button covering a message-sized area from the group's top-left corner turns
        // a click there into OnClick.
        if (GUI.Button(new Rect(0,0,messageInfo.Width, messageInfo.Height), string.Empty, GUIStyle.none)) {
            OnClick();
        }
		
		GUIMasterManager.DrawTooltipForGroup();
		
		GUI.EndGroup();
	}
}

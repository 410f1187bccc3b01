/*
 * Shows a login-success notice with a title, the profile image and the user's nickname. On load it
 * marks itself loaded, closes any open login or signup web view, and sends itself straight to
 * display. It fades out on click or after 5 seconds. On removal it prompts the user to purchase.
 */
using UnityEngine;

public class MOLoginSuccess : MessageObjectBase
{
    public float iconWidth;
    public float iconHeight;
    public float iconXPos;

    public MOLoginSuccess()
    {
    }

    public override void StartLoadingMessageData()
    {
        InitMessageVisuals();

        DebugDisplay.AddDebugText("UMLoginSuccess - CreateLoginMessageSuccess");

        iconWidth = 100f;
        iconHeight = 100f;
        // Centers the 100-wide icon: for a Width of 300, iconXPos is 150 - 50 = 100.
        iconXPos = messageInfo.Width / 2 - iconWidth / 2;

        DebugDisplay.AddDebugText("CREATE LOGIN MESSAGE GOOOOOOOOOO");

        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;

        //when we load mologinuccesss message - check to see if either the login or signup panel is up
        if (GUIStateManager.isLoginPanelVisible || GUIStateManager.isSignupPanelVisible)
        {
            // Closes the web view when either the login or the signup panel is visible.
            GUIStateManager.CloseWebkitView();
        }
		
		if(GUIStateManager.holdPhotoPanelOpenForLogin)
		{
			// While the photo panel is held open for login, the message sits 20 below the floating
			// panel instead of at its default YPos.
			messageInfo.YPos = GUIFloatingPanel.panelYPos + GUIFloatingPanel.panelHeight + 20f;
		}

        MessageManager.SendMessageToDisplay(messageInfo.ID);
    }

    public override void DrawMessage()
    {
        float titleXPos = 0f;
        float titleYPos = 5f;
        float titleWidth = messageInfo.Width;
        float titleHeight = 30f;

        float avatar_y_pos = titleYPos + titleHeight + 15f;

        float textXPos = 0f;
        // The avatar sits at 5 + 30 + 15 = 50 and the nickname at 50 + 100 + 15 = 165.
        float textYPos = avatar_y_pos + iconHeight + 15f;
        float textWidth = messageInfo.Width;
        float textHeight = 20f;

        GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));

        //Draw Background
        GUI.Label(new Rect(0, 0, messageInfo.Width, messageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");
        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
        }

        GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), new GUIContent(messageInfo.Title), "txt-title");

        GUI.DrawTexture(new Rect(iconXPos, avatar_y_pos, iconWidth, iconHeight), GUIPersonalPanel.GetProfileImage());

        GUI.Label(new Rect(textXPos, textYPos, textWidth, textHeight), new GUIContent(UserManager.MyUser.nickname), "txt-username");

		if(GUI.Button(new Rect(0, 0, messageInfo.Width, messageInfo.Height), string.Empty, GUIStyle.none))
        {
            OnClick();
        }

        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "Store");
        }

        GUIMasterManager.DrawTooltipForGroup();
        GUI.EndGroup();
    }

    public override void OnStart()
    {
        base.OnStart();
        // Starting the message also closes the login/signup view, and after 5 seconds base.OnClick
        // dismisses it.
        GUIStateManager.CloseLoginSignupView();
        GUIGraffitiManager.ExecuteFuncAfterDelay(5f, base.OnClick);
    }

    public override void OnClick()
    {
        // isMessageBeingRemoved keeps repeated clicks from starting a second fade-out.
        if (!isMessageBeingRemoved)
        {
            DebugDisplay.AddDebugText("CLICKED ON A LOGIN SUCCESS MESSAGE");
            isMessageBeingRemoved = true;
            MessageDisplayManager.FadeCurrentMessageOut();
        }
        else
        {
            DebugDisplay.AddDebugText("LOGIN SUCCESS ALREADY BEING REMOVED!");
        }
    }

    public override void OnRemoval()
    {
        DebugDisplay.AddDebugText("LOGIN SUCCESS MESSAGE REMOVED!");
        // The purchase prompt is requested before base removal runs.
        MessageManager.PromptUserToPurchase();
        base.OnRemoval();
    }
}

/*
 * Prompts a registered user to buy when they own no items. It loads at once but waits a delay of
 * 60 before display, and at that point shows only if the user is not a guest and owns zero items;
 * otherwise it fails and is removed. The OK button fades it out and opens the store, and it
 * dismisses itself after 120.
 */
using UnityEngine;

public class MOPurchasePrompt : MOTextOnly
{
    public MOPurchasePrompt()
    {
    }

    public override void StartLoadingMessageData()
    {
        // Get message data ready.
        InitMessageVisuals();

        PelranoLog.Ben("MOPurchasePrompt - Load message success");

        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;

        PelranoLog.Ben("MOPurchasePrompt - START LOADING MESSAGE AFTER DELAY");
		// Nothing is shown now; MessageManager is asked, by mission type, to restart this message
		// after the delay.
		GUIGraffitiManager.ExecuteFuncAfterDelayWithString(60f, messageInfo.MissionType, MessageManager.StartMessageAfterDelay);
    }

    public override void SendMessageToDisplayAfterDelay()
    {
        // Rechecked at display time, because the user may have bought an item during the delay.
        if (!UserManager.Singleton.myUserData.isGuest && DatabaseManager.GetTotalOwnedItems() == 0)
        {
            PelranoLog.Ben("MOPurchasePrompt - SEND MESSAGE TO DISPLAY");
            MessageManager.SendMessageToDisplay(messageInfo.ID);
        }
        else
        {
            PelranoLog.Ben("MOPurchasePrompt - NO LONGER GUEST && GET TOTAL OWNED > 0 - DO NOT SHOW REGISTERED MESSAGE");
            messageInfo.Status = MessageStatus.Failed;
            base.OnRemoval();
        }
    }

    public override void DrawMessage()
    {
        base.DrawMessage();
        DrawButtons();
        DrawTooltips();
    }

    public override void DrawButtons()
    {
        if (GUI.Button(new Rect(ok_btn_x_origin, ok_btn_y_origin, btnWidth, btnHeight), new GUIContent(string.Empty, "NO HOVER"), "ok"))
        {
			// Forces the fade-out, removes the message and opens the store in one click.
			MessageDisplayManager.forceMessageFadingOut = true;
            OnClick();
            GUIStateManager.OpenStore();
        }
		
		if(!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(ok_btn_x_origin, ok_btn_y_origin + btnHeight, btnWidth, "NO HOVER");
		}
    }

    public override void OnStart()
    {
        base.OnStart();
        PelranoLog.Ben("PURCHASE AUTOFADE ENGAGE!");
        // After 120, base.OnClick dismisses the prompt if it is still up.
        GUIGraffitiManager.ExecuteFuncAfterDelay(120f, base.OnClick);
    }

    public override void OnClick()
    {
        base.OnClick();
    }

    public override void OnRemoval()
    {
        base.OnRemoval();
    }
}

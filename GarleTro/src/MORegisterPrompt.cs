/*
 * Shows a sign-up prompt to guest users, using the text-only message layout. Loading marks the
 * message Loaded at once and asks MessageManager to start it after 5 seconds.
 * SendMessageToDisplayAfterDelay displays it only for a guest while no tutorial is active;
 * otherwise it fails and removes it. Once started, a 120-second timer clicks it away, and it is
 * drawn only while the user is still a guest.
 */
using UnityEngine;

public class MORegisterPrompt : MOTextOnly {
    public MORegisterPrompt() {
    }

    public override void StartLoadingMessageData() {
        InitMessageVisuals();
        PelranoLog.Ben("MORegisterPrompt - Load message success");
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
        PelranoLog.Ben("MORegisterPrompt - START LOADING MESSAGE AFTER DELAY");
        // The MissionType string is what gets handed to MessageManager.StartMessageAfterDelay when
        // the 5-second delay ends.
        GUIGraffitiManager.ExecuteFuncAfterDelayWithString(5f, messageInfo.MissionType, new GUIGraffitiManager.DelayedFunctionWithString(MessageManager.StartMessageAfterDelay));
    }

    public override void SendMessageToDisplayAfterDelay() {
        if (UserManager.Singleton.myUserData.isGuest && !GUIStateManager.isTutorialActive) {
            PelranoLog.Ben("MORegisterPrompt - SEND MESSAGE TO DISPLAY");
            MessageManager.SendMessageToDisplay(messageInfo.ID);
        }
        else {
            PelranoLog.Ben("MORegisterPrompt - DO NOT SHOW MESSAGE");
            PelranoLog.Ben("MORegisterPrompt - DO NOT SHOW MESSAGE");
            PelranoLog.Ben("MORegisterPrompt - DO NOT SHOW MESSAGE");
            // Marked Failed before removal so the prompt is not shown to a registered user or over
            // the tutorial.
            messageInfo.Status = MessageStatus.Failed;
            base.OnRemoval();
        }
    }

    public override void DrawMessage() {
        // base.DrawMessage opens a GUI group that DrawTooltips closes, so all three calls are
        // skipped together for a non-guest.
        if (UserManager.Singleton.myUserData.isGuest) {
            base.DrawMessage();
            DrawButtons();
            DrawTooltips();
        }
    }

    public override void DrawButtons() {
        float signupHeight = btnHeight;
        float signupWidth = 124f;
        // The two buttons sit either side of the centre with a 40 px gap. For Width 400 the
        // sign-up button spans 56 to 180 and the later button 220 to 313, both at Height minus
        // btnHeight (51) minus 20.
        float xPos = ((messageInfo.Width / 2f) - signupWidth) - 20f;
        float frameHeight = (messageInfo.Height - btnHeight) - 20f;
        float laterHeight = btnHeight;
        float width = 93f;
        float frameWidth = (messageInfo.Width / 2f) + 20f;
        float laterYPos = frameHeight;
        if (GUI.Button(new Rect(xPos, frameHeight, signupWidth, signupHeight), new GUIContent(string.Empty, "NO HOVER"), "signup-lg")) {
            MessageDisplayManager.forceMessageFadingOut = true;
            OnClick();
            GUIStateManager.OpenSignUp();
        }
        if (!GUIMasterManager.IsTooltipSetup()) {
            GUIMasterManager.SetupToolTip(xPos, (frameHeight + signupHeight), signupWidth, "NO HOVER");
        }
        if (GUI.Button(new Rect(frameWidth, laterYPos, width, laterHeight), new GUIContent(string.Empty, "NO HOVER"), "later-lg")) {
            OnClick();
        }
        if (!GUIMasterManager.IsTooltipSetup()) {
            GUIMasterManager.SetupToolTip(frameWidth, (laterYPos + laterHeight), width, "NO HOVER");
        }
    }

    public override void OnStart() {
        base.OnStart();
        PelranoLog.Ben("REGISTER AUTOFADE ENGAGE!");
        // Auto-dismiss after two minutes; MOTextOnly.OnClick ignores this call if the user already
        // clicked, because isMessageBeingRemoved is then set.
        GUIGraffitiManager.ExecuteFuncAfterDelay(120f, new GUIGraffitiManager.DelayedFunction(OnClick));
    }

    public override void OnClick() {
        base.OnClick();
    }

    public override void OnRemoval() {
        base.OnRemoval();
    }
}

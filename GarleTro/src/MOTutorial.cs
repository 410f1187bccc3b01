/*
 * Runs a first-run tutorial as a message by chaining onboarding panels through their destroyed
 * events. At load it picks one of three chains from click-tutorial availability, points, owned
 * items and credits, and adds the Facebook connect prompt to the static start event. OnStart fires
 * that event, which opens the first panel; each destroyed panel then opens the next. Closing the
 * done prompt calls OnRemoval, which completes the message, fades the GUI back in and unhooks the
 * chain recorded by the two flags. OnStart runs at once if the player has already dived in, and
 * otherwise from the first dive-in event.
 */
using System;

/// <summary>
/// These three delegate types back the static events fired at load, at start and at removal.
/// </summary>
public delegate void TutorialLoadDelegate();
public delegate void TutorialStartDelegate();
public delegate void TutorialFinishDelegate();

/// <summary>
/// First-run tutorial that chains the onboarding panels through their destroyed events; the chain
/// chosen at load must be unhooked at removal.
/// </summary>
public class MOTutorial : MessageObjectBase {
    /// <summary>
    /// Static, so handlers on these events are shared by every MOTutorial instance and persist
    /// between tutorials unless removed.
    /// </summary>
    public static TutorialLoadDelegate TutorialLoad;
    public static TutorialStartDelegate TutorialStart;
    public static TutorialFinishDelegate TutorialFinish;
    /// <summary>
    /// Set at load to record the chain that was hooked: signup for the fresh-player chain, store
    /// for the purchase chain, neither for the post-guest chain. OnRemoval tests them in the same
    /// order.
    /// </summary>
    private bool tutorial_start_signup;
    private bool tutorial_start_store;

    public MOTutorial() {
    }

    public override void StartLoadingMessageData() {
        PelranoLog.Ben("MOTutorial - CreateLoginMessageSuccess");
        if (TutorialLoad != null) {
            TutorialLoad();
        }
        // Adding the Facebook prompt to the static start event means every tutorial start opens it
        // first; it is taken off again in OnRemoval.
        TutorialStart = (TutorialStartDelegate)Delegate.Combine(TutorialStart, new TutorialStartDelegate(GUIFacebookConnectPrompt.StartDrawingFacebookConnectPrompt));
        // Hooked only before the first dive-in; in that case the direct OnStart call at the end of
        // loading is skipped, so OnStart runs once either way.
        if (!AppBase.doveIn) {
            ElneDexApp.FirstDiveInStart += new FirstDiveInStartDelegate(OnStart);
        }
        // Fresh players with 30 points or fewer get the full chain: connect, profile, invite,
        // collect, click tutorial, store, then the done prompt.
        if (MessageManager.IsClickTutorialAvailable() && UserManager.MyUser.points <= 30) {
            tutorial_start_signup = true;
            PelranoLog.Ben("MOTutorial - StartTutorialLoadingMessage - INITIAL USER SIGNUP LOGIC");
            Metrics.Report(new string[] { "Tutorial-FUE1", "Registered - Start", "Fresh Divein" });
            // Each handler opens the next panel when the previous one is destroyed; OnRemoval
            // removes these same pairs when tutorial_start_signup is set.
            GUIFacebookConnectPrompt.Singleton.GUIFacebookConnectPromptDestroyed += new GUIFacebookConnectPromptDestroyedDelegate(GUIUpdateUserInfoPanel.StartDrawingUserPanel);
            GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed += new UpdateUserInfoPanelDestroyedDelegate(GUIInvitePanel.StartDrawingInvitePanel);
            GUIInvitePanel.Singleton.InvitePanelDestroyed += new InvitePanelDestroyedDelegate(GUICollectPrompt.StartDrawingCollectPrompt);
            // The click tutorial starts when the collect prompt closes, and its completion opens
            // the store prompt.
            GUICollectPrompt.Singleton.GUICollectPromptDestroyed += new GUICollectPromptDestroyedDelegate(MessageManager.StartClickTutorial);
            MOClickTutorial.ClickPromptCompleted += new ClickPromptCompletedDelegate(GUITutorialStorePrompt.StartDrawingTutorialStorePrompt);
            // The ownership moment leads to the done prompt through DelayTutorialDonePrompt, and
            // closing the done prompt ends this message.
            GUIGraffitiManager.Singleton.OwnershipMomentComplete += new OwnershipMomentCompleteDelegate(DelayTutorialDonePrompt);
            GUITutorialDonePrompt.Singleton.GUITutorialDonePromptDestroyed += new GUITutorialDonePromptDestroyedDelegate(OnRemoval);
        }
        else if ((DatabaseManager.ownedItems.Count < 4) && (UserManager.MyUser.credits > 0)) {
            // Example: a player past 30 points who owns 3 items and has 1 credit reaches this
            // branch; with 4 items or 0 credits the post-guest chain is used instead.
            tutorial_start_store = true;
            Metrics.Report(new string[] { "Tutorial-FUE1", "Registered - Start", "ClickTutorialComplete" });
            PelranoLog.Ben("MOTutorial - StartTutorialLoadingMessage - CLICK TUTORIAL FINISHED - PURCHASE NOT COMPLETE");
            GUIFacebookConnectPrompt.Singleton.GUIFacebookConnectPromptDestroyed += new GUIFacebookConnectPromptDestroyedDelegate(GUIUpdateUserInfoPanel.StartDrawingUserPanel);
            GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed += new UpdateUserInfoPanelDestroyedDelegate(GUIInvitePanel.StartDrawingInvitePanel);
            // In this chain the invite panel leads straight to the store prompt, skipping the
            // collect prompt and the click tutorial.
            GUIInvitePanel.Singleton.InvitePanelDestroyed += new InvitePanelDestroyedDelegate(GUITutorialStorePrompt.StartDrawingTutorialStorePrompt);
            GUIGraffitiManager.Singleton.OwnershipMomentComplete += new OwnershipMomentCompleteDelegate(DelayTutorialDonePrompt);
            GUITutorialDonePrompt.Singleton.GUITutorialDonePromptDestroyed += new GUITutorialDonePromptDestroyedDelegate(OnRemoval);
        }
        else {
            // Reached when neither earlier test holds; this chain has no store step, and the done
            // prompt opens directly when the tutorial invite prompt is destroyed.
            Metrics.Report(new string[] { "Tutorial-FUE1", "Registered - Start", "Post Guest Tutorial" });
            PelranoLog.Ben("MOTutorial - StartTutorialLoadingMessage - GUEST USER -> REGISTERED LOGIC");
            GUIFacebookConnectPrompt.Singleton.GUIFacebookConnectPromptDestroyed += new GUIFacebookConnectPromptDestroyedDelegate(GUIUpdateUserInfoPanel.StartDrawingUserPanel);
            GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed += new UpdateUserInfoPanelDestroyedDelegate(GUITutorialInvitePrompt.StartDrawingTutorialInvitePrompt);
            GUITutorialInvitePrompt.Singleton.GUITutorialInvitePromptDestroyed += new GUITutorialInvitePromptDestroyedDelegate(GUITutorialDonePrompt.StartDrawingTutorialDonePrompt);
            GUITutorialDonePrompt.Singleton.GUITutorialDonePromptDestroyed += new GUITutorialDonePromptDestroyedDelegate(OnRemoval);
        }
        // Status and the active flag are set before OnStart so the tutorial is live when the first
        // panel opens.
        GUIGraffitiManager.ExternalFadeEntireGUIOut();
        messageInfo.Status = MessageStatus.Loaded;
        PelranoLog.Ben("GUI ACTIVE TUTORIAL - ENABLE - START TUTORIAL");
        GUIStateManager.isTutorialActive = true;
        if (AppBase.doveIn) {
            OnStart();
        }
    }

    public override void DrawMessage() {
    }

    public override void OnClick() {
    }

    /// <summary>
    /// TutorialStart carries the Facebook prompt handler added at load, so invoking it opens the
    /// first panel of whichever chain was chosen.
    /// </summary>
    public override void OnStart() {
        PelranoLog.Ben("MOTutorial - OnStart");
        if (TutorialStart != null) {
            PelranoLog.Ben("MOTutorial - TUTORIAL START");
            TutorialStart();
        }
        base.OnStart();
    }

    /// <summary>
    /// Hooked only in the signup and store chains; OnRemoval takes it off with an equal delegate
    /// built on this same instance.
    /// </summary>
    public void DelayTutorialDonePrompt() {
        // The done prompt opens 2 seconds after the ownership moment ends.
        TimingManager.setTimeout(2f, () => GUITutorialDonePrompt.StartDrawingTutorialDonePrompt());
    }

    /// <summary>
    /// Reached when the done prompt is destroyed. The dive-in handler is unhooked first so a later
    /// dive-in cannot restart this tutorial; a null messageInfo only skips the completion calls,
    /// and the rest of the teardown still runs.
    /// </summary>
    public override void OnRemoval() {
        PelranoLog.Ben("MOTutorial - OnRemoval");
        ElneDexApp.FirstDiveInStart -= new FirstDiveInStartDelegate(OnStart);
        if (messageInfo != null) {
            PelranoLog.Ben("MOTutorial - COMPLETE");
            MessageManager.MessageCompleted(messageInfo.ID);
            GUIStateManager.MessageRemoved(messageInfo.ID);
        }
        else {
            PelranoLog.Ben("MOTutorial OnRemoval - MESSAGE INFO == NULL!!");
        }
        // Fired before the start handler is removed and before the GUI fades back in.
        if (TutorialFinish != null) {
            TutorialFinish();
        }
        // Removing an equal delegate takes off the handler added at load, so a later tutorial does
        // not open the prompt twice.
        TutorialStart -= new TutorialStartDelegate(GUIFacebookConnectPrompt.StartDrawingFacebookConnectPrompt);
        PelranoLog.Ben("GUI ACTIVE TUTORIAL - FALSE - STOP TUTORIAL");
        GUIGraffitiManager.ExternalFadeEntireGUIIn();
        // Cleared after the GUI fades back in, so held-back messages may show again.
        GUIStateManager.isTutorialActive = false;
        // The flags choose which chain to unhook and must match the branch taken at load, or
        // panels stay linked and reopen later.
        if (tutorial_start_signup) {
            // Each removal must name the same target and method as the matching add at load, since
            // delegate removal matches on both.
            GUIFacebookConnectPrompt.Singleton.GUIFacebookConnectPromptDestroyed -= new GUIFacebookConnectPromptDestroyedDelegate(GUIUpdateUserInfoPanel.StartDrawingUserPanel);
            GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed -= new UpdateUserInfoPanelDestroyedDelegate(GUIInvitePanel.StartDrawingInvitePanel);
            GUIInvitePanel.Singleton.InvitePanelDestroyed -= new InvitePanelDestroyedDelegate(GUICollectPrompt.StartDrawingCollectPrompt);
            GUICollectPrompt.Singleton.GUICollectPromptDestroyed -= new GUICollectPromptDestroyedDelegate(MessageManager.StartClickTutorial);
            MOClickTutorial.ClickPromptCompleted -= new ClickPromptCompletedDelegate(GUITutorialStorePrompt.StartDrawingTutorialStorePrompt);
            GUIGraffitiManager.Singleton.OwnershipMomentComplete -= new OwnershipMomentCompleteDelegate(DelayTutorialDonePrompt);
            GUITutorialDonePrompt.Singleton.GUITutorialDonePromptDestroyed -= new GUITutorialDonePromptDestroyedDelegate(OnRemoval);
        }
        else if (tutorial_start_store) {
            GUIFacebookConnectPrompt.Singleton.GUIFacebookConnectPromptDestroyed -= new GUIFacebookConnectPromptDestroyedDelegate(GUIUpdateUserInfoPanel.StartDrawingUserPanel);
            GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed -= new UpdateUserInfoPanelDestroyedDelegate(GUIInvitePanel.StartDrawingInvitePanel);
            GUIInvitePanel.Singleton.InvitePanelDestroyed -= new InvitePanelDestroyedDelegate(GUITutorialStorePrompt.StartDrawingTutorialStorePrompt);
            GUIGraffitiManager.Singleton.OwnershipMomentComplete -= new OwnershipMomentCompleteDelegate(DelayTutorialDonePrompt);
            GUITutorialDonePrompt.Singleton.GUITutorialDonePromptDestroyed -= new GUITutorialDonePromptDestroyedDelegate(OnRemoval);
        }
        else {
            // Post-guest teardown, also taken when both flags are false, matching the final else
            // branch at load.
            GUIFacebookConnectPrompt.Singleton.GUIFacebookConnectPromptDestroyed -= new GUIFacebookConnectPromptDestroyedDelegate(GUIUpdateUserInfoPanel.StartDrawingUserPanel);
            GUIUpdateUserInfoPanel.Singleton.UpdateUserInfoPanelDestroyed -= new UpdateUserInfoPanelDestroyedDelegate(GUITutorialInvitePrompt.StartDrawingTutorialInvitePrompt);
            GUITutorialInvitePrompt.Singleton.GUITutorialInvitePromptDestroyed -= new GUITutorialInvitePromptDestroyedDelegate(GUITutorialDonePrompt.StartDrawingTutorialDonePrompt);
            GUITutorialDonePrompt.Singleton.GUITutorialDonePromptDestroyed -= new GUITutorialDonePromptDestroyedDelegate(OnRemoval);
        }
    }
}

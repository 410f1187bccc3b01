/*
 * Runs the guest onboarding tutorial as a message, choosing one of three starting points from the
 * user's state: a fresh guest with no credits starts at the collect prompt, a guest with no owned
 * items starts at the store prompt, and any other guest starts at the register prompt. Each branch
 * wires GUI and manager events into a chain where finishing one prompt opens the next. Signup
 * success, closing the signup panel, leaving early, or choosing to stay a guest all end in
 * OnRemoval. OnRemoval marks the message complete, restores the GUI and removes the handlers its
 * branch added.
 */
using UnityEngine;

public delegate void GuestTutorialStartDelegate();

public class MOGuestTutorial : MessageObjectBase
{
    /// <summary>
    /// Holds the first prompt of the chosen branch; OnStart invokes it once the app has dived in.
    /// </summary>
    public GuestTutorialStartDelegate GuestTutorialStart;
	
	/// <summary>
	/// These flags record which branch StartLoadingMessageData took, so OnRemoval removes exactly
	/// the handlers that branch added; with both false, OnRemoval takes the fresh-user branch.
	/// </summary>
	bool tutorial_start_store;
	bool tutorial_start_registration;
	
	public MOGuestTutorial()
	{
	}
	
	public override void StartLoadingMessageData()
	{
        // Registered users skip the tutorial: the message is marked loaded and removed at once,
        // before any handler is added.
        if(!UserManager.MyUser.isGuest)
        {
            PelranoLog.Ben("MOGuestTutorial - StartTutorialLoadingMessage - AS REGISTERED USER - COMPLETE MISSION!!!");
            messageInfo.Status = MessageStatus.Loaded;
            OnRemoval();
            return;
        }

        // Before the first dive-in, OnStart is deferred to the FirstDiveInStart event; otherwise
        // it is called directly at the end of this method.
        if(!AppBase.doveIn)
        {
            ElneDexApp.FirstDiveInStart += OnStart;
        };

	    PelranoLog.Ben("MOGuestTutorial - CreateLoginMessageSuccess");

        // Fresh-user chain: the collect prompt draws first, its destruction starts the click
        // tutorial, and completing the click prompt opens the store prompt. The ownership moment
        // leads to the register prompt, and choosing signup draws the signup panel.
        if(MessageManager.IsClickTutorialAvailable() && UserManager.MyUser.credits <= 0)
        {
            PelranoLog.Ben("MOGuestTutorial - FRESH USER");
            Metrics.Report("Tutorial-FUE1", "Guest - Start", "Fresh User");

			GuestTutorialStart += GUICollectPrompt.StartDrawingCollectPrompt;

            GUICollectPrompt.Singleton.GUICollectPromptDestroyed += MessageManager.StartClickTutorial;
            MOClickTutorial.ClickPromptCompleted += GUITutorialStorePrompt.StartDrawingTutorialStorePrompt;
            GUIGraffitiManager.Singleton.OwnershipMomentComplete += TutorialOwnershipMomentComplete;
            GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptSignupChosen += DrawSignupPanel;
            MessageManager.Singleton.NewAccountLoginComplete += NewAccountLoginComplete;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelForTutorialDestroyed += SignupAttemptAndGuestChosen;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly += SignupAttemptAndGuestChosen;
            GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptGuestChosen += SignupAttemptAndGuestChosen;
            
        }
        else if(DatabaseManager.ownedItems.Count <= 0)
        {
            tutorial_start_store = true;
            Metrics.Report("Tutorial-FUE1", "Guest - Start", "ClickTutorialComplete");
            
			GuestTutorialStart += GUITutorialStorePrompt.StartDrawingTutorialStorePrompt;

            GUIGraffitiManager.Singleton.OwnershipMomentComplete += TutorialOwnershipMomentComplete;
            GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptSignupChosen += DrawSignupPanel;
            MessageManager.Singleton.NewAccountLoginComplete += NewAccountLoginComplete;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelForTutorialDestroyed += SignupAttemptAndGuestChosen;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly += SignupAttemptAndGuestChosen;
            GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptGuestChosen += SignupAttemptAndGuestChosen;
        }
        else {
            // The user owns at least one item, so only the register and signup steps are wired.
            tutorial_start_registration = true;
            Metrics.Report("Tutorial-FUE1", "Guest - Start", "StoreTutorialComplete");
			PelranoLog.Ben("MOGuestTutorial - USER OWNS 1 OR MORE FISH!");
            GuestTutorialStart += GUITutorialRegisterPrompt.StartDrawingTutorialRegisterPrompt;
            GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptSignupChosen += DrawSignupPanel;
            MessageManager.Singleton.NewAccountLoginComplete += NewAccountLoginComplete;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelForTutorialDestroyed += SignupAttemptAndGuestChosen;
            GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly += SignupAttemptAndGuestChosen;
            GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptGuestChosen += SignupAttemptAndGuestChosen;

		}

        // The whole GUI fades out while the tutorial is active; OnRemoval fades it back in and
        // clears isTutorialActive.
        GUIGraffitiManager.ExternalFadeEntireGUIOut();
        messageInfo.Status = MessageStatus.Loaded;
        
        PelranoLog.Ben("GUI ACTIVE GUEST TUTORIAL - ENABLE - START GUEST TUTORIAL");
        GUIStateManager.isTutorialActive = true;

		// This must come after the subscriptions above, so GuestTutorialStart already holds the
		// branch's first prompt when OnStart invokes it.
		if(AppBase.doveIn)
		{
			OnStart();
		}
	}

	public override void DrawMessage()
	{
	}

	public override void OnClick()
	{
	}

    private void NewAccountLoginComplete()
    {
        Metrics.Report("Tutorial-FUE1", "TutorialRegisterFish", "Signup-Login Success");
        OnRemoval();
    }

    /// <summary>
    /// Closing the signup panel, leaving early, or choosing to stay a guest all end the tutorial
    /// the same way as a successful signup; only the metric label differs.
    /// </summary>
    private void SignupAttemptAndGuestChosen()
    {
        Metrics.Report("Tutorial-FUE1", "TutorialRegisterFish", "Signup-Login Closed");
        OnRemoval();
    }

    private void DrawSignupPanel()
    {
        GUILoginSignupPanel.StartDrawingSignupPanel(true);
    }

    private void TutorialOwnershipMomentComplete()
    {
        // Waits 2 seconds after the ownership moment before showing the register prompt.
        TimingManager.setTimeout(2f, () => { GUITutorialRegisterPrompt.StartDrawingTutorialRegisterPrompt();});
    }


	public override void OnStart()
	{
		PelranoLog.Ben("MOGuestTutorial - OnStart");
		
		// Invokes only when a branch has added a handler.
		if(GuestTutorialStart != null)
		{
			PelranoLog.Ben("MOGuestTutorial - TUTORIAL START");
			GuestTutorialStart.Invoke();
		}

		base.OnStart();
	}

    public override void OnRemoval()
    {
        PelranoLog.Ben("MOGuestTutorial - OnRemoval");
        // FirstDiveInStart is unsubscribed first, so a deferred OnStart cannot start prompts after
        // removal.
        ElneDexApp.FirstDiveInStart -= OnStart;
       
        if(messageInfo != null) //MUST NOT BE NULL!!
        {
            MessageManager.MessageCompleted(messageInfo.ID);
            GUIStateManager.MessageRemoved(messageInfo.ID);
            PelranoLog.Ben("GUI ACTIVE GUEST TUTORIAL - DISABLE - STOP GUEST TUTORIAL");
            GUIStateManager.isTutorialActive = false;
            GUIGraffitiManager.ExternalFadeEntireGUIIn();
        }
        else {
            PelranoLog.Ben("MOGuestTutorial OnRemoval - MESSAGE INFO == NULL!!");
        }

		// The flags are checked in the same order the branches set them, so each case removes the
		// handlers its branch added.
		if(tutorial_start_registration)
		{
			GuestTutorialStart -= GUITutorialRegisterPrompt.StartDrawingTutorialRegisterPrompt;
			GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptSignupChosen -= DrawSignupPanel;
			MessageManager.Singleton.NewAccountLoginComplete -= NewAccountLoginComplete;
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelForTutorialDestroyed -= SignupAttemptAndGuestChosen;
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= SignupAttemptAndGuestChosen;
			GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptGuestChosen -= SignupAttemptAndGuestChosen;
		}
		else if(tutorial_start_store)
		{
			GuestTutorialStart -= GUITutorialStorePrompt.StartDrawingTutorialStorePrompt;
			GUIGraffitiManager.Singleton.OwnershipMomentComplete -= TutorialOwnershipMomentComplete;
			GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptSignupChosen -= DrawSignupPanel;
			MessageManager.Singleton.NewAccountLoginComplete -= NewAccountLoginComplete;
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelForTutorialDestroyed -= SignupAttemptAndGuestChosen;
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= SignupAttemptAndGuestChosen;
			GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptGuestChosen -= SignupAttemptAndGuestChosen;
		}
		else{
			GuestTutorialStart -= GUICollectPrompt.StartDrawingCollectPrompt;
			GUICollectPrompt.Singleton.GUICollectPromptDestroyed -= MessageManager.StartClickTutorial;
			MOClickTutorial.ClickPromptCompleted -= GUITutorialStorePrompt.StartDrawingTutorialStorePrompt;
			GUIGraffitiManager.Singleton.OwnershipMomentComplete -= TutorialOwnershipMomentComplete;
			GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptSignupChosen -= DrawSignupPanel;
			MessageManager.Singleton.NewAccountLoginComplete -= NewAccountLoginComplete;
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelForTutorialDestroyed -= SignupAttemptAndGuestChosen;
			GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= SignupAttemptAndGuestChosen;
			GUITutorialRegisterPrompt.Singleton.GUITutorialRegisterPromptGuestChosen -= SignupAttemptAndGuestChosen;
		}
	}
}

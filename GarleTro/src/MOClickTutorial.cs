/*
 * A message object that runs a click tutorial, counting points rewards up to a "limit" read from
 * the message metadata. StartLoadingMessageData sets the limit, derives the starting progress from
 * the user's points, and attaches OnClick to InfoPanelMessageManager's points-reward event and
 * CreditsRewardShown to SideMessageManager's credits-reward event before calling OnStart. Each
 * reward raises progress and updates the side message; reaching the limit arms a 30-second
 * removal, and a shown credits reward removes the tutorial after 2 seconds. OnRemoval completes
 * the message, restores the GUI, raises ClickPromptCompleted and detaches every handler.
 */
using System;

public delegate void ClickPromptCompletedDelegate();

public class MOClickTutorial : MessageObjectBase {

    /// <summary>
    /// Static, so one handler list is shared by all instances.
    /// </summary>
    public static ClickPromptCompletedDelegate ClickPromptCompleted;

    /// <summary>
    /// Set at load to points / 10 with integer division, so 35 points gives 3.
    /// </summary>
    public int progress = 0;   // fish tagging/catching progress
    public int limit = 0;
    public int current_help_index = 0;

    public override void StartLoadingMessageData() {
       PelranoLog.Ben("MOClickTutorial - CreateLoginMessageSuccess");
       // Marked Loaded first; the timers below act only while the status is neither Failed nor
       // Complete.
       messageInfo.Status = MessageStatus.Loaded;

        limit = JSONObject.LookupInt(messageInfo.Metadata, "limit");
        PelranoLog.Ben("MOClickTutorial - limit = " + limit);

        if(UserManager.MyUser.points > 0 ) {
            PelranoLog.Ben("MOClickTutorial - UserManager.MyUser.points = " + UserManager.MyUser.points);
            progress = (int)UserManager.MyUser.points / 10;
        }
        PelranoLog.Ben("MOClickTutorial - progress = " + progress);

        // From here on, every PointsReward call drives OnClick.
        InfoPanelMessageManager.Singleton.ConnectionPointsRewardMessageCreated += this.OnClick;
        SideMessageManager.Singleton.SideMessagesDisplayCreditsReward += CreditsRewardShown;
        OnStart();
    }

    public override void DrawMessage() {
        
    }

    public override void OnStart() {

        PelranoLog.Ben("MOClickTutorial - OnStart");
        GUIStateManager.isTutorialActive = false;
        GUIStateManager.StartClickTutorial();

        if(UserManager.firstTimeGuest){
            UserManager.firstTimeGuest = false;
        }

        GUIGraffitiManager.ExternalFadeEntireGUIIn();
        base.OnStart();


        string tmp = "Start-" + progress.ToString();
        Metrics.Report("Tutorial-FUE1", "ClickTutorial", tmp);

        // With limit 5 and progress 3, two clicks remain. When none remain, a user with zero
        // credits triggers a points request, and any other user goes straight to OnClick, which
        // then arms the removal.
        int clicks_left = limit - progress;
        PelranoLog.Ben("MOClickTutorial - clicks_left = " + clicks_left);
        if(clicks_left > 0) {
            SideMessageManager.StartClickTutorial(clicks_left);
            SetupUserInactivityHelperMessage(progress);
        } else {
            PelranoLog.Ben("MOCLICKTUTORIAL - ONSTART - CLICKPANEL COMPLETE");
            if(UserManager.MyUser.credits == 0) {
                PelranoLog.Ben("MOCLICKTUTORIAL - ONSTART - FORCEGETPOINTS");
                UserManager.Singleton.GetPoints();
            } else {
                OnClick();
            }
        }
    }

    public override void OnClick() {

        PelranoLog.Ben("MOCLICKTUTORIAL - ONCLICK - POINTS RECEIVED");

        // Incremented before the comparison: with limit 5, progress 4 becomes 5, which is not
        // below 5, so the removal path runs.
        progress++;

        if(progress < limit) {
            PelranoLog.Ben("MOCLICKTUTORIAL - PROGRESS INCREASED!!!!");

            string description = messageInfo.Description;
            // A description such as "[progress][x][limit]" becomes "3/5" for progress 3 and limit
            // 5.
            string replacement = description.Replace("[progress]", progress.ToString());
            replacement = replacement.Replace("[limit]", limit.ToString());
            replacement = replacement.Replace("[x]", "/");



            string tmp = "Clicked " + progress.ToString() +" fish";
            Metrics.Report("Tutorial-FUE1", "ClickTutorial", tmp);

            SideMessageManager.TutorialProgress(progress, replacement);
            // Starts a new inactivity timer for the new progress; earlier timers find that
            // progress has changed and do nothing.
            SetupUserInactivityHelperMessage(progress);
            
        } else {
            NetworkFailsafeRemoval();
        }

    }


    // NETWORK FAILURE SOLUTION
    void NetworkFailsafeRemoval() {
        // After 30 seconds the tutorial is removed unless its status is already Failed or
        // Complete.
        TimingManager.setTimeout( 30f, () =>  {
                PelranoLog.Ben("MOClickTutorial - FAILSAFE TRIGGER!!!!!!!!");
                if(messageInfo.Status != MessageStatus.Failed && messageInfo.Status != MessageStatus.Complete ) {
                    OnRemoval();
                    PelranoLog.Ben("FAILSAFE SUCCESS");
                } else {
                    PelranoLog.Ben("FAILSAFE FAIL");
                }
            });
    }



    /// <summary>
    /// After 10 seconds with no change in progress, shows the help message and clears the side
    /// messages. The handler is detached before it is attached, so the next points reward hides the
    /// help message exactly once.
    /// </summary>
    void SetupUserInactivityHelperMessage( int starting_points) {
        PelranoLog.Ben("MOClickTutorial - SetupUserInactivityHelperMessage!!!!!!!!");
        TimingManager.setTimeout( 10f, () =>  {
                PelranoLog.Ben("MOClickTutorial - SetupUserInactivityHelperMessage - GOOOOOOOOOOOOOOOOOOOOOO!!!!!!!!");
                if(messageInfo.Status != MessageStatus.Failed && messageInfo.Status != MessageStatus.Complete && progress == starting_points ) {
                    PelranoLog.Ben("SetupUserInactivityHelperMessage SUCCESS progress = " + starting_points);
                    GUIHelpMessage.StartDrawingHelpMessage();
                    SideMessageManager.Singleton.RemoveMessages();
                    InfoPanelMessageManager.Singleton.ConnectionPointsRewardMessageCreated -= GUIHelpMessage.StopDrawingHelpMessage;
                    InfoPanelMessageManager.Singleton.ConnectionPointsRewardMessageCreated += GUIHelpMessage.StopDrawingHelpMessage;
                } else {
                    PelranoLog.Ben("SetupUserInactivityHelperMessage FAIL");
                    PelranoLog.Ben("SetupUserInactivityHelperMessage FAIL");
                    PelranoLog.Ben("SetupUserInactivityHelperMessage FAIL");
                }
            });
    }

    public void CreditsRewardShown() {
        // A 2-second delay between the credits reward appearing and the tutorial being removed.
        TimingManager.setTimeout( 2f, () =>  {
                OnRemoval();
            });
    }

    /// <summary>
    /// When messageInfo is null, the completion steps are skipped but the handlers are still
    /// detached.
    /// </summary>
    public override void OnRemoval() {
        PelranoLog.Ben("MOClickTutorial - OnRemoval");
        if(messageInfo != null) {
            MessageManager.MessageCompleted(messageInfo.ID);
            GUIStateManager.MessageRemoved(messageInfo.ID);

            GUIGraffitiManager.ExternalFadeEntireGUIOut();

            SideMessageManager.Singleton.RemoveMessages();
            GUIStateManager.isTutorialActive = true;
            GUIStateManager.StopClickTutorial();
            Metrics.Report("Tutorial-FUE1", "ClickTutorial", "Completed");

            if(ClickPromptCompleted != null) {
                PelranoLog.Ben("MOClickTutorial - DELAY COMPLETION");

                    PelranoLog.Ben("MOClickTutorial - DELAY COMPLETED!!!");
                    // The camera advances before the completion event is raised.
                    GUIStateManager.GotoNextCamera();
                    ClickPromptCompleted();
            }

        } else {
            PelranoLog.Ben("MOClickTutorial OnRemoval - MESSAGE INFO == NULL!!");
        }

        // Detaching a handler that is not attached leaves the delegate unchanged, so this is
        // harmless after a repeated removal.
        InfoPanelMessageManager.Singleton.ConnectionPointsRewardMessageCreated -= this.OnClick;
        SideMessageManager.Singleton.SideMessagesDisplayCreditsReward -= CreditsRewardShown;
        InfoPanelMessageManager.Singleton.ConnectionPointsRewardMessageCreated -= GUIHelpMessage.StopDrawingHelpMessage;
    }
}

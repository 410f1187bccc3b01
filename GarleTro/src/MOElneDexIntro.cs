/// <summary>
/// Runs the tutorial intro message. Loading raises the static TutorialLoginLoad hook, marks the
/// tutorial active, fades the whole GUI out and sets the message Loaded. OnStart runs at once if
/// AppBase.doveIn is already set; otherwise it runs later through the ElneDexApp.FirstDiveInStart
/// event it subscribed to. In OnStart a guest gets the TutorialLoginStart hook, while any other
/// user goes straight to OnRemoval. OnRemoval is also reached when the GUIFirstDiveInPrompt
/// singleton reports it was destroyed. It completes the message in MessageManager and
/// GUIStateManager when messageInfo is set, and unhooks both handlers so a later event cannot start
/// or remove it again.
/// </summary>
public delegate void TutorialLoginLoadDelegate();
public delegate void TutorialLoginStartDelegate();
public delegate void TutorialReStartDelegate();

public class MOElneDexIntro : MessageObjectBase {
    public static TutorialLoginLoadDelegate TutorialLoginLoad;
    public static TutorialLoginStartDelegate TutorialLoginStart;
    public static TutorialReStartDelegate TutorialReStart;

    public MOElneDexIntro() {
    }

    public override void StartLoadingMessageData() {
        PelranoLog.Ben("MOElneDexIntro - CreateLoginMessageSuccess");
        if (TutorialLoginLoad != null) {
            TutorialLoginLoad();
        }
        if (!AppBase.doveIn) {
            ElneDexApp.FirstDiveInStart += new FirstDiveInStartDelegate(OnStart);
        }
        GUIFirstDiveInPrompt.Singleton.GUIFirstDiveInPromptDestroyed += new GUIFirstDiveInPromptDestroyedDelegate(OnRemoval);
        PelranoLog.Ben("GUI ACTIVE TUTORIAL - ENABLE - START BLU INTRO");
        GUIStateManager.isTutorialActive = true;
        GUIGraffitiManager.ExternalFadeEntireGUIOut();
        messageInfo.Status = MessageStatus.Loaded;
        if (AppBase.doveIn) {
            OnStart();
        }
    }

    public override void DrawMessage() {
        PelranoLog.Ben("DRAWING BLU INTRO!!");
    }

    public override void OnStart() {
        PelranoLog.Ben("MOElneDexIntro - OnStart");
        if (UserManager.MyUser.isGuest) {
            if (TutorialLoginStart != null) {
                PelranoLog.Ben("MOElneDexIntro - TutorialLoginStart START");
                TutorialLoginStart();
            }
        }
        else {
            PelranoLog.Ben("MOElneDexIntro - OnStart - USER IS NOT A GUEST - BAIL");
            OnRemoval();
        }
        base.OnStart();
    }

    public override void OnClick() {
    }

    public override void OnRemoval() {
        PelranoLog.Ben("MOElneDexInto - OnRemoval");
        if (messageInfo != null) {
            MessageManager.MessageCompleted(messageInfo.ID);
            GUIStateManager.MessageRemoved(messageInfo.ID);
        }
        else {
            PelranoLog.Ben("MOElneDexInto OnRemoval - MESSAGE INFO == NULL!!");
        }
        ElneDexApp.FirstDiveInStart -= new FirstDiveInStartDelegate(OnStart);
        GUIFirstDiveInPrompt.Singleton.GUIFirstDiveInPromptDestroyed -= new GUIFirstDiveInPromptDestroyedDelegate(OnRemoval);
    }
}

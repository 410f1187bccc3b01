/*
 * Shows a centred, fading end-of-tutorial panel. StartDrawingTutorialDonePrompt centres the panel,
 * registers its rect with the click validator, fades it in and hooks DrawTutorialDonePrompt into
 * GUIMasterManager.Render. Clicking Done calls StopDrawingTutorialDonePrompt, which starts a
 * fade-out and schedules a callback through TimingManager.setTimeout(2, …). That callback removes
 * the click area, unhooks the draw method and raises GUITutorialDonePromptDestroyed. The static
 * entry points go through the singleton set in Awake.
 */
using UnityEngine;

public delegate void GUITutorialDonePromptDestroyedDelegate();
public delegate void GUITutorialDonePromptForTutorialDestroyedDelegate();

public class GUITutorialDonePrompt : GUIManagerBase 
{
    static GUITutorialDonePrompt singleton;

    public static GUITutorialDonePrompt Singleton {
        get{ return singleton; }
    }

    public GUISkin GUISkinRef;

    public GUITutorialDonePromptDestroyedDelegate GUITutorialDonePromptDestroyed;
    public GUITutorialDonePromptForTutorialDestroyedDelegate GUITutorialDonePromptForTutorialDestroyed;

    public float bgWidth;
    public float bgHeight;
    public float bgXPos;
    public float bgYPos;


    public float titleYPos;
    public float titleWidth;
    public float titleHeight;

    public string titleTxt;

    public string subtitleTxt = "blahblah";
    public string footnoteTxt = "Keep exploring, have fun!";

    public Texture2D image;
    public float imageWidth;
    public float imageHeight;
    public float imageXPos;
    public float imageYPos;

    public float subtitleXPos;
    public float subtitleYPos;
    public float subtitleWidth;
    public float subtitleHeight;

    public float footnoteXPos;
    public float footnoteYPos;
    public float footnoteWidth;
    public float footnoteHeight;

    public float doneWidth;
    public float doneHeight;
    public float doneXPos;
    public float doneYPos;

    private Rect panelRect;
    private GUIStyle bgStyle;

    private GUIStyle titleStyle;
    private GUIStyle subtitleStyle;
    private GUIStyle doneStyle;
    /// <summary>
    /// Set true on stop so that Done clicks during the fade-out are ignored; each start resets it.
    /// </summary>
    private bool stopping;

    private void Awake() {
        singleton = this;
    }


    // Use this for initialization
    void Start() {
        bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
        titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
        subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
        doneStyle = GUISkinRef.FindStyle("done");
        // The panel starts invisible until a start call fades it in.
        clickPromptFader.alpha = 0;
    }

    public static void StartDrawingTutorialDonePrompt() {
        singleton._StartDrawingTutorialDonePrompt();
    }

    public void _StartDrawingTutorialDonePrompt() {
        if (ClientSettingsDataManager.JSEval("_StartDrawingTutorialDonePrompt")) {
            return;
        }
        PelranoLog.Ben("StartDrawingTutorialDonePrompt - START");

        Metrics.Report(new string[]{"Tutorial", "TutorialDoneFish", "Shown"});

        // Centres the panel. For example, a 1024×768 screen and a 400×300 panel give (312, 234).
        bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f;
        bgYPos = CameraManager.ScreenHeight / 2f - bgHeight / 2f;

        panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
        // The same panelRect is passed to RemoveArea later, so it must not change between start
        // and stop.
        AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
        UnityEngine.Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

        // The fade-in runs from alpha 0 over 1.0.
        clickPromptFader.alpha = 0;
        clickPromptFader.fadeInTime = 1.0f;
        stopping = false;
        GUIMasterManager.Render += DrawTutorialDonePrompt;
    }

    public static void StopDrawingTutorialDonePrompt() {
        singleton._StopDrawingTutorialDonePrompt();
    }

    public void _StopDrawingTutorialDonePrompt() {
        PelranoLog.Ben("TutorialDone Prompt Panel - STOP");

        // The fade-out runs from alpha 1, and the panel keeps drawing until the scheduled callback
        // unhooks it.
        clickPromptFader.alpha = 1;
        clickPromptFader.fadeOutTime = 1.0f;
        stopping = true;
        TimingManager.setTimeout(2, delegate() {
            AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
            UnityEngine.Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
            GUIMasterManager.Render -= DrawTutorialDonePrompt;
            // Listeners are notified only after the click area and the renderer have been removed.
            if (GUITutorialDonePromptDestroyed != null) {
                GUITutorialDonePromptDestroyed();
            }
        });
    }

    /// <summary>
    /// Layout is recomputed on every call from the public sizes, relative to the panel group. For
    /// example, a 400-wide panel and a 100-wide Done button give doneXPos = 280. The image is
    /// centred in the panel, and the footnote starts 20 below it.
    /// </summary>
    private void DrawTutorialDonePrompt() {
        if (ClientSettingsDataManager.JSEval("DrawTutorialDonePrompt")) {
            return;
        }
        titleYPos = 10;
        titleWidth = bgWidth;

        imageXPos = bgWidth / 2 - imageWidth / 2;
        imageYPos = bgHeight / 2 - imageHeight / 2;

        subtitleXPos = 30;
        subtitleYPos = titleHeight + titleYPos - 10;
        subtitleWidth = bgWidth - 60;

        footnoteXPos = 30;
        footnoteYPos = imageHeight + imageYPos + 20;
        footnoteWidth = bgWidth - 60;

        doneXPos = bgWidth - doneWidth - 20;
        doneYPos = bgHeight - doneHeight - 20;

        GUI.skin = GUISkinRef;
        // The fader's alpha tints everything drawn afterwards, including the Done button.
        GUI.color = new Color(1, 1, 1, clickPromptFader.alpha);


        // Rects inside the group are measured from the panel's top-left corner.
        GUI.BeginGroup(panelRect);
        GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);
        GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);

        GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);
        GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);
        GUI.Label(new Rect(footnoteXPos, footnoteYPos, footnoteWidth, footnoteHeight), footnoteTxt, subtitleStyle);

        //**** BUTTON
        if (GUI.Button(new Rect(doneXPos, doneYPos, doneWidth, doneHeight), string.Empty, doneStyle) && !stopping) {
            // Runs only when the button is clicked and the panel is not already stopping.
            StopDrawingTutorialDonePrompt();
        }
        GUI.EndGroup();
        
    }

}

/*
 * Draws a full-screen frame texture on the shared GUI Render event, fading it in on start and out
 * on stop. Static entry points forward to the instance stored by Awake, so they need Awake to have
 * run. Stopping unsubscribes the draw call two seconds later.
 */
using UnityEngine;


public class GUIFullscreenFrame : GUIManagerBase
{
    #region Variables
    #region Singleton
    private static GUIFullscreenFrame singleton;
    #endregion
    #region Local (Specific to Project)
    public GUISkin GUISkinRef;
    public Texture2D frameImg;

    public float frameWidth;
    public float frameHeight;
    public float frameXPos;
    public float frameYPos;


    private static Log log = Log.GetLog(typeof(GUIFullscreenFrame).FullName);
    #endregion
    #endregion








    #region Unity Functions
    void Awake()
    {
        // A later instance overwrites this, so the static calls reach whichever object woke last.
        singleton = this;
    }

    void Start()
    {
        log.Trivial("GUIFullscreenFrame is Starting");
    }
    #endregion








    #region Static Functions
    /* Used to Start Drawing Frame */
    public static void StartDrawingFrame()
    {
        singleton._StartDrawingFrame();
    } /* END StartDrawingFrame() */
    public void _StartDrawingFrame()
    {
        // A true result from this client setting skips the whole start, leaving nothing subscribed
        // to Render.
        if (ClientSettingsDataManager.JSEval("GUIFullscreenFrame_StartDrawingFrame"))
        {
            return;
        }

        PelranoLog.Ben("FULLSCREEN FRAME - START");

        // Bounds are read once here, so screen changes afterward only take effect on the next
        // start.
        frameWidth = CameraManager.ScreenWidth;
        frameXPos = CameraManager.ScreenLeft;
        frameYPos = CameraManager.ScreenVOffset;
        frameHeight = CameraManager.ScreenHeight;

        fullscreenFrameFader.alpha = 0f;
        fullscreenFrameFader.fadeInTime = 1f;

        // Each start adds another handler, so two starts without a stop draw the frame twice per
        // pass.
        GUIMasterManager.Render += DrawFullscreenFrame;

        TimingManager.setTimeout(
            1f,
            delegate()
            {

            }
        );
    } /* END _StartDrawingFrame() */

    /* Used to Draw the Frame */
    public static void DrawFullscreenFrame()
    {
        singleton._FullscreenFrame();
    } /* END DrawFullscreenFrame() */

    /* Used to Stop Drawing Frame */
    public static void StopDrawingFrame()
    {
        singleton._StopDrawingFrame();
    } /* END StopDrawingFrame() */
    public void _StopDrawingFrame()
    {
        PelranoLog.Ben("FULLSCREEN FRAME - STOP");

        fullscreenFrameFader.alpha = 1f;
        fullscreenFrameFader.fadeOutTime = 1f;

        TimingManager.setTimeout(
            2f,
            delegate()
            {
                // Removal is delayed, so the frame keeps drawing for two seconds after stop is
                // requested.
                GUIMasterManager.Render -= DrawFullscreenFrame;
            }
        );
    } /* END _StopDrawingFrame() */
    #endregion








    #region Private Functions
    private void _FullscreenFrame()
    {
        GUI.skin = GUISkinRef;

        // White leaves the texture's colours unchanged, so only the alpha varies.
        GUI.color = new Color(1f, 1f, 1f, fullscreenFrameFader.alpha);

        GUI.BeginGroup(new Rect(frameXPos, frameYPos, frameWidth, frameHeight));
        GUI.DrawTexture(
            new Rect(0, 0, frameWidth, frameHeight),
            frameImg
        );
        GUI.EndGroup();
    }

    #endregion
}

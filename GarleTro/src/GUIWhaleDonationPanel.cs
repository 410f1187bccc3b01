/*
 * Shows a centred donation prompt, drawn by subscribing DrawPanel to GUIMasterManager.Render.
 * StartDrawingPanel lays out every element from the inspector sizes and the screen size, then
 * subscribes. StopDrawingPanel keeps the panel drawing for two seconds, then unsubscribes it and
 * raises WhaleDonationPanelDestroyed. The quit button reports a metric, sends a user who does not
 * own sphere 15 to another sphere and stops the panel. The donate button reports a metric and
 * opens the store without closing the panel. Start looks up the styles once, so the skins must be
 * assigned before then.
 */
using UnityEngine;

public delegate void WhaleDonationPanelDestroyedDelegate();


public class GUIWhaleDonationPanel : GUIManagerBase
{
    static GUIWhaleDonationPanel singleton;

    public GUISkin GUISkinRef;
    /// <summary>
    /// Raised after the two-second delay in _StopDrawingPanel, once DrawPanel has been removed from
    /// Render.
    /// </summary>
    public WhaleDonationPanelDestroyedDelegate WhaleDonationPanelDestroyed;

    bool isDonationSuccessful;

    // [LAYOUT]
    public float bgWidth;
    /// <summary>
    /// Sizes such as bgWidth, bgHeight, titleHeight, imageWidth and imageHeight come from the
    /// inspector, while the matching positions are recomputed each time the panel starts.
    /// </summary>
    public float bgHeight;
    public float bgXPos;
    public float bgYPos;
    GUIStyle bgStyle;

    public float quitBtnWidth;
    public float quitBtnHeight;
    public float quitBtnXPos;
    public float quitBtnYPos;
    GUIStyle quitStyle;
    GUIContent quitGUIContent;

    // clasp, whaleImg, whaleCauseImg, donation amount, donation description
    // [content]

    public float titleWidth;
    public float titleHeight;
    public float titleYPos;
    GUIStyle titleStyle;
    public string titleTxt = "Save the Oceans Donate Now!";

    public float imageXPos;
    public float imageYPos;
    public float imageWidth;
    public float imageHeight;
    public Texture2D image;

    public float causeXPos;
    public float causeYPos;
    public float causeWidth;
    public float causeHeight;
    public Texture2D cause;

    public float messageXPos;
    public float messageYPos;
    public float messageWidth;
    public float messageHeight;
    GUIStyle messageStyle;
    public string messageTxt
        = "Make a donation to Wild Aid and make a difference for our oceans!";

    public float donationTitleXPos;
    public float donationTitleYPos;
    public float donationTitleWidth;
    public float donationTitleHeight;
    GUIStyle donationTitleStyle;
    public string donationTitleTxt = string.Empty;

    public float donationDescriptionXPos;
    public float donationDescriptionYPos;
    public float donationDescriptionWidth;
    public float donationDescriptionHeight;
    GUIStyle donationDescriptionStyle;
    public string donationDescriptionTxt = string.Empty;

    public float donateBtnWidth;
    public float donateBtnHeight;
    public float donateBtnXPos;
    public float donateBtnYPos;
    GUIStyle donateStyle;
    GUIContent donateGUIContent;

    public static GUIWhaleDonationPanel Singleton { get { return singleton; } }

    void Awake()
    {
        singleton = this;
    }
    
    void Start()
    {
        donateStyle = GUISkinRef.FindStyle("donate");
        donateGUIContent = new GUIContent(string.Empty, "Donate");

        quitStyle = GUISkinRef.FindStyle("quit");
        quitGUIContent = new GUIContent(string.Empty, string.Empty);

        titleStyle = GUISkinRef.FindStyle("txt-title");

        messageStyle = GUISkinRef.FindStyle("txt-message");
        donationTitleStyle = GUISkinRef.FindStyle("txt-donationTitle");
        donationDescriptionStyle = GUISkinRef.FindStyle("txt-donationDescription");

        // The background style comes from GUIGraffitiManager's message skin, so that singleton
        // must exist before this Start runs.
        bgStyle = GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("notificationBorder");
    }

    // StartDrawingPanel / StopDrawingPanel
    public static void StartDrawingPanel()
    {
        singleton._StartDrawingPanel();
    }
    public void _StartDrawingPanel()
    {
        // When JSEval returns true for this key, the panel is neither laid out nor subscribed.
        if (ClientSettingsDataManager.JSEval("GUIWhaleDonationPanel_StartDrawingPanel")) { return; }

        PelranoLog.Ben("WHALE DONATION PANEL - START");

        // [content]
        // [position]
        bgXPos = CameraManager.ScreenWidth / 2.0f - bgWidth / 2.0f;
        bgYPos = CameraManager.ScreenHeight / 2.0f - bgHeight / 2.0f + CameraManager.ScreenVOffset;
        quitBtnXPos = bgWidth - quitBtnWidth - 10.0f;
        quitBtnYPos = 10.0f;
        titleWidth = bgWidth;
        titleYPos = 20.0f;
        // Stacks the content. The main image sits 20 px below the title and the cause image 10 px
        // below it. The message sits to the right of the image with 20 px margins, so messageWidth
        // = bgWidth - messageXPos - 20.
        imageYPos = titleYPos + titleHeight + 20;
        imageXPos = 20.0f;
        causeYPos = imageHeight + imageYPos + 10;
        causeXPos = imageXPos;
        messageYPos = imageYPos;
        messageXPos = imageXPos + imageWidth + 20.0f;
        messageWidth = bgWidth - messageXPos - 20;

        donationTitleYPos = causeYPos;
        donationTitleXPos = messageXPos;
        // The donation title's height follows its text, measured with its own style and truncated
        // to whole pixels. The description starts 10 px below it and 15 px further right.
        Vector2 textSize = donationTitleStyle.CalcSize(new GUIContent(donationTitleTxt));
        this.donationTitleHeight = (int)textSize.y;

        donationDescriptionXPos = donationTitleXPos + 15.0f;
        donationDescriptionYPos = donationTitleHeight + donationTitleYPos + 10;
        donationDescriptionWidth = donationTitleWidth;

        donateBtnXPos = bgWidth - donateBtnWidth - 30.0f;
        // The donate button is anchored 30 px in from the bottom-right corner, so it moves with
        // bgWidth and bgHeight.
        donateBtnYPos = bgHeight - donateBtnHeight - 30.0f;

        // DrawPanel tints everything with the fader's alpha, so resetting it to zero makes each
        // showing start transparent.
        whaleDonationPanelFader.alpha = 0.0f;
        whaleDonationPanelFader.fadeInTime = 1.0f;

        // Each start adds one subscription and each stop removes one, so starts and stops need to
        // pair or the panel is drawn more than once per frame.
        GUIMasterManager.Render += DrawPanel;

        TimingManager.setTimeout(1.0f, () => { });
    }

    public static void StopDrawingPanel()
    {
        singleton._StopDrawingPanel();
    }
    public void _StopDrawingPanel()
    {
        PelranoLog.Ben("WHALE DONATION PANEL - STOP");
        // scale out the panel of an opacity fade-- whatever
        whaleDonationPanelFader.alpha = 1.0f;
        whaleDonationPanelFader.fadeOutTime = 1.0f;


        // DrawPanel stays subscribed through the two-second delay, so the panel keeps rendering
        // while the fader alpha changes. The destroyed event fires only after it is removed.
        TimingManager.setTimeout(2.0f, () =>
        {
            if (isDonationSuccessful)
            {
            }
            GUIMasterManager.Render -= DrawPanel;
            if (WhaleDonationPanelDestroyed != null)
            {
                WhaleDonationPanelDestroyed();
            }
        });
    }

    // [DRAW PANEL - ENTRY POINT]
    void DrawPanel()
    {
        if (ClientSettingsDataManager.JSEval("GUIWhaleDonationPanel_DrawPanel")) { return; }

        GUI.skin = GUISkinRef;
        GUI.color = new Color(1.0f, 1.0f, 1.0f, whaleDonationPanelFader.alpha);

        GUI.BeginGroup(new Rect(bgXPos, bgYPos, bgWidth, bgHeight));
        GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);

        if (GUI.Button(new Rect(quitBtnXPos, quitBtnYPos, quitBtnWidth, quitBtnHeight),
                quitGUIContent, quitStyle))
        {
            // The third field reads userID-nickname, with a -guest suffix for guests: user 42
            // named reef99 as a guest gives 42-reef99-guest. A null nickname becomes empty.
            Metrics.Report(new string[] { "WhaleCinematic",
                "QuitDonation",
                UserManager.MyUser.userID +
                "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : string.Empty) +
                (UserManager.MyUser.isGuest ? "-guest" : string.Empty)
            });

            if (!UserManager.MyUser.OwnsSphere((int)SphereIndex.WHALE)) // 2- sphere, 15, whale sphere
            {
                PelranoLog.Ben("WHALE DONATION - QUIT - USER DIDNT DONATE :( :(");
                // should send user to another sphere perhaps sphere they were currently in or sphere index 1
                int firstSphereOwnedOrIndex1 = SphereDataManager.GetFirstOwned(false);
                //if none owned, grab previous sphere
                if (firstSphereOwnedOrIndex1 <= 0)
                    firstSphereOwnedOrIndex1 = SphereManager.GetPreviousSphere();
                // Travels to the sphere chosen above. A GetFirstOwned result of zero or below has
                // already been replaced by the previous sphere.
                GUIStateManager.TravelToSphere(firstSphereOwnedOrIndex1);

                isDonationSuccessful = false;
            }
            else
            {
                PelranoLog.Ben("WHALE DONATION - QUIT - USER OWNS WHALE SPHERE - CHILL OUT");
                GUIGraffitiManager.ExternalFadeEntireGUIIn();
            }
            StopDrawingPanel();
        }
        GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);

        GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);
        GUI.DrawTexture(new Rect(causeXPos, causeYPos, causeWidth, causeHeight), cause);

        GUI.Label(new Rect(messageXPos, messageYPos, messageWidth, messageHeight), messageTxt, messageStyle);
        GUI.Label(new Rect(donationTitleXPos, donationTitleYPos, donationTitleWidth, donationTitleHeight), donationTitleTxt, donationTitleStyle);
        GUI.Label(new Rect(donationDescriptionXPos, donationDescriptionYPos, donationDescriptionWidth, donationDescriptionHeight), donationDescriptionTxt, donationDescriptionStyle);

       // [content]
        if (GUI.Button(new Rect(donateBtnXPos, donateBtnYPos, donateBtnWidth, donateBtnHeight), donateGUIContent, donateStyle))
        {
            Metrics.Report(new string[] { "WhaleCinematic",
                "ClickedDonate",
                UserManager.MyUser.userID +
                "-" +
                (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : string.Empty) +
                (UserManager.MyUser.isGuest ? "-guest" : string.Empty)});

            PelranoLog.Ben("DONATE TO THE WHALE!");
            GUIGraffitiManager.ExternalFadeEntireGUIIn();
            // Donating leaves the panel subscribed. It closes only through the quit button or an
            // outside StopDrawingPanel call.
            GUIStateManager.OpenStoreToDonate();
        }

        GUI.EndGroup();
    }
}

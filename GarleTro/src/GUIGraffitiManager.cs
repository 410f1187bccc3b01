/*
 * Runs the main in-game IMGUI interface as one MonoBehaviour. Update samples mouse and keyboard
 * activity and steps the shared alpha values, currentAlpha and menubarAlpha, that auto-fade the
 * HUD; PelranoOnGUI then draws every section in a fixed order, tinting each with those alphas.
 * Other systems drive it through static methods that set flags on the singleton, and the next draw
 * pass reads them, so many requests take effect one OnGUI call later. Coroutines handle delays,
 * polling and WWW texture downloads for the info, naming, selection and social-share panels.
 * Naming a creature leads into ownership mode, whose fullscreen frame fades in and out before the
 * whole GUI fades back. Start subscribes to the travel camera's finish event, and OnDestroy
 * removes that subscription.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Signature of the event raised at the end of _StartOwnershipMode, after the frame content,
/// fade-in and ownership flag are already set.
/// </summary>
public delegate void OwnershipMomentStartedDelegate();
/// <summary>
/// Signature of the event raised by StopOwnershipMode, after the frame fade-out and the whole-GUI
/// fade-in have been started.
/// </summary>
public delegate void OwnershipMomentCompleteDelegate();


/// <summary>
/// Singleton IMGUI manager for the main game interface. Awake stores the last created instance in a
/// static field, so every static member assumes exactly one instance exists and that Awake has
/// already run. Most static members dereference the singleton without a null check and will throw
/// if they are called before Awake or after the object is destroyed.
/// </summary>
public class GUIGraffitiManager :
    GUIManagerBase {
    /// <summary>
    /// Invoked with no arguments from _StartOwnershipMode behind a null check, so having no
    /// subscribers is fine.
    /// </summary>
    public OwnershipMomentStartedDelegate OwnershipMomentStarted;
    /// <summary>
    /// Invoked from StopOwnershipMode behind a null check, after the ownership state has been torn
    /// down.
    /// </summary>
    public OwnershipMomentCompleteDelegate OwnershipMomentComplete;
    /// <summary>
    /// Assigned only in Awake and not cleared in OnDestroy. The few accessors that compare it with
    /// null also treat a destroyed instance as null, through Unity's overloaded equality.
    /// </summary>
    private static GUIGraffitiManager singleton;
    public GUISkin GUISkinRef;
    public GUISkin GUIMessageSkinRef;
    public GUISkin GUITutorialSkinRef;
    public GUISkin GUISideMessageSkinRef;
    public GUISkin GUIInfoPanelMessageSkinRef;
    public Texture2D welcomeScreenBG;
    public Texture2D loadingScreen;
    /// <summary>
    /// Starts true so the intro loading screen draws from the first frame. DrawLoadingScreen clears
    /// it once the screen alpha reaches zero, and nothing in this class sets it back.
    /// </summary>
    private bool drawLoadingScreen = true;
    /// <summary>
    /// Lowered by a fixed 0.0025 per DrawLoadingScreen call, not per second, so the fade speed
    /// follows how often OnGUI runs.
    /// </summary>
    private float loadingScreenAlpha = 1.0f;
    public Texture2D loadingIcon;
    public Texture2D travelingIcon;
    /// <summary>
    /// Gates both loading-icon draws in PelranoOnGUI. StartLoadingIcon and StartTravelingIcon set
    /// it; only DrawLoadingIcon clears it, when a requested stop fade reaches 0.
    /// </summary>
    private bool displayLoadingIcon = false;
    private bool displayMigrationFrame = false;
    /// <summary>
    /// Runs from 0 up to 1 and then pulses between 0.3 and 1.0 until a stop lowers the floor to 0.
    /// </summary>
    private float loadingIconAlpha;
    private bool LoadingIconIsFadingDown = false;
    private bool LoadingIconIsFadingUp = false;
    /// <summary>
    /// Set by StopLoadingIcon. It lowers the icon's fade floor from 0.3 to 0 and makes the delayed
    /// intro start skip the icon.
    /// </summary>
    private bool LoadingIconToStopDisplayAfterFade = false;
    /// <summary>
    /// Chooses loadingIcon (true) or travelingIcon (false) in DrawLoadingIcon, and
    /// IsTravelingIconVisible reports its negation.
    /// </summary>
    private bool isLoadingIconImageIntro = true;
    /// <summary>
    /// DrawMenuBar recomputes this and the next two fields on every call as bottom-aligned y
    /// positions inside the menubar group.
    /// </summary>
    private float storeBtnYOrigin = 0.0f;
    private float inventoryBtnYOrigin = 0.0f;
    private float travelBtnYOrigin = 0.0f;
    private bool loadingPercentageActive = false;
    private int loadingPercentage = 0;
    private float loadingPercentageX = 10.0f;
    /// <summary>
    /// Subtracted from CameraManager.ScreenTop, so the percentage label sits this many pixels above
    /// ScreenTop.
    /// </summary>
    private float loadingPercentageY = 30.0f;
    private float loadingPercentageWidth = 50.0f;
    private float loadingPercentageHeight = 50.0f;
    /// <summary>
    /// Built by SetLoadingPercentage as the whole percent followed by "%", for example "42%".
    /// </summary>
    private string loadingPercentageText = string.Empty;
    /// <summary>
    /// DrawMenuBar recomputes these group bounds every call and DrawToolTip reuses them, so the
    /// tooltip shares the menubar's coordinate space. Only the 250-pixel height is fixed.
    /// </summary>
    private float menubarGroupXOrigin = 0.0f;
    private float menubarGroupYOrigin = 0.0f;
    private float menubarGroupWidth = 0.0f;
    private float menubarGroupHeight = 250.0f;
    /// <summary>
    /// Cleared when a menubar fade-down ends or an override fade-out completes. FadeMenubarIn and
    /// StopLoadingIcon set it.
    /// </summary>
    private bool displayMenubar = false;
    /// <summary>
    /// Copy of GUI.tooltip from the latest Repaint pass of SetupToolTip that did not return early.
    /// It is empty when no control is hovered.
    /// </summary>
    public string lastTooltip = string.Empty;
    public Texture2D waldoFishIcon;
    public Texture2D sphereInfoAreaBGImg;
    public Texture2D sphereInfoFishIcon;
    /// <summary>
    /// Width of the top sphere info strip. DrawSphereInfo centres the strip, and DrawMigrationFrame
    /// sizes its two top corner pieces to fill the space on either side of it.
    /// </summary>
    private float sphereInfoAreaWidth = 454.0f;
    private float waldoIconAlpha;
    /// <summary>
    /// Set by the non-avatar branch of ReallyLoadImageThumbnail and cleared by StopOwnershipMode.
    /// While it is null, DrawOwnershipFrame skips the picture inside the left image frame.
    /// </summary>
    private Texture2D getInfoSpeciesPicture;
    /// <summary>
    /// Set by the avatar branch of ReallyLoadImageThumbnail. DrawOwnershipFrame checks it before
    /// drawing the right-hand picture.
    /// </summary>
    private Texture2D getInfoMakerPicture;
    /// <summary>
    /// This field and the four below are filled by UpdateCollectionFrame and shown as text by the
    /// ownership frame draws.
    /// </summary>
    private string infoVariantName = string.Empty;
    private string infoMakerName = string.Empty;
    private string infoItemName = string.Empty;
    private string infoBirthplaceName = string.Empty;
    private string infoMakerLocation = string.Empty;
    public Texture2D notificationInfoImgFrame;
    public Texture2D infoLeftBackgroundImage;
    public Texture2D infoRightBackgroundImage;
    public Texture2D infoCloseBtn;
    public Texture2D infoOwnedBar;
    /// <summary>
    /// True from OpenInfoPanel until CloseInfoPanel, RemoveVariantAndMakerInfo, ownership mode or
    /// the faded-GUI cleanup clears it.
    /// </summary>
    private bool isInfoPanelsDisplayed = false;
    /// <summary>
    /// A pending request to open the info panel. UpdateInfoPanel sets it and OpenInfoPanel consumes
    /// it. Every menu opener and ClosePanels clear it, which drops a request that has not been
    /// drawn yet.
    /// </summary>
    private bool toUpdateInfoPanels = false;
    /// <summary>
    /// The variant id last passed to GUIStateManager.UpdateInfo, copied from infoVariantID when the
    /// panel opens.
    /// </summary>
    private int variantInInfoPanel = 0;
    public Texture2D tooltipBG;
    /// <summary>
    /// Looked up once in Start from GUISkinRef. DrawToolTip uses it for the dark under-layer of the
    /// shadowed tooltip text.
    /// </summary>
    private GUIStyle GUIToolTipStyle;
    /// <summary>
    /// Cleared at the start of PelranoOnGUI and DrawMenuBar. Every "if (!tooltipDisplay)
    /// SetupToolTip(...)" guard reads it, so once it is true no later control in that pass updates
    /// the tooltip anchor.
    /// </summary>
    private bool tooltipDisplay = false;
    /// <summary>
    /// Tooltip anchor in menubar-group coordinates, written by SetupToolTip when the hovered
    /// tooltip matches and read by DrawToolTip.
    /// </summary>
    private float tooltipDisplayXOrigin = 0.0f;
    private float tooltipDisplayYOrigin = 0.0f;
    private GUIStyle primaryIconStyle;
    private GUIStyle infoPanelTextWht;
    private GUIStyle variantSelectionStyle;
    /// <summary>
    /// When true, UpdateMousePositionAndHoverState keeps isMouseCursorOverUI set even outside the
    /// top and bottom bands, so a hovered control elsewhere still holds the fade.
    /// </summary>
    private bool isMouseHoverStateSetByToolTip = false;
    public Texture2D sphereInfoTextUserIcon;
    public Texture2D defaultUserIcon;
    public Texture2D defaultFlagIcon;
    public Texture2D passportBG;
    public Texture2D clicksBG;
    public Texture2D clicksCountIcon;
    public Texture2D clicksGoalIcon;
    /// <summary>
    /// The info selection: variant, owner user and owned id. UpdateInfoPanel stores them and
    /// OpenInfoPanel forwards them to GUIStateManager. The IsInfoPanelOpenOn* checks compare
    /// against them.
    /// </summary>
    private int infoVariantID = 0;
    private int infoVariantOwnerUserID = 0;
    private int infoVariantOwnedID = 0;
    /// <summary>
    /// True only when the clicked creature belongs to another user and the caller reported a first
    /// click. UpdateInfoPanel resets it to false on every accepted request.
    /// </summary>
    private bool infoVariantOwnedFirstClick = false;
    /// <summary>
    /// Set by DrawFirstSightingMessage and cleared by RemoveVariantAndMakerInfo.
    /// </summary>
    private bool drawFirstSightingMessage = false;
    public Texture2D migrationFrame;
    public Texture2D migrationFrameTopLeft;
    public Texture2D migrationFrameTopRight;
    public Texture2D ownershipFrame;
    public Texture2D ownershipFrameBottom;
    public Texture2D ownershipFrameTop;
    /// <summary>
    /// While true, UpdateInfoPanel ignores requests. UpdateCollectionFrame and both frame draw
    /// methods set it. PelranoOnGUI clears it once the timer, ownership mode and both frame fades
    /// are all off.
    /// </summary>
    private bool isFullscreenFrameDisplayed = false;
    /// <summary>
    /// Hides the whole HUD block in PelranoOnGUI, switches widgets to menubarAlpha, and makes the
    /// ownership frame draw. _StartOwnershipMode and the naming paths set it; the end of the frame
    /// fade-down clears it.
    /// </summary>
    private bool isInAgentOwnershipMode = false;
    /// <summary>
    /// Duration in seconds copied into fullscreenFrameTimer when UpdateCollectionFrame is called
    /// with use_timer true.
    /// </summary>
    private float fullscreenFrameTime = 3.0f;
    /// <summary>
    /// Counts down in PelranoOnGUI while positive. While it runs, the frame section stays active
    /// even outside ownership mode.
    /// </summary>
    private float fullscreenFrameTimer;
    /// <summary>
    /// Tint for the ownership frame. It rises at 0.35 per second (about 2.9 s from 0) and falls at
    /// 0.9 per second (about 1.1 s from 1).
    /// </summary>
    private float fullscreenFrameAlpha = 1.0f;
    private bool fullscreenFrameIsFadingDown;
    private bool fullscreenFrameIsFadingUp;
    // FACEBOOK
    public Texture2D facebookConnectBG;
    public Texture2D facebookShareBG;
    /// <summary>
    /// The image shown in the connect, share and success panels. It holds a downloaded thumbnail,
    /// the cached naming texture, facebookConnectIconDefault, or the current photo.
    /// </summary>
    private Texture2D facebookConnectIcon;
    public Texture2D facebookConnectIconDefault;
    public Texture2D facebookSaveIconInactive;
    public Texture2D facebookSuccessfulPostBG;
    /// <summary>
    /// The image URL passed to Facebook.SharePost. It is set together with facebookConnectIcon on
    /// each setup path.
    /// </summary>
    private string facebookShareImgURL;
    private string facebookConnectText;
    private string facebookShareTitleText;
    /// <summary>
    /// The variant id remembered by SetupFacebookConnectPanel and reused by
    /// StartCreatingSharePromptBasedOnConnectPromptType. ResetFacebookShareVars sets it to -1.
    /// </summary>
    private int facebookConnectVariantIDRef;
    /// <summary>
    /// Which prompt is active. It selects the share text after connecting and the message in the
    /// success panel, and is reset to Blank.
    /// </summary>
    public ConnectPromptType facebookConnectType;
    /// <summary>
    /// Set by the connect panel's Connect button and exposed through IsUserConnectingToFBViaPrompt.
    /// Nothing in this class clears it.
    /// </summary>
    private bool isUserConnectingToFBViaPrompt;
    /// <summary>
    /// One-way switch set by BlockAllFacebookPosts. Every connect and share setup path checks it,
    /// and no method here resets it.
    /// </summary>
    private bool blockAllFacebookPrompts;
    private bool displayFacebookConnectPanel;
    private bool displayFacebookSharePanel;
    private bool displayFacebookSuccessfulPost = false;
    /// <summary>
    /// This flag and the next are only stored and reported through their Has/User accessor pairs;
    /// no drawing here reads them.
    /// </summary>
    private bool hasUserSharedFirstSighting;
    private bool hasUserSharedGlobalMigration;
    /// <summary>
    /// Set by OpenTravelPanel and cleared when the travel toggle closes or the destination panel is
    /// closed.
    /// </summary>
    private bool drawTravelDestMenu = false;
    /// <summary>
    /// Read through HoldGraffitiCamForInitialDiveIn. The selection panel clears it when the player
    /// picks a creature or closes the panel.
    /// </summary>
    private bool holdGraffitiCamForIntro = false;
    /// <summary>
    /// Set by MainMenuOpen and OpenStoreMenu, cleared by MainMenuClose. The naming paths check it
    /// through isMainMenuOpen before closing the menu.
    /// </summary>
    private bool isMainMenuVisible = false;
    // Menubar
    private float menubarAlpha = 0.0f;
    private bool menuBarIsFadingDown = false;
    private bool menuBarIsFadingUp = false;
    // Fade Value
    private bool isMenuBarAlphaUsed = false;
    /// <summary>
    /// Full opacity. Fade-ups stop here, and the hold logic compares currentAlpha against it with
    /// exact equality, which is why FadeCurrentAlphaUp snaps to it.
    /// </summary>
    private float normalAlpha = 1.0f;
    private bool cursorIsFadingUp = false;
    /// <summary>
    /// Set when a fade-down reaches fadeTo. While it is set, the per-frame cleanup closes transient
    /// panels and no new fade timer starts.
    /// </summary>
    private bool cursorIsFaded = false;
    /// <summary>
    /// True only while a StartFadeTimer coroutine is inside its 3.2-second wait.
    /// </summary>
    private bool fadeTimerStart;
    /// <summary>
    /// Raised by hold activity during the wait, so StartFadeTimer discards its result instead of
    /// starting a fade.
    /// </summary>
    private bool invalidateTransTimer;
    /// <summary>
    /// Floor of every fade-down. At 0 the auto-fade hides the HUD completely.
    /// </summary>
    private float fadeTo = 0.0f;
    /// <summary>
    /// Alpha change per second for normal fades: a full swing from 1 to 0 takes about 2.9 s.
    /// </summary>
    private float fadeRate = 0.35f;
    /// <summary>
    /// Working value that the fade methods step. currentAlpha copies it before each step, so it
    /// trails by one step.
    /// </summary>
    private float fadeValue = 0.0f;
    /// <summary>
    /// Alpha applied to most HUD drawing and exposed by GetCurrentAlpha.
    /// </summary>
    private float currentAlpha;
    /// <summary>
    /// Set by FadeEntireGUIIn and FadeEntireGUIOut. It blocks mouse-driven fade-ups and speeds
    /// fade-downs to 0.9 per second. Only a completed FadeCurrentAlphaUp clears it.
    /// </summary>
    private bool currentAlphaOverride = false;
    /// <summary>
    /// Set when a whole-GUI fade-out starts and cleared when a whole-GUI fade-in starts.
    /// PelranoOnGUI hides the top row while it is set.
    /// </summary>
    private bool isEntireGUIFaded = false;
    /// <summary>
    /// Starts true, so the first Update begins stepping alpha down from 1. If any hold condition is
    /// active, the next frame switches to fading up because currentAlpha is no longer exactly
    /// normalAlpha.
    /// </summary>
    private bool cursorIsFadingDown = true;
    /// <summary>
    /// Starts true so the first frame counts as mouse movement and holds the GUI.
    /// </summary>
    private bool cursorIsMoving = true;
    /// <summary>
    /// Set by the screen-edge bands, by a matching tooltip hover, by SetCursorOverUIButton and by a
    /// destination click. It is a hold condition and gates extended-hover counting.
    /// </summary>
    private bool isMouseCursorOverUI = false;
    /// <summary>
    /// Once set, hold conditions stop blocking the fade. Only mouse movement, a click or a held
    /// button clears it again.
    /// </summary>
    private bool forceFadeOutForExtendedHover = false;
    private bool extendedFadeTimerStart = false;
    /// <summary>
    /// Whole seconds of continuous hover at full alpha, added one per StartExtendedFadeTimer run.
    /// </summary>
    private float currentExtendedUIHoverTimeCount = 0.0f;
    private float extendedUIHoverLimit = 60.0f;
    /// <summary>
    /// Mouse position from the previous Update. It starts at the zero vector.
    /// </summary>
    private Vector3 lastPosition;

    private CritterInfo travelingCritter = null;

    public Texture2D lostConnectionImage;
    /// <summary>
    /// Tint of the lost-connection notice. It starts at 0 and rises at 0.35 per second, reaching 1
    /// after about 2.9 s.
    /// </summary>
    private float lostConnectionAlpha;
    /// <summary>
    /// Set by StartDrawingLostConnectionNotification. Nothing in this class clears it.
    /// </summary>
    private bool isConnectionLost = false;

    //SCALING
    private float nativeRatio = 1.3333f;
    /// <summary>
    /// Screen width divided by 1280. It starts at 1 and is recomputed in Start and
    /// ResetScreenPositions.
    /// </summary>
    private float xScale = 1.0f;

    // CACHED UI VARS
    private bool toggleInventoryMenu = false;
    private bool toggleStoreMenu = false;
    private bool toggleTravelMenu = false;
    /// <summary>
    /// Set at the end of SetupDestinationSelectionPanel. ResetDestinationSelectionVars and most
    /// menu openers clear it.
    /// </summary>
    private bool isDestinationSelectionPanelDataLoaded = false;
    /// <summary>
    /// Rebuilt by SetupDestinationSelectionPanel with one entry per owned sphere other than the
    /// current one. ResetDestinationSelectionVars empties it.
    /// </summary>
    private List<DestinationButtonData> destinationSelectionArray = new List<DestinationButtonData>();
    public Texture2D sendTravelBG;
    public Texture2D travelBtnLinkedIcon;
    private bool toggleInviteFacebookPanel = false;
    private bool toggleInviteEmail = false;
    /// <summary>
    /// The text field values. Each starts at its placeholder below, and a send is refused while
    /// either still equals its placeholder.
    /// </summary>
    private string inviteAddress;
    private string inviteName;
    private string inviteAddressDefaultTxt = "Input email address";
    private string inviteNameDefaultTxt = "Input friend's name";
    private bool toggleLoginMenu = false;
    private bool displayLoginRegisterPanel = false;
    /// <summary>
    /// Login form values. Each starts at its placeholder and returns to it after a close or a login
    /// event.
    /// </summary>
    private string loginEmail;
    private string loginPassword;
    private string loginEmailDefaultTxt = "Input email address";
    private string loginPasswordDefaultTxt = "Input password";
    private bool toggleSignupMenu = false;
    // SOCIAL ROLLOUT
    private bool toggleSocialRollout = false;
    public Texture2D facebookConnectInactive;
    public Texture2D facebookInviteInactive;
    // SETTINGS ROLLOUT
    private bool toggleSettingsRollout = false;
    public Texture2D settingsRolloutTopImg;
    public Texture2D settingsRolloutBodyImg;
    /// <summary>
    /// Overwritten in Start from the stored setting. True draws the "Audio On" style, and switching
    /// it off calls SetGlobalMute(true).
    /// </summary>
    private bool toggleSound = true;
    /// <summary>
    /// Set only by OpenMakerProfileMenu. While it is set, RemoveVariantAndMakerInfo also closes the
    /// main menu.
    /// </summary>
    private bool isMakerProfilePanelOpen = false;
    // COLLECTION SELECTION PANEL
    public Texture2D variantSelectionBG;
    /// <summary>
    /// Downloaded by ReallySetupVariantToOwn and drawn on both sides of the selection panel. It is
    /// cleared when a selection closes the panel.
    /// </summary>
    private Texture2D selectVariantCompletionBadge;
    /// <summary>
    /// Maps each downloaded thumbnail to the collection item id it came from.
    /// DrawVariantSelectionPanel draws one button per entry.
    /// </summary>
    private Dictionary<Texture2D, int> variantSelectionArray = new Dictionary<Texture2D, int>();
    public Texture2D variantSelectionHover;
    public Texture2D variantSelectionPressed;
    private bool isVariantSelectionPanelVisible = false;
    /// <summary>
    /// Set last by ReallySetupVariantToOwn, after every thumbnail and the badge are downloaded. The
    /// panel stays hidden until then.
    /// </summary>
    private bool isVariantSelectionPanelDataLoaded = false;
    /// <summary>
    /// Set during the draw pass when the player picks or closes. At the end of that same draw call
    /// it is reset together with the panel's visibility.
    /// </summary>
    private bool hasPlayerMadeVariantSelection = false;
    private string selectVariantTitleText = string.Empty;
    public Texture2D variantNameBG;
    public Texture2D variantSelectionTexture;
    /// <summary>
    /// Cached texture of the creature chosen for naming. When it is non-null, the naming and social
    /// prompts use it instead of downloading.
    /// </summary>
    private Texture2D variantChosenTonameFromSetTexture;
    private string variantChosentonameFromSetURL;
    /// <summary>
    /// True from a real selection until naming completes. It holds the fade, switches widgets to
    /// menubarAlpha, and blocks FadeMenubarIn.
    /// </summary>
    private bool isVariantToNameSelected = false;
    private string nameVariantPanelTxtDefaultTxt = "Input new name";
    private string nameVariantPanelTxt;
    /// <summary>
    /// The owned record to name. -1 means none.
    /// </summary>
    private int variantChosenToNameOwnedID = -1;
    /// <summary>
    /// Variant used for the naming texture download and the local-object check. 0 is the initial
    /// value, and -1 is set after a close or a completed naming.
    /// </summary>
    private int variantChosenToNameFromSetID = 0;
    private string variantChosenToNameVarName = string.Empty;
    /// <summary>
    /// While true, PelranoOnGUI draws the name panel and the fade is held.
    /// </summary>
    private bool isVariantPurchased = false;
    // PHOTO
    public Texture2D fullscreenExitLabel;
    /// <summary>
    /// True only during the OnGUI pass in which the next-camera button fired. IsCameraButtonPressed
    /// exposes it.
    /// </summary>
    public bool isCameraButtonPressed = false;
    public Texture2D menubarCameraBtnInactive;
    public Texture2D menubarPhotoBtnInactive;
    private string photoUserComment;
    private string photoUserCommentDefault = "Add comment";
    // FISH NAMES
    public Texture2D fishNameBG;
    public Texture2D ownershipDotImg;
    public Texture2D strangerDotImg;
    public Material fishNameTextMaterial;
    public Material fishNameOwnedRoamerTextMaterial;
    public Font fishNameTextFont;
    /// <summary>
    /// Fish name label toggle from the settings rollout. It is passed to
    /// GUIMasterManager.SetFishNameLabels when it changes.
    /// </summary>
    private bool toggleFishName = false;
    public Texture2D photoFrame;

    // OWNERSHIP VARS
    public float ownershipTopYPos;
    /// <summary>
    /// Nudged by one pixel per call to IncreaseOwnershipYPos or DecreaseOwnershipYPos.
    /// </summary>
    public float ownershipBottomYPos;
    public float ownershipTopHeight;



    /// <summary>
    /// Input.anyKey is also true while a mouse button is held, so this flag counts clicks as well
    /// as keys.
    /// </summary>
    public bool isKeyboardPressed;

    static Log log = Log.GetLog(typeof(GUIGraffitiManager).FullName);

    public static GUIGraffitiManager Singleton { get { return singleton; } }

    /// <summary>
    /// Runs before any static member can be used safely. useGUILayout = false skips Unity's
    /// GUILayout pass for this component; all drawing here uses explicit Rects.
    /// </summary>
    void Awake()
    {
        useGUILayout = false;
        // The last instance to wake wins. An earlier instance can no longer be reached through the
        // static members.
        singleton = this;

        // Init vars
        nameVariantPanelTxt = nameVariantPanelTxtDefaultTxt;
        photoUserComment = photoUserCommentDefault;
        inviteAddress = inviteAddressDefaultTxt;
        inviteName = inviteNameDefaultTxt;
        loginEmail = loginEmailDefaultTxt;
        loginPassword = loginPasswordDefaultTxt;

        // Opaque until Start aligns fadeValue with it.
        currentAlpha = normalAlpha;
    }

    /// <summary>
    /// Before Start has run this returns the field's initial value of 1.
    /// </summary>
    public static float GetXScale() {
        return singleton.xScale;
    }

    /// <summary>
    /// Scales the transform's x so layouts authored at the 4:3 native ratio fit other aspect
    /// ratios. The x scale is set to the native ratio divided by the current ratio. xScale is
    /// the screen width relative to a 1280-pixel reference; at 1920 wide it is 1.5.
    /// </summary>
    void Start()
    {
        // native res transform -- scale to keep elements on screen on resolutions other than default
        float currentRatio = (float)CameraManager.ScreenWidth / (float)CameraManager.ScreenHeight;
        // At 16:9 (ratio about 1.778) this gives 1.3333 / 1.778 ≈ 0.75, narrowing the x axis by a
        // quarter.
        transform.localScale = new Vector3(nativeRatio / currentRatio, 1.0f, 1.0f);
        xScale = (float)CameraManager.ScreenWidth / 1280.0f;

        // Fades step from fadeValue, so it starts at full opacity to match currentAlpha.
        fadeValue = normalAlpha;

        // CACHED ACQUIRED LOADED UI ELEMENTS
        GUIToolTipStyle = GUISkinRef.FindStyle("tooltip");
        // The styles are looked up once here and reused. variantSelectionStyle is later mutated in
        // place, so each change persists in the skin.
        primaryIconStyle = GUISkinRef.FindStyle("primaryIconStyleImg");
        infoPanelTextWht = GUISkinRef.FindStyle("infoPanelText-Wht");
        variantSelectionStyle = GUISkinRef.FindStyle("variantSelectionHover");

        // SETUP DEFAULT UI VALUES
        isMainMenuVisible = false;
        isInfoPanelsDisplayed = false;
        toUpdateInfoPanels = false;
        // A stored value greater than 0 turns the sound toggle on. The stored preference is read
        // only here; this class never writes it back.
        toggleSound = PlayerPrefs.GetInt(UserManager.AudioMuteSetting, 0) > 0;
        log.Debug("Now this variable is used: " + toUpdateInfoPanels);
        // Unsubscribed in OnDestroy. Both sides assume TravelCameraMode.Singleton exists at that
        // time.
        TravelCameraMode.Singleton.TravelFinished += ForceStopTravelingIcon;
    }

    /// <summary>
    /// Switches the shared "Global" web panel to the store page and then shows it. ShowInventory
    /// differs only in the page name.
    /// </summary>
    public static void ShowStore()
    {
        JSBridge.ExecuteJavascriptInPanel("Global", "loadPanel( 'store' );");
        PanelManager.ShowPanel("Global");
    }

    public static void ShowInventory()
    {
        JSBridge.ExecuteJavascriptInPanel("Global", "loadPanel( 'userinfo' );");
        PanelManager.ShowPanel("Global");
    }

    /// <summary>
    /// Hides the web panels without touching any toggle flag, unlike CloseWebBrowserView and
    /// ClosePanels.
    /// </summary>
    public static void HidePanels()
    {
        PanelManager.HidePanels();
    }

    /// <summary>
    /// Besides hiding the panels, this clears only the store and inventory toggles, so their
    /// menubar buttons draw as off again.
    /// </summary>
    public static void CloseWebBrowserView()
    {
        PanelManager.HidePanels();
        singleton.toggleStoreMenu = false;
        singleton.toggleInventoryMenu = false;
    }

    /// <summary>
    /// The order matters: movement, hover and keyboard state are refreshed before the fade logic
    /// reads them in the same frame.
    /// </summary>
    void Update()
    {
        Vector3 mousePos = CameraManager.MousePosition;
        UpdateMousePositionAndHoverState(mousePos);
        UpdateKeyboardState();
        UpdateGuiTransparencyBasedOnMouseMovement();
    }

    public static void CheckFirstNamedVariantStatus()
    {
    }

    /// <summary>
    /// Both branches clear holdGraffitiCamForIntro. Only a null cookie also calls
    /// SetFirstVariantNamedCookie.
    /// </summary>
    private void CheckFirstVariantNamedCookie(string the_cookie)
    {
        if (the_cookie != null) {
            holdGraffitiCamForIntro = false;
        } else {
            holdGraffitiCamForIntro = false;
            SetFirstVariantNamedCookie();
        }
    }

    private void SetFirstVariantNamedCookie()
    {
    }

    /// <summary>
    /// PelranoOnGUI shows the label only while this is on and the intro or travel camera is active.
    /// </summary>
    public static void SetLoadingPercentageActive(bool active)
    {
        singleton.loadingPercentageActive = active;
    }

    /// <summary>
    /// The input is clamped to 0..1 and truncated to whole percent. For example, 0.999 gives 99%,
    /// and 1.4 gives 100%.
    /// </summary>
    public static void SetLoadingPercentage(float percentage) {
        percentage = Mathf.Clamp01(percentage);

        singleton.loadingPercentage = (int)(percentage * 100);
        singleton.loadingPercentageText = singleton.loadingPercentage.ToString() + "%";
    }

    /// <summary>
    /// Per-frame IMGUI entry point. Order matters: loading visuals come first, then the ownership
    /// frame, travel UI, visiting and coming-soon overlays, then the main HUD. The lost-connection
    /// notice and loading icon come last so they are drawn above everything else. GUI.color is
    /// reset between sections because each section tints with its own alpha, and a leftover tint
    /// would bleed into the next section.
    /// </summary>
    public override void PelranoOnGUI()
    {
        // Each call starts from an untinted colour and the main skin, so a tint or skin left by
        // the previous call does not carry over.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        GUI.skin = GUISkinRef;

        // Cleared for each call so tooltip matching starts fresh. The first SetupToolTip whose
        // tooltip matches sets it again.
        tooltipDisplay = false;
        // The camera modes are sampled once so the sections of this call agree with each other.
        // The intro branch below queries the travel mode again.
        bool is_in_intro = CameraManager.IsInIntroCamMode();
        bool is_in_travel = CameraManager.IsInTravelCamera();

        // LOADING SCREEN
        if(is_in_intro) {
            // Drawn every call until its alpha is used up. DrawLoadingScreen then clears
            // drawLoadingScreen itself.
            if(drawLoadingScreen) {
                DrawLoadingScreen();
            }
            // Inside intro mode the icon is drawn here only while the travel camera is also
            // active. The unconditional draw at the end of OnGUI covers every other case, so in
            // travel-plus-intro the icon is drawn twice per frame.
            if(displayLoadingIcon && CameraManager.IsInTravelCamera()) {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, loadingIconAlpha);
                DrawLoadingIcon();
            }
        }


        // LOADING PERCENTAGE
        if (loadingPercentageActive && (is_in_intro || is_in_travel))
            {
                // The percentage ignores every GUI fade. Its y is measured up from ScreenTop.
                GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                GUI.Label(new Rect(loadingPercentageX, CameraManager.ScreenTop - loadingPercentageY, loadingPercentageWidth, loadingPercentageHeight), loadingPercentageText, "loadingPercentage");
            }

        // SPECIES MOMENT FRAME -- DOWNLOAD LIMIT
        if(fullscreenFrameTimer > 0.0f || isInAgentOwnershipMode || fullscreenFrameIsFadingDown || fullscreenFrameIsFadingUp) {
            // The timer is decremented inside OnGUI, which can run several times per frame (layout
            // and repaint), so it may run down faster than real time.
            fullscreenFrameTimer -= Time.deltaTime;
            GUI.color = new Color(1.0f, 1.0f, 1.0f, fullscreenFrameAlpha);
            if(isInAgentOwnershipMode) {
                DrawGraffitiOwnershipFrame();
            }
        } else {
            // This is the only place that clears the displayed flag, once none of the four
            // conditions holds. That re-enables UpdateInfoPanel.
            isFullscreenFrameDisplayed = false;
        }

        // The migration frame and travel UI draw at full opacity and are not affected by the HUD
        // fade.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        if(displayMigrationFrame) {
            DrawMigrationFrame();
        }
        if(is_in_travel) {
            GUITravel.DrawTravelUI();
        }

        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
        // The visiting-gallery overlay is drawn only outside the travel camera.
        if(!is_in_travel && GUIStateManager.isVisitingUserGallery) {
            GUIVisitingSphere.DrawVisitingSphereUI();
        }

        // COMING SOON SPHERE
        if(GUIStateManager.isInComingSoonSphere && !is_in_travel) {
            GUIComingSoon.DrawComingSoon();
        }


        // The main skin and the cursor-driven alpha are restored before the HUD, since the
        // overlays above may have changed either one.
        GUI.skin = GUISkinRef;
        GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);

        // The whole HUD is suppressed while in intro, travel, tutorial, ownership mode, photo
        // capture, or coming-soon states. Any new HUD element placed inside this block inherits
        // those exclusions.
        if(!GUIStateManager.isTravelingToComingSoonSphere && !GUIStateManager.isInComingSoonSphere && !is_in_intro && !isInAgentOwnershipMode && !PhotoManager.IsTakingPhoto() && !is_in_travel && !GUIStateManager.isTutorialActive) {
            // GUI ELEMENTS WAIT UNTIL FIRST TIME GUEST COMPLETES ALL MESSAGES
            if( (!UserManager.firstTimeGuest) || ( MessageManager.messagesCompleted > 0 ) ) {
                GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);

                // The floating panel is drawn only after its own setup has finished.
                if(GUIFloatingPanel.isPanelSetupComplete) {
                    GUIFloatingPanel.DrawPanel();
                }

                // The top row hides under a large web view and during a whole-GUI fade.
                if(!GUIStateManager.isLargeWebviewVisible && !isEntireGUIFaded) {
                    GUITopRow.DrawTopRow();
                }

                // The personal panel is skipped while TimesSquareManager.isTimesSquare is set.
                if(!TimesSquareManager.isTimesSquare) {
                    GUIPersonalPanel.DrawPersonalPanel();
                }
                GUIActivityPanel.DrawActivityPanel();
                // The skin is restored because the panel draws above may have switched it.
                GUI.skin = GUISkinRef;

				// Opening the info panel is deferred to the draw pass. UpdateInfoPanel only sets
				// this flag, so the panel opens on the next OnGUI call rather than during the call
				// that requested it.
				if(toUpdateInfoPanels) {
					OpenInfoPanel();
				}
				
                // Both flags are needed. Visibility is set at request time, but the data flag
                // waits for the coroutine's downloads, so the panel appears only once its
                // thumbnails exist.
                if(isVariantSelectionPanelVisible && isVariantSelectionPanelDataLoaded) {
                    DrawVariantSelectionPanel();
                }

                // The name panel stays up while isVariantPurchased is set. DrawNameVariantPanel
                // itself returns early until the variant's item object is local.
                if(isVariantPurchased) {
                    DrawNameVariantPanel();
                }

                // While the menubar is fading, a name prompt is up, or ownership mode is active,
                // widgets use menubarAlpha instead of the cursor-driven currentAlpha.
                // currentAlphaOverride (a whole-GUI fade) takes priority and forces currentAlpha.
                if((menuBarIsFadingDown || menuBarIsFadingUp || isVariantNameInputDisplayed() || isInAgentOwnershipMode) && currentAlphaOverride == false) {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, menubarAlpha);
                    // Later sections read this flag to decide which base alpha to multiply their
                    // own fade by, so it has to be set before the event stream and messages are
                    // drawn.
                    isMenuBarAlphaUsed = true;
                } else {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
                    isMenuBarAlphaUsed = false;
                }

                // Drawn every call while the email invite toggle is on. Its own close and send
                // buttons clear the toggle.
                if(toggleInviteEmail) {
                    DrawEmailInvitePanel();
                }


                if(EventStreamManager.IsEventStreamObjectReady()) {
                    // Cinematic event-stream items always draw fully opaque, ignoring every GUI
                    // fade.
                    if(EventStreamManager.isCinematic) {
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    } else if(isMenuBarAlphaUsed) {
                        // The item's own alpha is multiplied by the active base alpha. For
                        // example, a menubar at 0.5 and an item at 0.8 give 0.4.
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, menubarAlpha * EventStreamManager.GetEventStreamObjectAlpha());
                    } else {
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha * EventStreamManager.GetEventStreamObjectAlpha());
                    }
                    DrawEventStream();
                }

                // Messages use their own skin. Each message type below switches skins before
                // updating or drawing.
                GUI.skin = GUIMessageSkinRef;
                // forceMessageFadingOut keeps messages updating even when hidden or inactive, so a
                // fade-out already in progress can finish.
                if(MessageDisplayManager.forceMessageFadingOut || (MessageDisplayManager.isMessageDisplayManagerActive && !GUIStateManager.hideMessage)) {
                    MessageDisplayManager.UpdateMessages();
                    if(MessageDisplayManager.isCurrentUserMessageReady) {
                        float message_alpha = 0.0f;
                        if(isMenuBarAlphaUsed) {
                            message_alpha = menubarAlpha * MessageDisplayManager.messageCurrentAlpha;
                        } else {
                            message_alpha = currentAlpha * MessageDisplayManager.messageCurrentAlpha;
                        }
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, message_alpha);
                        MessageDisplayManager.DrawUserMessage();
                    }
                }

                // Unlike the main message block, this has no forced fade-out path and no
                // hideMessage check.
                if(SmallMessageDisplayManager.isSmallMessageDisplayManagerActive) {
                    SmallMessageDisplayManager.UpdateMessages();
                    if(SmallMessageDisplayManager.isCurrentUserMessageReady) {
                        float message_alpha = 0.0f;
                        if(isMenuBarAlphaUsed) {
                            message_alpha = menubarAlpha * SmallMessageDisplayManager.messageCurrentAlpha;
                        } else {
                            message_alpha = currentAlpha * SmallMessageDisplayManager.messageCurrentAlpha;
                        }
                        GUI.color = new Color(1.0f, 1.0f, 1.0f, message_alpha);
                        SmallMessageDisplayManager.DrawSmallMessage();
                    }
                }

                // The side and info-panel message managers update and draw under their own skins.
                GUI.skin = GUISideMessageSkinRef;
                SideMessageManager.UpdateSideMessages();

                GUI.skin = GUIInfoPanelMessageSkinRef;
                InfoPanelMessageManager.UpdateSideMessages();

                // The main skin is restored for the social panels that follow.
                GUI.skin = GUISkinRef;

                // FACEBOOK CONNECT
                if(displayFacebookConnectPanel) {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    DrawFacebookConnectPanel();
                }

                if(displayFacebookSharePanel) {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    DrawFacebookSharePanel();
                }

                if(displayFacebookSuccessfulPost) {
                    GUI.color = new Color(1.0f, 1.0f, 1.0f, 1.0f);
                    DrawFacebookSuccessfulPostPanel();
                }
            }
        }

        // The tint is set before the check so the lost-connection image fades in from 0 as
        // DrawLostConnectionNotification raises the alpha.
        GUI.color = new Color(1.0f, 1.0f, 1.0f, lostConnectionAlpha);
        if(isConnectionLost) {
            DrawLostConnectionNotification();
        }

        // This second loading-icon draw runs in every camera mode, so outside intro mode the
        // travel icon still shows above the HUD.
        if(displayLoadingIcon) {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, loadingIconAlpha);
            DrawLoadingIcon();
        }
    }

    /// <summary>
    /// Replaces the user icon used by DrawSphereInfo and DrawPhoto.
    /// </summary>
    public static void SetSphereInfoUserIcon(Texture2D texture)
    {
        singleton.sphereInfoTextUserIcon = texture;
    }

    public static Texture2D GetSphereInfoUserIcon()
    {
        return singleton.sphereInfoTextUserIcon;
    }

    /// <summary>
    /// Runs once per Update. The flag is then one of the hold conditions that keep the GUI from
    /// fading.
    /// </summary>
    private void UpdateKeyboardState()
    {
        if (Input.anyKey)
        {
            isKeyboardPressed = true;
        }
        else
        {
            isKeyboardPressed = false;
        }
    }

    /// <summary>
    /// Updates the moving-cursor flag and the "over UI" flag from the mouse position.
    /// </summary>
    private void UpdateMousePositionAndHoverState(Vector3 mousePos)
    {
        // MOUSE MOVEMENT
        if(mousePos != lastPosition) {
            lastPosition = mousePos;
            cursorIsMoving = true;
        } else {
            cursorIsMoving = false;
        }

        // IS MOUSE OVER UI
        if( (mousePos.y <= 40.0f) || (mousePos.y >= CameraManager.ScreenHeight - 70.0f) ) {
            isMouseCursorOverUI = true;
        } else {
            // Outside the bands the flag is cleared only when no tooltip hover set it, so a
            // hovered control keeps it true.
            if( isMouseHoverStateSetByToolTip == false ) {
                isMouseCursorOverUI = false;
            }
        }
    }

    public static bool isCursorOverUIButton() {
        return singleton.isMouseCursorOverUI;
    }

    /// <summary>
    /// The flag lasts only until the next Update finds the cursor outside both bands with no
    /// tooltip hover, so a caller has to set it every frame to keep the GUI awake.
    /// </summary>
    public static void SetCursorOverUIButton() {
        singleton.isMouseCursorOverUI = true;
    }

    /// <summary>
    /// Lets other managers report their own control hover, which keeps isMouseCursorOverUI from
    /// being cleared outside the bands.
    /// </summary>
    public static void SetMouseHoverSetTooltip(bool hover_state) {
        singleton.isMouseHoverStateSetByToolTip = hover_state;
    }

    public static float GetCurrentAlpha() {
        return singleton.currentAlpha;
    }


    /// <summary>
    /// Logs the inputs of the fade hold test and the HUD visibility conditions from PelranoOnGUI,
    /// for tracing why the GUI is or is not fading.
    /// </summary>
    public static void DisplayTransDebugInfo()
    {
        PelranoLog.Ben("HOLD TRANSPARENCY BECAUSE OFFFFFF ________________________");
        PelranoLog.Ben("MOUSE CURSOR OVER UI = " + singleton.isMouseCursorOverUI);
        PelranoLog.Ben("menuBarIsFadingUp = " + singleton.menuBarIsFadingUp);
        PelranoLog.Ben("isVariantPurchased = " + singleton.isVariantPurchased);
        PelranoLog.Ben("isVariantToNameSelected = " + singleton.isVariantToNameSelected);
        PelranoLog.Ben("cursorIsMoving = " + singleton.cursorIsMoving);
        PelranoLog.Ben("AgentInteractionManager.hasPlayerClickedMouse() = " + AgentInteractionManager.hasPlayerClickedMouse());
        PelranoLog.Ben("Cursor is fading up = " + singleton.cursorIsFadingUp);
        PelranoLog.Ben("toggleInviteEmail = " + singleton.toggleInviteEmail);
        PelranoLog.Ben("toggleInviteFacebookPanel = " + singleton.toggleInviteFacebookPanel);
        PelranoLog.Ben("displayLoginRegisterPanel = " + singleton.displayLoginRegisterPanel);
        PelranoLog.Ben("MessageDisplayManager.isCurrentUserMessageReady = " + MessageDisplayManager.isCurrentUserMessageReady);
        PelranoLog.Ben("GUIStateManager.isFloatingPanelVisible = " + GUIStateManager.isFloatingPanelVisible);
        PelranoLog.Ben("GUIStateManager.isLargeWebviewVisible = " + GUIStateManager.isLargeWebviewVisible);
        PelranoLog.Ben("CURRENT ALPHA OVERRIDE = " + singleton.currentAlphaOverride);

        PelranoLog.Ben("********************************** ");
        PelranoLog.Ben("********************************** ");
        PelranoLog.Ben("********************************** ");
        PelranoLog.Ben("in_intro_camera = " + CameraManager.IsInIntroCamMode());
        PelranoLog.Ben("GUIStateManager.isTravelingToComingSoonSphere " + GUIStateManager.isTravelingToComingSoonSphere);
        PelranoLog.Ben("GUIStateManager.isInComingSoonSphere " + GUIStateManager.isInComingSoonSphere);
        PelranoLog.Ben("PhotoManager.IsTakingPhoto() " + PhotoManager.IsTakingPhoto());
        PelranoLog.Ben("in_travel_camera " + CameraManager.IsInTravelCamera());
        PelranoLog.Ben("GUIStateManager.isTutorialActive " + GUIStateManager.isTutorialActive);
        PelranoLog.Ben("UserManager.firstTimeGuest " + UserManager.firstTimeGuest);
        PelranoLog.Ben("MessageManager.messagesCompleted > 0 " + MessageManager.messagesCompleted);
    }

    /// <summary>
    /// Drives the whole-GUI auto fade. Any activity in the hold list keeps the GUI at full alpha
    /// and cancels a pending fade timer. Inactivity starts a 3.2 s timer after which the GUI fades
    /// down. A cursor resting over the UI bands for more than extendedUIHoverLimit seconds (counted
    /// once per second by a coroutine) forces a fade anyway.
    /// </summary>
    private void UpdateGuiTransparencyBasedOnMouseMovement()
    {
        // Adding a condition here keeps the GUI from fading whenever that condition is true. The
        // intro camera and open panels are included so the UI never dims under them.
        bool holdTransparency = GUIStateManager.BluActiveState == BluActiveStateEnum.GuestClickTutorial || isMouseCursorOverUI || menuBarIsFadingUp || isVariantPurchased || isVariantToNameSelected || cursorIsMoving || AgentInteractionManager.hasPlayerClickedMouse() || isKeyboardPressed || CameraManager.IsInIntroCamMode() || cursorIsFadingUp || toggleInviteEmail || toggleInviteFacebookPanel || displayLoginRegisterPanel || MessageDisplayManager.isCurrentUserMessageReady || GUIStateManager.isFloatingPanelVisible || GUIStateManager.isLargeWebviewVisible;

        // Once an extended-hover fade is forced, hold conditions are ignored until the mouse moves
        // or clicks; the else branch handles that reset.
        if(holdTransparency && !forceFadeOutForExtendedHover) {
            if(fadeTimerStart) {
                // This does not stop the coroutine. It marks the timer's result as invalid, so
                // StartFadeTimer discards it when it wakes up.
                invalidateTransTimer = true;
            }
            // A fade-up is started only when not under a whole-GUI override, so an explicit
            // FadeEntireGUIOut is not undone by mouse movement.
            if(!currentAlphaOverride && currentAlpha != normalAlpha) {
                cursorIsFadingUp = true;
                cursorIsFaded = false;
                cursorIsFadingDown = false;
                fadeTimerStart = false;
                currentExtendedUIHoverTimeCount = 0.0f;
                forceFadeOutForExtendedHover = false;
                extendedFadeTimerStart = false;
            }
            // Extended-hover counting happens only at full alpha, so it measures time spent
            // resting over the UI with the GUI fully shown.
            if(currentAlpha == normalAlpha) {
                if(isMouseCursorOverUI && !GUIStateManager.IsAnyNonUpdatePanelOpen()) {
                    // The count goes up by 1 per StartExtendedFadeTimer run, so with a limit of 60
                    // the fade is forced after roughly 61 seconds of continuous hover.
                    if(currentExtendedUIHoverTimeCount > extendedUIHoverLimit) {
                        forceFadeOutForExtendedHover = true;
                    } else if(!extendedFadeTimerStart) {
                        StartCoroutine(StartExtendedFadeTimer());
                    }
                } else {
                    // Leaving the bands or opening a non-update panel clears the count and any
                    // forced fade.
                    currentExtendedUIHoverTimeCount = 0.0f;
                    forceFadeOutForExtendedHover = false;
                    extendedFadeTimerStart = false;
                }
            }
        } else {
            // Reached when nothing holds and also when an extended-hover fade is forced. In the
            // forced case, hold conditions such as the cursor over the UI no longer stop the fade
            // timer.
            currentExtendedUIHoverTimeCount = 0.0f;
            extendedFadeTimerStart = false;
            if((cursorIsMoving || AgentInteractionManager.isPlayedHoldingDownMouseButton() || AgentInteractionManager.hasPlayerClickedMouse()) && forceFadeOutForExtendedHover) {
                currentExtendedUIHoverTimeCount = 0.0f;
                forceFadeOutForExtendedHover = false;
                extendedFadeTimerStart = false;
            }
            // A new fade timer starts only when no fade-up, faded state, or pending timer exists,
            // so at most one StartFadeTimer is normally in flight.
            if(!cursorIsFadingUp && !cursorIsFaded && !fadeTimerStart) {
                StartCoroutine(StartFadeTimer());
            }
        }

        // Fade-down is applied before fade-up. Code that starts one fade clears the other flag,
        // except StartFadeTimer, which starts a fade-down only when no fade-up is running.
        if(cursorIsFadingDown) {
            FadeCurrentAlphaDown();
        }
        if(cursorIsFadingUp) {
            FadeCurrentAlphaUp();
        }
        // While fully faded, transient panels are closed every frame so they do not reappear with
        // stale content when the GUI fades back up.
        if(cursorIsFaded) {
            if(isInfoPanelsDisplayed) {
                DebugDisplay.AddDebugText("Info panel Destroyed due to UI FADE");
                // The flag is cleared here before CloseInfoPanel, which also hides every web
                // panel.
                isInfoPanelsDisplayed = false;
                CloseInfoPanel();
            }
            if(GUIStateManager.isInfoPanelVisible) {
                GUIStateManager.CloseInfoPanel();
            }
            // Dismissing the success panel also resets the share state, so a later prompt starts
            // with no type and no cached texture.
            if(displayFacebookSuccessfulPost) {
                displayFacebookSuccessfulPost = false;
                ResetFacebookShareVars();
            }
            if(toggleSettingsRollout) {
                CloseSettingsRollout();
            }
            if(toggleSocialRollout) {
                CloseSocialRollout();
            }
        }

        // The menubar fades down at 0.9 per second (about 1.1 s from full) and up at 0.35 per
        // second (about 2.9 s from zero). DrawMenuBar repeats this same stepping, so calling both
        // in one frame doubles the rate.
        if(menuBarIsFadingDown) {
            menuBarIsFadingDown = true;
            menubarAlpha = menubarAlpha - 0.9f * Time.deltaTime;
            if(menubarAlpha < 0.0f) {
                menubarAlpha = 0.0f;
                menuBarIsFadingDown = false;
                menuBarIsFadingUp = false;
                displayMenubar = false;
            }
        } else if(menuBarIsFadingUp) {
            menuBarIsFadingUp = true;
            menubarAlpha = menubarAlpha + 0.35f * Time.deltaTime;
            if(menubarAlpha >= 1.0f) {
                menubarAlpha = 1.0f;
                menuBarIsFadingUp = false;
                menuBarIsFadingDown = false;
            }
        }
    }

    /// <summary>
    /// Waits 3.2 s, then begins the fade-down unless activity happened in the meantime.
    /// invalidateTransTimer is consumed (reset) here.
    /// </summary>
    private IEnumerator StartFadeTimer()
    {
        fadeTimerStart = true;
        yield return new WaitForSeconds(3.2f);
        fadeTimerStart = false;
        // A fade-up or mouse movement that began during the wait also cancels the fade, not only
        // an explicit invalidation.
        if(invalidateTransTimer || menuBarIsFadingUp || cursorIsFadingUp || cursorIsMoving) {
            invalidateTransTimer = false;
            yield break;
        }
        // Only the fade-down flag is set here. FadeCurrentAlphaDown then runs from the next
        // Update.
        cursorIsFadingDown = true;
    }

    /// <summary>
    /// Adds one second to the hover counter each time it runs. The caller restarts it while hover
    /// continues, so the counter approximates whole seconds of hover.
    /// </summary>
    private IEnumerator StartExtendedFadeTimer()
    {
        extendedFadeTimerStart = true;
        yield return new WaitForSeconds(1.0f);
        extendedFadeTimerStart = false;
        // With the caller restarting this each frame after it finishes, 61 runs pass the 60-second
        // limit.
        currentExtendedUIHoverTimeCount = currentExtendedUIHoverTimeCount + 1;
    }

    public static Material GetGUITextMaterial()
    {
        return singleton.fishNameTextMaterial;
    }

    public static Material GetGUITextMaterialForOwnedRoamer()
    {
        return singleton.fishNameOwnedRoamerTextMaterial;
    }

    public static Font GetGUITextFont()
    {
        return singleton.fishNameTextFont;
    }

    public static Texture2D GetFishNameLabelImg()
    {
        return singleton.fishNameBG;
    }

    public static Texture2D GetOwnershipDotImg()
    {
        return singleton.ownershipDotImg;
    }

    public static Texture2D GetStrangerDotImg()
    {
        return singleton.strangerDotImg;
    }

    /// <summary>
    /// currentAlpha is assigned before stepping, so the drawn alpha lags fadeValue by one frame. An
    /// override fade runs at 0.9 per second instead of fadeRate (0.35). On reaching fadeTo the GUI
    /// is marked faded, and under an override the menubar is hidden outright.
    /// </summary>
    private void FadeCurrentAlphaDown()
    {
        currentAlpha = fadeValue;

        if (currentAlphaOverride == true)
            fadeValue = fadeValue - 0.9f * Time.deltaTime;
        else
            fadeValue = fadeValue - fadeRate * Time.deltaTime;

        if (fadeValue < fadeTo)
        {
            fadeValue = fadeTo;
            cursorIsFadingDown = false;
            cursorIsFaded = true;
            // An override fade-out also hides the menubar at once instead of waiting for its own
            // fade.
            if (currentAlphaOverride == true)
            {
                menubarAlpha = 0.0f;
                displayMenubar = false;
            }
        }
    }

    /// <summary>
    /// Steps currentAlpha back toward normalAlpha at fadeRate. On arrival, an override fade also
    /// restores the menubar and releases the override, so auto-fading resumes only after a forced
    /// fade-in completes.
    /// </summary>
    private void FadeCurrentAlphaUp()
    {
        currentAlpha = fadeValue;

        // Fade-in always uses fadeRate, so an override fade-in takes about 2.9 s while an override
        // fade-out takes about 1.1 s.
        fadeValue = fadeValue + fadeRate * Time.deltaTime;
        if (fadeValue >= normalAlpha)
        {
            fadeValue = normalAlpha;
            // currentAlpha is snapped exactly to normalAlpha so the exact equality checks in the
            // hold logic match.
            currentAlpha = normalAlpha;
            cursorIsFadingUp = false;
            if (currentAlphaOverride == true)
            {
                menubarAlpha = 1.0f;
                // Releasing the override turns the mouse-driven fades back on.
                currentAlphaOverride = false;
            }
        }
    }

    /// <summary>
    /// The menubar is not faded in while a variant-name prompt is up, so the prompt stays the
    /// focus.
    /// </summary>
    private void FadeMenubarIn()
    {
        if (!isVariantNameInputDisplayed())
        {
            DebugDisplay.AddDebugText("START FADING THE MENUBAR INNNNNNNNNNN");
            displayMenubar = true;
            menuBarIsFadingDown = false;
            menuBarIsFadingUp = true;
        }
        else
        {
            DebugDisplay.AddDebugText("TRIED TO FADE MENU BAR IN AND FAILEDDDDDDDDD");
        }
    }

    /// <summary>
    /// Unlike FadeMenubarIn, this has no guard, so the fade-down starts even while a name prompt is
    /// up.
    /// </summary>
    private void FadeMenubarOut()
    {
        DebugDisplay.AddDebugText("START FADING THE MENUBAR OUTTTTTTTTTTT");
        menuBarIsFadingDown = true;
        menuBarIsFadingUp = false;
    }

    /// <summary>
    /// Returns true when no instance exists, so callers treat a missing GUI as faded.
    /// </summary>
    public static bool IsEntireGUIFaded()
    {
        if (singleton == null)
        {
            return true;
        }
        return singleton.isEntireGUIFaded;
    }

    /// <summary>
    /// Does nothing when there is no instance, unlike ExternalFadeEntireGUIOut, which dereferences
    /// the singleton directly.
    /// </summary>
    public static void ExternalFadeEntireGUIIn()
    {
        if (singleton == null)
        {
            return;
        }
        singleton.FadeEntireGUIIn();
    }

    /// <summary>
    /// Sets the override so the fade runs without interference from mouse-driven hold logic, then
    /// takes the first fade step immediately. isEntireGUIFaded is cleared at the start of the fade,
    /// not when it completes.
    /// </summary>
    private void FadeEntireGUIIn()
    {
        PelranoLog.Ben("FADE ENTIRE GUI IN");
        currentAlphaOverride = true;
        // FadeMenubarIn may refuse while a name prompt is shown; the alpha fade-in goes ahead
        // either way.
        FadeMenubarIn();

        cursorIsFadingUp = true;
        cursorIsFadingDown = false;
        cursorIsFaded = false;
        FadeCurrentAlphaUp();
        isEntireGUIFaded = false;
    }

    public static void ExternalFadeEntireGUIOut()
    {
        singleton.FadeEntireGUIOut();
    }

    /// <summary>
    /// Closes the rollouts and web panels before fading so none of them remain interactive under
    /// the faded GUI. The faded flag is set at the start of the fade.
    /// </summary>
    private void FadeEntireGUIOut()
    {
        PelranoLog.Ben("FADE ENTIRE GUI OUT");
        currentAlphaOverride = true;
        CloseSocialRollout();
        CloseSettingsRollout();
        ClosePanels();

        cursorIsFadingDown = true;
        cursorIsFadingUp = false;
        cursorIsFaded = false;
        // The first step is taken immediately. Update continues it at the override rate of 0.9 per
        // second.
        FadeCurrentAlphaDown();
        isEntireGUIFaded = true;
    }

    public static bool HoldGraffitiCamForInitialDiveIn()
    {
        return singleton.holdGraffitiCamForIntro;
    }

    public static bool DisplayFishNameLabels()
    {
        return singleton.toggleFishName;
    }


    public static bool isMainMenuOpen()
    {
        return singleton.isMainMenuVisible;
    }

    /// <summary>
    /// Returns 0 when there is no instance. Otherwise the value is whatever the last DrawMenuBar
    /// call computed, or 0 if it has never run.
    /// </summary>
    public static float GetMenubarGroupYPos()
    {
        if (singleton == null)
        {
            return 0.0f;
        }
        return singleton.menubarGroupYOrigin;
    }

    public static bool IsCameraButtonPressed()
    {
        return singleton.isCameraButtonPressed;
    }

    public static bool isInOwnershipMode()
    {
        if (singleton == null)
        {
            return false;
		}
        return singleton.isInAgentOwnershipMode;
    }



    /// <summary>
    /// Nothing here reverses this block; every connect and share setup checks it from then on.
    /// </summary>
    public static void BlockAllFacebookPosts()
    {
        singleton.blockAllFacebookPrompts = true;
    }

    public static bool HasUserSharedFirstSighting()
    {
        return singleton.hasUserSharedFirstSighting;
    }

    public static void UserSharedFirstSighting()
    {
        singleton.hasUserSharedFirstSighting = true;
    }

    public static bool HasUserSharedGlobalMigration()
    {
        return singleton.hasUserSharedGlobalMigration;
    }

    public static void UserSharedGlobalMigration()
    {
        singleton.hasUserSharedGlobalMigration = true;
    }

    /// <summary>
    /// Both checks are needed: the ids persist after the panel closes, so the GUIStateManager
    /// visibility flag decides whether they still describe the open panel.
    /// </summary>
    public static bool IsInfoPanelOpenOnVariant(int variant_id)
    {
        return GUIStateManager.isInfoPanelVisible && (singleton.infoVariantID == variant_id);
    }

    public static bool IsInfoPanelOpenOnOwnedVariant(int owned_id)
    {
        return GUIStateManager.isInfoPanelVisible && (singleton.infoVariantOwnedID == owned_id);
    }

    /// <summary>
    /// Applies the stored info selection to GUIStateManager and closes every competing menu. It
    /// also clears toUpdateInfoPanels, so a deferred request is consumed exactly once.
    /// </summary>
    public static void OpenInfoPanel()
    {
        singleton.toUpdateInfoPanels = false;
        singleton.isInfoPanelsDisplayed = true;
		
		GUIStateManager.OpenInfo();
        // The panel's variant is copied from the stored selection at open time, so a later
        // UpdateInfoPanel changes it only when it opens again.
        singleton.variantInInfoPanel = singleton.infoVariantID;
		GUIStateManager.UpdateInfo(singleton.variantInInfoPanel, singleton.infoVariantOwnerUserID, singleton.infoVariantOwnedID, singleton.infoVariantOwnedFirstClick);

        // Clears the flags of every menu that competes for the shared web panel. The settings
        // rollout and main menu flags are left alone.
        singleton.toggleInventoryMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleStoreMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
    }

    /// <summary>
    /// Each web panel opener follows one pattern. It sends a page command to the "Global" panel,
    /// shows it, closes the settings rollout, and clears the other menu flags, including a pending
    /// info-panel request.
    /// </summary>
    public static void OpenConnectionPanel()
    {
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.socialFollowers();");
        PanelManager.ShowPanel("Global");
        CloseSettingsRollout();
        singleton.toggleInventoryMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// Clears the inventory toggle but leaves the store toggle unchanged.
    /// </summary>
    public static void OpenCreditsPanel() {
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.getCredits();");
        PanelManager.ShowPanel("Global");
        CloseSettingsRollout();
        singleton.toggleInventoryMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// The store's own toggle is not cleared, so the menubar button that called this stays on; the
    /// inventory toggle is cleared instead.
    /// </summary>
    public static void OpenStore()
    {
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.bluStore();");
        PanelManager.ShowPanel("Global");
        CloseSettingsRollout();
        singleton.toggleInventoryMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// The inventory toggle is left on for the button that called this, and the store toggle is
    /// cleared.
    /// </summary>
    public static void OpenInventory()
    {
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.userProfile();");
        PanelManager.ShowPanel("Global");
        CloseSettingsRollout();
        singleton.toggleStoreMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// Like OpenInventory, this clears the store toggle but leaves the inventory toggle unchanged.
    /// </summary>
    public static void OpenTagging() {
        JSBridge.ExecuteJavascriptInPanel("Global", "panel.collectionTags();");
        PanelManager.ShowPanel("Global");
        CloseSettingsRollout();
        singleton.toggleStoreMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// Draws the panel once immediately from outside OnGUI; after that, OnGUI keeps drawing it
    /// while toggleInviteEmail stays set. The draw here happens outside an OnGUI event, which IMGUI
    /// does not normally support.
    /// </summary>
    public static void OpenEmailInvite()
    {
        singleton.toggleInviteEmail = true;
        singleton.DrawEmailInvitePanel();
        // The invite form is drawn with IMGUI, so any web panel is hidden rather than shown.
        PanelManager.HidePanels();
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.toggleInventoryMenu = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleStoreMenu = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// Shows the separate "Signup" panel. The signup toggle and the login/register panel flag are
    /// left unchanged.
    /// </summary>
    public static void OpenSignupPanel()
    {
        PanelManager.ShowPanel("Signup");
        CloseSettingsRollout();
        singleton.toggleInventoryMenu = false;
        singleton.toggleLoginMenu = false;
        singleton.toggleStoreMenu = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// Rebuilds the destination list on every open. The rebuild leaves
    /// isDestinationSelectionPanelDataLoaded true, so unlike the other openers this one does not
    /// clear it.
    /// </summary>
    public static void OpenTravelPanel()
    {
        singleton.SetupDestinationSelectionPanel();
        singleton.drawTravelDestMenu = true;
        log.Debug("Travel panel opened. I have boolean to prove it: " + singleton.drawTravelDestMenu);
        PanelManager.HidePanels();
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.toggleInventoryMenu = false;
        singleton.toggleStoreMenu = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toUpdateInfoPanels = false;
    }

    public static void ExternalCloseLoginPanel()
    {
        singleton.toggleLoginMenu = false;
    }

    public static void ExternalCloseSignupPanel()
    {
        singleton.toggleSignupMenu = false;
    }

    /// <summary>
    /// Hides every web panel, not only the info panel, and clears only the displayed flag.
    /// </summary>
    public static void CloseInfoPanel()
    {
        PanelManager.HidePanels();
        singleton.isInfoPanelsDisplayed = false;
    }

    /// <summary>
    /// The rollouts and the main menu flag are left alone. FadeEntireGUIOut closes the rollouts
    /// separately before calling this.
    /// </summary>
    public static void ClosePanels()
    {
        PanelManager.HidePanels();
        singleton.toggleLoginMenu = false;
        singleton.toggleSignupMenu = false;
        singleton.toggleInventoryMenu = false;
        singleton.toggleStoreMenu = false;
        singleton.toggleInviteEmail = false;
        singleton.toggleInviteFacebookPanel = false;
        singleton.displayLoginRegisterPanel = false;
        singleton.toggleTravelMenu = false;
        singleton.isDestinationSelectionPanelDataLoaded = false;
        singleton.toUpdateInfoPanels = false;
    }

    /// <summary>
    /// Of the menubar toggles, only the store flag is cleared here.
    /// </summary>
    public static void MainMenuClose(bool play_sfx)
    {
        DebugDisplay.AddDebugText("Closing Menu");
        singleton.isMainMenuVisible = false;
        singleton.toggleStoreMenu = false;
        singleton.isMakerProfilePanelOpen = false;
        singleton.toggleSettingsRollout = false;
        if( play_sfx ) {
            AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
        }
    }

    public static void MainMenuOpen()
    {
        singleton.isMainMenuVisible = true;
    }

    public static bool IsStoreMenuOpen()
    {
        return singleton.toggleStoreMenu;
    }

    /// <summary>
    /// The store menu is never opened in fullscreen mode.
    /// </summary>
    public static void OpenStoreMenu()
    {
        if (!Screen.fullScreen)
        {
            DebugDisplay.AddDebugText("Opening Store Menu");

            singleton.toggleStoreMenu = true;
            singleton.isMainMenuVisible = true;
            singleton.isMakerProfilePanelOpen = false;
        }
    }

    /// <summary>
    /// Of the three arguments, only isMaker affects state. It is stored as the maker-profile flag
    /// while the main menu is opened.
    /// </summary>
    private void OpenMakerProfileMenu(string username, bool isMaker, bool isUser)
    {
        if (!Screen.fullScreen)
        {
            DebugDisplay.AddDebugText("Opening Maker Profile Menu");

            singleton.isMainMenuVisible = true;
            singleton.toggleStoreMenu = false;
            singleton.isMakerProfilePanelOpen = isMaker;
        }
    }

    public static void CloseSettingsRollout()
    {
        singleton.toggleSettingsRollout = false;
    }

    public static void CloseSocialRollout()
    {
        singleton.toggleSocialRollout = false;
    }

    /// <summary>
    /// Lays out the bottom menubar inside a group anchored above the master menu height. Buttons
    /// are placed left to right by accumulating nextBtnXOrigin. A tooltip position is recorded only
    /// for the first button whose tooltip matches, because SetupToolTip sets tooltipDisplay on
    /// every call and later calls are skipped once it is true.
    /// </summary>
    private void DrawMenuBar()
    {
        if (menuBarIsFadingDown)
        {
            menuBarIsFadingDown = true;
            menubarAlpha = menubarAlpha - 0.9f * Time.deltaTime;
            if (menubarAlpha < 0.0f)
            {
                menubarAlpha = 0.0f;
                menuBarIsFadingDown = false;
                menuBarIsFadingUp = false;
                displayMenubar = false;
            }
        }
        else if (menuBarIsFadingUp)
        {
            menuBarIsFadingUp = true;
            menubarAlpha = menubarAlpha + 0.35f * Time.deltaTime;
            if (menubarAlpha >= 1.0f)
            {
                menubarAlpha = 1.0f;
                menuBarIsFadingUp = false;
                menuBarIsFadingDown = false;
            }
        }

        float menubarBottomMargin = 5.0f;
        // Tooltips sit 47 px above the bar's bottom margin. With a 250-pixel group height that
        // puts them at y = 198, and callers subtract a further 10.
        float tooltipYOrigin = menubarGroupHeight - menubarBottomMargin - 47.0f;
        tooltipDisplay = false;
        menubarGroupXOrigin = CameraManager.ScreenLeft;
        // The group's bottom edge sits above GUIMasterManager's menu height. Example: with VOffset
        // 0, height 720 and a 40-pixel menu, y = 720 − 250 − 40 = 430.
        menubarGroupYOrigin = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - menubarGroupHeight - GUIMasterManager.GetMenuHeight();
        menubarGroupWidth = CameraManager.ScreenWidth;
        GUI.BeginGroup(new Rect(menubarGroupXOrigin, menubarGroupYOrigin, menubarGroupWidth, menubarGroupHeight));

        // NEXT CAMERA
        float nextCamBtnHeight = 32.0f;
        float nextCamBtnWidth = 41.0f;
        float nextCamBtnXOrigin = 23.0f;
        // Every button is bottom-aligned: y is group height minus margin minus the button's own
        // height, here 250 − 5 − 32 = 213.
        float nextCamBtnYOrigin = menubarGroupHeight - menubarBottomMargin - nextCamBtnHeight;
        // isCameraButtonPressed is true only for the single OnGUI pass in which the button fired;
        // every other pass resets it to false.
        if (GUI.Button(new Rect(nextCamBtnXOrigin, nextCamBtnYOrigin, nextCamBtnWidth, nextCamBtnHeight), new GUIContent(string.Empty, "Next Camera"), "menubarNextCamBtn"))
        {
            CameraManager.GotoNextCamera(true);
            isCameraButtonPressed = true;
        }
        else
        {
            isCameraButtonPressed = false;
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(nextCamBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, nextCamBtnWidth, "Next Camera");
        }

        // FOLLOW FISH
        float followBtnHeight = 39.0f;
        float followBtnWidth = 49.0f;
        float followBtnXOrigin = nextCamBtnXOrigin + nextCamBtnWidth + 10.0f;
        float followBtnYOrigin = menubarGroupHeight - menubarBottomMargin - followBtnHeight;
        if (GUI.Button(new Rect(followBtnXOrigin, followBtnYOrigin, followBtnWidth, followBtnHeight), new GUIContent(string.Empty, "Follow Fish"), "menubarRandomFollowBtn"))
        {
            // Switches to a random follow target and refreshes the info panel at once, so the
            // panel describes the new target.
            CameraManager.SwitchToTarget(SimManager.GetRandomCameraTarget(true, false), CameraType.FollowBehindCamera);
            StaticAutoUpdateGetInfoFromCurrentTarget();
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(followBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, followBtnWidth, "Follow Fish");
        }

        // PHOTO
        float photoBtnHeight = 32.0f;
        float photoBtnWidth = 41.0f;
        float photoBtnXOrigin = followBtnXOrigin + followBtnWidth + 10.0f;
        float photoBtnYOrigin = menubarGroupHeight - menubarBottomMargin - photoBtnHeight;
        if (GUI.Button(new Rect(photoBtnXOrigin, photoBtnYOrigin, photoBtnWidth, photoBtnHeight), new GUIContent(string.Empty, "Photo (enter)"), "menubarPhotoBtn"))
        {
            PhotoManager.TakeScreenshot();
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(photoBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, photoBtnWidth, "Photo (enter)");
        }

        // CENTER BUTTONS
        float inventoryBtnWidth = 41.0f;
        float storeBtnWidth = 41.0f;
        float travelBtnWidth = 56.0f;
        float emailInviteBtnWidth = 37.0f;
        float facebookInviteBtnWidth = 37.0f;
        float loginBtnWidth = 75.0f;
        float signupBtnWidth = 75.0f;
        float centerBtnPadding = 10.0f;
        // This is the total width of the seven centre buttons plus six gaps:
        // 41+41+56+37+37+75+75+60 = 422 px, centred on the screen.
        float centerBtnsWidth = inventoryBtnWidth + storeBtnWidth + travelBtnWidth + emailInviteBtnWidth + facebookInviteBtnWidth + loginBtnWidth + signupBtnWidth + centerBtnPadding * 6.0f;
        // At 1280 wide the centre row starts at 640 − 211 = 429.
        float nextBtnXOrigin = CameraManager.ScreenWidth / 2.0f - centerBtnsWidth / 2.0f;

        // INVENTORY
        float inventoryBtnHeight = 36.0f;
        float inventoryBtnXOrigin = nextBtnXOrigin;
        inventoryBtnYOrigin = menubarGroupHeight - menubarBottomMargin - inventoryBtnHeight;
        // Inventory has no padding before it; each later centre button adds centerBtnPadding to
        // the running x.
        nextBtnXOrigin = inventoryBtnXOrigin + inventoryBtnWidth;
        bool inventoryToggle;
        // Two styles give the toggled and normal look. GUI.Toggle returns the new state, and a
        // mismatch with the stored flag means the user clicked it during this event.
        if (toggleInventoryMenu)
        {
            inventoryToggle = GUI.Toggle(new Rect(inventoryBtnXOrigin, inventoryBtnYOrigin, inventoryBtnWidth, inventoryBtnHeight), toggleInventoryMenu, new GUIContent(string.Empty, "Inventory"), "menubarInventoryToggledBtn");
        }
        else
        {
            inventoryToggle = GUI.Toggle(new Rect(inventoryBtnXOrigin, inventoryBtnYOrigin, inventoryBtnWidth, inventoryBtnHeight), toggleInventoryMenu, new GUIContent(string.Empty, "Inventory"), "menubarInventoryBtn");
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(inventoryBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, inventoryBtnWidth, "Inventory");
        }
        if (toggleInventoryMenu != inventoryToggle)
        {
            toggleInventoryMenu = inventoryToggle;
            if (toggleInventoryMenu)
            {
                OpenInventory();
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            }
            else
            {
                // The shared web panel is hidden only when no other toggle that uses it is still
                // on; otherwise closing one menu would blank another.
                if (!toggleStoreMenu && !toggleLoginMenu && !toggleInviteEmail && !toggleInviteFacebookPanel)
                {
                    PanelManager.HidePanels();
                }
                // The true argument makes MainMenuClose play the panel click on close.
                MainMenuClose(true);
            }
        }

        // STORE
        float storeBtnHeight = 36.0f;
        float storeBtnXOrigin = nextBtnXOrigin + centerBtnPadding;
        nextBtnXOrigin = storeBtnXOrigin + storeBtnWidth;
        storeBtnYOrigin = menubarGroupHeight - menubarBottomMargin - storeBtnHeight;
        bool storeToggle;
        if (toggleStoreMenu)
        {
            storeToggle = GUI.Toggle(new Rect(storeBtnXOrigin, storeBtnYOrigin, storeBtnWidth, storeBtnHeight), toggleStoreMenu, new GUIContent(string.Empty, "Store"), "menubarStoreToggledBtn");
        }
        else
        {
            storeToggle = GUI.Toggle(new Rect(storeBtnXOrigin, storeBtnYOrigin, storeBtnWidth, storeBtnHeight), toggleStoreMenu, new GUIContent(string.Empty, "Store"), "menubarStoreBtn");
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(storeBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, storeBtnWidth, "Store");
        }
        if (toggleStoreMenu != storeToggle)
        {
            toggleStoreMenu = storeToggle;
            if (toggleStoreMenu)
            {
                OpenStore();
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            }
            else
            {
                if (!toggleInventoryMenu && !toggleLoginMenu && !toggleInviteEmail && !toggleInviteFacebookPanel && !toggleSignupMenu)
                {
                    PanelManager.HidePanels();
                }
                MainMenuClose(true);
            }
        }

        // TRAVEL
        float travelBtnHeight = 36.0f;
        travelBtnYOrigin = menubarGroupHeight - menubarBottomMargin - travelBtnHeight;
        float travelBtnXOrigin = nextBtnXOrigin + centerBtnPadding;
        nextBtnXOrigin = travelBtnXOrigin + travelBtnWidth;
        bool travelToggle;
        if (toggleTravelMenu)
        {
            travelToggle = GUI.Toggle(new Rect(travelBtnXOrigin, travelBtnYOrigin, travelBtnWidth, travelBtnHeight), toggleTravelMenu, new GUIContent(string.Empty, "Send to Travel"), "menubarTravelToggledBtn");
        }
        else
        {
            travelToggle = GUI.Toggle(new Rect(travelBtnXOrigin, travelBtnYOrigin, travelBtnWidth, travelBtnHeight), toggleTravelMenu, new GUIContent(string.Empty, "Send to Travel"), "menubarTravelBtn");
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(travelBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, travelBtnWidth, "Send to Travel");
        }
        // The click sound plays on both open and close here, unlike the other toggles.
        if (toggleTravelMenu != travelToggle)
        {
            AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            toggleTravelMenu = travelToggle;
            if (toggleTravelMenu)
            {
                OpenTravelPanel();
            }
            else
            {
                drawTravelDestMenu = false;
                // Clearing the loaded flag makes the next open rebuild the destination list.
                isDestinationSelectionPanelDataLoaded = false;
            }
        }

        // EMAIL INVITE
        float emailInviteBtnHeight = 37.0f;
        float emailInviteBtnXOrigin = nextBtnXOrigin + centerBtnPadding;
        nextBtnXOrigin = emailInviteBtnXOrigin + emailInviteBtnWidth;
        float emailInviteBtnYOrigin = menubarGroupHeight - menubarBottomMargin - emailInviteBtnHeight;
        bool emailInviteToggle = GUI.Toggle(new Rect(emailInviteBtnXOrigin, emailInviteBtnYOrigin, emailInviteBtnWidth, emailInviteBtnHeight), toggleInviteEmail, new GUIContent(string.Empty, "Email Invite"), "fbInviteBtn");
        if (!tooltipDisplay)
        {
            SetupToolTip(emailInviteBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, emailInviteBtnWidth, "Email Invite");
        }
        if (toggleInviteEmail != emailInviteToggle)
        {
            toggleInviteEmail = emailInviteToggle;
            if (toggleInviteEmail)
            {
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
                // OpenEmailInvite sets the toggle again and draws the panel once immediately.
                OpenEmailInvite();
            }
            else
            {
                if (!toggleStoreMenu && !toggleInventoryMenu && !toggleInviteFacebookPanel && !toggleSignupMenu && !toggleLoginMenu)
                {
                    PanelManager.HidePanels();
                }
                MainMenuClose(true);
            }
        }

        // FACEBOOK INVITE
        float facebookInviteBtnHeight = 37.0f;
        float facebookInviteBtnXOrigin = nextBtnXOrigin + centerBtnPadding;
        nextBtnXOrigin = facebookInviteBtnXOrigin + facebookInviteBtnWidth;
        float facebookInviteBtnYOrigin = menubarGroupHeight - menubarBottomMargin - facebookInviteBtnHeight;
        bool facebookInviteToggle = GUI.Toggle(new Rect(facebookInviteBtnXOrigin, facebookInviteBtnYOrigin, facebookInviteBtnWidth, facebookInviteBtnHeight), toggleInviteFacebookPanel, new GUIContent(string.Empty, "Facebook Invite"), "fbInviteBtn");
        if (!tooltipDisplay)
        {
            SetupToolTip(facebookInviteBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, facebookInviteBtnWidth, "Facebook Invite");
        }
        if (toggleInviteFacebookPanel != facebookInviteToggle)
        {
            toggleInviteFacebookPanel = facebookInviteToggle;
            if (toggleInviteFacebookPanel)
            {
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
                // Facebook.ShowInvite is called with a null argument.
                Facebook.ShowInvite(null);
            }
            else
            {
                if (!toggleStoreMenu && !toggleInventoryMenu && !toggleInviteEmail && !toggleSignupMenu && !toggleLoginMenu)
                {
                    PanelManager.HidePanels();
                }
                MainMenuClose(true);
            }
        }

        // LOGIN
        float loginBtnHeight = 30.0f;
        float loginBtnXOrigin = nextBtnXOrigin + centerBtnPadding;
        nextBtnXOrigin = loginBtnXOrigin + loginBtnWidth;
        float loginBtnYOrigin = menubarGroupHeight - menubarBottomMargin - loginBtnHeight - 4.0f;
        bool loginToggle = GUI.Toggle(new Rect(loginBtnXOrigin, loginBtnYOrigin, loginBtnWidth, loginBtnHeight), toggleLoginMenu, new GUIContent(string.Empty, "Log in"), "menubarLoginBtn");
        if (!tooltipDisplay)
        {
            SetupToolTip(loginBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, loginBtnWidth, "Log in");
        }
        if (toggleLoginMenu != loginToggle)
        {
            toggleLoginMenu = loginToggle;
            // Turning the login toggle on only plays the click; no panel is opened or shown here.
            if (toggleLoginMenu)
            {
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            }
            else
            {
                if (!toggleStoreMenu && !toggleInventoryMenu && !toggleInviteEmail && !toggleInviteFacebookPanel && !toggleSignupMenu)
                {
                    PanelManager.HidePanels();
                }
                MainMenuClose(true);
            }
        }

        // SIGNUP
        float signupBtnHeight = 30.0f;
        float signupBtnXOrigin = nextBtnXOrigin + centerBtnPadding;
        nextBtnXOrigin = signupBtnXOrigin + signupBtnWidth;
        float signupBtnYOrigin = menubarGroupHeight - menubarBottomMargin - signupBtnHeight - 4.0f;
        bool signupToggle = GUI.Toggle(new Rect(signupBtnXOrigin, signupBtnYOrigin, signupBtnWidth, signupBtnHeight), toggleSignupMenu, new GUIContent(string.Empty, "Sign up"), "menubarSignupBtn");
        if (!tooltipDisplay)
        {
            SetupToolTip(signupBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, signupBtnWidth, "Sign up");
        }
        if (toggleSignupMenu != signupToggle)
        {
            toggleSignupMenu = signupToggle;
            if (toggleSignupMenu)
            {
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
                OpenSignupPanel();
            }
            else
            {
                if (!toggleStoreMenu && !toggleInventoryMenu && !toggleInviteEmail && !toggleLoginMenu)
                {
                    PanelManager.HidePanels();
                }
                MainMenuClose(true);
            }
        }

        // SETTINGS
        float quitBtnWidth = 25.0f;
        float settingsBtnWidth = 50.0f;
        float settingsPadding = 5.0f;
        float settingsBtnHeight = 42.0f;
        // Right-aligned next to the quit button. At 1280 wide, x = 1280 − 25 − 50 − 15 = 1190.
        float settingsBtnXOrigin = CameraManager.ScreenWidth - quitBtnWidth - settingsBtnWidth - 15.0f;
        float settingsBtnYOrigin = menubarGroupHeight - menubarBottomMargin - settingsBtnHeight;
        float fishNameBtnWidth = 36.0f;
        float fishNameBtnHeight = 29.0f;
        float audioBtnWidth = 36.0f;
        float audioBtnHeight = 36.0f;
        float rolloutTopWidth = 50.0f;
        float rolloutTopHeight = 6.0f;
        float rolloutBodyWidth = 50.0f;
        // The rollout body holds two buttons with five paddings: 36+29+25 = 90 px.
        float rolloutBodyHeight = audioBtnHeight + fishNameBtnHeight + settingsPadding * 5.0f;
        float rolloutTopXOrigin = settingsBtnXOrigin;
        // The rollout's top cap sits directly above the body and overlaps it by 3 px at the
        // settings button and by 2 px at the body join, so no seams show.
        float rolloutTopYOrigin = menubarGroupHeight - menubarBottomMargin - settingsBtnHeight - rolloutBodyHeight - rolloutTopHeight + 3.0f;
        float rolloutBodyXOrigin = settingsBtnXOrigin;
        // With the rollout top at 250 − 5 − 42 − 90 − 6 + 3 = 110, the body starts at 110 + 6 − 2
        // = 114.
        float rolloutBodyYOrigin = rolloutTopYOrigin + rolloutTopHeight - 2.0f;
        float fishNameBtnXOrigin = settingsBtnXOrigin + 5.0f;
        // Inside the body the fish name button sits at y 119 and the audio button at 119 + 29 + 5
        // = 153, both 5 px in from the body's left edge.
        float fishNameBtnYOrigin = rolloutBodyYOrigin + settingsPadding;
        float audioBtnXOrigin = fishNameBtnXOrigin;
        float audioBtnYOrigin = fishNameBtnYOrigin + fishNameBtnHeight + settingsPadding;
        bool settingsToggle;
        if (toggleSettingsRollout)
        {
            settingsToggle = GUI.Toggle(new Rect(settingsBtnXOrigin, settingsBtnYOrigin, settingsBtnWidth, settingsBtnHeight), toggleSettingsRollout, new GUIContent(string.Empty, "Settings"), "menubar-settingRolloutToggledBtn");
            if (!tooltipDisplay)
            {
                // While the rollout is open its tooltip moves above the rollout top instead of the
                // usual menubar line.
                SetupToolTip(settingsBtnXOrigin, rolloutTopYOrigin - 20.0f, 0.0f, settingsBtnWidth, "Settings");
            }
        }
        else
        {
            settingsToggle = GUI.Toggle(new Rect(settingsBtnXOrigin, settingsBtnYOrigin, settingsBtnWidth, settingsBtnHeight), toggleSettingsRollout, new GUIContent(string.Empty, "Settings"), "menubar-settingRolloutBtn");
            if (!tooltipDisplay)
            {
                SetupToolTip(settingsBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, settingsBtnWidth, "Settings");
            }
        }
        if (toggleSettingsRollout != settingsToggle)
        {
            toggleSettingsRollout = settingsToggle;
            if (toggleSettingsRollout)
            {
                DebugDisplay.AddDebugText("SETTINGS ROLLOUT OPENED");
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            }
            else
            {
                CloseSettingsRollout();
            }
        }
        if (toggleSettingsRollout)
        {
            GUI.Label(new Rect(rolloutTopXOrigin, rolloutTopYOrigin, rolloutTopWidth, rolloutTopHeight), new GUIContent(settingsRolloutTopImg));
            GUI.DrawTexture(new Rect(rolloutBodyXOrigin, rolloutBodyYOrigin, rolloutBodyWidth, rolloutBodyHeight), settingsRolloutBodyImg);

            // FISH NAMES
            bool fishNameToggle;
            if (toggleFishName)
            {
                fishNameToggle = GUI.Toggle(new Rect(fishNameBtnXOrigin, fishNameBtnYOrigin, fishNameBtnWidth, fishNameBtnHeight), toggleFishName, new GUIContent(string.Empty, "Fish Names On"), "menubarFishNameToggledBtn");
                if (!tooltipDisplay)
                {
                    SetupToolTip(fishNameBtnXOrigin, rolloutTopYOrigin - 20.0f, 0.0f, fishNameBtnWidth, "Fish Names On");
                }
            }
            else
            {
                fishNameToggle = GUI.Toggle(new Rect(fishNameBtnXOrigin, fishNameBtnYOrigin, fishNameBtnWidth, fishNameBtnHeight), toggleFishName, new GUIContent(string.Empty, "Fish Names Off"), "menubarFishNameOffBtn");
                if (!tooltipDisplay)
                {
                    SetupToolTip(fishNameBtnXOrigin, rolloutTopYOrigin - 20.0f, 0.0f, fishNameBtnWidth, "Fish Names Off");
                }
            }
            if (toggleFishName != fishNameToggle)
            {
                toggleFishName = fishNameToggle;
                // The new label state is pushed to GUIMasterManager as soon as it changes.
                GUIMasterManager.SetFishNameLabels(toggleFishName);
                AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
            }

            // AUDIO
            bool soundToggle;
            if (toggleSound)
            {
                soundToggle = GUI.Toggle(new Rect(audioBtnXOrigin, audioBtnYOrigin, audioBtnWidth, audioBtnHeight), toggleSound, new GUIContent(string.Empty, "Audio On"), "menubarAudioToggledBtn");
                if (!tooltipDisplay)
                {
                    SetupToolTip(audioBtnXOrigin, rolloutTopYOrigin - 20.0f, 0.0f, audioBtnWidth, "Audio On");
                }
            }
            else
            {
                soundToggle = GUI.Toggle(new Rect(audioBtnXOrigin, audioBtnYOrigin, audioBtnWidth, audioBtnHeight), toggleSound, new GUIContent(string.Empty, "Audio Off"), "menubarAudioOffBtn");
                if (!tooltipDisplay)
                {
                    SetupToolTip(audioBtnXOrigin, rolloutTopYOrigin - 20.0f, 0.0f, audioBtnWidth, "Audio Off");
                }
            }
            if (toggleSound != soundToggle)
            {
                toggleSound = soundToggle;
                // When muting, the click plays before mute is applied; when unmuting, after it, so
                // the click is audible in both directions.
                if (toggleSound)
                {
                    AudioManager.SetGlobalMute(false);
                    AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
                }
                else
                {
                    AudioManager.PlayInGameAudio(SoundFXID.PanelClick);
                    AudioManager.SetGlobalMute(true);
                }
            }
        }

        // QUIT
        float quitBtnHeight = 25.0f;
        // The quit button sits 5 px right of settings: at 1280 wide x = 1245, ending 10 px from
        // the edge.
        float quitBtnXOrigin = settingsBtnXOrigin + settingsBtnWidth + 5.0f;
        float quitBtnYOrigin = menubarGroupHeight - menubarBottomMargin - quitBtnHeight - 5.0f;
        if (GUI.Button(new Rect(quitBtnXOrigin, quitBtnYOrigin, quitBtnWidth, quitBtnHeight), new GUIContent(string.Empty, "Quit"), "menubarCloseButton"))
        {
            // The quit request is passed a value of 5 instead of quitting directly.
            StartupObject.singleton.DelayedFrameQuit(5L);
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(quitBtnXOrigin, tooltipYOrigin - 10.0f, 0.0f, quitBtnWidth, "Quit");
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Records the tooltip anchor for a control. It runs only in Repaint, where GUI.tooltip
    /// reflects the hovered control. A non-empty tooltip marks the cursor as over the UI. Holding
    /// the mouse button also marks it and returns early, so a drag that started on a button keeps
    /// the GUI awake.
    /// </summary>
    private void SetupToolTip(float Xorigin, float Yorigin, float XBuffer, float iconWidth, string intendedTooltip)
    {
        // Set before anything else, so the early return below leaves it true and later guarded
        // calls in the same pass skip.
        tooltipDisplay = true;
        float tooltipWidth = 13;
        if (Event.current.type == EventType.Repaint)
        {
            // Every control here carries some tooltip text, often "NO HOVER", so any hovered
            // control makes GUI.tooltip non-empty.
            if (GUI.tooltip != string.Empty)
            {
                isMouseCursorOverUI = true;
                isMouseHoverStateSetByToolTip = true;

            }
            else
            {
                if (AgentInteractionManager.isPlayedHoldingDownMouseButton() || (Input.GetKey("mouse 0")))
                {
                    DebugDisplay.AddDebugText("GUIGRAFFITI MAANGER == MOUSE KEY DOWN OR UP - BAIL");
                    isMouseCursorOverUI = true;
                    isMouseHoverStateSetByToolTip = true;
                    return;
                }
                else
                {
                    DebugDisplay.AddDebugText("HOVER STATE NOT SET BY TOOLTIP!!!!");
                    isMouseHoverStateSetByToolTip = false;
                }
            }
            // Updated only in Repaint passes that did not return early.
            lastTooltip = GUI.tooltip;
        }
        if (GUI.tooltip == intendedTooltip)
        {
            // Centres a 13-pixel tooltip anchor over the icon. For a 41-pixel icon at x, the
            // anchor goes to x + 14.
            Xorigin = Xorigin + iconWidth / 2.0f - tooltipWidth / 2.0f;
            tooltipDisplayXOrigin = Xorigin + XBuffer;
            tooltipDisplayYOrigin = Yorigin;
            tooltipDisplay = true;
        }
        else
        {
            tooltipDisplay = false;
        }
    }

    /// <summary>
    /// Draws inside the menubar group, so tooltip coordinates are relative to that group. The text
    /// is shifted left by half of the 145-pixel width so it centres on the anchor, and it is drawn
    /// twice with a 2-pixel offset to form a shadowed label.
    /// </summary>
    private void DrawToolTip()
    {
        float tooltipWidth = 145;
        float tooltipHeight = 25;

        GUI.BeginGroup(new Rect(menubarGroupXOrigin, menubarGroupYOrigin, menubarGroupWidth, menubarGroupHeight));
        // With a menubar anchor of 198 − 10 = 188, the background is drawn at y 198 and the text
        // at 180, with the white copy at 182.
        GUI.Label(new Rect(tooltipDisplayXOrigin, tooltipDisplayYOrigin + 10.0f, tooltipWidth, tooltipHeight), tooltipBG);

        // This moves the stored anchor field itself 72.5 px left. SetupToolTip recomputes it on
        // its next match.
        tooltipDisplayXOrigin = tooltipDisplayXOrigin - tooltipWidth / 2.0f;
        GUI.Label(new Rect(tooltipDisplayXOrigin, tooltipDisplayYOrigin - 8.0f, tooltipWidth, tooltipHeight), GUI.tooltip, GUIToolTipStyle);
        GUI.Label(new Rect(tooltipDisplayXOrigin + 2.0f, tooltipDisplayYOrigin - 6.0f, tooltipWidth, tooltipHeight), GUI.tooltip, "tooltip-white");
        GUI.EndGroup();
    }

    /// <summary>
    /// Static wrapper that starts a one-second-delayed refresh as a coroutine on the singleton.
    /// Unity stops the coroutine if the object is destroyed or deactivated before then.
    /// </summary>
    public static void StaticAutoUpdateGetInfoFromCurrentTargetAfterDelay()
    {
        singleton.ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay();
    }

    private void ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay()
    {
        StartCoroutine(_ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay());
    }

    private IEnumerator _ReallyStaticAutoUpdateGetInfoFromCurrentTargetAfterDelay()
    {
        yield return new WaitForSeconds(1.0f);
        autoUpdateGetInfoFromCurrentTarget();
    }

    /// <summary>
    /// Immediate refresh. The follow button and StopOwnershipMode call it directly.
    /// </summary>
    public static void StaticAutoUpdateGetInfoFromCurrentTarget()
    {
        singleton.autoUpdateGetInfoFromCurrentTarget();
    }

    /// <summary>
    /// Refreshes the info panel for the critter the camera follows. It quietly returns when there
    /// is no target or no item data. Owner and owned ids stay 0 unless the owned record has a
    /// non-empty name, so unnamed owned creatures show as plain variants.
    /// </summary>
    private void autoUpdateGetInfoFromCurrentTarget()
    {
        CritterInfo targetCritter = SimManager.GetCritterForCameraTarget();
        if (targetCritter == null)
        {
            return;
        }
        ItemData itemData = DatabaseManager.GetItemDataForVariant(targetCritter.dbVariantID);
        if (itemData == null)
        {
            return;
        }

        OwnedItemData ownedData = DatabaseManager.GetOwnedItemData(targetCritter.dbOwnedID);
        string ownedName = string.Empty;
        int ownedUserID = 0;
        int ownedOwnedID = 0;
        if (ownedData != null)
        {
            ownedName = ownedData.name;
            // A name is required before owner data is used, so an unnamed owned creature reaches
            // UpdateInfoPanel with owner and owned ids of 0.
            if (ownedName != string.Empty && ownedName.Length > 0)
            {
            ownedUserID = ownedData.userID;
            ownedOwnedID = ownedData.ownedID;
        }
        }

        // Following another player's fish tags it socially and reports the click; only the first tag gives points.
        bool first_click = false;
        // The owner is compared with the local user, so following one's own fish neither tags nor
        // posts a click.
        if (ownedOwnedID != 0 && ownedUserID != UserManager.MyUser.userID)
        {
            first_click = UserManager.Singleton.SocialTagOwnedID(ownedOwnedID);
            NetworkManager.Singleton.PostClickOnOwnedVariant(ownedUserID, ownedOwnedID, first_click);
        }
        // UpdateInfoPanel drops the request while a fullscreen frame is displayed, so this can be
        // a no-op.
        UpdateInfoPanel(targetCritter.dbVariantID, ownedUserID, ownedOwnedID, first_click);
    }

    /// <summary>
    /// Only sets the flag. RemoveVariantAndMakerInfo clears it again.
    /// </summary>
    public static void DrawFirstSightingMessage()
    {
        singleton.drawFirstSightingMessage = true;
    }

    /// <summary>
    /// Safe to call without an instance. It does not hide web panels or GUIStateManager's info
    /// panel.
    /// </summary>
    public static void RemoveVariantAndMakerInfo()
    {
        if (singleton == null)
        {
            return;
        }
        singleton.isInfoPanelsDisplayed = false;
        if (singleton.isMakerProfilePanelOpen)
        {
            GUIGraffitiManager.MainMenuClose(false);
        }
        if (singleton.drawFirstSightingMessage)
        {
            singleton.drawFirstSightingMessage = false;
        }
    }


    /// <summary>
    /// Ignored while a fullscreen ownership frame is displayed, so a click cannot replace the
    /// frame's subject. The first-click flag is kept only for creatures owned by another user;
    /// owned ids 0 and -1 mean not owned.
    /// </summary>
    public static void UpdateInfoPanel(int dbVariantId, int userId, int ownedvariantId, bool first_click)
    {
        if (singleton.isFullscreenFrameDisplayed)
        {
            return;
        }

        singleton.infoVariantID = dbVariantId;
        singleton.infoVariantOwnerUserID = userId;
        singleton.infoVariantOwnedID = ownedvariantId;
        singleton.infoVariantOwnedFirstClick = false;

        // The variant is tagged only after the frame check, so ignored requests do not tag.
        UserManager.Singleton.TagVariantID(singleton.infoVariantID);

        // OUT-OF-OWNERSHIP
        if ((singleton.infoVariantOwnedID != 0) && (singleton.infoVariantOwnedID != -1) && (singleton.infoVariantOwnerUserID != UserManager.MyUser.userID)) {
            // During the click tutorial, a creature reported as not a first click triggers the
            // tutorial's previously-connected notice.
            if( MessageManager.IsClickTutorialCurrent() && !first_click ) {
                PelranoLog.Ben("USER ALREADY CLICKED THIS SHIT IN THE TUTORIAL!!");
                PelranoLog.Ben("USER ALREADY CLICKED THIS SHIT IN THE TUTORIAL!!");
                PelranoLog.Ben("USER ALREADY CLICKED THIS SHIT IN THE TUTORIAL!!");
                InfoPanelMessageManager.ClickTutorialPrevConnected();
            }
			PelranoLog.Ben ("User Clicked Fish - ownedID = " + singleton.infoVariantOwnedID);
            singleton.infoVariantOwnedFirstClick = first_click;
        }

        // The request is handled on the next draw pass, and then only if the HUD block of
        // PelranoOnGUI runs.
        singleton.toUpdateInfoPanels = true;
    }

    private void DrawSphereInfo()
    {
        // Layout Metrics
        float areaHeight = 28;
        // Centred horizontally: at 1280 wide, (1280 − 454) / 2 = 413.
        float PosX = (CameraManager.ScreenWidth - sphereInfoAreaWidth) / 2;
        float PosY = 0;

        float userIconMarginV = 2;
        float userIconMargin = 16;
        float userIconWidth = 25;
        float userIconHeight = 25;

        float usernameMargin = userIconMargin + userIconWidth;
        float usernameWidth = 100;
        float usernameHeight = 20;

        float sphereNameWidth = sphereInfoAreaWidth;
        // The name spans the full strip width, so this offset is 0 and the "Text-Center-Small"
        // style centres the text.
        float sphereNameOffset = (sphereInfoAreaWidth - sphereNameWidth) / 2;
        float sphereNamePadding = 20;

        float fishIconMargin = 9;
        float fishIconWidth = 27;
        float fishIconHeight = 12;
        float fishIconVMargin = 5;
        float fishCountWidth = 66;

        float fishGroupWidth = sphereNamePadding + fishCountWidth + fishIconMargin;
        // At the 454-pixel strip width this gives 454 − 95 + 25 = 384 for the count group's x.
        float fishCountMargin = sphereInfoAreaWidth - fishGroupWidth + 25;

        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + PosX, CameraManager.ScreenVOffset + PosY, sphereInfoAreaWidth, areaHeight));

        // Sphere Info Display Area
        GUI.Label(new Rect(0, 0, sphereInfoAreaWidth, areaHeight), sphereInfoAreaBGImg);

        // User Icon
        GUI.Label(new Rect(userIconMargin, userIconMarginV, userIconWidth, userIconHeight), sphereInfoTextUserIcon);

        // Username
        GUI.BeginGroup(new Rect(usernameMargin, userIconMarginV, usernameWidth, usernameHeight));
        GUI.Label(new Rect(0, 0, usernameWidth, usernameHeight), UserManager.MyUser.nickname, "Text-Left-Small");
        GUI.EndGroup();

        // Sphere Name
        GUI.Label(new Rect(sphereNameOffset, userIconMarginV, sphereNameWidth, areaHeight), SphereDataManager.GetGeoLocationSphereName(SphereManager.GetCurrentSphere()), "Text-Center-Small");

        // Sphere Fish Count
        GUI.BeginGroup(new Rect(fishCountMargin, userIconMarginV, fishGroupWidth, areaHeight));
        // The current population count is converted to text by concatenation with an empty string.
        GUI.Label(new Rect(0, 0, sphereNamePadding, areaHeight), new GUIContent(string.Empty + SimInstance.Instance.crittersInPopulation), "Text-Center-Small");
        GUI.Label(new Rect(sphereNamePadding + fishIconMargin, fishIconVMargin, fishIconWidth, fishIconHeight), sphereInfoFishIcon);
        GUI.EndGroup();

        GUI.EndGroup();
    }

    /// <summary>
    /// blockAllFacebookPrompts is checked here, again before the coroutine starts, and again in
    /// Setup after the delay. Setting the block during the delay still suppresses the prompt.
    /// </summary>
    public static void DelayFacebookConnectPanelSetup(ConnectPromptType type, float delay, int variant_id, string message)
    {
        if( !singleton.blockAllFacebookPrompts ) {
            singleton.ReallyDelayFacebookConnectPanelSetup(type, delay, variant_id, message);
        }
    }

    private void ReallyDelayFacebookConnectPanelSetup(ConnectPromptType type, float delay, int variant_id, string message)
    {
        if( !singleton.blockAllFacebookPrompts ) {
            StartCoroutine(_DelayFacebookConnectPanelSetup(type, delay, variant_id, message));
        }
    }

    private IEnumerator _DelayFacebookConnectPanelSetup(ConnectPromptType type, float delay, int variant_id, string message)
    {
        // WaitForSeconds counts scaled game time, so a paused time scale also pauses the delay.
        yield return new WaitForSeconds(delay);
        SetupFacebookConnectPanel(type, variant_id, message);
    }

    /// <summary>
    /// Other prompt types, including Blank, store the type and variant id but show nothing.
    /// </summary>
    public static void SetupFacebookConnectPanel(ConnectPromptType fb_prompt, int variant_id, string message)
    {
        if( !singleton.blockAllFacebookPrompts ) {
            DebugDisplay.AddDebugText("SETUP FACEBOOK CONNECT PANEL");
            singleton.facebookConnectType = fb_prompt;
            singleton.facebookConnectVariantIDRef = variant_id;
            switch (fb_prompt)
            {
                case ConnectPromptType.Naming:
                    DebugDisplay.AddDebugText("SETUP FACEBOOK CONNECTPANEL - NAMING PROMPT");
                    singleton.facebookConnectText = message;
                    // If the chosen creature's texture is not cached yet, it is downloaded first,
                    // and the panel shows only when the download finishes.
                    if (singleton.variantChosenTonameFromSetTexture == null)
                    {
                        singleton.LoadFishTextureForFBPanel(variant_id, true);
                    }
                    else
                    {
                        singleton.facebookConnectIcon = singleton.variantChosenTonameFromSetTexture;
                        singleton.facebookShareImgURL = singleton.variantChosentonameFromSetURL;
                        singleton.displayFacebookConnectPanel = true;
                    }
                    break;

                case ConnectPromptType.GlobalMigration:
                    singleton.facebookConnectText = message;
                    singleton.facebookConnectIcon = singleton.facebookConnectIconDefault;
                    // The migration prompt uses a fixed image name under the image assets URL
                    // instead of a creature thumbnail.
                    singleton.facebookShareImgURL = NetworkManager.apiImageAssetsURL + "notification-welcome-primaryicon";
                    singleton.displayFacebookConnectPanel = true;
                    break;

                default:
                    break;
            }
        }
    }

    private void LoadFishTextureForFBPanel(int variant_id, bool is_prompt_connect)
    {
        DebugDisplay.AddDebugText("LOAD TEXTURE FOR FB CONNECT PANEL");
        StartCoroutine(ReallyLoadFishTextureForFBPanel(variant_id, is_prompt_connect));
    }

    /// <summary>
    /// Polls once per second until the variant image URL is known, with no upper limit on waiting.
    /// %s in the URL is replaced by the 140x140 thumbnail size. The downloaded texture is used
    /// whether or not the request failed.
    /// </summary>
    private IEnumerator ReallyLoadFishTextureForFBPanel(int variant_id, bool is_prompt_connect)
    {
        DebugDisplay.AddDebugText("REALLY LOAD TEXTURE FOR FB CONNECT PANEL");
        while (DatabaseManager.GetVariantImageURL(variant_id) == null)
        {
            DebugDisplay.AddDebugText("GUIMASTERMANAGER - LOAD TEXTURE FOR FB PANEL");
            yield return new WaitForSeconds(1.0f);
        }
        string variantImageURL = DatabaseManager.GetVariantImageURL(variant_id);
        // The image URL template is filled with the thumbnail size and prefixed with the base
        // asset URL.
        variantImageURL = variantImageURL.Replace("%s", "140x140");
        variantImageURL = NetworkManager.apiBaseAssetURL + variantImageURL;
        WWW imageBundleRequest = new WWW(variantImageURL);
        yield return imageBundleRequest;
        facebookConnectIcon = imageBundleRequest.texture;
        facebookShareImgURL = variantImageURL;
        // One download path serves both prompts; the flag decides which panel becomes visible.
        if(is_prompt_connect) {
            displayFacebookConnectPanel = true;
        }
        else {
            displayFacebookSharePanel = true;
        }
    }

    /// <summary>
    /// A centred 403x181 prompt. Connect only records that the user chose to connect; the actual
    /// connection is handled by whatever reads IsUserConnectingToFBViaPrompt.
    /// </summary>
    private void DrawFacebookConnectPanel()
    {
        // Layout Metrics
        float areaWidth = 403;
        float areaHeight = 181;
        // Centred on screen: at 1280×720, posX = 438.5 and posY = 269.5.
        float posX = (CameraManager.ScreenWidth - areaWidth) / 2;
        float posY = (CameraManager.ScreenHeight - areaHeight) / 2;
        
        float fbIconWidth = 170;
        float fbIconHeight = 100;
        float fbIconMargin = 10;
        float fbIconVMargin = 36;

        float mainTextWidth = 200;
        float mainTextHeight = fbIconHeight;
        float mainTextMargin = fbIconWidth + fbIconMargin + 10;
        float mainTextVMargin = 36;

        float btnWidthConnect = 59;
        float btnWidthCancel = 59;
        float btnHeightCancel = 22;

        // The button row sits at 181 − 22 − 5 = 154. Connect is at x 275 and Cancel at 275 + 59 +
        // 5 = 339.
        float btnMarginCancel = areaHeight - btnHeightCancel - 5;
        float btnMarginCConnect = 275;
        float btnMarginCancel2 = btnMarginCConnect + btnWidthConnect + 5;


        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + posX, posY, areaWidth, areaHeight));
        GUI.Label(new Rect(0, 0, areaWidth, areaHeight), new GUIContent(facebookConnectBG));

        GUI.Label(new Rect(fbIconMargin, fbIconVMargin, fbIconWidth, fbIconHeight), new GUIContent(facebookConnectIcon));
        GUI.Label(new Rect(mainTextMargin, mainTextVMargin, mainTextWidth, mainTextHeight), facebookConnectText, "Text-Left-Small");

        if (GUI.Button(new Rect(btnMarginCConnect, btnMarginCancel, btnWidthConnect, btnHeightCancel), new GUIContent(string.Empty, "NO HOVER"), "fbConnectBtn"))
        {
            displayFacebookConnectPanel = false;
            // Connect does not reset the share state, so the prompt type and variant id remain for
            // StartCreatingSharePromptBasedOnConnectPromptType.
            isUserConnectingToFBViaPrompt = true;
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(btnMarginCConnect, btnMarginCancel, btnWidthConnect, btnHeightCancel, "NO HOVER");
        }

        if (GUI.Button(new Rect(btnMarginCancel2, btnMarginCancel, btnWidthCancel, btnHeightCancel), new GUIContent(string.Empty, "NO HOVER"), "fbCancelBtn"))
        {
            // Cancel clears the type and cached texture before hiding the panel.
            ResetFacebookShareVars();
            displayFacebookConnectPanel = false;
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(btnMarginCConnect, btnMarginCancel, btnWidthConnect, btnHeightCancel, "NO HOVER");
        }

        GUI.EndGroup();
    }

    public static bool IsUserConnectingToFBViaPrompt()
    {
        return singleton.isUserConnectingToFBViaPrompt;
    }

    /// <summary>
    /// Turns the pending connect prompt into a share prompt 2 s later. Naming keeps the remembered
    /// variant id; migration passes -1.
    /// </summary>
    public static void StartCreatingSharePromptBasedOnConnectPromptType()
    {
        if( !singleton.blockAllFacebookPrompts ) {
            string title = string.Empty;
            string mssg = string.Empty;
            DebugDisplay.AddDebugText("START CREATING SHARE PROMPT BASED ON CONNECTION! CHECK CASE");
            switch (singleton.facebookConnectType)
            {
                case ConnectPromptType.Naming:
                    DebugDisplay.AddDebugText("START CREATING SHARE PROMPT BASED ON CONNECTION! - NAMING");
                    mssg = "I added this fish to elneDex and everyone in the world will be able to see it!";
                    title = "I added a fish into elneDex";
                    // The private method is called directly, so the block flag is checked here and
                    // again in SetupFacebookSharePanel after the 2-second delay.
                    singleton.ReallyDelayFacebookSharePanelSetup(ConnectPromptType.Naming, 2.0f, singleton.facebookConnectVariantIDRef, title, mssg);
                    break;

                case ConnectPromptType.GlobalMigration:
                    DebugDisplay.AddDebugText("START CREATING SHARE PROMPT BASED ON CONNECTION! - GLOBAL MIGRATION");
                    title = "Awesome Global Migration";
                    mssg = "I just saw the coolest migration of fish. Come into elneDex to check it out!";
                    singleton.ReallyDelayFacebookSharePanelSetup(ConnectPromptType.GlobalMigration, 2.0f, -1, title, mssg);
                    break;

                default:
                    break;
            }
        }
    }

    public static void DelayFacebookSharePanelSetup(ConnectPromptType type, float delay, int variant_id, string title, string message)
    {
        // The block is checked before scheduling and again when SetupFacebookSharePanel runs after
        // the delay.
        if( !singleton.blockAllFacebookPrompts ) {
            DebugDisplay.AddDebugText("DELAY FACEBOOK SHARE PANEL POP-UP BY " + delay + " for Variant " + variant_id);
            singleton.ReallyDelayFacebookSharePanelSetup(type, delay, variant_id, title, message);
        }
        else {
            DebugDisplay.AddDebugText("BLOCK ALL FACEBOOK PROMPTS");
        }
    }

    private void ReallyDelayFacebookSharePanelSetup(ConnectPromptType type, float delay, int variant_id, string title, string message)
    {
        DebugDisplay.AddDebugText("DELAY FACEBOOK SHARE PANEL POP-UP BY " + delay + " for Variant " + variant_id);
        StartCoroutine(_DelayFacebookSharePanelSetup(type, delay, variant_id, title, message));
    }

    private IEnumerator _DelayFacebookSharePanelSetup(ConnectPromptType type, float delay, int variant_id, string title, string message)
    {
        yield return new WaitForSeconds(delay);
        SetupFacebookSharePanel(type, variant_id, title, message);
    }

    /// <summary>
    /// variant_id is used only by the Naming case, and only when the cached texture is missing.
    /// </summary>
    public static void SetupFacebookSharePanel(ConnectPromptType fb_prompt, int variant_id, string title, string message)
    {
        if( !singleton.blockAllFacebookPrompts ) {
            DebugDisplay.AddDebugText("SETUP FACEBOOK SHARE PANEL");
            singleton.facebookConnectType = fb_prompt;

            switch (singleton.facebookConnectType)
            {
                case ConnectPromptType.Naming:
                    DebugDisplay.AddDebugText("SETUP FACEBOOK SHARE PANEL - NAMING PROMPT");
                    singleton.facebookConnectText = message;
                    singleton.facebookShareTitleText = title;
                    if (singleton.variantChosenTonameFromSetTexture == null) {
                        singleton.LoadFishTextureForFBPanel(variant_id, false);
                    }
                    else {
                        singleton.facebookConnectIcon = singleton.variantChosenTonameFromSetTexture;
                        singleton.facebookShareImgURL = singleton.variantChosentonameFromSetURL;
                        singleton.displayFacebookSharePanel = true;
                    }
                    break;

                case ConnectPromptType.GlobalMigration:
                    DebugDisplay.AddDebugText("SETUP FACEBOOK SHARE PANEL - GLOBAL MIGRATION PROMPT");
                    singleton.facebookConnectText = message;
                    singleton.facebookShareTitleText = title;
                    singleton.facebookConnectIcon = singleton.facebookConnectIconDefault;
                    singleton.facebookShareImgURL = NetworkManager.apiImageAssetsURL + "notification-welcome-primaryicon";
                    singleton.displayFacebookSharePanel = true;
                    break;

                default:
                    break;
            }
        }
    }

    private void DrawFacebookSharePanel()
    {
        // Layout Metrics
        float areaWidth = 403;
        float areaHeight = 181;
        float posX = (CameraManager.ScreenWidth - areaWidth) / 2;
        float posY = (CameraManager.ScreenHeight - areaHeight) / 2;
        
        float fbIconWidth = 170;
        float fbIconHeight = 100;
        float fbIconMargin = 10;
        float fbIconVMargin = 36;

        float textWidth = 200;
        float textMargin = fbIconWidth + fbIconMargin + 10;

        float titleTextHeight = 20;
        float titleTextVMargin = 36;

        float urlTextHeight = 20;
        // The text column stacks the title at y 36, this line at 36 + 20 + 3 = 59, and the main
        // text at 82 with height 100 − 20 − 20 = 60.
        float urlTextVMargin = titleTextVMargin + titleTextHeight + 3;

        float mainTextHeight = fbIconHeight - urlTextHeight - titleTextHeight;
        float mainTextVMargin = urlTextHeight + urlTextVMargin + 3;

        float btnWidth = 59;
        float btnHeightCancel = 22;

        float btnMarginCancel = areaHeight - btnHeightCancel - 5;
        float btnMarginConnect = 275;
        float btnMarginCancel2 = btnMarginConnect + btnWidth + 5;


        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + posX, posY, areaWidth, areaHeight));
        
        
        GUI.Label(new Rect(0, 0, areaWidth, areaHeight), new GUIContent(facebookShareBG));

        GUI.Label(new Rect(fbIconMargin, fbIconVMargin, fbIconWidth, fbIconHeight), new GUIContent(facebookConnectIcon));
        GUI.Label(new Rect(textMargin, titleTextVMargin, textWidth, titleTextHeight), facebookShareTitleText, "Text-Left-Small");
        GUI.Label(new Rect(textMargin, urlTextVMargin, textWidth, urlTextHeight), "http://www.ocean-world.example","Text-Left-Small");
        GUI.Label(new Rect(textMargin, mainTextVMargin, textWidth, mainTextHeight), facebookConnectText, "Text-Left-Small");

        if (GUI.Button(new Rect(btnMarginConnect, btnMarginCancel, btnWidth, btnHeightCancel), new GUIContent(string.Empty, "NO HOVER"), "fbShareBtn"))
        {
            DebugDisplay.AddDebugText("SHARE TO FACEBOOK YA BUDDY!");
            DebugDisplay.AddDebugText("VARIANT URL = " + facebookShareImgURL);
            // The success panel is shown only from the callback after a successful post. A failed
            // post leaves the share panel open.
            Facebook.SharePost(facebookShareTitleText, facebookConnectText, facebookShareImgURL, "http://www.ocean-world.example",
               request =>
               {
                   if (Facebook.Succeeded(request))
                   {
                       Log.Main.Info("Posted story to Facebook: " + request.response.Text);
                       displayFacebookSuccessfulPost = true;
                       displayFacebookSharePanel = false;
                   }
               });
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(btnMarginConnect, btnMarginCancel, btnWidth, btnHeightCancel, "NO HOVER");
        }
        if (GUI.Button(new Rect(btnMarginCancel2, btnMarginCancel, btnWidth, btnHeightCancel), new GUIContent(string.Empty, "NO HOVER"), "fbCancelBtn"))
        {
            DebugDisplay.AddDebugText("CANCEL SHARE TO FACEBOOK YA BUDDY!");
            ResetFacebookShareVars();
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(btnMarginConnect, btnMarginCancel, btnWidth, btnHeightCancel, "NO HOVER");
        }

        GUI.EndGroup(); 
    }

    /// <summary>
    /// Clears the remembered variant id (-1) and any cached texture for a named creature. The next
    /// naming prompt will therefore download its image again.
    /// </summary>
    private void ResetFacebookShareVars()
    {
        displayFacebookSharePanel = false;
        // Blank makes the success panel choose its generic message.
        facebookConnectType = ConnectPromptType.Blank;
        facebookConnectVariantIDRef = -1;

        if (variantChosenTonameFromSetTexture != null)
        {
            variantChosenTonameFromSetTexture = null;
            variantChosentonameFromSetURL = string.Empty;
        }
    }

    /// <summary>
    /// Shows the success panel right away with the current photo as its icon; it does not wait for
    /// any result from SharePhoto.
    /// </summary>
    private void SetupSuccessfulPostForPhoto()
    {
        facebookConnectIcon = PhotoManager.CurrentPhoto();
        facebookConnectType = ConnectPromptType.Blank;
        facebookShareTitleText = "Posted Facebook Photo to elneDex Album";
        displayFacebookSuccessfulPost = true;
    }

    private void DrawFacebookSuccessfulPostPanel()
    {
        float areaWidth = 380.0f; // 380
        float areaHeight = 156.0f; // 156
        float posX = (CameraManager.ScreenWidth - areaWidth) / 2.0f;
        float posY = (CameraManager.ScreenHeight - areaHeight) / 2.0f;
        float closeBtnWidth = 25.0f;
        float closeBtnHeight = 25.0f;
        float closeBtnMarginH = areaWidth - closeBtnWidth - 5.0f;
        float closeBtnMarginV = 5.0f;
        float okBtnWidth = 61.0f;
        float okBtnHeight = 16.0f;
        float okBtnHMargin = (areaWidth - okBtnWidth)/2;
        float titleTxtWidth = areaWidth;
        float titleTxtHeight = 30.0f;
        float titleTxtMarginH = 0.0f;
        float titleTxtMarginV = 5.0f;
        float fishIconHeight = 80.0f;
        float fishIconWidth = 150.0f;
        float fishIconMarginH = 10.0f;
        // The fish icon starts under the 30-pixel title at y 35, and the OK button sits at 35 + 80
        // + 10 = 125, centred at x 159.5.
        float fishIconMarginV = titleTxtMarginV + titleTxtHeight;
        float okBtnVMargin = fishIconMarginV + fishIconHeight + 10.0f;
        float instructionTxtWidth = areaWidth - fishIconWidth - 10.0f - 10.0f;
        float instructionTxtHeight = 80.0f;
        float instructionTxtMarginH = fishIconMarginH + fishIconWidth;
        float instructionTxtMarginV = fishIconMarginV;
        string instructionText = string.Empty;
        // The cast check compares against underlying value 0 instead of a named member. Its
        // message is chosen only when the type is neither GlobalMigration nor, if ordered first,
        // Blank.
        if(this.facebookConnectType == ConnectPromptType.GlobalMigration) {
            instructionText = "Your Global Migration post was a success!";
        }
        else if((int)this.facebookConnectType == 0) {
            instructionText = "Your New Fish named post was a success!";
        }
        else if(this.facebookConnectType == ConnectPromptType.Blank) {
            instructionText = "Your post was a success!";
        }
        bool closeBtnClick = false;


        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + posX, posY, areaWidth, areaHeight));

        GUI.Label(new Rect(0, 0, areaWidth, areaHeight), new GUIContent(facebookSuccessfulPostBG));
        if (GUI.Button(new Rect(closeBtnMarginH, closeBtnMarginV, closeBtnWidth, closeBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationCloseBtn"))
        {
            closeBtnClick = true;
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(closeBtnMarginH, closeBtnMarginV, closeBtnWidth, closeBtnHeight, "NO HOVER");
        }
        GUI.Label(new Rect(titleTxtMarginH, titleTxtMarginV, titleTxtWidth, titleTxtHeight), facebookShareTitleText, "Text-Center-Small-Bold-Wht");
        GUI.Label(new Rect(fishIconMarginH, fishIconMarginV, fishIconWidth, fishIconHeight), new GUIContent(facebookConnectIcon));
        GUI.Label(new Rect(instructionTxtMarginH, instructionTxtMarginV, instructionTxtWidth, instructionTxtHeight), instructionText, "Text-Left-Small");

        if (GUI.Button(new Rect(okBtnHMargin, okBtnVMargin, okBtnWidth, okBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationOKBtn"))
        {
            closeBtnClick = true;
        }
        
        if (!tooltipDisplay)
        {
            SetupToolTip(okBtnHMargin, okBtnVMargin, okBtnWidth, okBtnHeight, "NO HOVER");
        }
        GUI.EndGroup();

        // The close is applied after EndGroup so the group calls stay balanced whatever the
        // outcome.
        if (closeBtnClick)
        {
            DebugDisplay.AddDebugText("CLOSE THE SUCCESSFUL POST PANEL YA BUDDY");
            ResetFacebookShareVars();
            displayFacebookSuccessfulPost = false;
        }
    }


    private void DrawEmailInvitePanel()
    {
        // Layout Metrics
        float areaWidth = 400.0f;
        float areaHeight = 340.0f;
        float posX = (CameraManager.ScreenWidth / 2.0f - areaWidth / 2.0f);
        float posY = (CameraManager.ScreenHeight / 2.0f - areaHeight / 2.0f);

        float headerTextWidth = areaWidth;
        float headerTextHeight = 30;
        float headerTextMargin = 0;
        float headerTextVMargin = 15;

        float closeButtonWidth = 22;
        float closeButtonHeight = 22;
        float closeButtonPaddingH = areaWidth - closeButtonWidth - 8;
        float closeButtonPaddingMarginV = 8;

        // Two 180-pixel fields sit side by side at x 10 and 200, y 50. The message starts at 110,
        // and the Send button at y 280, x 159.5.
        float formFieldWidth = areaWidth / 2.0f - 20.0f;
        float formFieldHeight = 35.0f;
        float formFieldMargin = 10.0f;
        float formFieldVMargin = headerTextVMargin + headerTextHeight + 5;
        int formFieldTextLimit = 50;

        float formFieldWidth2 = formFieldWidth;
        float formFieldHeight2 = formFieldHeight;
        float formFieldMargin2 = formFieldMargin + 10.0f + formFieldWidth;
        float formFieldVMargin2 = formFieldVMargin;
        int formFieldTextLimit2 = 50;


        float msgTextWidth = areaWidth - 20;
        float msgTextHeight = 170;
        float msgTextMargin = 10;
        float msgTextVMargin = formFieldVMargin2 + formFieldHeight2 + 25.0f;

        string msgText = "ElneDex is a global mission to create the ocean on the web, an online underwater world for everyone to enjoy. " +
                         "\n\nThe first product is a FREE interactive application that lets you explore a living and breathing connected ocean. " +
                         "I have already started exploring elneDex and I love it! \n\nCome dive in with me by clicking on the link below.";

        float sendBtnWidth = 81;
        float sendBtnHeight = 36;
        float sendBtnMargin = areaWidth / 2.0f - sendBtnWidth / 2.0f;
        float sendBtnVMargin = msgTextVMargin + msgTextHeight;

        // Draw Alert Notification
        GUI.BeginGroup(new Rect(posX, posY, areaWidth, areaHeight));
        if (!tooltipDisplay)
        {
            SetupToolTip(posX, posY, 0, areaWidth, "NO HOVER");
        }
        GUI.DrawTexture(new Rect(0, 0, areaWidth, areaHeight), sendTravelBG);
        GUI.Label(new Rect(headerTextMargin, headerTextVMargin, headerTextWidth, headerTextHeight), new GUIContent("Email Invite to a Friend"), "Text-Center-Large");

        if (GUI.Button(new Rect(closeButtonPaddingH, closeButtonPaddingMarginV, closeButtonWidth, closeButtonHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationCloseBtn"))
        {
            DebugDisplay.AddDebugText("CLOSE EMAIL INVITE BOX");
            toggleInviteEmail = false;
            // Closing restores both placeholders, so reopening shows a fresh form.
            inviteName = inviteNameDefaultTxt;
            inviteAddress = inviteAddressDefaultTxt;
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(closeButtonPaddingH, closeButtonPaddingMarginV, 0, closeButtonWidth, "NO HOVER");
        }

        // Draw Input Fields
        inviteName = GUI.TextField(new Rect(formFieldMargin, formFieldVMargin, formFieldWidth, formFieldHeight), inviteName, formFieldTextLimit);
        inviteAddress = GUI.TextField(new Rect(formFieldMargin2, formFieldVMargin2, formFieldWidth2, formFieldHeight2), inviteAddress, formFieldTextLimit2);

        // Draw Message Text
        GUI.Label(new Rect(msgTextMargin, msgTextVMargin, msgTextWidth, msgTextHeight), new GUIContent(msgText), "Text-Left-Small");


        // SUBMIT BUTTON
        if (GUI.Button(new Rect(sendBtnMargin, sendBtnVMargin, sendBtnWidth, sendBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "sendBtn"))
        {
            // A send is accepted only when both fields are non-empty and changed from their
            // placeholder text. An accepted send only closes the panel here.
            if (inviteName != string.Empty && inviteAddress != string.Empty && inviteName != inviteNameDefaultTxt && inviteAddress != inviteAddressDefaultTxt)
            {
                DebugDisplay.AddDebugText("SEND EMAIL INVITE BOX");
                toggleInviteEmail = false;
            }
            else
            {
                DebugDisplay.AddDebugText("EMAIL NOT VALID!");
            }
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(sendBtnMargin, sendBtnVMargin, 0, sendBtnWidth, "NO HOVER");
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Unsubscribes itself first, so each login attempt handles the event exactly once, then resets
    /// the form.
    /// </summary>
    private void LoggedIn()
    {
        UserManager.Singleton.LoggedInWithinClient -= LoggedIn;

        loginEmail = loginEmailDefaultTxt;
        loginPassword = loginPasswordDefaultTxt;
        displayLoginRegisterPanel = false;
    }

    private void DrawLoginRegisterPanel()
    {
        // Layout Metrics
        float areaWidth = 400.0f;
        float areaHeight = 220.0f;
        float posX = (CameraManager.ScreenWidth / 2.0f - areaWidth / 2.0f);
        float posY = (CameraManager.ScreenHeight / 2.0f - areaHeight / 2.0f);

        float headerTextWidth = areaWidth;
        float headerTextHeight = 30;
        float headerTextMargin = 0;
        float headerTextVMargin = 15;

        float closeButtonWidth = 22;
        float closeButtonHeight = 22;
        float closeButtonPaddingH = areaWidth - closeButtonWidth - 8;
        float closeButtonPaddingMarginV = 8;

        float formFieldWidth = areaWidth - 20.0f;
        float formFieldHeight = 35.0f;
        float formFieldMargin = 10.0f;
        float formFieldVMargin = headerTextVMargin + headerTextHeight + 5;
        int formFieldTextLimit = 75;

        float formFieldWidth2 = formFieldWidth;
        float formFieldHeight2 = formFieldHeight;
        float formFieldMargin2 = formFieldMargin;
        // Two full-width fields are stacked at y 50 and 90, each capped at 75 characters. The
        // message is at 130 and the button at 130 + 20 + 22 = 172.
        float formFieldVMargin2 = formFieldVMargin + formFieldHeight2 + 5.0f;
        int formFieldTextLimit2 = 75;


        float msgTextWidth = areaWidth - 20;
        float msgTextHeight = 20;
        float msgTextMargin = 10;
        float msgTextVMargin = formFieldVMargin2 + formFieldHeight2 + 5.0f;

        string msgText = "Enter your email and password to login to your account or create a new one!";

        float sendBtnWidth = 81;
        float sendBtnHeight = 36;
        float sendBtnMargin = areaWidth / 2.0f - sendBtnWidth / 2.0f;
        float sendBtnVMargin = msgTextVMargin + msgTextHeight + 22.0f;

        // Draw Alert Notification
        GUI.BeginGroup(new Rect(posX, posY, areaWidth, areaHeight));
        if (!tooltipDisplay)
        {
            SetupToolTip(posX, posY, 0, areaWidth, "NO HOVER");
        }
        GUI.DrawTexture(new Rect(0, 0, areaWidth, areaHeight), sendTravelBG);
        GUI.Label(new Rect(headerTextMargin, headerTextVMargin, headerTextWidth, headerTextHeight), new GUIContent("Login or Register!"), "Text-Center-Large");

        if (GUI.Button(new Rect(closeButtonPaddingH, closeButtonPaddingMarginV, closeButtonWidth, closeButtonHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationCloseBtn"))
        {
            DebugDisplay.AddDebugText("CLOSE LOGIN-REGISTER INVITE BOX");
            displayLoginRegisterPanel = false;
            loginEmail = loginEmailDefaultTxt;
            loginPassword = loginPasswordDefaultTxt;
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(closeButtonPaddingH, closeButtonPaddingMarginV, 0, closeButtonWidth, "NO HOVER");
        }

        // Draw Input Fields
        loginEmail = GUI.TextField(new Rect(formFieldMargin, formFieldVMargin, formFieldWidth, formFieldHeight), loginEmail, formFieldTextLimit);
        loginPassword = GUI.TextField(new Rect(formFieldMargin2, formFieldVMargin2, formFieldWidth2, formFieldHeight2), loginPassword, formFieldTextLimit2);

        // Draw Message Text
        GUI.Label(new Rect(msgTextMargin, msgTextVMargin, msgTextWidth, msgTextHeight), new GUIContent(msgText), "Text-Left-Small");

        // SUBMIT BUTTON
        if (GUI.Button(new Rect(sendBtnMargin, sendBtnVMargin, sendBtnWidth, sendBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "loginBtn"))
        {
            if (loginEmail != string.Empty && loginPassword != string.Empty && loginEmail != loginEmailDefaultTxt && loginPassword != loginPasswordDefaultTxt)
            {
                DebugDisplay.AddDebugText("LOGIN OR REGISTER - " + loginEmail);
                // A handler is added on every valid submit. Repeated submits before the event
                // fires stack several handlers, and each one removes only itself.
                UserManager.Singleton.LoggedInWithinClient += LoggedIn;
                UserManager.Singleton.Login(loginEmail, loginPassword, null);
            }
            else
            {
                DebugDisplay.AddDebugText("NOT VALID CREDENTIALS");
            }
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(sendBtnMargin, sendBtnVMargin, 0, sendBtnWidth, "NO HOVER");
        }

        GUI.EndGroup();
    }

    /// <summary>
    /// Read on every OnGUI call. The frame draws outside the HUD block, so it shows even in intro
    /// and travel modes.
    /// </summary>
    public static void StartMigrationFrame()
    {
        singleton.displayMigrationFrame = true;
    }

    public static void StopMigrationFrame()
    {
        singleton.displayMigrationFrame = false;
    }

    private void DrawMigrationFrame()
    {
        // Width of each top corner piece: at 1280 wide, 640 − 227 = 413.
        float sphereInfoWidth = (CameraManager.ScreenWidth / 2) - (sphereInfoAreaWidth / 2);

        float topFrameHeight = 30.0f;
        float topFrameMarginTR = CameraManager.ScreenLeft + CameraManager.ScreenWidth - sphereInfoWidth;

        GUI.DrawTexture(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight), migrationFrame, ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, sphereInfoWidth, topFrameHeight), migrationFrameTopLeft, ScaleMode.StretchToFill);
        GUI.DrawTexture(new Rect(topFrameMarginTR, CameraManager.ScreenVOffset, sphereInfoWidth, topFrameHeight), migrationFrameTopRight, ScaleMode.StretchToFill);
    }

    public static void StartOwnershipMode(int variant_id, int owned_id)
    {
        singleton._StartOwnershipMode(variant_id, owned_id);
    }

    /// <summary>
    /// Clears the info panel and floating UI, loads the frame's content, and starts the frame
    /// fade-in from 0 before setting ownership mode. Subscribers to the start event run after all
    /// of that state is in place.
    /// </summary>
    private void _StartOwnershipMode(int variant_id, int owned_id)
    {
        DebugDisplay.AddDebugText("START OWNERSHIP MODE");
        isInfoPanelsDisplayed = false;
        GUIStateManager.CloseAllFloatingAndWebviewUI();

        // use_timer is false, so there is no countdown; ownership mode alone keeps the frame
        // section active.
        UpdateCollectionFrame(variant_id, owned_id, false);
        // Starting at 0 makes the frame fade in over about 2.9 s at 0.35 per second.
        fullscreenFrameAlpha = 0.0f;
        FadeFullscreenFrameIn();
        isInAgentOwnershipMode = true;
        if(OwnershipMomentStarted != null) {
            OwnershipMomentStarted();
        }
    }

    /// <summary>
    /// Order matters: the info refresh is attempted while the frame is still flagged as displayed,
    /// so UpdateInfoPanel returns early. The frame then fades out and the GUI fades in.
    /// </summary>
    public static void StopOwnershipMode()
    {
        DebugDisplay.AddDebugText("STOP OWNERSHIP MODE");
        singleton.isInfoPanelsDisplayed = false;
        GUIGraffitiManager.StaticAutoUpdateGetInfoFromCurrentTarget();
        singleton.FadeFullscreenFrameOut();
        singleton.FadeEntireGUIIn();
        // Clearing the species picture keeps a later ownership frame from showing the old
        // thumbnail before its own download finishes.
        singleton.getInfoSpeciesPicture = null;
        if(singleton.OwnershipMomentComplete != null) {
            singleton.OwnershipMomentComplete();
        }
    }

    public static void IncreaseOwnershipYPos()
    {
        singleton.ownershipBottomYPos++;
    }

    public static void DecreaseOwnershipYPos()
    {
        singleton.ownershipBottomYPos--;
    }

    /// <summary>
    /// The fade-down completion both leaves ownership mode and fades the whole GUI in. The same
    /// fade logic is repeated in DrawOwnershipFrame.
    /// </summary>
    private void DrawGraffitiOwnershipFrame()
    {
        isFullscreenFrameDisplayed = true;

        if(fullscreenFrameIsFadingDown) {
            fullscreenFrameIsFadingDown = true;
            fullscreenFrameAlpha = fullscreenFrameAlpha - 0.9f * Time.deltaTime;
            if(fullscreenFrameAlpha < 0.0f) {
                fullscreenFrameAlpha = 0.0f;
                fullscreenFrameIsFadingDown = false;
                isInAgentOwnershipMode = false;
                // Ending the fade also leaves ownership mode, so PelranoOnGUI stops calling this
                // method. It clears isFullscreenFrameDisplayed once no fade or timer remains.
                FadeEntireGUIIn();
            }
        } else if(fullscreenFrameIsFadingUp) {
            fullscreenFrameIsFadingUp = true;
            fullscreenFrameAlpha = fullscreenFrameAlpha + 0.35f * Time.deltaTime;
            if(fullscreenFrameAlpha >= 1.0f) {
                fullscreenFrameAlpha = 1.0f;
                fullscreenFrameIsFadingUp = false;
            }
        }

        // The header band height scales with screen width: 112 px at 1280 wide, 168 px at 1920.
        float getInfoWidth = 112.0f * xScale;


        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight));
        GUI.DrawTexture(new Rect(0, 0, CameraManager.ScreenWidth, CameraManager.ScreenHeight), ownershipFrame, ScaleMode.StretchToFill);

        // PROFILE IMAGE
        if(GUIPersonalPanel.GetProfileImage() == null) {
            GUIPersonalPanel.UpdateProfileImage(null);
            GUIFloatingPanel.UpdateDefaultAvatar(null);
        }

        // FISH NAME
        float getInfoMessageX = 0.0f;
        float getInfoMessageY = 0.0f;
        float getInfoMessageWidth = CameraManager.ScreenWidth;
        float getInfoMessageHeight = getInfoWidth;

        // BIRTHPLACE
        float birthplaceMsgHeight = 20;
        // The birthplace line sits at the bottom of the header band: at 1280 wide, y = 92.
        float birthplaceMsgMarginY = getInfoWidth - 20.0f;

        GUI.Label(new Rect(getInfoMessageX, getInfoMessageY, getInfoMessageWidth, getInfoMessageHeight), new GUIContent(infoItemName), "Text-Center-XLarge-Wht");
        GUI.Label(new Rect(getInfoMessageX, birthplaceMsgMarginY, getInfoMessageWidth, birthplaceMsgHeight), new GUIContent(infoBirthplaceName), "birthplace-txt");

        GUI.EndGroup();
    }

    private void DrawOwnershipFrame()
    {
        isFullscreenFrameDisplayed = true;

        if(fullscreenFrameIsFadingDown) {
            fullscreenFrameIsFadingDown = true;
            fullscreenFrameAlpha = fullscreenFrameAlpha - 0.9f * Time.deltaTime;
            if(fullscreenFrameAlpha < 0.0f) {
                fullscreenFrameAlpha = 0.0f;
                fullscreenFrameIsFadingDown = false;
                isInAgentOwnershipMode = false;
                FadeEntireGUIIn();
            }
        } else if(fullscreenFrameIsFadingUp) {
            fullscreenFrameIsFadingUp = true;
            fullscreenFrameAlpha = fullscreenFrameAlpha + 0.35f * Time.deltaTime;
            if(fullscreenFrameAlpha >= 1.0f) {
                fullscreenFrameAlpha = 1.0f;
                fullscreenFrameIsFadingUp = false;
            }
        }

        float getInfoWidth = 320;
        float getInfoHeight = 112;
        float imgFrameWidth = 60;
        float imgFrameHeight = 60;
        float imgGroupMarginLR = 26;
        float imgGroupMarginTB = 5;
        float imgGroupWidth = 110;
        float imgGroupHeight = 90;

        float variantNameMarginLR = 30 + imgFrameWidth;
        float variantNameMarginV = 5;
        float variantNameWidth = 250;
        float variantNameHeight = 90;

        // BOTTOM FRAME
        GUI.DrawTexture(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset + 100, CameraManager.ScreenWidth, CameraManager.ScreenHeight - 100), ownershipFrameBottom, ScaleMode.StretchToFill);

        // TOP FRAME
        GUI.DrawTexture(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, 100), ownershipFrameTop, ScaleMode.StretchToFill);


        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight));

        GUI.BeginGroup(new Rect(0, 0, getInfoWidth, getInfoHeight));

        // OWNED VARIANT
        GUI.BeginGroup(new Rect(imgGroupMarginLR, imgGroupMarginTB, imgGroupWidth, imgGroupHeight));

        if(getInfoSpeciesPicture != null) {
            GUI.DrawTexture(new Rect(0, 0, imgFrameWidth, imgFrameWidth), GUIPersonalPanel.GetProfileImage());
        }

        GUI.Label(new Rect(0, 0, imgFrameWidth, imgFrameHeight), new GUIContent(notificationInfoImgFrame), primaryIconStyle);
        GUI.EndGroup();

        GUI.BeginGroup(new Rect(variantNameMarginLR, variantNameMarginV, variantNameWidth, variantNameHeight));
        // The shared skin style's font size is mutated before each label. Every later user of
        // infoPanelTextWht sees whichever size was set last.
        infoPanelTextWht.fontSize = 28;
        GUI.Label(new Rect(0, 10, variantNameWidth, variantNameHeight), new GUIContent(infoVariantName), infoPanelTextWht);
        GUI.EndGroup();
        GUI.EndGroup();

        GUI.Label(new Rect(0, 0, CameraManager.ScreenWidth, 112), new GUIContent(infoItemName), "Text-Center-XLarge-Wht");


        // MAKER INFO
        float infoAreaWidth = getInfoWidth;
        float infoAreaHeight = getInfoHeight;
        // The maker block is right-aligned: at 1280 wide it starts at x 960.
        float infoAreaMarginLR = CameraManager.ScreenWidth - getInfoWidth;
        float infoAreaMarginV = 0;

        // At xScale 1 the maker picture sits at 320 − 60 − 47 = 213 inside the maker block.
        float getInfoPhotoMarginRight = getInfoWidth - imgFrameWidth - 47.0f * xScale;
        float getInfoPhotoMarginTop = getInfoHeight / 2 - imgFrameHeight / 2;

        float getInfoPhotoRightWidth = 200;
        float getInfoPhotoRightHeight = getInfoHeight;
        float getInfoPhotoRightMarginR2L = getInfoPhotoMarginRight + imgFrameWidth + 15;

        float getInfoPhotoRightMarginTitle = 5;
        float getInfoPhotoRightHeightTitle = 23;
        float getInfoPhotoRightMarginName = getInfoPhotoRightMarginTitle + getInfoPhotoRightHeightTitle;
        float getInfoPhotoRightHeightName = 20;
        // Inside the text column the title is at y 5, the name at 28 and the location at 20 + 28 +
        // 2 = 50, each with its own font size.
        float getInfoPhotoRightMarginHome = getInfoPhotoRightHeightName + getInfoPhotoRightMarginName + 2;
        float getInfoPhotoRightHeightHome = 40;

        GUI.BeginGroup(new Rect(infoAreaMarginLR, infoAreaMarginV, infoAreaWidth, infoAreaHeight));

        GUI.BeginGroup(new Rect(getInfoPhotoMarginRight, getInfoPhotoMarginTop, imgFrameWidth, imgFrameHeight));
        if(getInfoMakerPicture != null) {
            GUI.DrawTexture(new Rect(0, 0, imgFrameWidth, imgFrameHeight), getInfoSpeciesPicture);
        }

        GUI.Label(new Rect(0, 0, imgFrameWidth, imgFrameHeight), new GUIContent(notificationInfoImgFrame), primaryIconStyle);
        GUI.EndGroup();

        GUI.BeginGroup(new Rect(getInfoPhotoRightMarginR2L, 0, getInfoPhotoRightWidth, getInfoPhotoRightHeight));
        infoPanelTextWht.fontSize = 22;
        GUI.Label(new Rect(0, getInfoPhotoRightMarginTitle, getInfoPhotoRightWidth, getInfoPhotoRightHeightTitle), new GUIContent("Created by:"), infoPanelTextWht);
        infoPanelTextWht.fontSize = 20;
        GUI.Label(new Rect(0, getInfoPhotoRightMarginName, getInfoPhotoRightWidth, getInfoPhotoRightHeightName), new GUIContent(infoMakerName), infoPanelTextWht);
        infoPanelTextWht.fontSize = 16;
        GUI.Label(new Rect(0, getInfoPhotoRightMarginHome, getInfoPhotoRightWidth, getInfoPhotoRightHeightHome), new GUIContent(infoMakerLocation), infoPanelTextWht);
        GUI.EndGroup();

        GUI.EndGroup();

        GUI.EndGroup();

    }

    /// <summary>
    /// Only flags are set here. The alpha is stepped inside the frame draw methods, so nothing
    /// changes unless one of them runs.
    /// </summary>
    private void FadeFullscreenFrameIn()
    {
        fullscreenFrameIsFadingUp = true;
        fullscreenFrameIsFadingDown = false;
    }

    private void FadeFullscreenFrameOut()
    {
        fullscreenFrameIsFadingUp = false;
        fullscreenFrameIsFadingDown = true;
    }


    /// <summary>
    /// All three lookups are dereferenced without null checks, so the variant, maker and owned
    /// record must all exist. The birthplace falls back to empty, and the thumbnails load
    /// asynchronously.
    /// </summary>
    public static void UpdateCollectionFrame(int variant_id, int owned_id, bool use_timer)
    {
        UserData makerData = MakersManager.GetMakerUserDataForVariant(variant_id);
        ItemData item_data = DatabaseManager.GetItemDataForVariant(variant_id);
        OwnedItemData owned_data = DatabaseManager.GetOwnedItemData(owned_id);

        if(use_timer) {
            // With the timer the frame section stays active for about 3 s even outside ownership
            // mode.
            singleton.fullscreenFrameTimer = singleton.fullscreenFrameTime;
        }

        singleton.infoVariantName = item_data.variantName;
        singleton.infoMakerName = makerData.nickname;
        singleton.infoItemName = item_data.itemName;
        if(owned_data.birthPlace != null && owned_data.birthPlace.Length > 0) {
            singleton.infoBirthplaceName = owned_data.birthPlace;
        } else {
            singleton.infoBirthplaceName = string.Empty;
        }

        // The frame is marked displayed immediately, so UpdateInfoPanel ignores clicks before the
        // frame first draws.
        singleton.isFullscreenFrameDisplayed = true;

        string variantImageURL = item_data.variantImageURL;
        variantImageURL = variantImageURL.Replace("%s", "140x140");
        // Only the size placeholder is filled here; ReallyLoadImageThumbnail adds the base asset
        // URL.
        singleton.LoadImageThumbnail(variantImageURL,false);

        // A null avatar URL makes the loader use the default avatar image path.
        singleton.LoadImageThumbnail(makerData.avatarSmallIconUrl,true);
    }

    /// <summary>
    /// Rebuilds the travel list from scratch, skipping the current sphere and any sphere the user
    /// does not own. Sphere ids map to button styles; unknown ids fall back to the cliff style.
    /// </summary>
    private void SetupDestinationSelectionPanel()
    {
        ResetDestinationSelectionVars();
        foreach (SphereData sphere_data in SphereDataManager.sphereData)
        {
            string buttonStyle = string.Empty;
            if (SphereManager.GetCurrentSphere() == sphere_data.sphereID)
            {
                continue;
            }
            else
            {
                // Only spheres the user owns get a button, so every entry is marked owned.
                if (UserManager.MyUser.OwnsSphere(sphere_data.sphereID))
                {
                    DestinationButtonData data = new DestinationButtonData();
                    switch (sphere_data.sphereID)
                    {
                        case 1:
                            buttonStyle = "roamingDestinationReefBtn";
                            break;
                        case 2:
                            buttonStyle = "roamingDestinationSandyBtn";
                            break;
                        case 3:
                            buttonStyle = "roamingDestinationOpenwaterBtn";
                            break;
                        case 4:
                            buttonStyle = "roamingDestinationCliffBtn";
                            break;
                        case 6:
                            buttonStyle = "roamingDestinationCoralgardenBtn";
                            break;
                        case 7:
                            buttonStyle = "travelToDeepBtn";
                            break;
                        case 8:
                            buttonStyle = "travelToKermTrenchBtn";
                            break;
                        case 9:
                            buttonStyle = "travelToOuterSeychellesBtn";
                            break;
                        case 5:
                            buttonStyle = "travelToMyGalleryBtn";
                            break;
                        case 10:
                            DebugDisplay.AddDebugText("THE KELP NEEDS TO BE ADDED");
                            buttonStyle = "roamingDestinationCliffBtn";
                            break;
                        default:
                            buttonStyle = "roamingDestinationCliffBtn";
                            DebugDisplay.AddDebugText("ERROR ADDING SPHERE BUTTON FUCKED UP");
                            break;
                    }
                    data.ID = sphere_data.sphereID;
                    data.buttonStyle = buttonStyle;
                    data.isOwned = true;
                    data.cost = sphere_data.price;
                    destinationSelectionArray.Add(data);
                }
            }
        }
        isDestinationSelectionPanelDataLoaded = true;
        log.Debug("Destination Selection Data Loaded. I have boolean to prove it: " + isDestinationSelectionPanelDataLoaded);
    }

    private void DrawDestinationSelectionPanel()
    {
        // Layout Metrics
        float areaWidth = 805;
        float areaHeight = 257;
        float posX = (CameraManager.ScreenWidth / 2.0f - areaWidth / 2.0f);
        // Anchored near the bottom: at 720 high, y = 720 − 257 − 47 − 20 = 396 before the menu
        // height is subtracted and VOffset added.
        float posY = CameraManager.ScreenHeight - areaHeight - 47 - 20;

        float headerTextWidth = areaWidth;
        float headerTextHeight = 35;
        float headerTextMargin = 0;
        float headerTextVMargin = 13;

        String headerText = string.Empty;

        // Buttons per row are capped at 4. With 3 destinations, each gap is (805 − 495)/4 = 77.5
        // px.
        float btnCount = destinationSelectionArray.Count;
        float btnNumPerRow = 4;
        float numBtnsPlacedPerRow;
        if (btnCount > btnNumPerRow)
            numBtnsPlacedPerRow = btnNumPerRow;
        else
            numBtnsPlacedPerRow = btnCount;

        float btnWidth = 165;
        float btnMarginMargin = (areaWidth - btnWidth*numBtnsPlacedPerRow)/(numBtnsPlacedPerRow+1);
        float btnPadding = 1;
        // Button n sits at gap·n + width·(n−1); the second button starts at 77.5·2 + 165 = 320.
        float btnMargin = btnMarginMargin * btnPadding + btnWidth * (btnPadding - 1);
        float btnHeight = 98;
        float btnVMargin = headerTextVMargin + headerTextHeight + 5;

        float descriptionTextWidth = areaWidth;
        float descriptionTextHeight = 20;
        float descriptionTextVMargin = btnVMargin + btnHeight + 7;

        String descriptionText = string.Empty;
        bool performBtnMethod = false;
        DestinationButtonData selectedData = new DestinationButtonData();


        GUI.BeginGroup(new Rect(posX, CameraManager.ScreenVOffset + posY - GUIMasterManager.GetMenuHeight(), areaWidth, areaHeight));


        GUI.Label(new Rect(0, 0, areaWidth, areaHeight), new GUIContent(sendTravelBG));


        headerText = "Travel to:";
        descriptionText = "You can travel to these habitats";

        GUI.Label(new Rect(headerTextMargin, headerTextVMargin, headerTextWidth, headerTextHeight), new GUIContent(headerText), "Text-Center-Large");

        int pos = 0;

        foreach (DestinationButtonData data in destinationSelectionArray)
        {
            GUIStyle style = GUISkinRef.FindStyle(data.buttonStyle);

            if (GUI.Button(new Rect(btnMargin, btnVMargin, btnWidth, btnHeight), new GUIContent(string.Empty, "NO HOVER"), style))
            {
                selectedData = data;
                performBtnMethod = true;
                // Exits the loop on a click so the list is not modified while being enumerated,
                // since the travel action clears it.
                break;
            }
            if (!tooltipDisplay)
            {
                SetupToolTip(btnMargin, btnVMargin, 0, btnWidth, "NO HOVER");
            }

            pos++;
            // pos is never reset, so only the fifth button moves to a second row; from the ninth
            // on, buttons continue along that row.
            if (pos == btnNumPerRow) // create another row of buttons
            {
                // A new row starts again at the first column position.
                btnPadding = 1;
                btnMarginMargin = (areaWidth - btnWidth * numBtnsPlacedPerRow) / (numBtnsPlacedPerRow + 1);
                btnMargin = btnMarginMargin * btnPadding + btnWidth * (btnPadding - 1);
                btnVMargin = btnVMargin + btnHeight + 5;
            }
            else
            {
                btnPadding += 1;
                btnMarginMargin = (areaWidth - btnWidth * numBtnsPlacedPerRow) / (numBtnsPlacedPerRow + 1);
                btnMargin = btnMarginMargin * btnPadding + btnWidth * (btnPadding - 1);
            }
        }

        GUI.Label(new Rect(0.0f, descriptionTextVMargin, descriptionTextWidth, descriptionTextHeight), descriptionText, "Text-Center-Normal");

        // Close Travel Box Button
        float closeBtnWH = 26;
        float closeBtnMH = areaWidth - closeBtnWH - 15;
        float closeBtnMV = 15;
        if (GUI.Button(new Rect(closeBtnMH, closeBtnMV, closeBtnWH, closeBtnWH), new GUIContent(string.Empty, "NO HOVER"), "notificationCloseBtn"))
        {
            // Closing releases the rope camera switch block before clearing the list.
            RopeAndStickCameraMode.BlockSwitch(false);
            CloseDestinationSelectionPanel();
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(closeBtnMH, closeBtnMV, 0, closeBtnWH, "NO HOVER");
        }

        GUI.EndGroup();

        // The travel action runs after EndGroup, so the group stays balanced even though the
        // action clears the list.
        if (performBtnMethod)
        {
            // PERFORM METHOD FOR ROAMING BUTTON BASED ON BUTTON
            if (selectedData.isOwned)
            {
                GUIStateManager.TravelToSphere(selectedData.ID);
                CloseDestinationSelectionPanel();
            }
            // Marking the cursor as over the UI holds the fade for this frame.
            isMouseCursorOverUI = true;
            performBtnMethod = false;            
        }
    }

    private void CloseDestinationSelectionPanel()
    {
        toggleTravelMenu = false;
        drawTravelDestMenu = false;
        ResetDestinationSelectionVars();
    }

    private void ResetDestinationSelectionVars()
    {
        if (destinationSelectionArray.Count > 0)
        {
            log.Trace( "CLEARN SELECTION ARRAY!!!");
            destinationSelectionArray.Clear();
            // TrimExcess releases the list's spare capacity after clearing.
            destinationSelectionArray.TrimExcess();
        }
        log.Trace( "CLEARN SELECTION ARRAY!!! COUNT = " + destinationSelectionArray.Count);
        isDestinationSelectionPanelDataLoaded = false;
    }

    /// <summary>
    /// Waits 10 s, then opens the selection panel for the current sphere with a fixed title and
    /// badge.
    /// </summary>
    private IEnumerator DelayStartDrawingVariantToOwnPanel()
    {
        yield return new WaitForSeconds(10.0f);
        StartDrawingVariantToOwnPanel(SphereManager.GetCurrentSphere(), "Welcome to Graffiti!", "notification-icon-welcome.png");
    }

    public static void StartDrawingVariantToOwnPanel(int sphereID, string title, string missionCompleteBadge)
    {
        // The starting set of the given sphere decides which creatures are offered.
        int startingSetCompletion = SphereDataManager.GetStartingSetID(sphereID);
        singleton.SetupVariantToOwn(startingSetCompletion, missionCompleteBadge);
        singleton.selectVariantTitleText = title;
        // Clearing the cached texture makes the later naming and social prompts download the
        // chosen creature's image.
        singleton.variantChosenTonameFromSetTexture = null;
        singleton.variantChosentonameFromSetURL = string.Empty;
        // The panel is requested now, but PelranoOnGUI draws it only after the coroutine sets the
        // data flag.
        singleton.isVariantSelectionPanelVisible = true;
        singleton.FadeMenubarOut();
    }

    private void SetupVariantToOwn(int setCompletedID, string missionCompleteBadge)
    {
        StartCoroutine(ReallySetupVariantToOwn(setCompletedID, missionCompleteBadge));
    }

    /// <summary>
    /// Waits 3 s, then downloads each item thumbnail in the set one by one. If the set is missing
    /// it retries by starting a new coroutine. The dictionary is keyed by texture, so each
    /// downloaded texture must be a distinct object.
    /// </summary>
    private IEnumerator ReallySetupVariantToOwn(int setCompletedID, string missionCompleteBadge)
    {
        yield return new WaitForSeconds(3.0f);
        if (variantSelectionArray.Count > 0)
        {
            variantSelectionArray.Clear();
        }
        bool set_found = false;
        foreach (CollectionSetData set_data in DatabaseManager.collectionSets)
        {
            if (set_data.setID == setCompletedID)
            {
                set_found = true;
                foreach (CollectionItemData item_data in set_data.collectionItems)
                {
                    ItemData variantItemData;
                    // idIsVariant selects a variant lookup or an item lookup for the thumbnail.
                    if (item_data.idIsVariant)
                    {
                        variantItemData = DatabaseManager.GetItemDataForVariant(item_data.id);
                    }
                    else
                    {
                        variantItemData = DatabaseManager.GetItemDataForItem(item_data.id);
                    }
                    string variantImageURL = variantItemData.variantImageURL;
                    variantImageURL = variantImageURL.Replace("%s", "140x140");
                    variantImageURL = NetworkManager.apiBaseAssetURL + variantImageURL;
                    WWW imageBundleRequest = new WWW(variantImageURL);
                    yield return imageBundleRequest;
                    variantSelectionArray.Add(imageBundleRequest.texture, item_data.id);
                }
            }
        }

        if (!set_found)
        {
            // A retry starts the whole coroutine again, including its 3-second wait, so a missing
            // set is checked about every 3 s with no limit.
            SetupVariantToOwn(setCompletedID, missionCompleteBadge);
            yield break;
        }

        string completionBadgePath = NetworkManager.apiImageAssetsURL + missionCompleteBadge;
        WWW badgeBundleRequest = new WWW(completionBadgePath);
        yield return badgeBundleRequest;
        selectVariantCompletionBadge = badgeBundleRequest.texture;
        // The data flag is set only after the badge download, so the panel first appears complete.
        isVariantSelectionPanelDataLoaded = true;
    }

    private void DrawVariantSelectionPanel()
    {
        if (!hasPlayerMadeVariantSelection)
        {
            GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
            // Layout Metrics
            float areaWidth = 1000;
            float areaHeight = 265;
            float posX = (CameraManager.ScreenWidth - areaWidth) / 2;
            float posY = (CameraManager.ScreenHeight - areaHeight) / 2;

            float closeButtonWidth = 26;
            float closeButtonHeight = 26;
            float closeButtonPaddingH = areaWidth - closeButtonWidth - 15;
            float closeButtonPaddingMarginV = 15;

            float headerTextWidth = areaWidth;
            float headerTextHeight = 35;
            float headerTextMargin = 0;
            float headerTextVMargin = 5;

            float badgeHeight = 98;
            float badgeWidth = 103;

            float btnWidth = 170;
            float btnHeight = 100;
            // All buttons go in one row, with as many per row as there are entries.
            float btnCount = variantSelectionArray.Count;
            float numBtnsPerRow = btnCount;
            float btnPadding = 10; // MARGIN BETWEEN BUTTONS
            // Centres the row: for 3 buttons, (1000 − (510 + 20))/2 = 235 px, then scaled by
            // xScale.
            float btnMargin = (areaWidth - (btnWidth * numBtnsPerRow + btnPadding * (numBtnsPerRow-1))) / 2;
            btnMargin = xScale * btnMargin;

            float leftBadgeWidth = badgeWidth;
            float leftBadgeHeight = badgeHeight;
            float leftBadgeHMargin = btnMargin;
            float leftBadgeVMargin = headerTextVMargin + 5;

            // The right badge is at 1000 − 103 − 48 = 849. The title fills the gap between the
            // badges: 849 − 235 − 103 − 5 = 506 px when btnMargin is 235.
            float rightBadgeHMargin = areaWidth - badgeWidth - 48;
            float rightBadgeVMargin = headerTextVMargin + 5;

            float btnHMargin = btnMargin;
            float btnVMargin = leftBadgeVMargin + badgeHeight + 20;

            float titleTextHMargin = leftBadgeHMargin + leftBadgeWidth + 2;
            float titleTextVMargin = headerTextVMargin + headerTextHeight + 15;
            float titleTextWidth = rightBadgeHMargin - leftBadgeHMargin - leftBadgeWidth - 5;
            float titleTextHeight = 20;


            GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + posX, CameraManager.ScreenVOffset + posY, areaWidth, areaHeight));

            GUI.Label(new Rect(0, 0, areaWidth, areaHeight), new GUIContent(variantSelectionBG));

            if (GUI.Button(new Rect(closeButtonPaddingH, closeButtonPaddingMarginV, closeButtonWidth, closeButtonHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationCloseBtn"))
            {
                // Close stores -1 as the chosen id, so no naming follows, and fades the whole GUI
                // back in.
                hasPlayerMadeVariantSelection = true;
                holdGraffitiCamForIntro = false;
                variantChosenToNameFromSetID = -1;
                fullscreenFrameAlpha = 0;
                FadeEntireGUIIn();
            }
            if (!tooltipDisplay)
            {
                SetupToolTip(closeButtonPaddingH, closeButtonPaddingMarginV, closeButtonWidth, closeButtonHeight, "NO HOVER");
            }

            GUI.Label(new Rect(headerTextMargin, headerTextVMargin, headerTextWidth, headerTextHeight), selectVariantTitleText, "Text-Center-Large");
            GUI.Label(new Rect(titleTextHMargin, titleTextVMargin, titleTextWidth, titleTextHeight), "Choose a species you want to add to elneDex below:", "Text-Center-Normal");

            // Completion Badge
            GUI.Label(new Rect(leftBadgeHMargin, leftBadgeVMargin, leftBadgeWidth, leftBadgeHeight), selectVariantCompletionBadge);
            GUI.Label(new Rect(rightBadgeHMargin, rightBadgeVMargin, leftBadgeWidth, leftBadgeHeight), selectVariantCompletionBadge);

            // Variants
            foreach (KeyValuePair<Texture2D, int> entry in variantSelectionArray)
            {
                // A single shared style is rewritten for each button inside the loop, so each
                // button's background comes from its own entry at draw time.
                variantSelectionStyle.normal.background = entry.Key;
                variantSelectionStyle.onNormal.background = entry.Key;
                variantSelectionStyle.onNormal.background = entry.Key;
                variantSelectionStyle.hover.background = singleton.variantSelectionHover;
                variantSelectionStyle.onHover.background = singleton.variantSelectionHover;
                variantSelectionStyle.active.background = singleton.variantSelectionPressed;
                variantSelectionStyle.onActive.background = singleton.variantSelectionPressed;

                // The creature buttons draw at 85% opacity regardless of the GUI fade.
                GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.85f);

                if (GUI.Button(new Rect(btnHMargin, btnVMargin, btnWidth, btnHeight), entry.Key, variantSelectionStyle))
                {
                    hasPlayerMadeVariantSelection = true;
                    holdGraffitiCamForIntro = false;
                    variantChosenToNameFromSetID = entry.Value;
                    variantChosenTonameFromSetTexture = entry.Key;
                }
                GUI.Label(new Rect(btnHMargin, btnVMargin + btnHeight + 5, btnWidth, 15), DatabaseManager.GetVariantName(entry.Value), "Text-Center-Small");
                // Each button advances x by 170 + 10 = 180 px.
                btnHMargin = btnWidth + btnPadding + btnHMargin;
            }

            GUI.color = new Color(1.0f, 1.0f, 1.0f, loadingIconAlpha);

            GUI.EndGroup();

            if (hasPlayerMadeVariantSelection)
            {
                // A close click sets the id to -1 so no naming follows; only a real choice starts
                // naming.
                if (variantChosenToNameFromSetID != -1)
                {
                    isVariantToNameSelected = true;
                }
                // Hide variant select panel.
                SetFirstVariantNamedCookie();
                isVariantSelectionPanelVisible = false;
                isVariantSelectionPanelDataLoaded = false;
                hasPlayerMadeVariantSelection = false;
                selectVariantCompletionBadge = null;
                selectVariantTitleText = string.Empty;
            }
        }
    }

    /// <summary>
    /// Records what to name, then either downloads the texture or auto-names immediately when it is
    /// cached.
    /// </summary>
    public static void TriggerNameVariantPanel(int owned_id, int variant_id)
    {
        singleton.variantChosenToNameVarName = DatabaseManager.GetVariantName(variant_id);
        singleton.variantChosenToNameOwnedID = owned_id;
        singleton.variantChosenToNameFromSetID = variant_id;

        if (singleton.variantChosenTonameFromSetTexture == null)
        {
            singleton.LoadTextureForOwnedVariant();
        }
        else
        {
            singleton.isVariantPurchased = true;
            singleton.AutoNamePurchasedFish();
        }
        // The main menu is closed without a click sound.
        MainMenuClose(false);
    }

    private void LoadTextureForOwnedVariant()
    {
        StartCoroutine(ReallyLoadTextureForOwnedVariant());
    }

    /// <summary>
    /// Polls once per second until the variant image URL exists, with no cap on how long it waits.
    /// </summary>
    private IEnumerator ReallyLoadTextureForOwnedVariant()
    {
        while (DatabaseManager.GetVariantImageURL(variantChosenToNameFromSetID) == null)
        {
            yield return new WaitForSeconds(1.0f);
        }
        string variantImageURL = DatabaseManager.GetVariantImageURL(variantChosenToNameFromSetID);
        variantImageURL = variantImageURL.Replace("%s", "140x140");
        variantImageURL = NetworkManager.apiBaseAssetURL + variantImageURL;
        WWW imageBundleRequest = new WWW(variantImageURL);
        yield return imageBundleRequest;
        variantChosenTonameFromSetTexture = imageBundleRequest.texture;
        variantChosentonameFromSetURL = variantImageURL;
        // AutoNamePurchasedFish clears isVariantPurchased before returning, so on this path the
        // fish is named automatically and the manual name panel is not drawn.
        singleton.isVariantPurchased = true;
        singleton.AutoNamePurchasedFish();
    }

    private void AutoNamePurchasedFish()
    {
        string autoName = string.Empty;
        // Keeps the first five characters of the nickname. For example, a nickname of seven
        // characters like "Marinus" becomes "Marin's Fish".
        if(UserManager.MyUser.nickname.Length > 5) {
            autoName = UserManager.MyUser.nickname.Substring(0, 5) + "'s Fish";
        }
        else {
            autoName = UserManager.MyUser.nickname + "'s Fish";
        }
        // The generated name is stored for the owned record before the ownership view begins.
        DatabaseManager.NameOwnedItem(variantChosenToNameOwnedID, autoName);
        singleton.isInAgentOwnershipMode = true;
        FadeEntireGUIOut();
        // Frame alpha is zeroed but no frame fade-in is started here. The frame stays invisible
        // until something calls FadeFullscreenFrameIn, such as StartOwnershipMode.
        singleton.fullscreenFrameAlpha = 0;
        if(isMainMenuOpen()) {
            MainMenuClose(false);
        }
        // All naming state is reset so the next purchase starts clean and
        // isVariantNameInputDisplayed reports false.
        isVariantToNameSelected = false;
        variantChosenToNameVarName = string.Empty;
        variantChosenToNameOwnedID = -1;
        variantChosenToNameFromSetID = -1;
        variantChosenTonameFromSetTexture = null;
        nameVariantPanelTxt = nameVariantPanelTxtDefaultTxt;
        isVariantPurchased = false;
    }

    private void DrawNameVariantPanel()
    {
        // WORK AROUND
        if(!DatabaseManager.IsItemObjectLocalForVariant(variantChosenToNameFromSetID, true)) {
            return;
        }

        GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
        // Layout Metrics
        float areaWidth = 566;
        float areaHeight = 297;
        float posX = (CameraManager.ScreenWidth - areaWidth) / 2f;
        // At 720 high with no menu height the panel's y is 720 − 297 − 150 = 273.
        float posY = CameraManager.ScreenHeight - areaHeight - 150.0f - GUIMasterManager.GetMenuHeight();

        // Header/Instruction Text
        float headerTextWidth = areaWidth;
        float headerTextHeight = 35;
        float headerTextMargin = 0;
        float headerTextVMargin = 5;

        // Sub-Instruction Text
        float instructTextWidth = areaWidth;
        float instructTextHeight = 20;
        float instructTextMargin = 0;
        float instructTextVMargin = headerTextVMargin + headerTextHeight + 8;

        // Icon Area
        float fishIconWidth = 170;
        float fishIconHeight = 100;
        float fishIconMargin = (areaWidth - fishIconWidth) / 2.0f;
        float fishIconVMargin = instructTextVMargin + instructTextHeight + 15;

        // Field
        float fieldWidth = 170;
        float fieldHeight = 37;
        float fieldMargin = (areaWidth - fieldWidth) / 2.0f;
        float fieldVMargin = fishIconVMargin + fishIconHeight + 8;
        // Names are capped at 18 characters.
        int fieldTextLimit = 18;

        // OK Button
        float okBtnWidth = 81;
        float okBtnHeight = 36;
        float okBtnMargin = (areaWidth - okBtnWidth) / 2.0f;
        float okBtnVMargin = fieldVMargin + fieldHeight + 10.0f;

        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + posX, CameraManager.ScreenVOffset + posY, areaWidth, areaHeight));
        // Variant name BG
        GUI.Label(new Rect(0, 0, areaWidth, areaHeight), variantNameBG);
        // Variant name header
        GUI.Label(new Rect(headerTextMargin, headerTextVMargin, headerTextWidth, headerTextHeight), "You own a " + variantChosenToNameVarName + "!", "Text-Center-Large");

        // Variant name sub-instructions
        GUI.Label(new Rect(instructTextMargin, instructTextVMargin, instructTextWidth, instructTextHeight), "Give this fish a name! It is now a unique fish that you own.", "Text-Center-Normal");

        // Variant thumbnail
        GUI.Label(new Rect(fishIconMargin, fishIconVMargin, fishIconWidth, fishIconHeight), variantChosenTonameFromSetTexture);

        // Variant name field
        GUI.color = new Color(1.0f, 1.0f, 1.0f, 0.85f * currentAlpha);
        nameVariantPanelTxt = GUI.TextField(new Rect(fieldMargin, fieldVMargin, fieldWidth, fieldHeight), nameVariantPanelTxt, fieldTextLimit);


        // OK button
        GUI.color = new Color(1.0f, 1.0f, 1.0f, currentAlpha);
        if (GUI.Button(new Rect(okBtnMargin, okBtnVMargin, okBtnWidth, okBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationOKBtn"))
        {
            // An unchanged placeholder or an empty field is rejected, and the panel stays open.
            if (nameVariantPanelTxt == nameVariantPanelTxtDefaultTxt || nameVariantPanelTxt == string.Empty) {
               DebugDisplay.AddDebugText("USER DID NOT ENTER NEW NAME!!!");
            } else {
               DebugDisplay.AddDebugText("USER ENTERED NEW NAME - CLOSE NOTIFICATION");
               DatabaseManager.NameOwnedItem( variantChosenToNameOwnedID, nameVariantPanelTxt );
               DebugDisplay.AddDebugText("USER ENTERED NEW NAME - MISSION - INTERFACE DETECTED");
                // Enters ownership mode and then fades the GUI out. The naming state is reset
                // afterwards so the panel closes on the next frame.
                singleton.isInAgentOwnershipMode = true;    // SETS UP OWNERSHIP MODE UI - NEEDS TO FINISH DOWNLOADING THE VARIANT IMAGE

                FadeEntireGUIOut();
                singleton.fullscreenFrameAlpha = 0;

                // CLOSE PANELS
                if (isMainMenuOpen()) {
                    GUIGraffitiManager.MainMenuClose(false);
                }
                isVariantToNameSelected = false;
                variantChosenToNameVarName = string.Empty;
                variantChosenToNameOwnedID = -1;
                variantChosenToNameFromSetID = -1;
                variantChosenTonameFromSetTexture = null;
                nameVariantPanelTxt = nameVariantPanelTxtDefaultTxt;
                isVariantPurchased = false;
           }
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// True between a real selection and the end of naming.
    /// </summary>
    public static bool isVariantNameInputDisplayed()
    {
        return singleton.isVariantToNameSelected;
    }

    private void DrawEventStream()
    {
        // EVENT STREAM LOCATION
        float areaWidth = 455;
        float areaHeight = 70;
        // Centred: at 1280 wide, x = 412.5, 21 px below the top.
        float posX = (CameraManager.ScreenWidth - areaWidth) / 2;
        float posY = CameraManager.ScreenVOffset + 21;

        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + posX, posY, areaWidth, areaHeight));
        EventStreamManager.DrawEventStreamObject();
        GUI.EndGroup();

        // This reuses the tooltip hover test over the event-stream area so hovering it keeps the
        // GUI from fading. The area passed here lacks the ScreenLeft offset used in the group
        // above.
        if (!tooltipDisplay)
        {
            SetupToolTip(posX, posY, areaWidth, areaHeight, "NO HOVER");
        }
    }


    private void DrawPhoto()
    {
        // Layout Metrics
        float imgAreaWidth = 320;
        float imgAreaHeight = 180;

        float titleWidth = 640;
        float titleHeight = 20;
        float titleVMargin = 5;
        string titleText = "Share Your Photo!";

        float areaWidth = 657;
        float areaHeight = 422;
        float postTextWidth = areaWidth;
        float postTextHeight = 362;
        float areaMargin = CameraManager.ScreenWidth / 2 - areaWidth / 2;
        float areaVMargin = CameraManager.ScreenHeight / 2 - areaHeight / 2;

        float closeAreaWidth = 25;
        float closeAreaHeight = 25;
        float closeAreaMargin = areaWidth - closeAreaWidth - 5;

        float closeAreaVMargin = 5;

        float userIconAreaMargin = 10;
        float userIconAreaVMargin = titleHeight + 25;
        float userIconAreaWidth = 50;
        float userIconAreaHeight = 50;

        float commentMargin = userIconAreaMargin + userIconAreaWidth + 5;
        float commentVMargin = userIconAreaVMargin;
        float commentWidth = areaWidth - commentMargin - 10;
        float commentHeight = 50;
        int commentTextLimit = 250;

        float imgAreaMargin = userIconAreaMargin;
        float imgAreaVMargin = commentVMargin + commentHeight + 18;

        float mainTextMarginLR = imgAreaMargin + imgAreaWidth + 10;
        float mainTextVMarginTop = imgAreaVMargin;
        float mainTextWidth = areaWidth - mainTextMarginLR - 10;
        float mainTextHeight = 50;
        string mainText = "Share photo of the elneDex!";

        float subTextMarginLR = mainTextMarginLR;
        float subTextMarginTop = mainTextVMarginTop + mainTextHeight + 15;
        float subTextWidth = mainTextWidth;
        float subTextHeight = 50;
        string subText = "ElneDex is the ocean on the web. A free underwater social experience created by digital artists from around the world! Click this post to dive in and check it out for FREE!";

        float postBtnWidth = 73;
        float postBtnHeight = 30;
        // The post button is at 328.5 − 73 − 60 = 195.5 and the save image at 328.5 + 60 = 388.5.
        float postBtnMarginTR = postTextWidth / 2 - postBtnWidth - 60;
        float postBtnMarginTop = imgAreaVMargin + imgAreaHeight + 15;

        float saveBtnWidth = 73;
        float saveBtnHeight = 30;
        float saveBtnMarginTR = postTextWidth / 2 + 60;
        float saveBtnMarginTop = imgAreaVMargin + imgAreaHeight + 15;


        // FACE BOOK LOGIN
        bool isFacebookConnected = UserManager.MyUser.FacebookConnected;
        // When not connected, the taller title pushes the image up and the group is shortened to
        // 252 px.
        if (!isFacebookConnected)
        {
            // TITLE STUFF
            titleText = "Share Photos!";
            titleHeight = 35;
            postTextHeight = 252;
            imgAreaVMargin = titleHeight + titleVMargin + 5;
        }

        float subText2MarginLR = imgAreaMargin + imgAreaWidth + 10;
        float subText2VMargin = imgAreaVMargin + 40;
        float subText2Width = areaWidth - mainTextMarginLR - 10;
        float subText2Height = 100;
        string subText2 = "You will eventually be able to share your photos with your friends or save them locally!";


        // The group height, 362 or 252, clips the 422-pixel frame image drawn inside it.
        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft + areaMargin, areaVMargin, postTextWidth, postTextHeight));

        GUI.Label(new Rect(0, 0, areaWidth, areaHeight), photoFrame);

        // CLOSE BTN
        if (GUI.Button(new Rect(closeAreaMargin, closeAreaVMargin, closeAreaWidth, closeAreaHeight), new GUIContent(string.Empty, "NO HOVER"), "notificationCloseBtn"))
        {
            DebugDisplay.AddDebugText("CLOSE THE PHOTO PANEL YA BUDDY");
            PhotoManager.ClosePhotoPanel();
        }
        if (!tooltipDisplay)
        {
            SetupToolTip(closeAreaMargin, closeAreaVMargin, closeAreaWidth, closeAreaHeight, "NO HOVER");
        }
        
        if (isFacebookConnected)
        {
            // TITLE
            GUI.Label(new Rect(0, titleVMargin, titleWidth, titleHeight), titleText, "Text-Center-Large-Wht");

            // IMAGE
            GUI.Label(new Rect(imgAreaMargin, imgAreaVMargin, imgAreaWidth, imgAreaHeight), PhotoManager.CurrentPhoto());

            // USER ICON
            GUI.Label(new Rect(userIconAreaMargin, userIconAreaVMargin, userIconAreaWidth, userIconAreaHeight), new GUIContent(sphereInfoTextUserIcon));

            photoUserComment = GUI.TextField(new Rect(commentMargin, commentVMargin, commentWidth, commentHeight), photoUserComment, commentTextLimit);

            // MAIN MESSAGE
            GUI.Label(new Rect(mainTextMarginLR - 1, mainTextVMarginTop - 1, mainTextWidth, mainTextHeight), new GUIContent(mainText), "Text-Left-Normal");
            GUI.Label(new Rect(mainTextMarginLR, mainTextVMarginTop, mainTextWidth, mainTextHeight), new GUIContent(mainText), "Text-Left-Normal-Wht");

            // SUB MESSAGE
            GUI.Label(new Rect(subTextMarginLR, subTextMarginTop, subTextWidth, subTextHeight), new GUIContent(subText), "Text-Left-Smaller-Wht");

            // Right button FACEBOOK POST
            if (GUI.Button(new Rect(postBtnMarginTR, postBtnMarginTop, postBtnWidth, postBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "photoShareBtn"))
            {
                DebugDisplay.AddDebugText("SHARE THE PHOTO YA BUDDY");
                // Shares the photo and then shows the success panel immediately.
                PhotoManager.SharePhoto(photoUserComment);
                SetupSuccessfulPostForPhoto();
            }
            if (!tooltipDisplay)
            {
                SetupToolTip(postBtnMarginTR, postBtnMarginTop, postBtnWidth, postBtnHeight, "NO HOVER");
            }

            // Left button SAVE BUTTON
            GUI.Label(new Rect(saveBtnMarginTR, saveBtnMarginTop, saveBtnWidth, saveBtnHeight), new GUIContent(facebookSaveIconInactive));

            if (!tooltipDisplay)
            {
                SetupToolTip(postBtnMarginTR, postBtnMarginTop, postBtnWidth, postBtnHeight, "NO HOVER");
            }
        }
        else
        {
            // TITLE
            GUI.Label(new Rect(0, titleVMargin, titleWidth, titleHeight), titleText, "Text-Center-XLarge-Wht");

            // IMAGE
            GUI.Label(new Rect(imgAreaMargin, imgAreaVMargin, imgAreaWidth, imgAreaHeight), PhotoManager.CurrentPhoto());

            // MAIN MESSAGE
            GUI.Label(new Rect(subText2MarginLR - 1, subText2VMargin - 1, subText2Width, subText2Height), new GUIContent(subText2), "Text-Left-Normal");
            GUI.Label(new Rect(subText2MarginLR, subText2VMargin, subText2Width, subText2Height), new GUIContent(subText2), "Text-Left-Normal-Wht");
        }

        GUI.EndGroup();
    }


    /// <summary>
    /// The loading screen fades only after the first update and 5.5 s since startup, at 0.0025 per
    /// OnGUI call. Since OnGUI can run several times a frame, the fade speed depends on event
    /// count. When alpha reaches zero the icon is started after 3 s.
    /// </summary>
    private void DrawLoadingScreen()
    {
        if(AppBase.Instance.FirstUpdateHappened() && Time.realtimeSinceStartup > 5.5f && loadingScreenAlpha > 0.0f) {
            // From 1 at 0.0025 per call, the fade takes 400 calls to reach 0.
            loadingScreenAlpha -= 0.0025f;
        } else if(loadingScreenAlpha <= 0.0f) {
            drawLoadingScreen = false;
            // drawLoadingScreen is cleared in the same call, so the delayed icon start is queued
            // once.
            StartCoroutine(StartLoadingIconAfterDelay());
        }

        GUI.color = new Color(1.0f, 1.0f, 1.0f, loadingScreenAlpha);
        GUI.DrawTexture(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight), loadingScreen, ScaleMode.StretchToFill);
    }

    private IEnumerator StartLoadingIconAfterDelay()
    {
        yield return new WaitForSeconds(3.0f);
        // The intro icon is skipped if a stop was requested during the 3-second wait.
        if(!LoadingIconToStopDisplayAfterFade) {
            StartLoadingIcon();
        }
    }

    /// <summary>
    /// Fades the intro image in from 0. The pulse then takes over through DrawLoadingIcon.
    /// </summary>
    private void StartLoadingIcon()
    {
        displayLoadingIcon = true;
        LoadingIconToStopDisplayAfterFade = false;
        loadingIconAlpha = 0.0f;
        LoadingIconIsFadingUp = true;
        isLoadingIconImageIntro = true;
    }

    /// <summary>
    /// The argument is not used.
    /// </summary>
    public static void StartTravelingIconFromFade(object arg) {
        StartTravelingIcon();
    }

    /// <summary>
    /// Same as StartLoadingIcon, but with the travel image. It does nothing without an instance.
    /// </summary>
    public static void StartTravelingIcon()
    {
        if (singleton == null)
        {
            return;
        }
        DebugDisplay.AddDebugText("START TRAVELING ICON!!");
        singleton.displayLoadingIcon = true;
        singleton.LoadingIconToStopDisplayAfterFade = false;
        singleton.loadingIconAlpha = 0.0f;
        singleton.LoadingIconIsFadingUp = true;
        singleton.isLoadingIconImageIntro = false;
    }

    /// <summary>
    /// The icon fades down to 0 and is then hidden. Fade-down wins over a running fade-up in
    /// DrawLoadingIcon.
    /// </summary>
    public static void StopLoadingIcon()
    {
        if (singleton == null)
        {
            return;
        }
        singleton.LoadingIconIsFadingDown = true;
        singleton.LoadingIconToStopDisplayAfterFade = true;
        singleton.displayMenubar = true;
    }

    /// <summary>
    /// Exact float comparisons work because DrawLoadingIcon clamps alpha to exactly 0.3 or 1.0
    /// before starting this. That makes the icon pulse between them with a 0.15 s pause at each
    /// end.
    /// </summary>
    private IEnumerator DelayIconFadeUpOrDown()
    {
        if(loadingIconAlpha == 0.3f) {
            yield return new WaitForSeconds(0.15f);
            LoadingIconIsFadingUp = true;
        } else if(loadingIconAlpha == 1.0f) {
            yield return new WaitForSeconds(0.15f);
            LoadingIconIsFadingDown = true;
        } else {
            // Other values only wait briefly and start no fade.
            yield return new WaitForSeconds(0.01f);
        }
    }

    /// <summary>
    /// Handles the travel camera's finish event. It zeroes the alpha and stops both fades but
    /// leaves displayLoadingIcon as it is, so the icon is still drawn, fully transparent.
    /// </summary>
    private void ForceStopTravelingIcon() {
        loadingIconAlpha = 0.0f;
        LoadingIconIsFadingUp = false;
        LoadingIconIsFadingDown = false;
        LoadingIconToStopDisplayAfterFade = false;
    }

    /// <summary>
    /// Pulses between 0.3 and 1.0 at 0.25 per second. When a stop is requested the floor becomes 0,
    /// and reaching it hides the icon.
    /// </summary>
    private void DrawLoadingIcon()
    {
        // Fading in or out
        float minIconAlpha;
        if(LoadingIconToStopDisplayAfterFade) {
            minIconAlpha = 0.0f;
        } else {
            minIconAlpha = 0.3f;
        }

        // When both fade flags are set, fade-down is handled first.
        if(LoadingIconIsFadingDown) {
            LoadingIconIsFadingDown = true;
            loadingIconAlpha = loadingIconAlpha - 0.25f * Time.deltaTime;
            if(loadingIconAlpha < minIconAlpha) {
                loadingIconAlpha = minIconAlpha;
                if(!LoadingIconToStopDisplayAfterFade) {
                    LoadingIconIsFadingDown = false;
                    StartCoroutine(DelayIconFadeUpOrDown());
                } else {
                    displayLoadingIcon = false;
                }
            }
        } else if(LoadingIconIsFadingUp) {
            LoadingIconIsFadingUp = true;
            loadingIconAlpha = loadingIconAlpha + 0.25f * Time.deltaTime;
            if(loadingIconAlpha >= 1.0f) {
                loadingIconAlpha = 1.0f;
                LoadingIconIsFadingUp = false;
                StartCoroutine(DelayIconFadeUpOrDown());
            }
        }

        // Draw Layout
        float loadingIconFPWidth = 93;
        float loadingIconFPHeight = 21;
        float loadingIconFPMargin_H = CameraManager.ScreenWidth - loadingIconFPWidth - 8;
        // Bottom-right with an 8-pixel margin: at 1280×720, x = 1179 and y = 691.
        float loadingIconFPMargin_V = CameraManager.ScreenHeight - loadingIconFPHeight - 8;

        GUI.BeginGroup(new Rect(CameraManager.ScreenLeft, CameraManager.ScreenVOffset, CameraManager.ScreenWidth, CameraManager.ScreenHeight));
        GUI.BeginGroup(new Rect(loadingIconFPMargin_H, loadingIconFPMargin_V, loadingIconFPWidth, loadingIconFPHeight));

        if (isLoadingIconImageIntro)
        {
            GUI.Label(new Rect(0, 0, loadingIconFPWidth, loadingIconFPHeight), new GUIContent(loadingIcon));
        }
        else
        {
            GUI.Label(new Rect(0, 0, loadingIconFPWidth, loadingIconFPHeight), new GUIContent(travelingIcon));
        }
        GUI.EndGroup();
        GUI.EndGroup();
    }

    public static bool IsTravelingIconVisible() {
        // True when the last start came from StartTravelingIcon, even if the icon has since
        // stopped.
        return !singleton.isLoadingIconImageIntro;
    }

    /// <summary>
    /// Recomputes only xScale; the transform scale set in Start is left unchanged.
    /// </summary>
    public static void ResetScreenPositions()
    {
        if (singleton != null)
        {
            singleton.xScale = (float)CameraManager.ScreenWidth / 1280.0f;
        }
    }

    /// <summary>
    /// Fades the whole GUI out and turns on the lost-connection notice, which PelranoOnGUI then
    /// draws every call.
    /// </summary>
    public static void StartDrawingLostConnectionNotification()
    {
        singleton.FadeEntireGUIOut();
        singleton.isConnectionLost = true;
    }

    public static bool IsConnectionLost()
    {
        return singleton.isConnectionLost;
    }

    private void DrawLostConnectionNotification()
    {
        if (lostConnectionAlpha < 1.0f)
        {
            // Rises until it passes 1, taking about 2.9 s from 0.
            lostConnectionAlpha = lostConnectionAlpha + 0.35f * Time.deltaTime;
        }
        // The x position is half of ScreenLeft, not screen-centred.
        GUI.Label(new Rect(CameraManager.ScreenLeft / 2.0f, CameraManager.ScreenVOffset + CameraManager.ScreenHeight / 2, 400, 200), lostConnectionImage);
    }

    /// <summary>
    /// Downloads one image from the base asset URL into variantSelectionTexture.
    /// </summary>
    private IEnumerator LoadVariantTextureForSelectionPanel(string fileName)
    {
        string fullImageFilePath = NetworkManager.apiBaseAssetURL + fileName;
        WWW imageBundleRequest = new WWW(fullImageFilePath);
        yield return imageBundleRequest;
        variantSelectionTexture = imageBundleRequest.texture;
    }

    private void LoadImageThumbnail(string URL, bool isFileAnAvatar)
    {
        StartCoroutine(ReallyLoadImageThumbnail(URL, isFileAnAvatar));
    }

    /// <summary>
    /// A null avatar name falls back to the default avatar icon. A WWW object is never null after
    /// construction, so the texture is always taken from the request and the fallback assignments
    /// are not reached.
    /// </summary>
    private IEnumerator ReallyLoadImageThumbnail(string fileName, bool isFileAnAvatar)
    {
        string fullImageFilePath;
        if(isFileAnAvatar) {
            if(fileName == null) {
                fullImageFilePath = NetworkManager.apiImageAssetsURL + "user-avatar-default-icon.png";
            } else {
                fullImageFilePath = NetworkManager.apiBaseAssetURL + fileName;
            }
            PelranoLog.Ben("FULL AVATAR IMAGE FILEPATH = " + fullImageFilePath);
        } else {
            fullImageFilePath = NetworkManager.apiBaseAssetURL + fileName;
        }

        WWW imageBundleRequest = new WWW(fullImageFilePath);
        yield return imageBundleRequest;

        if(isFileAnAvatar) {
            if(imageBundleRequest != null) {
                getInfoMakerPicture = imageBundleRequest.texture;
            } else {
                getInfoMakerPicture = GUIMasterManager.singleton.defaultAvatar;
            }
        } else {
            if(imageBundleRequest != null) {
                getInfoSpeciesPicture = imageBundleRequest.texture;
            } else {
                getInfoMakerPicture = GUIMasterManager.singleton.defaultFishImage;
            }
        }
    }

    /// <summary>
    /// Runs func once after delay seconds of scaled time as a coroutine on this object. If the
    /// object is destroyed or deactivated first, func never runs.
    /// </summary>
    public static void ExecuteFuncAfterDelay(float delay, DelayedFunction func)
    {
        singleton.ReallyExecuteFuncAfterDelay(delay, func);
    }

    private void ReallyExecuteFuncAfterDelay(float delay, DelayedFunction func)
    {
        StartCoroutine(_ReallyExecuteFuncAfterDelay(delay, func));
    }

    private IEnumerator _ReallyExecuteFuncAfterDelay(float delay, DelayedFunction func)
    {
        yield return new WaitForSeconds(delay);
        func();
    }

    /// <summary>
    /// Same as ExecuteFuncAfterDelay, but passes str to func when it fires.
    /// </summary>
    public static void ExecuteFuncAfterDelayWithString(float delay, string str, DelayedFunctionWithString func)
    {
        singleton.ReallyExecuteFuncAfterDelayWithString(delay, str, func);
    }

    private void ReallyExecuteFuncAfterDelayWithString(float delay, string str, DelayedFunctionWithString func)
    {
        StartCoroutine(_ReallyExecuteFuncAfterDelayWithString(delay, str, func));
    }

    private IEnumerator _ReallyExecuteFuncAfterDelayWithString(float delay, string str, DelayedFunctionWithString func)
    {
        yield return new WaitForSeconds(delay);
        func(str);
    }

    // Delegate to execute whatever function is passed in after a certain delay
    public delegate void DelayedFunction();

    // Delegate to execute whatever function is passed in after a certain delay
    public delegate void DelayedFunctionWithString(string str);

    /// <summary>
    /// Removes the handler that Start added, using the same singleton lookup.
    /// </summary>
    void OnDestroy() {
        TravelCameraMode.Singleton.TravelFinished -= ForceStopTravelingIcon;
    }

}

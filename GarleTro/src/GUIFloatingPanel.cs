/*
 * Builds and draws a single floating dialog that can show one of several panels: settings toggles,
 * about and credits text, a loading notice, a Facebook connection result, a friend invite with
 * rewards, and a photo share form. A static SetupXxxPanel call fills in the shared layout fields
 * and sets panelToDraw, and then DrawPanel, called each GUI pass, sends drawing to the matching
 * Draw method. The layout values are kept in fields, so each setup overwrites the numbers left by
 * the panel shown before it. Invite reward lists and their images arrive later from HTTP callbacks
 * and coroutines, and the invite panel draws whatever has arrived so far.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The static methods all work through the instance stored by Awake, so exactly one of these
/// components must exist in the scene before any Setup or Draw call. Panel position and size are
/// static fields, which every panel reads and rewrites.
/// </summary>
public class GUIFloatingPanel : GUIManagerBase
{
	// panel
	public static float panelWidth;
	public static float panelHeight;
	public static float panelXPos;
	public static float panelYPos;

	// title
	public string titleTxt = string.Empty;
	public float titleWidth;
	public float titleHeight;
	public float titleXPos;
	public float titleYPos;
	public Texture2D titleIconImg;
	public float titleIconWidth = 51;
	public float titleIconHeight = 47;
	public float titleIconXPos = 5;
	public float titleIconYPos = 5;
	public float closeXPos;
	public float closeWidth = 30;
	public float closeHeight = 25;
	public float closeYPos = 5;
	
	// control
	public Texture2D settingIconImg;
	public float controlTxtWidth;
	public float controlTxtXPos;
	public float controlXPos;
	public float controlTxtHeight = 50;
	public float controlWidth = 99;
    public float controlHeight = 37;
    public string FishnameTxt1 = "Fish Name";
    public bool toggleFishname = false;
    public float fishnameTxtYPos, fishnameYPos, audioTxtYPos, audio2YPos = 0f;
    public string AudioTxt2 = "Audio";
	public bool toggleAudio = true;
	
	// about
	public Texture2D aboutIconImg;
	public float aboutTextWidth;
	public float aboutTextHeight;
	public float aboutTextXPos;
	public float aboutTextYPos;
	public string aboutTextContent = string.Empty;

	// credits
	public Texture2D creditsIconImg;
	public float creditsTextWidth;
	public float creditsTextHeight;
	public float creditsTextXPos;
	public float creditsTextYPos;
    public string creditsTextContent = string.Empty;

	// panel loading
	public Texture2D panelLoadingImg;
	public float panelLoadingTextWidth;
	public float panelLoadingTextHeight;
	public float panelLoadingTextXPos;
	public float panelLoadingTextYPos;
    public string panelLoadingTextContent = string.Empty;

	// facebook connect
	public Texture2D facebookConnectImg;
	public float facebookConnectTextWidth;
	public float facebookConnectTextHeight;
	public float facebookConnectTextXPos;
	public float facebookConnectTextYPos;
	public string facebookConnectTextContent = string.Empty;

    // invite
    private static GUIFloatingPanel singleton;
    public Texture2D LEIcon;
    public float LEIconXPos;
    public float LEIconYPos;
    private float LEIconWidth = 75f;
    private float LEIconHeight = 75f;
    public float subTitleWidth;
    public float subTitleHeight;
    public float subTitleXPos;
    public float subTitleYPos;
    public string subTitleTxt = "Earn an exclusive fish with every successful invite!";

    public float rewardGroupHeight;
    public float rewardGroupYPos;
    public float rewardGroupXPos;
    public float rewardGroupOuterBuffer;
    public float rewardGroupInnerBuffer;
    public float rewardNameYPos;
    public float rewardNameHeight;
    public float rewardNameWidth;
    public Texture2D unclaimedVarOverlay;
    public Texture2D rewardVariantDefaultImg;
    public float rewardVariantYPos;
    public Texture2D claimedPixel;
    public Texture2D unclaimedPixel;
    public float claimedStatusPixelYPos;
    public float claimedStatusPixelWidth;
    public float claimBtnXPos;
    public float claimBtnYPos;
    public float claimBtnWidth;
    public float claimBtnHeight;
    public float claimedTxtYPos;
    public float claimedTxtWidth;
    public float claimedTxtHeight;
    public Texture2D userDefaultImg;
    public float userDefaultImgXPos;
    public float userDefaultImgYPos;
    public float bottomInviteHeight;
    public float bottomInviteXPos;
    public float bottomInviteYPos;
    public Texture2D horizontalLine;
    public float horizontalLineWidth;
    public float horizontalLineHeight;
    public float horizontalLineXPos;
    public float horizontalLineYPos;
    public Texture2D defaultAvatar;
    public Texture2D currentAvatar;
    public float avatarWidth;
    public float avatarHeight;
    public float avatarXPos;
    public float avatarYPos;
    public float bottomVBuffer;
    public string inviteMessage;
    public string inviteDefaultMessage;
    public float inviteMessageTxtWidth;
    public float inviteMessageTxtXPos;
    public float inviteMessageTxtYPos;
    public string emailTxt;
    public float emailTxtXPos;
    public float emailTxtYPos;
    public string nameTxt;
    public float nameTxtXPos;
    public float nameTxtYPos;
    public float orXPos;
    public float orYPos;
    public float facebookWidth;
    public float facebookHeight;
    public float facebookXPos;
    public float facebookYPos;
    public float facebookTxtWidth;
    public float facebookTxtHeight;
    public float facebookTxtXPos;
    public float facebookTxtYPos;
    public float submitWidth;
    public float submitHeight;
    public float submitXPos;
    public float submitYPos;
    public string sendPromptTxt;
    public float sendPromptWidth;
    public float sendPromptHeight;
    public float sendPromptXPos;
    public float sendPromptYPos;

    public float rewardGroupObjWidth = 80f;
    /// <summary>
    /// Total width of the strip of reward cards. It is recomputed once the global reward list
    /// loads, so until then the invite panel centres a strip that is 100 wide.
    /// </summary>
    public float rewardGroupWidth = 100;
    public float rewardVertBuffer = 5f;
    private float rewardVariantWidth = 80f;
    private float rewardVariantHeight = 80f;
    public float claimedStatusPixelHeight = 10f;
    public string claimedTxt = "Claimed!";
    private float userDefaultImgWidth = 60f;
    private float userDefaultImgHeight = 60f;
    public int inviteMessageMaxLength=300;
    public float inviteMessageTxtHeight=75f;
    public string emailDefaultTxt="enter email";
    public int emailTxtMaxLength=100;
    public float emailTxtWidth=120f;
    public float emailTxtHeight=25f;
    public string nameDefaultTxt="enter name";
    public int nameTxtMaxLength=100;
    public float nameTxtWidth=120f;
    public float nameTxtHeight=25f;
    public string orTxt="or";
    public float orWidth=50f;
    public float orHeight=25f;
    public bool isInviteSent = false;
    /// <summary>
    /// Global invite rewards as Hashtables parsed from the API. LoadInviteRewardVariantImages adds
    /// a "variantImg" texture to each entry. The list stays null until the first successful load.
    /// </summary>
    private ArrayList allInviteRewards;
    /// <summary>
    /// The current user's own reward records, matched to global rewards by "itemvariantid". It is
    /// set to null at the start of each refresh, so claim states drop out until the new response
    /// arrives.
    /// </summary>
    private ArrayList myInviteRewards;

    // photo
    public Texture2D photoImg;
    public float photoXPos;
    public float photoYPos;
    public string shareTxt;
    public float shareTxtWidth;
    public float shareTxtHeight;
    public float shareTxtXPos;
    public float shareTxtYpos;
    /// <summary>
    /// Points at either the small or the big skin style. DrawPhotoPanel switches it on each frame
    /// according to the Facebook connection state.
    /// </summary>
    private GUIStyle shareTxtStyle;
    private GUIStyle shareTxtSmallStyle;
    private GUIStyle shareTxtBigStyle;
    public string postMessage;
    public float postMessageTxtXPos;
    public float postMessageTxtYPos;
    public float okXPos;
    public float okYPos;
    public float connectWidth;
    public float connectHeight;
    public float connectXPos;
    public float connectYPos;
    public float photoWidth =320f;
    public float photoHeight = 180f;
    public string postDefaultMessage = "I took this great photo in elneDex!";
    public int postMessageMaxLength = 300;
    public float postMessageTxtWidth = 320f;
    public float postMessageTxtHeight = 100f;
    public float okWidth = 84f;
    public float okHeight = 50f;
    /// <summary>
    /// Set when Facebook authorization from the photo panel succeeds. The close button of the
    /// Facebook connect panel reads it, then resets it, to start a new photo.
    /// </summary>
    private bool loadPhotoAfterFacebookSuccess = false;

	// panel target
	private static FloatingPanelType panelToDraw;
    /// <summary>
    /// Set to true by each successful setup and cleared by Start and CloseFloatingPanel. This class
    /// only writes it, so other code decides whether to draw.
    /// </summary>
    public static bool isPanelSetupComplete = false;

    public GUISkin GUISkinRef = null;
		
	// facebook
    private static System.Action<HTTP.Request> hw;

    /// <summary>
    /// Logger named after this class's full type name, used for claim errors.
    /// </summary>
    private static Log log = Log.GetLog(typeof(GUIFloatingPanel).FullName);
	
	/// <summary>
	/// Registers the instance for the static API and turns off GUILayout. Because of this, the
	/// OnGUI path can use only explicit Rect calls, as every Draw method here does.
	/// </summary>
	void Awake ()
    {
        singleton = this;

        useGUILayout = false;
    }
	
	/// <summary>
	/// Loads saved settings and hooks up data loading. MyUserDataLoaded refreshes the user's own
	/// rewards, and LoadedAPI fetches the global reward list, so both lists fill in without any
	/// panel being open.
	/// </summary>
	void Start ()
    {
		isPanelSetupComplete = false;
		
		// A stored mute value above zero means audio is off, so a missing key (default 0) starts
		// with audio on and fish names hidden.
		toggleAudio = PlayerPrefs.GetInt(UserManager.AudioMuteSetting, 0) > 0 ? false : true;
        toggleFishname = PlayerPrefs.GetInt(UserManager.DisplayNamesSetting, 0) > 0 ? true : false;
		
		UserManager.Singleton.MyUserDataLoaded += UpdateMyInviteRewards;
        NetworkManager.LoadedAPI += LoadInviteRewards;

        // Both photo styles are looked up by name in GUISkinRef, which must be assigned in the
        // inspector before Start runs. The small style is the starting one.
        shareTxtSmallStyle = GUISkinRef.FindStyle("txt-photo");
        shareTxtBigStyle = GUISkinRef.FindStyle("txt-photobig");
        shareTxtStyle = shareTxtSmallStyle;
	}

    /// <summary>
    /// Called once per GUI pass by outside code. It draws only the panel chosen by the last
    /// successful setup call, and enum values without a case draw nothing.
    /// </summary>
    public static void DrawPanel ()
    {
		switch( panelToDraw )
		{
		case FloatingPanelType.Settings:
			singleton.DrawSettingsPanel();
			break;
		case FloatingPanelType.About:
			singleton.DrawAboutPanel();
			break;
        case FloatingPanelType.Invite:
            singleton.DrawInvitePanel();
			break;
        case FloatingPanelType.Photo:
            singleton.DrawPhotoPanel();
            break;
        case FloatingPanelType.CreditHelp:
            singleton.DrawCreditsHelpPanel();
            break;
        case FloatingPanelType.PanelLoadingHelp:
            singleton.DrawPanelLoadingHelpPanel();
            break;
        case FloatingPanelType.FacebookConnect:
            singleton.DrawFacebookConnectPanel();
            break;
		}
    }
	
	/// <summary>
	/// Opens the panel's clipping group and draws its border and default title. Each caller must
	/// close that group with GUI.EndGroup before drawing the close button, which sits outside the
	/// panel. The invite panel skips the icon and title here because it draws its own larger
	/// header.
	/// </summary>
	void DrawSharedContent()
	{
		GUI.skin = GUISkinRef;
        GUI.BeginGroup(new Rect(panelXPos, panelYPos, panelWidth, panelHeight));
		
		// A label that fills the whole panel and serves as its background. Its tooltip text
		// matches the string passed to SetupToolTip below.
		GUI.Label(new Rect(0, 0, panelWidth, panelHeight), new GUIContent(string.Empty, "NO HOVER"), "border");
		if(!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(0, panelHeight, panelWidth, "NO HOVER");
        }
		
		if(panelToDraw != FloatingPanelType.Invite)
		{
			GUI.Label(new Rect(titleIconXPos, titleIconYPos, titleIconWidth, titleIconHeight), titleIconImg);
			GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), titleTxt, "txt-title");
        }
    }

    /// <summary>
    /// The group starts at panelXPos + panelWidth, which places the button just past the panel's
    /// right edge in screen space. That is why it must be drawn after the panel group is closed.
    /// For a 240-wide settings panel at x=100, the button occupies x 340 to 370.
    /// </summary>
    void DrawCloseButton()
    {
        // close
        float groupXPos = panelXPos + panelWidth;
        float groupYPos = panelYPos + 5;
        float groupWidth = closeWidth;
        float groupHeight = closeHeight;

        GUI.BeginGroup(new Rect(groupXPos, groupYPos, groupWidth, groupHeight));
        if (GUI.Button(new Rect(0, 0, closeWidth, closeHeight), new GUIContent(string.Empty, "NO HOVER"), "close"))
        {
            // Closing also clears the photo-login hold flag, so a later login flow does not keep a
            // panel open that is already gone.
            GUIStateManager.CloseFloatingPanelWithAudio();
            GUIStateManager.holdPhotoPanelOpenForLogin = false;
        }
        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(closeXPos, closeYPos, closeWidth, "NO HOVER");
        }
        GUIMasterManager.DrawTooltipForGroup();
        GUI.EndGroup();
    }

    /// <summary>
    /// Only clears the setup flag. Layout fields and panelToDraw keep their values until the next
    /// setup.
    /// </summary>
    static public void CloseFloatingPanel()
    {
		isPanelSetupComplete = false;
    }

    #region Settings

    /// <summary>
    /// Static wrappers such as this one forward to the instance method, so they must not be called
    /// before Awake.
    /// </summary>
    static public void SetupSettingsPanel()
    {
        singleton._SetupSettingsPanel();
    }

    /// <summary>
    /// Lays out a 240×240 panel, centred horizontally and placed 10 units below the top icon row.
    /// Two label/toggle pairs are stacked from fixed offsets.
    /// </summary>
    void _SetupSettingsPanel()
    {
		// panel
		panelWidth = 240;
        panelHeight = 240;
        // With ScreenWidth 1024 the panel starts at 512 - 120 = 392.
        panelXPos = CameraManager.ScreenWidth/2 - panelWidth/2;
        panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10f;
		
		// title
		titleIconImg = settingIconImg;
		titleIconWidth = 34;
		titleIconHeight = 27;
		titleIconXPos = 5;
		titleIconYPos = 5;
		titleTxt = "Settings";
        titleWidth = 125;
        titleHeight = 60;
		titleXPos = titleIconXPos + titleIconWidth;
		titleYPos = 0;
		closeXPos = panelWidth - closeWidth - 5;
		
		// fish name control
		controlTxtWidth = panelWidth;
        // Centres the 99-wide toggle: 240/2 - 99/2 = 70.5.
        controlXPos = panelWidth / 2 - controlWidth / 2;
        fishnameTxtYPos = 40;
        // Worked stack: fish name label at y=40, toggle at 40 + 50 - 10 = 80, audio label at 80 +
        // 37 + 5 = 122, audio toggle at 122 + 50 - 15 = 157.
        fishnameYPos = fishnameTxtYPos + controlTxtHeight - 10;
		
		// audio control
        audioTxtYPos = fishnameYPos + controlHeight + 5;
       audio2YPos = audioTxtYPos + controlTxtHeight + -15;

        isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.Settings;
    }
	
	/// <summary>
	/// Each toggle is drawn with an on or off style taken from its current value. A change is found
	/// by comparing against the value saved before the call, so the side effect fires only on the
	/// frame the user clicks.
	/// </summary>
	void DrawSettingsPanel()
	{
		DrawSharedContent();
		
		GUI.Label(new Rect(controlTxtXPos, fishnameTxtYPos, controlTxtWidth, controlTxtHeight), FishnameTxt1, "txt-controltitle");
		bool toggleFishnamePrev = toggleFishname;
        if (toggleFishname)
        {
            toggleFishname = GUI.Toggle(new Rect(controlXPos, fishnameYPos, controlWidth, controlHeight), toggleFishname, string.Empty, "fishname-on");
        }
        else
        {
            toggleFishname = GUI.Toggle(new Rect(controlXPos, fishnameYPos, controlWidth, controlHeight), toggleFishname, string.Empty, "fishname-off");
        }
        if (toggleFishnamePrev != toggleFishname)
        {
            // Passes the new state on immediately. This method does not write the PlayerPrefs key
            // that Start reads.
            GUIMasterManager.SetFishNameLabels(toggleFishname);
        }

		
		//audio
		GUI.Label(new Rect(controlTxtXPos, audioTxtYPos, controlTxtWidth, controlTxtHeight), AudioTxt2, "txt-controltitle");
		bool toggleAudioPrev = toggleAudio;
		if(toggleAudio)
		{
            toggleAudio = GUI.Toggle(new Rect(controlXPos, audio2YPos, controlWidth, controlHeight), toggleAudio, string.Empty, "audio-on");
		}
		else
		{
            toggleAudio = GUI.Toggle(new Rect(controlXPos, audio2YPos, controlWidth, controlHeight), toggleAudio, string.Empty, "audio-off");
        }
		// toggleAudio means sound on, so switching it off (previous value true) sets global mute,
		// and switching it on clears the mute.
		if( toggleAudioPrev != toggleAudio )
		{
			if(toggleAudioPrev) 
			{
				AudioManager.SetGlobalMute(true);
			}
			else 
			{
				AudioManager.SetGlobalMute(false);
			}
		}
		
		// Closes the group opened by DrawSharedContent. It must come before DrawCloseButton, which
		// positions itself in screen space.
		GUI.EndGroup();
		
		DrawCloseButton();
    }
    #endregion

    #region About
    static public void SetupAboutPanel ()
    {
		singleton._SetupAboutPanel();
    }
	
	/// <summary>
	/// Needs MessageManager.Singleton.helpMessages to be loaded, because aboutTxt is read without a
	/// null check.
	/// </summary>
	void _SetupAboutPanel ()
	{
		// panel
		panelWidth = 600;
        panelHeight = 340;
        panelXPos = CameraManager.ScreenWidth/2 - panelWidth/2;
        panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10f;
		
		// title
		titleIconImg = aboutIconImg;
		titleIconWidth = 51;
		titleIconHeight = 47;
		titleIconXPos = 5;
		titleIconYPos = 5;
        titleTxt = "About elneDex";
        titleWidth = 125;
        titleHeight = 60;
		titleXPos = titleIconXPos + titleIconWidth;
		titleYPos = 0;
		closeXPos = panelWidth - closeWidth - 5;
		
		//about text
		aboutTextWidth = panelWidth;
        aboutTextXPos = 0;
        // Text starts 5 below the 60-high title (y=65) and takes the remaining 340 - 60 - 0 = 280
        // of height.
        aboutTextYPos = titleYPos + titleHeight + 5;
        aboutTextHeight = panelHeight - titleHeight - titleYPos;
        // Each "[n]" marker in the message text becomes a space followed by a blank line.
        aboutTextContent = MessageManager.Singleton.helpMessages.aboutTxt.Replace("[n]", " \n\n");

        isPanelSetupComplete = true;
		panelToDraw = FloatingPanelType.About;
    }
	
	/// <summary>
	/// Same pattern as the other text panels: shared frame, one skinned label, close the group,
	/// then the close button.
	/// </summary>
	void DrawAboutPanel ()
	{
		DrawSharedContent();
		
		GUI.Label(new Rect(aboutTextXPos, aboutTextYPos, aboutTextWidth, aboutTextHeight), aboutTextContent, "txt-about");
		
		GUI.EndGroup();
		
		DrawCloseButton();
	}
    #endregion

    #region Credits Help Text
    static public void SetupCreditsHelpPanel()
    {
        singleton._SetupCreditsHelpPanel();
    }

    /// <summary>
    /// Uses the same 600×340 geometry and text placement as the about panel, with a wider 325 title
    /// for the longer heading.
    /// </summary>
    void _SetupCreditsHelpPanel()
    {
        // panel
        panelWidth = 600;
        panelHeight = 340;
        panelXPos = CameraManager.ScreenWidth / 2 - panelWidth / 2;
        panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10f;

        // title
        titleIconImg = creditsIconImg;
        titleIconWidth = 51;
        titleIconHeight = 47;
        titleIconXPos = 5;
        titleIconYPos = 5;
        titleTxt = "Connect & Buy to Earn Free Credits";
        titleWidth = 325;
        titleHeight = 60;
        titleXPos = titleIconXPos + titleIconWidth;
        titleYPos = 0;
        closeXPos = panelWidth - closeWidth - 5;

        //text
        creditsTextWidth = panelWidth;
        creditsTextXPos = 0;
        creditsTextYPos = titleYPos + titleHeight + 5;
        creditsTextHeight = panelHeight - titleHeight - titleYPos;
        creditsTextContent = MessageManager.Singleton.helpMessages.creditsTxt.Replace("[n]", " \n\n");

        isPanelSetupComplete = true;
        panelToDraw = FloatingPanelType.CreditHelp;
    }

    void DrawCreditsHelpPanel()
    {
        DrawSharedContent();

        GUI.Label(new Rect(creditsTextXPos, creditsTextYPos, creditsTextWidth, creditsTextHeight), creditsTextContent, "txt-about");

        GUI.EndGroup();

        DrawCloseButton();
    }
    #endregion

    #region Panel Loading
    static public void SetupPanelLoadingHelpPanel()
    {
        singleton._SetupPanelLoadingHelpPanel();
    }

    void _SetupPanelLoadingHelpPanel()
    {
        // When help messages have not loaded, the method returns before any field changes.
        // panelToDraw and isPanelSetupComplete then keep their earlier values.
        if (MessageManager.Singleton.helpMessages == null)
        {
            return;
        }

        // The metrics event is sent on every successful open, before the layout is computed.
        Metrics.Report("UWK", "Loading Message Open",
                            "" + UserManager.MyUser.userID + " - " + UserManager.MyUser.nickname);

        // panel
        panelWidth = 250;
        panelHeight = 75;
        panelXPos = CameraManager.ScreenWidth / 2 - panelWidth / 2;
        panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10f;

        // title
        titleIconImg = aboutIconImg;
        titleIconWidth = 51;
        titleIconHeight = 47;
        titleIconXPos = 5;
        titleIconYPos = 15;
        titleTxt = string.Empty;
        titleWidth = 325;
        // The empty title has zero height, so the text height equals the full panel height of 75.
        titleHeight = 0;
        titleXPos = titleIconXPos + titleIconWidth;
        titleYPos = 0;
        closeXPos = panelWidth - closeWidth - 5;


        //text
        panelLoadingTextWidth = panelWidth;
		panelLoadingTextXPos = 15;
        // The text lines up with the icon, which sits 15 down: 15 + 7 = 22.
        panelLoadingTextYPos = titleIconYPos + 7;
        panelLoadingTextHeight = panelHeight - titleHeight - titleYPos;
        panelLoadingTextContent = MessageManager.Singleton.helpMessages.panelLoadingTxt.Replace("[n]", " \n\n");

        isPanelSetupComplete = true;
        panelToDraw = FloatingPanelType.PanelLoadingHelp;
    }

    void DrawPanelLoadingHelpPanel()
    {
        DrawSharedContent();

        GUI.Label(new Rect(panelLoadingTextXPos, panelLoadingTextYPos, panelLoadingTextWidth, panelLoadingTextHeight), panelLoadingTextContent, "txt-about");

        GUI.EndGroup();

        DrawCloseButton();
    }
    #endregion

    #region Facebook Connect
    static public void SetupFacebookConnectPanel( bool success )
    {
        singleton._SetupFacebookConnectPanel( success );
    }

    /// <summary>
    /// Shows either the success or the failure message. Hiding the auth UI is told which result
    /// occurred, and this happens during setup, not on close.
    /// </summary>
    void _SetupFacebookConnectPanel( bool success )
    {
        if (MessageManager.Singleton.helpMessages == null)
        {
            return;
        }

        // panel
        panelWidth = 380;
        panelHeight = 200;
        panelXPos = CameraManager.ScreenWidth / 2 - panelWidth / 2;
        panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10f;

        // title
        titleIconImg = facebookConnectImg;
        titleIconWidth = 40;
        titleIconHeight = 40;
        titleIconXPos = 5;
        titleIconYPos = 15;

        // The title fills the width after the icon: 380 - 5 - 40 - 5 = 330.
        titleWidth = panelWidth-titleIconXPos-titleIconWidth-5;
        titleHeight = 60;
        titleXPos = titleIconXPos + titleIconWidth;
        titleYPos = 0;
        closeXPos = panelWidth - closeWidth - 5;

        //text
        facebookConnectTextWidth = panelWidth;
        facebookConnectTextXPos = 0;

        // Text starts below the icon offset plus the title height: 15 + 60 + 5 = 80. Its height is
        // 200 - 60 = 140.
        facebookConnectTextYPos = titleIconYPos + titleHeight + 5;
        facebookConnectTextHeight = panelHeight - titleHeight - titleYPos;

        if( success )
        {
            titleTxt = "Facebook Connection - SUCCESS";
            facebookConnectTextContent = MessageManager.Singleton.helpMessages.facebookConnectSuccessTxt;
            Facebook.HideAuth(true);
        }
        else
        {
            titleTxt = "Facebook Connection - Failure";
            facebookConnectTextContent = MessageManager.Singleton.helpMessages.facebookConnectFailTxt;
            Facebook.HideAuth(false);
        }

        isPanelSetupComplete = true;
        panelToDraw = FloatingPanelType.FacebookConnect;
    }

    /// <summary>
    /// Draws its own close button so that closing can continue the photo flow started from the
    /// photo panel.
    /// </summary>
    void DrawFacebookConnectPanel()
    {
        DrawSharedContent();

        GUI.Label(new Rect(facebookConnectTextXPos, facebookConnectTextYPos, facebookConnectTextWidth, facebookConnectTextHeight), facebookConnectTextContent, "txt-about");

        GUI.EndGroup();

        // close
        float groupXPos = panelXPos + panelWidth;
        float groupYPos = panelYPos + 5;
        float groupWidth = closeWidth;
        float groupHeight = closeHeight;

        GUI.BeginGroup(new Rect(groupXPos, groupYPos, groupWidth, groupHeight));
        if (GUI.Button(new Rect(0, 0, closeWidth, closeHeight), new GUIContent(string.Empty, "NO HOVER"), "close"))
        {
            GUIStateManager.CloseFloatingPanelWithAudio();
            GUIStateManager.holdPhotoPanelOpenForLogin = false;

            // Only a close after a successful authorization that started on the photo panel takes
            // a new photo. The flag is then cleared, so later closes do nothing extra.
            if (loadPhotoAfterFacebookSuccess)
            {
                GUIStateManager.TakePhoto();
            }
            loadPhotoAfterFacebookSuccess = false;
        }
        if (!GUIMasterManager.IsTooltipSetup())
        {
            GUIMasterManager.SetupToolTip(closeXPos, closeYPos, closeWidth, "NO HOVER");
        }
        GUIMasterManager.DrawTooltipForGroup();
        GUI.EndGroup();
        DrawCloseButton();
    }
    #endregion
	
    #region Invite	
    /// <summary>
    /// Runs each time the API reports it has loaded. A network error leaves the previous list
    /// untouched, and a response that is not an array sets the list to null.
    /// </summary>
    public void LoadInviteRewards()
    {
        PelranoLog.Ben("LOAD INVITE REWARDS");
        var t = new HTTP.Request("get", NetworkManager.GetAPIURL("inviteRewards"));
        t.Send((request) => {
            if (NetworkManager.Singleton.NetworkError(request))
                return;
            allInviteRewards = request.response.Array;
            if (allInviteRewards == null)
            {
                Debug.LogWarning("Could not parse global invite rewards!");
            }
            else
            {
                // Card widths plus the gaps between cards. With 3 rewards, 80-wide cards and a 10
                // gap: 3×80 + 2×10 = 260.
                rewardGroupWidth = (rewardGroupObjWidth * allInviteRewards.Count) + (rewardGroupInnerBuffer * (allInviteRewards.Count - 1));
                // Images load in a coroutine after the list is stored, so the panel can draw
                // default images until each texture arrives.
                StartCoroutine(LoadInviteRewardVariantImages());
            }
        });
    }

    /// <summary>
    /// Matches the MyUserDataLoaded event signature and is also called directly after a claim. It
    /// ignores both user arguments and always fetches the current user's records.
    /// </summary>
    public void UpdateMyInviteRewards(UserData oldUser, UserData user)
    {
        myInviteRewards = null;
        var t = new HTTP.Request("get", NetworkManager.GetAPIURL("user", "inviterewards"));
        t.Send((request) =>
        {
            if (NetworkManager.Singleton.NetworkError(request))
                return;
            myInviteRewards = request.response.Array;
            if (myInviteRewards == null)
            {
                Debug.LogWarning("Could not parse invite rewards!");
            }
            else
            {
                // Each record sends its own request for the inviting user's info. Avatars
                // therefore arrive one by one, in any order.
                foreach (Hashtable inviteReward in myInviteRewards)
                {
                    if (inviteReward == null)
                    {
                        continue;
                    }
                    // The key is added as null first, so the draw code can read "userImg" and fall
                    // back to a default image until the avatar loads.
                    inviteReward.Add("userImg", null);
                    // The user-info URL comes from the record's own "urls" table under the
                    // "fromuser" key.
                    string userInfoURL = NetworkManager.GetAPIURL("fromuser", null, (Hashtable)inviteReward["urls"]);
                    PelranoLog.Ben("MY INVITE REWARD GRAB USER INFO AT URL = "+userInfoURL);
                    var userInfoRequest = new HTTP.Request("get", userInfoURL);
                    userInfoRequest.Send((infoRequest) =>
                    {
                        if (NetworkManager.Singleton.NetworkError(userInfoRequest))
                            return;
                        Hashtable userData = infoRequest.response.Object;
                        if( userData == null )
                        {
                            return;
                        }

                        // A missing or empty "avatar" ends this record's chain, and the card keeps
                        // showing the default avatar.
                        string avatarURL = (string)userData["avatar"];
                        if (avatarURL == null || avatarURL.Length <= 0)
                        {
                            PelranoLog.Ben("INVITE REWARD - AVATAR_URL == NULL");
                            return;
                        }
                        PelranoLog.Ben("INVITE REWARD - AVATAR_URL == " + avatarURL);

                        StartCoroutine(LoadAvatarForClaimedReward((int)inviteReward["userid"], avatarURL));
                    });
                }
            }
        });
    }


    /// <summary>
    /// Downloads one avatar and attaches it to the reward record with the same "userid". The lookup
    /// is by id, not by reference, because the list may have been replaced by a newer fetch during
    /// the download.
    /// </summary>
    IEnumerator LoadAvatarForClaimedReward(int user_id,string avatar_url)
    {
        PelranoLog.Ben("LoadAvatarForClaimedReward - avatar_url ="+avatar_url);
        // URLs that begin with "http" (any case) are used as they are. Others are treated as
        // relative and prefixed with the image asset base.
        string fullImageFilePath = (avatar_url.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0 ? avatar_url : (NetworkManager.apiImageAssetsURL + avatar_url));


        WWW imageBundleRequest = new WWW(fullImageFilePath);
        yield return imageBundleRequest;
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath))
        {
            PelranoLog.Ben("GUIFloatingPanel - LoadAvatarForClaimedReward Avatar img load - NETWORK ERROR");
            yield break;
        }
        Texture2D avatar = imageBundleRequest.texture;

        // A refresh in progress sets the list to null; the texture is then dropped and the
        // refreshed list loads its own avatars.
        if (myInviteRewards == null)
        {
            yield break;
        }
        // Only the first record with a matching user id receives the texture.
        foreach (Hashtable inviteReward in myInviteRewards)
        {
            if ((int)inviteReward["userid"] == user_id)
            {
                PelranoLog.Ben("FOUND CORRECT INVITE TO UPDATE REWARD INFO! = " + (int)inviteReward["userid"]);
                inviteReward["userImg"] = avatar;
                break;
            }
        }
    }
	
	/// <summary>
	/// Loads reward images one at a time, in list order, and each waits until the database has its
	/// item locally.
	/// </summary>
	IEnumerator LoadInviteRewardVariantImages()
	{
        PelranoLog.Ben("LoadInviteRewardVariantImages");
        // wait for all item ids to be local before trying to load their textures
        foreach (Hashtable inviteReward in allInviteRewards)
        {
            // Polls every 0.1 seconds. A variant that never becomes local halts the coroutine at
            // this point, and the rewards after it never get images.
            while (!DatabaseManager.IsItemLocalForVariant((int)inviteReward["itemvariantid"]))
            {
                yield return new WaitForSeconds(0.1f);
            }
            // Hashtable.Add throws if the key already exists, so this relies on each loaded list
            // being freshly parsed.
            inviteReward.Add("variantImg", null);
            string fileName = DatabaseManager.GetVariantImageURL((int)inviteReward["itemvariantid"]);

            // The "%s" token in the image URL is filled with the 140x140 size.
            fileName = fileName.Replace("%s", "140x140");
            string fullImageFilePath = (fileName.IndexOf("http", System.StringComparison.OrdinalIgnoreCase) == 0 ? fileName : NetworkManager.apiBaseAssetURL + fileName);
            PelranoLog.Ben("inviteReward Variant FINAL FINAL url = " + fullImageFilePath);

            WWW imageBundleRequest = new WWW(fullImageFilePath);
            yield return imageBundleRequest;
            // A failed download stops the whole loop, so this reward and all later ones keep the
            // default image.
            if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath))
            {
                PelranoLog.Ben("GUIFloatingPanel - inviteReward Variant img load - NETWORK ERROR");
                break;
            }
            inviteReward["variantImg"] = imageBundleRequest.texture;
            PelranoLog.Ben("inviteReward TEXTURE PROPERLY SET = " + fileName);

        }
	}

    /// <summary>
    /// Gives the first global reward, or null when the component, the list or its entries are
    /// missing.
    /// </summary>
    public static Hashtable GetInitialRewardData()
    {
        if (singleton == null || singleton.allInviteRewards == null || singleton.allInviteRewards.Count <= 0)
        {
            return null;
        }
        return (Hashtable)singleton.allInviteRewards[0];
    }

    static public void SetupInvitePanel ()
    {
        singleton._SetupInvitePanel();
    }
	
	/// <summary>
	/// Anchors the 640×425 panel to the bottom of the screen, above the personal panel's buttons,
	/// and builds three bands. The header holds icon, title and subtitle; the middle holds the
	/// reward cards; the bottom holds the message and the send controls.
	/// </summary>
	private void _SetupInvitePanel ()
	{
		panelWidth = 640;
		panelHeight = 425;
		panelXPos = CameraManager.ScreenWidth/2 - panelWidth/2;
        // Measured up from the bottom. With ScreenVOffset 0, ScreenHeight 768 and a 50-high
        // button: 768 - 50 - 20 - 425 = 273.
        panelYPos = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - GUIPersonalPanel.btnHeight - 20f - panelHeight;

		closeXPos = panelWidth - closeWidth - 5;
		
		LEIconXPos = 25;
		LEIconYPos = 15;

		titleTxt = "Invite a friend to elneDex";
		// The title sits to the right of the 75-wide icon: 25 + 75 + 10 = 110. That leaves 640 -
		// 110 = 530 of width.
		titleXPos = LEIconXPos + LEIconWidth + 10;
		titleYPos = LEIconYPos + 8;
		titleWidth = panelWidth - titleXPos;
		titleHeight = 30;

        subTitleXPos = titleXPos;
        subTitleYPos = titleYPos + titleHeight;
        subTitleWidth = titleWidth;
        subTitleHeight = 16;
        
        rewardNameWidth = rewardGroupObjWidth;
        claimedStatusPixelWidth = rewardGroupObjWidth;
        claimedTxtWidth = rewardGroupObjWidth;
        rewardVariantWidth = rewardGroupObjWidth;
        // The reward strip starts right under the icon, at 15 + 75 = 90.
        rewardGroupYPos = LEIconYPos + LEIconHeight;
        rewardNameYPos = 0;
        // Card rows go name, variant image, status bar, claimed text or claim button, then user
        // image. The claim button shares the claimed text row, 4 units higher.
        rewardVariantYPos = rewardNameYPos + rewardNameHeight + (rewardVertBuffer / 2);
        claimedStatusPixelYPos = rewardVariantYPos + rewardVariantHeight;
        claimedTxtYPos = claimedStatusPixelYPos + claimedStatusPixelHeight + rewardVertBuffer;
        userDefaultImgYPos = claimedTxtYPos + claimedTxtHeight + rewardVertBuffer;
        userDefaultImgXPos = (rewardGroupObjWidth / 2) - (userDefaultImgWidth / 2);
        claimBtnXPos = (rewardGroupObjWidth / 2) - (claimBtnWidth / 2);
        claimBtnYPos = claimedTxtYPos-4;
        // Three vertical buffers plus every row height. With 5 buffers, name 20 and claimed text
        // 20: 15 + 20 + 10 + 20 + 80 + 60 = 205.
        rewardGroupHeight = rewardVertBuffer*3 + rewardNameHeight + claimedStatusPixelHeight + claimedTxtHeight + rewardVariantHeight + userDefaultImgHeight;
        // Centres the strip using the width found when rewards loaded, so a panel set up before
        // loading keeps the 100-wide default.
        rewardGroupXPos = panelWidth/2 - rewardGroupWidth/2;

        bottomInviteXPos = 0;
        // The bottom band starts 5 below the strip and fills the rest of the panel height.
        bottomInviteYPos = rewardGroupYPos + rewardGroupHeight+5;
        bottomInviteHeight = panelHeight - bottomInviteYPos;
        horizontalLineYPos = 0;
        horizontalLineXPos = panelWidth/2 - horizontalLineWidth/2;

        avatarXPos = rewardGroupOuterBuffer + 10;
        avatarYPos = horizontalLineYPos + horizontalLineHeight + 10;
        inviteDefaultMessage = "ElneDex is the world's first social digital ocean to download, explore, and share! If you love the ocean download it at ocean-app.example!";
        inviteMessage = inviteDefaultMessage;
        inviteMessageTxtXPos = avatarXPos + avatarWidth + 10;
        inviteMessageTxtYPos = avatarYPos;
        facebookWidth = 45;
        facebookHeight = 45;
        // Bottom controls are placed from right to left: Facebook button 15 from the edge (640 -
        // 45 - 15 = 580), then "or" at 530, then submit, email and name fields with 10-unit gaps.
        // The prompt gets whatever width is left.
        facebookXPos = panelWidth - facebookWidth - 15;
        facebookYPos = bottomInviteHeight - facebookHeight - bottomVBuffer;
        orWidth = 50;
        orXPos = facebookXPos - orWidth;
        orYPos = facebookYPos;
        orHeight = facebookHeight;
        submitXPos = orXPos - submitWidth;
        submitYPos = bottomInviteHeight - submitHeight - bottomVBuffer;
        emailTxt = emailDefaultTxt;
        emailTxtXPos = submitXPos - emailTxtWidth - 10;
        emailTxtYPos = bottomInviteHeight - emailTxtHeight - bottomVBuffer;
        nameTxt = nameDefaultTxt;
        nameTxtXPos = emailTxtXPos - nameTxtWidth - 10;
        nameTxtYPos = bottomInviteHeight - nameTxtHeight - bottomVBuffer;
        sendPromptTxt = "Send an invite ";
        sendPromptXPos = 0;
        sendPromptYPos = facebookYPos;
        sendPromptHeight = facebookHeight;
        sendPromptWidth = nameTxtXPos - 10;

        isPanelSetupComplete = true;
        // Each opening resets the sent state and the message text, so the send form appears again.
        isInviteSent = false;
        panelToDraw = FloatingPanelType.Invite;
   
		
	}
	
	/// <summary>
	/// Nests three levels of groups: the panel group from DrawSharedContent, the reward strip, and
	/// one group per card. Each must close in reverse order before the bottom band and the close
	/// button are drawn.
	/// </summary>
	private void DrawInvitePanel()
	{
		DrawSharedContent();
		GUI.DrawTexture(new Rect(LEIconXPos, LEIconYPos, LEIconWidth, LEIconHeight), LEIcon);
		GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), titleTxt, "txt-invite-title");
        GUI.Label(new Rect(subTitleXPos, subTitleYPos, subTitleWidth, subTitleHeight), subTitleTxt, "txt-invite-subtitle");

        GUI.BeginGroup(new Rect(rewardGroupXPos, rewardGroupYPos, rewardGroupWidth, rewardGroupHeight));
        float xPos = 0f;
        // Before the global list loads, the strip is drawn empty.
        if (allInviteRewards != null)
        {
            foreach (Hashtable inviteReward in allInviteRewards)
            {
                // A global reward counts as earned when the user's list has a record with the same
                // itemvariantid. A linear search runs for each card on each frame.
                Hashtable myReward = null;
                if ( myInviteRewards != null )
                {
                    foreach (Hashtable c in myInviteRewards)
                    {
                        if ((int)inviteReward["itemvariantid"] == (int)c["itemvariantid"])
                        {
                            myReward = c;
                            break;
                        }
                    }
                }

                GUI.BeginGroup(new Rect(xPos, 0f, rewardGroupObjWidth, rewardGroupHeight));
                GUI.Label(new Rect(0, rewardNameYPos, rewardNameWidth, rewardNameHeight), inviteReward["name"] != null ? (string)inviteReward["name"] : "A Unique Species", "txt-invite-rewardname");
                GUI.DrawTexture(new Rect(0, rewardVariantYPos, rewardVariantWidth, rewardVariantHeight), inviteReward != null && inviteReward["variantImg"] != null ? (Texture2D)inviteReward["variantImg"] : rewardVariantDefaultImg);
                // A green/grey style pixel bar shows claimed state: claimedPixel only when the
                // matched record has a "claimedAt" value.
                GUI.DrawTexture(new Rect(0, claimedStatusPixelYPos, claimedStatusPixelWidth, claimedStatusPixelHeight), myReward != null && myReward["claimedAt"] != null ? claimedPixel : unclaimedPixel);
                
                // Three card states. Claimed shows the text and the inviter's avatar, or the
                // global default. Earned but unclaimed shows a claim button. Not earned shows only
                // the placeholder user image.
                if (myReward != null && myReward["claimedAt"] != null)
                {
                    GUI.Label(new Rect(0, claimedTxtYPos, claimedTxtWidth, claimedTxtHeight), claimedTxt, "txt-invite-claimed");
                    GUI.DrawTexture(new Rect(userDefaultImgXPos, userDefaultImgYPos, userDefaultImgWidth, userDefaultImgHeight), myReward != null && myReward["userImg"] != null ? (Texture2D)myReward["userImg"] : GUIMasterManager.singleton.defaultAvatar);
                }
                else
                {
                    if (myReward != null)
                    {
                        if (GUI.Button(new Rect(claimBtnXPos, claimBtnYPos, claimBtnWidth, claimBtnHeight), string.Empty, "claim"))
                        {
                            try
                            {
                                // The claim URL comes from the record's own "urls". The button can
                                // be pressed again while a request is pending, since nothing here
                                // disables it.
                                var request = new HTTP.Request("post", NetworkManager.GetAPIURL("claim", null, (Hashtable)myReward["urls"]));
                                request.Send((req) =>
                                {
                                    if (NetworkManager.Singleton.NetworkError(request))
                                        return;
                                    // After a successful claim, the user's records are refetched
                                    // so the card switches to claimed. The purchase is recorded
                                    // with a quantity of 1, and the returned owned variant is
                                    // written to the local database.
                                    UpdateMyInviteRewards(null, UserManager.MyUser);
                                    NetworkManager.Singleton.PurchaseComplete((int)myReward["itemvariantid"],1);
                                    Hashtable requestResponse = request.response.Object;
                                    Hashtable ownedVariant = (Hashtable)requestResponse["rewardVariant"];
                                    if (ownedVariant == null)
                                    {
                                        log.Error("Claimed reward had no ownedVariant");
                                        return;
                                    }
                                            
                                    
                                    // A false result means the database reported no change. This
                                    // is logged, and the critter update below still runs.
                                    if (!DatabaseManager.UpdateSingularOwnedItem(ownedVariant))
									{
										log.Error("Did not get a 'changed' result from UpdateSingularOwnedItem");
									}
                                    DynamicCritterManager.OwnedItemsChanged(1);


                                });
                            }
                            catch
                            {

                            }
                        }
                    }
                    GUI.DrawTexture(new Rect(userDefaultImgXPos, userDefaultImgYPos, userDefaultImgWidth, userDefaultImgHeight), myReward != null && myReward["userImg"] != null ? (Texture2D)myReward["userImg"] : userDefaultImg);
                }
                // Steps by card width plus gap, the same terms used for rewardGroupWidth, so the
                // last card ends exactly at the strip's edge.
                xPos += rewardGroupObjWidth + rewardGroupInnerBuffer;
                GUI.EndGroup();
            }
        }
        // Closes the reward strip. The bottom group below is still drawn inside the panel group.
        GUI.EndGroup();
		GUI.BeginGroup(new Rect(bottomInviteXPos, bottomInviteYPos,panelWidth,bottomInviteHeight));
		GUI.DrawTexture(new Rect(horizontalLineXPos, horizontalLineYPos, horizontalLineWidth, horizontalLineHeight), horizontalLine);
		GUI.DrawTexture(new Rect(avatarXPos,avatarYPos,avatarWidth,avatarHeight),currentAvatar );
		GUI.Label(new Rect(inviteMessageTxtXPos,inviteMessageTxtYPos,inviteMessageTxtWidth,inviteMessageTxtHeight), inviteMessage,"txt-invite-message");
		// The form is shown only while no invite has been sent since the last setup.
		if(!isInviteSent)
		{
			GUI.Label(new Rect(sendPromptXPos, sendPromptYPos,sendPromptWidth,sendPromptHeight), sendPromptTxt, "txt-invite-sendprompt");
			nameTxt = GUI.TextField(new Rect(nameTxtXPos, nameTxtYPos, nameTxtWidth, nameTxtHeight), nameTxt, nameTxtMaxLength, "textfield-gray");
			emailTxt = GUI.TextField(new Rect(emailTxtXPos, emailTxtYPos, emailTxtWidth, emailTxtHeight), emailTxt, emailTxtMaxLength, "textfield-gray");
			if (GUI.Button(new Rect(submitXPos, submitYPos, submitWidth, submitHeight), string.Empty, "submit"))
			{
				DebugDisplay.AddDebugText("invite BUTTON");
				// Sending needs a non-empty message and a name and email that are neither empty
				// nor still the placeholder text. Nothing else about the email format is checked.
				if (inviteMessage != string.Empty && emailTxt != string.Empty && nameTxt != string.Empty && nameTxt != nameDefaultTxt && emailTxt != emailDefaultTxt)
				{
					Hashtable inviteData = new Hashtable();
					inviteData["toemail"] = emailTxt;
					inviteData["toname"] = nameTxt;
					inviteData["message"] = inviteMessage;
					inviteData["sendemail"] = true;
					var request = new HTTP.Request("post", NetworkManager.GetAPIURL("user", "invite"), inviteData);
					request.Send((req) => {
						if (NetworkManager.Singleton.NetworkError(request))
						{
							Metrics.Report("Invite", "Failed", "Email");
							return;
						}
						Metrics.Report("Invite", "Sent", "Email");
                    });
					// The panel closes and the sent message is shown right away, without waiting
					// for the response. Success or failure only reaches the metrics report in the
					// callback.
					GUIStateManager.CloseFloatingPanel();
					MessageManager.InviteSent();
					isInviteSent = true;
				}
				else
				{
					DebugDisplay.AddDebugText("EMAIL NOT VALID!");
				}
			}
            GUI.Label(new Rect(orXPos, orYPos, orWidth, orHeight), orTxt, "txt-or");
			// The Facebook route opens the invite dialog with no data and does not change
			// isInviteSent.
			if (GUI.Button(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, "facebook"))
			{
                Metrics.Report("Invite", "OpenPanel", "Facebook");
                Facebook.ShowInvite(null);
            }
		}
		else
		{
			// Shown in place of the form while isInviteSent is true; the next setup clears that
			// flag.
			GUI.Label(new Rect(panelWidth/2-40, submitYPos,submitWidth,submitHeight), "SENDING...", "txt-or");
		}
        GUI.EndGroup();
		GUI.EndGroup();
        DrawCloseButton();
    }

    /// <summary>
    /// A null texture falls back to defaultAvatar, so the bottom band always has a texture assigned
    /// from this call.
    /// </summary>
    public static void UpdateDefaultAvatar(Texture2D new_avatar)
    {
        if (new_avatar == null)
        {
            singleton.currentAvatar = singleton.defaultAvatar;
        }
        else
        {
            singleton.currentAvatar = new_avatar;
        }
    }
    #endregion
	

	#region Photo
	static public void SetupPhotoPanel()
    {
        singleton._SetupPhotoPanel();
    }

	/// <summary>
	/// Lays out a 720×370 panel: the photo on the left, share text and message on the right, and
	/// the action buttons anchored to the bottom-right corner.
	/// </summary>
	void _SetupPhotoPanel()
    {        
        // panel
        panelWidth = 720;
        panelHeight = 370;
        panelXPos = CameraManager.ScreenWidth / 2 - panelWidth / 2;
        panelYPos = CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 10f;

        // title
        titleIconImg = photoImg;
        titleIconWidth = 51;
        titleIconHeight = 47;
        titleIconXPos = 10;
        titleIconYPos = 10;
        titleTxt = "Save and Share your Photo!";
        titleWidth = 325;
        titleHeight = 60;
        titleXPos = titleIconXPos + titleIconWidth;
        titleYPos = 0;
        closeXPos = panelWidth - closeWidth - 5;

        // photo
        photoXPos = 30;
        // The photo starts 20 below the 60-high title, at y=80, and is 320×180.
        photoYPos = titleYPos + titleHeight + 20;
        facebookWidth = 60;
        facebookHeight = 60;

        // share text
        shareTxtXPos = photoXPos + photoWidth + 20;
        shareTxtYpos = photoYPos;
        shareTxtWidth = panelWidth - shareTxtXPos - 20;
        shareTxtHeight = 90;

        // post message
        postMessage = postDefaultMessage;
        postMessageTxtWidth = shareTxtWidth;
        postMessageTxtHeight = 100;
        postMessageTxtXPos = shareTxtXPos;
        // The message field overlaps the lower half of the share text: 80 + 90 - 45 = 125.
        postMessageTxtYPos = shareTxtYpos + shareTxtHeight - 45;

        // OK button at 720 - 20 - 84 = 616 and 370 - 50 - 15 = 305.
        okXPos = panelWidth - 20 - okWidth;
        okYPos = panelHeight - okHeight - 15;
        // The connect button sits flush with the bottom-right corner, using sizes set elsewhere.
        connectXPos = panelWidth - connectWidth;
        connectYPos = panelHeight - connectHeight;
        shareTxt = "Share this photo on facebook";
        facebookXPos = shareTxtXPos + shareTxtWidth / 2 - facebookWidth / 2;
        facebookYPos = shareTxtYpos + shareTxtHeight + 20;

        // Opening the panel clears any earlier login hold.
        GUIStateManager.holdPhotoPanelOpenForLogin = false;
        isPanelSetupComplete = true;
        panelToDraw = FloatingPanelType.Photo;

	}
	
	
	// Facebook photo post
	private void PostPhoto(string message)
	{
		// Sends the metrics event, shares through PhotoManager, then clears the hold flag and
		// marks the panel closed.
		PelranoLog.Ben("POST PHOTO TO FACEBOOK!");
		
        Metrics.Report("Photo", "Share-Facebook",UserManager.MyUser.userID + " - " + UserManager.MyUser.nickname);
		
		PhotoManager.SharePhoto(message);
		
        GUIStateManager.holdPhotoPanelOpenForLogin = false;
        CloseFloatingPanel();
	}
	
	/// <summary>
	/// The Facebook connection state is checked on each frame. Connected users get a message field
	/// and an OK button, and others get a connect prompt. Because that state is read live, the
	/// panel switches as soon as authorization completes.
	/// </summary>
	void DrawPhotoPanel()
	{		
		DrawSharedContent();
		
		// The label takes the current photo from PhotoManager on each frame.
		GUI.Label(new Rect(photoXPos, photoYPos, photoWidth, photoHeight), PhotoManager.CurrentPhoto());

        // Drawn before the branch that picks the style, so the first frame after setup uses the
        // style from the previous frame, or the small style.
        GUI.Label(new Rect(shareTxtXPos, shareTxtYpos, shareTxtWidth, shareTxtHeight), shareTxt, shareTxtStyle);

        // The connected branch resets the text and style but not shareTxtYpos. A position lowered
        // by the other branch stays lowered until the next setup.
        if (UserManager.MyUser.FacebookConnected)
        {
            shareTxtStyle = shareTxtSmallStyle;
            shareTxt = "Share this photo on facebook";
            postMessage = GUI.TextField(new Rect(postMessageTxtXPos, postMessageTxtYPos, postMessageTxtWidth, postMessageTxtHeight), postMessage, postMessageMaxLength, "textfield-gray");
            if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight), string.Empty, "ok"))
            {
				PostPhoto(postMessage);
            }
			
			
        }
        else
        {
            {

                // Unconnected users see the bigger benefits list, moved down to photoYPos + 20 =
                // 100.
                shareTxtStyle = shareTxtBigStyle;
                shareTxtYpos = photoYPos + 20f;
                shareTxt = "· Only way to share your Photos\n· Earn 50 Credits\n· Share with Friends";

                // While an attempt is in progress, a plain label in the same style takes the
                // button's place, which blocks a second auth request.
                if (!GUIStateManager.facebookConnectToEmailAttempt)
                {
                    if (GUI.Button(new Rect(connectXPos, connectYPos, connectWidth, connectHeight), string.Empty, "connect"))
                    {
                        Metrics.Report("FacebookConnect", "Photo", "Start");
                       
                        // The hold flag asks outside code to keep this panel open during login. It
                        // is cleared on failure, on close and on posting.
                        GUIStateManager.holdPhotoPanelOpenForLogin = true;
                        GUIStateManager.facebookConnectToEmailAttempt = true;
                        // Requests the listed permissions. On success this panel is replaced by
                        // the Facebook connect success panel, which takes a new photo when it
                        // closes.
                        Facebook.ShowAuth("publish_stream,offline_access", (authorized) => {
                            if (authorized)
                            {
                                Metrics.Report("Photo", "Connected-Facebook", UserManager.MyUser.userID + " - " + UserManager.MyUser.nickname);
                               
                                Metrics.Report("FacebookConnect", "Photo", "SUCCESS" + UserManager.MyUser.userID + "-" + UserManager.MyUser.nickname);
                              
								shareTxt = "Facebook Account Merged! Share this photo on facebook";
                                loadPhotoAfterFacebookSuccess = true;
                                GUIStateManager.OpenFacebookConnectPanel(true);
                            }
                            else
                            {
                                Metrics.Report("FacebookConnect", "Photo", "FAILED" + UserManager.MyUser.userID + "-" + UserManager.MyUser.nickname);
                                // On a refusal both flags are cleared, so the connect button
                                // becomes clickable again.
                                GUIStateManager.holdPhotoPanelOpenForLogin = false;
                                GUIStateManager.facebookConnectToEmailAttempt = false;
                            }
                        });
                    }
                }
                else
                {
                    GUI.Label(new Rect(connectXPos, connectYPos, connectWidth, connectHeight), string.Empty, "connect");
                }
            }
        }
		// Closes the panel group for both branches before the close button is drawn outside it.
		GUI.EndGroup();
		DrawCloseButton();
	}
    #endregion	
}

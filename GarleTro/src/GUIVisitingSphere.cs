/*
 * Shows a small bordered panel with the visited user's avatar and a line naming whose habitat this
 * is. SetupInfoPanel seeds default values and asks NetworkManager for the user's data.
 * UserDataReceived then loads the small avatar icon or falls back to the default, and
 * _SetupInfoPanel computes the layout and sets isUserInfoPanelSetupComplete last.
 * DrawVisitingSphereUI draws nothing until that flag is true, and CloseVisitingSphereUI clears it
 * again, so each visit needs a fresh SetupInfoPanel.
 */
using UnityEngine;

public class GUIVisitingSphere: GUIManagerBase
{
    public static GUIVisitingSphere singleton;
    
    // [PUBLIC INSPECTOR PARAMETERS]
    public GUISkin GUISkinRef;
    /// <summary>
    /// _SetupInfoPanel overwrites these layout fields on every setup, so values set in the
    /// inspector do not survive it.
    /// </summary>
    public float panelWidth;
    public float panelHeight;
    public float panelXPos;
    public float panelYPos;
    
    public bool isUserInfoPanelSetupComplete;
    
    public int userID;
    public string userGUID;
    public Texture2D avatarImg;
    public string username;
    
    public float panelBuffer;
    public float avatarWidth;
    public float avatarHeight;
    public float avatarXPos;
    public float avatarYPos;
    public string panelText;
    public float panelTextXPos;
    public float panelTextYPos;
    public float panelTextWidth;
    public float panelTextHeight;

    // [INITIALIZATION]
    void Awake()
    {
        singleton = this;
        avatarImg = null;
    }

    void Start()
    {
        isUserInfoPanelSetupComplete = false;
    }

    public static void SetupInfoPanel()
    {
        // [SETUP DEFAULT STATE]
        singleton.avatarImg = GUIMasterManager.singleton.defaultAvatar;
        singleton.userID = DynamicCritterManager.visitHabitatUserID;
        singleton.userGUID = DynamicCritterManager.visitHabitatUserGUID;
        singleton.username = "Uknown User";

        // The static entry relies on the singleton set in Awake, and the answer arrives later
        // through UserDataReceived.
        NetworkManager.Singleton.GetSingleUserData(singleton.userGUID, singleton.UserDataReceived);
    }

    public void UserDataReceived(string userGUID, UserData user)
    {
        // With no user the flag stays false, so DrawInfoPanel keeps returning early for this
        // visit.
        if (user == null)
        {
            Debug.LogWarning("Could not load user data for user with guid: " + userGUID);
            return;
        }
        username = user.nickname;

        string fileName = user.avatarSmallIconUrl;
        // A null or empty icon URL skips the download and passes the current avatarImg, the
        // default seeded by SetupInfoPanel, straight to the layout step.
        if (fileName != null && fileName.Length > 0)
        {
            NetworkManager.Singleton.LoadTextureObject(fileName, _SetupInfoPanel);
        }
        else
        {
            PelranoLog.Ben("GUIVisitingSpheres: no avatar url, using default");
            _SetupInfoPanel(avatarImg);
        }
    }

    void _SetupInfoPanel(Texture2D avatar)
    {
        if (avatar != null) { avatarImg = avatar; }

        // [LAYOUT]
        panelWidth = 230;
        panelHeight = 70;
        panelXPos = CameraManager.ScreenLeft + 20;
        // Places the panel's bottom edge 30 px above the personal panel's button row at the bottom
        // of the screen.
        panelYPos = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - GUIPersonalPanel.btnHeight - panelHeight - 30.0f;

        panelBuffer = 10.0f;
        avatarWidth = 50.0f;
        avatarHeight = 50.0f;
        avatarXPos = panelBuffer;
        avatarYPos = panelBuffer;
        panelText = "You are currently visiting " + username + "'s Habitat";
        // The text starts to the right of the avatar at 10 + 50 + 10 = 70, and its width is 230 -
        // 70 - 10 = 150, which leaves a 10 px right margin.
        panelTextXPos = avatarXPos + avatarWidth + panelBuffer;
        panelTextYPos = 0.0f;
        panelTextHeight = panelHeight;
        panelTextWidth = panelWidth - panelTextXPos - panelBuffer;
        
        isUserInfoPanelSetupComplete = true;
    }

    // [DRAW INFO PANEL - ENTRY POINT]
    public static void DrawVisitingSphereUI()
    {
        singleton.DrawInfoPanel();
    }
    
    void DrawSharedContent()
    {
        GUI.skin = GUISkinRef;

        GUI.BeginGroup(new Rect(panelXPos, panelYPos, panelWidth, panelHeight));
        GUI.Label(new Rect(0, 0, panelWidth, panelHeight), string.Empty, "border");
    }

    // [DRAW INFO PANEL]
    void DrawInfoPanel()
    {
        if (!isUserInfoPanelSetupComplete) { return; }
        
        DrawSharedContent();

        //[AVATAR]
        GUI.DrawTexture(new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight), avatarImg);
        GUI.Label(new Rect(panelTextXPos, panelTextYPos, panelTextWidth, panelTextHeight), panelText, "txt-description");
        
        GUI.EndGroup();
    }

    public static void CloseVisitingSphereUI()
    {
        singleton._CloseVisitingSphereUI();
    }
    private void _CloseVisitingSphereUI()
    {
        isUserInfoPanelSetupComplete = false;
        userID = 0;
        username = string.Empty;
        avatarImg = null;
    }
}

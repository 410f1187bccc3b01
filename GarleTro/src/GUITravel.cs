/*
 * Shows a centred travel panel with a destination image and text while moving between spheres.
 * SetupDestinationPanel records the destination and starts loading a texture in the background.
 * The load callback, _SetupDestinationPanel, lays out the panel, picks the text and marks setup as
 * complete. DrawTravelUI draws the panel only after that, and CloseTravelUI resets the destination
 * and the completion flag.
 */
using UnityEngine;


public class GUITravel : GUIManagerBase {
    static Log log = Log.GetLog(typeof(GUITravel).FullName);

    private static GUITravel singleton;
	
    public GUISkin GUISkinRef;
	
    public float panelWidth = 0f;
    public float panelHeight = 0f;
    public float panelXPos = 0f;
    public float panelYPos = 0f;
    /// <summary>
    /// Static flag, also reset in Start; only the load callback sets it to true, after it has laid
    /// out the panel.
    /// </summary>
    public static bool isDestinationPanelSetupComplete = false;
    /// <summary>
    /// 0 means no destination has been chosen: the loading sphere's image is used and the text is
    /// replaced by the account-loading message.
    /// </summary>
    private int sphereDestinationID = 0;
	
	/// <summary>
	/// Blocks a second load request while one is in progress; the callback clears it.
	/// </summary>
	private bool loadingSphereImage = false;
	
    public Texture2D sphereImg;
    public float sphereImgWidth = 0f;
    public float sphereImgHeight  = 0f;
    public float sphereImgXPos = 0f;
    public float sphereImgYPos = 0f;

    public string destinationTxt;
    public float destinationTxtWidth = 0f;
    public float destinationTxtHeight  = 0f;
    public float destinationTxtXPos  = 0f;
    public float destinationTxtYPos = 0f;

    void Awake() {
        singleton = this;
		sphereImg = null;
    }
	
    void Start() {
        isDestinationPanelSetupComplete = false;
    }
	
    public static void DrawTravelUI() {
		singleton.DrawDestinationPanel();
    }

    /// <summary>
    /// Opens a group that the caller must close with GUI.EndGroup; DrawDestinationPanel does this
    /// after drawing its contents.
    /// </summary>
    private void DrawSharedContent() {
        GUI.skin = GUISkinRef;
        GUI.BeginGroup(new Rect(panelXPos, panelYPos, panelWidth, panelHeight));
        GUI.Label(new Rect(0f, 0f, panelWidth, panelHeight), string.Empty, "border");
    }

    public static void CloseTravelUI() {
		singleton._CloseTravelUI();
    }

	private void _CloseTravelUI() {
		isDestinationPanelSetupComplete = false;
        sphereDestinationID = 0;
    }
	
	private void LoadSphereImage()
	{
		if( loadingSphereImage ) 
			return;
		
		SphereData data;
		
		if( sphereDestinationID == 0 )
		{
			data = SphereDataManager.GetData(SphereManager.GetLoadingSphere());
		}
		else
		{
			data = SphereDataManager.GetData(sphereDestinationID);
		}
		
		// Missing data, or an imageURL shorter than 11 characters, falls back to the default image
		// straight away. Otherwise the first 11 characters are dropped and the rest is loaded.
		if( data == null || data.imageURL == null || data.imageURL.Length < 11 ) 
		{
			log.Warning( "sphere_purchased was null, cannot load image");
			log.Warning( "sphere_purchased was null, LOADING DEFAULT IMAGE!");
            singleton._SetupDestinationPanel(GUIMasterManager.singleton.defaultSphereImage);
			return;
		}
		
		string url = data.imageURL;
        url = url.Substring(11);
	
		loadingSphereImage = true;
		
		Log.Main.Trace( "Attempting to load sphere image :: " + url);
		
        // The texture arrives later through _SetupDestinationPanel.
        NetworkManager.Singleton.LoadTextureObject(url, new Texture2DReceivedFunc(singleton._SetupDestinationPanel));
	}

    public static void SetupDestinationPanel(int sphere_destination) {
		
		singleton.sphereDestinationID = sphere_destination;
		singleton.LoadSphereImage();
    }
	
	private void _SetupDestinationPanel(Texture2D sphere_img) {
		
		if (ClientSettingsDataManager.JSEval("_SetupDestinationPanel") == true) return;
		
		loadingSphereImage = false;
		
		if (sphere_img == null)
		{
			Log.Main.Trace("DestinationPanel sphere_img is null");
			sphere_img = GUIMasterManager.singleton.defaultSphereImage;
		}
		
        // The panel is 240 × 100, centred horizontally and placed 10 below the vertical offset. On
        // a 1024-wide screen it starts at 512 - 120 = 392.
        panelWidth = 240;
        panelHeight = 100;
        panelXPos = (CameraManager.ScreenWidth / 2) - (panelWidth / 2);
        panelYPos = CameraManager.ScreenVOffset + 10;

    	// Destroys the previous texture before replacing it, but never the shared default image.
    	if (this.sphereImg != null && this.sphereImg != GUIMasterManager.singleton.defaultSphereImage) {
			DestroyImmediate(this.sphereImg);	
			this.sphereImg = null;
		}
		this.sphereImg = sphere_img;
		
        // A 50 × 50 image at x 20, vertically centred at y 25; the text fills the remaining 170
        // units to its right.
        sphereImgWidth = 50;
        sphereImgHeight = 50;
        sphereImgXPos = 20;
        sphereImgYPos = (panelHeight / 2) - sphereImgHeight / 2;

        if ( GUIStateManager.startVisitingUserGallery == true) {
            destinationTxt = "Traveling to " + GUIVisitingSphere.singleton.username + "'s Habitat";
        } else if (sphereDestinationID == (int)SphereIndex.WHALE) {
            destinationTxt = "Traveling to Whale located in " + WaldoManager.GetWhaleGeolocation();
        } else {
			destinationTxt = "Traveling to " + SphereDataManager.GetName(sphereDestinationID);
		}

        // Later assignments win: exiting overrides the destination text, and a destination of 0
        // overrides everything.
        if (StartupObject.singleton.isExiting) {
            destinationTxt = "Leaving elneDex";
        }

        if (sphereDestinationID == 0) {
            destinationTxt = "Loading your account";
        }
        destinationTxtXPos = sphereImgXPos + sphereImgWidth;
        destinationTxtYPos = 0f;
        destinationTxtWidth = panelWidth - destinationTxtXPos;
        destinationTxtHeight = panelHeight;

        isDestinationPanelSetupComplete = true;
    }
	
	private void DrawDestinationPanel() {
		
		if (ClientSettingsDataManager.JSEval("DrawDestinationPanel") == true) return;

        // A signed-in user with no destination triggers setup on each draw, and LoadSphereImage
        // ignores calls while a load is in progress. Everyone else waits until both an image and
        // text exist.
        if ( UserManager.MyUser.isGuest == false && sphereDestinationID == 0 ) {
            SetupDestinationPanel(0);
        } else {
			
			if (sphereImg == null || destinationTxt == null || destinationTxt.Length <= 0) return;
			
		}
			
		if ( isDestinationPanelSetupComplete ) {
			DrawSharedContent();
			if ( GUIStateManager.startVisitingUserGallery == true && GUIVisitingSphere.singleton.avatarImg != null ) {
				GUI.DrawTexture(new Rect(sphereImgXPos, sphereImgYPos, sphereImgWidth, sphereImgHeight), GUIVisitingSphere.singleton.avatarImg);
			} else {
			   GUI.DrawTexture(new Rect(sphereImgXPos, sphereImgYPos, sphereImgWidth, sphereImgHeight), sphereImg);
			}
			GUI.Label(new Rect(destinationTxtXPos, destinationTxtYPos, destinationTxtWidth, destinationTxtHeight), destinationTxt, "txt-destination");
			// Closes the group opened by DrawSharedContent.
			GUI.EndGroup();
		}
	}
	
  }

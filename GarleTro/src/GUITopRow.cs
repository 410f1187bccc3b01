/*
 * Lays out and draws the top row of HUD controls as five immediate-mode GUI groups: about and
 * store, travel buttons, camera controls, photo, and help, settings and quit. Start works out each
 * group's width and height from fixed icon sizes and spacing, and also writes the travel group's
 * size into GUITravelWidget's singleton, so that object must already exist. Each DrawTopRow call
 * places groups 1 to 4 from left to right, each origin following the previous group's right edge,
 * while group 5 is aligned to the right screen edge. UpdateForLowerResolution narrows the travel
 * and camera groups and removes the gaps between groups.
 */
using UnityEngine;

public class GUITopRow : GUIManagerBase {
	/// <summary>
	/// Set in Awake; the static wrappers reach the instance only through this field, so they need
	/// an instance that has already run Awake.
	/// </summary>
	private static GUITopRow singleton = null;
	public GUISkin GUISkinRef;
	
	//ABOUT and STORE
	///////////////////
	public float aboutBluXPos = 0f;   // NOTE! This is a relative position, because group1XOrigin changes
	public float aboutBluYPos = 0f;   

	/// <summary>
	/// Replaced in Start by a position worked out from the about button, so any value set here is
	/// not kept.
	/// </summary>
	public float storeIconXPos = 0f;
	public float storeIconYPos = 0f;

    private float group1Width;
	private float group1Height;
	/// <summary>
	/// Recomputed on every draw from CameraManager.ScreenLeft plus group1HorizontalModifier, so a
	/// value set here does not last.
	/// </summary>
	public float group1XOrigin = 0f;
	public float group1YOrigin = 0f;

	//TRAVEL WIDGET GROUP2
	private float group2Width;
	private float group2Height;
	public float group2XOrigin = 0f;
	public float group2YOrigin = 0f;


	// CAMERA CONTROL GROUP3
	///////////////////
	public Texture2D cameraMiniFish;

	public float randomCamXPos = 0f;   // NOTE! This is a relative position, because group3XOrigin changes
	public float randomCamYPos = 0f;

	public float nextCamXPos = 0f;
	public float nextCamYPos = 0f;
	
	private float group3Width;
	private float group3Height;
	public float group3XOrigin = 0f;
	public float group3YOrigin = 0f;

	public Texture2D followCamHelperImg;
	public Texture2D nextCamHelperImg;
	public float followHelperImgWidth = 285f;
	public float nextCamHelperImgWidth = 236f;
	public float helperImgHeight = 66f;


	//PASSPORT GROUP 4
	///////////////////
	public float photoXPos = 0f;
	public float photoYPos = 0f;

    private float group4Width;
	private float group4Height;

	public float group4XOrigin = 0f;
	public float group4YOrigin = 0f;



	//BELOW PANEL 
	///////////////////
	public float helpXPos = 0f;
	public float helpYPos = 0f;

	public float settingsXPos = 0f;
	public float settingsYPos = 0f;

	public float quitXPos = 0f;
	public float quitYPos = 0f;

	private float group5Width;
	private float group5Height;
	public float group5XOrigin = 0f;
	public float group5YOrigin = 0f;

	/// <summary>
	/// Added to each group's height; tooltips are set up 2 units below their button, which places
	/// them inside this extra band.
	/// </summary>
	public static float topRowVerticalBuffer = 25f;
	public float iconBufferHorizontal = 10f;

	public static float bigIconWidth = 69.0f;
	public static float bigIconHeight = 69.0f;
	public static float smallBtnWidth = 51.0f;
	public static float smallBtnHeight = 47.0f;

	/// <summary>
	/// Static initializers copy the shared sizes once, so changing bigIconWidth or smallBtnWidth at
	/// run time does not resize these buttons.
	/// </summary>
	private static float aboutBluWidth = GUITopRow.smallBtnWidth;
	private static float aboutBluHeight = GUITopRow.smallBtnHeight;
	
	private static float storeIconWidth = GUITopRow.bigIconWidth;
	private static float storeIconHeight = GUITopRow.bigIconHeight;

	private static float randomCamWidth = GUITopRow.bigIconWidth;
	private static float randomCamHeight = GUITopRow.bigIconHeight;

	private static float nextCamWidth = GUITopRow.bigIconWidth;
	private static float nextCamHeight = GUITopRow.bigIconHeight;

	private static float photoWidth = GUITopRow.bigIconWidth;
	private static float photoHeight = GUITopRow.bigIconHeight;

	private static float helpWidth = GUITopRow.smallBtnWidth;
	private static float helpHeight = GUITopRow.smallBtnHeight;

	private static float settingsWidth = GUITopRow.smallBtnWidth;
	private static float settingsHeight = GUITopRow.smallBtnHeight;

	private static float quitWidth = GUITopRow.smallBtnWidth;
	private static float quitHeight = GUITopRow.smallBtnHeight;
	// ---------------------------------------------------------


	public float group1HorizontalModifier = -1f;
	public float group1VerticalModifier = -1f;
	   
	public float group2HorizontalModifier = 59f;
	public float group2VerticalModifier = -1f;   
    
	private GUIStyle aboutElneDexStyle;
	private GUIStyle storeStyle;
	private GUIStyle randomCamStyle;
	public float group3HorizontalModifier = 59f;
	public float group3VerticalModifier = -1f;  
	private GUIStyle nextCamStyle;
	private GUIStyle textCamNumStyle;
	private string cameraIdentifier = string.Empty;
	private GUIStyle photoStyle;
	public float group4HorizontalModifier = 59f;
	public float group4VerticalModifier = -1f;  
	private GUIStyle helpStyle;
	private GUIStyle settingsStyle;
	private GUIStyle quitStyle;
	public float group5HorizontalModifier = 59f;
	public float group5VerticalModifier = -1f;    


    private GUIStyle travelOwnedStyle;
    private GUIStyle travelLockedStyle;

	/// <summary>
	/// Alpha factors for the store and help buttons: each drops to 0.25 on click and returns to 1
	/// once the Global panel has loaded.
	/// </summary>
	private float storeButtonAlpha = 1f;
	private float faqButtonAlpha = 1f;

	/// <summary>
	/// Each has empty text, with its label held as the tooltip string.
	/// </summary>
	private GUIContent aboutContent;
	private GUIContent storeContent;
	private GUIContent helpContent;
	private GUIContent followFishContent;
	private GUIContent nextViewContent;
	private GUIContent takePhotoContent;
	private GUIContent settingsContent;
	private GUIContent quitContent;

    void Awake() {
		singleton = this;
		// Turns off GUILayout for this component; every control here is drawn with an explicit
		// Rect.
		this.useGUILayout = false;
    }

	// Use this for initialization
	void Start () {
		// With the default field values this is 0 + 51 + 10 = 61, so group 1 is 61 + 69 = 130 wide
		// and 69 + 25 = 94 tall.
		storeIconXPos = aboutBluXPos + aboutBluWidth + iconBufferHorizontal;
		
		group1Width = storeIconXPos + storeIconWidth;
		group1Height = storeIconHeight + topRowVerticalBuffer;

        // The travel buttons sit side by side with one gap between each pair; three buttons give 3
        // × travelWidth + 20. The height is twice travelHeight plus the buffer.
        group2Width = GUITravelWidget.travelWidth * GUITravelWidget.singleton.numTravelBtns + (iconBufferHorizontal * (GUITravelWidget.singleton.numTravelBtns - 1));
        // Pushes the computed size into the travel widget, which keeps its own copy.
        GUITravelWidget.singleton.group2Width = group2Width;
        group2Height = (GUITravelWidget.travelHeight * 2f) + topRowVerticalBuffer;
		GUITravelWidget.singleton.group2Height = group2Height;
		
		// The defaults give 0 + 69 + 10 = 79, which makes group 3 79 + 69 = 148 wide.
		nextCamXPos = randomCamXPos + randomCamWidth + iconBufferHorizontal;
	
		group3Width = (nextCamXPos + nextCamWidth);
		group3Height = nextCamHeight + topRowVerticalBuffer;

        group4Width = photoXPos + photoWidth;
		group4Height = photoHeight + topRowVerticalBuffer;

		// Help, settings and quit are chained with 10-unit gaps: settings sits at 61 and quit at
		// 122, so group 5 is 173 wide.
		settingsXPos = helpXPos + helpWidth + iconBufferHorizontal;

		quitXPos = settingsXPos + settingsWidth + iconBufferHorizontal;
					
		group5Width = quitXPos + quitWidth;
		group5Height = nextCamHeight + topRowVerticalBuffer;

	////////////////////////////////////////////////////////////////////////////////////////////////
	// Resolve texture references
		aboutElneDexStyle = GUISkinRef.FindStyle ("abouttheblu");
		storeStyle = GUISkinRef.FindStyle("store");	
		randomCamStyle = GUISkinRef.FindStyle("randomcam");
		nextCamStyle = GUISkinRef.FindStyle("nextcam");		
		textCamNumStyle = GUISkinRef.FindStyle("txt-camnum");
		photoStyle = GUISkinRef.FindStyle("photo");
		helpStyle = GUISkinRef.FindStyle("help");
		settingsStyle = GUISkinRef.FindStyle("settings");	
		quitStyle = GUISkinRef.FindStyle("quit");
	
		aboutContent = new GUIContent(string.Empty, "About");
		storeContent = new GUIContent(string.Empty, "Store");
		followFishContent = new GUIContent(string.Empty, "Follow Fish");
		nextViewContent = new GUIContent(string.Empty, "Next View");
		takePhotoContent = new GUIContent(string.Empty, "Take Photo");
		helpContent = new GUIContent(string.Empty, "Help");
		settingsContent = new GUIContent(string.Empty, "Settings");
		quitContent = new GUIContent(string.Empty, "Quit");
	}
	////////////////////////////////////////////////////////////////////////////////////////////////
	
	
	public static void UpdateForLowerResolution() {
		GUITopRow.singleton._UpdateForLowerResolution();
	}
	
	private void _UpdateForLowerResolution () {
		PelranoLog.Ben("UPDATE FOR LOWER RES");

        // Replaces the gap term with one iconBufferHorizontal plus the widget's own
        // travelBufferHorizontal between each pair of buttons. For example, three buttons give 3 ×
        // travelWidth + 10 + 2 × travelBufferHorizontal. The group height keeps its value from
        // Start.
        group2Width = GUITravelWidget.travelWidth * GUITravelWidget.singleton.numTravelBtns + iconBufferHorizontal + (GUITravelWidget.singleton.travelBufferHorizontal * (GUITravelWidget.singleton.numTravelBtns - 1));
        GUITravelWidget.singleton.group2Width = group2Width;

		// With these modifiers at zero, group 1 starts at ScreenLeft and groups 2 to 4 start right
		// at the previous group's right edge.
		group4HorizontalModifier = 0f;
		group3HorizontalModifier = 0f;
		group2HorizontalModifier = 0f;
		group1HorizontalModifier = 0f;
		
		// Removes the gap between the two camera buttons: with the defaults, next view moves to 69
		// and group 3 shrinks to 138.
		nextCamXPos = randomCamXPos + randomCamWidth;
	
		group3Width = (nextCamXPos + nextCamWidth);
		
		GUIPersonalPanel.UpdateButtonSizeForLowerRes();
	}
	
	
    public static void DrawTopRow() {
		GUITopRow.singleton._DrawTopRow();
 	}    

    private void _DrawTopRow() {
		
		// A true result from ClientSettingsDataManager.JSEval skips the whole top row for this
		// pass.
		if (ClientSettingsDataManager.JSEval("_DrawTopRow") == true) return;
		
    	GUI.skin = GUISkinRef;
		// Keeps the incoming GUI colour so it can be restored after drawing the dimmed buttons.
		Color thecolor = GUI.color;
		
		group1XOrigin = CameraManager.ScreenLeft + group1HorizontalModifier;  // This may be hardcoded to shift GUI over from the native 0 pos left
		group1YOrigin = CameraManager.ScreenVOffset + group1VerticalModifier;
		// Controls inside a group use coordinates relative to the group's origin, which is why the
		// button positions are relative.
		GUI.BeginGroup(new Rect(group1XOrigin, group1YOrigin, group1Width, group1Height));
////////////////////////////////////////////////////////////////////////////////////////////////				
		// ABOUT and STORE
		///////////////////

        if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial) {
    		if (GUI.Button(new Rect(aboutBluXPos, aboutBluYPos, aboutBluWidth, aboutBluHeight), aboutContent, aboutElneDexStyle)) {
    			GUIStateManager.OpenAboutPanel();
    		}
    		// Each tooltip rectangle sits 2 units below its button and matches its width. It is
    		// set up only while no tooltip has been set up yet.
    		if (!GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(aboutBluXPos, aboutBluYPos + aboutBluHeight + 2f, aboutBluWidth, "About");
    	
    		// Only the alpha is scaled, so the store button fades to a quarter while the panel
    		// loads.
    		GUI.color = new Color(thecolor.r, thecolor.g, thecolor.b, thecolor.a * storeButtonAlpha);
    		if (GUI.Button(new Rect(storeIconXPos, storeIconYPos, storeIconWidth, storeIconHeight), storeContent, storeStyle)) {
    			// A loading panel opens only when Global is not loaded yet. The callback opens the
    			// store and restores full alpha once Global is loaded.
    			if (!PanelManager.PanelIsLoaded("Global")) {
                    GUIStateManager.OpenPanelLoadingPanel();
                }
    			storeButtonAlpha = 0.25f;
				PanelManager.WhenPanelIsLoaded("Global", () => { 

                    GUIStateManager.OpenStore(); 
                    storeButtonAlpha = 1f;
                }); 
    	     }
        }

        // Restores the colour even when the tutorial branch was skipped, so later groups draw at
        // normal alpha.
        GUI.color = thecolor;
    	if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial && !GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(storeIconXPos, storeIconYPos + storeIconHeight + 2f, storeIconWidth, "Store");

		// Called while the group is still open, unlike the travel group, which calls
		// DrawTooltipAfterGroup with its rectangle after closing the group.
		GUIMasterManager.DrawTooltipForGroup();
    	
		GUI.EndGroup();
////////////////////////////////////////////////////////////////////////////////////////////////				
		group2XOrigin = group1XOrigin + group1Width + group2HorizontalModifier * GUIGraffitiManager.GetXScale(); // This may be hardcoded to shift GUI over from the native 0 pos left
		group2YOrigin = CameraManager.ScreenVOffset + group2VerticalModifier;
		GUI.BeginGroup(new Rect(group2XOrigin, group2YOrigin, group2Width, group2Height));
    	
		// TRAVEL BUTTONS
        if ( GUITravelWidget.singleton.isTravelDataLoaded && GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial ) {
            GUITravelWidget.DrawTravelButtons();
    	}
		
		GUI.EndGroup();
		GUIMasterManager.DrawTooltipAfterGroup(group2XOrigin, group2YOrigin, group2Width, group2Height);


////////////////////////////////////////////////////////////////////////////////////////////////				
		// CAMERA CONTROL BLOCK
		///////////////////
		group3XOrigin = group2XOrigin + group2Width + group3HorizontalModifier * GUIGraffitiManager.GetXScale(); // This may be hardcoded to shift GUI over from the native 0 pos left
		group3YOrigin = CameraManager.ScreenVOffset + group3VerticalModifier;
        // FOLLOW FISH AND NEXT CAM HELPER IMGS
        if ( GUIStateManager.BluActiveState == BluActiveStateEnum.GuestClickTutorial ) {
            // Drawn in screen coordinates before the group opens, so the buttons are drawn over
            // them and the group does not clip them. The follow image extends left from 1 unit
            // inside the follow button's right edge, and the next-view image starts 2 units right
            // of the next button's left edge.
            GUI.DrawTexture(new Rect(group3XOrigin + randomCamXPos - followHelperImgWidth + randomCamWidth - 1f, group3YOrigin + 1, followHelperImgWidth, helperImgHeight), followCamHelperImg);
            GUI.DrawTexture(new Rect(group3XOrigin + nextCamXPos + 2f, group3YOrigin + 1, nextCamHelperImgWidth, helperImgHeight), nextCamHelperImg);
        }

		GUI.BeginGroup(new Rect(group3XOrigin, group3YOrigin, group3Width, group3Height));
    		
		// FOLLOW RANDOM FISH
		if (GUI.Button(new Rect(randomCamXPos, randomCamYPos, randomCamWidth, randomCamHeight), followFishContent, randomCamStyle)) {
			GUIStateManager.FollowRandomFish();
		}
		if (!GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(randomCamXPos, randomCamYPos + randomCamHeight + 2f, randomCamWidth, "Follow Fish");

		// NEXT CAMERA POSITION
		if (GUI.Button(new Rect(nextCamXPos, nextCamYPos, nextCamWidth, nextCamHeight), nextViewContent, nextCamStyle)) {
   			GUIStateManager.GotoNextCamera();
		}
		if (!GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(nextCamXPos, nextCamYPos + nextCamHeight + 2f, nextCamWidth, "Next View");
		
		// When the current camera is not following targets, the next button shows the camera's
		// 1-based number from numberStrings; otherwise a small fish texture is centred on it.
		if (!CameraManager.CurrentCameraFollowsTargets()) {
			// The order is 0-based; an order of -1 gives 0, which shows no number.
			int camIndex = CameraManager.GetCurrentCameraOrder() + 1;
			if (camIndex == -1 || camIndex == 0) {
				cameraIdentifier = string.Empty;
			} else {
				cameraIdentifier = GUIMasterManager.numberStrings[camIndex];
			}
	    	GUI.Label (new Rect(nextCamXPos, nextCamYPos, nextCamWidth, nextCamHeight), cameraIdentifier, textCamNumStyle);
		}
		else {
			// DRAW LITTLE FISH
			float fishWidth = 17f;
			float fishHeight = 7f;
			// Horizontal centring: with the defaults, 79 + 34.5 - 8.5 = 105.
			float fishButtonCenterX = nextCamXPos + (nextCamWidth / 2f) - (fishWidth / 2f);
			float fishButtonCenterY = (nextCamYPos + nextCamHeight) / 2f - fishHeight / 2f;
			GUI.DrawTexture(new Rect(fishButtonCenterX, fishButtonCenterY, fishWidth, fishHeight), cameraMiniFish);
		}
		GUIMasterManager.DrawTooltipForGroup();

    	GUI.EndGroup();

////////////////////////////////////////////////////////////////////////////////////////////////				
		// PASSPORT BUTTON
		group4XOrigin = group3XOrigin + group3Width + group4HorizontalModifier * GUIGraffitiManager.GetXScale(); // This may be hardcoded to shift GUI over from the native 0 pos left
		group4YOrigin = CameraManager.ScreenVOffset + group4VerticalModifier;
		GUI.BeginGroup(new Rect(group4XOrigin, group4YOrigin, group4Width, group4Height));

		if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial) {
    		if (GUI.Button(new Rect(photoXPos, photoYPos, photoWidth, photoHeight), takePhotoContent, photoStyle)) {
				// Reports the capture with the user's ID and nickname before the photo is taken.
				Metrics.Report(new string[] { "Photo", "Captured", "" + UserManager.MyUser.userID + " - " + UserManager.MyUser.nickname });
    			GUIStateManager.TakePhoto();
            }
        }
		if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial && !GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(photoXPos, photoYPos + photoHeight + 2f, photoWidth, "Take Photo");
		GUIMasterManager.DrawTooltipForGroup();
      	GUI.EndGroup();


////////////////////////////////////////////////////////////////////////////////////////////////				

		// HELP, SETTINGS AND QUIT BUTTONS
		///////////////////
		group5XOrigin = CameraManager.ScreenWidth - group5Width + 5; // This may be hardcoded to shift GUI over from the native 0 pos left
		group5YOrigin = CameraManager.ScreenVOffset + group5VerticalModifier;
		GUI.BeginGroup(new Rect(group5XOrigin, group5YOrigin, group5Width, group5Height));

        // Help and settings are hidden during the tutorial, but quit stays available.
        if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial) {
    		// GET FAQ

    		GUI.color = new Color(thecolor.r, thecolor.g, thecolor.b, thecolor.a * faqButtonAlpha);
    		if (GUI.Button(new Rect(helpXPos, helpYPos, helpWidth, helpHeight), helpContent, helpStyle)) {
    			if (!PanelManager.PanelIsLoaded("Global")) {
                    GUIStateManager.OpenPanelLoadingPanel();
                }
				faqButtonAlpha = 0.25f;
				PanelManager.WhenPanelIsLoaded("Global", () => {
    				GUIStateManager.OpenFAQ();
    				faqButtonAlpha = 1f;
				});
			}
    		GUI.color = thecolor;
			if (!GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(helpXPos, helpYPos + helpHeight + 2f, helpWidth, "Help");

            if (GUI.Button(new Rect(settingsXPos, settingsYPos, settingsWidth, settingsHeight), settingsContent, settingsStyle)) {
                GUIStateManager.OpenAppSettings();
            }
            if (!GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(settingsXPos, settingsYPos + settingsHeight + 2f, settingsWidth, "Settings");
        }

		if (GUI.Button(new Rect(quitXPos, quitYPos, quitWidth, quitHeight), quitContent, quitStyle)) {
			GUIStateManager.QuitApp();
		}
		if (!GUIMasterManager.IsTooltipSetup()) GUIMasterManager.SetupToolTip(quitXPos, quitYPos + quitHeight + 2f, quitWidth - 5f, "Quit");	
		GUIMasterManager.DrawTooltipForGroup();

		GUI.EndGroup();
    }

}

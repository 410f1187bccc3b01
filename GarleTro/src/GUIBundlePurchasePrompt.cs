/*
 * Shows a locked-habitat offer panel that pitches both the single selected habitat and a Pro
 * bundle. _StartDrawingBundlePurchasePrompt fixes the panel rectangle, registers it with the click
 * validator and adds DrawBundlePurchasePrompt to GUIMasterManager.Render.
 * _StopDrawingBundlePurchasePrompt fades the panel and, two seconds later, undoes both
 * registrations and raises GUIBundlePurchasePromptDestroyed. Each LoadedSphereData event starts a
 * coroutine that fills habitatImageTable with one thumbnail per sphere ID, and the draw method
 * reads it for the sphere selected in GUITravelWidget. The two store buttons subscribe one-shot
 * purchase handlers that report metrics and then unsubscribe themselves.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void GUIBundlePurchasePromptDestroyedDelegate();

public class GUIBundlePurchasePrompt : GUIManagerBase {

	#region VARIABLES

	/// <summary>
	/// Set in Awake; the static Start and Stop wrappers call through it, so they need an instance
	/// that has already woken.
	/// </summary>
	private static GUIBundlePurchasePrompt	singleton;

	public GUISkin					GUISkinRef;

	public string					offerInfoTxt = "You can unlock 3 Habitats and get 30 fish for an amazing discount.\nUpgrade to Pro and populate your app with tons of exciting content!";
	
	public GUIBundlePurchasePromptDestroyedDelegate
									GUIBundlePurchasePromptDestroyed;
	
	public float					bgWidth				= 	512;
	public float					bgHeight			= 	360;
	public float					bgXPos				= 	0;
	public float					bgYPos				= 	0;
	/// <summary>
	/// Fixed when drawing starts and reused as the group all elements are placed in and as the
	/// rectangle removed from the click validator at stop.
	/// </summary>
	private Rect					panelRect;
	private GUIStyle				bgStyle;

	public Texture2D				separatorImg		=	null;
	public float					separatorWidth		= 	424;
	public float					separatorHeight		=	6;
	public float					separatorXPos		=	0;
	public float					separatorYPos		=	0;
	
	public Texture2D				storeIcon			= 	null;
	public float					storeIconWidth		=	32;
	public float					storeIconHeight		=	16;
	public float					storeIconXPos		=	0;
	public float					storeIconYPos		=	0;
	
	public float					specialOfferXPos	= 	0;
	public float					specialOfferYPos	=	0;
	public float					specialOfferWidth	= 	210;
	public float					specialOfferHeight	=	28;
	public string					specialOfferTxt		=	"Special Offer!";
	private GUIStyle				titleStyle;
	
	public float					offerInfoXPos		=	0;
	public float					offerInfoYPos		=	0;
	public float					offerInfoWidth		=	0;
	public float					offerInfoHeight		=	56;
	private GUIStyle				offerInfoStyle;
	
	public Texture2D				habitatBorder		= 	null;
	public Texture2D				habitatPic			=	null;
	public float					habitatBorderWidth	= 	200;
	public float					habitatBorderHeight	=	200;
	public float					habitatBorderXPos	= 	20;
	public float					habitatBorderYPos	=	20;
	private ArrayList				allHabitatImages;
	
	public Texture2D				lockIcon			=	null;
	public float					lockIconWidth		= 	176;
	public float					lockIconHeight		=	56;
	public float					lockIconXPos		=	0;
	public float					lockIconYPos		=	0;

	/// <summary>
	/// Static and public; reported as text in the Open and HabitatUnlock metrics.
	/// </summary>
	public static int				habitatID			= -1;
	
	public string					habitatNameTxt		=	"HabitatName";
	public float					habitatNameXPos		=	20;
	public float					habitatNameYPos		=	0;
	public float					habitatNameWidth	= 	264;
	public float					habitatNameHeight	=	24;
	private GUIStyle				subtitleStyle;
	
	public string					habitatInfoTxt		=	"blah blah Girges blah blah\nGirges yadda yaddaaaaaa!\nyadda Girges!...";
	public float					habitatInfoXPos		= 	0;
	public float					habitatInfoYPos		= 	0;
	public float					habitatInfoWidth	= 	242;
	public float					habitatInfoHeight	= 	66;
	
	public float					unlockWidth			= 	176;
	public float					unlockHeight		=	56;
	public float					unlockXPos			=	0;
	public float					unlockYPos			=	0;
	private GUIStyle				unlockStyle;
	
	public float					getProWidth			= 	122;
	public float					getProHeight		=	32;
	public float					getProXPos			=	0;
	public float					getProYPos			=	0;
	private GUIStyle				getProStyle;

	private bool					userChoseGuest;

	/// <summary>
	/// Maps a sphere ID to its thumbnail; filled by LoadHabitatImages and indexed for the selected
	/// sphere on every draw, so that sphere needs an entry before the panel is drawn.
	/// </summary>
	private Dictionary<int, Texture2D>	habitatImageTable;

	#endregion
	
	#region GETTER / SETTER
	
	public static GUIBundlePurchasePrompt Singleton {
		get { return singleton; }
	}
	
	#endregion
	
	#region SETUP

	private void Awake () {
		GUIBundlePurchasePrompt.singleton 	= this;
	}

	private void Start () {
		// Border and title styles come from the shared tutorial skin, the others from this
		// component's own skin.
		bgStyle				= GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle			= GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		subtitleStyle		= GUISkinRef.FindStyle("txt-subtitle");
		offerInfoStyle		= GUISkinRef.FindStyle("txt-offerinfo");
		unlockStyle			= GUISkinRef.FindStyle("unlock");
		getProStyle			= GUISkinRef.FindStyle("getpro");

		clickPromptFader.alpha = 0.0f;
		// Every LoadedSphereData event restarts thumbnail loading for all spheres.
		NetworkManager.Singleton.LoadedSphereData += SetHabitatPic;
	}

	public static void StartDrawingBundlePurchasePrompt () {
		singleton._StartDrawingBundlePurchasePrompt();
	}
	
	public void _StartDrawingBundlePurchasePrompt () {
		// When JSEval returns true for this method's name, the panel is not opened and no metric
		// is sent.
		if(ClientSettingsDataManager.JSEval("_StartDrawingBundlePurchasePrompt")) return;
		
		PelranoLog.Ben("StartDrawingBundlePurchasePrompt - START");

		bgXPos 					= CameraManager.ScreenWidth / 2 - bgWidth / 2;
		// Centres the panel horizontally and places it below the top icon row with a 16-pixel gap.
		bgYPos					= CameraManager.ScreenVOffset + GUITopRow.bigIconHeight + GUITopRow.topRowVerticalBuffer + 16;
		panelRect 				= new Rect(bgXPos, bgYPos, bgWidth, bgHeight);

		// The same panelRect is removed from the validator in the stop method, so it must not
		// change while the panel is open.
		AgentInteractionManager.Singleton.clickValidator.AddArea( new ClickArea(false, 0, panelRect) );
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

		clickPromptFader.alpha 	= 0.0f; 
		clickPromptFader.fadeInTime	= 		1.0f;
		
		// Drawing happens only while this handler is on the render event; the stop method removes
		// it after the fade.
		GUIMasterManager.Render	+= DrawBundlePurchasePrompt;
		Metrics.Report(new string[] {"LockedHabitatPrompt",
			"Open",
			habitatID.ToString()});
	}


	public void SetHabitatPic() {
		StartCoroutine(this.LoadHabitatImages());
	}

	private IEnumerator LoadHabitatImages() {
		// A new table replaces the old one, so while a reload is running, lookups for spheres not
		// yet processed find no entry; a load still running from before writes into it too.
		habitatImageTable = new Dictionary<int, Texture2D>();

		// Spheres are processed in list order and the coroutine yields on each request, so the
		// table fills gradually.
		foreach(SphereData sphere_data in SphereDataManager.sphereData) {
			int current_id = sphere_data.sphereID;
			
			// Cache already has that bundle. Sweet!
			if(habitatImageTable.ContainsKey(current_id)) {
				// Because the table is new for this pass, this only skips a sphere ID that appears
				// again in the list; the first one's image is kept.
				continue;
			}

			string fullImageFilePath	= NetworkManager.apiBaseURL + sphere_data.imageURL;
			Texture2D temp				= null;
			
			// Up to four requests per sphere, stopping at the first that yields a texture; for
			// example two network errors then a success make three requests.
			for(int i = 0; i < 4 && temp == null; ++i) {
				WWW imageBundleRequest = new WWW(fullImageFilePath);
				
				yield return imageBundleRequest;
				
				
				// Each failed attempt is logged with its zero-based attempt index.
				if(NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
					Debug.Log(i + ") GUIBundlePurchasePrompt habitat img load - NETWORK ERROR: " + fullImageFilePath);
				} else {
					temp = imageBundleRequest.texture;
				}
			}
			
			// After four failures the default sphere thumbnail is stored instead, so every
			// processed sphere ID gets an entry.
			if(temp != null) {
				habitatImageTable[current_id] = temp;
			} else {
				habitatImageTable[current_id] = GUIMasterManager.singleton.defaultSphereThumb;
			}
		}
	}

	public static void StopDrawingBundlePurchasePrompt () {
		singleton._StopDrawingBundlePurchasePrompt();
	}

	public void BundlePurchaseFromPrompt() {
		Metrics.Report(new string[] {"LockedHabitatPrompt", "PurchasedBundle"});
		// One-shot handler: it removes itself from ProUpgradeCallback after reporting, matching
		// the subscription made by the Get Pro button.
		JSBridge.ProUpgradeCallback -= BundlePurchaseFromPrompt;
	}

	public void HabitatPurchaseFromPrompt() {
		Metrics.Report(new string[] {"LockedHabitatPrompt",
			"HabitatUnlock",
			habitatID.ToString()});

		// Picks the event to leave by the sphere selected now, which must still be the one
		// selected when the Unlock button subscribed; the whale sphere uses the donation event.
		if(GUITravelWidget.singleton.selectedSphere.ID == (int)SphereIndex.WHALE) {
			JSBridge.WhaleDonationCallback -= HabitatPurchaseFromPrompt;
		} else {
			JSBridge.HabitatPurchaseCallback -= HabitatPurchaseFromPrompt;			
		}
	}
	
	public void _StopDrawingBundlePurchasePrompt () {
		PelranoLog.Ben("TutorialRegister Prompt Panel - STOP");
		
		// The fade starts from fully opaque; the 2-second timeout keeps the panel drawn and its
		// click area registered while it fades.
		clickPromptFader.alpha 		= 1.0f; 
		clickPromptFader.fadeOutTime	= 		1.0f; 
		
		TimingManager.setTimeout(2.0f, delegate() {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea( panelRect );
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			GUIMasterManager.Render	-= DrawBundlePurchasePrompt;
			// Raised only after the render handler and click area have been removed.
			if(GUIBundlePurchasePromptDestroyed != null) {
				GUIBundlePurchasePromptDestroyed();
			}
		});
	}
	
	#endregion
	
	#region DRAWING
	
	private void DrawBundlePurchasePrompt () {
		if(ClientSettingsDataManager.JSEval("DrawBundlePurchasePrompt")) return;
		
		// Layout units for margins and spacing. Every position below is recomputed each frame
		// relative to panelRect, so values set on the public position fields are overwritten and
		// only widths and heights take effect. With the 512 by 360 defaults the separator is at
		// (44, 177), the headline at (151, 217), the 452-wide offer text at (30, 253), the habitat
		// frame at (30, 20), the name at (248, 10), Unlock at (42, 234) and Get Pro at (360, 308).
		float gridWidth 		= 30;
		float gridHeight		= 20;

		// Name and description are re-read every frame, so they follow the current selection in
		// the travel widget.
		habitatNameTxt = GUITravelWidget.singleton.selectedSphere.name;
		habitatInfoTxt = SphereDataManager.GetDescription(GUITravelWidget.singleton.selectedSphere.ID);

		//Dynamic sizing
		separatorXPos 			= bgWidth / 2 - separatorWidth / 2;
		separatorYPos 			= bgHeight / 2 - separatorHeight / 2;

		specialOfferXPos		= bgWidth / 2 - specialOfferWidth / 2;
		specialOfferYPos		= separatorYPos + (gridHeight * 2);
		
		// The store icon sits left of the headline with a gap of a fifth of its width, 151 - 38.4
		// = 112.6 with the defaults, and half its height above the headline's top.
		storeIconXPos			= specialOfferXPos - storeIconWidth * 1.2f;
		storeIconYPos			= specialOfferYPos - storeIconHeight / 2;
		
		offerInfoWidth			= bgWidth - gridWidth * 2;
		offerInfoXPos			= bgWidth / 2 - offerInfoWidth / 2;
		offerInfoYPos			= (float)(specialOfferYPos + gridHeight * 1.8f);
		
		habitatBorderXPos		= gridWidth;
		habitatBorderYPos		= gridHeight;
		
		// Three quarters of the lock's width lie inside the frame's right edge and a quarter of
		// its height above the frame's top: (98, 6) with the defaults.
		lockIconXPos			= habitatBorderXPos + habitatBorderWidth - lockIconWidth * 0.75f;
		lockIconYPos			= habitatBorderYPos - lockIconHeight / 4;
		
		habitatNameXPos			= habitatBorderXPos + habitatBorderWidth + 18;
		habitatNameYPos			= habitatBorderYPos / 2;

		habitatInfoXPos			= habitatNameXPos;
		habitatInfoYPos			= habitatNameYPos + (gridHeight * 2.25f);

		unlockXPos				= habitatBorderXPos + habitatBorderWidth / 2 - unlockWidth / 2;
		unlockYPos				= habitatBorderYPos + habitatBorderHeight + unlockHeight / 4;

		getProXPos				= bgWidth - getProWidth - gridWidth;
		getProYPos				= bgHeight - getProHeight - gridHeight;

		GUI.skin				= GUISkinRef;
		// The fader's alpha tints everything drawn this frame, which produces the fade in and out.
		GUI.color				= new Color(1.0f, 1.0f, 1.0f, clickPromptFader.alpha);
		// Inside the group, coordinates start at the panel's corner. The picture is drawn 4 pixels
		// inside the frame and before it so the border covers its edges, and it falls back to
		// habitatPic when the table entry is null. The lock icon is drawn after both so it sits on
		// top.
		GUI.BeginGroup(panelRect);
		
		//BG (Big blue translucent window)
		GUI.Label( new Rect(0, 0, bgWidth, bgHeight), "", bgStyle);

		//"Special Offer" (headline)
		GUI.Label(new Rect(specialOfferXPos, specialOfferYPos, specialOfferWidth, specialOfferHeight), specialOfferTxt, titleStyle);

		//Draw the habitat pic
		GUI.DrawTexture( new Rect(habitatBorderXPos + 4, habitatBorderYPos + 4, habitatBorderWidth - 8, habitatBorderHeight - 8), habitatImageTable[GUITravelWidget.singleton.selectedSphere.ID] != null ? habitatImageTable[GUITravelWidget.singleton.selectedSphere.ID] : habitatPic);
		
		//Draw the habitat border
		GUI.DrawTexture( new Rect(habitatBorderXPos, habitatBorderYPos, habitatBorderWidth, habitatBorderHeight), habitatBorder);

		//Draw the lock icon over the habitat picture
		GUI.DrawTexture( new Rect(lockIconXPos, lockIconYPos, lockIconWidth, lockIconHeight), lockIcon);

		//Draw the separator
		GUI.DrawTexture( new Rect(separatorXPos, separatorYPos, separatorWidth, separatorHeight), separatorImg);

		// Draw the storeIcon
		GUI.DrawTexture( new Rect(storeIconXPos, storeIconYPos, storeIconWidth, storeIconHeight), storeIcon);

		//Habitat name
		GUI.Label(new Rect(habitatNameXPos, habitatNameYPos, habitatNameWidth, habitatNameHeight), habitatNameTxt, subtitleStyle);

		//"Habitat info"
		GUI.Label(new Rect(habitatInfoXPos, habitatInfoYPos, habitatInfoWidth, habitatInfoHeight), habitatInfoTxt, offerInfoStyle);

		//"You can unlock 3 ..."
		GUI.Label(new Rect(offerInfoXPos, offerInfoYPos, offerInfoWidth, offerInfoHeight), offerInfoTxt, offerInfoStyle);

		//Upgrade To Pro Button
		if(GUI.Button( new Rect(getProXPos, getProYPos, getProWidth, getProHeight), "", getProStyle)) {
			// One click sends the user to the store's upgrade page and closes the bundle panel.
			GUIStateManager.OpenStoreToUpgrade();
			GUIStateManager.CloseBundlePanel();
			Metrics.Report(new string[] {"LockedHabitatPrompt", "OpenBundle"});
			// Removing before adding keeps a single subscription however often the button is
			// pressed; the handler removes itself once the upgrade callback fires.
			JSBridge.ProUpgradeCallback -= BundlePurchaseFromPrompt;
			JSBridge.ProUpgradeCallback += BundlePurchaseFromPrompt;
		}

		//Unlock Button
		if(GUI.Button( new Rect(unlockXPos, unlockYPos, unlockWidth, unlockHeight), "", unlockStyle)) {
			// The whale sphere is unlocked through a donation page and its own callback; every
			// other sphere opens its store item and uses the habitat purchase callback.
			if(GUITravelWidget.singleton.selectedSphere.ID == (int)SphereIndex.WHALE) {
				GUIStateManager.OpenStoreToDonate();
				JSBridge.WhaleDonationCallback -= HabitatPurchaseFromPrompt;
				JSBridge.WhaleDonationCallback += HabitatPurchaseFromPrompt;
			} else {
				GUIStateManager.OpenStoreToSphereItem(GUITravelWidget.singleton.selectedSphere.ID);
				JSBridge.HabitatPurchaseCallback -= HabitatPurchaseFromPrompt;
				JSBridge.HabitatPurchaseCallback += HabitatPurchaseFromPrompt;
			}
			GUIStateManager.CloseBundlePanel();
			Metrics.Report(new string[] {"LockedHabitatPrompt", "OpenStore"});
		}
		
		GUI.EndGroup();
	}

	#endregion
	
}

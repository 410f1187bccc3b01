/*
 * Shows a tutorial store panel that offers three fish variants, each with an image, a price and a
 * buy button, above a row showing the user's credits. _StartDrawingTutorialStorePrompt starts the
 * LoadVariantImages coroutine, which downloads one image per store entry in turn. Once every image
 * has loaded, it calls TutorialStoreLoaded, which centres the panel, claims its screen area from
 * the click validator and hooks DrawTutorialStorePrompt onto GUIMasterManager.Render. Pressing a
 * buy button sends the purchase and calls StopDrawingTutorialStorePrompt, which waits two seconds,
 * then unhooks the draw, releases the click area and textures, and raises
 * GUITutorialStorePromptDestroyed. The list of loaded variants is the state that loading, drawing
 * and teardown share.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void GUITutorialStorePromptDestroyedDelegate();
public delegate void GUITutorialStorePromptForTutorialDestroyedDelegate();

public class GUITutorialStorePrompt : GUIManagerBase 
{ 	
	/// <summary>
	/// Set in Awake to the last instance woken; the static Start and Stop entry points forward to
	/// it.
	/// </summary>
	private static GUITutorialStorePrompt singleton;
	public GUISkin GUISkinRef;
	/// <summary>
	/// Text drawn on the bottom row, just left of the credits icon and count.
	/// </summary>
	public string subtitleTxt = "blahblah";

    public GUITutorialStorePromptDestroyedDelegate GUITutorialStorePromptDestroyed;
    public GUITutorialStorePromptForTutorialDestroyedDelegate GUITutorialStorePromptForTutorialDestroyed;

    /// <summary>
    /// Set on the first buy press so that further presses during the fade-out send no second
    /// purchase; reset each time the store finishes loading.
    /// </summary>
    public bool selectionMade = false;

    #region General
    
    public float bgWidth;
    public float bgHeight;
	public float bgXPos;
	public float bgYPos;
	/// <summary>
	/// Screen rectangle of the panel, fixed in TutorialStoreLoaded; it is both the outer GUI group
	/// and the area added to, and later removed from, the click validator.
	/// </summary>
	private Rect panelRect;
	private GUIStyle bgStyle;
	
	public float titleYPos;
	public float titleWidth; //equal to bgWidth
	public float titleHeight; //must stay the same
	public string titleTxt; 
	private GUIStyle titleStyle;
	
	//item 0
	public float item0Width; //equal to 1/3 of bgWidth
	public float item0Height; //equal to bgHeight
	public float item0XPos;
	public float item0YPos;
	private Rect item0Block;
	
	public Texture2D fish0;
	public float fish0Width;
	public float fish0Height;
	public float fish0XPos;
	public float fish0YPos;
	
	//item 1
	public float item1Width; //equal to 1/3 of bgWidth
	public float item1Height; //equal to bgHeight
	public float item1XPos;
	public float item1YPos;
	private Rect item1Block;
	
	public float fish1Width;
	public float fish1Height;
	public float fish1XPos;
	public float fish1YPos;
	
	//item 2
	public float item2Width; //equal to 1/3 of bgWidth
	public float item2Height; //equal to bgHeight
	public float item2XPos;
	public float item2YPos;
	private Rect item2Block;
	
	public float fish2Width;
	public float fish2Height;
	public float fish2XPos;
	public float fish2YPos;
	
	public float buyWidth; //must stay the same
	public float buyHeight; //must stay the same
	public float buyXPos;
	public float buyYPos;
	private GUIStyle buyStyle;

    public float priceWidth; //must stay the same
	public float priceHeight; //must stay the same
	public float priceXPos;
	public float priceYPos;
	private GUIStyle priceStyle;
	
	public float subtitleXPos;
	public float subtitleYPos;
	public float subtitleWidth;
	public float subtitleHeight;
	private GUIStyle subtitleStyle;

	public Texture2D fillColor;
	
	public float creditsXPos;
	public float creditsYPos;
	public float creditsWidth;
	public float creditsHeight;
	private GUIStyle creditsStyle;
	
	public float creditsImgXPos;
	public float creditsImgYPos;
	public float creditsImgWidth;
	public float creditsImgHeight;
	public Texture2D creditsImg;

    /// <summary>
    /// True while the user's credit count is zero or below; drawing then swaps buy buttons, prices
    /// and the credit count for placeholder text.
    /// </summary>
    private bool isCreditsLoading = false;
    private GUIStyle loadingStyle;

    #endregion

    /// <summary>
    /// One entry per store variant, in the order the store list gives them; drawing reads indexes
    /// 0, 1 and 2, so it needs at least three entries.
    /// </summary>
    private List<VariantImageData> variantImageList = new List<VariantImageData>();

    #region Init
    public static GUITutorialStorePrompt Singleton
    {
        get { return singleton; }
    }

	void Awake () 
	{ 		
		singleton = this;
	}
	
	/// <summary>
	/// Looks up styles once. The border and title styles come from the shared tutorial skin and the
	/// rest from this component's own skin. The fader starts fully transparent, so nothing shows
	/// before the store opens.
	/// </summary>
	void Start () 
	{		
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		priceStyle = GUISkinRef.FindStyle("txt-price");
		buyStyle = GUISkinRef.FindStyle("buy");
		creditsStyle = GUISkinRef.FindStyle("txt-credits");
        loadingStyle = GUISkinRef.FindStyle("txt-loading");
		clickPromptFader.alpha = 0;
	}
    #endregion

    #region Load Variant Images
    /// <summary>
    /// Reads the store list for the current sphere from the first-use data (versions, then default,
    /// then the sphere's name) and downloads the 140x140 image for each variant, one after another.
    /// On any network error it destroys the textures already loaded, empties the list and stops, so
    /// TutorialStoreLoaded is not called and the panel never appears.
    /// </summary>
    IEnumerator LoadVariantImages()
    {
        if (!FUEDataManager.inited)
        {
            Log.Main.Fatal("FUE STORE DATA NOT LOADED");
            yield break;
        }

        Hashtable version = (Hashtable)FUEDataManager.fueData["versions"];
        Hashtable def = (Hashtable)version["default"];
        Hashtable sphere = (Hashtable)def[SphereManager.GetCurrentSphere().ToString()];

        ArrayList store_variants = (ArrayList)sphere["store"];

        foreach (string variant in store_variants)
        {
            int variant_id = DatabaseManager.GetVariantIDFromUrlKey(variant);

            ItemData item_data = DatabaseManager.GetItemDataForVariant(variant_id);

            string fileName = item_data.variantImageURL;
            // The image URL carries a %s size slot; this asks for the 140x140 version.
            fileName = fileName.Replace("%s", "140x140");

            // Only a URL that begins with http, in any letter case, is used as it stands; any
            // other value is treated as a path and appended to apiBaseAssetURL.
            string fullImageFilePath = fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0 ? fileName : NetworkManager.apiBaseAssetURL + fileName;

            Debug.Log("Variant FINAL url = " + fullImageFilePath);
            WWW imageBundleRequest = new WWW(fullImageFilePath);

            // Waits for this download before the next variant starts, so images arrive in store
            // order.
            yield return imageBundleRequest;

            if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath, false))
            {
                Debug.Log("GUITutorialStorePrompt - Variant img load - NETWORK ERROR");
                imageBundleRequest.Dispose();
                foreach (VariantImageData loaded in variantImageList)
                {
                    Destroy(loaded.variantImage);
                }
                variantImageList.Clear();
                yield break;
            }

            VariantImageData vd = new VariantImageData();
            vd.variantID = variant_id;
            vd.price = item_data.purchasePrice;
            // The texture taken here is owned by the list and is destroyed on a later error or
            // when the panel stops.
            vd.variantImage = imageBundleRequest.texture;
            imageBundleRequest.Dispose();
            variantImageList.Add(vd);
        }

        TutorialStoreLoaded();
    }
    #endregion

    #region Start
    /// <summary>
    /// Static entry point; it relies on Awake having set singleton.
    /// </summary>
    public static void StartDrawingTutorialStorePrompt() { singleton._StartDrawingTutorialStorePrompt(); }
	public void _StartDrawingTutorialStorePrompt()
	{
		// When JSEval returns true for this name, the store is not opened.
		if (ClientSettingsDataManager.JSEval("_StartDrawingTutorialStorePrompt")) return;
		
        StartCoroutine(LoadVariantImages());
    }

    void TutorialStoreLoaded()
    {
        PelranoLog.Ben("StartDrawingTutorialStorePrompt - START");
		
		Metrics.Report("Tutorial-FUE1", "TutorialStoreFish", "Shown");
        
		// Centres the panel on screen; for example, a 1024-wide screen and a 600-wide panel give
		// bgXPos 512 - 300 = 212.
		bgXPos = (CameraManager.ScreenWidth/2) - (bgWidth/2);
		bgYPos = (CameraManager.ScreenHeight/2) - (bgHeight/2);
		panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
		// Registers the panel area with the click validator; the stop path removes the same
		// rectangle.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		clickPromptFader.alpha = 0;
		clickPromptFader.fadeInTime = 1.0f;
		selectionMade = false;
	
		// From here on, DrawTutorialStorePrompt runs on every GUI render until the stop path
		// removes it.
		GUIMasterManager.Render += new RenderDelegate(DrawTutorialStorePrompt);	

        GUIStateManager.CloseInfoPanel();
    }
    #endregion

    #region Stop
    public static void StopDrawingTutorialStorePrompt() { singleton._StopDrawingTutorialStorePrompt(); }
	public void _StopDrawingTutorialStorePrompt()
	{
		PelranoLog.Ben("TutorialStore Prompt Panel - STOP");
		
        // Starts the fade-out from full opacity over one second; the two-second delay below lets
        // it finish before the panel is torn down.
        clickPromptFader.alpha = 1.0f;
        clickPromptFader.fadeOutTime = 1.0f;
        TimingManager.setTimeout(2.0f, () =>
        {
            AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
            Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
            // A new delegate with the same target and method compares equal, so this removes the
            // subscription added in TutorialStoreLoaded.
            GUIMasterManager.Render -= new RenderDelegate(DrawTutorialStorePrompt);

            // Destroys the downloaded textures, which the list owns, so they are freed once the
            // panel is gone.
            foreach (VariantImageData vd in variantImageList)
            {
                Destroy(vd.variantImage);
                vd.variantImage = null;
            }
            variantImageList.Clear();
            variantImageList.TrimExcess();

            Metrics.Report("Tutorial-FUE1", "TutorialStoreFish", "Complete");
            // Raised only after the delay, so listeners run once the panel has faded and stopped
            // drawing.
            if (GUITutorialStorePromptDestroyed != null)
            {
                GUITutorialStorePromptDestroyed();
            }
        });
    }
    #endregion

    #region GUI Drawing
    /// <summary>
    /// Runs on every GUI render while subscribed and recomputes the whole layout each time, so
    /// changes to the public sizes take effect at once. Everything is drawn inside the panel group,
    /// with the fader's alpha applied through GUI.color.
    /// </summary>
    private void DrawTutorialStorePrompt()
	{
		// When JSEval returns true for this name, nothing is drawn this render.
		if (ClientSettingsDataManager.JSEval("DrawTutorialStorePrompt")) return;
		
		titleYPos = 20;
		titleWidth = bgWidth;
		
		GUI.skin = GUISkinRef;
		
		GUI.color = new Color(1, 1, 1, clickPromptFader.alpha);
		
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), "", bgStyle);
		
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		
		// Credits of zero or less are treated as not yet loaded.
		if (UserManager.MyUser.credits <= 0)
        {
            isCreditsLoading = true;
        }
		else
        {
            isCreditsLoading = false;
        }

		//item 0
		item0Width = bgWidth/3;
		item0Height = bgHeight;
		item0XPos = 50 + (0 * item0Width);
		item0YPos = 0;
		item0Block = new Rect(item0XPos, item0YPos, item0Width, item0Height);
		// Centres the fish across the column and puts two thirds of its height above the column's
		// middle; column height 400 and fish height 150 give fish0YPos 200 - 100 = 100. The buy
		// button top is then half its own height below the fish: 100 + 150 + 20 = 270 for a
		// 40-high button.
		fish0XPos = (item0Width/2) - (fish0Width/2);
		fish0YPos = (item0Height/2) - ((2*fish0Height)/3);
		buyXPos = (item0Width/2) - (buyWidth/2);
		buyYPos = fish0YPos + fish0Height + (buyHeight/2);
		// The price position is computed only here and reused by the other two columns; it sits 20
		// right of the buy button's left edge, on the same top line.
		priceXPos = buyXPos + 20;
		priceYPos = buyYPos;
		
		GUI.BeginGroup(item0Block);
			// Falls back to the default fish picture when the download gave no texture.
			GUI.DrawTexture(new Rect(fish0XPos, fish0YPos, fish0Width, fish0Height), ((variantImageList[0].variantImage != null) ? variantImageList[0].variantImage : GUIMasterManager.singleton.defaultFishImage));

            if (!isCreditsLoading)
            {
				if (GUI.Button(new Rect (buyXPos, buyYPos, buyWidth, buyHeight), "", buyStyle))
				{
					// A second press before teardown only closes both open groups and leaves this
					// frame's drawing, since every BeginGroup needs its EndGroup.
					if (selectionMade)
					{
						GUI.EndGroup();
						GUI.EndGroup();
						return;
					}
			
					selectionMade = true;

                    NetworkManager.Singleton.PurchaseCritter(variantImageList[0].variantID, 1);
					Metrics.Report("Tutorial-FUE1", "TutorialStoreFish", "Purchase ID" + variantImageList[0].variantID.ToString());
                    // The chosen variant is passed to the invite and register prompts only when
                    // its image loaded.
                    if (variantImageList[0].variantImage != null)
					{
						PelranoLog.Ben("TUTORIALSTORE - PURCHASE VARIANT #1!!");
						GUITutorialInvitePrompt.Singleton.SetInviteFishPic(variantImageList[0].variantID);
                        GUITutorialRegisterPrompt.Singleton.SetFishPic(variantImageList[0].variantID);
                    }
					
					// The purchase is sent at once, and the panel keeps drawing until the
					// two-second teardown.
					StopDrawingTutorialStorePrompt();
				}
                
                GUI.Label(new Rect (priceXPos, priceYPos, priceWidth, priceHeight), variantImageList[0].price.ToString(), priceStyle);
            }
            else
            {
                // While credits read as loading, the buy slot is drawn as a plain label that
                // cannot be pressed, with a placeholder placed 50 right of the price position.
                GUI.Label(new Rect(buyXPos, buyYPos, buyWidth, buyHeight), "", buyStyle);
                GUI.Label(new Rect(priceXPos + 50, priceYPos, priceWidth, priceHeight), "...", loadingStyle);
                
            }
		GUI.EndGroup();
		
		//item 1
		item1Width = bgWidth/3;
		item1Height = bgHeight;
		item1XPos = (1 * item1Width);
		item1YPos = 0;
		item1Block = new Rect(item1XPos, item1YPos, item1Width, item1Height);
		fish1XPos = (item1Width/2) - (fish1Width/2);
		fish1YPos = (item1Height/2) - ((2*fish1Height)/3);
		buyXPos = (item1Width/2) - (buyWidth/2);
		buyYPos = fish1YPos + fish1Height + (buyHeight/2);
		GUI.BeginGroup(item1Block);
			GUI.DrawTexture(new Rect(fish1XPos, fish1YPos, fish1Width, fish1Height), ((variantImageList[1].variantImage != null) ? variantImageList[1].variantImage : GUIMasterManager.singleton.defaultFishImage));

            if (!isCreditsLoading)
            {
				if (GUI.Button(new Rect (buyXPos, buyYPos, buyWidth, buyHeight), "", buyStyle))
				{
					if (selectionMade)
					{
						GUI.EndGroup();
						GUI.EndGroup();
						return;
					}
			
					selectionMade = true;

                    NetworkManager.Singleton.PurchaseCritter(variantImageList[1].variantID, 1);
					Metrics.Report("Tutorial-FUE1", "TutorialStoreFish", "Purchase ID" + variantImageList[1].variantID.ToString());
                    if (variantImageList[1].variantImage != null)
					{
						PelranoLog.Ben("TUTORIALSTORE - PURCHASE VARIANT #2!!");
						GUITutorialInvitePrompt.Singleton.SetInviteFishPic(variantImageList[1].variantID);
                        GUITutorialRegisterPrompt.Singleton.SetFishPic(variantImageList[1].variantID);
                    }
					
					StopDrawingTutorialStorePrompt();
				}	
				
                GUI.Label(new Rect (priceXPos, priceYPos, priceWidth, priceHeight), variantImageList[1].price.ToString(), priceStyle);
                
            }
            else
            {
                GUI.Label(new Rect(buyXPos, buyYPos, buyWidth, buyHeight), "", buyStyle);
                GUI.Label(new Rect(priceXPos + 50, priceYPos, priceWidth, priceHeight), "...", loadingStyle);
                
            }
		GUI.EndGroup();
		
		//item 2
		item2Width = bgWidth/3;
		item2Height = bgHeight;
		// Third column, shifted 50 left; a bgWidth of 600 gives item2XPos -50 + 400 = 350.
		item2XPos = -50 + (2 * item2Width);
		item2YPos = 0;
		item2Block = new Rect(item2XPos, item2YPos, item2Width, item2Height);
		fish2XPos = (item2Width/2) - (fish2Width/2);
		fish2YPos = (item2Height/2) - ((2*fish2Height)/3);
		buyXPos = (item2Width/2) - (buyWidth/2);
		buyYPos = fish2YPos + fish2Height + (buyHeight/2);
		GUI.BeginGroup(item2Block);
			GUI.DrawTexture(new Rect(fish2XPos, fish2YPos, fish2Width, fish2Height), ((variantImageList[2].variantImage != null) ? variantImageList[2].variantImage : GUIMasterManager.singleton.defaultFishImage));

            if (!isCreditsLoading)
            {
				if (GUI.Button(new Rect (buyXPos, buyYPos, buyWidth, buyHeight), "", buyStyle))
				{
					if (selectionMade)
					{
						GUI.EndGroup();
						GUI.EndGroup();
						return;
					}
			
					selectionMade = true;

                    NetworkManager.Singleton.PurchaseCritter(variantImageList[2].variantID, 1);
					Metrics.Report("Tutorial-FUE1", "TutorialStoreFish", "Purchase ID" + variantImageList[2].variantID.ToString());
                    if (variantImageList[2].variantImage != null)
					{
						PelranoLog.Ben("TUTORIALSTORE - PURCHASE VARIANT #3!!");
						GUITutorialInvitePrompt.Singleton.SetInviteFishPic(variantImageList[2].variantID);
                        GUITutorialRegisterPrompt.Singleton.SetFishPic(variantImageList[2].variantID);
                    }
					
					StopDrawingTutorialStorePrompt();
				}
				
                GUI.Label(new Rect (priceXPos, priceYPos, priceWidth, priceHeight), variantImageList[2].price.ToString(), priceStyle);
                
            }
            else
            {
                GUI.Label(new Rect(buyXPos, buyYPos, buyWidth, buyHeight), "", buyStyle);
                GUI.Label(new Rect(priceXPos + 50, priceYPos, priceWidth, priceHeight), "...", loadingStyle);
            }
		GUI.EndGroup();
		
		//subtitle
		subtitleXPos = ((bgWidth/2) - (subtitleWidth/2)) - 35;
		subtitleYPos = bgHeight - subtitleHeight - 10;
		creditsImgXPos = subtitleXPos + subtitleWidth + 5;
		creditsImgYPos = subtitleYPos + (subtitleHeight/2) - (creditsImgHeight/2);
		creditsXPos = creditsImgXPos + creditsImgWidth + 5;
		creditsYPos = creditsImgYPos + (creditsImgHeight/2) - (creditsHeight/2);
	 
		
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);
		
		GUI.DrawTexture(new Rect(creditsImgXPos, creditsImgYPos, creditsImgWidth, creditsImgHeight), creditsImg);

        if (!isCreditsLoading)
        {
            GUI.Label(new Rect(creditsXPos, creditsYPos, creditsWidth, creditsHeight), UserManager.MyUser.credits.ToString(), creditsStyle);
        }
        else
        {
            // The loading text gets 50 more width than the credit count's box.
            GUI.Label(new Rect(creditsXPos, creditsYPos, creditsWidth + 50, creditsHeight), "Loading...", loadingStyle);
        }
		
		// Closes the panel group opened near the start of this method.
		GUI.EndGroup();
	}
    #endregion
}

/*
 * Shows a centered, fading tutorial prompt with a fish picture framed by an overlay image, a guest
 * button and an OK button. Start hides the fader, and _StartDrawingTutorialRegisterPrompt
 * registers the panel as a click area, resets choiceMade and hooks DrawTutorialRegisterPrompt into
 * GUIMasterManager.Render. SetFishPic downloads a variant's picture independently of showing. The
 * first button click records the choice and starts the stop. Two seconds later the click area and
 * render hook are removed, the destroyed event is raised, and then either the guest-chosen or the
 * signup-chosen event follows.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void GUITutorialRegisterPromptDestroyedDelegate();
public delegate void GUITutorialRegisterPromptForTutorialDestroyedDelegate();
public delegate void GUITutorialRegisterPromptGuestChosenDelegate();
public delegate void GUITutorialRegisterPromptSignupChosenDelegate();

public class GUITutorialRegisterPrompt : GUIManagerBase
{
	private static GUITutorialRegisterPrompt singleton;
	// don't use `singleton` directly, use `Singleton` if you need it
	public static GUITutorialRegisterPrompt Singleton
	{
		get { return singleton; }
	}

	void Awake()
	{
		singleton = this;
	}

	public GUISkin GUISkinRef;

	public GUITutorialRegisterPromptDestroyedDelegate GUITutorialRegisterPromptDestroyed;
	public GUITutorialRegisterPromptForTutorialDestroyedDelegate GUITutorialRegisterPromptForTutorialDestroyed;
	public GUITutorialRegisterPromptGuestChosenDelegate GUITutorialRegisterPromptGuestChosen;
	public GUITutorialRegisterPromptSignupChosenDelegate GUITutorialRegisterPromptSignupChosen;

	public string subtitleTxt = "blahblah";

	public float bgWidth;
	public float bgHeight;
	
	public float bgXPos;
	public float bgYPos;
	
	private Rect panelRect;
	private GUIStyle bgStyle;
	
	public float titleYPos;
	public float titleWidth;
	public float titleHeight;
	public string titleTxt;
	private GUIStyle titleStyle;

	public Texture2D image;
	public Texture2D fishPic;
	public int fishVarID;
	public float imageWidth;
	public float imageHeight;
	public float imageXPos;
	public float imageYPos;

	public float subtitleXPos;
	public float subtitleYPos;
	public float subtitleWidth;
	public float subtitleHeight;
	private GUIStyle subtitleStyle;	
	
	public float okWidth;
	public float okHeight;
	public float okXPos;
	public float okYPos;
	private GUIStyle okStyle;
	
	public float nothanksWidth;
	public float nothanksHeight;
	public float nothanksXPos;
	public float nothanksYPos;
	private GUIStyle nothanksStyle;

	/// <summary>
	/// Set by whichever button was clicked and read by the stop timeout to pick the choice event.
	/// </summary>
	private bool userChoseGuest;

	/// <summary>
	/// Set by the first button click and cleared on each start, so one showing triggers one stop.
	/// </summary>
	private bool choiceMade;

	private new void Start()
	{
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");

		okStyle = GUISkinRef.FindStyle("ok");
		nothanksStyle = GUISkinRef.FindStyle("nothanks");

		clickPromptFader.alpha = 0f;
	}
	
	public static void StartDrawingTutorialRegisterPrompt()
	{
		singleton._StartDrawingTutorialRegisterPrompt();
	}
	
	public void _StartDrawingTutorialRegisterPrompt()
	{
		if (ClientSettingsDataManager.JSEval("_StartDrawingTutorialRegisterPrompt"))
		{
			return;
		}

		PelranoLog.Ben("StartDrawingTutorialRegisterPrompt - START");
		Metrics.Report("Tutorial-FUE1", "TutorialRegisterFish", "Shown");
		
		bgXPos = CameraManager.ScreenWidth / 2 - bgWidth / 2;
		bgYPos = CameraManager.ScreenHeight / 2 - bgHeight / 2;
		
		panelRect = new Rect( bgXPos, bgYPos, bgWidth, bgHeight );
		
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator);
		
		clickPromptFader.alpha = 0f;
		clickPromptFader.fadeInTime = 1f;
		choiceMade = false;
		
		GUIMasterManager.Render += DrawTutorialRegisterPrompt;
	}

	/// <summary>
	/// fishPic keeps its previous texture until the new download succeeds, and stays as it was on
	/// failure.
	/// </summary>
	public void SetFishPic(int var_id)
	{
		fishVarID = var_id;
		StartCoroutine(LoadFishImage());
	}

	private IEnumerator LoadFishImage()
	{
		// Takes the image URL template from the database's item data for fishVarID.
		ItemData item_data = DatabaseManager.GetItemDataForVariant(fishVarID);

		string fileName = item_data.variantImageURL;
		
		// %s becomes 140x140; URLs starting with http are kept, others get the base asset URL
		// prepended.
		fileName = fileName.Replace("%s", "140x140");
		
		string fullImageFilePath = fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0 ? fileName : NetworkManager.apiBaseAssetURL + fileName;
		
		Debug.Log("Variant FINAL url = "+ fullImageFilePath);

		WWW imageBundleRequest = new WWW( fullImageFilePath );
		
		yield return imageBundleRequest;
		
		if( NetworkManager.Singleton.NetworkError( imageBundleRequest.error, fullImageFilePath ) )
		{
			Debug.Log("GUITutorialStorePrompt - Variant img load - NETWORK ERROR");
			imageBundleRequest.Dispose();
			yield break;
		}
		fishPic = imageBundleRequest.texture;
		imageBundleRequest.Dispose();
	}
	
	public static void StopDrawingTutorialRegisterPrompt()
	{
		singleton._StopDrawingTutorialRegisterPrompt();
	}
	
	/// <summary>
	/// Fades out over one second and tears down after two; repeat calls from the draw method are
	/// stopped by choiceMade.
	/// </summary>
	public void _StopDrawingTutorialRegisterPrompt()
	{
		PelranoLog.Ben("TutorialRegister Prompt Panel - STOP");
		
		clickPromptFader.alpha = 1f;
		clickPromptFader.fadeOutTime = 1f;
		
		TimingManager.setTimeout(2f, (System.Action)delegate
		{
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator);
			
			GUIMasterManager.Render -= DrawTutorialRegisterPrompt;


			if(GUITutorialRegisterPromptDestroyed != null){
				GUITutorialRegisterPromptDestroyed();
			}

			// Raised after the destroyed event, so listeners see the prompt gone before learning
			// the choice.
			if(userChoseGuest)
			{
				if(GUITutorialRegisterPromptGuestChosen != null){
					GUITutorialRegisterPromptGuestChosen();
				}
			}
			else
			{
				if(GUITutorialRegisterPromptSignupChosen != null){
					GUITutorialRegisterPromptSignupChosen();
				}
			}
		});
	}
	
	private void DrawTutorialRegisterPrompt()
	{
		if (ClientSettingsDataManager.JSEval("DrawTutorialRegisterPrompt"))
		{
			return;
		}

		// Centers the fish image and subtitle as one row with a 30-pixel gap: bgWidth 500,
		// imageWidth 140 and subtitleWidth 200 give imageXPos 250 - 185 = 65 and subtitleXPos 65 +
		// 140 + 30 = 235.
		titleYPos = 20;
		titleWidth = bgWidth;
		
		imageXPos = bgWidth / 2 - (imageWidth + 30 + subtitleWidth) / 2;
		imageYPos = bgHeight / 2 - imageHeight / 2;

		subtitleXPos = imageXPos + imageWidth + 30; 
		subtitleYPos = imageYPos;
		
		okXPos = bgWidth - okWidth - 20;
		okYPos = bgHeight - okHeight - 20;
		
		nothanksXPos = 20;
		nothanksYPos = bgHeight - nothanksHeight - 20;
		
		GUI.skin = GUISkinRef;
		GUI.color = new Color 
			(
				1f,
				1f,
				1f,
				clickPromptFader.alpha
				);
		
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0,0,bgWidth,bgHeight),string.Empty,bgStyle);
		GUI.Label(new Rect(0,titleYPos,titleWidth,titleHeight),titleTxt,titleStyle);

		// The fish picture is inset 4 pixels on every side and drawn before image, so image frames
		// it; the default fish image stands in until a download succeeds.
		GUI.DrawTexture(new Rect(imageXPos+4, imageYPos+4, imageWidth-8, imageHeight-8), fishPic != null ? fishPic : GUIMasterManager.singleton.defaultFishImage);
		GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);

		// Each button reports its metric, records the choice and starts the stop; choiceMade
		// ignores any later click.
		if(GUI.Button(new Rect(nothanksXPos, nothanksYPos, nothanksWidth, nothanksHeight),string.Empty, nothanksStyle) && !choiceMade)
		{
			choiceMade = true;
			Metrics.Report("Tutorial-FUE1", "TutorialRegisterFish", "Guest");
			userChoseGuest = true;
			StopDrawingTutorialRegisterPrompt();;
		}
		
		if(GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight),string.Empty, okStyle) && !choiceMade)
		{
			choiceMade = true;
			Metrics.Report("Tutorial-FUE1", "TutorialRegisterFish", "Next");

			userChoseGuest = false;
			StopDrawingTutorialRegisterPrompt();;
		}
		
		GUI.EndGroup();
	}
}

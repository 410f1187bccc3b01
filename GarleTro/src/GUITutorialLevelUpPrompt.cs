/*
 * Shows a centered, fading prompt to guest players when GUIPersonalPanel raises its LevelUp event,
 * offering a sign-up button and a decline button. Start looks up the styles, subscribes the static
 * StartDrawingTutorialLevelUpPrompt to level-ups and LoadInviteRewards to
 * NetworkManager.LoadedAPI, and OnDestroy removes both. Starting registers a click area and adds
 * DrawTutorialLevelUpPrompt to GUIMasterManager.Render. Stopping fades the panel out and, two
 * seconds later, removes both and raises GUITutorialLevelUpPromptDestroyed. isDrawing and
 * isStopping keep each phase from running twice, and the invite-reward fetch can replace the
 * panel's picture with a downloaded item image once it arrives.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void GUITutorialLevelUpPromptDestroyedDelegate();
public delegate void GUITutorialLevelUpPromptForTutorialDestroyedDelegate();
/// <summary>
/// Called when the sign-up button is clicked, before the metric is reported and the prompt starts
/// stopping.
/// </summary>
public delegate void SignUpDelegate();

public class GUITutorialLevelUpPrompt : GUIManagerBase
{
	/// <summary>
	/// Set in Awake to the latest instance; every static entry point goes through it, so they need
	/// an awakened instance.
	/// </summary>
	private static GUITutorialLevelUpPrompt singleton;
	// don't use `singleton` directly, use `Singleton` if you need it
	public static GUITutorialLevelUpPrompt Singleton
	{
		get { return singleton; }
	}
	
	void Awake()
	{
		singleton = this;
	}
	
	public SignUpDelegate SignUp;
	
	public GUISkin GUISkinRef;

	public GUITutorialLevelUpPromptDestroyedDelegate GUITutorialLevelUpPromptDestroyed;
	public GUITutorialLevelUpPromptForTutorialDestroyedDelegate GUITutorialLevelUpPromptForTutorialDestroyed;

	public string subtitleTxt = "blahblah";

	public float bgWidth;
	public float bgHeight;
	
	public float bgXPos;
	public float bgYPos;
	
	/// <summary>
	/// Computed on each start and used both as the GUI group for drawing and as the area added to,
	/// and later removed from, the click validator, so it has to stay the same between start and
	/// the stop timeout.
	/// </summary>
	private Rect panelRect;
	private GUIStyle bgStyle;
	
	public float titleYPos;
	public float titleWidth;
	public float titleHeight;
	public string titleTxt;
	private GUIStyle titleStyle;
	
	public float subtitleXPos;
	public float subtitleYPos;
	public float subtitleOffset;
	public float subtitleWidth;
	public float subtitleHeight;
	private GUIStyle subtitleStyle;
	
	public float textLinesXPos;
	public float textLinesYPos;
	public string textLine1;
	public string textLine2;
	public string textLine3;
	public string textLine4;
	public float textLinesBelowSubtitle;
	public float textLinesOffest;
	public float textLinesSpacing;
	
	private GUIStyle linesStyle;
	
	public Texture2D bulletImage;
	public float bulletWidth;
	public float bulletHeight;
	public float bulletOffset;

	public Texture2D image;
	public float imageXPos;
	public float imageYPos;
	public float imageWidth;
	public float imageHeight;
	/// <summary>
	/// Entry taken from the invite-rewards response; once its image coroutine runs it also holds a
	/// variantImg key, null until the download succeeds, which the draw method prefers over image.
	/// </summary>
	private Hashtable inviteReward;
	
	public float signupWidth;
	public float signupHeight;
	public float signupXPos;
	public float signupYPos;
	private GUIStyle signupStyle;
	
	public float nothanksWidth;
	public float nothanksHeight;
	public float nothanksXPos;
	public float nothanksYPos;
	private GUIStyle nothanksStyle;

	/// <summary>
	/// True from a successful start until the stop timeout fires; blocks a second start.
	/// </summary>
	private bool isDrawing;
	/// <summary>
	/// True while the fade-out is pending; blocks repeated stops and the sign-up button.
	/// </summary>
	private bool isStopping;
	
	/// <summary>
	/// Hides the fader before any start and hooks the two events that OnDestroy unhooks; the border
	/// and title styles come from GUIGraffitiManager's tutorial skin, the rest from GUISkinRef.
	/// </summary>
	private new void Start()
	{
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		linesStyle = GUISkinRef.FindStyle("txt-lines");
		
		signupStyle = GUISkinRef.FindStyle("signup");
		nothanksStyle = GUISkinRef.FindStyle("nothanks");

		levelUpPromptFader.alpha = 0f;

		GUIPersonalPanel.Singleton.LevelUp += StartDrawingTutorialLevelUpPrompt;

		NetworkManager.LoadedAPI += LoadInviteRewards;
	}

	void OnDestroy()
	{
		GUIPersonalPanel.Singleton.LevelUp -= StartDrawingTutorialLevelUpPrompt;
		NetworkManager.LoadedAPI -= LoadInviteRewards;
	}

	/// <summary>
	/// Level passed to the last StartDrawingTutorialLevelUpPrompt call, -1 before any; used only in
	/// the metric labels.
	/// </summary>
	static int playerLevel = -1;
	/// <summary>
	/// Closes other floating and webview UI and records the level even when the instance then
	/// declines to show the prompt.
	/// </summary>
	public static void StartDrawingTutorialLevelUpPrompt(int level)
	{
		GUIStateManager.CloseAllFloatingAndWebviewUI();

		playerLevel = level;
		
		singleton._StartDrawingTutorialLevelUpPrompt();
	}
	
	public void _StartDrawingTutorialLevelUpPrompt()
	{
		// Returns without showing when JSEval is true for this method's name, when the user is not
		// a guest, or when the prompt is already up.
		if (ClientSettingsDataManager.JSEval("_StartDrawingTutorialLevelUpPrompt"))
		{
			return;
		}

		if (UserManager.MyUser.isGuest == false)
		{
			return;
		}

		if (isDrawing)
		{
			return;
		}
		isDrawing = true;

		Metrics.Report("GuestLevelUpPrompt", "Shown", "Level: " + playerLevel);
		
		// Centers the panel: a 1024x768 screen and a 400x300 background give bgXPos 512 - 200 =
		// 312 and bgYPos 384 - 150 = 234.
		bgXPos = CameraManager.ScreenWidth / 2 - bgWidth / 2;
		bgYPos = CameraManager.ScreenHeight / 2 - bgHeight / 2;
		
		panelRect = new Rect( bgXPos, bgYPos, bgWidth, bgHeight );
		
		// The stop timeout removes this same rectangle, which is why it is kept in panelRect.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator);
		
		// Starts the fade-in from fully transparent over one second.
		levelUpPromptFader.alpha = 0f;
		levelUpPromptFader.fadeInTime = 1f;
		
		// Only one Render subscription is added while the prompt is up; further level-ups are
		// ignored until the stop completes.
		GUIMasterManager.Render += DrawTutorialLevelUpPrompt;
	}
	
	public static void StopDrawingTutorialLevelUpPrompt()
	{
		singleton._StopDrawingTutorialLevelUpPrompt();
	}
	
	/// <summary>
	/// After logging, calls made while a stop is pending return early, so only one teardown timeout
	/// is scheduled.
	/// </summary>
	public void _StopDrawingTutorialLevelUpPrompt()
	{
		PelranoLog.Ben("TutorialLevelUp Prompt Panel - STOP");

		if (isStopping)
		{
			return;
		}
		isStopping = true;
		
		levelUpPromptFader.alpha = 1f;
		levelUpPromptFader.fadeOutTime = 1f;
		
		// The two-second delay outlasts the one-second fade, so the panel keeps drawing at falling
		// alpha until it is unhooked, and the flags are reset only then.
		TimingManager.setTimeout(2f, (System.Action)delegate
		{
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator);
			
			GUIMasterManager.Render -= DrawTutorialLevelUpPrompt;
			isDrawing = false;
			isStopping = false;
			if(GUITutorialLevelUpPromptDestroyed != null){
				GUITutorialLevelUpPromptDestroyed();
			}
		});
	}
	
	/// <summary>
	/// Runs on each Render call while shown; it recomputes the layout from the size fields each
	/// time and draws inside a group at panelRect, so every position below is relative to the
	/// panel.
	/// </summary>
	private void DrawTutorialLevelUpPrompt()
	{
		if (ClientSettingsDataManager.JSEval("DrawTutorialLevelUpPrompt"))
		{
			return;
		}

		titleWidth = bgWidth;
		// Example: titleYPos 20, titleHeight 40 and subtitleOffset 10 give subtitleYPos 70, and
		// textLinesBelowSubtitle 30 then puts the first text line at 100.
		subtitleYPos = titleHeight + titleYPos + subtitleOffset;
		subtitleWidth = bgWidth * 0.5f;
		textLinesXPos = subtitleXPos + textLinesOffest;
		textLinesYPos = subtitleYPos + textLinesBelowSubtitle;

		// Sign-up sits 20 pixels in from the bottom-right corner and no-thanks 20 in from the
		// bottom-left; bgWidth 400 and signupWidth 120 give signupXPos 260.
		signupXPos = bgWidth - signupWidth - 20;
		signupYPos = bgHeight - signupHeight - 20;
		
		nothanksXPos = 20;
		nothanksYPos = bgHeight - nothanksHeight - 20;

		// Bullets sit bulletOffset left of the text column, and the four lines are
		// textLinesSpacing apart: line1 at 100 with spacing 25 gives 100, 125, 150, 175.
		float bulletXPos = textLinesXPos - bulletOffset;
		float line1 = textLinesYPos;
		float line2 = line1 + textLinesSpacing;
		float line3 = line2 + textLinesSpacing;
		float line4 = line3 + textLinesSpacing;		
		
		GUI.skin = GUISkinRef;
		// Alpha follows the fader, so the whole panel fades in and out together.
		GUI.color = new Color 
			(
				1f,
				1f,
				1f,
				levelUpPromptFader.alpha
				);
		
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0,0,bgWidth,bgHeight),string.Empty,bgStyle);
		GUI.Label(new Rect(0,titleYPos,titleWidth,titleHeight),titleTxt,titleStyle);
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);
		// Falls back to image while no reward has loaded or its download is pending or failed.
		GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), inviteReward != null && inviteReward["variantImg"] != null ? (Texture2D)inviteReward["variantImg"] : image);
		
		GUI.Label(new Rect(textLinesXPos, line1, subtitleWidth, subtitleHeight), textLine1, linesStyle);
		// A bullet is drawn only for a non-empty line; the label itself is drawn either way.
		if (textLine1 != string.Empty)
		{
			GUI.DrawTexture(new Rect(bulletXPos, line1 + (subtitleHeight / 2), bulletWidth, bulletHeight), bulletImage);
		}
		GUI.Label(new Rect(textLinesXPos, line2, subtitleWidth, subtitleHeight), textLine2, linesStyle);
		if (textLine2 != string.Empty)
		{
			GUI.DrawTexture(new Rect(bulletXPos, line2 + (subtitleHeight / 2), bulletWidth, bulletHeight), bulletImage);
		}
		GUI.Label(new Rect(textLinesXPos, line3, subtitleWidth, subtitleHeight), textLine3, linesStyle);
		if (textLine3 != string.Empty)
		{
			GUI.DrawTexture(new Rect(bulletXPos, line3 + (subtitleHeight / 2), bulletWidth, bulletHeight), bulletImage);
		}
		GUI.Label(new Rect(textLinesXPos, line4, subtitleWidth, subtitleHeight), textLine4, linesStyle);
		if (textLine4 != string.Empty)
		{
			GUI.DrawTexture(new Rect(bulletXPos, line4 + (subtitleHeight / 2), bulletWidth, bulletHeight), bulletImage);
		}
		
		if(GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight),string.Empty, signupStyle) && !isStopping)
		{
            SignUp();
			Metrics.Report("GuestLevelUpPrompt", "RegisterStart", "Level: " + playerLevel);

			StopDrawingTutorialLevelUpPrompt();
			// Subscribed after a sign-up click, and RegisterComplete unsubscribes it; clicks during
			// the fade-out are ignored.
			MessageManager.Singleton.NewAccountLoginComplete += RegisterComplete;
		}
		
		// This button is not gated on isStopping: a click during the fade-out still reports the
		// Guest metric, while the stop call returns early.
		if(GUI.Button(new Rect(nothanksXPos, nothanksYPos, nothanksWidth, nothanksHeight),string.Empty, nothanksStyle))
		{
			Metrics.Report("GuestLevelUpPrompt", "Guest", "Level: " + playerLevel);

			StopDrawingTutorialLevelUpPrompt();
		}
		
		GUI.EndGroup();
	}

	/// <summary>
	/// Runs on each NetworkManager.LoadedAPI event; a network error or an empty response leaves any
	/// earlier inviteReward in place.
	/// </summary>
	public void LoadInviteRewards() {
		HTTP.Request invites_request = new HTTP.Request( "get", NetworkManager.GetAPIURL("inviteRewards", null, null, null));

		// now we connect to the server using HTTP.Request().Send();
		// as part of this, we pass our brand new HTTP.Request, invites_request and a function
		// that we will call later when our HTTP.Request gets a response back from the server.
		
		invites_request.Send((request) =>
		                    {			
			if( NetworkManager.Singleton.NetworkError( request ) )
			{
				//FAIL
				return;
			}
			
			ArrayList response = request.response.Array;
			if( response == null || response.Count == 0 )
			{
				Debug.LogWarning( "Could not parse global invite rewards!" );
				return;
			}

			// Only the first reward in the response is used.
			inviteReward = (Hashtable)response[0];

			StartCoroutine(LoadInviteRewardVariantImages());
		});

	}

	/// <summary>
	/// Polls every 0.1 seconds until the database holds the reward's item variant, then downloads
	/// its image and stores it under variantImg; Hashtable.Add throws if the entry already has that
	/// key.
	/// </summary>
	private IEnumerator LoadInviteRewardVariantImages()
	{
		//Wait until the database is ready
		while (!DatabaseManager.IsItemLocalForVariant((int)inviteReward["itemvariantid"]))
		{
			yield return new WaitForSeconds(0.1f);
		}

		inviteReward.Add("variantImg", null);

		string fileName = DatabaseManager.GetVariantImageURL((int)inviteReward["itemvariantid"]);

		// Fills the size placeholder in the URL template, so a template such as item_%s.png
		// becomes item_140x140.png.
		fileName = fileName.Replace("%s", "140x140");
		
		// URLs that already start with http, in any letter case, are used as they are; others get
		// the API asset base prepended.
		string fullImageFilePath = fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0 ? fileName : NetworkManager.apiBaseAssetURL + fileName;

		WWW imageBundleRequest = new WWW( fullImageFilePath );
		yield return imageBundleRequest;
		
		if( NetworkManager.Singleton.NetworkError( imageBundleRequest.error, fullImageFilePath ) )
		{
			PelranoLog.Ben("GUILevelUpPrompt - inviteReward Variant img load - NETWORK ERROR");
			// A failed download leaves variantImg null, so the prompt keeps showing image.
			inviteReward["variantImg"] = null;
			yield break;
		}
		Texture2D img = imageBundleRequest.texture;
		inviteReward["variantImg"] = img;
	}

	/// <summary>
	/// Show and Hide only set the fader's alpha; the render hook and click area are left as they
	/// are.
	/// </summary>
	public static void Show()
	{
		singleton._Show();
	}

	public static void Hide()
	{
		singleton._Hide();
	}

	public void _Show()
	{
		levelUpPromptFader.alpha= 1f;
	}

	public void _Hide()
	{
		levelUpPromptFader.alpha= 0f;
	}

	/// <summary>
	/// Reports the success metric with the level stored at the last start.
	/// </summary>
	public void RegisterComplete()
	{
		Metrics.Report("GuestLevelUpPrompt", "RegisterSuccess", "Level: " + playerLevel);

		MessageManager.Singleton.NewAccountLoginComplete -= RegisterComplete;
	}
}

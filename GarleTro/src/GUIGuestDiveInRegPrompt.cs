/*
 * Shows a centred, fading prompt to guest users that offers two choices: keep playing as a guest
 * or sign up. Setup either runs at once or waits for the first dive-in event. When the prompt
 * starts, it registers its panel as a click area, hooks a draw callback onto the master render
 * event and reports a start metric. Either button, a remote opt-out or an active tutorial starts
 * one delayed stop. The stop unhooks drawing, removes the click area, reports which choice was
 * made and raises the destroyed event.
 */
using UnityEngine;

public delegate void GUIGuestDiveInRegPromptDestroyedDelegate();
public class GUIGuestDiveInRegPrompt : GUIManagerBase
{
	#region Singleton Pattern
	private static GUIGuestDiveInRegPrompt singleton;

	public static GUIGuestDiveInRegPrompt Singleton
	{
		get
		{
			return singleton;
		}
	}
	/// <summary>
	/// Stores the instance used by the static helpers. SetupGuestRegPrompt and
	/// StopDrawingGuestRegPrompt go through this field, so Awake must run before either is called.
	/// </summary>
	void Awake()
	{
		singleton = this;
	}

	#endregion
	
	#region Events
	
	/// <summary>
	/// Raised from the delayed stop callback after the draw handler has been removed, once per
	/// completed stop.
	/// </summary>
	public GUIGuestDiveInRegPromptDestroyedDelegate GUIGuestDiveInRegPromptDestroyed;
	#endregion

	public GUISkin GUISkinRef;
	public float bgWidth;
	public float bgHeight;
	public float bgXPos;
	public float bgYPos;
		
	public string subtitleTxt = "blahblah";
	
	private Rect panelRect;
	private GUIStyle bgStyle;

	/// <summary>
	/// Set by whichever button was clicked and read only when the delayed stop runs, to choose
	/// between opening the signup panel and reporting a guest exit.
	/// </summary>
	public bool openSignupPanel;
	public float titleYPos;
	public float titleWidth;
	public float titleHeight;
	public string titleTxt;
	private GUIStyle titleStyle;
	
	public Texture2D image;
	public float imageWidth;
	public float imageHeight;
	public float imageXPos;
	public float imageYPos;

	public Texture2D textImage;
	public float textImageWidth;
	public float textImageHeight;
	public float textImageXPos;
	public float textImageYPos;
	
	public float subtitleXPos;
	public float subtitleYPos;
	public float subtitleWidth;
	public float subtitleHeight;
	private GUIStyle subtitleStyle;
	
	public float guestWidth;
	public float guestHeight;
	public float guestXPos;
	public float guestYPos;
	private GUIStyle guestStyle;
	
	public float signupWidth;
	public float signupHeight;
	public float signupXPos;
	public float signupYPos;
	private GUIStyle signupStyle;
	/// <summary>
	/// True from the start of a stop until its timer fires, so repeated stop calls (for example
	/// once per frame from DrawGuestRegPrompt) schedule only one teardown.
	/// </summary>
	private bool stopPending;


	
	/// <summary>
	/// Looks up styles once; the background style comes from the graffiti manager's tutorial skin,
	/// not from GUISkinRef. Alpha starts at zero so nothing shows before a fade-in.
	/// </summary>
	void Start () {
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border-gold");
        titleStyle = GUISkinRef.FindStyle("txt-title");
        subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");

		signupStyle = GUISkinRef.FindStyle("signup");
		guestStyle = GUISkinRef.FindStyle("guest");

		guestDiveInRegPromptFader.alpha = 0f;
	}
	public static void SetupGuestRegPrompt()
	{
		// Before the first dive-in, the kickoff is deferred by subscribing to FirstDiveInStart;
		// after it, the kickoff runs at once.
		if(!AppBase.doveIn)
		{
			PelranoLog.Ben("GUESTDIVEINREGPROMPT - SETUP - APP NOT DOVE IN YET");
			ElneDexApp.FirstDiveInStart += singleton.KickoffGuestRegPrompt;
		}else{
			PelranoLog.Ben("GUESTDIVEINREGPROMPT - SETUP - APP DOVE IN");
			singleton.KickoffGuestRegPrompt();
		}
	}
	public void KickoffGuestRegPrompt()
	{
		PelranoLog.Ben("GUESTDIVEINREGPROMPT - KICKOFF PREP");
		
		// While a tutorial is active the prompt is skipped, not postponed.
		if(GUIStateManager.isTutorialActive)
		{
			PelranoLog.Ben("GUESTDIVEINREGPROMPT - TUTORIAL ACTIVE");
			return;
		}
		else
		{
			PelranoLog.Ben("GUESTDIVEINREGPROMPT - TUTORIAL INACTIVE");
			_StartDrawingGuestRegPrompt();
		}
	}
	public void _StartDrawingGuestRegPrompt()
	{	
		// A true result from the remote setting suppresses the prompt.
		if(ClientSettingsDataManager.JSEval("_StartDrawingGuestRegPrompt")) //opt out remotely
			return;
		
		if(UserManager.MyUser.isGuest)
		{
			PelranoLog.Ben("StartDrawingGuestRegPrompt - START");

			// Centres the panel; e.g. a 1024x768 screen, a 400x300 panel and no offset give x =
			// 512 - 200 = 312 and y = 384 - 150 = 234.
			bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f; 
			bgYPos = (CameraManager.ScreenHeight / 2f - bgHeight / 2f)+CameraManager.ScreenVOffset; 
			panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
			// The stop later calls RemoveArea(panelRect), so panelRect must still hold this same
			// rectangle when the stop timer fires.
			AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false,0,panelRect));
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			
			guestDiveInRegPromptFader.alpha = 0f;
			guestDiveInRegPromptFader.fadeInTime = 1f;
			// Clears any leftover guard so a new stop can be scheduled.
			stopPending = false;
			
			
			GUIMasterManager.Render += DrawGuestRegPrompt;

			Metrics.Report(new string[]{"GuestRegPrompt","Start",UserManager.MyUser.userID+"-"+UserManager.MyUser.nickname});
		}else{
			return;
		}
		
	}
	public static void StopDrawingGuestRegPrompt()
	{
		singleton._StopDrawingGuestRegPrompt();
	}
	public void _StopDrawingGuestRegPrompt()
	{
		if(stopPending)
			return;
		stopPending = true;
		PelranoLog.Ben("StopDrawingGuestRegPrompt - STOP");
		// Alpha starts at full and fades out over half a second; teardown waits a full second so
		// the fade finishes first.
		guestDiveInRegPromptFader.alpha = 1.0f;
		guestDiveInRegPromptFader.fadeOutTime = 0.5f;
		
		TimingManager.setTimeout(1.0f, delegate{
		
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			
			if(openSignupPanel)
			{
				GUILoginSignupPanel.StartDrawingSignupPanel(false);

				Metrics.Report(new string[]{"GuestRegPrompt","End-Signup-Start",UserManager.MyUser.userID+"-"+UserManager.MyUser.nickname});
				// SignupSuccess is attached only on the signup path and detaches itself, so the
				// success metric is reported once per signup.
				MessageManager.Singleton.NewAccountLoginComplete +=SignupSuccess;
			}else{
				Metrics.Report(new string[]{"GuestRegPrompt","End-Guest",UserManager.MyUser.userID+"-"+UserManager.MyUser.nickname});	
			}

			GUIMasterManager.Render -= DrawGuestRegPrompt;
			stopPending = false;
			if(GUIGuestDiveInRegPromptDestroyed != null)
				GUIGuestDiveInRegPromptDestroyed();
			
		});
	
	}
	public void SignupSuccess()
	{
		Metrics.Report(new string[]{"GuestRegPrompt","End-Signup-Success",UserManager.MyUser.userID+"-"+UserManager.MyUser.nickname});
		MessageManager.Singleton.NewAccountLoginComplete -=SignupSuccess;		       
	}

	private void DrawGuestRegPrompt()
	{
		if(ClientSettingsDataManager.JSEval("DrawGuestRegPrompt")) //opt out remotely
		{
			StopDrawingGuestRegPrompt();
			return;
		}

		// A tutorial that starts while the prompt is visible closes it, with the outcome taken
		// from whatever openSignupPanel currently holds.
		if(GUIStateManager.isTutorialActive)
		{
			StopDrawingGuestRegPrompt();
			return;
		}

		// Layout is recomputed every frame relative to the panel, overriding any inspector values
		// for these positions; e.g. bgHeight 300 puts the signup button at y = 165 and, with
		// guestHeight 40, the guest button at y = 245.
		titleYPos = 20f;
		titleWidth = bgWidth;
		
		subtitleXPos = 0;
		subtitleYPos = titleHeight+titleYPos+3f;
		subtitleWidth = bgWidth;
		
		imageXPos = 20f;
		imageYPos = subtitleYPos+subtitleHeight+30f;
		
		textImageXPos = imageXPos + imageWidth + 10;
		textImageYPos = imageYPos + 25f;
		
		signupXPos = bgWidth/2f - signupWidth/2f;
		signupYPos = bgHeight-135f;
		
		guestXPos = 30f;
		guestYPos = bgHeight-guestHeight-15f;
		
		GUI.skin = GUISkinRef;
		
		// Only alpha varies, taken from the fader, so every element fades together.
		GUI.color = new Color(1, 1, 1, guestDiveInRegPromptFader.alpha);
		
		// Inside the group, all coordinates are relative to the top-left corner of panelRect.
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);
		
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);//title		
		GUI.DrawTexture (new Rect (imageXPos, imageYPos, imageWidth, imageHeight), image);
		
		GUI.Label(new Rect(textImageXPos, textImageYPos, textImageWidth, textImageHeight), textImage);
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle); //subtitle

		if(GUI.Button(new Rect(guestXPos, guestYPos, guestWidth, guestHeight), string.Empty, guestStyle))
		{						
			openSignupPanel  = false;
			StopDrawingGuestRegPrompt();
		}
		if(GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight), string.Empty, signupStyle))
		{			
			openSignupPanel  = true;
			StopDrawingGuestRegPrompt();		
		}
		GUI.EndGroup();
	}



}

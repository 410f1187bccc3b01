/*
 * Runs a modal email login panel shown during the tutorial to guest users. The panel starts from
 * an intro event and stays hooked into the render loop while it is up. Clicking the login button
 * either shows an error popup for bad input or posts the credentials to the user API. A
 * login-complete message then fades the panel out and, after a delay, removes every hook and
 * raises the destroyed event. Shared flags such as isPopupVisible, isLoadingAccount and
 * firstFrameRender tie the prompt drawing, the popup drawing and the network callback together.
 */
using System;
using System.Collections;
using UnityEngine;

public delegate void StartTutorialGuestDelegate();
public delegate void StartTutorialSignupDelegate();
public delegate void StartTutorialLoginDelegate();
public delegate void StartTutorialSequenceDelegate();
public delegate void GUIFirstDiveInPromptDestroyedDelegate();

public class GUIFirstDiveInPrompt : GUIManagerBase
{
	/// <summary>
	/// Set in Awake; the static Start/Stop wrappers call through it, so they only work once some
	/// instance has woken.
	/// </summary>
	private static GUIFirstDiveInPrompt singleton;

	private Rect panelRect;

	public GUISkin GUISkinRef;

	public GUIFirstDiveInPromptDestroyedDelegate GUIFirstDiveInPromptDestroyed;

	public static StartTutorialSignupDelegate StartTutorialSignup;

	public static StartTutorialLoginDelegate StartTutorialLogin;

	public static StartTutorialGuestDelegate StartTutorialGuest;

	public static StartTutorialSequenceDelegate StartTutorialSequence;

	public float bgWidth;

	public float bgHeight;

	public float bgXPos;

	public float bgYPos;

	private GUIStyle bgStyle;

	public float bgPopupWidth;

	public float bgPopupHeight;

	private GUIStyle popupBgStyle;

	public bool isTutorial;

	public bool isPopupVisible;

	public bool isErrorLogged;

	public bool isLoadingSignupAccount;

	public bool isLoadingAccount;

	public bool isQuitActivateTutorialAndGuest;

	public bool firstFrameRender = true;

	/// <summary>
	/// Holds the placeholder text; typed input lives in textboxEmailNewMessage, and validation
	/// compares the two to spot an untouched field.
	/// </summary>
	public string currentFocusedControl = string.Empty;

	public float defaultPopupHorizontalBuffer;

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

	public float subtitleXPos;

	public float subtitleYPos;

	public float subtitleWidth;

	public float subtitleHeight;

	public string subtitleTxt = "blahblah";

	private GUIStyle subtitleStyle;

	public float textboxWidth;

	public float textboxHeight;

	public float textboxXPos;

	private GUIStyle textboxStyle;

	public int textboxMaxLength;

	public float textfieldTitleXPos;

	public float textfieldTitleWidth;

	public float textfieldTitleHeight;

	private GUIStyle textfieldTitleStyle;

	public float textboxEmailYpos;

	public string emailTitleTxt;

	public float emailTitleYPos;

	public string textboxEmailMessage;

	public string textboxEmailNewMessage;

	public float passwordTitleYPos;

	public string passwordTitleTxt;

	public float textboxPasswordYpos;

	public string textboxPasswordMessage;

	public string textboxPasswordNewMessage;

	public float loginWidth;

	public float loginHeight;

	public float loginXPos;

	public float loginYPos;

	private GUIStyle loginStyle;

	public float popupWidth;

	public float popupHeight;

	public float popupXPos;

	public float popupYPos;

	public string errorTitleTxt;

	public float errorTitleXPos;

	public float errorTitleYPos;

	public float errorTitleWidth;

	public float errorTitleHeight;

	private GUIStyle errorTitleStyle;

	public string errorContentTxt;

	public float errorContentXPos;

	public float errorContentYPos;

	public float errorContentWidth;

	public float errorContentHeight;

	private GUIStyle errorContentStyle;

	public float closeXPos;

	public float closeYPos;

	public float closeWidth;

	public float closeHeight;

	private GUIStyle closeStyle;

	public float okXPos;

	public float okYPos;

	public float okWidth;

	public float okHeight;

	private GUIStyle okStyle;

	private static Log log = Log.GetLog(typeof(GUIFirstDiveInPrompt).FullName);

	public static GUIFirstDiveInPrompt Singleton
	{
		get
		{
			return singleton;
		}
	}

	private void Awake()
	{
		// The last instance to run Awake becomes the one the static methods reach.
		singleton = this;
	}

	private void Start()
	{
		// Four styles come from the shared tutorial skin and the rest from this component's own
		// GUISkinRef, so both skins must hold these style names.
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border-gold");
		popupBgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		textboxStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textfield");
		closeStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("close");
		errorTitleStyle = GUISkinRef.FindStyle("txt-errortitle");
		errorContentStyle = GUISkinRef.FindStyle("txt-errorcontent");
		titleStyle = GUISkinRef.FindStyle("txt-title");
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		loginStyle = GUISkinRef.FindStyle("login");
		textfieldTitleStyle = GUISkinRef.FindStyle("txt-textfieldtitle");
		okStyle = GUISkinRef.FindStyle("ok");
		// Starts invisible so nothing shows before StartDrawingFirstDiveInPrompt sets a fade-in.
		firstDiveInPromptFader.alpha = 0f;
		// These two subscriptions are removed in the delayed callback of
		// _StopDrawingFirstDiveInPrompt.
		MOElneDexIntro.TutorialLoginStart += StartDrawingFirstDiveInPrompt;
		MessageManager.Singleton.NewAccountLoginComplete += LoginSignupCompleted;
	}

	public static void StartDrawingFirstDiveInPrompt()
	{
		singleton._StartDrawingFirstDiveInPrompt();
	}

	public void _StartDrawingFirstDiveInPrompt()
	{
		// When the JSEval check returns true, the method returns without drawing or stopping
		// anything.
		if (!ClientSettingsDataManager.JSEval("_StartDrawingFirstDiveInPrompt"))
		{
			if (UserManager.MyUser.isGuest)
			{
				PelranoLog.Ben("StartDrawingFirstDiveInPrompt - START");
				Metrics.Report("Tutorial-FUE1", "EmailLogin", "Shown");
				// Centres the panel on screen, e.g. ScreenWidth 1024 and bgWidth 600 give bgXPos
				// 212; the vertical offset shifts it down by ScreenVOffset.
				bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f;
				bgYPos = CameraManager.ScreenHeight / 2f - bgHeight / 2f + CameraManager.ScreenVOffset;
				panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
				// Popup position is relative to the panel group, not the screen: bgWidth 600 and
				// popupWidth 400 give 100.
				popupXPos = bgWidth / 2f - popupWidth / 2f;
				popupYPos = bgHeight / 2f - popupHeight / 2f;
				// Registers the panel's screen rect with the click validator; RemoveArea later
				// receives this same stored panelRect.
				AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
				Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
				// Resets the editable fields to their placeholder text, so IsLoginDataValid treats
				// them as empty until the user types.
				textboxPasswordNewMessage = textboxPasswordMessage;
				textboxEmailNewMessage = textboxEmailMessage;
				firstDiveInPromptFader.alpha = 0f;
				firstDiveInPromptFader.fadeInTime = 1f;
				// Drawing happens each GUI pass through this Render subscription until the delayed
				// stop removes it.
				GUIMasterManager.Render += DrawFirstDiveInPrompt;
			}
			else
			{
				PelranoLog.Ben("StartDrawingFirstDiveInPrompt - NON GUEST");
				// Non-guest users skip the prompt entirely and go straight to the teardown path.
				StopDrawingFirstDiveInPrompt();
			}
		}
	}

	public static void StopDrawingFirstDiveInPrompt()
	{
		singleton._StopDrawingFirstDiveInPrompt();
	}

	public void _StopDrawingFirstDiveInPrompt()
	{
		PelranoLog.Ben("UpdateUserInfoPanel - STOP");
		// Closes any open popup first so its Render handler is removed and the loading flags are
		// cleared.
		if (isPopupVisible)
		{
			StopDrawingPopUp();
		}
		firstDiveInPromptFader.alpha = 1f;
		firstDiveInPromptFader.fadeOutTime = 1f;
		// The two-second delay outlasts the one-second fade-out, so the panel keeps drawing while
		// it fades before its handlers are removed.
		float timeout = 2f;
		Metrics.Report("Tutorial-FUE1", "EmailLogin", "Completed");
		TimingManager.setTimeout(timeout, delegate
		{
			MOElneDexIntro.TutorialLoginStart -= StartDrawingFirstDiveInPrompt;
			MessageManager.Singleton.NewAccountLoginComplete -= LoginSignupCompleted;
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			GUIMasterManager.Render -= DrawFirstDiveInPrompt;
			// Listeners learn the prompt is gone only after all cleanup in this callback has run.
			if (GUIFirstDiveInPromptDestroyed != null)
			{
				GUIFirstDiveInPromptDestroyed();
			}
		});
	}

	public void StartDrawingPopUp()
	{
		isPopupVisible = true;
		// Dims the prompt to half alpha while the popup sits on top; StopDrawingPopUp restores it
		// to 1.
		firstDiveInPromptFader.alpha = 0.5f;
		GUIMasterManager.Render += DrawPopUp;
	}

	public void StopDrawingPopUp()
	{
		isLoadingAccount = false;
		isLoadingSignupAccount = false;
		firstDiveInPromptFader.alpha = 1f;
		// Setting firstFrameRender back to true makes the next prompt pass call
		// FocusControl("email") again.
		firstFrameRender = true;
		isPopupVisible = false;
		GUIMasterManager.Render -= DrawPopUp;
	}

	private void DrawFirstDiveInPrompt()
	{
		if (ClientSettingsDataManager.JSEval("DrawFirstDiveInPrompt"))
		{
			return;
		}
		// Layout is recomputed every pass from the inspector values, so size changes take effect
		// on the next frame.
		titleYPos = 20f;
		titleWidth = bgWidth;
		subtitleXPos = 0f;
		subtitleYPos = titleHeight + titleYPos + 3f;
		subtitleWidth = bgWidth;
		imageXPos = 80f;
		imageYPos = subtitleYPos + subtitleHeight + 40f;
		loginXPos = bgWidth / 2f - loginWidth / 2f;
		loginYPos = bgHeight - 150f;
		// Textboxes are right-aligned with an 80-pixel margin, and their labels fill the space to
		// the left: bgWidth 600 and textboxWidth 250 give textboxXPos 270, and with a buffer of 20
		// the label width is 270 − 20 − 25 = 225.
		textboxXPos = bgWidth - textboxWidth - 80f;
		textfieldTitleXPos = defaultPopupHorizontalBuffer;
		textfieldTitleWidth = textboxXPos - defaultPopupHorizontalBuffer - 25f;
		textfieldTitleHeight = textboxHeight;
		textboxEmailYpos = imageYPos + 75f;
		textboxPasswordYpos = textboxEmailYpos + textboxHeight + 15f;
		GUI.skin = GUISkinRef;
		// Applies the fader's alpha to everything drawn in the group, giving the fade-in, fade-out
		// and dimming.
		GUI.color = new Color(1f, 1f, 1f, firstDiveInPromptFader.alpha);
		GUI.BeginGroup(panelRect);
		GUI.Label(new Rect(0f, 0f, bgWidth, bgHeight), string.Empty, bgStyle);
		GUI.Label(new Rect(0f, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);
		// Input fields and the login button are drawn only while no popup is open, so the popup
		// blocks editing and repeat submits.
		if (!isPopupVisible)
		{
			GUI.SetNextControlName("email");
			GUI.Label(new Rect(textfieldTitleXPos, textboxEmailYpos, textfieldTitleWidth, textfieldTitleHeight), emailTitleTxt, textfieldTitleStyle);
			textboxEmailNewMessage = GUI.TextField(new Rect(textboxXPos, textboxEmailYpos, textboxWidth, textboxHeight), textboxEmailNewMessage, textboxMaxLength, textboxStyle);
			GUI.SetNextControlName("password");
			GUI.Label(new Rect(textfieldTitleXPos, textboxPasswordYpos, textfieldTitleWidth, textfieldTitleHeight), passwordTitleTxt, textfieldTitleStyle);
			textboxPasswordNewMessage = GUI.PasswordField(new Rect(textboxXPos, textboxPasswordYpos, textboxWidth, textboxHeight), textboxPasswordNewMessage, '*', textboxMaxLength, textboxStyle);
			if (GUI.Button(new Rect(loginXPos, loginYPos, loginWidth, loginHeight), string.Empty, loginStyle))
			{
				// Valid input starts the network login; otherwise IsLoginDataValid has already
				// filled the error texts that the popup will show.
				if (IsLoginDataValid())
				{
					ProcessEmailLoginInfo();
				}
				else
				{
					isErrorLogged = true;
					StartDrawingPopUp();
				}
			}
		}
		if (firstFrameRender)
		{
			firstFrameRender = false;
			GUI.FocusControl("email");
		}
		GUI.EndGroup();
	}

	private void DrawPopUp()
	{
		// Positions here are relative to panelRect because the popup group is nested inside the
		// panel group.
		popupXPos = bgWidth / 2f - popupWidth / 2f;
		popupYPos = bgHeight / 2f - popupHeight / 2f;
		closeXPos = popupWidth - closeWidth - 15f;
		closeYPos = 15f;
		errorTitleXPos = 0f;
		errorTitleWidth = popupWidth;
		errorTitleYPos = 20f;
		okXPos = popupWidth / 2f - okWidth / 2f;
		okYPos = popupHeight - okHeight - 25f;
		errorContentXPos = 0f;
		errorContentWidth = popupWidth;
		errorContentYPos = errorTitleYPos + errorTitleHeight + 25f;
		// The content label stretches from below the title down to the top of the OK button.
		errorContentHeight = okYPos - errorContentYPos;
		GUI.skin = GUISkinRef;
		// Drawn at full alpha, unlike the prompt, so the popup stays readable while the prompt is
		// dimmed.
		GUI.color = new Color(1f, 1f, 1f, 1f);
		GUI.BeginGroup(panelRect);
		GUI.BeginGroup(new Rect(popupXPos, popupYPos, popupWidth, popupHeight));
		GUI.Label(new Rect(0f, 0f, popupWidth, popupHeight), string.Empty, popupBgStyle);
		// Loading states replace the error view and have no buttons, so the popup can only close
		// through code while loading.
		if (isLoadingAccount)
		{
			GUI.Label(new Rect(0f, popupHeight / 2f, popupWidth, titleHeight), "LOADING ACCOUNT INFORMATION...", titleStyle);
		}
		else if (isLoadingSignupAccount)
		{
			GUI.Label(new Rect(0f, popupHeight / 2f, popupWidth, titleHeight), "CREATING NEW ACCOUNT...", titleStyle);
		}
		else
		{
			GUI.Label(new Rect(errorTitleXPos, errorTitleYPos, errorTitleWidth, errorTitleHeight), errorTitleTxt, errorTitleStyle);
			GUI.Label(new Rect(errorContentXPos, errorContentYPos, errorContentWidth, errorContentHeight), errorContentTxt, errorContentStyle);
			// Either the OK or the close button dismisses the error and clears its texts for the
			// next attempt.
			if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight), string.Empty, okStyle) || GUI.Button(new Rect(closeXPos, closeYPos, closeWidth, closeHeight), string.Empty, closeStyle))
			{
				isErrorLogged = false;
				errorTitleTxt = string.Empty;
				errorContentTxt = string.Empty;
				StopDrawingPopUp();
			}
		}
		GUI.EndGroup();
		GUI.EndGroup();
	}

	public void ProcessEmailLoginInfo()
	{
		PelranoLog.Ben("ProcessEmailLoginInfo - GOGOGO!!!");
		PelranoLog.Ben("ProcessEmailLoginInfo - GOGOGO!!!");
		PelranoLog.Ben("ProcessEmailLoginInfo - GOGOGO!!!");
		// The popup opens in its loading state before the request is sent, so the prompt inputs
		// are hidden while the request is in flight.
		isLoadingAccount = true;
		StartDrawingPopUp();
		Hashtable hashtable = new Hashtable();
		hashtable.Add("email", textboxEmailNewMessage);
		hashtable.Add("password", textboxPasswordNewMessage);
		new HTTP.Request("post", NetworkManager.GetAPIURL("user", "loginEmail", null, null), hashtable).Send(delegate(HTTP.Request request)
		{
			// On a network error the popup text comes from the response's title and content when
			// both exist; otherwise the raw response text is used, and failing that a generic
			// message is shown.
			if (NetworkManager.Singleton.NetworkError(request, false))
			{
				log.Trace("EMAIL LOGIN - NETWORK ERROR DETECTED!!!");
				Hashtable @object = request.response.Object;
				if (@object != null)
				{
					PelranoLog.Ben("EMAIL LOGIN - NETWORK ERROR - NOT NULL!!!");
					string text = (string)@object["title"];
					string text2 = (string)@object["content"];
					if (text != null && text2 != null)
					{
						errorTitleTxt = text;
						errorContentTxt = text2;
					}
					else
					{
						errorTitleTxt = "Network Error";
						errorContentTxt = "An unknown network error was detected - please try again";
					}
				}
				else
				{
					log.Trace("EMAIL SIGNUP - NETWORK ERROR - NULL!!!");
					string text3 = request.response.Text;
					if (text3 != null)
					{
						errorTitleTxt = "Network Error";
						errorContentTxt = text3;
					}
					else
					{
						errorTitleTxt = "Network Error";
						errorContentTxt = "An unknown network error was detected - please try again";
					}
				}
				// Clearing isLoadingAccount turns the popup from the loading text into the error
				// view with OK and close buttons.
				isLoadingAccount = false;
				isErrorLogged = true;
			}
			else
			{
				PelranoLog.Ben("GUIFirstDiveInPrompt - LOGIN SUCCESS - EMAIL!");
				PelranoLog.Ben("GUIFirstDiveInPrompt - LOGIN SUCCESS - EMAIL!");
				PelranoLog.Ben("GUIFirstDiveInPrompt - LOGIN SUCCESS - EMAIL!");
				Hashtable object2 = request.response.Object;
				// Passes the response object into the user data; the panel itself closes only when
				// LoginSignupCompleted runs from the NewAccountLoginComplete message.
				UserManager.Singleton.UpdateMyUserData(object2, true);
				// CloseLoginSignupView runs only if isLoadingAccount was already false when the
				// response arrived.
				if (!isLoadingAccount)
				{
					GUIStateManager.CloseLoginSignupView();
				}
			}
		});
	}

	public void LoginSignupCompleted()
	{
		PelranoLog.Ben("LOGIN PANEL - LOGIN COMPLETED");
		PelranoLog.Ben("LOGIN PANEL - LOGIN COMPLETED");
		PelranoLog.Ben("LOGIN PANEL - LOGIN COMPLETED");
		Metrics.Report("Tutorial-FUE1", "EmailLogin", "LoginSuccess");
		// Clears the loading flag before stopping; _StopDrawingFirstDiveInPrompt then closes the
		// popup if it is visible.
		isLoadingAccount = false;
		StopDrawingFirstDiveInPrompt();
	}

	private bool IsLoginDataValid()
	{
		// A field still equal to its placeholder counts as unfilled, e.g. an untouched password
		// field fails even when the email was entered.
		if (textboxEmailNewMessage == textboxEmailMessage || textboxPasswordNewMessage == textboxPasswordMessage)
		{
			errorTitleTxt = "Signup Data Invalid";
			errorContentTxt = "Please fill out all fields to signup for elneDex";
			Metrics.Report("Tutorial-FUE1", "EmailLogin", "DataInvalid");
			return false;
		}
		// Only checks that both '@' and '.' appear somewhere, so "a@b." passes.
		if (!textboxEmailNewMessage.Contains("@") || !textboxEmailNewMessage.Contains("."))
		{
			errorTitleTxt = "Email not valid";
			errorContentTxt = "Please re-enter a legitimate email to sign up for elneDex";
			Metrics.Report("Tutorial-FUE1", "EmailLogin", "EmailInvalid");
			// Blanks the email field so the user re-enters it; the password is kept.
			textboxEmailNewMessage = string.Empty;
			return false;
		}
		return true;
	}
}

/*
 * Shows the account prompt as a fading panel whose draw functions are added to and removed from
 * GUIMasterManager.Render. One instance is reached through the static start and stop calls, so
 * Awake must have run before them. The flags isDrawing, isPopupVisible and signingUp gate each
 * step, and they let answers that arrive after the panel has closed be ignored. Loading and error
 * messages share one pop-up, which halves the panel's alpha and hides its fields until it closes.
 */
using UnityEngine;

/// <summary>
/// Log-in and sign-up prompt: e-mail and password fields with log-in and sign-up buttons, drawn
/// through GUIMasterManager.Render. Log-in goes through UserManager.Login; sign-up opens the web
/// sign-up panel, and once that reports the new account (UserManager.SignedUp) logs in with the
/// e-mail and password given here. A pop-up shows the loading text or the error. Closing with the close button
/// raises GUILoginSignupPanelExitTutorialEarly; any other close raises
/// GUILoginSignupPanelForTutorialDestroyed (opened for the tutorial) or GUILoginSignupPanelDestroyed.
/// </summary>
public class GUILoginSignupPanel : GUIManagerBase {

	private static GUILoginSignupPanel singleton;

	public GUISkin GUISkinRef;

	public GenericDelegate GUILoginSignupPanelExitTutorialEarly;
	public GenericDelegate GUILoginSignupPanelForTutorialDestroyed;
	public GenericDelegate GUILoginSignupPanelDestroyed;
	public GenericDelegate CompleteLoginTutorialPreviouslyCompleted;

	public float bgWidth = 420;
	public float bgHeight = 300;
	public float popupWidth = 320;
	public float popupHeight = 180;
	public int textboxMaxLength = 64;
	public string loginTitleTxt = "Log in";
	public string signupTitleTxt = "Sign up";

	private Rect panelRect;
	private GUIFader loginSignupFader = new GUIFader();

	private bool isDrawing = false;
	private bool isSignup = false;
	private bool forTutorial = false;
	private bool exitedEarly = false;
	private bool signingUp = false;

	private bool isPopupVisible = false;
	private bool isLoadingAccount = false;
	private string errorTitleTxt = string.Empty;
	private string errorContentTxt = string.Empty;

	private string email = string.Empty;
	private string password = string.Empty;

	private static Log log = Log.GetLog(typeof(GUILoginSignupPanel).FullName);

	public static GUILoginSignupPanel Singleton {
		get { return singleton; }
	}

	/// <summary>
	/// SignedUp stays subscribed for the whole life of the panel; the signingUp flag decides
	/// whether a report belongs to it.
	/// </summary>
	private void Awake() {
		singleton = this;
		UserManager.Singleton.SignedUp += SignedUp;
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
		loginSignupFader.FixedUpdate();
	}

	public static void StartDrawingLoginPanel(bool forTutorial) {
		singleton._StartDrawing(false, forTutorial);
	}

	public static void StartDrawingSignupPanel(bool forTutorial) {
		singleton._StartDrawing(true, forTutorial);
	}

	public static void StopDrawingLoginSignupPanel() {
		singleton._StopDrawing();
	}

	/// <summary>
	/// The mode and tutorial flag are set even when the panel is already drawn, so a second call
	/// only switches the title. Email is kept between openings, while the password and errors are
	/// cleared.
	/// </summary>
	private void _StartDrawing(bool signup, bool for_tutorial) {
		isSignup = signup;
		forTutorial = for_tutorial;
		if(isDrawing) {
			return;
		}
		log.Trace("Start drawing " + (signup ? "signup" : "login") + " panel, tutorial " + for_tutorial);
		isDrawing = true;
		exitedEarly = false;
		password = string.Empty;
		errorTitleTxt = string.Empty;
		errorContentTxt = string.Empty;

		// Centred on screen, for example on a 1024 by 768 screen with no offset: x = 512 - 210 =
		// 302 and y = 384 - 150 = 234. The same rectangle is removed from the click validator when
		// the panel closes.
		panelRect = new Rect(CameraManager.ScreenWidth / 2f - bgWidth / 2f, CameraManager.ScreenHeight / 2f - bgHeight / 2f + CameraManager.ScreenVOffset, bgWidth, bgHeight);
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));

		loginSignupFader.alpha = 0f;
		loginSignupFader.fadeInTime = 1f;
		GUIMasterManager.Render += DrawLoginSignupPanel;
	}

	/// <summary>
	/// Fades the panel out, then removes it and raises the matching delegate.
	/// </summary>
	private void _StopDrawing() {
		// A second stop call does nothing, because isDrawing is already false.
		if(!isDrawing) {
			return;
		}
		isDrawing = false;
		StopDrawingEmailSignUpPopUp();
		loginSignupFader.alpha = 1f;
		loginSignupFader.fadeOutTime = 1f;
		// These values are copied before the one-second delay, so the delayed step uses the values
		// from the moment of closing. A reopen in the meantime cannot change which area is removed
		// or which delegate fires.
		Rect rect = panelRect;
		bool early = exitedEarly;
		bool tutorial = forTutorial;
		TimingManager.setTimeout(1.0f, delegate {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
			GUIMasterManager.Render -= DrawLoginSignupPanel;
			if(early) {
				if(GUILoginSignupPanelExitTutorialEarly != null) GUILoginSignupPanelExitTutorialEarly();
			} else if(tutorial) {
				if(GUILoginSignupPanelForTutorialDestroyed != null) GUILoginSignupPanelForTutorialDestroyed();
			} else {
				if(GUILoginSignupPanelDestroyed != null) GUILoginSignupPanelDestroyed();
			}
		});
	}

	private void StartDrawingPopUp() {
		if(!isPopupVisible) {
			isPopupVisible = true;
			GUIMasterManager.Render += DrawPopUp;
		}
	}

	/// <summary>
	/// Closes the loading or error pop-up.
	/// </summary>
	public void StopDrawingEmailSignUpPopUp() {
		isLoadingAccount = false;
		if(isPopupVisible) {
			isPopupVisible = false;
			GUIMasterManager.Render -= DrawPopUp;
		}
	}

	private void DrawLoginSignupPanel() {
		float fieldX = 40f;
		float fieldWidth = bgWidth - 80f;
		GUI.skin = GUISkinRef;
		// While a pop-up shows, the panel is drawn at half the fader's alpha.
		GUI.color = new Color(1f, 1f, 1f, isPopupVisible ? loginSignupFader.alpha * 0.5f : loginSignupFader.alpha);
		GUI.BeginGroup(panelRect);
		GUI.Label(new Rect(0f, 0f, bgWidth, bgHeight), string.Empty, "border");
		GUI.Label(new Rect(0f, 20f, bgWidth, 24f), isSignup ? signupTitleTxt : loginTitleTxt, "txt-title");
		// During the fade-out isDrawing is false, so only the frame and title draw and no button
		// can be pressed again.
		if(!isPopupVisible && isDrawing) {
			GUI.SetNextControlName("email");
			email = GUI.TextField(new Rect(fieldX, 80f, fieldWidth, 28f), email, textboxMaxLength, "textfield");
			GUI.SetNextControlName("password");
			password = GUI.PasswordField(new Rect(fieldX, 124f, fieldWidth, 28f), password, '*', textboxMaxLength, "textfield");
			if(GUI.Button(new Rect(fieldX, bgHeight - 70f, fieldWidth / 2f - 10f, 32f), "Log in", "login")) {
				Login();
			}
			if(GUI.Button(new Rect(fieldX + fieldWidth / 2f + 10f, bgHeight - 70f, fieldWidth / 2f - 10f, 32f), "Sign up", "signup")) {
				SignUp();
			}
			if(GUI.Button(new Rect(bgWidth - 40f, 10f, 30f, 30f), string.Empty, "close")) {
				// exitedEarly is read when the panel stops and is cleared only by the next start.
				exitedEarly = true;
				GUIStateManager.CloseLoginSignupView();
			}
		}
		GUI.EndGroup();
	}

	private void DrawPopUp() {
		GUI.skin = GUISkinRef;
		GUI.color = new Color(1f, 1f, 1f, 1f);
		GUI.BeginGroup(panelRect);
		GUI.BeginGroup(new Rect(bgWidth / 2f - popupWidth / 2f, bgHeight / 2f - popupHeight / 2f, popupWidth, popupHeight));
		GUI.Label(new Rect(0f, 0f, popupWidth, popupHeight), string.Empty, "border");
		if(isLoadingAccount) {
			GUI.Label(new Rect(0f, popupHeight / 2f - 12f, popupWidth, 24f), "LOADING ACCOUNT INFORMATION...", "txt-title");
		} else {
			GUI.Label(new Rect(0f, 20f, popupWidth, 24f), errorTitleTxt, "txt-errortitle");
			GUI.Label(new Rect(20f, 54f, popupWidth - 40f, popupHeight - 110f), errorContentTxt, "txt-errorcontent");
			if(GUI.Button(new Rect(popupWidth / 2f - 40f, popupHeight - 48f, 80f, 32f), "OK", "ok")) {
				StopDrawingEmailSignUpPopUp();
			}
		}
		GUI.EndGroup();
		GUI.EndGroup();
	}

	private void Login() {
		// The e-mail check only needs an '@' and a '.' anywhere, so "a.b@c" passes.
		if(email == string.Empty || password == string.Empty) {
			ShowError("Login Data Invalid", "Please fill out your e-mail and password to log in");
			return;
		}
		if(!email.Contains("@") || !email.Contains(".")) {
			ShowError("Email not valid", "Please re-enter a legitimate e-mail to log in");
			return;
		}
		isLoadingAccount = true;
		StartDrawingPopUp();
		// The tutorial flag is captured at the moment of the call. The callback drops the answer
		// if the panel has closed meanwhile. On failure, ShowError replaces the loading text with
		// the error.
		bool tutorial = forTutorial;
		UserManager.Singleton.Login(email, password, (bool success) => {
			if(!isDrawing) {
				return;
			}
			if(!success) {
				ShowError("Login Failed", "The e-mail or password was not accepted - please try again");
				return;
			}
			log.Trace("Logged in as " + email);
			if(tutorial && CompleteLoginTutorialPreviouslyCompleted != null) {
				CompleteLoginTutorialPreviouslyCompleted();
			}
			GUIStateManager.CloseLoginSignupView();
		});
	}

	/// <summary>
	/// Sign-up happens in the web sign-up panel, which reports back through the SignedUp bridge call.
	/// </summary>
	private void SignUp() {
		if(email == string.Empty || password == string.Empty) {
			ShowError("Signup Data Invalid", "Please fill out your e-mail and password to sign up");
			return;
		}
		// The flag is set before the view closes, so SignedUp can tell this panel started the
		// sign-up. The email and password stay in their fields for the later log-in.
		signingUp = true;
		GUIStateManager.CloseLoginSignupView();
		GUIGraffitiManager.OpenSignupPanel();
	}

	/// <summary>
	/// The web sign-up panel made the account: it closes, and the account is taken as a log-in takes it.
	/// </summary>
	private void SignedUp(bool isConverted) {
		// Sign-ups this panel did not start are ignored.
		if(!signingUp) {
			return;
		}
		signingUp = false;
		log.Trace("Signed up as " + email + (isConverted ? ", converted from a guest" : string.Empty));
		GUIStateManager.CloseWebkitView();
		// The panel is already closed here, so a failed log-in is only logged and no pop-up shows.
		UserManager.Singleton.Login(email, password, (bool success) => {
			if(!success) {
				log.Warning("The new account " + email + " could not log in");
			}
		});
	}

	private void ShowError(string title, string content) {
		// Clearing the loading flag makes the pop-up draw the error. If the pop-up is already
		// visible, only its texts change.
		isLoadingAccount = false;
		errorTitleTxt = title;
		errorContentTxt = content;
		StartDrawingPopUp();
	}
}

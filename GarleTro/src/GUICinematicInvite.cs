/*
 * Shows a share invite that asks the user to post to Facebook or tweet, and reports each click and
 * outcome to metrics. _StartDrawingInvite computes the whole layout once, centred on screen, and
 * adds DrawInvite to GUIMasterManager.Render. _StopDrawingInvite fades the panel, removes that
 * handler two seconds later and then raises CinematicInviteDestroyed. The Quit button, the end of
 * a Facebook post attempt and the closing of the tweet window each lead to StopDrawingInvite, and
 * isStopping lets only the first of these schedule the teardown. DoFacebookPost polls until the
 * user's Facebook token is present before sharing.
 */
using UnityEngine;

public delegate void CinematicInviteDestroyedDelegate();

public class GUICinematicInvite : GUIManagerBase {

	#region VARIABLES
	
	private static GUICinematicInvite singleton;

	public GUISkin GUISkinRef;
	
	public CinematicInviteDestroyedDelegate CinematicInviteDestroyed;
	
	public float bgWidth		= 500;
	public float bgHeight		= 320;
	public float bgXPos			= 0;
	public float bgYPos			= 0;
	private GUIStyle bgStyle;
	
	public float titleYPos		= 20;
	public float titleWidth		= 500;
	public float titleHeight	= 24;
	public string titleTxt		= "Claim 10 new\nFish for free!";
	
	private GUIStyle titleStyle;
	
	public string subtitleTxt	= "Help the oceans! Post or tweet about your experience with Big Blue to help her grow and spread across the world.";
	/// <summary>
	/// Only an initial value; it is replaced when drawing starts, with 24 + 20 + 30 = 74 for the
	/// defaults.
	/// </summary>
	public float subtitleYPos		= 44.0f + 20.0f + 30.0f;
	public float subtitleWidth		= 500;
	public float subtitleHeight     = 56;
	private GUIStyle subtitleStyle;

	public float imageXPos		= 20;
	public float imageYPos		= 140;
	public float imageWidth		= 128;
	public float imageHeight	= 128;
	/// <summary>
	/// Appended to NetworkManager.apiImageAssetsURL to form the image link of the Facebook post;
	/// the picture shown on the panel is the separate image field.
	/// </summary>
	public string imageFileName	= "BigBlue.png";
	public Texture2D image		= null;
	
	public float messageXPos	= 168;
	public float messageYPos	= 155;
	public float messageWidth	= 304;
	public float messageHeight	= 96;
	public string messageTxt	= "I completed a Flip This Tip! The oceans are going to be alright!";
	private GUIStyle messageStyle;
	
	public float fbBtnWidth		= 90;
	public float fbBtnHeight	= 32;
	public float fbBtnXPos		= 0;
	public float fbBtnYPos 		= 0;
	private GUIStyle fbStyle;
	private GUIContent fbGUIContent;
	
	public float twitterBtnWidth		= 90;
	public float twitterBtnHeight		= 32;
	public float twitterBtnXPos			= 0;
	public float twitterBtnYPos 		= 0;
	private GUIStyle twitterStyle;
	private GUIContent twitterGUIContent;
	
	public float quitBtnWidth		= 32;
	public float quitBtnHeight		= 32;
	public float quitBtnXPos		= 0;
	public float quitBtnYPos 		= 0;
	private GUIStyle quitStyle;
	private GUIContent quitGUIContent;

	/// <summary>
	/// Counts consecutive 0.5-second waits for the Facebook token in DoFacebookPost; set back to
	/// zero when it gives up.
	/// </summary>
	private int fbPostRetryCount	= 0;

	/// <summary>
	/// True while the fade-out timeout is pending.
	/// </summary>
	private bool isStopping			= false;

	#endregion
	
	#region GETTER / SETTER
	
	public static GUICinematicInvite Singleton {
		get { return singleton; }
	}
	
	#endregion
	
	#region SETUP

	private void Awake () {
		GUICinematicInvite.singleton = this;
	}
	
	private void Start () {
		fbStyle				= GUISkinRef.FindStyle("facebook");
		fbGUIContent		= new GUIContent("", "Post to Facebook");
		twitterStyle		= GUISkinRef.FindStyle("twitter");
		twitterGUIContent	= new GUIContent("", "Post Tweet");
		quitStyle			= GUISkinRef.FindStyle("quit");
		quitGUIContent		= new GUIContent("", "Quit");
		
		// The background style comes from the shared message skin, the others from this
		// component's own skin.
		bgStyle				= GUIGraffitiManager.Singleton.GUIMessageSkinRef.FindStyle("notificationBorder");
		titleStyle			= GUISkinRef.FindStyle("txt-title");
		subtitleStyle		= GUISkinRef.FindStyle("txt-subtitle");
		messageStyle		= GUISkinRef.FindStyle("txt-message");

		cinematicInviteFader.alpha = 0.0f;
	}

	public static void StartDrawingInvite () {
		singleton._StartDrawingInvite();
	}
	
	public void _StartDrawingInvite () {
		// When JSEval returns true for this method's name, the invite is not shown.
		if(ClientSettingsDataManager.JSEval("_StartDrawingInvite")) return;

		PelranoLog.Ben("CINEMATIC INVITE - START");
		
		// The layout is computed here once, not each frame, relative to the panel. With the 500 by
		// 320 defaults, quit is at (458, 10), the subtitle at y 74, the image at (20, 170), the
		// 312-wide message at (168, 185), Twitter at (400, 278) and Facebook just left of it at
		// (300, 278).
		bgXPos 					= CameraManager.ScreenWidth / 2 - bgWidth / 2;
		bgYPos 					= CameraManager.ScreenHeight / 2 - bgHeight / 2 + CameraManager.ScreenVOffset;
	
		quitBtnXPos				= bgWidth - quitBtnWidth - 10;
		quitBtnYPos				= 10;
		
		titleYPos				= 20;
		titleWidth				= bgWidth;
		
		subtitleWidth			= bgWidth;
		subtitleYPos			= titleHeight + titleYPos + 30;
		
		imageXPos				= 20;
		imageYPos				= subtitleYPos + subtitleHeight + 40;
		
		messageXPos				= imageXPos + imageWidth + 20;
		messageWidth			= bgWidth - messageXPos - 20;
		messageYPos				= imageYPos + 15;
		
		twitterBtnXPos			= bgWidth - twitterBtnWidth - 10;
		twitterBtnYPos			= bgHeight - twitterBtnHeight - 10;
		
		fbBtnXPos				= twitterBtnXPos - fbBtnWidth - 10;
		fbBtnYPos				= bgHeight - fbBtnHeight - 10;
		
		cinematicInviteFader.alpha	= 0.0f; 
		cinematicInviteFader.fadeInTime	= 1.0f;
		
		GUIMasterManager.Render	+= DrawInvite;
	}

	public static void StopDrawingInvite () {
		singleton._StopDrawingInvite();
	}

	public void _StopDrawingInvite () {
		PelranoLog.Ben("FULLSCREEN FRAME - STOP");
		// A second call while the timeout is pending returns here, so the render handler is
		// removed and CinematicInviteDestroyed raised once per stop; the timeout clears the flag
		// again.
		if(isStopping) return;
		isStopping = true;
		
		cinematicInviteFader.alpha 		= 1.0f; 
		cinematicInviteFader.fadeOutTime	= 1.0f; 
		
		TimingManager.setTimeout(2.0f, delegate() {
			GUIMasterManager.Render	-= DrawInvite;
			isStopping = false;
			if(CinematicInviteDestroyed != null) {
				CinematicInviteDestroyed();
			}
		});
	}

	private void DoFacebookPost() {
		// Client succeeded in login via server and is now logged into facebook
		// but this method was called too soon after facebook connects
		// then wait for at most ~5 seconds before erroring out
		// Should only happen if the current user just created its account 
		// and if it's logging in for first time since PHP call to get FB token is still in progress
		if(UserManager.MyUser.facebooktoken.Length == 0) {
			// Each call without a token schedules another try 0.5 s later; the eleventh call finds
			// the count above 10, reports failure and closes the invite, which gives about five
			// seconds of waiting.
			fbPostRetryCount++;
			if(fbPostRetryCount > 10) {
				fbPostRetryCount = 0;
				Debug.LogError("Facebook token unavailable; post not sent.");
				// The reported identity is the userID, a dash, the nickname (empty when null) and
				// "-guest" for guests: user 42 with no nickname as a guest gives "42--guest".
				Metrics.Report(new string[] {"WhaleCinematic", "FacebookPostFailed", 
					UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
				StopDrawingInvite();
			} else {
				TimingManager.setTimeout(0.5f, DoFacebookPost);
			}
			return;
		}

		// Both outcomes close the invite; only the metric event name differs.
		Facebook.SharePost(titleTxt, messageTxt, NetworkManager.apiImageAssetsURL + this.imageFileName, "http://www.oceanapp.example", delegate(HTTP.Request request) {
			if (Facebook.Succeeded(request)) {
				Log.Main.Info("Posted story to Facebook: " + request.response.Text);
				StopDrawingInvite();
				Metrics.Report(new string[] {"WhaleCinematic", "FacebookPostSuccess", 
					UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
			} else {
				Metrics.Report(new string[] {"WhaleCinematic", "FacebookPostFailed", 
					UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
				StopDrawingInvite();
			}
		});
	}
	#endregion
	
	#region DRAWING
	
	private void DrawInvite () {
		if(ClientSettingsDataManager.JSEval("DrawInvite")) return;

		GUI.skin				= GUISkinRef;
		GUI.color				= new Color(1.0f, 1.0f, 1.0f, cinematicInviteFader.alpha);
		
		GUI.BeginGroup( new Rect( bgXPos, bgYPos, bgWidth, bgHeight ) );
		GUI.Label( new Rect(0, 0, bgWidth, bgHeight), "", bgStyle );

		// Quit only starts the fade-out; no metric is reported for it.
		if( GUI.Button ( new Rect( quitBtnXPos, quitBtnYPos, quitBtnWidth, quitBtnHeight ), quitGUIContent, quitStyle ) ) {
			PelranoLog.Ben("QUIT THIS JAM!");
			StopDrawingInvite();
		}

		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		GUI.Label(new Rect(0, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);

		GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);

		GUI.Label(new Rect(messageXPos, messageYPos, messageWidth, messageHeight), messageTxt, messageStyle);
		
		if( GUI.Button ( new Rect( fbBtnXPos, fbBtnYPos, fbBtnWidth, fbBtnHeight ), fbGUIContent, fbStyle ) ) {
			PelranoLog.Ben("FACEBOOK POST THIS JAM!");
			Metrics.Report(new string[] {"WhaleCinematic", "FacebookPostClicked", UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
			// Users who are already connected post straight away; others go through the Facebook
			// auth dialog first.
			if(UserManager.MyUser.FacebookConnected)
			{
				Metrics.Report(new string[] {"WhaleCinematic", "FacebookAlreadyConnected", UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
				DoFacebookPost();
			}
			else
			{
				Metrics.Report(new string[] {"WhaleCinematic", "FacebookNotConnected", UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
				// NetworkManager's LoggedIn handler stays off LoggedInWithinClient while the auth
				// dialog is open. The callback adds it back on both outcomes, so that callback has
				// to run for the handler to return.
				UserManager.Singleton.LoggedInWithinClient -= NetworkManager.Singleton.LoggedIn;
				Facebook.ShowAuth ("publish_stream,offline_access", delegate(bool authorized) {
					if(authorized)
					{
						Metrics.Report(new string[] {"WhaleCinematic", "FacebookConnected", UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
						DoFacebookPost();
						GUIStateManager.facebookConnectToEmailAttempt = true;
					}
					else
					{
						// A cancelled connect only reports a metric; unlike the posting outcomes
						// it leaves the invite open.
						Metrics.Report(new string[] {"WhaleCinematic", "FacebookCancelledConnect", UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
					}
					UserManager.Singleton.LoggedInWithinClient += NetworkManager.Singleton.LoggedIn;
				});
			}
		}
		
		if(GUI.Button( new Rect( twitterBtnXPos, twitterBtnYPos, twitterBtnWidth, twitterBtnHeight), twitterGUIContent, twitterStyle)) {
			PelranoLog.Ben("START THE TWEET PROCESS!");
			Metrics.Report(new string[] {"WhaleCinematic", "TweetClicked", UserManager.MyUser.userID + "-" + (UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : "") + (UserManager.MyUser.isGuest ? "-guest" : "")});
			// The callback carries no result, so the invite closes whenever the tweet window
			// reports closing, whether or not a tweet was sent.
			Twitter.ShowTweetUI(messageTxt, delegate() { 
				Debug.LogWarning("Tweet window closed!");
				StopDrawingInvite();
			});
		}
		
		GUI.EndGroup();
	}
	#endregion	
}

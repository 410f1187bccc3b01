/*
 * Draws the personal panel along the bottom of the screen with Unity's immediate-mode GUI: a
 * background strip, the profile picture and nickname, inventory and Facebook-connect buttons,
 * guest login/signup and invite buttons, and a points progress bar with the credit count and an
 * add-credits button. Awake stores the instance in the static singleton, and the static entry
 * points forward to it. Start subscribes to user and score-data events, loads styles and sets up
 * the initial layout. Each DrawPersonalPanel call recomputes group origins and the points/credits
 * layout from the camera's screen metrics. Points changes pass through a delayed coroutine into
 * _CorePointsUpdated, which works out the level from ScoreDataManager.levels, reports level-up
 * credits and refreshes the cached values the progress bar draws.
 */
using System;
using System.Collections;
using System.Linq;
using UnityEngine;

/// <summary>
/// Receives the level number reached after a level change.
/// </summary>
public delegate void LevelUpDelegate(int level);

/// <summary>
/// All static members below read the singleton field, so they fail with a null reference until
/// Awake has run. A later Awake on another instance replaces it.
/// </summary>
public class GUIPersonalPanel : GUIManagerBase
{
	private static GUIPersonalPanel singleton;
	
	public static GUIPersonalPanel Singleton
	{
		get { return singleton; }
	}
	
	/// <summary>
	/// Called after the level cache has been refreshed. It is called once per detected level
	/// change, not once per level crossed: going from 3 to 5 in one update calls it once, with 5.
	/// </summary>
	public LevelUpDelegate LevelUp;
	
	public GUISkin GUISkinRef;
	
	public Texture2D bgImg;
	public float bgImgXPos;
	public float bgImgYPos;
	
	public float group1HorizontalModifier;
	public float group1VerticalModifier;
	
	/// <summary>
	/// Set in Start and again on every draw to half the screen width; the group4 layout is measured
	/// against it.
	/// </summary>
	private float group1Width;
	private float group1Height;
	
	public float group1XOrigin;
	public float group1YOrigin;
	
	/// <summary>
	/// Static initializers run in textual order, so bottomRowYPos and the static heights below copy
	/// 40 once; assigning btnHeight later does not change them.
	/// </summary>
	public static float btnHeight			= 40f;
	public static float bottomRowYPos		= btnHeight;
	
	private static float profileHeight		= btnHeight;
	public float iconBufferHorizontal		= 5f;
	
	public Texture2D defaultProfileImg;
	public Texture2D currentProfileImg;
	private float profileWidth				= 40f;
	
	public float usernameWidth				= 120.0f;
	private static float usernameHeight		= btnHeight;
	
	private static float inventoryHeight	= btnHeight;
	private float inventoryWidth			= 41.0f;
	
	public Texture2D facebookIcon;
	private float facebookWidth				= 40f;
	private float facebookHeight				= 40f;
	
	public float profileXPos;
	public float profileYPos;
	
	public float usernameXPos;
	public float usernameYPos;
	
	public float inventoryXPos;
	public float inventoryYPos;
	
	public float facebookXPos;
	public float facebookYPos;
	
	public float group2HorizontalModifier;
	public float group2VerticalModifier;
	
	private float group2Width;
	private float group2Height;
	
	public float group2XOrigin;
	public float group2YOrigin;
	
	private float loginWidth				= 72f;
	private float loginHeight				= 31f;
	
	private float signupWidth				= 69f;
	private float signupHeight				= 31f;
	
	private float inviteWidth				= 72f;
	private float inviteHeight				= 31f;
	
	public float group3HorizontalModifier	= 5f;
	public float group3VerticalModifier;
	
	private float group3Width;
	private float group3Height;
	
	public float group3XOrigin;
	public float group3YOrigin;
	
	public float loginXPos;
	public float loginYPos;
	
	public float signupXPos;
	public float signupYPos;
	
	public float inviteXPos;
	public float inviteYPos;
	
	private static float creditsCountHeight	= btnHeight;
	private float creditsImgWidth			= 32f;
	private float creditsImgHeight			= 32f;
	
	public float creditsCountWidth			= 50f;
	
	private float addCreditsWidth			= 51f;
	private float addCreditsHeight			= 31f;

	public float group4HorizontalModifier	= 5f;
	public float group4VerticalModifier;
	
	private float group4Width;
	private float group4Height;
	
	public float group4XOrigin;
	public float group4YOrigin;
	
	public Texture2D creditsImg;
	
	public float creditsImgXPos;
	public float creditsImgYPos;
	
	public float creditsCountXPos;
	public float creditsCountYPos;
	
	public float addCreditsXPos;
	public float addCreditsYPos;
	
	private float pointsProgressBarXOrigin;
	private float pointsProgressBarYOrigin	= 6f;
	/// <summary>
	/// Recomputed in Start and on every draw; the draw also clamps it to at most 175.
	/// </summary>
	private float pointsProgressBarWidth	= 175f;
	private float pointsProgressBarHeight	= 28f;
	
	public Texture2D pointsProgressBarBorder;
	public Texture2D pointsProgressBarBackground;
	public Texture2D pointsProgressBar;

	GUIStyle addCreditsStyle;
	GUIStyle textUsernameSmallStyle;
	GUIStyle textUsernameStyle;
	GUIStyle inventoryStyle;
	GUIStyle facebookStyle;
	GUIStyle loginStyle;
	GUIStyle signupStyle;
	GUIStyle inviteStyle;
	GUIStyle textCreditsStyle;
	GUIStyle pointsStyle;
	GUIStyle pointsWhiteStyle;

	GUIContent loginContent;
	GUIContent signupContent;
	GUIContent inventoryContent;
	private GUIContent facebookContent;
	private GUIContent myAccountContent;
	GUIContent inviteContent;
	GUIContent addCreditsContent;
	GUIContent progressBarContent;
		
	//local cache
	int localUserID		= -1;
	/// <summary>
	/// -1 means not computed yet. While localPoints is negative the bar shows "Loading...", and a
	/// localUserID that does not match makes the next update take the first-login path.
	/// </summary>
	int localLevel		= -1;
	int localPoints		= -1;
	int localPrevLevelPoints	= -1;
	int localNextLevelPoints	= -1;
	
	/// <summary>
	/// Each multiplies GUI.color alpha for its button. A click drops it to 0.25 while the Global
	/// panel loads, and the WhenPanelIsLoaded callback restores 1.
	/// </summary>
	float userSettingsButtonAlpha = 1.0f;
	float inventoryButtonAlpha = 1.0f;
	float creditsButtonAlpha = 1.0f;
	
	/// <summary>
	/// Resetting localUserID to -1 makes the next _CorePointsUpdated take the first-login branch,
	/// so switching users reports no level-up credits. Passing 0 also skips the points reward
	/// message.
	/// </summary>
	private void MyUserDataLoaded(UserData old_user, UserData new_user)
	{
		//set local cache to invalid values to force a reset
		localUserID		= -1;
		localLevel		= -1;
		localPoints		= -1;
		localPrevLevelPoints	= -1;
		localNextLevelPoints	= -1;
		
		//poke points data in so that any animations or reward text updates
		UserPointsUpdated(0);
	}
	
	/// <summary>
	/// Before score data is ready the call is dropped. The ScoreDataInited subscription in Start
	/// re-runs it once levels exist. Each call starts its own coroutine, and each one reads the
	/// current MyUser totals when it finishes.
	/// </summary>
	private void UserPointsUpdated(int new_points)
	{
		if (         ScoreDataManager.inited)
			{	StartCoroutine(PointsDelay(new_points));             }
	}
	
	IEnumerator PointsDelay(int new_points)
	{
		// The update waits at least one second in total, plus one second per poll while a video or
		// the travel camera is active.
		yield return new WaitForSeconds(0.5f);
		
		while (DatabaseManager.IsOwnershipMomentActive() || CameraManager.IsInTravelCamera())
		{
			//Do not change the score data until they finish watching the video
			//or the zoom in stuff
			yield return new WaitForSeconds(1.0f);
		}
		
		//wait a little bit before showing score data update
		yield return new WaitForSeconds(0.5f);
		
		_CorePointsUpdated(new_points);
	}
	
	/// <summary>
	/// Relies on ScoreDataManager.levels being listed in ascending points order. Example with
	/// thresholds 0 (level 1), 100 (level 2) and 250 (level 3), and a total of 180: the last
	/// threshold at or below 180 gives prev 100 and level 2, and the first one above it gives next
	/// 250. If the total passes every threshold, next stays -1 and the bar is drawn full.
	/// </summary>
	private void _CorePointsUpdated(int new_points)
	{
		int prev_level_points = -1;
		int next_level_points = -1;
		// Progress uses stored points plus addedPoints, not points alone.
		int total_points = UserManager.MyUser.points + UserManager.MyUser.addedPoints;
		int level = 0;
		bool next_level_points_found = false;
		
		Hashtable level_data = null;
		
		//Find our current level and its points
		foreach(Hashtable cur_level in ScoreDataManager.levels)
		{
			int cur_level_points = (int) cur_level["points"];
			
			if (total_points >= cur_level_points)
			{
				prev_level_points = cur_level_points;
				level = (int) cur_level["level"];
				
				level_data = cur_level;
			}
			
			// The flag keeps only the first threshold above the total, so later higher levels do
			// not overwrite next_level_points.
			if (total_points < cur_level_points && total_points >= prev_level_points && !next_level_points_found)
			{
				next_level_points = cur_level_points;
				next_level_points_found = true;
			}
		}
		
		// On a new user or after the cache reset, the values are adopted as they are, with no
		// reward or LevelUp call.
		if (localUserID != UserManager.MyUser.userID)
		{	//just logged in. just set values
			localUserID = UserManager.MyUser.userID;
			localLevel =  level;
			localPrevLevelPoints = prev_level_points;
			localNextLevelPoints = next_level_points;
		}
		else if (localLevel != level)  // you just levelled up
		{
			// Sums the rewards of every level above the cached one up to the new one; a drop pays
			// nothing.
			int coins = 0;
			foreach(Hashtable cur_level in ScoreDataManager.levels)
			{
				int cur_level_num = (int) cur_level["level"];
				if (cur_level_num > localLevel && cur_level_num <= level)
				{
					Hashtable rewards = (Hashtable) cur_level["rewards"];
					coins += (int) rewards["credits"];
				}
			}
			
			if (level > localLevel)
			{
				// The label joins userID and nickname with no separator; userID 42 and nickname
				// "ab" give "42ab".
				Metrics.ReportWithValue
				(
					coins,
					"Credits",
					string.Empty + UserManager.MyUser.userID + ( UserManager.MyUser.nickname != null ? UserManager.MyUser.nickname : string.Empty ),
					"Awarded"
				);
				
				SideMessageManager.CreditsReward(coins);
			}
			
			localLevel = level;
			localPrevLevelPoints = prev_level_points;
			localNextLevelPoints = next_level_points;
			
			// The delegate fires only for levels above 2, while the credit reward above is
			// reported for every level rise.
			if (LevelUp != null && level > 2)
			{
				LevelUp(level);
			}
		}
		
		// Updated on every path, including when the level is unchanged, so the bar fill and the
		// number advance within a level.
		localPoints = total_points;
		
		// Updates of 0, such as the forced refresh after login, show no reward message. Positive
		// gains go to the info panel or the side message, depending on the GUIStateManager flag.
		if (new_points > 0)
		{
			if(GUIStateManager.socialVariantTagCreditsIncoming)
			{
				InfoPanelMessageManager.PointsReward(new_points);
			}
			else
				SideMessageManager.PointsReward(new_points);
		}
	}
	
	/// <summary>
	/// Awake runs before Start, so other objects can use the static accessors from their own Start.
	/// </summary>
	private void Awake()
	{
		singleton = this;
	}
	
	/// <summary>
	/// The row lays out left to right, with iconBufferHorizontal (5) between items. With
	/// profileXPos 0 this gives usernameXPos 45 and inventoryXPos 170.
	/// </summary>
	void Start()
	{
		//Subscribe to events
		UserManager.Singleton.MyUserDataLoaded  += MyUserDataLoaded;
		UserManager.Singleton.UserPointsUpdated += UserPointsUpdated;
		ScoreDataManager.ScoreDataInited		+= UserPointsUpdated;
		
		group1Width = CameraManager.ScreenWidth / 2;
		group1Height = btnHeight;
		
		usernameXPos = profileXPos + profileWidth + iconBufferHorizontal;
		inventoryXPos = usernameXPos + usernameWidth + iconBufferHorizontal;
		
		group2Height = group1Height;
		
		// With loginXPos 0: signup at 77, invite at 151, group3Width 223.
		signupXPos = loginXPos + loginWidth + iconBufferHorizontal;
		inviteXPos = signupXPos + signupWidth + iconBufferHorizontal;
		
		group3Width = inviteXPos + inviteWidth;
		group3Height = group1Height;
		// Centres the 31-high buttons in the 40-high row: 20 − 15.5 = 4.5.
		signupYPos = group3Height / 2 - signupHeight / 2;
		loginYPos = signupYPos;
		inviteYPos = signupYPos;
		
		// This right-to-left credits layout uses the group3XOrigin value present at Start.
		// _DrawPersonalPanel recomputes group4 from the live origin on each call.
		group4Width = group1Width - group3XOrigin;
		
		addCreditsXPos = group4Width - addCreditsWidth - 10;
		creditsCountXPos = addCreditsXPos - creditsCountWidth - 10;
		creditsImgXPos = creditsCountXPos - creditsImgWidth - 2;
		
		pointsProgressBarWidth = creditsImgXPos - 10;
		
		group4Height = group1Height;
		creditsImgYPos = group4Height / 2 - creditsImgHeight / 2;
		addCreditsYPos = group4Height / 2 - addCreditsHeight / 2;
		
		// Replaces any facebookIcon set in the inspector with the "facebook" texture from
		// Resources.
		facebookIcon = (Texture2D)Resources.Load("facebook");
		
		addCreditsStyle = GUISkinRef.FindStyle("addcredits");
		textUsernameSmallStyle = GUISkinRef.FindStyle("txt-username-small");
		textUsernameStyle = GUISkinRef.FindStyle("txt-username");
		inventoryStyle = GUISkinRef.FindStyle("inventory");
		loginStyle = GUISkinRef.FindStyle("login");
		signupStyle = GUISkinRef.FindStyle("signup");
		facebookStyle = GUISkinRef.FindStyle("facebookbtn");
		inviteStyle = GUISkinRef.FindStyle("invite");
		textCreditsStyle = GUISkinRef.FindStyle("txt-credits");
		pointsStyle = GUISkinRef.FindStyle("txt-points");
		pointsWhiteStyle = GUISkinRef.FindStyle("txt-pointswhite");
		
		// Each button's text is empty and the second argument is its tooltip; the visible look
		// comes from the skin styles.
		loginContent = new GUIContent(string.Empty, "Login");
		signupContent = new GUIContent(string.Empty, "Signup");
		inventoryContent = new GUIContent(string.Empty, "User Info");
		facebookContent = new GUIContent(string.Empty, "Connect to Facebook - Earn 50 Credits");
		myAccountContent = new GUIContent(string.Empty, "My Profile");
		inviteContent = new GUIContent(string.Empty, "Invite");
		addCreditsContent = new GUIContent(string.Empty, "Add Credits");
		progressBarContent = new GUIContent(string.Empty, "Free Credit Event Progress");
	}

	/// <summary>
	/// Narrows the login, signup and invite buttons to 52 and re-chains their positions. It relies
	/// on Start having set loginXPos-based values first.
	/// </summary>
	public static void UpdateButtonSizeForLowerRes()
	{	singleton._UpdateButtonSizeForLowerRes();	}

	private void _UpdateButtonSizeForLowerRes()
	{
		signupWidth = 52;
		loginWidth = 52;
		inviteWidth = 52;
		
		// With loginXPos 0: signup 57, invite 114, group3Width 166.
		signupXPos = loginXPos + loginWidth + iconBufferHorizontal;
		inviteXPos = signupXPos + signupWidth + iconBufferHorizontal;
		group3Width = inviteXPos + inviteWidth;
		
		creditsImgXPos = pointsProgressBarXOrigin + pointsProgressBarWidth + 3;
		creditsCountXPos = creditsImgXPos + creditsImgWidth - 7;
		addCreditsXPos = creditsCountXPos + creditsCountWidth - 5;
		
		group4Width = addCreditsXPos + addCreditsWidth;
	}

	public static void DrawPersonalPanel()
	{	singleton._DrawPersonalPanel();	}

	private void _DrawPersonalPanel()
	{
		// When ClientSettingsDataManager.JSEval returns true for this name, nothing is drawn on
		// this call.
		if (ClientSettingsDataManager.JSEval("_DrawPersonalPanel"))
			return;
		
		GUI.skin = GUISkinRef;
		
		// Per-button alpha changes multiply this saved colour and are undone by restoring it after
		// each group.
		Color old_color = GUI.color;
		
		group1Width = CameraManager.ScreenWidth / 2;
		group1XOrigin = CameraManager.ScreenLeft + group1HorizontalModifier;
		// Each group sits group1Height above the visible bottom edge (ScreenHeight plus
		// ScreenVOffset), shifted by its own vertical modifier.
		group1YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group1VerticalModifier;
		GUI.BeginGroup(new Rect(group1XOrigin, group1YOrigin, group1Width, group1Height));

		GUI.DrawTexture(new Rect(bgImgXPos, bgImgYPos, group1Width, group1Height), bgImg);
		GUI.EndGroup();
		
		// Without a Facebook link the group widens to fit the connect button: 170 + 41 + 5 places
		// it at 216, and the width becomes 256 instead of 211.
		if (!UserManager.MyUser.FacebookConnected)
		{
			facebookXPos = inventoryXPos + inventoryWidth + iconBufferHorizontal;
			group2Width = facebookXPos + facebookWidth;
		}
		else
		{	group2Width = inventoryXPos + inventoryWidth;	}
		
		group2XOrigin = CameraManager.ScreenLeft + group2HorizontalModifier;
		group2YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group2VerticalModifier;
		GUI.BeginGroup(new Rect(group2XOrigin, group2YOrigin, group2Width, group2Height));

		GUI.color = new Color(old_color.r, old_color.g, old_color.b, old_color.a * userSettingsButtonAlpha);

		GUI.DrawTexture(new Rect(profileXPos, profileYPos, profileWidth, profileHeight), currentProfileImg);
		
		// Draws a half-size Facebook badge over the bottom-right quarter of the picture: at (20,
		// 20), 20×20 for a 40×40 picture.
		if (UserManager.Singleton.myUserDataInited &&
			UserManager.MyUser.FacebookConnected &&
			UserManager.MyUser.facebookuserid > 0)
		{
			GUI.DrawTexture(new Rect(profileXPos + profileWidth / 2, profileYPos + profileHeight / 2, profileWidth / 2, profileHeight / 2), facebookIcon);
		}
		
		// An invisible label whose only job is to carry the "My Profile" tooltip.
		GUI.Label(new Rect(profileXPos, profileYPos, profileWidth, profileHeight), myAccountContent, GUIStyle.none);
		
		if (!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(profileXPos + 12, profileYPos - 15, profileWidth, "My Profile");
		}
		
		GUI.BeginGroup(new Rect(usernameXPos, usernameYPos, usernameWidth, usernameHeight));
		
		// Nicknames longer than 12 characters switch to the smaller text style.
		if(UserManager.MyUser.nickname != string.Empty
		   && UserManager.MyUser.nickname != null)
		{
			if (UserManager.MyUser.nickname.Length > 12)
			{	GUI.Label(new Rect(0, 0, usernameWidth, usernameHeight), UserManager.MyUser.nickname, textUsernameSmallStyle);	}
			else
			{	GUI.Label(new Rect(0, 0, usernameWidth, usernameHeight), UserManager.MyUser.nickname, textUsernameStyle);	}
		}
		
		GUI.EndGroup();

		// One unstyled button covers both the picture and the name, 40 + 120 = 160 wide.
		if (GUI.Button(new Rect(profileXPos, profileYPos, profileWidth + usernameWidth, profileHeight), GUIMasterManager.singleton.emptyContent, GUIStyle.none))
		{
			// The loading panel appears only when Global is not loaded yet. Either way, the user
			// settings open from the WhenPanelIsLoaded callback.
			if (!PanelManager.PanelIsLoaded("Global"))
				GUIStateManager.OpenPanelLoadingPanel();
			
			userSettingsButtonAlpha = 0.25f;
			
			PanelManager.WhenPanelIsLoaded("Global", () => 
			{
				GUIStateManager.OpenUserSettings();
				userSettingsButtonAlpha = 1.0f;
			});
		}
		
		GUI.color = new Color(old_color.r, old_color.g, old_color.b, old_color.a * inventoryButtonAlpha);

		// During the guest click tutorial, the inventory and Facebook buttons are neither drawn
		// nor clickable.
		if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial)
		{	
			if (GUI.Button(new Rect(inventoryXPos, inventoryYPos, inventoryWidth, inventoryHeight), inventoryContent, inventoryStyle))
			{
				if (!PanelManager.PanelIsLoaded("Global"))
					GUIStateManager.OpenPanelLoadingPanel();
					
				inventoryButtonAlpha = 0.25f;
				
				PanelManager.WhenPanelIsLoaded("Global", () => 
				{
					GUIStateManager.OpenInventory();
					inventoryButtonAlpha = 1.0f;
				});
			}

			if (!GUIMasterManager.IsTooltipSetup())
			{
				GUIMasterManager.SetupToolTip(inventoryXPos, inventoryYPos - 15, inventoryWidth, "User Info");
			}
		
			if (!UserManager.MyUser.FacebookConnected)
			{
				// While a connect attempt is pending, the button is replaced by a non-clickable
				// label with the same style. Only a denied auth clears the flag; after a
				// successful auth it stays set.
				if (!GUIStateManager.facebookConnectToEmailAttempt)
				{
					if (GUI.Button(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), facebookContent, facebookStyle))
					{
						PelranoLog.Ben("SIGN UP FOR NEW FACEBOOK JAMZ!");
						
						Metrics.Report(new string[]{"FacebookConnect", "PersonalPanel", "Start"});
						
						//handy blocker for sweet, sweet rapid click-bois
						GUIStateManager.facebookConnectToEmailAttempt = true;
										
						// Requests the permissions in the first argument; the callback receives
						// whether the user authorized.
						Facebook.ShowAuth
						(
							"publish_stream,offline_access",
							(authorized) =>
							{
								if (authorized)
								{
									PelranoLog.Ben("FACEBOOK MERGE - SUCCESS");
									PelranoLog.Ben("FACEBOOK MERGE - SUCCESS");
									PelranoLog.Ben("FACEBOOK MERGE - SUCCESS");
									
									GUIStateManager.OpenFacebookConnectPanel(true);
									
									Metrics.Report(new string[]{"FacebookConnect", "PersonalPanel", "SUCCESS" + UserManager.MyUser.userID + "-" + UserManager.MyUser.nickname});
								}
								else
								{
									Debug.LogWarning("FACEBOOK MERGE - Denied");
									Debug.LogWarning("FACEBOOK MERGE - Denied");
									Debug.LogWarning("FACEBOOK MERGE - Denied");
									
									Metrics.Report(new string[]{"FacebookConnect", "PersonalPanel", "FAILED" + UserManager.MyUser.userID + "-" + UserManager.MyUser.nickname});
									
									//enable that sweet sweet button City
									GUIStateManager.facebookConnectToEmailAttempt = false;
								}
							}
						);
					}
					
					if (!GUIMasterManager.IsTooltipSetup())
					{
						GUIMasterManager.SetupToolTip(facebookXPos, facebookYPos - 15, facebookWidth, "Connect to Facebook - Earn 50 Credits");
					}
				}
				else
				{
					GUI.Label(new Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), facebookContent, facebookStyle);
				}
			}
		}
		
		GUI.color = old_color;
		
		GUI.EndGroup();
		
		// The tooltip area is 100 wider than the group so that tooltip text near the right edge is
		// not clipped.
		GUIMasterManager.DrawTooltipAfterGroup(group2XOrigin, group2YOrigin, group2Width + 100, group2Height);
		
		// Group3 starts right after group2, with the gap scaled by GUIGraffitiManager.GetXScale().
		group3XOrigin = group2XOrigin + group2Width + group3HorizontalModifier * GUIGraffitiManager.GetXScale();
		group3YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group3VerticalModifier;
		GUI.BeginGroup(new Rect(group3XOrigin, group3YOrigin, group3Width, group3Height));
		
		// Guests see login and signup, and invite follows them (77 + 69 + 5 = 151 with default
		// widths). Other users have invite alone at x 0.
		if (UserManager.MyUser.isGuest && GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial)
		{
			if (GUI.Button(new Rect(loginXPos, loginYPos, loginWidth, loginHeight), loginContent, loginStyle))
			{
				GUIStateManager.OpenLogin();
			}
			if (GUI.Button(new Rect(signupXPos, signupYPos, signupWidth, signupHeight), signupContent, signupStyle))
			{
				GUIStateManager.OpenSignUp();
			}
			inviteXPos = signupXPos + signupWidth + iconBufferHorizontal;
		}
		else
		{
			inviteXPos = 0;
		}
		
		if (GUIStateManager.BluActiveState != BluActiveStateEnum.GuestClickTutorial)
		{
			if (GUI.Button(new Rect(inviteXPos, inviteYPos, inviteWidth, inviteHeight), inviteContent, inviteStyle))
			{
				GUIStateManager.OpenInvite();
			}
		}
		
		GUI.EndGroup();
		
		// Group4 takes the rest of the left half of the screen. Example for a non-guest: screen
		// 1280 gives group1Width 640; with group3XOrigin 270, inviteXPos 0 and inviteWidth 72, the
		// width is 640 − 270 − 0 − 72 − 10 = 288.
		if (!UserManager.MyUser.isGuest)
			group4Width = group1Width - group3XOrigin - inviteXPos - inviteWidth - 10;
		else
		{
			pointsProgressBarXOrigin = 0;
			group4Width = group1Width - group3XOrigin - group3Width - 10;
		}
		// Credits controls are placed right to left from the group's right edge. Continuing the
		// example: addCredits 232, count 172, image 140, bar width 130, bar origin 0.
		addCreditsXPos = group4Width - addCreditsWidth - 5;
		creditsCountXPos = addCreditsXPos - creditsCountWidth - 10;
		creditsImgXPos = creditsCountXPos - creditsImgWidth;
		
		pointsProgressBarWidth = creditsImgXPos - 10;
		if (pointsProgressBarWidth > 175)
		{	pointsProgressBarWidth = 175;	}
			
		pointsProgressBarXOrigin = creditsImgXPos - pointsProgressBarWidth - 10;
		
		// The group's right edge sits 5 to the left of half the screen width.
		group4XOrigin = CameraManager.ScreenWidth / 2 - group4Width - 5;
		group4YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group4VerticalModifier;
		GUI.BeginGroup(new Rect(group4XOrigin, group4YOrigin, group4Width, group4Height));
		
		GUI.DrawTexture(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), pointsProgressBarBackground);
		
		if (GUI.Button(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), progressBarContent, GUIStyle.none))
		{
			GUIStateManager.OpenCreditsHelpPanel();
		}	
		
		if (!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(pointsProgressBarXOrigin, pointsProgressBarYOrigin - 18, pointsProgressBarWidth, "Free Credit Event Progress");
		}
		
		// Float division; with prev 100, next 250 and 180 points: 80 / 150 ≈ 0.53 of the bar
		// width.
		float total_points_needed = localNextLevelPoints - localPrevLevelPoints;
		
		float percentage = (localPoints - localPrevLevelPoints) / total_points_needed;
		float bar_width = percentage * pointsProgressBarWidth;
		
		// No higher level was found, so the bar is drawn full.
		if (localNextLevelPoints < 0)
		{
			bar_width = pointsProgressBarWidth;
		}

		// A clipping group bar_width wide reveals only the left part of the full-width fill
		// texture.
		GUI.BeginGroup(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, bar_width, pointsProgressBarHeight));
		
		GUI.DrawTexture(new Rect(0, 0, pointsProgressBarWidth, pointsProgressBarHeight), pointsProgressBar);
		
		// The number is drawn inside the clipped fill and again after the border, so the points
		// text stays on top of the border layer.
		if (localPoints < 0)
		{
			GUI.Label(new Rect(0f, 0f, pointsProgressBarWidth, pointsProgressBarHeight), "Loading...", pointsStyle);
		}
		else
		{
			GUI.Label(new Rect(0f, 0f, pointsProgressBarWidth, pointsProgressBarHeight), "" + localPoints, pointsStyle);
		}

		GUI.EndGroup();
		
		GUI.DrawTexture(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), pointsProgressBarBorder);
		
		if (localPoints < 0)
		{
			GUI.Label(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), "Loading...", pointsStyle);
			// The second label, offset by one pixel in pointsWhiteStyle, is drawn over the first.
			GUI.Label(new Rect(pointsProgressBarXOrigin + 1, pointsProgressBarYOrigin + 1, pointsProgressBarWidth, pointsProgressBarHeight), "Loading...", pointsWhiteStyle);
		}
		else
		{
			GUI.Label(new Rect(pointsProgressBarXOrigin, pointsProgressBarYOrigin, pointsProgressBarWidth, pointsProgressBarHeight), "" + localPoints, pointsStyle);
			GUI.Label(new Rect(pointsProgressBarXOrigin + 1, pointsProgressBarYOrigin + 1, pointsProgressBarWidth, pointsProgressBarHeight), "" + localPoints, pointsWhiteStyle);
		}
		
		// Shows the current credit balance from MyUser.
		GUI.Label(new Rect(creditsImgXPos, creditsImgYPos, creditsImgWidth, creditsImgHeight), creditsImg);	
		GUI.Label(new Rect(creditsCountXPos, creditsCountYPos, creditsCountWidth, creditsCountHeight), UserManager.MyUser.credits.ToString(), textCreditsStyle);
		
		// Dims only the add-credits button while the Global panel loads.
		GUI.color = new Color(old_color.r, old_color.g, old_color.b, old_color.a * creditsButtonAlpha);
		
		if (GUI.Button(new Rect(addCreditsXPos, addCreditsYPos, addCreditsWidth, addCreditsHeight), addCreditsContent, addCreditsStyle))
		{
			if (!PanelManager.PanelIsLoaded("Global"))
				GUIStateManager.OpenPanelLoadingPanel();
				
			creditsButtonAlpha = 0.25f;
			
			PanelManager.WhenPanelIsLoaded("Global", () => 
			{
				Metrics.Report(new string[]{"CreditFlow", "OpenPage", "Unity-PersonalPanel"});
				
				GUIStateManager.OpenCreditsPanel();
				creditsButtonAlpha = 1.0f;
			});
		}
		
		if (!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(addCreditsXPos, addCreditsYPos - 18, addCreditsWidth, "Add Credits");
		}
		
		GUI.EndGroup();
		
		GUI.color = old_color;
		
		// The tooltip area is 50 wider than the group.
		GUIMasterManager.DrawTooltipAfterGroup(group4XOrigin, group4YOrigin, group4Width + 50, group4Height);
	}
	
	/// <summary>
	/// A null texture resets the picture to defaultProfileImg.
	/// </summary>
	public static void UpdateProfileImage(Texture2D texture)
	{
		if (texture == null)
		{
			singleton.currentProfileImg = singleton.defaultProfileImg;
		}
		else
		{
			DebugDisplay.AddDebugText("UPDATED PROFILE IMAGE");
			singleton.currentProfileImg = texture;
		}
	}

	/// <summary>
	/// Returns whatever UpdateProfileImage last set, or the inspector value before any update.
	/// </summary>
	public static Texture2D GetProfileImage()
	{
		return singleton.currentProfileImg;
	}
}

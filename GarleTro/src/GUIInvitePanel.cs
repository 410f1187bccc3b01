/*
 * Draws a centred invite panel through GUIMasterManager.Render, showing a reward with a fallback
 * name and image, a Facebook invite button, an email button, and Skip and Next controls. The email
 * button opens a popup form drawn by a second Render handler, which checks the name and email
 * fields, posts them to the user invite API and then shows the server's message or a local
 * message. isInviteSent is set by either a Facebook or an email invite and enables Next. Stopping
 * fades the panel, then after a two-second timeout removes its click area and render handlers and
 * raises InvitePanelDestroyed.
 */
using System.Collections;

public delegate void InvitePanelDestroyedDelegate();

public class GUIInvitePanel : GUIManagerBase 
{
	/// <summary>
	/// Set in Awake. The static Start and Stop wrappers call through it, so they need an instance
	/// that has already woken.
	/// </summary>
	private static GUIInvitePanel singleton;
	private static Log log = Log.GetLog(typeof(GUIInvitePanel).FullName);  
	public static GUIInvitePanel Singleton 
	{
		get { return singleton; } 
	}

	public UnityEngine.GUISkin GUISkinRef;

	/// <summary>
	/// Raised once at the end of the stop timeout, after both render handlers are gone.
	/// </summary>
	public InvitePanelDestroyedDelegate InvitePanelDestroyed;

	private void Awake()
	{
		singleton = this;
	}
	
	// STYLES:
	public float bgWidth; 
	public float bgHeight;
	public float bgXPos;
	public float bgYPos;
	public float defaultHorizontalBuffer;
	public float rewardInviteHorizontalBuffer;
	public float defaultPopupHorizontalBuffer;
	/// <summary>
	/// Built when the panel starts drawing. The same Rect is passed to the click validator's
	/// RemoveArea when drawing stops, and both draw methods open their outer group with it.
	/// </summary>
	private UnityEngine.Rect panelRect;
	private UnityEngine.GUIStyle bgStyle;

	/// <summary>
	/// Once true it stays true for the panel's lifetime. The Facebook callback ORs into it and a
	/// successful email sets it, so Next stays active.
	/// </summary>
	public bool isInviteSent = false;
	public bool isPopupVisible = false;
	/// <summary>
	/// Switches the popup from the form to the message view. Both validation failures and server
	/// results set it, including a successful send.
	/// </summary>
	public bool isErrorLogged = false;
	/// <summary>
	/// While true, the popup shows only a sending label with no Close button, so it cannot be
	/// dismissed until the request callback clears the flag.
	/// </summary>
	public bool isSendingEmailInvite = false;

	// TITLE:
	public float titleYPos;
	public float titleWidth; 
	public float titleHeight; 
	public string titleTxt;
	private UnityEngine.GUIStyle titleStyle;

	// REWARD INFO:
	public float rewardGroupXPos;
	public float rewardGroupYPos;
	public float rewardGroupWidth;
	public float rewardGroupHeight;
	public Hashtable rewardData;
	
	public float rewardNameXPos;
	public float rewardNameYPos;
	public float rewardNameWidth;
	public float rewardNameHeight;
	public string rewardNameTxt = string.Empty;
	private UnityEngine.GUIStyle rewardNameStyle;

	public float rewardXPos;
	public float rewardYPos;
	public float rewardWidth;
	public float rewardHeight;
	public bool isRewardUploaded = false;

	public float rewardDetailsXPos;
	public float rewardDetailsYPos;
	public float rewardDetailsWidth;
	public float rewardDetailsHeight;
	public string rewardDetailsTxt = "Earn a unique fish for every successful invite";
	private UnityEngine.GUIStyle rewardDetailsStyle;
	private UnityEngine.GUIStyle containerStyle;

	// FACEBOOK PLACEMENT:
	public float facebookGroupXPos;
	public float facebookGroupYPos;
	public float facebookGroupWidth;
	public float facebookGroupHeight;
	public float inviteGroupLabelXPos;
	public float inviteGroupLabelYPos;
	public float inviteGroupLabelWidth;
	public float inviteGroupLabelHeight;
	public string inviteGroupLabelTxt = "Send invites:";
	public float facebookLabelXPos;
	public float facebookLabelYPos;
	public float facebookLabelWidth;
	public float facebookLabelHeight;
	private UnityEngine.GUIStyle facebookLabelStyle;
	public string facebookLabelTxt = "facebook";
	
	public float facebookXPos;
	public float facebookYPos;
	public float facebookWidth;
	public float facebookHeight;
	public UnityEngine.GUIStyle facebookStyle;

	// EMAIL PLACEMENT:
	public float emailGroupXPos;
	public float emailGroupYPos;
	public float emailGroupWidth;
	public float emailGroupHeight;
	public float emailXPos;
	public float emailYPos;
	public float emailWidth;
	public float emailHeight;
	public UnityEngine.GUIStyle emailStyle;
	public float emailLabelXPos;
	public float emailLabelYPos;
	public float emailLabelWidth;
	public float emailLabelHeight;
	private UnityEngine.GUIStyle emailLabelStyle;
	public string emailLabelTxt = "email";

	// SEND BUTTON:
	public float sendWidth;
	public float sendHeight;
	public float sendXPos;
	public float sendYPos;
	private UnityEngine.GUIStyle sendStyle;
	private UnityEngine.GUIContent sendGUIContent;

	public float okWidth;
	public float okHeight;
	public float okXPos;
	public float okYPos;
	private UnityEngine.GUIStyle okStyle;

	// POPUP:
	public float popupWidth;
	public float popupHeight;
	public float popupXPos;
	public float popupYPos;
	public float sendingLabelYPos;
	
	public float poptitleYPos;
	public float poptitleWidth; 
	public float poptitleHeight;
	public string poptitleTxt;
	private UnityEngine.GUIStyle poptitleStyle;

	public float textfieldWidth;
	public float textfieldHeight;
	public float textfieldXPos;
	private UnityEngine.GUIStyle textfieldStyle;
	public int textfieldMaxLength;
	public int textareaMaxLength;
	public float textfieldEmailYPos;
	/// <summary>
	/// Default text for the email field. It is copied into the editable buffer below, and a buffer
	/// still equal to it counts as not filled in.
	/// </summary>
	public string textfieldEmailMessage;
	private string textfieldEmailNewMessage;
	public float textfieldNameYPos;
	public string textfieldNameMessage;
	private string textfieldNameNewMessage;
	public float textareaMessageYPos;
	public float textareaMessageHeight;
	public string textareaMessageMessage;
	private string textareaMessageNewMessage;
	private UnityEngine.GUIStyle textareaStyle;

	public float textfieldTitleXPos;
	public float textfieldTitleYPos;
	public float textfieldTitleWidth;
	public float textfieldTitleHeight;
	public float textfieldTitleTxt;
	private UnityEngine.GUIStyle textfieldTitleStyle;
	
	public string errorTitleTxt = string.Empty;
	public float errorTitleXPos;
	public float errorTitleYPos;
	public float errorTitleWidth;
	public float errorTitleHeight;
	private UnityEngine.GUIStyle errorTitleStyle;
	
	public string errorContentTxt = string.Empty;
	public float errorContentXPos;
	public float errorContentYPos;
	public float errorContentWidth;
	public float errorContentHeight;
	private UnityEngine.GUIStyle errorContentStyle;

	// CONTROLLER:
	public float controlGroupXPos;
	public float controlGroupYPos;
	public float controlGroupWidth;
	public float controlGroupHeight;
	public float nextWidth;
	public float nextHeight;
	public float nextXPos;
	public float nextYPos;
	public bool isDataEntered = false;
	private UnityEngine.GUIStyle nextStyle;
	private UnityEngine.GUIStyle nextInactiveStyle;
	public float skipWidth;
	public float skipHeight;
	public float skipXPos;
	public float skipYPos;
	private UnityEngine.GUIStyle skipStyle;
	
	public float closeXPos;
	public float closeYPos;
	public float closeWidth;
	public float closeHeight;
	private UnityEngine.GUIStyle closeStyle;

	// MISC:
	public bool firstFrameRender = true;
	/// <summary>
	/// Guards against repeated stop requests during the two-second fade. For example, Skip stays
	/// clickable while the panel fades out.
	/// </summary>
	private bool isStopping = false;

	/// <summary>
	/// Each style is looked up once here, from the tutorial skin and from this panel's own skin.
	/// GUIGraffitiManager.Singleton and GUISkinRef must therefore be available before Start runs.
	/// </summary>
	void Start()
	{
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		nextStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next");
		nextInactiveStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next-inactive");
		skipStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("skip");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		textfieldStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textfield");
		poptitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-popuptitle");
		errorTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errortitle");
		errorContentStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errorcontent");
		textareaStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textarea");
		closeStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("close");
		textfieldTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-textfieldtitle");

		containerStyle = GUISkinRef.FindStyle("container");
		facebookStyle = GUISkinRef.FindStyle("facebook");
		emailStyle = GUISkinRef.FindStyle("email");
		sendStyle = GUISkinRef.FindStyle("send");
		rewardNameStyle = GUISkinRef.FindStyle("txt-rewardname"); 
		rewardDetailsStyle = GUISkinRef.FindStyle("txt-rewarddetails");
		facebookLabelStyle = GUISkinRef.FindStyle("txt-facebook");
		emailLabelStyle = GUISkinRef.FindStyle("txt-email");
		okStyle = GUISkinRef.FindStyle("ok");
		invitePanelFader.alpha = 0;
	}
	
	public static void StartDrawingInvitePanel()
	{
		singleton._StartDrawingInvitePanel();
	}

	public void _StartDrawingInvitePanel()
	{
		// When JSEval returns true for this key, the panel does not start at all: no metrics,
		// click area or render handler.
		if(ClientSettingsDataManager.JSEval("_StartDrawingInvitePanel"))
		{
			return;
		}

		PelranoLog.Ben("INVITE PANEL - START");
		Metrics.Report("Tutorial-FUE1", "InvitePanel", "Shown");

		// Centres the panel on screen. For example, with ScreenWidth 1024 and bgWidth 600, bgXPos
		// is 512 - 300 = 212; the vertical position also adds ScreenVOffset.
		bgXPos = CameraManager.ScreenWidth/2 - bgWidth/2;
		bgYPos = CameraManager.ScreenHeight/2 - bgHeight/2 + CameraManager.ScreenVOffset;
		panelRect = new UnityEngine.Rect(bgXPos, bgYPos, bgWidth, bgHeight);

		// Registers the panel's screen area with the click validator. The area is removed again by
		// Rect in the stop timeout, so panelRect must stay the same until then.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		UnityEngine.Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

		rewardData = GUIFloatingPanel.GetInitialRewardData();

		// The fader starts at zero and fades in over one second, and DrawInvitePanel reads its
		// alpha every frame. isStopping is cleared so a later stop request is honoured again.
		invitePanelFader.alpha = 0;
		invitePanelFader.fadeInTime = 1;
		isStopping = false;
		GUIMasterManager.Render += DrawInvitePanel;
	}

	public static void StopDrawingInvitePanel()
	{
		singleton._StopDrawingInvitePanel();
	}
	
	public void _StopDrawingInvitePanel()
	{
		if (isStopping)
		{
			return;
		}
		isStopping = true;
		PelranoLog.Ben("INVITE PANEL - STOP");
		// Starts a one-second fade-out from full opacity. The panel keeps drawing, and its buttons
		// stay live, until the timeout below removes the handler.
		invitePanelFader.alpha = 1;
		invitePanelFader.fadeOutTime = 1;

		// Teardown waits two seconds so the fade-out can finish. Cleanup runs in this order: click
		// area, then popup if open, then render handler, then the destroyed event.
		TimingManager.setTimeout(2f, delegate()
		{
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			UnityEngine.Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
	
			if (isPopupVisible)
			{
				StopDrawingPopUp();
			}
			GUIMasterManager.Render -= DrawInvitePanel;
			if (InvitePanelDestroyed != null)
			{
				InvitePanelDestroyed();
			}
		});
	}

	public void StartDrawingPopUp()
	{
		PelranoLog.Ben("INVITE PANEL - POPUP - START");
		
		// Each time the popup opens, the editable buffers are reset from the default texts. The
		// message default then has every "[n]" turned into a space and two newlines, which
		// replaces the plain copy made just above.
		textfieldNameNewMessage = textfieldNameMessage;
		textfieldEmailNewMessage = textfieldEmailMessage;
		textareaMessageNewMessage = textareaMessageMessage;

		textareaMessageNewMessage = textareaMessageMessage.Replace("[n]", " \n\n");

		isPopupVisible = true;
		firstFrameRender = true;
		// Halves the main panel's alpha so it appears dimmed behind the popup, which DrawPopUp
		// draws at full opacity.
		invitePanelFader.alpha = 0.5f;
		GUIMasterManager.Render += DrawPopUp;
	}
	
	public void StopDrawingPopUp()
	{
		PelranoLog.Ben("INVITE PANEL - POPUP - STOP");
		invitePanelFader.alpha = 1;
		firstFrameRender = true;
		isPopupVisible = false;
		// Clearing the message flag makes the form, not a leftover message, show when the popup
		// next opens.
		isErrorLogged = false;
		GUIMasterManager.Render -= DrawPopUp;
	}

	private void DrawInvitePanel()
	{
		// The same JSEval hook as in start, checked every frame. A true result skips drawing this
		// frame only.
		if(ClientSettingsDataManager.JSEval("DrawInvitePanel"))
		{
			return;
		}

		titleYPos = 20;
		titleWidth = bgWidth;

		rewardGroupXPos = defaultHorizontalBuffer;
		// The reward column stacks the name, the image and the details with 5-pixel gaps, plus 15
		// more. For example, heights 30, 100 and 40 give 30 + 100 + 40 + 25 = 195.
		rewardGroupWidth = rewardWidth + 20;
		rewardGroupHeight = rewardNameHeight + rewardHeight + rewardDetailsHeight + 25; 
		rewardGroupYPos = titleYPos + titleHeight + 50;

		rewardNameXPos = 0;
		rewardNameYPos = 0;
		rewardNameWidth = rewardGroupWidth;
		
		rewardYPos = rewardNameYPos + rewardNameHeight + 5;
		// Centres the image in a group 20 pixels wider than it, leaving 10 pixels on each side.
		rewardXPos = rewardGroupWidth/2 - rewardWidth/2;
		
		rewardDetailsXPos = rewardNameXPos;
		rewardDetailsYPos = rewardYPos + rewardHeight + 5;
		rewardDetailsWidth = rewardNameWidth;

		//======

		facebookGroupXPos = rewardGroupXPos + rewardGroupWidth + rewardInviteHorizontalBuffer;
		facebookGroupYPos = bgHeight/2 - facebookGroupHeight/2;
		
		inviteGroupLabelXPos = facebookGroupXPos;
		// Puts the "Send invites:" label directly above the group, using the value
		// inviteGroupLabelHeight holds before it is set to 30 on the next lines.
		inviteGroupLabelYPos = facebookGroupYPos - inviteGroupLabelHeight;
		inviteGroupLabelWidth = facebookGroupWidth;
		inviteGroupLabelHeight = 30;

		// Places the two buttons on either side of the group's centre with a 50-pixel gap. For
		// example, with a group width of 300 and a Facebook width of 80, Facebook is at 150 - 80 -
		// 25 = 45 and email is at 175.
		facebookXPos = facebookGroupWidth/2 - facebookWidth - 25;
		facebookYPos = facebookGroupHeight/2 - facebookHeight/2;

		facebookLabelXPos = facebookXPos;
		facebookLabelYPos = facebookYPos + facebookHeight + 5;

		emailXPos = facebookGroupWidth/2 + 25;
		emailYPos = facebookYPos;
		
		emailLabelXPos = emailXPos;
		emailLabelYPos = emailYPos + emailHeight + 5;
		
		//======
		
		controlGroupYPos = bgHeight - controlGroupHeight;
		controlGroupXPos = 0;
		controlGroupWidth = bgWidth;
		
		skipXPos = 15;
		skipYPos = controlGroupHeight - skipHeight - 15; 

		nextXPos = controlGroupWidth - nextWidth - 15;
		nextYPos = controlGroupHeight - nextHeight - 15;

		UnityEngine.GUI.skin = GUISkinRef;
		// Applies the fader alpha to everything drawn below, so all panel elements fade together.
		UnityEngine.GUI.color = new UnityEngine.Color(1, 1, 1, invitePanelFader.alpha);

		UnityEngine.GUI.BeginGroup(panelRect);
		UnityEngine.GUI.Label(new UnityEngine.Rect(0, 0, bgWidth, bgHeight), "", bgStyle);

		UnityEngine.GUI.Label(new UnityEngine.Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);

		//======

		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(rewardGroupXPos, rewardGroupYPos, rewardGroupWidth, rewardGroupHeight));
		// Falls back to a fixed name and GUIMasterManager's default fish image when rewardData is
		// null or lacks the "name" or "variantImg" entry.
		UnityEngine.GUI.Label(
			new UnityEngine.Rect(rewardNameXPos, rewardNameYPos, rewardNameWidth, rewardNameHeight),
			rewardData != null && rewardData["name"] != null ? (string)rewardData["name"] : "A Unique Species",
			rewardNameStyle);
		
		UnityEngine.GUI.DrawTexture(new UnityEngine.Rect(rewardXPos, rewardYPos, rewardWidth, rewardHeight), 
		                            rewardData != null && rewardData["variantImg"] != null ? 
		                            (UnityEngine.Texture2D)rewardData["variantImg"] : GUIMasterManager.singleton.defaultFishImage);
		
		UnityEngine.GUI.Label(new UnityEngine.Rect(rewardDetailsXPos, rewardDetailsYPos, rewardDetailsWidth, rewardDetailsHeight), rewardDetailsTxt, rewardDetailsStyle);
		UnityEngine.GUI.EndGroup();

		//======

		UnityEngine.GUI.Label(new UnityEngine.Rect(inviteGroupLabelXPos, inviteGroupLabelYPos, inviteGroupLabelWidth, inviteGroupLabelHeight), inviteGroupLabelTxt, facebookLabelStyle);
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(facebookGroupXPos, facebookGroupYPos, facebookGroupWidth, facebookGroupHeight));
		UnityEngine.GUI.Label(new UnityEngine.Rect(0, 0, facebookGroupWidth, facebookGroupHeight), "", containerStyle);
		UnityEngine.GUI.Label(new UnityEngine.Rect(facebookLabelXPos, facebookLabelYPos, facebookLabelWidth, facebookLabelHeight), facebookLabelTxt, facebookLabelStyle);
		// While the popup is open, both invite buttons are drawn as plain labels in the same
		// style, so they look unchanged but cannot be clicked.
		if (isPopupVisible)
		{
			UnityEngine.GUI.Label(new UnityEngine.Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, facebookStyle);
		}
		else if (UnityEngine.GUI.Button(new UnityEngine.Rect(facebookXPos, facebookYPos, facebookWidth, facebookHeight), string.Empty, facebookStyle))
		{
			Metrics.Report("Invite", "OpenPanel", "Facebook");
			Facebook.ShowInvite
			(
				delegate(bool sent) 
				{
					// OR-ing keeps an earlier success. A later dialog that reports false does not
					// clear the flag.
					isInviteSent = isInviteSent || sent;
				}
			);
			
			Metrics.Report("Tutorial-FUE1", "InvitePanel", "FacebookClicked");
		}
		
		UnityEngine.GUI.Label(new UnityEngine.Rect(emailLabelXPos, emailLabelYPos, emailLabelWidth, emailLabelHeight), emailLabelTxt, emailLabelStyle);
		if (isPopupVisible)
		{
			UnityEngine.GUI.Label(new UnityEngine.Rect(emailXPos, emailYPos, emailWidth, emailHeight), string.Empty, emailStyle);
		}
		else if (UnityEngine.GUI.Button(new UnityEngine.Rect(emailXPos, emailYPos, emailWidth, emailHeight), string.Empty, emailStyle))
		{
			StartDrawingPopUp();
			Metrics.Report("Tutorial-FUE1", "InvitePanel", "EmailClicked");
		}
		UnityEngine.GUI.EndGroup();

		//======

		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(controlGroupXPos, controlGroupYPos, controlGroupWidth, controlGroupHeight));
		if (UnityEngine.GUI.Button(new UnityEngine.Rect(skipXPos, skipYPos, skipWidth, skipHeight), string.Empty, skipStyle))
		{
			PelranoLog.Ben("GUIInvitePanel - SKIP THIS PANEL!");

			StopDrawingInvitePanel();
			Metrics.Report("Tutorial-FUE1", "InvitePanel", "Skipped");
		}

		// Next is a working button only after an invite was sent. Until then the same spot shows
		// an inactive label.
		if (isInviteSent)
		{
			if (UnityEngine.GUI.Button(new UnityEngine.Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextStyle))
			{
				PelranoLog.Ben("GUIInvitePanel - DATA ENTERED!!! NEXT PANEL PLEASE!!");
				
				StopDrawingInvitePanel();
				Metrics.Report("Tutorial-FUE1", "InvitePanel", "Next");
			}
		}
		else
		{
			UnityEngine.GUI.Label(new UnityEngine.Rect(nextXPos, nextYPos, nextWidth, nextHeight), string.Empty, nextInactiveStyle);
		}

		UnityEngine.GUI.EndGroup(); 

		UnityEngine.GUI.EndGroup();

		// Runs once after the panel starts and again after each popup close, because closing
		// resets firstFrameRender. It requests focus on the control named "email".
		if (firstFrameRender && !isPopupVisible) 
		{
			firstFrameRender = false;
			UnityEngine.GUI.FocusControl("email");
		}
	}

	/// <summary>
	/// Positions here are relative to panelRect, because the popup is drawn inside that group. The
	/// popup rect itself is centred within the panel.
	/// </summary>
	private void DrawPopUp()
	{
		popupXPos = bgWidth/2 - popupWidth/2;
		popupYPos = bgHeight/2 - popupHeight/2;

		// Uses the main title height to centre the sending label vertically in the popup.
		sendingLabelYPos = popupHeight/2 - titleHeight/2;

		poptitleYPos = 10; 
		poptitleWidth = popupWidth;

		// Input fields are right-aligned inside the buffer, and their titles fill the space from
		// the left buffer to 25 pixels before the field. For example, with a popup width of 500, a
		// field width of 300 and a buffer of 20, the field starts at 180 and the title is 180 - 20
		// - 25 = 135 wide.
		textfieldXPos = popupWidth - textfieldWidth - defaultPopupHorizontalBuffer;

		textfieldTitleXPos = defaultPopupHorizontalBuffer;
		textfieldTitleWidth = textfieldXPos - defaultPopupHorizontalBuffer - 25;
		textfieldTitleHeight = textfieldHeight;

		// The name, email and message rows stack under the popup title: 20 pixels below the title,
		// then 5 pixels between rows.
		textfieldNameYPos = poptitleYPos + poptitleHeight + 20;

		textfieldEmailYPos = textfieldNameYPos + textfieldHeight + 5;

		textareaMessageYPos = textfieldEmailYPos + textfieldHeight + 5;

		//Send button on pop-up:
		sendXPos = popupWidth - sendWidth - 15;
		sendYPos = popupHeight - sendHeight - 15;

		//Ok Button for error:
		okXPos = popupWidth/2 - okWidth/2; 
		okYPos = popupHeight - okHeight - 25;

		//Close pop-up:
		closeXPos = popupWidth - closeWidth - 15;
		closeYPos = 15;

		//Error Title:
		errorTitleXPos = 0;
		errorTitleWidth = popupWidth;
		errorTitleYPos = poptitleYPos + poptitleHeight + 40;

		//Error Content:
		errorContentXPos = 0;
		errorContentWidth = popupWidth;
		errorContentYPos = errorTitleYPos + errorTitleHeight + 25; 

		UnityEngine.GUI.skin = GUISkinRef;
		// Resets the colour to fully opaque so the popup is not dimmed by the fader alpha that
		// DrawInvitePanel left in GUI.color.
		UnityEngine.GUI.color = new UnityEngine.Color(1, 1, 1, 1);
		
		UnityEngine.GUI.BeginGroup(panelRect);
		UnityEngine.GUI.BeginGroup(new UnityEngine.Rect(popupXPos, popupYPos, popupWidth, popupHeight));
		UnityEngine.GUI.Label(new UnityEngine.Rect(0, 0, popupWidth, popupHeight), "", bgStyle);
		UnityEngine.GUI.Label(new UnityEngine.Rect(0, poptitleYPos, poptitleWidth, poptitleHeight), poptitleTxt, poptitleStyle);
		
		if (isSendingEmailInvite) 
		{ 
			UnityEngine.GUI.Label(new UnityEngine.Rect(0, sendingLabelYPos, popupWidth, titleHeight), "SENDING EMAIL INVITE!", titleStyle);
		} 
		else if (!isErrorLogged) 
		{
			UnityEngine.GUI.SetNextControlName("name");
			UnityEngine.GUI.Label(new UnityEngine.Rect(textfieldTitleXPos, textfieldNameYPos, textfieldTitleWidth, textfieldTitleHeight), "name", textfieldTitleStyle);
			// TextField returns the edited text each frame, so the buffer holds what the user
			// typed, capped at textfieldMaxLength. The message area uses textareaMaxLength.
			textfieldNameNewMessage = UnityEngine.GUI.TextField(new UnityEngine.Rect(textfieldXPos, textfieldNameYPos, textfieldWidth, textfieldHeight), textfieldNameNewMessage, textfieldMaxLength, textfieldStyle);
			
			UnityEngine.GUI.SetNextControlName("email");
			UnityEngine.GUI.Label(new UnityEngine.Rect(textfieldTitleXPos, textfieldEmailYPos, textfieldTitleWidth, textfieldTitleHeight), "email", textfieldTitleStyle);
			textfieldEmailNewMessage = UnityEngine.GUI.TextField(new UnityEngine.Rect(textfieldXPos, textfieldEmailYPos, textfieldWidth, textfieldHeight), textfieldEmailNewMessage, textfieldMaxLength, textfieldStyle);
			
			UnityEngine.GUI.SetNextControlName("message");
			UnityEngine.GUI.Label(new UnityEngine.Rect(textfieldTitleXPos, textareaMessageYPos, textfieldTitleWidth, textfieldTitleHeight), "message", textfieldTitleStyle);
			textareaMessageNewMessage = UnityEngine.GUI.TextArea(new UnityEngine.Rect(textfieldXPos, textareaMessageYPos, textfieldWidth, textareaMessageHeight), textareaMessageNewMessage, textareaMaxLength, textareaStyle);
		
			if (firstFrameRender) 
			{
				firstFrameRender = false;
				UnityEngine.GUI.FocusControl("name");
			}
			
			// A valid form starts an asynchronous POST and sets isSendingEmailInvite. An invalid
			// one only raises isErrorLogged, because IsSignUpDataValid has already filled in the
			// message texts.
			if (UnityEngine.GUI.Button(new UnityEngine.Rect(sendXPos, sendYPos, sendWidth, sendHeight), string.Empty, sendStyle))
			{
				if (IsSignUpDataValid()) 
				{
					isSendingEmailInvite = true;
					Hashtable requestParams = new Hashtable();
					requestParams["toemail"] = textfieldEmailNewMessage;
					requestParams["toname"] = textfieldNameNewMessage;
					requestParams["message"] = textareaMessageNewMessage;
					requestParams["sendemail"] = true;
					// The callback runs after the frame that sent the request. It only changes
					// flags and texts, and DrawPopUp shows them on the following frames.
					new HTTP.Request("post", NetworkManager.GetAPIURL("user", "invite"), requestParams).Send((request) => {

						// On a network error, the message is chosen in order: the response
						// object's "title" and "content" if both are non-null, else the raw
						// response text with a fixed title, else a generic message.
						if (NetworkManager.Singleton.NetworkError(request, false))
					    {
							log.Trace("GUIINVITEPANEL - NETWORK ERROR DETECTED!!!");
							Hashtable responseParams = request.response.Object;
							
							if (responseParams != null)
							{
								PelranoLog.Ben("EMAIL LOGIN - NETWORK ERROR - NOT NULL!!!");
								
								string responseTitle = (string)responseParams["title"];
								string responseContent = (string)responseParams["content"];
								
								if (responseTitle != null && responseContent != null)
								{
									errorTitleTxt = responseTitle;
									errorContentTxt = responseContent;
								}
								else
								{
									errorTitleTxt = "Invite Email Failed";
									errorContentTxt = "An unknown network error was detected - please try again";
								}
							}
							else
							{
								log.Trace("GUIINVITEPANEL - NETWORK ERROR - NULL!!!");
						
								string response = request.response.Text;
								
								if (response != null)
								{
									errorTitleTxt = "Invite Email Failed";
									errorContentTxt = response;
								}
								else
								{
									errorTitleTxt = "Invite Email Failed";
									errorContentTxt = "An unknown network error was detected - please try again.";
								}
							}
							
							isSendingEmailInvite = false;
							Metrics.Report("Invite", "Failed", "Email");
							isErrorLogged = true;
							Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish", "EmailFailed");
							// On failure, name and email are reset to their defaults so the user
							// has to enter them again; the message text is kept.
							textfieldEmailNewMessage = textfieldEmailMessage;
							textfieldNameNewMessage = textfieldNameMessage;
						}
						else
						{
							// On success, the message view is reused to show a confirmation.
							// isInviteSent enables Next, and the name and email fields are cleared
							// back to their defaults for another invite.
							isSendingEmailInvite = false;
							Metrics.Report("Invite", "Sent", "Email");
							errorTitleTxt = "Email Sent";
							errorContentTxt = "Success! Please send another =)";
							isInviteSent = true;
							textfieldEmailNewMessage = textfieldEmailMessage;
							textfieldNameNewMessage = textfieldNameMessage;
							isErrorLogged = true;
							Metrics.Report("Tutorial-FUE1", "InvitePanel", "EmailSent");
						}
					});
				}
				else
				{
					//Error has been logged from IsSignUpDataValid...
					isErrorLogged = true;
				}
			}
			
			if (UnityEngine.GUI.Button(new UnityEngine.Rect(closeXPos, closeYPos, closeWidth, closeHeight), string.Empty, closeStyle))
			{
				StopDrawingPopUp();
			}
			
		}
		else 
		{
			UnityEngine.GUI.Label(new UnityEngine.Rect(errorTitleXPos, errorTitleYPos, errorTitleWidth, errorTitleHeight), errorTitleTxt, errorTitleStyle);
			UnityEngine.GUI.Label(new UnityEngine.Rect(errorContentXPos, errorContentYPos, errorContentWidth, errorContentHeight), errorContentTxt, errorContentStyle);
			
			// OK returns to the form with the current buffers. It clears the texts but leaves the
			// popup open.
			if (UnityEngine.GUI.Button(new UnityEngine.Rect(okXPos, okYPos, okWidth, okHeight), string.Empty, okStyle))
			{
				isErrorLogged = false;
				errorTitleTxt = string.Empty;
				errorContentTxt = string.Empty;
			}
		}
		
		
		UnityEngine.GUI.EndGroup();
		UnityEngine.GUI.EndGroup();
	}

	/// <summary>
	/// Sets the error texts and returns false on the first failing check. The caller shows them by
	/// setting isErrorLogged.
	/// </summary>
	private bool IsSignUpDataValid()
	{
		//ERRORS:
		if (textfieldEmailMessage == textfieldEmailNewMessage ||
		    textfieldNameNewMessage == textfieldNameMessage)
		{
			// A buffer still equal to its default text counts as empty. This applies to email and
			// name; the message is not checked.
			errorTitleTxt = "Please fill out all fields";
			errorContentTxt = "Please enter the name and email of a friend to send them an invite!";

			return false;
		}

		//Email isn't valid because @ or . is missing:
		if (!textfieldEmailNewMessage.Contains("@") || 
		    !textfieldEmailNewMessage.Contains("."))
		{
			// Only checks that '@' and '.' both appear somewhere. For example, "a@b" fails because
			// it has no '.', and the email buffer is emptied.
			errorTitleTxt = "Email not valid";
			errorContentTxt = "Please re-enter a legitimate email to sign up for elneDex";
			textfieldEmailNewMessage = string.Empty;
			return false;
		}
		return true;
	}
}

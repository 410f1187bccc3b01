/*
 * Draws a centered tutorial panel that prompts the player to invite friends, with a skip button
 * and an invite button. Starting hooks the panel into GUIMasterManager.Render and registers its
 * rect with the click validator. Stopping fades the panel, then after a timeout unhooks it,
 * removes the rect and notifies listeners. The invite button opens a Facebook invite for connected
 * users; otherwise it opens an email form popup that posts to the user/invite API and shows the
 * result in the same popup. The popup and the panel coordinate through shared flags, and sending
 * any invite makes closing the popup end the whole prompt. Awake must run before the static start
 * and stop wrappers, and Start reads skins from GUIGraffitiManager and GUIInvitePanel, so those
 * singletons must already exist.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void GUITutorialInvitePromptDestroyedDelegate();
public delegate void GUITutorialInvitePromptForTutorialDestroyedDelegate();

public class GUITutorialInvitePrompt : GUIManagerBase
{
	/// <summary>
	/// Set in Awake to the instance that woke last; the static Start and Stop wrappers call through
	/// it.
	/// </summary>
	private static GUITutorialInvitePrompt singleton;
	public GUISkin GUISkinRef;
	/// <summary>
	/// Invoked with no arguments, if it has listeners, at the end of the delayed stop, after the
	/// render hook and click area are removed.
	/// </summary>
	public GUITutorialInvitePromptDestroyedDelegate GUITutorialInvitePromptDestroyed;
	public GUITutorialInvitePromptForTutorialDestroyedDelegate GUITutorialInvitePromptForTutorialDestroyed;

	/// <summary>
	/// Makes the popup's focus request run on its first drawn frame only; StopDrawingPopUp sets it
	/// back to true so the next opening focuses again.
	/// </summary>
	public bool firstFrameRender = true;

	/// <summary>
	/// bgWidth and bgHeight are read as set; bgXPos and bgYPos are recomputed each time drawing
	/// starts so the panel is centered on screen.
	/// </summary>
	public float bgWidth, bgHeight, bgXPos, bgYPos;
	/// <summary>
	/// Fixed when drawing starts. It is the GUI group for every control drawn here and also the
	/// area added to and later removed from the click validator.
	/// </summary>
	Rect panelRect;
	private GUIStyle bgStyle;

	public float defaultHorizontalBuffer;
	public float rewardInviteHorizontalBuffer;
	public float defaultPopupHorizontalBuffer;

	/// <summary>
	/// Set by a Facebook dialog reporting a sent invite or by a successful email send, and never
	/// cleared here. While it is true, closing the popup also stops the whole prompt.
	/// </summary>
	public bool isInviteSent = false;
	/// <summary>
	/// True between StartDrawingPopUp and StopDrawingPopUp; while it is set, the panel's skip and
	/// invite buttons are drawn as inert labels.
	/// </summary>
	public bool isPopupVisible = false;
	/// <summary>
	/// Switches the popup from the form to the title/content message view. It is set after a failed
	/// validation and after every send result, and cleared by the OK button or by closing the
	/// popup.
	/// </summary>
	public bool isErrorLogged = false;
	/// <summary>
	/// True while the invite request is in flight; the popup then shows only a sending label, so
	/// the form and send button can't be used until the response callback clears it.
	/// </summary>
	public bool isSendingEmailInvite = false;

	//TITLE GUI
	public float titleYPos, titleWidth, titleHeight;
	public string titleTxt;
	private GUIStyle titleStyle;

	//BALLON GUI
	public Texture2D balloon;
	public float balloonWidth;
	public float balloonHeight;
	public float balloonXPos;
	public float balloonYPos;

	//FISH GUI
	public Texture2D fishPic;
	public int fishVarID;
	public float fishPicWidth;
	public float fishPicHeight;
	public float fishPicXPos;
	public float fishPicYPos;

	//USER GUI
	public Texture2D userPic;
	public float userPicWidth;
	public float userPicHeight;
	public float userPicXPos;
	public float userPicYPos;

	//SUBTITLE GUI
	public string subtitleTxt = "blahblah";
	public float subtitleXPos;
	public float subtitleYPos;
	public float subtitleWidth;
	public float subtitleHeight;
	private GUIStyle subtitleStyle;

	//SKIP GUI
	public float skipWidth;
	public float skipHeight;
	public float skipXPos;
	public float skipYPos;
	private GUIStyle skipStyle;

	//INVITE GUI
	public float inviteWidth;
	public float inviteHeight;
	public float inviteXPos;
	public float inviteYPos;
	private GUIStyle inviteStyle;

	//BOTTOM RIGHT SEND BUTTON
	public float sendWidth;
	public float sendHeight;
	public float sendXPos;
	public float sendYPos;
	private GUIStyle sendStyle;
	private GUIContent sendGUIContent;

	//OK BUTTON
	public float okWidth, okHeight, okXPos, okYPos;
	private GUIStyle okStyle;

	//POPUP GUI
	public float popupWidth;
	public float popupHeight;
	public float popupXPos;
	public float popupYPos;
	public float sendingLabelYPos;

	public float poptitleYPos, poptitleWidth, poptitleHeight;
	public string poptitleTxt;
	private GUIStyle poptitleStyle;

	//INVITE FORM TEXTFIELDS
	public float textfieldWidth;
	public float textfieldHeight;
	public float textfieldXPos;
	private GUIStyle textfieldStyle;

	// Max length for the textfields and the textarea
	public int textfieldMaxLength;
	public int textareaMaxLength;

	//email Textfield
	public float textfieldEmailYPos;
	/// <summary>
	/// Default text put back into the email field each time the popup opens and after each send;
	/// validation treats an email still equal to it as not filled in.
	/// </summary>
	public string textfieldEmailMessage;
	/// <summary>
	/// Live contents of the email field while the popup is open.
	/// </summary>
	string textfieldEmailNewMessage;

	//name textfield
	public float textfieldNameYPos;
	public string textfieldNameMessage;
	string textfieldNameNewMessage;

	// Message textarea
	public float textareaMessageYPos;
	public float textareaMessageHeight;
	public string textareaMessageMessage;
	string textareaMessageNewMessage;
	private GUIStyle textareaStyle;

	// Small Textfield Title area
	public float textfieldTitleXPos;
	public float textfieldTitleYPos;
	public float textfieldTitleWidth;
	public float textfieldTitleHeight;
	public float textfieldTitleTxt; // Not used
	private GUIStyle textfieldTitleStyle;

	//ERROR OR RESULT GUI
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

	//CLOSE GUI
	public float closeXPos;
	public float closeYPos;
	public float closeWidth;
	public float closeHeight;
	private GUIStyle closeStyle;

	/// <summary>
	/// Only while this is false does starting the prompt replace the title and subtitle with the
	/// fixed default text.
	/// </summary>
	private bool fishImageAssigned = false;
	/// <summary>
	/// Set on the first stop request and cleared in the timeout callback, so repeated stop calls in
	/// between are ignored and the skip button stays disabled during the fade.
	/// </summary>
	private bool isStopping = false;

	static Log log = Log.GetLog(typeof(GUITutorialInvitePrompt).FullName);

	public static GUITutorialInvitePrompt Singleton
	{
		get
		{
			return singleton;
		}
	}

	void Awake ()
	{
		singleton = this;
	}
	
	// Use this for initialization
	void Start ()
	{
		//TITLE
		// Get title style
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		// Get popup title style
		poptitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-popuptitle");

		//ERROR
		// Get error title style
		errorTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errortitle");
		// Get error content style
		errorContentStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-errorcontent");

		//TEXTFIELD
		// Get textfield style
		textfieldStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textfield");
		// Get textarea style
		textareaStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("textarea");
		// Get hint title style
		textfieldTitleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-textfieldtitle");

		//SEND BUTTON
		// Get send button style
		sendStyle = GUIInvitePanel.Singleton.GUISkinRef.FindStyle("send");

		//OK BUTTON
		// Get ok button style
		okStyle = GUIInvitePanel.Singleton.GUISkinRef.FindStyle("ok");

		//MISC
		// Get background and close style
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		closeStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("close");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");

		//SUBTITLE
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		//SKIP
		skipStyle = GUISkinRef.FindStyle("skip");
		//INVITE
		inviteStyle = GUISkinRef.FindStyle("invite");


		// The prompt starts fully transparent; starting to draw sets a fade-in time on the same
		// fader.
		clickPromptFader.alpha = 0.0f;
	}

	public static void StartDrawingTutorialInvitePrompt()
	{
		singleton._StartDrawingTutorialInvitePrompt();
	}

	public void _StartDrawingTutorialInvitePrompt()
	{
		// When JSEval returns true for this name, the method returns before reporting, registering
		// or hooking anything.
		if (ClientSettingsDataManager.JSEval("_StartDrawingTutorialInvitePrompt")) {
			return;
		}

		PelranoLog.Ben("StartDrawingTutorialInvitePrompt - START");
		Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish","Shown");

		//MASTER PANEL
		bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f;
		bgYPos = CameraManager.ScreenHeight / 2f - bgHeight / 2f;
		panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
		// The stop path removes this same rect, so panelRect must not change while the prompt is
		// shown.
		AgentInteractionManager.Singleton.clickValidator.AddArea(
			new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		//SETUP SUBTITLE
		if (!fishImageAssigned) {
			subtitleTxt = "Hey,\n Check out the awesome fish in elneDex.com!";
			titleTxt = "Invite your friends to elneDex!";
		}

		clickPromptFader.alpha = 0.0f;
		clickPromptFader.fadeInTime = 1f;
		// From here DrawTutorialInvitePrompt runs on each Render invocation until the delayed stop
		// unsubscribes it.
		GUIMasterManager.Render += DrawTutorialInvitePrompt;
	}

	public static void StopDrawingTutorialInvitePrompt()
	{
		singleton._StopDrawingTutorialInvitePrompt();
	}

	public void _StopDrawingTutorialInvitePrompt()
	{
		if (isStopping) {
			return;
		}
		isStopping = true;
		PelranoLog.Ben("TutorialInvite Prompt Panel - STOP");
		// The teardown below is deferred by the timeout so the fade-out can play while the panel
		// is still drawn.
		clickPromptFader.alpha = 1F;
		clickPromptFader.fadeOutTime = 1F;

		TimingManager.setTimeout(2, delegate() {
			// Unhooks this prompt from the invite panel's destroyed event, so closing that panel
			// no longer restarts it.
			GUIInvitePanel.Singleton.InvitePanelDestroyed -= StartDrawingTutorialInvitePrompt;
			
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			
			GUIMasterManager.Render -= DrawTutorialInvitePrompt;
			isStopping = false;

			if (GUITutorialInvitePromptDestroyed != null) {
				GUITutorialInvitePromptDestroyed(); // Notifies the listeners
			}
		});
	}

	/// <summary>
	/// Starts an asynchronous load; until it finishes, or if it fails, the draw falls back to the
	/// default fish image.
	/// </summary>
	public void SetInviteFishPic(int var_id) {
		fishVarID = var_id;
		StartCoroutine(LoadFishImage());
	}
	
	IEnumerator LoadFishImage() // No caching
	{
		ItemData item_data = DatabaseManager.GetItemDataForVariant(fishVarID);
		string fileName = item_data.variantImageURL;
		
		// Load the 140 version of the fish pic
		fileName = fileName.Replace("%s", "140x140");

		// If from web, load directly, else build path
		string fullImageFilePath = (fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0) ? fileName : NetworkManager.apiBaseAssetURL + fileName;
		Debug.Log("Variant FINAL url = " + fullImageFilePath);

		WWW imageBundleRequest = new WWW(fullImageFilePath);
		yield return imageBundleRequest;
		// On a network error the request is disposed and fishPic keeps its previous value.
		if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
			Debug.Log("GUITutorialStorePrompt - Variant img load - NETWORK ERROR");
			imageBundleRequest.Dispose();
			yield break;
		}
		
		fishPic = imageBundleRequest.texture;
		imageBundleRequest.Dispose();
	}

	public void StartDrawingPopUp() {
		PelranoLog.Ben("GUITUTORIALINVITE - POPUP - START");

		// Reset the textfields
		textfieldNameNewMessage = textfieldNameMessage;
		textfieldEmailNewMessage = textfieldEmailMessage;
		textareaMessageNewMessage = textareaMessageMessage;

		// "[n]" markers become line breaks, e.g. "Hi[n]Join me" becomes "Hi \n\nJoin me".
		textareaMessageNewMessage = textareaMessageMessage.Replace("[n]", " \n\n");
		isPopupVisible = true;
		// Half alpha dims the main panel behind the popup; StopDrawingPopUp restores it to 1.
		clickPromptFader.alpha = 0.5f;
		GUIMasterManager.Render += DrawPopUp;
	}

	public void StopDrawingPopUp() {
		PelranoLog.Ben("GUITUTORIALINVITE - POPUP - STOP");
		clickPromptFader.alpha = 1f;
		firstFrameRender = true;
		isPopupVisible = false;
		isErrorLogged = false;

		GUIMasterManager.Render -= DrawPopUp;
	}

	private void DrawTutorialInvitePrompt()
	{
		if (ClientSettingsDataManager.JSEval("DrawTutorialInvitePrompt")) {
			return;
		}

		//TITLE POSITIONING
		titleYPos = 20f;
		titleWidth = bgWidth;
	
		//BALLOON POSITIONING
		float sizeDiff = (balloonHeight - fishPicHeight)/2;
		// Centers the balloon and the user picture to its left, which takes 1.2 user widths
		// including the gap, as one block. Example: panel 600, balloon 400, user picture 100 give
		// balloonXPos 300 - 280/2 = 160 and userPicXPos 40, leaving 40 on each side.
		balloonXPos = bgWidth / 2 - (balloonWidth - (1.2f * userPicWidth))/ 2;
		balloonYPos = bgHeight / 2 - (balloonHeight + (0.2f * userPicHeight))/2;
	
		//SUBTITLE POSITIONING
		subtitleXPos = balloonXPos + 40 + sizeDiff;
		subtitleYPos = balloonYPos + (balloonHeight - subtitleHeight)/2;
		
		//FISH PIC POSITIONING
		fishPicXPos = balloonXPos + balloonWidth - fishPicWidth - sizeDiff;
		fishPicYPos = balloonYPos + (balloonHeight - fishPicHeight)/2;
		
		//USER PIC POSITIONING
		userPicXPos = balloonXPos - (1.2f * userPicWidth);
		userPicYPos = bgHeight - (1.8f * userPicHeight);
		
		//INVITE POSITIONING
		inviteXPos = bgWidth - inviteWidth - 20f;
		inviteYPos = bgHeight - inviteHeight - 20f;
		
		//SKIP POSITIONING
		skipXPos = 20f;
		skipYPos = bgHeight - skipHeight - 20f;
	
		GUI.skin = GUISkinRef;
		// The fader's alpha applies to every control in the group, so the whole panel fades
		// together.
		GUI.color = new Color(1, 1, 1, clickPromptFader.alpha);

		//The Panel
		GUI.BeginGroup(panelRect);

		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		
		GUI.DrawTexture(new Rect(balloonXPos, balloonYPos, balloonWidth, balloonHeight), balloon);
		
		GUI.DrawTexture(new Rect(fishPicXPos, fishPicYPos, fishPicWidth, fishPicHeight), fishPic != null ? fishPic : GUIMasterManager.singleton.defaultFishImage);

		// Uses the profile image when there is one, else the default avatar; the next line draws
		// userPic into the same rect.
		GUI.DrawTexture(new Rect(userPicXPos, userPicYPos, userPicWidth, userPicHeight),
			GUIPersonalPanel.GetProfileImage() != null ? GUIPersonalPanel.GetProfileImage() : GUIMasterManager.singleton.defaultAvatar);
		
		GUI.DrawTexture(new Rect(userPicXPos, userPicYPos, userPicWidth, userPicHeight), userPic);
		
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);

		//STOP SHOWING TUTORIAL INVITE
		if (!isPopupVisible && !isStopping)
		{
			if (GUI.Button(new Rect(skipXPos, skipYPos, skipWidth, skipHeight), string.Empty, skipStyle))
			{
				StopDrawingTutorialInvitePrompt();
				Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish","Skip");
			}
		}
		else
			GUI.Label(new Rect(skipXPos, skipYPos, skipWidth, skipHeight), string.Empty, skipStyle);

		
		//INVITE
		if (!isPopupVisible)
		{
			if (GUI.Button(new Rect(inviteXPos, inviteYPos, inviteWidth, inviteHeight), string.Empty, inviteStyle))
			{
				// Facebook-connected users get the Facebook invite dialog; everyone else gets the
				// email popup.
				if (UserManager.MyUser.FacebookConnected) {
					Metrics.Report("Invite", "OpenPanel", "Facebook");
					Facebook.ShowInvite(delegate(bool sent) {
						// The OR keeps the flag true once any dialog has reported a sent invite,
						// and any sent result closes the whole prompt.
						isInviteSent = isInviteSent || sent;
						if(isInviteSent) {
							PelranoLog.Ben("GUITUTORIALINVITE - FACEBOOK INVITE SENT - CLOSE PANEL");
							PelranoLog.Ben("GUITUTORIALINVITE - FACEBOOK INVITE SENT - CLOSE PANEL");
							PelranoLog.Ben("GUITUTORIALINVITE - FACEBOOK INVITE SENT - CLOSE PANEL");
							StopDrawingTutorialInvitePrompt();
						}
					});
					Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish","FacebookClicked");
				} else {
					StartDrawingPopUp();
					Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish","EmailClicked");
				}
			}
		}
		else
			GUI.Label(new Rect(inviteXPos, inviteYPos, inviteWidth, inviteHeight), string.Empty, inviteStyle);


		GUI.EndGroup();
	}



	private void DrawPopUp()
	{
		//POPUP POSITIONING
		// Center of Panel - Popup width/height
		popupXPos = bgWidth / 2 - popupWidth/2;
		popupYPos = bgHeight / 2 - popupHeight/2;
		// Vertically centers the sending label's row, which is titleHeight tall.
		sendingLabelYPos = popupHeight/2 - titleHeight/2;

		// Popup title
		poptitleYPos = 10f;
		poptitleWidth = popupWidth;
		
		// All textfields
		textfieldXPos = popupWidth - textfieldWidth - defaultPopupHorizontalBuffer;

		// Small textfield Title
		textfieldTitleXPos = defaultPopupHorizontalBuffer;
		textfieldTitleWidth = textfieldXPos - defaultPopupHorizontalBuffer - 25;
		textfieldTitleHeight = textfieldHeight;

		// Place the textfields
		textfieldNameYPos = poptitleYPos + poptitleHeight + 20;
		textfieldEmailYPos = textfieldNameYPos + textfieldHeight + 5f;
		textareaMessageYPos = textfieldEmailYPos + textfieldHeight + 5f;

		// Send Button
		sendXPos = popupWidth - sendWidth - 15;
		sendYPos = popupHeight - sendHeight - 15;

		// Ok Button
		okXPos = popupWidth / 2f - okWidth/2f;
		okYPos = popupHeight - okHeight - 25;

		// Popup close button
		closeXPos = popupWidth - closeWidth - 15;
		closeYPos = 15;

		// Error/result title/content
		errorTitleXPos = 0;
		errorTitleWidth = popupWidth;
		errorTitleYPos = poptitleYPos + poptitleHeight + 40;
		errorContentXPos = 0;
		errorContentWidth = popupWidth;
		errorContentYPos = errorTitleYPos + errorTitleHeight + 25;
	
		// The Popup
		GUI.skin = GUISkinRef;
		// Full alpha regardless of the fader, so the popup stays opaque while the panel behind it
		// is dimmed.
		GUI.color = new Color(1, 1, 1, 1);

		// Begin group for the panel (aka buffer)
		GUI.BeginGroup(panelRect);
		
		// Begin group for the popup (you'll notice all items drawn are relative to this group)
		GUI.BeginGroup(new Rect(popupXPos, popupYPos, popupWidth, popupHeight));
		GUI.Label(new Rect(0, 0, popupWidth, popupHeight), string.Empty, bgStyle);
		
		// Create the main title
		GUI.Label(new Rect(0, poptitleYPos, poptitleWidth, poptitleHeight), poptitleTxt, poptitleStyle);

		// This is if you're sending an email invite
		if(isSendingEmailInvite) {
			GUI.Label(new Rect(0, sendingLabelYPos, popupWidth, titleHeight), "SENDING EMAIL INVITE!", titleStyle);
		}
		else
		{

			if(!isErrorLogged)
			{
				// Place the name textfield
				GUI.SetNextControlName("name");
				GUI.Label(new Rect(textfieldTitleXPos, textfieldNameYPos, textfieldTitleWidth, textfieldTitleHeight), "name", textfieldTitleStyle);
				textfieldNameNewMessage = GUI.TextField(new Rect(textfieldXPos, textfieldNameYPos, textfieldWidth, textfieldHeight), textfieldNameNewMessage, textfieldMaxLength, textfieldStyle);

				// Place the email textfield
				GUI.SetNextControlName("email");
				GUI.Label(new Rect(textfieldTitleXPos, textfieldEmailYPos, textfieldTitleWidth, textfieldTitleHeight), "email", textfieldTitleStyle);
				textfieldEmailNewMessage = GUI.TextField(new Rect(textfieldXPos, textfieldEmailYPos, textfieldWidth, textfieldHeight), textfieldEmailNewMessage, textfieldMaxLength, textfieldStyle);
			
				// Place the message textarea
				GUI.SetNextControlName("message");
				GUI.Label(new Rect(textfieldTitleXPos, textareaMessageYPos, textfieldTitleWidth, textfieldTitleHeight), "message", textfieldTitleStyle);
				textareaMessageNewMessage = GUI.TextArea(new Rect(textfieldXPos, textareaMessageYPos, textfieldWidth, textareaMessageHeight), textareaMessageNewMessage, textareaMaxLength, textareaStyle); 
				
				// Focus the name textfield on the first frame
				if(firstFrameRender) {
					firstFrameRender = false;
					GUI.FocusControl("name");
				}
				// "onClick" event for send button
				if (GUI.Button(new Rect(sendXPos, sendYPos, sendWidth, sendHeight), string.Empty, sendStyle)) {
					// If the invite form is valid, then it will send an invite email
					if(IsSignUpDataValid()) {
						isSendingEmailInvite = true;
						Hashtable formData = new Hashtable();
						formData["toemail"] = textfieldEmailNewMessage;
						formData["toname"]  = textfieldNameNewMessage;
						formData["message"]  = textareaMessageNewMessage;
						formData["sendemail"] = true;

						HTTP.Request request = new HTTP.Request("post", NetworkManager.GetAPIURL("user","invite"), formData);
						// Both branches of the callback end with isErrorLogged set, so the message
						// view shows the outcome and the form stays hidden until OK is pressed.
						request.Send((error) => {
							if(NetworkManager.Singleton.NetworkError(request, false)) {
								log.Trace("GUITUTORIALINVITE - NETWORK ERROR DETECTED!!!");
								// Error text priority: the response object's title and content
								// when both are present, otherwise the response body text,
								// otherwise a generic message.
								Hashtable data = request.response.Object;
								if(data != null) {
									PelranoLog.Ben("GUITUTORIALINVITE - NETWORK ERROR - NOT NULL!!!");
									string errTitle = (string)data["title"];
									string errMsg = (string)data["content"];
									if(errTitle != null && errMsg != null) {
										errorTitleTxt = errTitle;
										errorContentTxt = errMsg;
									}
									else {
										errorTitleTxt = "Invite Email Failed";
										errorContentTxt = "An unknown network error was detected - please try again";
									}
								}
								else {
									log.Trace("GUITUTORIALINVITE - NETWORK ERROR - NULL!!!");
									string errMsg = request.response.Text;
									if(errMsg != null) {
										errorTitleTxt = "Invite Email Failed";
										errorContentTxt = errMsg;
									}
									else {
										errorTitleTxt = "Invite Email Failed";
										errorContentTxt = "An unknown network error was detected - please try again.";
									}
								}
								isSendingEmailInvite = false;
								Metrics.Report("Invite", "Failed", "Email");
								isErrorLogged = true;

                                Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish", "EmailFailed");
								
								//clears the current inputs
								textfieldEmailNewMessage = textfieldEmailMessage;
								textfieldNameNewMessage = textfieldNameMessage;
								return;
							}
							isSendingEmailInvite = false;
							Metrics.Report("Invite", "Sent", "Email");
							errorTitleTxt = "Email Sent";
							errorContentTxt = "Success! Please send another =)";
							isInviteSent = true;
							
							//clears the current inputs
							textfieldEmailNewMessage = textfieldEmailMessage;
							textfieldNameNewMessage = textfieldNameMessage;

							isErrorLogged = true;

                            Metrics.Report("Tutorial-FUE1", "TutorialInvite-Fish", "EmailSent");
						});
					}
					else {
						isErrorLogged = true;
					}
				}

				//CLOSE POPUP
				if(GUI.Button(new Rect(closeXPos, closeYPos, closeWidth, closeHeight), string.Empty, closeStyle))
				{
					StopDrawingPopUp();
					// After any sent invite, closing the popup also starts stopping the whole
					// prompt.
					if(isInviteSent)
					{
						StopDrawingTutorialInvitePrompt();
					}
				}
			}
			// Shows the validation error, network error or success message
			else
			{
				GUI.Label(new Rect(errorTitleXPos, errorTitleYPos, errorTitleWidth, errorTitleHeight), errorTitleTxt, errorTitleStyle);
				GUI.Label(new Rect(errorContentXPos, errorContentYPos, errorContentWidth, errorContentHeight), errorContentTxt, errorContentStyle);
				
				// "onClick" event for ok button
				if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight), string.Empty, okStyle)) {
					// Returns to the form and clears the message texts for the next result.
					isErrorLogged = false;
					errorTitleTxt = string.Empty;
					errorContentTxt = string.Empty;
				}
			}
		}
		
		GUI.EndGroup();
		GUI.EndGroup();
	}

	// Validates the invite form
	private bool IsSignUpDataValid() {

		// A field still equal to its default text counts as empty; either one unchanged fails.
		if(textfieldEmailMessage == textfieldEmailNewMessage || textfieldNameNewMessage == textfieldNameMessage) {
			errorTitleTxt = "Please fill out all fields";
			errorContentTxt = "Please enter the name and email of a friend to send them an invite!";
			return false;
		}
		
		if(!textfieldEmailNewMessage.Contains("@") || !textfieldEmailNewMessage.Contains(".")) {
			errorTitleTxt = "Email not valid";
			errorContentTxt = "Please re-enter a legitimate email to sign up for elneDex";
			textfieldEmailNewMessage = string.Empty;
			return false;
		}

		return true;
	}
}

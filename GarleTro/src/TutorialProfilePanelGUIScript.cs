/*
 * Shows a tutorial panel where the user can upload an avatar and fill in a name field and two text
 * areas, then move on or skip. _StartDrawingUserPanel seeds the fields, centres the panel, claims
 * its area from the click validator and hooks DrawUserPanel onto GUIMasterManager.Render;
 * DrawUserPanel then lays out and draws every control on each render. Next becomes active only
 * once both text areas differ from their defaults, and pressing it starts UploadUserData, which
 * sends the two text areas to the server. Skip and Next both call _StopDrawingUserPanel, which
 * fades the panel out and, after two seconds, unhooks the draw, releases the click area and raises
 * UpdateUserInfoPanelDestroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void UpdateUserInfoPanelDestroyedDelegate();

public class GUIUpdateUserInfoPanel : GUIManagerBase 
{
	private static GUIUpdateUserInfoPanel singleton;
    public GUISkin GUISkinRef;
	/// <summary>
	/// Cleared after the first render, which moves keyboard focus to the control named bio.
	/// </summary>
	public bool firstFrameRender = true;
	/// <summary>
	/// Set once stopping begins, so Skip and Next ignore presses during the two-second fade-out;
	/// cleared on the next start.
	/// </summary>
	private bool isStopping = false;
    public UpdateUserInfoPanelDestroyedDelegate UpdateUserInfoPanelDestroyed;

	#region General
	public float bgWidth = 0;
	public float bgHeight = 0;
	public float bgXPos;
	public float bgYPos;
    /// <summary>
    /// Left margin of the avatar column inside the panel.
    /// </summary>
    public float defaultHorizontalBuffer = 0;
    private Rect panelRect;
	private GUIStyle bgStyle;
	
	public float titleYPos = 0;
	public float titleWidth = 0; //equal to bgWidth
	public float titleHeight = 0; //must stay the same
	public string titleTxt = ""; 
	private GUIStyle titleStyle;
	#endregion

	#region Photo
	public float avatarXPos;
	public float avatarYPos;
	public float avatarWidth; //must stay the same
	public float avatarHeight; //must stay the same
	
	/// <summary>
	/// Set when the avatar upload reports success.
	/// </summary>
	public bool isAvatarUploaded = false;
	public float uploadWidth; //must stay the same
	public float uploadHeight; //must stay the same
	public float uploadXPos;
	public float uploadYPos;
	private GUIStyle uploadStyle;
	private GUIContent uploadGUIContent;
	public float subtitleXPos = 0;
	public float subtitleYPos = 0;
	public float subtitleWidth = 0; //must stay the same
	public float subtitleHeight = 0; //must stay the same
	public string subtitleTxt = "Upload png, jpg, or bmp under 5 mb"; 
	private GUIStyle subtitleStyle;
	#endregion
	
	#region Textbox
	public float textboxTitleXpos = 0;
	public float textboxTitleWidth = 0; //must stay the same
	public float textboxTitleHeight = 0; //must stay the same
	public GUIStyle textboxTitleStyle;
	
	public float textboxWidth = 0; //must stay the same
	public float textboxHeight = 0; //must stay the same
	public float textboxXPos = 0;
	
	public float textfieldHeight = 0;
	public GUIStyle textboxStyle;
	public int textboxMaxLength;
	
	public string textfieldTitleTxt;
	public float textfieldTitleYpos = 0;
	public float textfieldYPos = 0;
	public string textfieldDefaultMessage;
	public string textfieldNewMessage;
	public GUIStyle textfieldStyle;
	public int textfieldMaxLength;
	
	public string textboxTitle1Txt = "";
	public float textboxTitle1Ypos = 0;
	public float textbox1YPos = 0;
	public string textbox1DefaultMessage;
	public string textbox1NewMessage;
	
	public string textboxTitle2Txt = "";
	public float textboxTitle2Ypos = 0;
	public float textbox2YPos = 0;
	public string textbox2DefaultMessage;
	public string textbox2NewMessage;
	#endregion
	
	#region Control
	public float controlGroupXPos = 0;
	public float controlGroupYPos = 0;
	public float controlGroupWidth = 0; //must equal bgWidth
	public float controlGroupHeight = 0; //must stay the same
	
	public float nextWidth = 0; //must stay the same
	public float nextHeight = 0; //must stay the same
	public float nextXPos = 0;
	public float nextYPos = 0;
	/// <summary>
	/// Latches true once both text areas have been changed from their defaults; nothing here sets
	/// it back to false, so Next stays active after that.
	/// </summary>
	public bool isDataEntered = false;
	private GUIStyle nextStyle;
	private GUIStyle nextInactiveStyle;
	
	public float skipWidth = 0; //must stay the same
	public float skipHeight = 0; //must stay the same
	public float skipXPos = 0;
	public float skipYPos = 0;
	private GUIStyle skipStyle;
	#endregion

    public static GUIUpdateUserInfoPanel Singleton
    {
        get { return singleton; }
    }
    
    void Awake () 
	{ 		
		singleton = this;
	}
	
	/// <summary>
	/// Caches styles: the border, title, next, next-inactive and skip styles come from the shared
	/// tutorial skin, and the text styles from this component's skin. The fader starts transparent.
	/// </summary>
	void Start () 
	{		
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		nextStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next");
		nextInactiveStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("next-inactive");
		skipStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("skip");
		titleStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		uploadStyle = GUISkinRef.FindStyle("upload");
		subtitleStyle = GUISkinRef.FindStyle("txt-subtitle");
		textboxTitleStyle = GUISkinRef.FindStyle("txt-textboxtitle");
		textboxStyle = GUISkinRef.FindStyle("txt-textbox");
		textfieldStyle = GUISkinRef.FindStyle("txt-textfield");

        updateUserInfoPanelFader.alpha = 0;
	}
	
	public static void StartDrawingUserPanel() { singleton._StartDrawingUserPanel(); }
	public void _StartDrawingUserPanel()
	{
		// When JSEval returns true for this name, the panel is not opened.
		if(ClientSettingsDataManager.JSEval("_StartDrawingUserPanel")) return;		

		PelranoLog.Ben("Update User Info Panel - START");
		isStopping = false;
		Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "Shown");
		
		// The name field starts with the current nickname and both text areas with their default
		// text, so the draw can tell edited areas from untouched ones.
		textfieldDefaultMessage = UserManager.MyUser.nickname;
		textfieldNewMessage = textfieldDefaultMessage;
		
		textbox1NewMessage = textbox1DefaultMessage;
		
		textbox2NewMessage = textbox2DefaultMessage;
		
		bgXPos = (CameraManager.ScreenWidth/2) - (bgWidth/2);
		// Centred like the store panel but shifted down by the camera's vertical screen offset.
		bgYPos = (CameraManager.ScreenHeight/2) - (bgHeight/2) + CameraManager.ScreenVOffset;
		panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
		// Registers the panel area with the click validator; the stop path removes the same
		// rectangle.
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		updateUserInfoPanelFader.alpha = 0;
        updateUserInfoPanelFader.fadeInTime = 1.0f;
		
		GUIMasterManager.Render += new RenderDelegate(DrawUserPanel);	
	}
	
	public static void StopDrawingUserPanel() { singleton._StopDrawingUserPanel(); }
	public void _StopDrawingUserPanel()
	{
		PelranoLog.Ben("UpdateUserInfoPanel - STOP");
		isStopping = true;

        updateUserInfoPanelFader.alpha = 1.0f;
        updateUserInfoPanelFader.fadeOutTime = 1.0f;
        // Waits two seconds so the one-second fade-out finishes before the panel stops drawing and
        // releases its click area.
        TimingManager.setTimeout(2.0f, () =>
        {
            AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
            Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
            GUIMasterManager.Render -= new RenderDelegate(DrawUserPanel);

            if (UpdateUserInfoPanelDestroyed != null)
            {
                UpdateUserInfoPanelDestroyed();
            }
        });
    }
	
	/// <summary>
	/// Recomputes the layout from the public sizes on every render, then draws the panel inside one
	/// group with the fader's alpha applied.
	/// </summary>
	private void DrawUserPanel()
	{
		if(ClientSettingsDataManager.JSEval("DrawUserPanel")) return;

		
		titleYPos = 20;
		titleWidth = bgWidth;
		
		// Left column: the avatar sits 10 below the title, its caption 5 below the avatar at the
		// avatar's width, and the upload button 10 below the caption, centred on the avatar;
		// avatarWidth 128 and uploadWidth 100 give uploadXPos = buffer + 14.
		avatarXPos = defaultHorizontalBuffer;
		avatarYPos = titleYPos + titleHeight + 10;
		
		subtitleXPos = avatarXPos;
		subtitleWidth = avatarWidth;
		subtitleYPos = avatarYPos + avatarHeight + 5;
		
		uploadYPos = subtitleYPos + subtitleHeight + 10;
		uploadXPos = avatarXPos + ((avatarWidth/2) - (uploadWidth/2));
		
		// The right column starts 40 past the avatar's right edge. Each title and its field are 10
		// apart, and each field is 20 above the next title.
		textboxTitleXpos = avatarXPos + avatarWidth + 40;
		textboxXPos = textboxTitleXpos;
		
		textfieldTitleYpos = avatarYPos + 20;
		textfieldYPos = textfieldTitleYpos + textboxTitleHeight + 10;
		
		textboxTitle1Ypos = textfieldYPos + textfieldHeight + 20;
		textbox1YPos = textboxTitle1Ypos + textboxTitleHeight + 10;
		
		textboxTitle2Ypos = textbox1YPos + textboxHeight + 20;
		textbox2YPos = textboxTitle2Ypos + textboxTitleHeight + 10;
		
		// Button strip along the panel's bottom at full panel width; Skip sits 15 in from its left
		// and bottom edges, and Next 15 in from its right and bottom edges.
		controlGroupYPos = bgHeight - controlGroupHeight;
		controlGroupXPos = 0;
		controlGroupWidth = bgWidth;
		skipXPos = 15;
		skipYPos = controlGroupHeight - skipHeight - 15;
		nextXPos = controlGroupWidth - nextWidth - 15;
		nextYPos = controlGroupHeight - nextHeight - 15;
		
		GUI.skin = GUISkinRef;
		
		GUI.color = new Color(1, 1, 1, updateUserInfoPanelFader.alpha);
		
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), "", bgStyle);
		
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		
		GUI.DrawTexture(new Rect(avatarXPos, avatarYPos, avatarWidth, avatarHeight), GUIPersonalPanel.GetProfileImage() != null ? GUIPersonalPanel.GetProfileImage() : GUIMasterManager.singleton.defaultAvatar);
		
		// Opens the avatar chooser, then listens for the upload result; the handler removes itself
		// when called.
		if (GUI.Button(new Rect (uploadXPos, uploadYPos, uploadWidth, uploadHeight), "", uploadStyle))
        {
			Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "AvatarUploadClicked");
			SyncManager.Singleton.ChooseAvatar();
			SyncManager.Singleton.UploadImageCompleted += AvatarUploadedComplete;
        }	
		
		GUI.Label(new Rect (subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);
		
		GUI.Label(new Rect(textboxTitleXpos, textfieldTitleYpos, textboxTitleWidth, textboxTitleHeight), textfieldTitleTxt, textboxTitleStyle);
		
		// Text controls return the edited text each render, so the result must be stored back for
		// edits to persist.
		textfieldNewMessage = GUI.TextField(new Rect (textboxXPos, textfieldYPos, textboxWidth, textfieldHeight), textfieldNewMessage, textfieldMaxLength, textfieldStyle);
		
        GUI.SetNextControlName("bio");

		GUI.Label(new Rect(textboxTitleXpos, textboxTitle1Ypos, textboxTitleWidth, textboxTitleHeight), textboxTitle1Txt, textboxTitleStyle);
		
		textbox1NewMessage = GUI.TextArea (new Rect (textboxXPos, textbox1YPos, textboxWidth, textboxHeight), textbox1NewMessage, textboxMaxLength, textboxStyle);
		
		GUI.Label(new Rect(textboxTitleXpos, textboxTitle2Ypos, textboxTitleWidth, textboxTitleHeight), textboxTitle2Txt, textboxTitleStyle);
		
		textbox2NewMessage = GUI.TextArea (new Rect (textboxXPos, textbox2YPos, textboxWidth, textboxHeight), textbox2NewMessage, textboxMaxLength, textboxStyle);
		
		if (!isDataEntered)
		{
			// Both text areas must differ from their defaults; editing only one keeps Next
			// inactive.
			if (!textbox2NewMessage.Equals(textbox2DefaultMessage) && !textbox1NewMessage.Equals(textbox1DefaultMessage))
				isDataEntered = true;
		}
		
		GUI.BeginGroup(new Rect(controlGroupXPos, controlGroupYPos, controlGroupWidth, controlGroupHeight));
			
			// The button is drawn before isStopping is checked, so it stays visible during the
			// fade-out.
			if (GUI.Button(new Rect (skipXPos, skipYPos, skipWidth, skipHeight), "", skipStyle) && !isStopping) 
			{
				PelranoLog.Ben("GUIUpdateUserInfoPanel - SKIP THIS PANEL!");
			
				StopDrawingUserPanel();
				Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "Skipped");
			}	
			
			if (isDataEntered)
			{
				if (GUI.Button (new Rect (nextXPos, nextYPos, nextWidth, nextHeight), "", nextStyle) && !isStopping)
				{ 
					PelranoLog.Ben("GUIUpdateUserInfoPanel - DATA ENTERED!!! NEXT PANEL PLEASE!!");
					// The upload starts before stopping, and the panel fades out without waiting
					// for its reply.
					StartCoroutine(UploadUserData());
				
					StopDrawingUserPanel();
					Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "Next");
                }
			}
			else
				GUI.Label (new Rect (nextXPos, nextYPos, nextWidth, nextHeight), "", nextInactiveStyle);
		
		GUI.EndGroup();
		
		GUI.EndGroup();

        // Focus is requested only once, so later renders do not take it back from whatever the
        // user clicked.
        if (firstFrameRender)
        {
            firstFrameRender = false;

            GUI.FocusControl("bio");
        }
    }
	/// <summary>
	/// Sends the two text areas as a PUT form to the user byID URL. The coroutine ends at once; the
	/// reply arrives in the Send callback, where success and failure are only logged.
	/// </summary>
	IEnumerator UploadUserData()
	{	
		string upload_userdata_url = NetworkManager.GetAPIURL("user", "byID", null, null);

        WWWForm form = new WWWForm();
		form.AddField("blurb", textbox1NewMessage);
		form.AddField("love_ocean_blurb", textbox2NewMessage);
		
		PelranoLog.Ben("POST USER DATA URL = " + upload_userdata_url);
		
		var uploadDataRequest = new HTTP.Request( "put", upload_userdata_url, form );
		
		uploadDataRequest.Send( ( request ) => 
			{
				if (NetworkManager.Singleton.NetworkError(request, false))
				{
					PelranoLog.Ben("UPLOAD USER DATA FAILLLLLLL");
				}
				else
				{
					PelranoLog.Ben("UPLOAD USER DATA SUCCESSSSSSS!");
				}
			});
		
		yield break;
	}
	
	public void AvatarUploadedComplete(ImageUploadResult result)
    {
        // Unsubscribes first, so a later upload started elsewhere does not call back into this
        // panel.
        SyncManager.Singleton.UploadImageCompleted -= AvatarUploadedComplete;

        // Only success sets isAvatarUploaded; cancellation and failure are just reported and
        // logged.
        switch (result)
        {
			case ImageUploadResult.Closed:
				Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "AvatarCancelled");
				PelranoLog.Ben("AVATAR UPLOAD CLOSED");
				break;
            case ImageUploadResult.Success:
				PelranoLog.Ben("AVATAR UPLOAD SUCCESS");
				Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "AvatarUploaded");
				isAvatarUploaded = true;
                break;
            case ImageUploadResult.Failure:
			 	PelranoLog.Ben("AVATAR UPLOAD FAILURE");
				Metrics.Report("Tutorial-FUE1", "UpdateUserInfo", "AvatarUploadFailed");
                break;
        }
    }
}

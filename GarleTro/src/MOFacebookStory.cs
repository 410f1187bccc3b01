/*
 * Shows a prompt to post a story to Facebook in two stages: first a small notice in the screen
 * corner, then a full message with a share button. StartLoadingMessageData lays out both stages
 * and requests the variant image. MessageTextureLoaded then marks the message Loaded and queues
 * the small notice. OnStart schedules a five-second auto-fade of the notice, and a click on the
 * notice queues the full message. The flags smallMessageCompleteState, smallMessageClickState and
 * clickCloseButton tell OnClick and OnRemoval which stage is ending and whether the message counts
 * as Failed.
 */
using UnityEngine;

public class MOFacebookStory : MessageObjectBase
{	
	/// <summary>
	/// Size and screen position of the small notice. The position is recomputed every frame in
	/// DrawSmallMessage.
	/// </summary>
	public float			smallMessageWidth;
	public float			smallMessageHeight;
	public float			smallMessageXPos;
	public float			smallMessageYPos;
	
	/// <summary>
	/// Text of the small notice and its rectangle inside the notice group. The text comes from the
	/// metadata key small-msg-text.
	/// </summary>
	public string			smallMessageTxt;
	public float			smallMessageTxtWidth;
	public float			smallMessageTxtHeight;
	public float			smallMessageTxtXPos;
	public float			smallMessageTxtYPos;
	
	/// <summary>
	/// Icon of the small notice. Its rectangle is relative to the notice's top-left corner.
	/// </summary>
	public Texture2D		smallMessageIcon;
	public float			smallMessageIconWidth;
	public float			smallMessageIconHeight;
	public float			smallMessageIconXPos;
	public float			smallMessageIconYPos;
	
	/// <summary>
	/// Stage flags. Complete is set once the small notice is removed, click once the notice has
	/// been clicked, and fading once its fade-out has begun. clickCloseButton is set when the close
	/// button on the full message is pressed.
	/// </summary>
	public bool				smallMessageCompleteState;
	public bool				smallMessageClickState;
	public bool 			isSmallMessageFading;
	public bool				clickCloseButton;
	/// <summary>
	/// Full URL of the variant image. It is also passed as the picture when the story is shared.
	/// </summary>
	public string			imageURL;
	
    /// <summary>
    /// Picture on the full message. It starts as the default fish image and is replaced only if a
    /// non-null texture arrives.
    /// </summary>
    public Texture2D 		messageIcon;
	public float			iconWidth;
	public float			iconHeight;
	public float			iconXPos;
	public float			iconYPos;

	/// <summary>
	/// Layout of the full message, computed once in StartLoadingMessageData from messageInfo.Width
	/// and Height.
	/// </summary>
	public float			closeWidth;
	public float			closeHeight;
	public float			closeXPos;
	public float			closeYPos;
	public float			titleXPos;
	public float			titleYPos;
	public float			titleWidth;
	public float			titleHeight;
	public float			descriptionXPos;
	public float			descriptionYPos;
	public float			descriptionWidth;
	public float			descriptionHeight;
	
	public float            shareXPos;
	public float            shareYPos;
	public float            shareWidth;
	public float            shareHeight;
	
	public Log log = Log.GetLog(typeof(MOFacebookStory).FullName);

    public override void StartLoadingMessageData()
    {
		InitMessageVisuals();
		
		PelranoLog.Ben("MOFacebookStory - CreateMessageSuccess");
		this.messageIcon = GUIMasterManager.singleton.defaultFishImage;
		smallMessageIcon = GUIMasterManager.singleton.defaultSmallMessageIcon;
		
		// Worked example of the small-notice layout: the icon is 60 px wide at x 10, so the text
		// starts at 10 + 60 + 10 = 80. The text is 300 - 80 - 10 = 210 wide and 80 - 20 = 60 high.
		smallMessageWidth = 300;
		smallMessageHeight = 80;
		
		smallMessageIconWidth = 60;
		smallMessageIconHeight = 60;
		smallMessageIconXPos = 10;
		smallMessageIconYPos = 10;
		
		smallMessageTxt = JSONObject.Lookup(messageInfo.Metadata, "small-msg-text");
		
		smallMessageTxtHeight = smallMessageHeight - 20;
		smallMessageTxtXPos = smallMessageIconXPos + smallMessageIconWidth + 10;
		smallMessageTxtWidth = smallMessageWidth - smallMessageTxtXPos - 10;
		smallMessageTxtYPos = smallMessageIconYPos;
		
		closeWidth					= 19;
		closeHeight					= 19;
		
		// The close button sits 5 px in from the top-right corner of the full message.
		closeXPos					= messageInfo.Width - closeHeight - 5;
		closeYPos					= 5;
		
		titleXPos = 0;
		titleYPos = 10;
		titleWidth = messageInfo.Width;
		titleHeight = 30;
		
		iconWidth = 170;
		iconHeight = 100;
		
		iconXPos = 20;
		// The icon is placed 10 px below the 30 px title that starts at y 10, so at y 50. On a 500
		// px wide message the description then starts at x 210 and is 270 wide.
		iconYPos = titleYPos + titleHeight + 10;
		
		descriptionXPos = iconXPos + iconWidth + 20;
		descriptionWidth = messageInfo.Width - descriptionXPos - 20;
		descriptionYPos = iconYPos;
		descriptionHeight = iconHeight;
		
		shareWidth					= 76;
		shareHeight					= 51;
		// The share button is centred horizontally and kept 15 px above the bottom edge.
		shareXPos					= (messageInfo.Width / 2) - (shareWidth / 2);
		shareYPos					= messageInfo.Height - (shareHeight) - 15;
		
		string variantImageURL = null;
		// The variant is chosen by the integer in AdditionalIntData.
		variantImageURL = DatabaseManager.GetVariantImageURL(messageInfo.AdditionalIntData);
		
		// With no variant URL, the default icon goes straight to MessageTextureLoaded, so loading
		// still finishes without a network request.
		if( variantImageURL != null && variantImageURL != string.Empty)
		{
			// The %s placeholder in the variant path is filled with 140x140 before the asset base
			// URL is prefixed.
			imageURL = NetworkManager.apiBaseAssetURL + variantImageURL.Replace("%s","140x140");
			PelranoLog.Ben("MOFacebookStory - VARIANT IMAGE URL = " + imageURL);
			NetworkManager.Singleton.LoadTextureObjectFromBaseAssets(imageURL, MessageTextureLoaded);
		}else{
			PelranoLog.Ben("MOFacebookStory - variantImageURL NULL/EMPTY - use default");
			MessageTextureLoaded(this.messageIcon);
		}

    }
	
	/// <summary>
	/// Callback for a small-icon texture: a null texture keeps the default icon. It then starts the
	/// same variant-image load as StartLoadingMessageData, which ends in MessageTextureLoaded.
	/// </summary>
	public virtual void SmallMessageTextureLoaded(Texture2D small_texture)
    {
        if (small_texture != null) {
			this.smallMessageIcon = small_texture;	
        } else {
			PelranoLog.Ben("MOFacebookStory - small_texture NULL/EMPTY - use default");
        }
		
		string variantImageURL = null;
		variantImageURL = DatabaseManager.GetVariantImageURL(messageInfo.AdditionalIntData);
		
		if( variantImageURL != null && variantImageURL != string.Empty)
		{
			imageURL = NetworkManager.apiBaseAssetURL + variantImageURL.Replace("%s","140x140");
			PelranoLog.Ben("MOFacebookStory - VARIANT IMAGE URL = " + imageURL);
			NetworkManager.Singleton.LoadTextureObjectFromBaseAssets(imageURL, MessageTextureLoaded);
		}else{
			PelranoLog.Ben("MOFacebookStory - variantImageURL NULL/EMPTY - use default");
			MessageTextureLoaded(this.messageIcon);
		}
    }

    /// <summary>
    /// Last loading step. A null texture keeps the default picture; the message is marked Loaded
    /// and its ID is queued for small-message display.
    /// </summary>
    public void MessageTextureLoaded(Texture2D icon_texture)
    {
        if (icon_texture != null) {
            this.messageIcon = icon_texture;	
        } else {
			PelranoLog.Ben("MOFacebookStory - icon_texture NULL/EMPTY - use default");
        }
		
		PelranoLog.Ben("MOFacebookStory LOADED");
        // OnClick queues the full message only when it finds this Loaded status.
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;

		MessageManager.SendSmallMessageToDisplay( messageInfo.ID );
    }
	
	public override void DrawSmallMessage ()
	{
		// The notice is pinned 10 px from the right edge. For example, on a 1024 px wide screen
		// its x is 1024 - 300 - 10 = 714.
		this.smallMessageXPos = CameraManager.ScreenWidth - this.smallMessageWidth - 10f;
		// Keeps the small notice 30 px above the personal panel buttons at the bottom of the
		// visible screen. It subtracts the notice height (80).
		this.smallMessageYPos = (CameraManager.ScreenVOffset + CameraManager.ScreenHeight) - GUIPersonalPanel.btnHeight - 30.0f - smallMessageHeight;
		
		GUI.BeginGroup(new Rect(smallMessageXPos, smallMessageYPos, smallMessageWidth, smallMessageHeight));
				
		GUI.Label(new Rect(0,0,smallMessageWidth,smallMessageHeight),string.Empty, "notificationSmallBorder");
		
		GUI.Label(new Rect(smallMessageIconXPos,smallMessageIconYPos,smallMessageIconWidth,smallMessageIconHeight), string.Empty, "facebook");
		
		GUI.Label(new Rect(smallMessageTxtXPos, smallMessageTxtYPos, smallMessageTxtWidth, smallMessageTxtHeight), smallMessageTxt, "txt-smallmessage");
		
        // An invisible, style-less button covering the whole notice turns a click anywhere on it
        // into OnClick.
        if (GUI.Button(new Rect(0, 0, smallMessageWidth, smallMessageHeight), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none)) {
            OnClick();
        }
		
		// A tooltip is set up only if none exists yet, and it is placed just below the notice's
		// bottom edge.
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0, 0 + smallMessageHeight, smallMessageWidth, "NO HOVER");
        }
		
		GUIMasterManager.DrawTooltipForGroup();
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// The close and share buttons both go through OnClick. Only clickCloseButton tells them apart
	/// there.
	/// </summary>
	public override void DrawMessage ()
	{
		GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));

        GUI.Label(new Rect(0,0,messageInfo.Width,messageInfo.Height),new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
        }
		
        if (GUI.Button(new Rect(closeXPos,closeYPos,closeWidth,closeHeight), new GUIContent(string.Empty, "NO HOVER"), "close")) {
            this.clickCloseButton = true;
			OnClick();
        }
		
		GUI.Label(new Rect(titleXPos,titleYPos,titleWidth,titleHeight),"Post Story to Facebook", "txt-title");
		GUI.Label(new Rect(iconXPos,iconYPos,iconWidth,iconHeight), this.messageIcon);
		GUI.Label(new Rect(descriptionXPos,descriptionYPos,descriptionWidth,descriptionHeight),MessageInfo.Description, "txt-description");
		
		if( GUI.Button( new Rect( shareXPos, shareYPos, shareWidth, shareHeight ), string.Empty, "ok" ) )
		{
			OnClick();
        }
		
		GUIMasterManager.DrawTooltipForGroup();
		
		GUI.EndGroup();
		
	}
	
	/// <summary>
	/// A notice that is neither removed nor clicked is in the small stage. GUIStateManager is told
	/// a small message is up, and OnAutoFade is scheduled for five seconds later. Otherwise the
	/// full message is starting and gets the base behaviour.
	/// </summary>
	public override void OnStart()
	{
		log.Trace("ALL SIDE MESSAGES LOADED!");
		log.Trace("ALL SIDE MESSAGES LOADED!");
		log.Trace("ALL SIDE MESSAGES LOADED!");
			
		if(!this.smallMessageCompleteState && !this.smallMessageClickState){
			GUIStateManager.SmallMessageActivated();	
			GUIGraffitiManager.ExecuteFuncAfterDelay( 5.0f, OnAutoFade );
		}else{
			base.OnStart();
		}
	}
	
	/// <summary>
	/// Fades only a notice that is still up, unclicked and not already fading. A click or removal
	/// within the five seconds therefore stops the auto-fade from acting.
	/// </summary>
	public override void OnAutoFade()
	{
		if(!this.smallMessageCompleteState && !this.isSmallMessageFading && !this.smallMessageClickState){
			PelranoLog.Ben("MOFacebookStory AUTOFADE SMALL MESSAGE");
			this.isSmallMessageFading = true;
			SmallMessageDisplayManager.FadeCurrentMessageOut();
		}
	}
	
	/// <summary>
	/// Handles three cases, checked in this order: a click on the small notice, the close button on
	/// the full message, and the share button while the status is Activated. Any other click does
	/// nothing.
	/// </summary>
	public override void OnClick()
	{
		PelranoLog.Ben("MOFACEBOOK STORY ONCLICK ");
		PelranoLog.Ben("MOFACEBOOK STORY ONCLICK ");
		PelranoLog.Ben("MOFACEBOOK STORY ONCLICK ");
		if(!this.smallMessageCompleteState && !this.smallMessageClickState){
			// If the auto-fade has already begun, the fade is skipped, but the click is still
			// recorded below.
			if(!this.isSmallMessageFading){
				PelranoLog.Ben("CLICKED ON A MOFacebookStory MESSAGE - FADE OUT");
				this.isSmallMessageFading = true;
				SmallMessageDisplayManager.FadeCurrentMessageOut();
			}
			// Once this is set, OnRemoval treats the notice as used rather than failed.
			this.smallMessageClickState = true;
			
			// The full message is queued only if loading finished; floating and web-view UI is
			// then closed.
			if(messageInfo.Status == MessageStatus.Loaded && messageInfo.Status !=  MessageStatus.Failed){
				PelranoLog.Ben("SEND BIG MESSAGE TO DISPLAY LIKE A BOSS ");
				MessageManager.SendMessageToDisplay(messageInfo.ID);
				GUIStateManager.CloseAllFloatingAndWebviewUI();	
			}
		}
		else if(this.clickCloseButton)
		{
			// Close button: this only fades the full message. OnRemoval later sees
			// clickCloseButton and marks the message Failed.
			MessageDisplayManager.FadeCurrentMessageOut();
		}
		else if (messageInfo.Status == MessageStatus.Activated)
		{
			MessageDisplayManager.FadeCurrentMessageOut();
			// Share button: fades the full message and posts the title, description and variant
			// image URL. The callback logs the response only on success and ignores failure.
			Facebook.SharePost(messageInfo.Title, messageInfo.Description, imageURL, "http://www.ocean-story.example", delegate(HTTP.Request request) {
                if (Facebook.Succeeded(request)) {
                    Log.Main.Info("Posted story to Facebook: " + request.response.Text);
                }
            });
		}
	}
	
    public override void OnRemoval()
    {
		// The first removal ends the small stage: the notice is marked complete and taken off the
		// small-message display. If it was never clicked, the message is also marked Failed and
		// removed through the base class.
		if(!this.smallMessageCompleteState){
			PelranoLog.Ben("MOFacebookStory SMALL MESSAGE REMOVED!");
			this.smallMessageCompleteState = true;
			if(!this.smallMessageClickState){
				PelranoLog.Ben("MOFacebookStory SMALL MESSAGE FAILED - REMOVED FROM ARRAY!");
				messageInfo.Status = MessageStatus.Failed;
				base.OnRemoval();
			}
			SmallMessageDisplayManager.RemoveMessage();
		}else{
			// A later removal ends the full message. Leaving through the close button counts as
			// Failed, while sharing keeps the current status.
			if(this.clickCloseButton){
				messageInfo.Status = MessageStatus.Failed;
			}
			PelranoLog.Ben("MOFacebookStory MESSAGE REMOVED!");
			base.OnRemoval();
		}
    }
}

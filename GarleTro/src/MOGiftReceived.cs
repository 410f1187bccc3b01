/*
 * Shows a received gift: the gift picture, the sender's avatar and name, and the gift note, with
 * an OK button that claims the gift. Loading is a chain of callbacks: StartLoadingMessageData
 * reads the gift hashtable and requests the variant image, then GiftImageLoaded requests the
 * sender's user data. UserDataReceived builds the description and may request the avatar, and
 * SendeeAvatarReceived marks the message Loaded and queues it. Missing images and names fall back
 * to defaults.
 */
using UnityEngine;
using System.Collections;

public class MOGiftReceived : MessageObjectBase
{
	/// <summary>
	/// Logger shared by every instance of this class.
	/// </summary>
	private static Log log = Log.GetLog(typeof(MOGiftReceived).FullName);
	
	public float iconWidth;
	public float iconHeight;
	
	/// <summary>
	/// Gift record taken from AdditionalHashtableData. The keys read are itemvariantid, fromuserid
	/// and message; it is set to null on removal.
	/// </summary>
	private Hashtable 	gift;
	private Texture2D 	fishImage;
	private Texture2D 	avatarImage;
	/// <summary>
	/// A grey pixel stretched behind the gift note.
	/// </summary>
	private Texture2D 	messageBG;
	
	private int			priority;
	private string		variantName;
	
	/// <summary>
	/// Description with its [sendee] and [variant] placeholders filled in. It is drawn instead of
	/// messageInfo.Description.
	/// </summary>
	private string		messageDescription;
	
	public override void StartLoadingMessageData()
    {
		InitMessageVisuals();	
		
		PelranoLog.Ben("MOGiftReceived - START LOADING MESSAGE DATA");
		
		// These defaults stay in place until a download replaces them.
		fishImage = GUIMasterManager.singleton.defaultGiftImage;
		avatarImage = GUIMasterManager.singleton.defaultAvatar;
		messageBG = GUIMasterManager.singleton.greyPixel;
		
		iconWidth = 100;
		iconHeight = 100;
		
		// With no messageInfo the object just removes itself. Without gift data the message is
		// first marked Failed.
		if(messageInfo == null)
		{
			log.Trace("MOGiftReceived - messageInfo == null");
			base.OnRemoval();
			return;
		}

		if (messageInfo.AdditionalHashtableData == null)
		{
			log.Trace("MOGiftReceived - AdditionalHashtableData == null");
			messageInfo.Status = MessageStatus.Failed;
			base.OnRemoval();
			return;
		}
		
		gift = messageInfo.AdditionalHashtableData;
		
		PelranoLog.Ben("NEW GIFT = " + JSON.JsonEncode(gift));
		// itemvariantid must be stored as a boxed int, or this unboxing cast throws.
		int varIdInt = (int)gift["itemvariantid"];
		string finalGiftURL = null;
		PelranoLog.Ben("MOGiftReceived - VARIANT ID = " + varIdInt);
		
		ItemData itemData = DatabaseManager.GetItemDataForVariant(varIdInt);
		
		if (itemData != null)
		{
			// The size placeholder %s in the variant image path becomes 140x140.
			finalGiftURL = itemData.variantImageURL.Replace("%s","140x140");
		}

		variantName = DatabaseManager.GetVariantName(varIdInt);
		
		if (variantName != null)
		{
			PelranoLog.Ben("MOGiftReceived - VARIANT NAME = " + variantName);
		}

		if (finalGiftURL != null && finalGiftURL != string.Empty)
		{
			PelranoLog.Ben("MOGiftReceived - FINAL IMAGE URL = " + finalGiftURL);
			NetworkManager.Singleton.LoadTextureObjectFromBaseAssets( finalGiftURL, GiftImageLoaded );
		}
		else
		{
			log.Trace("MOGiftReceived - VARIANT IMAGE URL IS NULLLLLL");
			GiftImageLoaded(fishImage);
		}
			
		//set the default message if there isn't one
		gift["message"] = gift["message"] != null && ((string)gift["message"]).Length > 0 ? gift["message"] : "Here's a gift!";
	}
	
    public void GiftImageLoaded(Texture2D gift_image)
    {
        if (gift_image != null) {
			this.fishImage = gift_image;
			PelranoLog.Ben("GIFT MESSAGE - FISH TEXTURE LOADED");
		}
		else
		{
			PelranoLog.Ben("MOGiftReceived: null gift image, using default");
		}
		
		// fromuserid must be a boxed int. The sender is looked up by its string form, and the
		// reply goes to UserDataReceived.
		NetworkManager.Singleton.GetSingleUserData( ((int)gift["fromuserid"]).ToString(), UserDataReceived );
		
    }
	
	public void UserDataReceived(string userGUID, UserData user)
	{
		string sendeeName = null;
		
		// A missing user record still gives a message, naming the sender "A Friend".
		if(user != null)
			sendeeName = user.nickname;
		else
			sendeeName = "A Friend";

		// Passes the avatar already held, so the message is marked Loaded and queued now instead
		// of waiting for the avatar download.
		this.SendeeAvatarReceived(this.avatarImage);
		
		//set description:
		this.messageDescription = messageInfo.Description;
		// Example: "From [sendee]: a [variant]" with nickname N and no variant name becomes "From
		// N: a gift".
		string desc_pt1 = this.messageDescription.Replace("[sendee]", sendeeName);
		this.messageDescription = desc_pt1.Replace("[variant]", variantName != null ? variantName : "gift");
		
		// The avatar is downloaded only for a known user with a non-empty small-icon URL.
		if (user != null && user.avatarSmallIconUrl != null && user.avatarSmallIconUrl.Length > 0)
		{
			NetworkManager.Singleton.LoadTextureObject(user.avatarSmallIconUrl, SendeeAvatarReceived);
		}else{
			PelranoLog.Ben("MOGiftReceived: no avatar url, using default");
		}
	}
	
	public void SendeeAvatarReceived(Texture2D avatar)
    {
        if (avatar != null) {
			this.avatarImage = avatar;
			PelranoLog.Ben("MOGiftReceived: got avatar");
		}
		// A later avatar only swaps the image: the message is already queued and may be showing.
		if (messageLoaded) return;
		
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;

		PelranoLog.Ben("CREATE MOGiftReceived GOOOOOOOOOO");
		MessageManager.SendMessageToDisplay( messageInfo.ID );
    }

	public override void OnStart()
    {		
		base.OnStart();
    }

    /// <summary>
    /// Fades the message, passes the gift to NetworkManager.ClaimGift, and reports a purchase of
    /// one unit of its variant. It then flags the next ownership moment as a gift before the base
    /// handling.
    /// </summary>
    public override void OnClick()
    {
		PelranoLog.Ben("CLICKED ON A GIFT RECEIVED MESSAGE");
        isMessageBeingRemoved = true;
        MessageDisplayManager.FadeCurrentMessageOut();
		
		NetworkManager.ClaimGift(gift);
		NetworkManager.Singleton.PurchaseComplete((int)gift["itemvariantid"], 1);
		GUIStateManager.isOwnershipMomentForAGift = true;
		
        base.OnClick();
    }

    public override void OnRemoval()
    {		
        // DrawMessage indexes gift, so after this it can no longer draw.
        gift = null;
        base.OnRemoval();
    }
	
	/// <summary>
	/// The layout is recomputed every frame from messageInfo.Width and Height: a title band, the
	/// description below it, then a row holding the 50 px avatar, the note on a grey strip and the
	/// gift picture.
	/// </summary>
	public override void DrawMessage()
	{
		float titleXPos;
		float titleYPos;
		float titleWidth;
		float titleHeight;
		
		float descriptionXPos;
		float descriptionYPos;
		float descriptionWidth;
		float descriptionHeight;
		
		float fanGraphicXPos;
		float fanGraphicYPos;
		float fanGraphicWidth;
		float fanGraphicHeight;
		
		float bgGraphicXPos;
		float bgGraphicYPos;
		float bgGraphicWidth;
		float bgGraphicHeight;
		
		float giftMessageXPos;
		float giftMessageYPos;
		float giftMessageWidth;
		float giftMessageHeight;
		
		float iconXPos;
		float iconYPos;
		
		float okXPos;
		float okYPos;
		float okWidth;
		float okHeight;
		
		titleXPos					= 0;
		titleYPos					= 5;
		titleWidth					= messageInfo.Width;
		titleHeight					= 30;
		
		descriptionXPos					= 20;
		descriptionYPos					= titleYPos + titleHeight;
		descriptionWidth					= 340;
		descriptionHeight					= 50;
		
		fanGraphicXPos					= 20;
		// Example: a title at y 5 with height 30 puts the description at y 35 and the avatar row
		// at y 85.
		fanGraphicYPos					= descriptionYPos + descriptionHeight;
		fanGraphicWidth					= 50;
		fanGraphicHeight					= 50;
		
		bgGraphicXPos					= fanGraphicXPos + fanGraphicWidth;
		bgGraphicYPos					= fanGraphicYPos;
		bgGraphicWidth					= 340;
		bgGraphicHeight					= 50;
		
		
		giftMessageXPos					= bgGraphicXPos;
		giftMessageYPos					= bgGraphicYPos;
		giftMessageWidth				= 340;
		giftMessageHeight				= 50;

		
		// The gift picture is 20 px in from the right edge, so on a 500 px wide message it starts
		// at x 380.
		iconXPos						= messageInfo.Width - this.iconWidth - 20;
		iconYPos						= fanGraphicYPos;
		
		okWidth							= 84;
		okHeight						= 50;
		// The OK button is centred horizontally, 20 px above the bottom edge.
		okXPos							= (messageInfo.Width / 2) - (okWidth / 2);
		okYPos							= messageInfo.Height - (okHeight) - 20;
		

		
		GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));
        GUI.Label(new Rect(0,0,messageInfo.Width,messageInfo.Height),new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
        }

		GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), new GUIContent(this.messageInfo.Title), "txt-title");
		GUI.Label(new Rect(descriptionXPos, descriptionYPos, descriptionWidth, descriptionHeight), new GUIContent(this.messageDescription), "txt-description-leftcenter");
		GUI.DrawTexture(new Rect(fanGraphicXPos, fanGraphicYPos, fanGraphicWidth, fanGraphicHeight), this.avatarImage);
		GUI.DrawTexture(new Rect(bgGraphicXPos, bgGraphicYPos, bgGraphicWidth, bgGraphicHeight), this.messageBG);
		GUI.Label(new Rect(giftMessageXPos, giftMessageYPos, giftMessageWidth, giftMessageHeight), new GUIContent((string)gift["message"]), "txt-giftmessage");
		GUI.DrawTexture(new Rect(iconXPos, iconYPos, this.iconWidth,this.iconHeight), this.fishImage);
		
		if( GUI.Button( new Rect( okXPos, okYPos, okWidth, okHeight ), string.Empty, "ok" ) )
		{
			OnClick();
        }
		
		GUIMasterManager.DrawTooltipForGroup();
		
        GUI.EndGroup();
	}
}

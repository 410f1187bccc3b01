/*
 * Login prompt with a large banner from the metadata's icon-url, the message description, and
 * buttons for sign-up, login and guest play. StartLoadingMessageData computes the whole layout
 * once from messageInfo.Width and Height and then requests the banner. MessageTextureLoaded stores
 * the banner even if it is null, marks the message Loaded and queues it. Each button reports the
 * choice to Metrics and closes the message through OnClick.
 */
using UnityEngine;

public class MOGuestLogin : MessageObjectBase
{

	private float xBuffer;
	private float yBuffer;
	private float buttonWidth;
	private float guestButtonWidth;
	private float buttonHeight;
	
	private float buttonYOrigin;
	private float signup_btn_xorigin;
	private float login_btn_xorigin;
	private float guest_btn_xorigin;
	
	private float descriptionWidth;
	private float descriptionHeight;
	private float descriptionXPos;
	private float descriptionYPos;
	
	private float iconXPos;
	private float iconYPos;
	private float iconWidth;
	private float iconHeight;
	
	
	
	private Texture2D icon;
	
    public override void StartLoadingMessageData()
    {
		InitMessageVisuals();

        DebugDisplay.AddDebugText("UMLoginPrompt - CreateLoginPrompt");
		
		this.iconWidth = 530;
		this.iconHeight = 198;
			
		// The 530 x 198 banner is centred horizontally, 10 px from the top.
		this.iconXPos = (messageInfo.Width / 2) - (this.iconWidth / 2);
		this.iconYPos = 10;
		
		xBuffer = 10;
		yBuffer = 15;
		buttonWidth = 71;
		guestButtonWidth = 58;
		buttonHeight = 31;
		// The button row sits 15 px above the bottom edge.
		buttonYOrigin = (messageInfo.Height - buttonHeight) - yBuffer;
		
		// Centres three 71 px buttons with two 10 px gaps. For example, on a 600 px message the
		// offset is 300 - 233/2 = 183.5, which puts sign-up at 193.5, login at 274.5 and guest at
		// 355.5.
		float offset = (messageInfo.Width / 2) - ((buttonWidth * 3) + xBuffer * 2)/2;
		
		this.signup_btn_xorigin = offset + xBuffer;
		offset = this.signup_btn_xorigin + buttonWidth; 
		this.login_btn_xorigin = offset + xBuffer;
		offset = this.login_btn_xorigin + buttonWidth;
		this.guest_btn_xorigin = offset + xBuffer;
		
		this.descriptionWidth = messageInfo.Width;
		this.descriptionXPos = 0;
		// The description fills the band between the bottom of the banner and the top of the
		// button row.
		this.descriptionYPos = this.iconHeight + this.iconYPos;
		this.descriptionHeight = this.buttonYOrigin - this.descriptionYPos;
		
		string messageIconURL = JSONObject.Lookup(messageInfo.Metadata, "icon-url");
        NetworkManager.Singleton.LoadTextureObject(messageIconURL, MessageTextureLoaded);
    }

    public void MessageTextureLoaded(Texture2D icon_texture)
    {
        this.icon = icon_texture;

        DebugDisplay.AddDebugText("CREATE MOGuestLogin GOOOOOOOOOO");
        messageInfo.Status = MessageStatus.Loaded;
        messageLoaded = true;
		
		MessageManager.SendMessageToDisplay(messageInfo.ID);
    }
	
	public override void OnStart()
    {
		base.OnStart();
    }

    /// <summary>
    /// Marks the message as being removed and fades it before the base handling.
    /// </summary>
    public override void OnClick()
    {
		isMessageBeingRemoved = true;
        MessageDisplayManager.FadeCurrentMessageOut();
        base.OnClick();
    }

    public override void OnRemoval()
    {
		PelranoLog.Ben ("MOGUEST LOGIN - PROMPT USER TO REGISTER");
        base.OnRemoval();
    }

	public override void DrawMessage()
	{       
        GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));
        GUI.Label(new Rect( 0, 0, messageInfo.Width, messageInfo.Height ),new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
        }
		
		GUI.Label(new Rect(this.iconXPos, this.iconYPos, this.iconWidth,this.iconHeight),this.icon);
		
		GUI.Label(new Rect(this.descriptionXPos,this.descriptionYPos,this.descriptionWidth,this.descriptionHeight),messageInfo.Description, "txt-loginmessage");
			
		if( GUI.Button( new Rect( this.signup_btn_xorigin, this.buttonYOrigin, this.buttonWidth, this.buttonHeight ),
										new GUIContent(string.Empty, "NO HOVER"), "signup" ) )
		{
			Metrics.Report( new string[]{ "LoginChoice", "Signup" } );
			// Sign-up and login set forceMessageFadingOut before OnClick; the guest button does
			// not.
			MessageDisplayManager.forceMessageFadingOut = true;
			OnClick();
		}
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			// A tooltip below this button is set up only when none is set up yet.
			GUIMasterManager.SetupToolTip(this.signup_btn_xorigin, this.buttonYOrigin + this.buttonHeight, this.buttonWidth, "NO HOVER");
        }
		
		if( GUI.Button( new Rect( this.login_btn_xorigin, this.buttonYOrigin, this.buttonWidth, this.buttonHeight ),
										new GUIContent(string.Empty, "NO HOVER"), "login" ) )
		{
			Metrics.Report( new string[]{ "LoginChoice", "Login" } );
			MessageDisplayManager.forceMessageFadingOut = true;
			OnClick();
		}
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(this.login_btn_xorigin, this.buttonYOrigin + this.buttonHeight, this.buttonWidth, "NO HOVER");
        }
		
		if( GUI.Button( new Rect( this.guest_btn_xorigin, this.buttonYOrigin, this.guestButtonWidth, this.buttonHeight ),
										new GUIContent(string.Empty, "NO HOVER"), "guestlogin" ) )
		{
			Metrics.Report( new string[]{ "LoginChoice", "Guest" } );
			OnClick();
		}
		
		if (!GUIMasterManager.IsTooltipSetup()) {
			GUIMasterManager.SetupToolTip(this.guest_btn_xorigin, this.buttonYOrigin + this.buttonHeight, this.guestButtonWidth, "NO HOVER");
        }
		
		GUIMasterManager.DrawTooltipForGroup();
		
        GUI.EndGroup();
		
	}
}

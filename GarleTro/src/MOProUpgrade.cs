/*
 * Sets up a pro-upgrade story message: a fixed layout for the MOFacebookStory base, small-message
 * text from the "small-msg-text" metadata, and the "blu-ball.png" texture. All drawing, clicking
 * and removal pass through to the base class.
 */
using UnityEngine;

public class MOProUpgrade : MOFacebookStory
{
    public MOProUpgrade()
    {

    }


    public override void StartLoadingMessageData()
    {
        InitMessageVisuals();

        PelranoLog.Ben("MOFacebookStory - CreateMessageSuccess");
		
		messageIcon = GUIMasterManager.singleton.defaultFishImage;
    	smallMessageIcon = GUIMasterManager.singleton.defaultSmallMessageIcon;
		
		smallMessageWidth = 300;
		smallMessageHeight = 80;

		smallMessageIconWidth = 60;
		smallMessageIconHeight = 60;
		smallMessageIconXPos = 10;
		smallMessageIconYPos = 10;

		smallMessageTxt = JSONObject.Lookup(messageInfo.Metadata, "small-msg-text");

		// With the 300x80 small message and a 60 icon at (10, 10), the text is 80 - 20 = 60 high,
		// starts at 10 + 60 + 10 = 80, and is 300 - 80 - 10 = 210 wide.
		smallMessageTxtHeight = smallMessageHeight - (smallMessageIconYPos * 2);;
		smallMessageTxtXPos = smallMessageIconXPos + smallMessageIconWidth + smallMessageIconYPos;
		smallMessageTxtWidth = smallMessageWidth - smallMessageTxtXPos - smallMessageIconYPos;
		smallMessageTxtYPos = smallMessageIconYPos;
		
		closeWidth = 19;
		closeHeight = 19;
		// The 19x19 close button sits 5 in from the top-right corner: x = Width - 19 - 5, y = 5.
		closeXPos = messageInfo.Width - closeHeight - (smallMessageIconXPos / 2);
		closeYPos = (smallMessageIconYPos / 2);
		
		//Message General - Title, Description, Icon, Share/Ok Button
		titleXPos = 0;
		titleYPos = 10;
		titleWidth = messageInfo.Width;
		titleHeight = 30;

		iconWidth = 170;
		iconHeight = 100;
		iconXPos = 20;
		iconYPos = titleYPos + titleHeight + 10;
		
		descriptionXPos = iconXPos + iconWidth + 20;
		descriptionWidth = messageInfo.Width - descriptionXPos - 20;
		descriptionYPos = iconYPos;
		descriptionHeight = iconHeight;

		shareWidth = 76;
		shareHeight = 51;
		// The 76x51 share button is centered horizontally and sits 15 above the bottom.
		shareXPos = (messageInfo.Width / 2) - (shareWidth / 2);
		shareYPos = (messageInfo.Height - shareHeight) - 15;

        imageURL = "blu-ball.png";
        // The texture loads through the base's MessageTextureLoaded callback.
        NetworkManager.Singleton.LoadTextureObject(imageURL, MessageTextureLoaded);
    }

    public override void DrawSmallMessage()
    {
        base.DrawSmallMessage();
    }

    public override void DrawMessage()
    {
        base.DrawMessage();
    }

    public override void OnStart()
    {
        base.OnStart();
    }

    public override void OnClick()
    {
        base.OnClick();
    }

    public override void OnRemoval()
    {
        base.OnRemoval();
    }
}

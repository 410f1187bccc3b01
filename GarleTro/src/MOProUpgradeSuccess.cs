/*
 * Shows a text-only pro-upgrade success notice with a title and a centered description. A click
 * anywhere, or the 5-second timer, dismisses it. Its removal requests the Facebook prompt for the
 * pro upgrade.
 */
using UnityEngine;

public class MOProUpgradeSuccess : MOTextOnly
{
	public MOProUpgradeSuccess()
	{
	}

	public override void StartLoadingMessageData()
	{
		PelranoLog.Ben("MOProUpgradeSuccess - CreateLoginMessageSuccess");

		base.StartLoadingMessageData();
	}

	public override void DrawMessage()
	{
		float titleXPos   = 0f;
		float titleYPos   = 15f;
		float titleWidth  = messageInfo.Width;
		float titleHeight = 30f;

		float descriptionXPos   = 0f;
		// Unlike the invite-sent notice, the description starts directly below the title, at 15 +
		// 30 = 45.
		float descriptionYPos   = titleYPos + titleHeight;
		float descriptionWidth  = messageInfo.Width;
		float descriptionHeight = messageInfo.Height - descriptionYPos;

		GUI.BeginGroup(new Rect(messageInfo.XPos, messageInfo.YPos, messageInfo.Width, messageInfo.Height));

		// Draw Background.
		GUI.Label(new Rect(0, 0, messageInfo.Width, messageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), "notificationBorder");

		if(!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(0, 0 + messageInfo.Height, messageInfo.Width, "NO HOVER");
		}

		GUI.Label(new Rect(titleXPos, titleYPos, titleWidth, titleHeight), messageInfo.Title, "txt-title");
		GUI.Label(new Rect(descriptionXPos, descriptionYPos, descriptionWidth, descriptionHeight), messageInfo.Description, "txt-description-center");

		DrawButtons();
		DrawTooltips();
	}

	public override void DrawButtons()
	{
		if(GUI.Button(new Rect(0, 0, MessageInfo.Width, MessageInfo.Height), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none))
		{
			OnClick();
		}

		if(!GUIMasterManager.IsTooltipSetup())
		{
			GUIMasterManager.SetupToolTip(0, 0 + MessageInfo.Height, MessageInfo.Width, "NO HOVER");
		}
	}

	public override void OnStart()
	{
		base.OnStart();

		// After 5 seconds base.OnClick is called directly, skipping this class's click log.
		GUIGraffitiManager.ExecuteFuncAfterDelay(5f, base.OnClick);
	}

	public override void OnClick()
	{
		PelranoLog.Ben("CLICK ON THE PRO UPGRADE SUCCESS MESSAGE");
		base.OnClick();
	}

	public override void OnRemoval()
	{
		// The follow-up Facebook prompt is requested before base removal.
		MessageManager.ProUpgradeFacebookPrompt();
		base.OnRemoval();
	}

}

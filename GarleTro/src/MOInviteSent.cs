/*
 * Shows a text-only invite-sent notice with a title and a centered description. The whole message
 * area acts as one button, and the notice dismisses itself after 5 seconds.
 */
using UnityEngine;

public class MOInviteSent : MOTextOnly
{
	public MOInviteSent()
	{
	}

	public override void StartLoadingMessageData()
	{
		PelranoLog.Ben("MOInviteSent - CreateLoginMessageSuccess");

		base.StartLoadingMessageData();
	}

	public override void DrawMessage()
	{
		float titleXPos   = 0f;
		float titleYPos   = 15f;
		float titleWidth  = messageInfo.Width;
		float titleHeight = 30f;

		float descriptionXPos   = 0f;
		// The description starts 10 below the title, at 15 + 30 + 10 = 55, and fills the remaining
		// height.
		float descriptionYPos   = titleYPos + titleHeight + 10f;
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
		// An unstyled button covering the whole message lets a click anywhere dismiss it.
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

		// After 5 seconds base.OnClick is called directly, so the automatic dismissal skips this
		// class's click log.
		GUIGraffitiManager.ExecuteFuncAfterDelay(5f, base.OnClick);
	}

	public override void OnClick()
    {
		PelranoLog.Ben("CLICK ON THE INVITE SENT");
		base.OnClick();
	}

	public override void OnRemoval()
    {
		base.OnRemoval();
	}
}

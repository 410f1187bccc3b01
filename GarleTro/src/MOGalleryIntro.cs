/*
 * Text-only message built on MOTextOnly that adds buttons and tooltips when drawn and calls
 * OnClick on its own 120 seconds after it starts.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class MOGalleryIntro : MOTextOnly
{
	public MOGalleryIntro()
	{
		
	}
	
	public override void StartLoadingMessageData()
	{
		PelranoLog.Ben("MOGalleryIntro - CreateLoginMessageSuccess");
		
		base.StartLoadingMessageData();
	}
	
	public override void DrawMessage()
	{
		base.DrawMessage();
		
		this.DrawButtons();
		
		DrawTooltips();
	}
	
	public override void OnStart()
	{
		base.OnStart();
		PelranoLog.Ben("GALLERY AUTOFADE ENGAGE!");
		GUIGraffitiManager.ExecuteFuncAfterDelay( 120.0f, OnClick );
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

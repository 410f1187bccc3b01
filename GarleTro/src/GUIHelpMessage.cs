/*
 * Shows a fading help message box during the first-use click tutorial, centred horizontally just
 * above the personal panel's button row. Starting computes the box position, registers it as a
 * click area, reports a metric and hooks the draw callback onto the master render event. Stopping
 * hides the box at once and, after a short delay, undoes those steps and raises
 * GUIHelpMessageDestroyed.
 */
using UnityEngine;

public delegate void GUIHelpMessageDestroyedDelegate();
public delegate void GUIHelpMessageForTutorialDestroyedDelegate();
public class GUIHelpMessage : GUIManagerBase
{
	#region Singleton Pattern
	private static GUIHelpMessage singleton;

	public static GUIHelpMessage Singleton
	{
		get
		{
			return singleton;
		}
	}
	/// <summary>
	/// Holds the instance that the static start and stop helpers forward to, so Awake must run
	/// before either is called.
	/// </summary>
	void Awake()
	{
		singleton = this;
	}

	#endregion
	
	#region Events
	
	public GUIHelpMessageDestroyedDelegate GUIHelpMessageDestroyed;
	public GUIHelpMessageForTutorialDestroyedDelegate GUIHelpMessageForTutorialDestroyed;
	#endregion

	public GUISkin GUISkinRef;
	public float bgWidth;
	public float bgHeight;
	public float bgXPos;
	public float bgYPos;
	
	private Rect panelRect;
	private GUIStyle bgStyle;

	public float titleYPos;
	public float titleWidth;
	public float titleHeight;
	public string titleTxt;
	private GUIStyle titleStyle;
	

	void Start () {
		bgStyle = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
        titleStyle = GUISkinRef.FindStyle("txt-title");
        
        helpMessageFader.alpha = 0f;
	}
	public static void StartDrawingHelpMessage()
	{
		singleton._StartDrawingHelpMessage();
	}
	public void _StartDrawingHelpMessage()
	{	
		// A true result from the remote setting leaves the message undrawn and unregistered.
		if(ClientSettingsDataManager.JSEval("_StartDrawingHelpMessage")) //opt out remotely
			return;
		
		PelranoLog.Ben("Start Drawing Help Message - START");
		Metrics.Report(new string[]{"Tutorial-FUE1", "ClickTutorial", "Show-HelpMessage"});
		
		bgXPos = CameraManager.ScreenWidth / 2f - bgWidth / 2f; 
		// Places the box 10 pixels above the button row: with screen height 768, offset 0, button
		// height 50 and box height 100, y = 768 - 50 - 100 - 10 = 608.
		bgYPos = CameraManager.ScreenHeight  + CameraManager.ScreenVOffset - GUIPersonalPanel.btnHeight - bgHeight-10f; 
		panelRect = new Rect(bgXPos, bgYPos, bgWidth, bgHeight);
		AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false,0,panelRect));
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		helpMessageFader.alpha = 0f;
		helpMessageFader.fadeInTime = 1f;
		                       
		GUIMasterManager.Render+=DrawHelpMessage;

	}
	public static void StopDrawingHelpMessage()
	{
		singleton._StopDrawingHelpMessage();
		
	}
	public void _StopDrawingHelpMessage()
	{
		PelranoLog.Ben("Draw HelpMessage - STOP");
		// Alpha drops straight to zero with no fade-out, so the box vanishes immediately while
		// teardown waits 0.1 seconds.
		helpMessageFader.alpha = 0f;
		helpMessageFader.fadeOutTime = 0f;
		
		TimingManager.setTimeout(0.1f, delegate{
		
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
			
			GUIMasterManager.Render-=DrawHelpMessage;
			
			Metrics.Report(new string[]{"Tutorial-FUE1", "ClickTutorial", "Stop-HelpMessage"});
			if(GUIHelpMessageDestroyed != null)
				GUIHelpMessageDestroyed();
				
			return;
			
		});
	}

	private void DrawHelpMessage()
	{
		if(ClientSettingsDataManager.JSEval("DrawHelpMessage")) //opt out remotely
			return;

		// While the info panel is visible nothing is drawn, but the handler stays hooked, so the
		// message shows again once the panel closes.
		if(GUIStateManager.isInfoPanelVisible)
			return;
		
		// The title sits at the top of the box and spans its full width.
		titleYPos = 0f;
		titleWidth = bgWidth;
			
		GUI.skin = GUISkinRef;
		
		GUI.color = new Color(1, 1, 1, helpMessageFader.alpha);
		
		GUI.BeginGroup(panelRect);
		
		GUI.Label(new Rect(0, 0, bgWidth, bgHeight), string.Empty, bgStyle);
		
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);//title		
		
		GUI.EndGroup();
	}

}

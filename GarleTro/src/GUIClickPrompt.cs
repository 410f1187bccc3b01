/*
 * Shows a centred tutorial prompt with a title, picture, text and an OK button, and reports when
 * it is shown and completed. _StartDrawingClickPrompt registers the panel rectangle with the click
 * validator and adds DrawClickPrompt to GUIMasterManager.Render. Pressing OK calls
 * _StopDrawingClickPrompt, which sets closing and fades the panel; two seconds later it reports
 * completion, removes the click area and render handler and raises GUIClickPromptDestroyed. The
 * closing flag keeps further OK presses during the fade from stopping it again.
 */
using UnityEngine;

public delegate void GUIClickPromptDestroyedDelegate();
public delegate void GUIClickPromptForTutorialDestroyedDelegate();

public class GUIClickPrompt : GUIManagerBase {

	#region VARIABLES

	private static GUIClickPrompt	singleton;

	public GUISkin					GUISkinRef;

	public string					subtitleTxt			=	"blahblah";
	
	public GUIClickPromptDestroyedDelegate
									GUIClickPromptDestroyed;
	
	public GUIClickPromptForTutorialDestroyedDelegate
									GUIClickPromptForTutorialDestroyed;
	
	public float					bgWidth				= 	384;
	public float					bgHeight			= 	256;
	public float					bgXPos				= 	0;
	public float					bgYPos				= 	0;
	private Rect					panelRect;
	private GUIStyle				bgStyle;
	
	public float					titleYPos			= 	20;
	public float					titleWidth			= 	384;
	public float					titleHeight			= 	24;
	public string					titleTxt			=	"Oh Noes!!!!!!\nPoor Big Blu...";
	private GUIStyle				titleStyle;
	
	public Texture2D				image				= 	null;
	public float					imageWidth			= 	128;
	public float					imageHeight			= 	128;
	public float					imageXPos			=	0;
	public float					imageYPos			=	0;
	
	public float					subtitleXPos		=    30;
	public float					subtitleYPos		= 	  0;
	public float					subtitleWidth		=   324;
	public float					subtitleHeight		=	100;
	private GUIStyle				subtitleStyle;
	
	public float					okWidth				= 	80;
	public float					okHeight			=	32;
	public float					okXPos				=	0;
	public float					okYPos				=	0;
	private GUIStyle				okStyle;
	/// <summary>
	/// True from the stop call until the next start; it blocks the OK button's action during the
	/// fade-out.
	/// </summary>
	private bool					closing				=	false;
	
	#endregion
	
	#region GETTER / SETTER
	
	public static GUIClickPrompt Singleton {
		get { return singleton; }
	}
	
	#endregion
	
	#region SETUP
	
	private void Awake () {
		GUIClickPrompt.singleton 	= this;
	}

	private void Start () {
		bgStyle			= GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
		titleStyle		= GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
		subtitleStyle	= GUISkinRef.FindStyle("txt-subtitle");
		okStyle			= GUISkinRef.FindStyle("ok");
		
		clickPromptFader.alpha = 0.0f;
	}
	
	public static void StartDrawingClickPrompt () {
		singleton._StartDrawingClickPrompt();
	}
	
	public void _StartDrawingClickPrompt () {
		// When JSEval returns true for this method's name, the prompt is neither shown nor
		// reported.
		if(ClientSettingsDataManager.JSEval("_StartDrawingClickPrompt")) return;
		
		PelranoLog.Ben("StartDrawingClickPrompt - START");
		Metrics.Report(new string[] {"Tutorial-FUE1", "ClickFish", "Shown"});
	
		bgXPos 			= CameraManager.ScreenWidth / 2 - bgWidth / 2;
		bgYPos			= CameraManager.ScreenHeight / 2 - bgHeight / 2;
		// Kept in a field so the stop method removes this same rectangle from the click validator.
		panelRect 		= new Rect(bgXPos, bgYPos, bgWidth, bgHeight);

		AgentInteractionManager.Singleton.clickValidator.AddArea( new ClickArea(false, 0, panelRect) );
		Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

		clickPromptFader.alpha 			= 0.0f; 
		clickPromptFader.fadeInTime	= 		1.0f;
		closing							= false;
		
		GUIMasterManager.Render	+= DrawClickPrompt;
	}
	
	public static void StopDrawingClickPrompt () {
		singleton._StopDrawingClickPrompt();
	}
	
	public void _StopDrawingClickPrompt () {
		PelranoLog.Ben("Click Prompt Panel - STOP");
		closing							= true;
		
		clickPromptFader.alpha 			= 1.0f; 
		clickPromptFader.fadeOutTime	= 		1.0f; 
		
		TimingManager.setTimeout(2.0f, delegate() {
			// Completion is reported when the teardown runs, two seconds after OK, not at the
			// click itself.
			Metrics.Report(new string[] {"Tutorial-FUE1", "ClickFish", "Completed"});
			AgentInteractionManager.Singleton.clickValidator.RemoveArea( panelRect );
			Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

			GUIMasterManager.Render	-= DrawClickPrompt;
			if(GUIClickPromptDestroyed != null) {
				GUIClickPromptDestroyed();
			}
		});
	}
	
	#endregion
	
	#region DRAWING
	
	private void DrawClickPrompt () {
		if(ClientSettingsDataManager.JSEval("DrawClickPrompt")) return;

		titleYPos 				= 20;
		titleWidth 				= bgWidth;
		
		// Recomputed every frame relative to the panel: with the 384 by 256 default the image is
		// centred at (128, 84), and OK sits 20 pixels in from the bottom-right corner at (284,
		// 204).
		imageXPos 				= bgWidth / 2 - imageWidth / 2;
		imageYPos 				= titleYPos + titleHeight + 40;
		
		subtitleXPos			= 30;
		subtitleYPos			= imageHeight + imageYPos + 45;
		subtitleWidth			= bgWidth - 60;
		
		okXPos 					= bgWidth - okWidth - 20;
		okYPos					= bgHeight - okHeight - 20;
		
		GUI.skin				= GUISkinRef;
		GUI.color				= new Color(1.0f, 1.0f, 1.0f, clickPromptFader.alpha);
		GUI.BeginGroup(panelRect);

		GUI.Label( new Rect(0, 0, bgWidth, bgHeight), "", bgStyle);
		GUI.Label(new Rect(0, titleYPos, titleWidth, titleHeight), titleTxt, titleStyle);
		GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth, imageHeight), image);
		GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth, subtitleHeight), subtitleTxt, subtitleStyle);

		// GUI.Button is evaluated first so the button is still drawn during the fade; closing only
		// suppresses its action.
		if(GUI.Button( new Rect( okXPos, okYPos, okWidth, okHeight), "", okStyle) && !closing) {
			StopDrawingClickPrompt();
			Metrics.Report(new string[] {"Tutorial", "ClickFish", "Next"});
		}

		GUI.EndGroup();
	}
	
	#endregion
	
}

/*
 * Shows a centred, fading tutorial panel with a title, an image, a subtitle and an OK button,
 * using Unity's immediate-mode GUI. The start call centres the panel on screen, registers its
 * rectangle with the click validator, resets the fader and hooks DrawCollectPrompt onto
 * GUIMasterManager.Render, which then lays the panel out and draws it on every render pass.
 * Pressing OK calls the stop path. It starts the fade-out, and one second later it removes the
 * click area and the render hook, reports completion and raises GUICollectPromptDestroyed. Awake
 * must have set the singleton before either static entry point is used.
 */
using UnityEngine;

public delegate void GUICollectPromptDestroyedDelegate();
public delegate void GUICollectPromptForTutorialDestroyedDelegate();

public class GUICollectPrompt : GUIManagerBase
{
		public UnityEngine.GUISkin GUISkinRef;

		/// <summary>
		/// Set only in Awake; the static Start and Stop wrappers dereference it, so calling them
		/// before Awake throws a NullReferenceException.
		/// </summary>
		private static GUICollectPrompt singleton;
		public static GUICollectPrompt Singleton {
				get { return GUICollectPrompt.singleton;}
		}
		
		/// <summary>
		/// Raised from the stop timeout once the panel has been taken off the render list; it is
		/// null-checked because it may have no subscribers.
		/// </summary>
		public GUICollectPromptDestroyedDelegate   GUICollectPromptDestroyed;
		public GUICollectPromptForTutorialDestroyedDelegate   GUICollectPromptForTutorialDestroyed;
		
		//setup
		public float bgWidth;
		public float bgHeight;
		public float bgXPos;
		public float bgYPos;
		
		/// <summary>
		/// Computed when drawing starts; the same rectangle is later passed to RemoveArea, so it
		/// must be unchanged when the stop timeout runs.
		/// </summary>
		private Rect panelRect = new Rect();
		
		private GUIStyle bgStyle;
		
		public float titleYPos;
		public float titleWidth = 0;
		public float titleHeight;
		public string titleTxt;
		private GUIStyle titleStyle;
		
		public string subtitleTxt = "blahblah";
		
		public Texture2D image;
		public float imageWidth;
		public float imageHeight;
		public float imageXPos;
		public float imageYPos;
		
		public float subtitleXPos;
		public float subtitleYPos;
		public float subtitleWidth;
		public float subtitleHeight;
		private GUIStyle subtitleStyle;
		
		public float okWidth;
		public float okHeight;
		public float okXPos;
		public float okYPos;
		private GUIStyle okStyle;
		
		/// <summary>
		/// Latches the first OK press so the button reacts once per showing.
		/// </summary>
		private bool okClicked;
		
		void Awake ()
		{
				singleton = this;
		}
	
		/// <summary>
		/// The border and title styles come from GUIGraffitiManager's tutorial skin, so that
		/// singleton must already exist when Start runs.
		/// </summary>
		void Start(){
				bgStyle=GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
				titleStyle =GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
				
				subtitleStyle=GUISkinRef.FindStyle("txt-subtitle");
				okStyle =GUISkinRef.FindStyle("ok");
			
			
				clickPromptFader.alpha=0;
				
		}
		
		public static void StartDrawingCollectPrompt(){
				singleton._StartDrawingCollectPrompt();
		}
		
		public void _StartDrawingCollectPrompt(){
				// When JSEval returns true for this name, the prompt is skipped entirely: no click
				// area, metric or render hook is added.
				if(ClientSettingsDataManager.JSEval("_StartDrawingCollectPrompt"))
						return;
				
				PelranoLog.Ben("StartDrawingCollectPrompt - START");
				Metrics.Report(new string[]{"Tutorial-FUE1", "CollectFish", "Shown"});
				
				// Centres the panel; for example, a 1024-wide screen and a bgWidth of 400 give
				// bgXPos = 512 - 200 = 312.
				bgXPos		= CameraManager.ScreenWidth / 2 - (bgWidth / 2);
				bgYPos		= CameraManager.ScreenHeight / 2 - (bgHeight / 2);
				panelRect   = new Rect(bgXPos,bgYPos,bgWidth,bgHeight);
				
				AgentInteractionManager.Singleton.clickValidator.AddArea( new ClickArea(false, 0, panelRect) );
				Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
				
				
				clickPromptFader.alpha=0;
				clickPromptFader.fadeInTime=.5f;
				okClicked = false;
				// Each call adds one more subscription, and each stop removes one, so start and
				// stop calls must stay paired.
				GUIMasterManager.Render += new RenderDelegate(DrawCollectPrompt);
		}
			
		public static void StopDrawingCollectPrompt(){
				singleton._StopDrawingCollectPrompt();
		}
		
		public void _StopDrawingCollectPrompt(){
				PelranoLog.Ben("Collect Prompt Panel - STOP");
				
				// The panel keeps drawing during the 0.5 s fade; the one-second timeout removes it
				// only after the fade has finished.
				clickPromptFader.alpha=1;
				clickPromptFader.fadeOutTime=.5f;
				TimingManager.setTimeout (1.0f, ()=>{
						AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
						Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
						
						// Removing a newly built delegate works because delegates compare equal by
						// target and method.
						GUIMasterManager.Render -= new RenderDelegate(DrawCollectPrompt);
						
						Metrics.Report(new string[]{"Tutorial-FUE1", "CollectFish", "Completed"});
			
					
						if( GUICollectPromptDestroyed != null)
								GUICollectPromptDestroyed();
		
				});
				
		}
		
		private void DrawCollectPrompt(){
		
			if(ClientSettingsDataManager.JSEval("DrawCollectPrompt"))
						return;
						
				// The layout is recomputed every frame from the panel size; for example,
				// titleHeight 50 gives imageYPos = 20 + 50 + 40 = 110, and imageHeight 100 then
				// gives subtitleYPos = 255.
				titleYPos  = 20;
				titleWidth = bgWidth;
				
				imageXPos = (bgWidth / 2f) - (imageWidth / 2f);
				imageYPos = titleYPos + titleHeight + 40;
				subtitleXPos = 30;
				subtitleYPos = imageHeight+imageYPos+45;
				subtitleWidth = bgWidth-60;
				
				okXPos=bgWidth-okWidth-20;
				okYPos=bgHeight-okHeight-20;
				
				GUI.skin=GUISkinRef;
				// The fader's alpha dims everything drawn after this point, so the whole panel
				// fades together.
				GUI.color = new Color(1, 1, 1, clickPromptFader.alpha);
				// Positions inside the group are relative to panelRect's top-left corner, and the
				// group must be closed by the matching EndGroup.
				GUI.BeginGroup(panelRect);
				
						GUI.Label(new Rect(0, 0, this.bgWidth, this.bgHeight), "", this.bgStyle);
			
						GUI.Label(new Rect(0, titleYPos, titleWidth,titleHeight), this.titleTxt, this.titleStyle);
						
						GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth,imageHeight), image);
	
						GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth,subtitleHeight), this.subtitleTxt, this.subtitleStyle);
						
						//ok
						if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight),"", this.okStyle) && !okClicked){
								okClicked = true;
								PelranoLog.Ben("TUTORIAL COMPLETE");
								

								// Stop does not hide the button at once, so further clicks during
								// the fade out are ignored until the panel is shown again.
								GUICollectPrompt.StopDrawingCollectPrompt();
								
								// This "Next" metric is reported at once, while the stop path's
								// "Completed" metric arrives one second later.
								Metrics.Report(new string[]{"Tutorial","CollectFish","Next"});
										
						}
						
				GUI.EndGroup();
		}
}

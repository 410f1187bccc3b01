/*
 * Draws a full-screen frame for a sphere that is not yet available, with the sphere name across
 * the top, a lower caption at the bottom and an exit button in the top-right corner.
 * StartDrawingFrame stores the name and requests a fade-up, and StopDrawingFrame requests a
 * fade-down. DrawComingSoon must be called from the GUI pass on every frame: each call rebuilds
 * the layout from CameraManager, advances frameAlpha by its per-second delta and draws. When a
 * fade-down reaches zero, it clears GUIStateManager's coming-soon flags.
 */
using UnityEngine;

public delegate void ExitComingSoonDelegate();

public class GUIComingSoon : GUIManagerBase
{
		public GUISkin GUISkinRef;
		private static GUIComingSoon singleton;
		
		public Texture2D frame;
		public int frameWidth;
		public int frameHeight;
		public int frameXPos;
		public int frameYPos;

		public string textUpper;
		public int textUpperXPos;
		public int textUpperYPos;
		public int textUpperHeight;
		public int textUpperWidth;
		
		public string textLower;
		public int textLowerXPos;
		public int textLowerYPos;
		public int textLowerHeight;
		public int textLowerWidth;
		
		public int exitXPos;
		public int exitYPos;
		public int exitHeight=60;
		public int exitWidth=60;
		
		
		//isFadingDown transition
		public bool isFadingDown;
		public bool isFadingUp;
		/// <summary>
		/// Moves between 0 and 1 at a rate of delta per second; at 0.35 a full fade-up takes about
		/// 2.9 s, and at 0.9 a fade-down takes about 1.1 s.
		/// </summary>
		public float frameAlpha;
		public float fadingUpDelta=0.35f;
		public float fadingDownDelta=0.9f;
		
		void Awake ()
		{
				singleton = this;
		}
	
		void Start(){
				SetupFrame();
		}
		
		/// <summary>
		/// Runs on every draw so the layout follows screen size changes; for example, a 1024-wide
		/// screen with exitWidth 60 puts exitXPos at 964.
		/// </summary>
		private void SetupFrame(){	
				frameWidth		=	CameraManager.ScreenWidth;
				frameHeight 	= 	CameraManager.ScreenHeight;
				frameXPos		=	CameraManager.ScreenLeft;
				frameYPos		= 	CameraManager.ScreenVOffset;
		
				textUpperHeight =   100;
				textUpperWidth  =	CameraManager.ScreenWidth;
		
				textLowerHeight =	40;
				textLowerYPos	=	CameraManager.ScreenHeight - textLowerHeight;
				textLowerWidth  =	CameraManager.ScreenWidth;
		
				exitYPos		=	0;
				exitXPos		=	CameraManager.ScreenWidth - exitWidth;	
		}
		
		public static void DrawComingSoon(){
				singleton._DrawComingSoon();
		}
	
		public static void StartDrawingFrame(string sphere_name){
			singleton.isFadingUp	= true;	
		
			singleton.textUpper 	= sphere_name;	
		}
		
		public static void StopDrawingFrame(){
				singleton.isFadingDown = true;
		}
		
		private void _DrawComingSoon(){
				if(ClientSettingsDataManager.JSEval("_DrawComingSoon"))
						return;
				
				//ADJUSTMENTS FOR losing and gaining FOCUS
				SetupFrame();
				
				GUI.skin = GUISkinRef;
				
				// A pending fade-down wins over a fade-up whenever both flags are set.
				if(isFadingDown){
						isFadingDown  = true;
						frameAlpha-=fadingDownDelta*Time.deltaTime;
						
						// Clamps to zero and ends the fade-down, which is the only point where
						// this class leaves the coming-soon state.
						if( frameAlpha<0){
								
								frameAlpha=0;
								isFadingDown =false;
								GUIStateManager.isInComingSoonSphere=false;
								GUIStateManager.isTravelingToComingSoonSphere=false;
								
						}
				}
				else if(isFadingUp){
						isFadingUp  = true;
						frameAlpha+=fadingUpDelta*Time.deltaTime;
						
						if( frameAlpha>=1){
								frameAlpha=1;
								isFadingUp =false;
						}
				}
				
						
				GUI.BeginGroup(new Rect(frameXPos, frameYPos, frameWidth, frameHeight));
						GUI.DrawTexture(new Rect(0,0,frameWidth,frameHeight), frame, ScaleMode.StretchToFill);
						
						GUI.Label(new Rect(textUpperXPos, textUpperYPos, textUpperWidth, textUpperHeight), textUpper,"txt-upper");
						
						// The empty GUIContent carries "exit" as its tooltip; a click only starts
						// travel to the previous sphere and does not start a fade itself.
						if(GUI.Button(new Rect(exitXPos, exitYPos,exitWidth, exitHeight), new GUIContent("","exit"))){
								GUIStateManager.TravelToSphere(SphereManager.GetPreviousSphere());
						}
						
						GUI.Label(new Rect(textLowerXPos, textLowerYPos, textLowerWidth, textLowerHeight), textLower,"txt-lower");
				
				GUI.EndGroup();
							
		}
}

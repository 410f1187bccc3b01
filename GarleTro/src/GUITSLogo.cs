/*
 * Draws the logo texture centred horizontally near the top of the screen and fades it in once
 * credits begin. Its static size and position fields also place the credits area in GUITSCredits.
 */
using UnityEngine;
/// <summary>
/// GUIClass
/// </summary>
public class GUITSLogo : GUIManagerBase {
	public GUISkin GUISkinRef;
	public Texture2D bluLogo;
	public static int bluLogoWidth;
	public static int bluLogoHeight;
	public int bluLogoXPos;
	public static int bluLogoYPos;
	
    void Awake() {
		
	}
	void OnDestroy() {
		TimesSquareManager.BeginCredits -= new GenericTSEventDelegate( OnBeginCredits );
	}
	void Start () {

		// Fixed logo size. Centring example: at screen left 0 with width 1920, the logo's x is 960
		// - 305 = 655.
		bluLogoWidth = 611;
		bluLogoHeight = 596;
		bluLogoXPos = CameraManager.ScreenLeft + (CameraManager.ScreenWidth / 2) - (bluLogoWidth / 2);
		bluLogoYPos = 10;
		globalFader.alpha =0;
		TimesSquareManager.BeginCredits += new GenericTSEventDelegate( OnBeginCredits );
	}
	
	public  void Render(){
		
		
		
		GUI.color = new Color(1.0f,1.0f,1.0f, globalFader.alpha);
		GUI.BeginGroup( new Rect(bluLogoXPos,bluLogoYPos, bluLogoWidth, bluLogoHeight) );
		GUI.DrawTexture(new Rect(0, 0, bluLogoWidth, bluLogoHeight), bluLogo, ScaleMode.StretchToFill);
		GUI.EndGroup();
	}
	
		
	public void OnBeginCredits(){
		
		GUIMasterManager.Render += new RenderDelegate( Render );		
		globalFader.fadeInTime = 1;
	}
}

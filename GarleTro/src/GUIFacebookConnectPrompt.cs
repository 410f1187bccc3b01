/*
 * Shows a centred tutorial panel that offers a Facebook connection, with No Thanks and Connect
 * buttons. Connect dims the panel, subscribes FacebookMergeSuccess to JSBridge's merge event and
 * opens Facebook.ShowAuth with FacebookAuthorized as the callback. A denial restores the buttons.
 * A merge success replaces the text and shows an OK button instead. No Thanks and OK both call the
 * stop path. It runs once per showing, unsubscribes from the merge event, fades out, and after 2 s
 * removes the click area and render hook and raises GUIFacebookConnectPromptDestroyed.
 */
using UnityEngine;

public delegate void GUIFacebookConnectPromptDestroyedDelegate();
public delegate void GUIFacebookConnectPromptForTutorialDestroyedDelegate();

public class GUIFacebookConnectPrompt : GUIManagerBase
{
		public UnityEngine.GUISkin GUISkinRef;
		
		
		private static GUIFacebookConnectPrompt singleton;
		public static GUIFacebookConnectPrompt Singleton {
				get { return GUIFacebookConnectPrompt.singleton;}
		}
		
		public GUIFacebookConnectPromptDestroyedDelegate   GUIFacebookConnectPromptDestroyed;
		public GUIFacebookConnectPromptForTutorialDestroyedDelegate   GUIFacebookConnectPromptForTutorialDestroyed;
		/// <summary>
		/// These two flags choose which button set is drawn: OK after a merge, labels while
		/// loading, otherwise No Thanks and Connect. The start call does not reset them.
		/// </summary>
		private bool isLoadingFacebookAccount = false;
		private bool isFacebookAccountMerged  = false;
		/// <summary>
		/// Cleared when drawing starts and set by the first stop call, so repeated clicks during
		/// the fade do nothing.
		/// </summary>
		private bool isStopping = false;
		
		
		
		//setup
		public float bgWidth;
		public float bgHeight;
		public float bgXPos;
		public float bgYPos;
		
		private Rect panelRect = new Rect();
		
		private GUIStyle bgStyle;
		
		public float titleYPos;
		public float titleWidth 	= 0;
		public float titleHeight;
		public string titleTxt;
		private GUIStyle titleStyle;
		
		/// <summary>
		/// Replaced by the success message once the account merge succeeds.
		/// </summary>
		public string subtitleTxt = "● Earn 50 Credits\n● Post Photos Online\n● Easily Invite Friends";
		public string footnoteTxt = string.Empty;
		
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
		
		public float footnoteXPos;
		public float footnoteYPos;
		public float footnoteWidth;
		public float footnoteHeight;
		
		public float noThanksWidth;
		public float noThanksHeight;
		public float noThanksXPos;
		public float noThanksYPos;
		private GUIStyle noThanksStyle;
		
		public float connectWidth;
		public float connectHeight;
		public float connectXPos;
		public float connectYPos;
		private GUIStyle connectStyle;
		
		public float okWidth;
		public float okHeight;
		public float okXPos;
		public float okYPos;
		private GUIStyle okStyle;
		
		void Awake ()
		{
				singleton = this;
		}
	
		/// <summary>
		/// Border, title and OK styles come from GUIGraffitiManager's tutorial skin; the other
		/// three come from this prompt's own skin.
		/// </summary>
		void Start(){
				bgStyle      = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("border");
				titleStyle   = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("txt-title");
				okStyle      = GUIGraffitiManager.Singleton.GUITutorialSkinRef.FindStyle("ok");
				subtitleStyle=GUISkinRef.FindStyle("txt-subtitle");
				noThanksStyle=GUISkinRef.FindStyle("nothanks");
				connectStyle =GUISkinRef.FindStyle("connect");

				facebookConnectPromptFader.alpha=0;
		}
		
		public static void StartDrawingFacebookConnectPrompt(){
				singleton._StartDrawingFacebookConnectPrompt();
		}
		
		public void _StartDrawingFacebookConnectPrompt(){
				// When JSEval returns true for this name, nothing is shown or registered.
				if(ClientSettingsDataManager.JSEval("_StartDrawingFacebookConnectPrompt"))
						return;
				
				PelranoLog.Ben("StartDrawingFacebookConnectPrompt - START");
				Metrics.Report(new string[]{"Tutorial-FUE1", "FacebookConnect", "Shown"});
				
				// Centres the panel; for example, a 768-tall screen with a bgHeight of 300 gives
				// bgYPos = 384 - 150 = 234.
				bgXPos		= CameraManager.ScreenWidth / 2 - (bgWidth / 2);
				bgYPos		= CameraManager.ScreenHeight / 2 - (bgHeight / 2);
				panelRect   = new Rect(bgXPos,bgYPos,bgWidth,bgHeight);
				
				AgentInteractionManager.Singleton.clickValidator.AddArea( new ClickArea(false, 0, panelRect) );
				Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());

				facebookConnectPromptFader.alpha=0;
				facebookConnectPromptFader.fadeInTime=1;
				isStopping = false;
				GUIMasterManager.Render += new RenderDelegate(DrawFacebookConnectPrompt);
				
		}
			
		public static void StopDrawingFacebookConnectPrompt(){
				singleton._StopDrawingFacebookConnectPrompt();
		}
		
		
		
		public void _StopDrawingFacebookConnectPrompt(){
				// The buttons stay live during the 2 s fade, so without this guard each extra
				// click would report again and schedule another removal.
				if(isStopping)
						return;
				isStopping = true;
				// Unsubscribes so a merge result arriving after closing no longer changes this
				// panel.
				JSBridge.FacebookMergedAccountSuccess -= FacebookMergeSuccess;
				PelranoLog.Ben("FacebookConnectPrompt Panel - STOP");
				
				facebookConnectPromptFader.alpha=1;
				facebookConnectPromptFader.fadeOutTime=1;
				
				Metrics.Report(new string[]{"Tutorial-FUE1", "FacebookConnect", "Completed"});
				
				// The 2 s delay outlasts the one-second fade before the panel is removed.
				TimingManager.setTimeout (2.0f, ()=>{
						AgentInteractionManager.Singleton.clickValidator.RemoveArea(panelRect);
						Debug.LogWarning(AgentInteractionManager.Singleton.clickValidator.ToString());
						
						// Removing a newly built delegate works because delegates compare equal by
						// target and method.
						GUIMasterManager.Render -= new RenderDelegate(DrawFacebookConnectPrompt);
						
			
						
						if( GUIFacebookConnectPromptDestroyed != null)
								GUIFacebookConnectPromptDestroyed();
						
					
						
		
				});

		}
		
		private  void DrawFacebookConnectPrompt(){
				if(ClientSettingsDataManager.JSEval("DrawFacebookConnectPrompt"))
						return;
						
				// The image ends at the horizontal centre and the subtitle starts there; for
				// example, bgWidth 600 and imageWidth 150 give an image from 150 to 300 and a
				// subtitle at 300 that is 280 wide.
				titleYPos  = 30;
				titleWidth = bgWidth;
				
				imageXPos    = (bgWidth / 2f) - (imageWidth);
				imageYPos    = (bgHeight / 2f) - (imageHeight / 2f);
				subtitleXPos = bgWidth / 2f;
				subtitleYPos = (bgHeight / 2f) - imageHeight/4;
				subtitleWidth= bgWidth-imageXPos-imageWidth-20;
		
				footnoteXPos = 30;
				footnoteYPos = imageHeight+imageYPos+20;
				footnoteWidth= bgWidth-60;
	
				noThanksXPos=20;
				noThanksYPos=bgHeight-noThanksHeight-20;
				
				// Connect sits flush with the bottom-right corner, while No Thanks is inset 20 px
				// from the bottom-left.
				connectXPos=bgWidth-connectWidth;
				connectYPos=bgHeight-connectHeight;
				
				GUI.skin=GUISkinRef;
				GUI.color = new Color(1, 1, 1, facebookConnectPromptFader.alpha);
				
				GUI.BeginGroup(panelRect);
				
						GUI.Label(new Rect(0, 0, this.bgWidth, this.bgHeight), "", this.bgStyle);
			
						GUI.Label(new Rect(0, titleYPos, titleWidth,titleHeight), this.titleTxt, this.titleStyle);
						
						GUI.DrawTexture(new Rect(imageXPos, imageYPos, imageWidth,imageHeight), image);
	
						GUI.Label(new Rect(subtitleXPos, subtitleYPos, subtitleWidth,subtitleHeight), this.subtitleTxt, this.subtitleStyle);
						GUI.Label(new Rect(footnoteXPos, footnoteYPos, footnoteWidth,footnoteHeight), this.footnoteTxt, this.subtitleStyle);
						
						if(isFacebookAccountMerged){
								//ok
								if (GUI.Button(new Rect(okXPos, okYPos, okWidth, okHeight),"", this.okStyle)){
										
										// After a merge this is the only way out of the panel.
										GUIFacebookConnectPrompt.StopDrawingFacebookConnectPrompt();
									
										
								}
						}
						else if(!isLoadingFacebookAccount){
								//no thanks
								if (GUI.Button(new Rect(noThanksXPos, noThanksYPos, noThanksWidth, noThanksHeight),"", this.noThanksStyle)){
										GUIFacebookConnectPrompt.StopDrawingFacebookConnectPrompt();
								}
						
								//connect
								if (GUI.Button(new Rect(connectXPos, connectYPos, connectWidth, connectHeight),"", this.connectStyle)){
										
										// Set before authorisation so the following frames draw
										// the buttons as inert labels; the panel is also dimmed to
										// half alpha.
										isLoadingFacebookAccount = true;
										facebookConnectPromptFader.alpha=0.5f;
										
										Metrics.Report(new string[]{"Tutorial-FUE1", "FacebookConnect", "Connect-Clicked"});
										
										
										Metrics.Report(new string[]{"FacebookConnect","TutorialPrompt","Start"});
										// Subscribed on each connect click after removing any
										// earlier subscription, so only one handler is attached.
										JSBridge.FacebookMergedAccountSuccess -= FacebookMergeSuccess;
										JSBridge.FacebookMergedAccountSuccess += FacebookMergeSuccess;
								 

										// Cleared again if authorisation is denied.
										GUIStateManager.facebookConnectToEmailAttempt = true;
										// FacebookAuthorized receives the result; a merge success
										// arrives separately through the JSBridge event.
										Facebook.ShowAuth("publish_stream,offline_access", FacebookAuthorized );
								
										
								}
						}
						else{ //loadingFacebookAccount
								// Drawn as labels, so they look the same but cannot be clicked
								// while loading.
								GUI.Label(new Rect(noThanksXPos, noThanksYPos, noThanksWidth, noThanksHeight), "", this.noThanksStyle);
								GUI.Label(new Rect(connectXPos, connectYPos, connectWidth, connectHeight),"", this.connectStyle);
						}
				GUI.EndGroup();
		}

		/// <summary>
		/// Always ends loading and restores full alpha, so after a grant the Connect and No Thanks
		/// buttons are clickable again until the merge event arrives.
		/// </summary>
		private void FacebookAuthorized(bool authorized){
				PelranoLog.Ben("FACEBOOK CONNECT -> FACEBOOK AUTH = " + authorized   );
				PelranoLog.Ben("FACEBOOK CONNECT -> FACEBOOK AUTH = " + authorized   );
				PelranoLog.Ben("FACEBOOK CONNECT -> FACEBOOK AUTH = " + authorized   );
				
				isLoadingFacebookAccount = false;
				facebookConnectPromptFader.alpha = 1;
				
				if(!authorized){
					
						Debug.LogWarning("FACEBOOK MERGE - Denied");
						Debug.LogWarning("FACEBOOK MERGE - Denied");
						Debug.LogWarning("FACEBOOK MERGE - Denied");
				
						GUIStateManager.facebookConnectToEmailAttempt = false;
				
						// The failure metric embeds the user's id and nickname in its last field.
						Metrics.Report(new string[]{"FacebookConnect","TutorialPrompt", "FAILED" + UserManager.MyUser.userID + "-" + UserManager.MyUser.nickname});
						Metrics.Report(new string[]{"Tutorial-FUE1", "FacebookConnect", "Connect-Failed"});
				
				}

		}
		
		/// <summary>
		/// Unsubscribes itself, switches the panel to its merged state with new title and subtitle,
		/// and places OK 10 px from the bottom-right corner; for example, bgWidth 600 and okWidth
		/// 100 give okXPos 490.
		/// </summary>
		public void FacebookMergeSuccess(){
				
				PelranoLog.Ben("GUIFACEBOOKCONNECTPROMPT - FACEBOOK MERGE SUCCESS");
				PelranoLog.Ben("GUIFACEBOOKCONNECTPROMPT - FACEBOOK MERGE SUCCESS");
				PelranoLog.Ben("GUIFACEBOOKCONNECTPROMPT - FACEBOOK MERGE SUCCESS");
				
				Metrics.Report(new string[]{"FacebookConnect","TutorialPrompt", "SUCCESS"+UserManager.MyUser.userID+"-"+UserManager.MyUser.nickname});
				Metrics.Report(new string[]{"Tutorial-FUE1", "FacebookConnect", "Connect-Success"});
				
				JSBridge.FacebookMergedAccountSuccess -= FacebookMergeSuccess;
				
				isLoadingFacebookAccount = false;
				isFacebookAccountMerged  = true;
				
				titleTxt = "Facebook Connection Success!!";
				subtitleTxt = "Merging your facebook account was a success! \n\n At the end of the tutorial you will receive your FREE credits";
				
				okXPos=bgWidth-okWidth-10;
				okYPos=bgHeight-okHeight-10;
		}
		
}

/*
 * Draws a bar of two countdown timers with website text between them, and above it a callout row
 * that scrolls in from the right. Callers invoke DrawCountdown, or DrawTickerOnly for the website
 * text without timers, on every GUI pass with the feed's alpha. ShowScrollingText first runs 15 s
 * after Start and then every 9 s. Each run alternates the callout between phoneTxt and faceTxt,
 * measures it and sets animateCalloutTxt. FixedUpdate then moves the text left until it has fully
 * left the screen. ConvertCountdown also measures the timer text into timerWidth, which the layout
 * uses on the following frame.
 */
using UnityEngine;

public class GUICountdown : GUIManagerBase
{
		public static GUICountdown singleton;
		public GUISkin GUISkinRef;
		
		public bool drawGUICountdown = true;
	
		public Texture2D bgImg;
			
		public int group1HorizontalModifier; //mute menu group
		public int group1VerticalModifier;
		public int group1Width;
		public int group2Width;
		public int group1Height;
		
		public int group1XOrigin;
		public int group2XOrigin;
		public int timerXBuffer = 22;
		public int group1XAnimBuffer;
		public int group2XAnimBuffer;
		public int textScrollingWidthHBuffer;
		public int group1XAnimDelta;
		public int group1YOrigin;
		
		
		public float websiteBlackXMod;
		public float websiteBlackYMod;
		
		public int timerWidth;
		public int timerHeight;
		public int timerLeftXPos;
		public int timerRightXPos;
		public int timerYPos;
		
		public string calloutTxt1;
    	public string phoneTxt;
		public string faceTxt;
	
		/// <summary>
		/// Replaced in Start by TimesSquareManager.WebsiteText.
		/// </summary>
		private string websiteTxt = "countdown.example/ny";
		
		
		public float timeHoldWebsiteTxt;
		public float timeHoldBasicTxt;
		
		// ENTIRE TEXT AREA
		public int calloutTxtWidth;
		public int calloutTxtHeight;
		public int calloutTxtXPos;
		public int calloutTxtYPos1;
		public int calloutTxtYPos2;
		
		//ANIMATION FOR ENTIRE TEXT AREA
		public int calloutTxtYAnimBuffer1;
	
		public int calloutTxtYAnimBuffer2;
		
		public bool animateCalloutTxt	=	false;
		public string prevTxtShown;
		
		public bool holdCalloutTxt	 =	false;
		
		
		public string countdownStyle;
		public bool toggleLargeFormat;
		
		public float backgroundOpacity;
		public float fontOpacity;
		
		public float smallSize;
		public float largeSize;

		private GUIFader contentTxtFader	=	new GUIFader();
		/// <summary>
		/// Its alpha multiplies every colour this class sets, on top of the caller's feed alpha.
		/// </summary>
		private GUIFader localFader	=	new GUIFader();
		
		
		public bool holdURLText;
		public bool blockScrollingText;
		
		void Awake ()
		{
				singleton = this;
		}
	
		void Start(){
				
				calloutTxtHeight 		= 	group1Height;
				calloutTxtYPos1 = 0; 
				// Places the second text slot one bar height above the first.
				calloutTxtYPos2 = calloutTxtYPos1 - calloutTxtHeight; 
				
				localFader.alpha = 1;
				contentTxtFader.alpha=1;
				
				countdownStyle = "txt-countdown-big";
				// The scrolling content starts just beyond the right screen edge and moves left
				// from there.
				group1XOrigin  			= CameraManager.ScreenWidth;
				// Reads GUIActivityPanel.singleton, so that panel must be initialised before this
				// Start runs.
				group1YOrigin  			= (int)GUIActivityPanel.singleton.group1YOrigin - group1Height;
				group1Width		=	CameraManager.ScreenWidth;
			
				group2Width = CameraManager.ScreenWidth;
				group2XOrigin  			= group1XOrigin+group1Width;;
				
				//INIT TXT
				websiteTxt = TimesSquareManager.WebsiteText;
				
				InitScrollingText();
				
		}
		
		public static void DrawCountdown(float feed_alpha){
				singleton._DrawCountdown(feed_alpha);	
		}
		
		private void _DrawCountdown(float feed_alpha){
			
				if(!drawGUICountdown)
						return;
				
				// Once no time remains, the local fader's fade-in time is set to 0 and its
				// fade-out time to 1.
				if( TimesSquareManager.MillisecondsUntilFinale/1000 <= 0){
						localFader.fadeInTime=0;
						localFader.fadeOutTime=1;
				}
				
				GUI.skin=GUISkinRef;
					// With a visible feed, the bar sits just above the activity panel and dims
					// with it. Otherwise it is pinned to the bottom of the screen and
					// blockScrollingText is set, which nothing in this class clears.
					if(feed_alpha>0){
							GUI.color=new Color(1,1,1, feed_alpha*localFader.alpha);
							group1YOrigin  			= (int)GUIActivityPanel.singleton.group1YOrigin - group1Height;
					}else{
							GUI.color=new Color(1,1,1, 1*localFader.alpha);
							group1YOrigin  			= CameraManager.ScreenHeight + CameraManager.ScreenVOffset-group1Height;
							blockScrollingText=true;
					}
		
					group1Width		=	CameraManager.ScreenWidth;
				
					//SETUP DIMENSIONS TO TXT
					timerLeftXPos = timerXBuffer; //buffer
					// Positions use the timerWidth measured on the previous frame; for example,
					// width 1024, timerWidth 60 and buffer 22 give a left timer at 22, a right
					// timer at 942 and website text at 82 with width 860.
					timerRightXPos = group1Width-timerWidth-timerXBuffer; //buffer
					calloutTxtXPos = timerLeftXPos + timerWidth;
					calloutTxtWidth = group1Width -calloutTxtXPos-timerWidth-timerXBuffer; //2 to equate the widths of the timer elements
				
					// The group is twice the bar height, so the offset shadow text is not clipped.
					GUI.BeginGroup (new Rect(CameraManager.ScreenLeft,group1YOrigin, CameraManager.ScreenWidth, group1Height+group1Height) );
					
						// Each text is drawn first in a "-blk" style one pixel down and right,
						// then in its normal style on top, giving a drop shadow.
						GUI.Label(new Rect(timerLeftXPos+1, timerYPos+1, timerWidth, group1Height), ConvertCountdown(),  "txt-countdown-big-blk");
						 GUI.Label(new Rect(timerLeftXPos, timerYPos, timerWidth, group1Height), ConvertCountdown(),  "txt-countdown-big");
						
						GUI.Label(new Rect(timerRightXPos +1, timerYPos+1, timerWidth, group1Height), ConvertCountdown(),  "txt-countdown-big-blk");
						 GUI.Label(new Rect(timerRightXPos, timerYPos, timerWidth, group1Height), ConvertCountdown(), "txt-countdown-big");

							 GUI.Label(new Rect(calloutTxtXPos+websiteBlackXMod, websiteBlackYMod, calloutTxtWidth, group1Height), websiteTxt,  "txt-countdown-website-blk");
							 
							GUI.Label (new Rect(calloutTxtXPos, 0, calloutTxtWidth, group1Height), websiteTxt, "txt-countdown-website" );
						
		
					GUI.EndGroup();	
				
				
					
					
					
					// The callout row sits one bar height above the timer bar, moved down by 9 px.
					GUI.BeginGroup (new Rect(CameraManager.ScreenLeft,group1YOrigin - group1Height+9, CameraManager.ScreenWidth, group1Height) );
					
						// The inner group's x is the scroll position; for example, origin 1024
						// with a buffer of 300 draws the callout starting at x = 724.
						GUI.BeginGroup(new Rect( group1XOrigin-group1XAnimBuffer, 0, group2Width, group1Height));
								DrawContent();
						GUI.EndGroup();
					
					GUI.EndGroup();
		}
		
		public static void DrawTickerOnly(float feed_alpha){
				singleton._DrawCountdownTicker(feed_alpha);	
		}
		
		/// <summary>
		/// Unlike DrawCountdown, this draws no timers, lets the website text span the full width
		/// and ignores the finale and the bottom placement.
		/// </summary>
		private void _DrawCountdownTicker(float feed_alpha){
				if(!drawGUICountdown)
						return;
				
				GUI.skin=GUISkinRef;
				
					GUI.color=new Color(1,1,1, feed_alpha*localFader.alpha);
					group1YOrigin  			= (int)GUIActivityPanel.singleton.group1YOrigin - group1Height;
					
					group1Width		=	CameraManager.ScreenWidth;
					//SETUP DIMENSIONS TO TXT
					calloutTxtXPos = 0;
					calloutTxtWidth = group1Width -calloutTxtXPos;
				
					GUI.BeginGroup (new Rect(CameraManager.ScreenLeft,group1YOrigin, CameraManager.ScreenWidth, group1Height+group1Height) );
					
							GUI.Label(new Rect(calloutTxtXPos+websiteBlackXMod, websiteBlackYMod, calloutTxtWidth, group1Height), websiteTxt,  "txt-countdown-website-blk");
							GUI.Label (new Rect(calloutTxtXPos, 0, calloutTxtWidth, group1Height), websiteTxt, "txt-countdown-website" );
						
		
					GUI.EndGroup();	
					
			
			
					GUI.BeginGroup (new Rect(CameraManager.ScreenLeft,group1YOrigin - group1Height+9, CameraManager.ScreenWidth, group1Height) );

						GUI.BeginGroup(new Rect( group1XOrigin-group1XAnimBuffer, 0, group2Width, group1Height));
								DrawContent();
						GUI.EndGroup();
					GUI.EndGroup();
		}
		

		
		private void DrawContent(){
				GUI.Label(new Rect(2,2,group2Width, group1Height), calloutTxt1,"txt-callout-blk");
				GUI.Label(new Rect(0,0,group2Width, group1Height), calloutTxt1, "txt-callout");
		}
		
		private string ConvertCountdown(){
				// The cast applies before the division, so this is integer seconds; for example,
				// 125400 ms gives 125 s, which becomes m = 2 and IS = 5, shown as "2:05". Values
				// of 60 or less are shown as plain seconds.
				int IS =(int)TimesSquareManager.MillisecondsUntilFinale/1000;
				
				int m=0;
				string STS;
				if(IS>60){
						m=(int)IS/60;
						IS-=(m*60);
						
						if(IS<10)
								STS= m.ToString() + ":0"+ IS.ToString();
						else
								STS= m.ToString() + ":"+ IS.ToString();
				}else
						STS= IS.ToString();
				
				//quick dirty hack for the "website link" 
				if(!holdCalloutTxt && !(holdURLText && calloutTxtYPos1+calloutTxtYAnimBuffer1==0)  ){ //only wait if not holding the txt.
						// Set before scheduling so the four calls per frame start only one 5 s
						// timeout; nothing in this class resets it.
						holdCalloutTxt=true;
						TimingManager.setTimeout (5.0f, ()=>{
								PelranoLog.Ben("CHANGE CALLOUT TEXT");
								animateCalloutTxt=true;		
				
						});
				}
				
				
				Vector2 size=GUISkinRef.FindStyle("txt-callout").CalcSize(new GUIContent(STS));
				// Stores the measured width of the timer text for the next frame's layout.
				timerWidth=(int)size.x;
				
				return STS;
		}
		
		public void InitScrollingText(){
				// Starts the self-rescheduling chain 15 s after being called.
				TimingManager.setTimeout(15.0f, ShowScrollingText);
		}
		
		public void ShowScrollingText(){
				// Returns without rescheduling, so once the block is set the chain stops for good.
				if(blockScrollingText) 
					return;
				
				// Alternates the two texts and starts with phoneTxt when the previous text matches
				// neither.
				if(prevTxtShown == phoneTxt)
						calloutTxt1 = faceTxt;
				else
						calloutTxt1 = phoneTxt;
				
				prevTxtShown = calloutTxt1;
				
				Vector2 size=GUISkinRef.FindStyle("txt-countdown-big").CalcSize(new GUIContent(calloutTxt1));
				// The width is used by the scroll loop to decide when the text has fully left the
				// screen.
				group2Width=(int)size.x;
			
				animateCalloutTxt=true;
				
				
				TimingManager.setTimeout(9.0f, ShowScrollingText);
		}
		
		
		
		
		/// <summary>
		/// Each fixed step moves the callout left by group1XAnimDelta until its left edge is
		/// further left than its own width past zero. For example, origin 1024, width 300 and delta
		/// 4 stop after 332 steps (buffer 1328). The position is then reset for the next text.
		/// </summary>
		public override void FixedUpdate(){
				base.FixedUpdate();
				
				
				localFader.FixedUpdate();
				
				contentTxtFader.FixedUpdate();
				
				if(animateCalloutTxt){
						
						group1XAnimBuffer+=(1*group1XAnimDelta);
						
						
						if(group1XOrigin-group1XAnimBuffer<0 && (-1*(group1XOrigin-group1XAnimBuffer))>group2Width){
								animateCalloutTxt=false;
								group1XOrigin=CameraManager.ScreenWidth;
								group1XAnimBuffer=0;
						}
						
				}
				
				
		}
		
		/// <summary>
		/// Read by ConvertCountdown's condition for scheduling the callout change.
		/// </summary>
		public static void HoldUrlText(){
				singleton.holdURLText =true;
		}
}

/*
 * Drives the end-of-show credits. When the finale starts, it loads the diveins list from the API,
 * or placeholder avatars when there is none, into pages of avatar entries. When credits start, it
 * runs a timed sequence that swaps draw callbacks on GUIMasterManager.Render: first the credit
 * text, then a thank-you message, then a scrolling ticker shown together with a paged, centred
 * two-row avatar grid. Each stage is chained through TimingManager.setTimeout and schedules its
 * own fade-out one second before handing over. Layout in Start depends on GUITSLogo's static
 * sizes, and the loaders, draw code and page cycling all share facebookAvatarMatrix and
 * facebookPageIndex.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;


/// <summary>
/// GUIClass
/// </summary>
public class GUITSCredits : GUIManagerBase {
	public GUISkin GUISkinRef;
	public int XPos;
	public int YPos;
	public int Width;
	public int Height;
	/// <summary>
	/// Height of the text band; Start also uses it to offset the avatar group below the text, and
	/// the thank-you label is twice this height.
	/// </summary>
	public int textHeight = 100; 
	
	public string textCredits;
	public string textThankYou;
	public string textScrolling;
	/// <summary>
	/// Start replaces the inspector value with the measured width of textScrolling in the
	/// txt-scrolling style.
	/// </summary>
	public int textScrollingWidth;
	public int textScrollingWidthHBuffer;
	
	/// <summary>
	/// The ticker draws two copies of the same text. Each copy's on-screen x is its XPos minus its
	/// AnimXBuffer, and the buffer grows every FixedUpdate. Copy 1 starts at 0, and copy 2 starts
	/// one text width plus textScrollingWidthHBuffer to its right.
	/// </summary>
	private int textScrollingXPos1;
	private float textScrollingAnimXBuffer1;	
	private int textScrollingXPos2;
	private float textScrollingAnimXBuffer2;	
	/// <summary>
	/// Pixels each ticker copy moves left per FixedUpdate.
	/// </summary>
	public float textScrollingAnimDelta;
	
	public int facebookGroupHeight;
	public int facebookGroupYPos;
	
	/// <summary>
	/// Pages of avatar entries. Each page is an ArrayList of Hashtables whose iconImg key holds the
	/// texture to draw. The loaders fill a page with facebookRowCount * 2 entries before opening
	/// the next one, and DrawFacebook splits each page over two rows.
	/// </summary>
	private List<ArrayList> facebookAvatarMatrix = new List<ArrayList>();
	/// <summary>
	/// Decoded diveins response; LoadFakeEventAvatars empties it.
	/// </summary>
	private ArrayList diveinList;
	public int facebookRowCount;
	public int facebookPageCount;
	/// <summary>
	/// Page currently drawn. The loaders use it as a fill cursor and reset it to 0 when done.
	/// OnBeginTicker sets it to -1 so that the first page change lands on 0.
	/// </summary>
	public int facebookPageIndex;
	public int fakeAvatarCount;
	public int facebookCurrentPageCount;
	
	public int facebookIconXBuffer;
	public int facebookIconYBuffer;
	public int facebookXMargin;
	public int facebookYMargin;
	public int facebookIconWidth;
	public int facebookIconHeight;
	public int facebookIconXPos;
	public int facebookIconYPos;
	/// <summary>
	/// Separate fader for the avatar grid, so pages can fade in and out independently of the text.
	/// </summary>
	private GUIFader facebookFader = new GUIFader();
	/// <summary>
	/// Cycle number captured by each page-change timer. Incrementing it in OnBeginTicker makes
	/// timers left over from an earlier cycle do nothing.
	/// </summary>
	private int facebookPageChain;
	
	/// <summary>
	/// Seconds each stage stays up; each stage's fade-out begins one second before this time runs
	/// out.
	/// </summary>
	public float timeHoldWebsiteText;
	public float timeHoldThankYouText;
	public float timeHoldTickerAndFacebook;
	public float timeHoldFacebook;
	
	static Log log = Log.GetLog(typeof(GUITSCredits).FullName);
	
	
    void Awake() {
		
	}
	/// <summary>
	/// Detaches the handlers added in Start; the newly created delegates compare equal to the ones
	/// that were added, so these calls remove them.
	/// </summary>
	void OnDestroy() {
		TimesSquareManager.BeginFinale -= new GenericTSEventDelegate(OnBeginFinale);
		TimesSquareManager.BeginCredits -= new GenericTSEventDelegate(OnBeginCredits);
	}
	void Start () {
		// Places the credits area below the logo using GUITSLogo's static fields. GUITSLogo.Start
		// must run first, or both fields read 0. With its values (y 10, height 596), YPos is 606,
		// and with textHeight 100 facebookGroupYPos becomes 706.
		YPos = GUITSLogo.bluLogoYPos + GUITSLogo.bluLogoHeight;
		XPos = CameraManager.ScreenLeft;
		Width = CameraManager.ScreenWidth;
		Height = CameraManager.ScreenHeight - YPos;
		facebookGroupYPos = YPos + textHeight;
		facebookGroupHeight = Height - facebookGroupYPos;
		TimesSquareManager.BeginFinale += new GenericTSEventDelegate(OnBeginFinale);
		TimesSquareManager.BeginCredits += new GenericTSEventDelegate(OnBeginCredits);
		
		facebookFader.alpha = 0;
		
		// Measures the ticker text so the spacing between the two copies matches its real width.
		Vector2 size = GUISkinRef.FindStyle("txt-scrolling").CalcSize(new GUIContent(textScrolling));
		textScrollingWidth = (int)size.x;
		
		PelranoLog.Ben("LABEL WIDTH = " + textScrollingWidth);
		textScrollingXPos2 = textScrollingWidth + textScrollingWidthHBuffer;
	}
	
	/// <summary>
	/// Fills at most two pages with placeholder textures from GUIActivityPanel.fakeAvatarList,
	/// facebookRowCount * 2 per page, and stops at the first texture that would need a third page.
	/// Example: facebookRowCount 4 gives pages of 8, so 16 of 20 textures are used. Also clears
	/// diveinList and any earlier pages.
	/// </summary>
	public void LoadFakeEventAvatars(){
		
		if( diveinList == null ) {
			diveinList = new ArrayList();
		} else {
			diveinList.Clear();
		}
		
		
		facebookAvatarMatrix.Clear();
		ArrayList pageOneRowArray = new ArrayList();
		facebookAvatarMatrix.Add( pageOneRowArray );
		
		facebookPageIndex = 0;
		foreach ( Texture2D fakeAvatarTxt in GUIActivityPanel.fakeAvatarList ) {
			
			if ( facebookAvatarMatrix[ facebookPageIndex ].Count < ( facebookRowCount * 2 ) ) {
				
				
				Hashtable user = new Hashtable();
				user.Add("iconImg", fakeAvatarTxt );
				facebookAvatarMatrix[ facebookPageIndex ].Add( user );
			} else {
				// The second page is already full: stop here, leaving the cursor on page 0.
				if ( facebookPageIndex == 1 ) {
					facebookPageIndex = 0;
					return;
				}
				
				Hashtable user = new Hashtable();
				user.Add("iconImg", fakeAvatarTxt );
				
				ArrayList pageTwoRowArray = new ArrayList();
				facebookAvatarMatrix.Add( pageTwoRowArray );
				facebookPageIndex++;
				facebookAvatarMatrix[ facebookPageIndex ].Add( user );
			}
					
		}	
		
		
		facebookPageIndex = 0;
		
	}

	
	
	
	void DrawCredits (){
		GUI.skin = GUISkinRef;
		// Recomputed every frame from the activity and countdown panels, overriding the value set
		// in Start. DrawFacebook also draws at the YPos last assigned here or in the other Draw
		// methods.
		YPos = (int)GUIActivityPanel.singleton.group1YOrigin - GUICountdown.singleton.group1Height - GUICountdown.singleton.group1Height+9;
		GUI.BeginGroup( new Rect( XPos, YPos, Width, textHeight ) );
		GUI.color = new Color(1.0f,1.0f,1.0f, globalFader.alpha);
		
		GUI.Label( new Rect( 0, 0, Width, textHeight ), textCredits, "txt-initial");
		
		
		GUI.EndGroup();
	}


	void DrawThankYou (){
		GUI.skin = GUISkinRef;
		YPos = (int)GUIActivityPanel.singleton.group1YOrigin - GUICountdown.singleton.group1Height - GUICountdown.singleton.group1Height+9;
		GUI.BeginGroup( new Rect( XPos, YPos, Width, Height ) );
		GUI.color = new Color(1.0f,1.0f,1.0f, globalFader.alpha);
		
		// The label is twice the text band's height, inside a group spanning the full remaining
		// height.
		GUI.Label( new Rect( 0, 0, Width, textHeight*2 ), textThankYou, "txt-thankyou");
		
		GUI.EndGroup();
	}
	
	
	void DrawTicker (){
		GUI.skin = GUISkinRef;
		YPos = (int)GUIActivityPanel.singleton.group1YOrigin - GUICountdown.singleton.group1Height - GUICountdown.singleton.group1Height+9;
		GUI.BeginGroup( new Rect( XPos, YPos, Width, textHeight ) );
		
		GUI.color = new Color(1.0f,1.0f,1.0f, globalFader.alpha);
		
		// Both copies are drawn every frame; the group clips any part outside its width.
		GUI.Label( new Rect( ( textScrollingXPos1 - textScrollingAnimXBuffer1 ), 0, textScrollingWidth, textHeight ), 
				textScrolling, "txt-scrolling");
		
		GUI.Label( new Rect( ( textScrollingXPos2 - textScrollingAnimXBuffer2 ), 0, textScrollingWidth, textHeight ), 
				textScrolling, "txt-scrolling");
		
		GUI.EndGroup();
	}


	/// <summary>
	/// Draws the current page as up to two centred rows, using the avatar fader's alpha.
	/// </summary>
	void DrawFacebook (){
		// Skips drawing while the index points at no existing page.
		if ( facebookAvatarMatrix == null || facebookPageIndex < 0 || facebookPageIndex >= facebookAvatarMatrix.Count )
			return;
		
		GUI.skin = GUISkinRef;
		GUI.BeginGroup( new Rect( XPos, YPos, Width, Height ) );
		GUI.color = new Color(1.0f,1.0f,1.0f, facebookFader.alpha);
		
		int tempIconCount;
		// Row split: a page with fewer than 4 entries is one row; otherwise the first row takes
		// the larger half. Example: 7 entries give 7/2 = 3, rounded up to 4, so the rows hold 4
		// and 3.
		if ( facebookAvatarMatrix[ facebookPageIndex ].Count < 4 ) {
			tempIconCount = facebookAvatarMatrix[ facebookPageIndex ].Count;
		} else {
			tempIconCount = facebookAvatarMatrix[ facebookPageIndex ].Count / 2;
			if ( ( tempIconCount * 2 ) != facebookAvatarMatrix[ facebookPageIndex ].Count )
				tempIconCount ++;
		}
		
		// Centres the row. With 4 icons of width 80, a gap of 20 and Width 1000, the row is 4*80 +
		// 3*20 = 380 wide and starts at 500 - 190 = 310.
		int totalIconWidth = ( ( tempIconCount * facebookIconWidth ) + ( (tempIconCount - 1 ) * facebookIconXBuffer ) );
		
		facebookIconXPos = ( Width / 2 ) - ( totalIconWidth / 2 );
		
		facebookIconYPos = 0;
		
		// The inner group sits facebookGroupYPos below the outer group's top, under the ticker
		// text.
		GUI.BeginGroup( new Rect( 0, facebookGroupYPos, Width, facebookGroupHeight ) );
		GUI.color = new Color(1.0f,1.0f,1.0f, facebookFader.alpha);
		
		int tempButtonCount = 0;
		if ( facebookAvatarMatrix != null && facebookAvatarMatrix.Count > 0 ) {
		
			foreach ( Hashtable user in facebookAvatarMatrix[ facebookPageIndex ] ) {
		
				// Entries without a texture fall back to the default avatar. Entries are read
				// every frame, so a texture stored later by LoadUserAvatar appears without
				// rebuilding the pages.
				GUI.DrawTexture( new Rect( facebookIconXPos, facebookIconYPos, facebookIconWidth, facebookIconHeight ), 
					( user != null && user["iconImg"] != null ? ( Texture2D )user["iconImg"] : ( Texture )GUIMasterManager.singleton.defaultAvatar ) );
					
				
				facebookIconXPos = facebookIconXPos + facebookIconWidth + facebookIconXBuffer;
				
				tempButtonCount ++;
				
				// Once the first row is full, the rest of the page becomes the second row and is
				// re-centred; in the 7-entry example it holds 3.
				if ( tempButtonCount >= tempIconCount ) {
					facebookIconYPos = facebookIconYPos + facebookIconYBuffer + facebookIconHeight;			
					tempIconCount = facebookAvatarMatrix[ facebookPageIndex ].Count - tempIconCount;	
					
					totalIconWidth = ( ( tempIconCount * facebookIconWidth ) + ( (tempIconCount - 1 ) * facebookIconXBuffer ) );		
					
					facebookIconXPos = ( Width / 2 ) - ( totalIconWidth / 2 );
					
					tempButtonCount = 0;
				}
			}
		}
		
		GUI.EndGroup();
		
		GUI.EndGroup();
	}

	/// <summary>
	/// Advances the avatar fader and both ticker copies every physics step, even while the ticker
	/// is not being drawn.
	/// </summary>
	public override void FixedUpdate (){
		base.FixedUpdate();
		
		facebookFader.FixedUpdate();
		
		textScrollingAnimXBuffer1 += ( textScrollingAnimDelta * 1f );
		textScrollingAnimXBuffer2 += ( textScrollingAnimDelta * 1f );

		
		// Once a copy is more than one text width plus the gap past the left edge, it restarts
		// that same distance to the right of the group origin. Example: width 500, gap 50, delta
		// 2: copy 1 reaches -552 after 276 steps and jumps to 550, while copy 2, which started at
		// 550, is at -2.
		if ( ( textScrollingXPos1 - textScrollingAnimXBuffer1 ) < 0 && ( -1 * ( textScrollingXPos1 - textScrollingAnimXBuffer1 ) ) > ( textScrollingWidth + textScrollingWidthHBuffer ) ) {
			textScrollingXPos1 = textScrollingWidth + textScrollingWidthHBuffer;
			textScrollingAnimXBuffer1 = 0;
		}

		if ( ( textScrollingXPos2 - textScrollingAnimXBuffer2 ) < 0 && ( -1 * ( textScrollingXPos2 - textScrollingAnimXBuffer2 ) ) > ( textScrollingWidth + textScrollingWidthHBuffer ) ) {
			textScrollingXPos2 = textScrollingWidth + textScrollingWidthHBuffer;
			textScrollingAnimXBuffer2 = 0;
		}

	}
	
	/// <summary>
	/// Loads the avatar pages that the ticker stage later cycles through.
	/// </summary>
	public void OnBeginFinale( ){
		
		LoadDiveins();
	}
	
	
	/// <summary>
	/// First stage: shows textCredits, starts its fade-out one second before timeHoldWebsiteText
	/// ends, then hands over to OnBeginThankYou.
	/// </summary>
	public void OnBeginCredits(){
		PelranoLog.Ben("TSCREDITS - START CREDITS SEQUENCE");
		
		// Alpha restarts at 0 so the text fades in from invisible.
		globalFader.alpha = 0;
		globalFader.fadeInTime = 1;
		
		GUIMasterManager.Render += new RenderDelegate( DrawCredits );
		
		TimingManager.setTimeout( timeHoldWebsiteText - 1.0f, () => {
			globalFader.fadeOutTime = 0.8f;
		});
		
		TimingManager.setTimeout( timeHoldWebsiteText, OnBeginThankYou );
	}	
	
	/// <summary>
	/// Swaps the credits draw for the thank-you draw, fades out the same way, then moves on to the
	/// ticker stage.
	/// </summary>
	public void OnBeginThankYou(){
		PelranoLog.Ben("TSCREDITS - START THANK YOU SEQUENCE");
		
		GUIMasterManager.Render -= new RenderDelegate( DrawCredits );
		GUIMasterManager.Render += new RenderDelegate( DrawThankYou );
		globalFader.fadeInTime = 1;
		
		TimingManager.setTimeout( timeHoldThankYouText - 1.0f, () => {
			globalFader.fadeOutTime = 0.8f;
		});
		
		TimingManager.setTimeout( timeHoldThankYouText, OnBeginTicker );
	}
	
	
	/// <summary>
	/// Shows the next page, wrapping to page 0, and schedules itself again, so pages keep cycling
	/// until the ticker starts again.
	/// </summary>
	private void ChangeFacebookPage() {
		
		// With no pages the cycle ends here, because no further timer is scheduled.
		if ( facebookAvatarMatrix.Count == 0 )
			return;
		
		PelranoLog.Ben("TSCREDITS - CHANGING FACEBOOK PAGE");
		
		facebookFader.alpha	= 0;	
		facebookFader.fadeInTime = 0.8f;
		
		facebookPageIndex ++;
		// Wraps around after the last page: with two pages the index runs 0, 1, 0 and so on.
		facebookPageIndex = facebookPageIndex % facebookAvatarMatrix.Count;
		
		

		// Captures the current cycle number, so these timers do nothing if OnBeginTicker has
		// started a newer cycle in the meantime.
		int chain = facebookPageChain;
		TimingManager.setTimeout( timeHoldFacebook - 1.0f, () => {
			if ( chain == facebookPageChain )
				facebookFader.fadeOutTime = 0.8f;
		});
		
		TimingManager.setTimeout( timeHoldFacebook, () => {
			if ( chain == facebookPageChain )
				ChangeFacebookPage();
		});
		
	}
	
	/// <summary>
	/// Last stage: draws the ticker and avatar grid together and starts a new page cycle from page
	/// 0. DrawFacebook draws at the YPos that DrawTicker sets.
	/// </summary>
	public void OnBeginTicker(){
		PelranoLog.Ben("TSCREDITS - START DRAWING TICKER");
		
		GUIMasterManager.Render -= new RenderDelegate( DrawThankYou );
		GUIMasterManager.Render += new RenderDelegate( DrawTicker );
		GUIMasterManager.Render += new RenderDelegate( DrawFacebook );
		
		globalFader.fadeInTime = 1;
		
		facebookPageIndex = -1;
		facebookPageChain++;
		ChangeFacebookPage( );
		
		TimingManager.setTimeout( timeHoldTickerAndFacebook - 1.0f, () => {
			globalFader.fadeOutTime = 0.8f;
		});
		
		// Only the draw callbacks are removed here; page-change timers keep running under the same
		// cycle number.
		TimingManager.setTimeout( timeHoldTickerAndFacebook, () => {
			GUIMasterManager.Render -= new RenderDelegate( DrawTicker );
			GUIMasterManager.Render -= new RenderDelegate( DrawFacebook );
		});
		
		
	}
	
		
	/// <summary>
	/// Reads the diveins path from the current experience's urls table and requests it from the
	/// API. Without a current experience nothing is loaded; without the path, placeholder avatars
	/// are used.
	/// </summary>
	public void LoadDiveins(){

		if(TimesSquareManager.currentExperience == null) {
			log.Warning("No current experience!");
			return;
		}  
		Hashtable urls = (Hashtable)TimesSquareManager.currentExperience["urls"];
            
		if(urls == null || urls["diveins"] == null) {
			log.Warning("No diveins url in experience.");
			LoadFakeEventAvatars();
			return;
		} 
		
		string url = NetworkManager.apiBaseURL + (string)urls["diveins"];
	
		PelranoLog.Ben("TSCredits - LOAD USER DATA DIVE IN URL = " + url);
		
		
		HTTP.Request diveinRequest = new HTTP.Request("get", url);
		diveinRequest.Send((request) => {
			// A network error or unparseable JSON leaves the existing pages as they were.
			if(NetworkManager.Singleton.NetworkError(request, false)) return;

			bool success = true;
			PelranoLog.Ben("TSCredits - DIVEIN LIST DATA  JSON LIST = " + request.response.Text);
			diveinList = (ArrayList)JSON.JsonDecode(request.response.Text, ref success);
			if(!success) {
				Debug.LogWarning("TSCredits - Could not parse diveins JSON!");
				return;
			}
			
			
			LoadUserAvatars();

		}); 
	}
	
	
	
	/// <summary>
	/// Builds pages from the decoded diveins. Each entry first gets the default avatar and starts
	/// its own download, and entries fill pages of facebookRowCount * 2 with no limit on the number
	/// of pages. An empty list falls back to placeholders only.
	/// </summary>
	public void LoadUserAvatars() {
		PelranoLog.Ben("TSCredits - LOAD LoadUserAvatars ENTERED");	
		
		PelranoLog.Ben("TSCredit - FULL DIVEIN LIST COUNT = " + diveinList.Count);
		
		if ( diveinList.Count == 0 ) {
			LoadFakeEventAvatars();
			return;
		}
		
		facebookAvatarMatrix.Clear();
		
		ArrayList pageOneRowArray = new ArrayList();
		
		facebookAvatarMatrix.Add( pageOneRowArray );
		
		facebookPageIndex = 0;
		foreach( Hashtable diveIn in diveinList ) {
			
			PelranoLog.Ben("TSCredits - LOAD divein avatars");
							
			diveIn.Add("iconImg", GUIMasterManager.singleton.defaultAvatar);
			
			StartCoroutine(LoadUserAvatar(diveIn));
			
			if ( facebookAvatarMatrix[ facebookPageIndex ].Count < ( facebookRowCount * 2 ) ) {
				PelranoLog.Ben("TSCredit - ADD REAL ROW TO CURRENT PAGE = " + facebookPageIndex);

				facebookAvatarMatrix[ facebookPageIndex ].Add( diveIn );
			} else {
				
				ArrayList rowArray = new ArrayList();
				
				facebookAvatarMatrix.Add( rowArray );
				facebookPageIndex++;

				facebookAvatarMatrix[ facebookPageIndex ].Add( diveIn );
				PelranoLog.Ben("TSCredit - ADD REAL NEW PAGE! = " + facebookPageIndex);
			}
			
			
		}
		
		// Placeholders are added only when every real entry fits on page 0. They fill the rest of
		// page 0, then page 1, and stop once page 1 is full. Example: with a capacity of 8 and 3
		// entries, 5 placeholders go on page 0 and up to 8 on page 1.
		if ( diveinList.Count < facebookRowCount * 2 ) {
			
			foreach ( Texture2D fakeAvatarTxt in GUIActivityPanel.fakeAvatarList ) {
				
				if ( facebookAvatarMatrix[ facebookPageIndex ].Count < ( facebookRowCount * 2 ) ) {
					PelranoLog.Ben("TSCredit - ADD FAKE ROW TO CURRENT PAGE = " + facebookPageIndex);
					
					Hashtable user = new Hashtable();
					user.Add("iconImg", fakeAvatarTxt );

					facebookAvatarMatrix[ facebookPageIndex ].Add( user );
				} else {
				
				
					if ( facebookPageIndex == 1 ) {
						facebookPageIndex = 0;
						return;
					}
					
					ArrayList rowArray = new ArrayList();
				
					facebookAvatarMatrix.Add( rowArray );
					facebookPageIndex++;

					
					Hashtable user = new Hashtable();
					user.Add("iconImg", fakeAvatarTxt );
					facebookAvatarMatrix[ facebookPageIndex ].Add( user );
					PelranoLog.Ben("TSCredit - ADD FAKE NEW PAGE! = " + facebookPageIndex);
				}
			}
			
		}	
		
		facebookPageIndex = 0;

	}
	
	/// <summary>
	/// Downloads the entry's avatar URL and replaces its iconImg when the download finishes. With
	/// no avatar key, or on a network error, the default avatar stays.
	/// </summary>
	IEnumerator LoadUserAvatar(Hashtable diveIn) {
		
		if(diveIn["avatar"]!=null){
			
		
		string url = (string)diveIn["avatar"];	
			PelranoLog.Ben("TS-Credits:  - Avatar URL = " + url);	
		
		WWW imageBundleRequest = new WWW(url);
		
		yield return imageBundleRequest;
		
		if(NetworkManager.Singleton.NetworkError(imageBundleRequest.error, url, false)) {
		PelranoLog.Ben("TS-Credits: NETWORK ERROR: " + url);
			yield break;
		}
		
		diveIn["iconImg"] = imageBundleRequest.texture;
		
		PelranoLog.Ben("TS-Credits: LoadUserAvatars got avatar = " + url);
		
		}
	}
	 
}

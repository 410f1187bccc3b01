/*
 * Shows a paged tutorial whose page images come from the server. LoadTutorialPages fetches the
 * tutorialContent list, adds a content slot to each entry and starts one download per entry. Each
 * finished download stores its texture in the entry with the same page number and counts it; when
 * the count reaches the list length the panel is marked loaded and TutorialPanelLoaded is raised.
 * _StartDrawingTutorial retries every two seconds until then, lays out the panel and hooks
 * DrawTutorialPanel into GUIMasterManager.Render, which shows the page at currentIndex. Going past
 * the last page, or the close button, fades the panel out and raises TutorialPanelDestroyed two
 * seconds later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void TutorialPanelLoadedDelegate();
public delegate void TutorialPanelDestroyedDelegate();

public class GUITutorialPanel : GUIManagerBase
{
	private static GUITutorialPanel singleton;
	// don't use `singleton` directly, use `Singleton` if you need it
	public static GUITutorialPanel Singleton
	{
		get { return singleton; }
	}
	
	void Awake()
	{
		singleton = this;
	}
	
	
	public TutorialPanelDestroyedDelegate TutorialPanelDestroyed;
	public TutorialPanelLoadedDelegate TutorialPanelLoaded;

	public GUISkin GUISkinRef;
	
	public float panelWidth;
	public float panelHeight;
	public float panelXPos;
	public float panelYPos;
	
	public float closeWidth = 30f;
	public float closeHeight = 25f;
	public float closeXPos;
	public float closeYPos = 5f;
	
	private GUIStyle bgStyle;
	private GUIStyle closeBtnStyle;
	
	/// <summary>
	/// Entries are Hashtables with page, filename and, after loading, a content texture; list order
	/// is the display order for currentIndex, while page numbers only match downloads to entries.
	/// </summary>
	public ArrayList tutorialContentArray;
	
	public Texture2D currentTutorialPage;
	
	/// <summary>
	/// Index into tutorialContentArray of the page shown; reset to 0 by the stop timeout.
	/// </summary>
	public int currentIndex;
	
	public int tutorialLength;
	/// <summary>
	/// Counts finished downloads; compared against tutorialLength to decide when loading is done.
	/// </summary>
	public int tutorialPagesLoaded;
	public bool isTutorialLoaded;

	public int pageWidth;
	public int pageHeight;
	public int pageXPos;
	public int pageYPos;

	public Texture2D prevPage;
	public float prevPageWidth;
	public float prevPageHeight;
	public float prevPageYPos;
	public float prevPageXPos;

	public Texture2D nextPage;
	public float nextPageWidth;
	public float nextPageHeight;
	public float nextPageYPos;
	public float nextPageXPos;

	/// <summary>
	/// Set while the fade-out is pending and cleared by the next start; blocks the close and next
	/// buttons.
	/// </summary>
	private bool stopping;

	private new void Start()
	{
		bgStyle = GUISkinRef.FindStyle("border");
		closeBtnStyle = GUISkinRef.FindStyle("close");
	}
	
	/// <summary>
	/// Returns at once after all pages have loaded; a call before then sends a new request and
	/// starts the downloads again.
	/// </summary>
	public void LoadTutorialPages()
	{
		PelranoLog.Ben("LOAD TUTORIAL PAGES");
		
		if(isTutorialLoaded){
			return;
		}
		
		HTTP.Request tutorial_request = new HTTP.Request( "get", NetworkManager.GetAPIURL("tutorialContent", null, null, null));

		// now we connect to the server using HTTP.Request().Send();
		// as part of this, we pass our brand new HTTP.Request, tutorial_request and a function
		// that we will call later when our HTTP.Request gets a response back from the server.

		tutorial_request.Send((request) =>
    	{
			if( NetworkManager.Singleton.NetworkError( request ) )
			{
				//FAIL
				return;
			}
			
			// A network error or an unparsable array leaves nothing marked loaded, so starts keep
			// retrying.
			tutorialContentArray = request.response.Array;

			if( tutorialContentArray == null )
			{
				Debug.LogWarning( "Could not parse tutorial content array!" );
				return;
			}

			tutorialLength = tutorialContentArray.Count;
			
			PelranoLog.Ben("NUM TUTORIAL PAGES = " + tutorialLength);
			
			foreach(Hashtable item in tutorialContentArray)
			{
				// Adds the content key as null before any download; Hashtable.Add throws if the
				// entry already has one.
				item.Add("content", null);
				
				// With &&, an item that lacks filename or page is skipped instead of reaching the
				// casts below.
				if(item["filename"] != null && item["page"] != null)
				{
					PelranoLog.Ben("TUTORIAL PAGE FILENAME = " + (string)item["filename"]);
					PelranoLog.Ben("TUTORIAL PAGE PAGENUM = " + (int)item["page"]);
					StartCoroutine( LoadTutorialTextureData((string)item["filename"], (int)item["page"]));
				}else{
					PelranoLog.Ben("TUTORIAL PAGE DATA IS SUPER BAD!");
				}
			}
		});
	}
	
	/// <summary>
	/// A failed download returns without counting, so that load never reaches tutorialLength.
	/// </summary>
	IEnumerator LoadTutorialTextureData(string filename, int page)
	{
		PelranoLog.Ben("GUITUTORIALPANEL - ImportTextureFromFileName");
		
		// URLs starting with http, in any letter case, are kept; others are joined to the image
		// asset base URL.
		string fullImageFilePath = filename.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0 ? filename : NetworkManager.apiImageAssetsURL + filename;
		
		PelranoLog.Ben("GUITUTORIALPANEL - ImportTextureFromFileName"+fullImageFilePath);
		
		WWW imageBundleRequest = new WWW( fullImageFilePath );
		
		yield return imageBundleRequest;
		
		if( NetworkManager.Singleton.NetworkError( imageBundleRequest.error, fullImageFilePath ) )
		{
			PelranoLog.Ben("GUITUTORIALPANEL - LoadTutorialTextureData img load - NETWORK ERROR");
			yield break;
		}
		
		PelranoLog.Ben("ASSIGN TEXTURE TO HASHTABLE!");
		
		Texture2D tutorial_img = imageBundleRequest.texture;
		
		foreach(Hashtable tutorial in tutorialContentArray)
		{
			if(tutorial["page"] != null && (int)tutorial["page"] == page)
			{
				PelranoLog.Ben("FOUND CORRECT TUTORIAL PAGE TO UPDATE! = " + (int)tutorial["page"]);
				tutorial["content"] = tutorial_img;
				tutorialPagesLoaded++;
				break;
			}
		}
		
		// Uses >= so the flag is set as the last download lands; an empty list starts no download,
		// so it is never marked loaded here.
		if(tutorialPagesLoaded >= tutorialLength){
			PelranoLog.Ben("TUTORIALS ARE LOADED!!!!");
			
			isTutorialLoaded = true;
			TutorialPanelLoaded();
		}
	}
	
	public static void StartDrawingTutorial()
	{
		singleton._StartDrawingTutorial();
	}
	
	/// <summary>
	/// Re-enters itself every two seconds until isTutorialLoaded is true, checking JSEval again on
	/// each try.
	/// </summary>
	public void _StartDrawingTutorial()
	{
		if (ClientSettingsDataManager.JSEval("_StartDrawingTutorial"))
		{
			return;
		}

		PelranoLog.Ben("GUITUTORIALPANEL - START");
		
		if(!isTutorialLoaded){
			PelranoLog.Ben("GUITUTORIALPANEL - TUTORIAL NOT READY - WAIT 2 SECS - TRY AGAIN");
			TimingManager.setTimeout(2f, (System.Action)delegate
			{
				_StartDrawingTutorial();
			});
			return;
		}
		
		// Centers the panel: an 800-pixel panel on a 1280-pixel screen gives panelXPos 640 - 400 =
		// 240.
		panelXPos = CameraManager.ScreenWidth / 2 - panelWidth / 2;
		panelYPos = CameraManager.ScreenHeight / 2 - panelHeight / 2;
		
		// Indexes tutorialContentArray at currentIndex, so the list must be non-empty.
		LoadNewTutorialPage();
		
		nextPageYPos = panelHeight - nextPageHeight - 3; 		// 3 pixels up from bottom
		prevPageYPos = panelHeight - prevPageHeight - 3; 		// 3 pixels up from bottom
		
		// Example: pageXPos 10, pageWidth 500 and prevPageWidth 40 put next at 10 + 250 + 20 = 280
		// and previous at 10 + 250 - 40 - 20 = 200.
		nextPageXPos = pageXPos + pageWidth /2f + 20; 	// 20 pixels right of page center 
		prevPageXPos = pageXPos + pageWidth /2f - prevPageWidth - 20; 	// 20 pixels left of page center, offset by width of image
		

		closeXPos = panelWidth - closeWidth - 10; 
		closeYPos = 10; 

		tutorialPanelFader.alpha = 0f;
		tutorialPanelFader.fadeInTime = 1f;
		stopping = false;
		
		GUIMasterManager.Render += DrawTutorialPanel;
	}
	
	public static void StopDrawingTutorial()
	{
		singleton._StopDrawingTutorial();
	}
	
	/// <summary>
	/// Fades out over one second; two seconds later resets currentIndex to 0, raises
	/// TutorialPanelDestroyed and unhooks the draw method. The stopping flag set here keeps button
	/// clicks during the fade from scheduling another stop.
	/// </summary>
	public void _StopDrawingTutorial()
	{
		PelranoLog.Ben("GUITUTORIALPANEL - STOP");
		
		tutorialPanelFader.alpha = 1f;
		tutorialPanelFader.fadeOutTime = 1f;
		stopping = true;
		
		TimingManager.setTimeout(2f, (System.Action)delegate
		{
			currentIndex = 0;
			
			TutorialPanelDestroyed();
			GUIMasterManager.Render -= DrawTutorialPanel;
		});
	}


	private void DrawTutorialPanel()
	{
		if (ClientSettingsDataManager.JSEval("DrawTutorialPanel"))
		{
			return;
		}

		GUI.skin = GUISkinRef;
		
		GUI.color = new Color 
			(
				1f,
				1f,
				1f,
				tutorialPanelFader.alpha
				);
		
		GUI.BeginGroup(new Rect(panelXPos,panelYPos,panelWidth,panelHeight));
		
		// Each control carries the tooltip text NO HOVER, and a tooltip is set up only when
		// GUIMasterManager reports none yet: first along the panel's bottom edge, then at the
		// close button.
		GUI.Label(new Rect(0,0,panelWidth,panelHeight),new GUIContent(string.Empty,"NO HOVER"),bgStyle);
		
		if( ! GUIMasterManager.IsTooltipSetup() )
		{
			GUIMasterManager.SetupToolTip( 0, panelHeight, panelWidth, "NO HOVER" );
		}
		
		if( GUI.Button( new Rect(closeXPos,closeYPos,closeWidth,closeHeight), new GUIContent( string.Empty, "NO HOVER" ), closeBtnStyle ) && !stopping ) 
		{
			StopDrawingTutorial();
		}
		
		if( ! GUIMasterManager.IsTooltipSetup() )
		{
			GUIMasterManager.SetupToolTip( closeXPos, closeYPos, closeWidth, "NO HOVER" );
		}

		GUI.DrawTexture(new Rect(pageXPos,pageYPos,pageWidth,pageHeight),currentTutorialPage);
		
		// Previous is hidden on the first page and, unlike next, is not gated on stopping.
		if(currentIndex > 0){
			if( GUI.Button( new Rect(prevPageXPos,prevPageYPos,prevPageWidth,prevPageHeight), prevPage, GUIStyle.none) ) //previous page btn
			{
				PelranoLog.Ben("PREVIOUS PAGE!");
				
				currentIndex--;
				LoadNewTutorialPage();
			}
		}
		
		if( GUI.Button( new Rect(nextPageXPos,nextPageYPos,nextPageWidth,nextPageHeight), nextPage, GUIStyle.none) && !stopping ) //next page btn
		{
			PelranoLog.Ben("NEXT PAGE!");
			
			currentIndex++;
			
			// Going past the last page ends the tutorial instead of loading: with 5 pages, index 4
			// plus one gives 5, which stops.
			if(currentIndex >= tutorialLength){
				PelranoLog.Ben("LOAD INVITE PANEL!");

				StopDrawingTutorial();
			
			}else{
				LoadNewTutorialPage();
			}
		}
		GUIMasterManager.DrawTooltipForGroup();
		
		GUI.EndGroup();
	}
	
	/// <summary>
	/// Copies the indexed entry's texture into currentTutorialPage, which the draw method shows;
	/// currentIndex must be within the list.
	/// </summary>
	private void LoadNewTutorialPage()
	{
		Hashtable tutorial = (Hashtable)tutorialContentArray[currentIndex];
		currentTutorialPage = (Texture2D)tutorial["content"];
	}
}

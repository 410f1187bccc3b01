/*
 * Shows a uWebKit web view as a draggable-free Unity IMGUI window with a header strip and a close
 * button, placed either centred or at an offset from the screen's bottom-left. Showing the view
 * through Visible hooks Draw into GUIMasterManager.Render. Each Draw then sizes and positions the
 * window, forwards mouse and key input, raises the drawn, shown and hidden callbacks, and unhooks
 * itself once a hide has been reported. Start creates the view, and the Started callback fires
 * once the underlying view reports it was created.
 */
using UnityEngine;

public delegate void WindowVisibilityDelegate(Rect rect);
public delegate void WindowWasDrawnDelegate(WebBrowserView view);

public class WebBrowserView : MonoBehaviour
{
	public int 					defaultBrowserWidth = 1024;
	public int 					defaultBrowserHeight = 1024;
	public UWKView 				View;		
	public bool 				loading;

	private bool				visibilityChanged;

	private int 				width;
	private int 				height;

	public int 					browserToWindowBuffer = 2;
	public int 					baseOffset = 55;
		
	public int 					headerHeight = 16;

	public bool					centerHorizontal;
	public bool					centerVertical;
	
	public bool 				linkToPersonalPanelWidth;
	public bool 				linkToPersonalPanelHeight;
	public bool					drawHeader = true;

	public int					defaultBrowserXOrigin;
	public int					defaultBrowserYOrigin;
	
	private bool 				focusDesired;

	public GenericDelegate		Started;
	public WindowVisibilityDelegate	WindowShown;
	public WindowVisibilityDelegate	WindowHidden;
	public WindowWasDrawnDelegate	WindowWasDrawn;
    public GenericDelegate      CloseButtonClicked;
	public LoadFinishedDelegate	LoadFinished;

	private Rect 				windowRect;
	
	public bool					showSmartRects;
	
	/// <summary>
	/// Static, so the skin and header texture are loaded once and shared by every browser window.
	/// </summary>
	private static GUISkin 		skin;
	private static Texture2D	headerBG = null;

	public float transparency {
		get { return View.Transparency; }
		// Smart rects are enabled only when the view is fully opaque, that is when transparency is
		// 1 or more.
		set { View.Transparency = value; View.SmartRects = (View.Transparency >= 1.0) ? true : false; }
	}

	public Rect WindowRect
	{
		get { return windowRect; }
	}

	public bool Visible
	{
		get { return View.Visible; }
		set
		{
			if (View.Visible == value) return;
			View.Visible = value;
			// The flag is read and cleared by the next Draw, which raises WindowShown or
			// WindowHidden.
			visibilityChanged = true;
			if (View.Visible) { GUIMasterManager.Render += Draw; } else { }
		}
	}
	
	public int Width
	{
		get { return width; }
		set
		{
			width = value;
			// Before Start creates the view, the setter only stores the value, and Start passes it
			// to CreateView.
			if (View != null) { View.Width = width; }
		}
	}
	
	public int Height
	{
		get { return height; }
		set
		{
			height = value;
			if (View != null) { View.Height = height; }
		}
	}

	public int PositionX
	{
		get { return defaultBrowserXOrigin;	}
		set { defaultBrowserXOrigin = value; }
	}

	public int PositionY
	{
		get	{ return defaultBrowserYOrigin;	}
		set	{ defaultBrowserYOrigin = value; }
	}

	public void Hide()
	{
		Visible = false;
		View.Active = false;				
	}
	
	public void LoadURL(string url)
	{
		loading = true;
		View.LoadURL(url);
	}

	private void Awake()
	{
		UWKCore.Init(false);

		if (headerBG == null)
			headerBG = (Texture2D)Resources.Load("webview-header-bg", typeof(Texture2D));	

		if (skin == null)
			skin = (GUISkin)Resources.Load("WebBrowserView", typeof(GUISkin));
	}

	public void Center(bool horizontal, bool vertical) {
		// This uses the current windowRect size, so Draw sets the width and height before calling
		// it.
		if (horizontal)
			windowRect.x = (CameraManager.ScreenWidth / 2) - (windowRect.width / 2);

		if (vertical)
			windowRect.y = (CameraManager.ScreenHeight / 2) - (windowRect.height / 2);
	}

	private void Start()
	{		
		Width = defaultBrowserWidth;
		Height = defaultBrowserHeight;
		View = UWKCore.CreateView(gameObject.name, Width, Height, true);
		View.ResizeToContents = true;
		// The view stays hidden until Visible is set, which also hooks Draw into rendering.
		View.Visible = false;
		View.ViewCreated += viewCreated;		
		View.LoadFinished += loadFinished;
	}
	
	private void OnDestroy()
	{		
		GUIMasterManager.Render -= Draw;		
		UWKCore.RemoveView(View);
	}
	
	private void loadFinished(UWKView view)
	{
		loading = false;		
		if (LoadFinished != null) { LoadFinished(view); }
	}
		
	private void viewCreated(UWKView view)
	{
		view.Transparency = 1;
		// Unsubscribing here makes Started fire only for the first creation event.
		view.ViewCreated -= viewCreated;
		if (Started != null) { Started(); }		

	}
	
	private void DrawWindow(int windowID)
	{		
		GUI.skin = skin;
		
		if (drawHeader)
			GUI.DrawTexture(new Rect(0, 0, Width, headerHeight), headerBG);

		// CLOSE BUTTON
		if (GUI.Button(new Rect(Width - headerHeight, 0, headerHeight, headerHeight), new GUIContent(string.Empty, "NO HOVER"), "close-small"))
		{			
			if (CloseButtonClicked != null) { CloseButtonClicked(); }
		}
	
		GUI.color = new Color(1, 1, 1, transparency);
		// The page is drawn below the header, matching the mouse origin offset used in Draw.
		View.DrawGUI(0, headerHeight);
	}
	
	private void Draw()
	{						
		if (!View.Valid) return;

		if (View.Name == "LoginPanel" || View.Name == "SignupPanel") View.AlphaMask = true;

		windowRect.width = Width;
		// The window is taller than the page by the header strip.
		windowRect.height = Height + headerHeight;

		Center(centerHorizontal, centerVertical);
		
		if (!centerHorizontal)
			windowRect.x = CameraManager.ScreenLeft + defaultBrowserXOrigin;
				
		if (!centerVertical)
			windowRect.y = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - Height - baseOffset - defaultBrowserYOrigin - headerHeight;
		
		int winOriginX = (int)windowRect.x;
		int winOriginY = (int)windowRect.y;	
		
		// Mouse coordinates are offset by the header so that they line up with the page drawn
		// inside DrawWindow.
		View.OnGUIMouse(winOriginX, winOriginY + headerHeight);
			
		// A press of any of the three mouse buttons raises the view after the window is drawn.
		for(int i = 0; i < 3; i++)
		{
			if(Input.GetMouseButtonDown(i))
			{
				focusDesired = true;
			}
		}
		
		GUI.skin = skin;
		GUI.Window(View.windowId, windowRect, DrawWindow, string.Empty, GUIStyle.none);

		if (WindowWasDrawn != null) { WindowWasDrawn(this); }
		
		if (focusDesired) {
			View.BringToFront();
			focusDesired = false;
		}
		
		if (visibilityChanged && View.Visible && WindowShown != null) { WindowShown(windowRect); }
		else if (visibilityChanged && View.Visible == false)
		{
			if (WindowHidden != null) { WindowHidden(windowRect); }
			GUIMasterManager.Render -= Draw;
		}
		
		visibilityChanged = false;			
	
		Event e = Event.current;
		// Keys go to the page only when no Unity GUI control holds keyboard focus.
		if (GUIUtility.keyboardControl == 0 &&
			e.isKey) {			
			View.ProcessKey(e);
		}
		if (e.isKey && (e.keyCode == KeyCode.Tab || e.character == '\t'))
		{
			// Tab events are consumed here, so no later GUI handler in this frame acts on them.
			e.Use();
		}

	}
}

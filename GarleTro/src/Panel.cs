using UnityEngine;

/// <summary>
/// Wraps a web view that stays inactive except while a page loads.
/// </summary>
public class Panel {
	public WebBrowserView view;
	public bool Loaded = false;
	public string defaultUrl = "";
	private bool previousActiveState = false;

	public Panel(string url, WebBrowserView v) {
		defaultUrl = url;
		view = v;
		view.View.Active = false;
	}
	
	void LoadFinished(UWKView theView) {
		if(theView != view.View) Debug.LogError("Mismatched view objects.");
		view.View.Active = previousActiveState || view.Visible;
		view.View.LoadFinished -= LoadFinished;
		Loaded = true;
	}
	
	public void Load() {
		// The view must be active during a load; LoadFinished restores the earlier state, or keeps a
		// panel shown meanwhile active, and then detaches itself, so each Load handles only one finish.
		previousActiveState = view.View.Active;
		view.View.Active = true;
		Loaded = false;
		view.View.LoadFinished += LoadFinished;
		view.LoadURL(defaultUrl);
	}
}

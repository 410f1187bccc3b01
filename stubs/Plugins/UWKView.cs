// Stands in for uWebKit's UWKView: a web view component that keeps its page address and the scripts run in it, with no browser behind it.
using System.Collections.Generic;
using UnityEngine;

public delegate void LoadFinishedDelegate(UWKView view);
public delegate void ViewCreatedDelegate(UWKView view);

public class UWKView : MonoBehaviour
{
	static int nextWindowId = 0x5557;

	public string Name;
	public string URL;
	public int Width;
	public int Height;
	public bool Active;
	public bool Visible;
	public float Transparency = 1;
	public bool SmartRects;
	public bool ResizeToContents;
	public bool AlphaMask;
	public int windowId = nextWindowId++;
	// Every script run in this view, oldest first.
	public List<string> Scripts = new List<string>();

	public LoadFinishedDelegate LoadFinished;
	public ViewCreatedDelegate ViewCreated;

	bool removed;

	public bool Valid
	{
		get { return !removed; }
	}

	void Awake()
	{
		UWKCore.views.Add(this);
	}

	void OnDestroy()
	{
		removed = true;
		UWKCore.views.Remove(this);
	}

	// Keeps the address; the page counts as loaded on a later frame.
	public void LoadURL(string url)
	{
		URL = url;
		EngineHost.RunOnMainThread(() => { if (Valid && LoadFinished != null) LoadFinished(this); });
	}

	// Keeps the script; its result, empty, comes back on a later frame.
	public void EvaluateJavaScript(string script, UWK.CommandProcessEventHandler callback)
	{
		Scripts.Add(script);
		if (callback == null) return;
		EngineHost.RunOnMainThread(() => {
			UWK.CommandProcessEventArgs args = new UWK.CommandProcessEventArgs();
			args.Cmd = new UWK.Command();
			args.Cmd.iParams = new int[] { 0, 0 };
			callback(this, args);
		});
	}

	public void BringToFront()
	{
	}

	// Shows the view's name and address where the page would be drawn.
	public void DrawGUI(int x, int y)
	{
		GUI.Label(new Rect(x, y, Width, Height), "[web view " + Name + ": " + URL + "]");
	}

	public void OnGUIMouse(int x, int y)
	{
	}

	public void ProcessKey(UnityEngine.Event e)
	{
	}

	internal void Remove()
	{
		removed = true;
		UWKCore.views.Remove(this);
	}
}

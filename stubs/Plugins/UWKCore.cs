// Stands in for uWebKit's UWKCore: starts the (absent) web process and creates and removes views.
using System.Collections.Generic;
using UnityEngine;

public delegate void UWKProcessRestartedDelegate();

public static class UWKCore
{
	internal static List<UWKView> views = new List<UWKView>();

	public static UWKProcessRestartedDelegate UWKProcessRestarted;

	public static bool ProcessUp { get; private set; }

	public static void Init(bool x)
	{
		ProcessUp = true;
	}

	// The view lives on its own object, so the caller's object keeps its name alone; ViewCreated comes on a later frame.
	public static UWKView CreateView(string name, int width, int height, bool x)
	{
		UWKView view = new GameObject("UWKView " + name).AddComponent<UWKView>();
		view.Name = name;
		view.Width = width;
		view.Height = height;
		EngineHost.RunOnMainThread(() => { if (view.ViewCreated != null) view.ViewCreated(view); });
		return view;
	}

	public static void RemoveView(UWKView view)
	{
		if (view == null) return;
		view.Remove();
		Object.Destroy(view.gameObject);
	}

	// The live view with that name, or null.
	public static UWKView FindView(string name)
	{
		foreach (UWKView view in views)
		{
			if (view.Name == name) return view;
		}
		return null;
	}
}

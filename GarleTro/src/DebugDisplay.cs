using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// On-screen debug HUD. AddDebugText keeps the last maxLines lines (static, so it works before
/// Awake); OnGUI draws them while the HUD is on.
/// </summary>
public class DebugDisplay : MonoBehaviour
{
	public static DebugDisplay singleton;

	public static int maxLines = 20;
	public bool showHUD = false;

	private static List<string> lines = new List<string>();

	void Awake()
	{
		singleton = this;
	}

	public static void AddDebugText(string text)
	{
		lock (lines) {
			lines.Add(text);
			if (lines.Count > maxLines) lines.RemoveAt(0);
		}
	}

	public void toggleHUD(bool show)
	{
		showHUD = show;
	}

	void OnGUI()
	{
		if (!showHUD) return;
		lock (lines) {
			for (int i = 0; i < lines.Count; i++) {
				GUI.Label(new Rect(10, 10 + i * 20, 800, 20), lines[i]);
			}
		}
	}
}

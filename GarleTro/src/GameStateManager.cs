using UnityEngine;

public enum ErrorResolutionType { Quit, Continue }

/// <summary>
/// Handles errors the app reports. Each one is logged, shown to the user unless surfaceErrors is
/// off, and then either quits through StartupObject.DelayedFrameQuit or lets the app carry on.
/// A shown quitting error quits when its button is pressed; an unshown one quits at once.
/// </summary>
public class GameStateManager : SingletonBehaviour<GameStateManager>
{
	static GameStateManager()
	{
		IsCreateInstance = true;
	}

	private static Log log = Log.GetLog(typeof(GameStateManager).FullName);

	public bool surfaceErrors = true;

	/// <summary>
	/// Frames given to metrics to send before the quit.
	/// </summary>
	public static long quitDelayFrames = 120;

	private static ErrorResolutionType resolutionType = ErrorResolutionType.Quit;

	private string shownMessage = null;
	private bool quitWhenClosed = false;

	/// <summary>
	/// Sets how the next Fatal is resolved; after that Fatal it goes back to Quit.
	/// </summary>
	public static void SetErrorResolutionType(ErrorResolutionType t)
	{
		resolutionType = t;
	}

	public static void Fatal(string userMessage, string traceMessage = null)
	{
		log.Fatal(userMessage + (traceMessage != null ? " [" + traceMessage + "]" : ""));
		ErrorResolutionType t = resolutionType;
		resolutionType = ErrorResolutionType.Quit;
		Instance.Resolve(userMessage, t != ErrorResolutionType.Continue);
	}

	public static void FatalQuit(string userMessage, string traceMessage = null)
	{
		log.Fatal(userMessage + (traceMessage != null ? " [" + traceMessage + "]" : ""));
		Instance.Resolve(userMessage, true);
	}

	public static void ErrorQuit(string userMessage)
	{
		log.Error(userMessage);
		Instance.Resolve(userMessage, true);
	}

	private void Resolve(string userMessage, bool quit)
	{
		if (!surfaceErrors) {
			if (quit) Quit();
			return;
		}
		// A quitting message already shown stays.
		if (shownMessage != null && quitWhenClosed) return;
		shownMessage = userMessage;
		quitWhenClosed = quit;
		GUIStateManager.isErrorMessageVisible = true;
	}

	private void Quit()
	{
		if (StartupObject.singleton != null) {
			StartupObject.singleton.DelayedFrameQuit(quitDelayFrames);
		} else {
			Application.Quit();
		}
	}

	void OnGUI()
	{
		if (shownMessage == null) return;
		Rect box = new Rect(CameraManager.ScreenWidth / 2f - 200f, CameraManager.ScreenHeight / 2f - 100f, 400f, 200f);
		GUI.Label(new Rect(box.x, box.y, box.width, box.height - 40f), shownMessage);
		if (GUI.Button(new Rect(box.x + box.width / 2f - 50f, box.y + box.height - 35f, 100f, 30f), quitWhenClosed ? "Quit" : "OK")) {
			shownMessage = null;
			GUIStateManager.CloseErrorMessage();
			if (quitWhenClosed) Quit();
		}
	}
}

using UnityEngine;

/// <summary>
/// Pauses and resumes the game clock for the web page's pause and resume calls.
/// </summary>
public static class PauseControl
{
	private static Log log = Log.GetLog(typeof(PauseControl).FullName);

	public static void PublicSetPause(bool paused)
	{
		log.Info(paused ? "Pausing" : "Resuming");
		Time.timeScale = paused ? 0f : 1f;
	}
}

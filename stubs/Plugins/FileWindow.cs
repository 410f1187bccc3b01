// Stand-in for the file-window plug-in that SyncManager asks for an avatar file: it answers OpenFile with the file the Player was given, or FileWindowCanceled.
using System.Collections;
using UnityEngine;

public class FileWindow : MonoBehaviour
{
	public static string ChosenFile;

	// The window has no folder to show here: the answer is the Player's file wherever it is.
	void SetPath(string folder)
	{
	}

	// The answer comes a frame later, as the user picks in a window.
	IEnumerator OpenFileWindow()
	{
		yield return null;
		if (ChosenFile != null && System.IO.File.Exists(ChosenFile)) SendMessage("OpenFile", ChosenFile);
		else SendMessage("FileWindowCanceled");
	}
}

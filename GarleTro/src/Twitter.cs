/*
 * Opens Twitter's status page with a prefilled message in an in-game browser popup, blocking
 * keyboard input while it is open. Closing destroys the popup and then calls the caller's
 * callback.
 */
using UnityEngine;
using System;

public class Twitter {
	public Twitter () {
	}
	
	public static void ShowTweetUI(string message, Action callback = null)
	{
		GameObject twitterObject = new GameObject("TwitterPopup");
		twitterObject.AddComponent<WebBrowserView>();
		WebBrowserView popup = twitterObject.GetComponent<WebBrowserView>();
		
		popup.WindowShown += delegate(Rect rect) {
			AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, rect));
		};
		popup.WindowHidden += delegate(Rect rect) {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
		};
		// There is no shared guard here, so each call makes its own popup, and only this handler
		// tears one down.
		popup.CloseButtonClicked += delegate {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(popup.WindowRect);
			popup = null;
			
			GameObject.Destroy(twitterObject);
			twitterObject = null;
			
			if (callback != null)
			{
				callback();
			}
			
			InputManager.KeyboardInputAllowed = true;
		};
		popup.Started += delegate {
			InputManager.KeyboardInputAllowed = false;
			
			popup.Width = 600;
			popup.Height = 350;
			
			popup.centerHorizontal = true;
			popup.centerVertical = true;
			popup.Visible = true;
			
			popup.View.ResizeToContents = false;
			// The message is wrapped in double quotes and then escaped, so hi becomes %22hi%22.
			popup.LoadURL(StartupObject.SetStringFromEnvironment("BLU_TWITTER_URL", "Twitter URL", "http://twitter.com/") + "home?status=" + Uri.EscapeDataString("\"" + message + "\""));
		};
	}
}

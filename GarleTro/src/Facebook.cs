/*
 * Posts messages and photos to the Facebook Graph API and manages the invite and login popups.
 * Both share calls send a form with the user's stored token and hand the raw request to the caller
 * first. Only on success do they then raise the static SharedPost or SharedPhoto hooks with the
 * parsed response. Each popup is a single GameObject held in a static field: Show creates it and
 * wires its window events, and Hide destroys it, restores keyboard input and reports the result
 * through the stored callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Web;

public delegate void SharedPostDelegate(Hashtable postResult);
public delegate void SharedPhotoDelegate(Hashtable photoResult);

public class Facebook {
	private static Log log = Log.GetLog(typeof(Facebook).FullName);

	private static GameObject facebookAuthObject = null;
	private static Action<bool> authCallback = null;
	
	private static GameObject facebookInviteObject = null;
	private static Action<bool> inviteCallback = null;
	
	public static SharedPostDelegate SharedPost;
	public static SharedPhotoDelegate SharedPhoto;
	
	/// <summary>
	/// A request fails if it threw, or if its JSON body holds an "error" entry; an error with no
	/// message still fails and just logs nothing.
	/// </summary>
	public static bool Succeeded(HTTP.Request request)
	{
		if (request.exception != null)
		{
			log.Error("Exception sharing photo to Facebook: " + request.exception.ToString());
			return false;
		}
		
		Hashtable results = request.response.Object;		
		if (results["error"] != null)
		{
			Hashtable responseError = (Hashtable)results["error"];
			string error = (string)responseError["message"];
			if (error != null)
			{
				log.Error("Error sharing photo to Facebook: " + error);
			}
			return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// The post title and description are fixed; only the link, picture, caption and message come
	/// from the caller.
	/// </summary>
	static public void SharePost(string message, string caption, string imageUrl, string linkUrl, Action<HTTP.Request> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField( "name", "ElneDex" );			// post title
		form.AddField( "link", linkUrl );			// the link URL, which if clicked, will open the window for thatlink
		form.AddField( "picture", imageUrl );       // a picture, which is different than a link picture, and may be clickable itself, perhaps linking to the same place
		form.AddField( "caption", caption );		// narrative of the thing in question, like a poem, or idea
		form.AddField( "description", "ElneDex is the ocean on the web!" );	// a description or tag line
		form.AddField( "message", message );		// message from the user who is posting/sharing the post, sort of a preface to the description/caption
		
		HTTP.Request facebookPostRequest = new HTTP.Request( "POST", StartupObject.SetStringFromEnvironment("BLU_FACEBOOK_GRAPH_URL", "Facebook Graph URL", "https://graph.facebook.com/") + "me/feed?access_token=" + UserManager.MyUser.facebooktoken, form );
		// The caller's callback runs before the success check, so it also sees failed requests and
		// must check them itself.
		facebookPostRequest.Send((HTTP.Request request) => 
			{
				if (callback != null)
				{
					callback(request);
				}

				if (!Succeeded(request))
				{
					return;
				}
				
				// The hook fires only when the request succeeded, a listener is set and the body
				// parsed to a table.
				if (SharedPost != null)
				{
					Hashtable results = request.response.Object;
					if (results != null)
					{
						SharedPost( results );
					}
				}
			});
	}
	
	/// <summary>
	/// Uploads the PNG bytes as a multipart "source" file, so the photo itself goes to the user's
	/// album rather than a link post.
	/// </summary>
	static public void SharePhoto(string message, byte[] photoData,Action<HTTP.Request> callback)
	{
		WWWForm form = new WWWForm();
		form.AddField( "message", message );
		form.AddBinaryData( "source", photoData, "ElneDex.png" );
		
		HTTP.Request facebookPostRequest = new HTTP.Request( "POST", StartupObject.SetStringFromEnvironment("BLU_FACEBOOK_GRAPH_URL", "Facebook Graph URL", "https://graph.facebook.com/") + "me/photos?access_token=" + UserManager.MyUser.facebooktoken, form );
		facebookPostRequest.Send((HTTP.Request request) =>
			{
				if (callback != null)
				{
					callback(request);
				}
				
				if (!Succeeded(request))
				{
					return;
				}
				
				if (SharedPhoto != null)
				{
					Hashtable results = request.response.Object;
					if (results != null)
					{
						SharedPhoto( results );
					}
				}
			});
	}
	
	/// <summary>
	/// Only one invite popup can exist; a second call while one is shown is ignored and its
	/// callback is never called.
	/// </summary>
	static public void ShowInvite(Action<bool> callback = null)
	{
		if (facebookInviteObject) 
		{
			log.Warning("Facebook invite already shown!");
			return;
		}
		
		facebookInviteObject = new GameObject("FacebookInvitePopup");
		facebookInviteObject.AddComponent<WebBrowserView>();
		WebBrowserView popup = facebookInviteObject.GetComponent<WebBrowserView>();
		
		// Stored statically so HideInvite, which may be reached from the close button, can report
		// back to whoever opened the popup.
		inviteCallback = callback;
		
		// While the window is visible its rect is registered as a click area, so clicks on it are
		// kept apart from clicks on the world behind.
		popup.WindowShown += delegate(Rect rect) {
			AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, rect));
		};
		popup.WindowHidden += delegate(Rect rect) {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
		};
		popup.CloseButtonClicked += delegate {
			HideInvite(false);
		};
		// Layout and loading wait for the view's Started event; keyboard input is turned off here
		// so typing in the page does not drive the game.
		popup.Started += delegate {
			InputManager.KeyboardInputAllowed = false;
			
			popup.Width = 600;
			popup.Height = 600;
			popup.centerHorizontal = true;
			popup.centerVertical = true;
			popup.Visible = true;
			
			popup.View.ResizeToContents = false;
			popup.LoadURL(NetworkManager.GetAPIURL("facebookInvite"));
		};
	}
	
	/// <summary>
	/// Safe to call only while the popup exists; otherwise it warns and the callback is not run.
	/// </summary>
	static public void HideInvite(bool success)
	{
		if (!facebookInviteObject)
		{
			log.Warning("Facebook invite is not shown!");
			return;
		}
		
		WebBrowserView popup = facebookInviteObject.GetComponent<WebBrowserView>();
		// The click area is removed here as well as in WindowHidden, because destroying the object
		// may not raise that event.
		AgentInteractionManager.Singleton.clickValidator.RemoveArea(popup.WindowRect);
		Debug.Log(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		popup = null;
		UnityEngine.GameObject.Destroy(facebookInviteObject);
		facebookInviteObject = null;
		
		// Re-enables the keyboard that Started turned off; this must happen on every close path,
		// including the close button, which routes here with false.
		InputManager.KeyboardInputAllowed = true;
		
		if (inviteCallback != null)
		{
			inviteCallback(success);
		}
	}
	
	/// <summary>
	/// Works like ShowInvite but in a shorter window, and passes the requested permission scope to
	/// the login page.
	/// </summary>
	static public void ShowAuth(string scope, Action<bool> callback = null)
	{
		if (facebookAuthObject) 
		{
			log.Warning("Facebook Auth already shown!");
			return;
		}
		
		facebookAuthObject = new GameObject("FacebookAuthPopup");
		facebookAuthObject.AddComponent<WebBrowserView>();
		WebBrowserView popup = facebookAuthObject.GetComponent<WebBrowserView>();
		
		authCallback = callback;
		
		popup.WindowShown += delegate(Rect rect) {
			AgentInteractionManager.Singleton.clickValidator.AddArea(new ClickArea(false, 0, rect));
		};
		popup.WindowHidden += delegate(Rect rect) {
			AgentInteractionManager.Singleton.clickValidator.RemoveArea(rect);
		};
		popup.CloseButtonClicked += delegate {
			HideAuth(false);
		};
		popup.Started += delegate {
			InputManager.KeyboardInputAllowed = false;
			
			popup.Width = 600;
			popup.Height = 350;
			popup.centerHorizontal = true;
			popup.centerVertical = true;
			popup.Visible = true;
			
			popup.View.ResizeToContents = false;
			// The scope is appended unescaped, so it must already be URL-safe, for example a
			// comma-separated permission list.
			popup.LoadURL(NetworkManager.GetAPIURL("facebookAuth") + "?scope=" + scope + "&display=popup");
		};
	}
	
	/// <summary>
	/// Mirrors HideInvite for the login popup, passing success on to the callback given to
	/// ShowAuth.
	/// </summary>
	static public void HideAuth(bool success)
	{
		if (!facebookAuthObject)
		{
			log.Warning("Facebook auth is not shown!");
			return;
		}
		
		WebBrowserView popup = facebookAuthObject.GetComponent<WebBrowserView>();
		AgentInteractionManager.Singleton.clickValidator.RemoveArea(popup.WindowRect);
		Debug.Log(AgentInteractionManager.Singleton.clickValidator.ToString());
		
		popup = null;
		UnityEngine.GameObject.Destroy(facebookAuthObject);
		facebookAuthObject = null;
		
		InputManager.KeyboardInputAllowed = true;
		
		if (authCallback != null)
		{
			authCallback(success);
		}
	}
}

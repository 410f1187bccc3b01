/*
 * Sends activity feed events to the game's own API when a non-guest user loads in, after a
 * Facebook photo share, and when the user travels to a habitat. Its instance is created on first
 * use of Singleton, and Start wires it to the user-loaded event and to Facebook's photo hook. Each
 * event is a fire-and-forget POST whose response is only checked for network errors.
 */
using UnityEngine;
using System.Collections;
using System.Security.Cryptography;

public class FeedEventEmitter : MonoBehaviour {
	private static Log log = Log.GetLog(typeof(FeedEventEmitter).FullName);
	
	private static FeedEventEmitter singleton = null;
	
	private static GameObject singletonGameObject = null;
	private static object singletonLock = new object();
	
	public static FeedEventEmitter Singleton
	{
		get
		{
			// Lazily builds a hidden GameObject carrying the component; the second null check
			// inside the lock stops two callers from each creating one.
			if (singleton == null)
			{
				lock(singletonLock)
				{
					if (singleton != null)
						return singleton;
					
					log.Trace("Instantiating");
					
					singletonGameObject = new GameObject();
					singleton = singletonGameObject.AddComponent<FeedEventEmitter>();
					singletonGameObject.name = "FeedEventEmitterObject";
				}
			}
			return singleton;
		}
	}
	
	public void Awake () {
	}
	
	public void Start() {
		UserManager.Singleton.MyUserDataLoaded += UserDataLoaded;
		
		// Plain assignment, so this replaces any other handler on the photo hook rather than
		// adding to it.
		Facebook.SharedPhoto = SharedPhoto;
	}

	public void UserDataLoaded(UserData oldUser, UserData newUser)
	{
		// Guests get no "divein" event; only real accounts post to the feed.
		if (newUser.isGuest)
			return;
		
		Hashtable formFields = new Hashtable();
		
		formFields["content"] = "Dove into elneDex";
		formFields["type"] = "divein";
		
		HTTP.Request request = new HTTP.Request( "post", NetworkManager.GetAPIURL("user", "feedEvent"), formFields );
		request.Send((HTTP.Request r) => {
			if(NetworkManager.Singleton.NetworkError(r)){
				return;
			}
		});
	}
	
	public void SharedPhoto(Hashtable photoData)
	{
		Hashtable formFields = new Hashtable();
		
		formFields["type"] = "facebook_photo_share";
		formFields["content"] = "Posted a photo to Facebook!";
		// The whole Graph API response, such as the new photo's id, is stored as JSON metadata.
		formFields["metadata"] = JSON.JsonEncode(photoData);
		
		HTTP.Request request = new HTTP.Request( "post", NetworkManager.GetAPIURL("user", "feedEvent"), formFields );
		request.Send((HTTP.Request r) => {
			if(NetworkManager.Singleton.NetworkError(r)){
				return;
			}
		});
	}
	
	public void TravelToHabitat(int new_habitat)
	{
		// Guests and habitat 5 produce no travel event.
		if (UserManager.Singleton.myUserData.isGuest ||
			new_habitat == 5)
			return;
		
		Hashtable formFields = new Hashtable();
		
		// When visiting another user's gallery the event names that user instead of the sphere;
		// e.g. userID 42 gives metadata { "ownerid": 42 }.
		if (GUIStateManager.startVisitingUserGallery)
		{
			formFields["type"] = "personal_habitat";
			formFields["content"] = "Traveled to " + GUIVisitingSphere.singleton.username + "'s Habitat";				
			formFields["metadata"] = "{ \"ownerid\": " + GUIVisitingSphere.singleton.userID + " }";			
		}
		else
		{
			formFields["type"] = "habitat";
			formFields["content"] = "Traveled to " + SphereDataManager.GetName(new_habitat);
			// Metadata is built by string concatenation, so habitat 3 yields { "sphereid": 3 }.
			formFields["metadata"] = "{ \"sphereid\": " + new_habitat + " }";
		}
		
		
		HTTP.Request request = new HTTP.Request( "post", NetworkManager.GetAPIURL("user", "feedEvent"), formFields );
		request.Send((HTTP.Request r) => {
			if(NetworkManager.Singleton.NetworkError(r)){
				return;
			}
		});
	}
}

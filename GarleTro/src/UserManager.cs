/*
 * Holds the signed-in user's data and keeps it in step with the web service. UserData is a plain
 * record of one user; UserManager, made lazily as a singleton on its own GameObject, owns
 * myUserData and replaces it whole in UpdateMyUserData whenever a login, guest creation or
 * current-user fetch returns a user hash. Each of those flows then fetches owned sphere ids and
 * raises LoggedInWithinClient. Points and credits come from the score endpoint through
 * ProcessPoints, while addedPoints and pointsPurgatory track points granted locally against the
 * server total.
 */
using System.Security;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using HTTP;

public delegate void OwnedSpheresChangedDelegate();


/// <summary>
/// Defaults such as -1 ids and isGuest true stand until ParseUserData fills the fields from a
/// server hash.
/// </summary>
public class UserData {
	public int userID;
	public string userGUID;
	public int sphereID = -1;
	public string facebooktoken = "";
	public int roles = 0;
	public List<UserData> friendsList;
	public string authtoken;
	public bool acceptedFriendMessage = false;
	public int points;
	public int addedPoints;
	public int pointsPurgatory = 0;
	public long facebookuserid = 0;
	public bool wasGuest = false;
	public bool isGuest = true;
	public int credits = 0;
	public float latitude;
	public float longitude;
	public int itemID = -1;
	public int variantID = -1;
	public Texture2D avatarImg;
	public bool isProUser;
	public string nickname;
	public string avatarSmallIconUrl;
	public int numFriends = -1;
	public int fishScoreNeededForNewFish = 30;
	public string location = "";
	public bool skipTutorials = false;
	List<int> ownedSphereIds = new List<int>();
	public List<int> taggedVariantIDs = new List<int>();
	public List<int> taggedOwnedIDs = new List<int>();

	public bool FacebookConnected
	{
		get
		{
			// True only for a non-null, non-empty token.
			return facebooktoken != null && facebooktoken.Length > 0;
		}
	}

	/// <summary>
	/// Only assigning a new list raises OwnedSpheresChanged; changing the returned list in place
	/// does not.
	/// </summary>
	public List<int> OwnedSphereIds {
		get {
			return ownedSphereIds;
		}
		set {
			ownedSphereIds = value;
			if(OwnedSpheresChanged != null) {
				OwnedSpheresChanged();
			}
		}
	}

	public OwnedSpheresChangedDelegate OwnedSpheresChanged;

	public bool OwnsSphere(int sphereId) {
		return ownedSphereIds.Contains(sphereId);
	}
}

public delegate void LoggedInWithinClientDelegate();
public delegate void LoggedInWithinUWKDelegate(string emailAddress);
public delegate void MyUserDataLoadedDelegate(UserData old_user, UserData new_user);
public delegate void SignedUpDelegate(bool isConverted);
public delegate void SphereOwnershipDataLoadedDelegate();
public delegate void UserPointsUpdatedDelegate(int addedPoints);
public delegate void CreditsUpdatedDelegate();

//handles homepage URL and login and UserData
public class UserManager : MonoBehaviour {
    public static string AudioMuteSetting = "user_setting_audio_mute";
    public static string DisplayNamesSetting = "user_setting_display_names";
		
	/// <summary>
	/// Also decides whether a later reload copies the old guest state into wasGuest.
	/// </summary>
	public bool myUserDataInited = false; //if game MyUserData is pobulated
	public bool authenticated = false;
	public LoggedInWithinUWKDelegate LoggedInWithinUWK;
	public LoggedInWithinClientDelegate LoggedInWithinClient;
	public MyUserDataLoadedDelegate MyUserDataLoaded;
	public SignedUpDelegate SignedUp;
	public SphereOwnershipDataLoadedDelegate SphereOwnershipDataLoaded;
	public UserPointsUpdatedDelegate UserPointsUpdated;
	public CreditsUpdatedDelegate CreditsUpdated;

	static Log log = Log.GetLog(typeof(UserManager).FullName);

	static UserManager singleton = null;
	static GameObject singletonGameObject = null;
	static object singletonLock = new object();
	public static bool firstTimeGuest = true;

	/// <summary>
	/// Double-checked lock builds a UserManager on a new GameObject on first access; Awake does not
	/// register instances, so only this path sets the singleton.
	/// </summary>
	public static UserManager Singleton {
		get {
			if(singleton == null) { lock(singletonLock) {
					if(singleton != null) return singleton;
					log.Trace("Instantiating");
					singletonGameObject = new GameObject();
					singleton = singletonGameObject.AddComponent<UserManager>();
					singletonGameObject.name = "UserManagerObject";
				}
			}
			return singleton;
		}
	}

	/// <summary>
	/// Reading this can create the manager, and it returns whichever UserData is current; a
	/// reference kept across UpdateMyUserData keeps the replaced object.
	/// </summary>
	public static UserData MyUser {
		get {
			return Singleton.myUserData;
		}
	}

	public UserData myUserData = new UserData();
	/// <summary>
	/// Entries are added once per user id and never removed or overwritten here.
	/// </summary>
	Dictionary<int, Hashtable> userInfoCache = new Dictionary<int, Hashtable>();

	public void Awake() {
	}

	void Start() {
		// Reports the cache size once now and again on each tracking pass until OnDestroy
		// unsubscribes.
		MemoryUsageLogging();
		MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
	}

	void MemoryUsageLogging() {
		MemoryManager.TrackHashtable("UserManager.userInfoCache", userInfoCache.Count);
	}

	void OnDestroy() {
		MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
	}

	/// <summary>
	/// A guest is in the first-use state with no owned items, a registered user with three or
	/// fewer.
	/// </summary>
	public bool FUEActive(){
		return (MyUser.isGuest && (DatabaseManager.ownedItems.Count <= 0)) ||
		(!MyUser.isGuest && (DatabaseManager.ownedItems.Count <= 3));
	} 

	public void GetSphereOwnershipData() {
		Request ownershipRequest = new Request("get", NetworkManager.GetAPIURL("user", "ownedSpheres"));
		ownershipRequest.Send((Request request) => {
			if(NetworkManager.Singleton.NetworkError(request, false)) { 
				return;
			}
			log.Info("Got owned sphere ids: " + request.response.Text);
			JSONObject sphereIdJson = new JSONObject(request.response.Text);
			if(sphereIdJson == null) {
				log.Error("Could not parse owned sphere ids.");
				return;
			}
			List<int> ownedSphereIds = new List<int>();
			foreach(JSONObject jsonObj in sphereIdJson.list) {
				try {
					ownedSphereIds.Add(Convert.ToInt32(jsonObj.n));
				} catch (ArgumentNullException) {
					log.Error("Could not convert sphere id from source json: " + request.response.Text);
				}
			}
			// Assigned through the property so OwnedSpheresChanged fires before
			// SphereOwnershipDataLoaded.
			myUserData.OwnedSphereIds = ownedSphereIds;
			if(SphereOwnershipDataLoaded != null)
				SphereOwnershipDataLoaded();
		});
	}

	public void ProcessPoints(JSONObject jsonPoints) {
		JSONObject userData = jsonPoints.GetField("user");
		int newCredits = JSONObject.LookupInt(userData, "_credits");
		PelranoLog.Ben("USER MANAGER - CREDITS UPDATED = "+ newCredits);

		//used to update conversation screen credit balance
		if(CreditsUpdated != null) {
			// Raised only when the value changes and before it is stored, so handlers reading
			// myUserData.credits still see the old balance.
			if(newCredits != myUserData.credits) {
				CreditsUpdated();
			}
		}
		
		myUserData.credits = newCredits;

		int newPoints = JSONObject.LookupInt(userData, "points");
		// addedPoints holds locally granted points the server total has not yet caught up with.
		// With addedPoints 10 and points 100, a server total of 104 leaves 6; a total of 115
		// drives it to -5, which moves into pointsPurgatory as 5 and resets addedPoints to 0.
		int pointDelta = newPoints - myUserData.points;
		myUserData.addedPoints -= pointDelta;
		if(myUserData.addedPoints < 0) {
			// Overwrites rather than adds to any purgatory already present.
			myUserData.pointsPurgatory = -myUserData.addedPoints;
			myUserData.addedPoints = 0;
		}
		myUserData.points = newPoints;
		// Always passes 0, since the server total replaces the local gain.
		if(UserPointsUpdated != null) UserPointsUpdated(0);
	}

	/// <summary>
	/// New points first pay off pointsPurgatory: with purgatory 5, adding 3 leaves 2 and shows 0;
	/// adding 8 drives it to -3, so 3 is shown, addedPoints is set to 3 and purgatory is cleared.
	/// </summary>
	public void AddPoints(int new_points){
		int addedPoints = new_points;

		if(myUserData.pointsPurgatory > 0) {
			myUserData.pointsPurgatory -= new_points;
			addedPoints = 0;
		
				if(myUserData.pointsPurgatory < 0) {
					addedPoints = -myUserData.pointsPurgatory;
					myUserData.addedPoints = addedPoints;
					myUserData.pointsPurgatory = 0;
				}
			
		} else {
			myUserData.addedPoints += addedPoints;
		}
		
		
		if(UserPointsUpdated != null) UserPointsUpdated(addedPoints);
		// Created even when the shown gain is 0.
		NotificationManager.CreateScoreNotification(addedPoints);

		Singleton.GetPoints(); //will make sure to get real new points from server
	}


	/// <summary>
	/// Static guard: calls made while a score request is in flight are dropped rather than queued.
	/// </summary>
	public static bool getPointsActive = false;
	public void GetPoints() {
		//only 1 call goes at a time
		if(getPointsActive){
			return;
		}
		getPointsActive = true;

		Request pointsRequest = new Request("get", NetworkManager.GetAPIURL("user", "score"));
		pointsRequest.Send((Request request) => {
			// Cleared before the checks so the retries below can start a new request.
			getPointsActive = false;
			if(NetworkManager.Singleton.NetworkError(request, false)) {
				// Network errors and unparsable replies retry after a delay of 1, repeating until
				// a reply is processed.
				TimingManager.setTimeout(1, GetPoints);
				return; }
			JSONObject jsonPoints = new JSONObject(request.response.Text);
			if(jsonPoints == null) { 
				TimingManager.setTimeout(1, GetPoints);
				log.Error("Could not parse user points response.");
				return; }
			ProcessPoints(jsonPoints);
		});
	}

	//called when come from VF and need to make sure points accurate
	public void UpdateUserPoints() {
		// Same request as GetPoints but with no guard and no retry, so it can overlap a GetPoints
		// request.
		Request pointsRequest = new Request("get", NetworkManager.GetAPIURL("user", "score"));
		pointsRequest.Send((Request request) => {
			if(NetworkManager.Singleton.NetworkError(request, false)) { return; }
			JSONObject jsonPoints = new JSONObject(request.response.Text);
			if(jsonPoints == null) {  return; }
			ProcessPoints(jsonPoints);
		});
	}



	// GET /currentuser create a guest account if this device doesnt have an account
	public void GetGuestUser() {
		log.Trace("Creating guest user");

		Metrics.Report("CreateGuestUser");
		Request guestUserRequest = new Request("post", NetworkManager.GetAPIURL("user", "currentUser"));
		guestUserRequest.Send((Request request) => {
			if(NetworkManager.Singleton.NetworkError(request, true)) { return; }
			authenticated = true;
			log.Debug("Got guest user: " + request.response.Text);
			Hashtable user_hash = request.response.Object;
			// With httpAuth false, user data is set and MyUserDataLoaded fires before the sphere
			// fetch and LoggedInWithinClient.
			UpdateMyUserData(user_hash, false);
			GetSphereOwnershipData();
			if(LoggedInWithinClient != null) LoggedInWithinClient();
		});
	}
		
	// GET /currentuser since the cookie is set in the browser already this will give the browser info logged in as
	public void GetUserData() {
		log.Trace("Getting current user");
		Request userDataRequest = new Request("get", NetworkManager.GetAPIURL("user", "currentUser"));
		userDataRequest.Send((Request request) => {
			//if this is a first time visit then it will return a 403 or a 400 status try creating a GuestUser
			if(request.response != null) {
				firstTimeGuest = false;
				if(request.response.status == 403 || userDataRequest.response.status == 400) {
					firstTimeGuest = true;
					log.Trace("Error getting user, need a guest user...");
					GetGuestUser();
					return;
				}
			}
			if(NetworkManager.Singleton.NetworkError(request, true)) { return; }
			authenticated = true;
			log.Debug("Got user: " + request.response.Text);
			Hashtable user_hash = request.response.Object;
			UpdateMyUserData(user_hash, false);
			GetSphereOwnershipData();
			if(LoggedInWithinClient != null) LoggedInWithinClient();
		});
	}

	//USED IN PROUSER LINKING SEQUENCE ONLY - LOGIN WILL TRIGGER A SUCCESSFUL URL GRAB IN ABOUT 500 MS
	public void Login(string email, string password, System.Action<bool> callback) {
		// Stays false through the request and after a failure, which reports false to the
		// callback.
		authenticated = false;
		Hashtable login_dictionary = new Hashtable();
		login_dictionary["email"] = email;
		login_dictionary["password"] = password;
		Request loginRequest = new Request("post",  NetworkManager.GetAPIURL("session"), login_dictionary);
		loginRequest.Send((Request request) => {
			if(NetworkManager.Singleton.NetworkError(loginRequest, false)) {
				log.Warning("Failed to login as " + email);
				if(callback != null) callback(false);
				return;
			}
			authenticated = true;
			log.Trace(loginRequest.response.Text);
			Hashtable user_hash = loginRequest.response.Object;
			UpdateMyUserData(user_hash, false);
			GetSphereOwnershipData();
			if(LoggedInWithinClient != null) LoggedInWithinClient();
			if(callback != null) callback(true);
		});
	}

	//tag ids
	//tag creds
	public void LoadTagData(JSONObject  json){
		// Replaces the tagged variant list with each element's itemvariantid; null, JSON null or
		// empty input leaves it empty.
		PelranoLog.Ben("UserManager - JSONReceivedFunc - LoadTagData - "+(json != null ? json.print(false) : "null"));
		if(MyUser.taggedVariantIDs.Count > 0) MyUser.taggedVariantIDs.Clear();
		
		if(json != null && json.type != JSONObject.Type.NULL && json.print(false) != string.Empty){
			foreach(JSONObject jo in json.list){
				int var_id = JSONObject.LookupInt(jo, "itemvariantid");
				MyUser.taggedVariantIDs.Add(var_id);
			}
		}
	}

	//tag social ids
	//tag creds
	public void LoadSocialTagData(JSONObject  json){
		PelranoLog.Ben("UserManager - JSONReceivedFunc - LoadSocialTagData - "+(json != null ? json.print(false) : "null"));
		// Same as LoadTagData, filling taggedOwnedIDs from userownedvariantid.
		if(MyUser.taggedOwnedIDs.Count > 0) MyUser.taggedOwnedIDs.Clear();

		if(json != null && json.type != JSONObject.Type.NULL && json.print(false) != string.Empty){
			foreach(JSONObject jo in json.list){
				int owned_id = JSONObject.LookupInt(jo, "userownedvariantid");
				MyUser.taggedOwnedIDs.Add(owned_id);
			}
		}
	}

	//tag social ids
	//tag creds
	public bool IsOwnedVariantAlreadyTagged(int owned_id){
			
		if(MyUser.taggedOwnedIDs.Count > 0 && MyUser.taggedOwnedIDs.Contains(owned_id)) return true;
		else return false;
	}



	public void TagVariantID(int var_id){

		// A first tag records the id locally, reports it, plays the found sound and flags limited
		// editions; a repeat still reports to the server but plays the info sound.
		if(!MyUser.taggedVariantIDs.Contains(var_id)){ //user has never tag this variant before
			PelranoLog.Ben("USER TAGGED VARIANT = "+var_id);
			MyUser.taggedVariantIDs.Add(var_id);
			NetworkManager.Singleton.UserTaggedVariant(var_id);
			AudioManager.PlayInGameAudio(SoundFXID.FoundWaldo);
			if(DatabaseManager.IsVariantLimitedEdition(var_id)) NotificationManager.CreateLECollectedNotification(var_id);
		} else { //Player has taggged this variant in the past and doesnt get point but needs to indicate to
				  //to server that it was tagged again for think it knows stuff 
				 // Account Text
				 // in Variant Gallery Dataase from one users point of view
			
			AudioManager.PlayInGameAudio(SoundFXID.GetInfo);
			NetworkManager.Singleton.UserTaggedVariant(var_id);
		}

	}

	/// <summary>
	/// Records the id locally only, with no server call; returns true on the first tag and false on
	/// repeats.
	/// </summary>
	public bool SocialTagOwnedID(int owned_id){
		if(!MyUser.taggedOwnedIDs.Contains(owned_id)){ //user has never tag this variant before
			PelranoLog.Ben("USER SOCIAL TAGGED VARIANT = "+owned_id);
			GUIStateManager.socialVariantTagCreditsIncoming = true;
			InfoPanelMessageManager.SocialVariantTag();
			MyUser.taggedOwnedIDs.Add(owned_id);
			AudioManager.PlayInGameAudio(SoundFXID.FoundWaldo);
			return true;
		} else {
			return false;
		}
	}

	public static void ParseUserData(UserData user, Hashtable user_hash) {
		user.userID = user_hash["userid"].LoadAsInt();
		user.userGUID = (string)user_hash["userguid"];
		// Falls back to the id key when userid parses to 0.
		if(user.userID == 0) user.userID = user_hash["id"].LoadAsInt(); //is not set by ws
		user.authtoken = (string)user_hash["authtoken"];
		user.isGuest = user_hash["guest"].LoadAsBool();
		user.credits = user_hash["_credits"].LoadAsInt();
		user.points = user_hash["points"].LoadAsInt();
		user.nickname = (string)user_hash["nickname"];
		// An empty or missing nickname becomes Anonymous, and a missing location becomes an empty
		// string.
		if(user.nickname == null || user.nickname.Length <= 0)
			user.nickname = "Anonymous";
		user.location = (string)user_hash["location"];
		if(user.location == null) user.location = "";
		user.latitude = user_hash["latitude"].LoadAsFloat();
		user.longitude = user_hash["longitude"].LoadAsFloat();

		Hashtable avatars_hash = (Hashtable)user_hash["avatars"];
		if(avatars_hash != null) {
			string smallUrl = (string)avatars_hash["small"];
			// Prefers the nested avatars small URL with all backslashes removed; otherwise the
			// flat avatar value is used.
			user.avatarSmallIconUrl = smallUrl.Replace(@"\", string.Empty);
		} else {
			user.avatarSmallIconUrl = (string)user_hash["avatar"];
		}

		user.facebookuserid = user_hash["facebookuserid"].LoadAsLong();
		user.facebooktoken = (string)user_hash["facebooktoken"];
		user.roles = user_hash["roles"].LoadAsInt();

		user.sphereID = user_hash["sphereid"].LoadAsInt();

	}

	public static void UpdateMyUserNickname(string new_name){
		log.Trace("updated username");
		// Changes only the current UserData, which the next UpdateMyUserData replaces.
		singleton.myUserData.nickname = new_name;
	}

	//USED FOR GUEST OR FACEBOOK RECEIVED USER DATA ON LOAD ...
	//DOES NOT USE WEBSERVICE - REPOPULATES MY USER DATA
	//UPDATES ITS WITH HHT AUTH TOO
	public void UpdateMyUserData(Hashtable user_hash, bool httpAuth) {
		// A null or empty hash leaves the current user and flags untouched.
		if(user_hash == null || user_hash.Count <= 0) {
			log.Error("Attempting to update to null user data.");
			return; 
		}

		// The old object is kept for MyUserDataLoaded, which receives both old and new.
		UserData old_user = myUserData;
		myUserData = new UserData();
		//copy delegate data
		myUserData.OwnedSpheresChanged += old_user.OwnedSpheresChanged;
		if(myUserDataInited)
			myUserData.wasGuest = old_user.isGuest;
		
		// Set true again either at once or after the session request succeeds; if that request
		// fails, authenticated stays false and MyUserDataLoaded is not raised.
		authenticated = false;
		ParseUserData(myUserData, user_hash);
		// The avatar download starts before any session check completes.
		SetUserIcon(myUserData.avatarSmallIconUrl);
		DebugDisplay.AddDebugText("my user id : " + myUserData.userID + " name " + myUserData.nickname + " avatar " + myUserData.avatarSmallIconUrl 
		                         +" sphereid "+myUserData.sphereID); 
		Metrics.Report("UpdateUserData",  ""+myUserData.userID, myUserData.nickname, "", myUserData.facebookuserid.ToString());

		if(httpAuth) {
			log.Trace("Logging in with HTTP library.");
			// The parsed authtoken is sent as a query parameter to open the session.
			Request sessionRequest = new Request("GET", NetworkManager.GetAPIURL("session") + "?authtoken=" + myUserData.authtoken);
			sessionRequest.Send((Request request) => {
				if(NetworkManager.Singleton.NetworkError(request, false)) { 
					return;
				}
				authenticated = true;
				log.Trace("Logged in as user id " + myUserData.userID + " using the HTTP library.");
				GetSphereOwnershipData();
				if(LoggedInWithinClient != null) LoggedInWithinClient();

				myUserDataInited = true;
				if(MyUserDataLoaded != null) MyUserDataLoaded(old_user, myUserData);
			});

		} else {
			myUserDataInited = true;
			authenticated = true;
			if(MyUserDataLoaded != null) MyUserDataLoaded(old_user, myUserData);
		}
	}
	
	//this is how the icons get loaded in game, a seperate call has to go to load the imgae
	IEnumerator LoadUserIcon(string image_url){

		WWW texture_image = new WWW(image_url);
		
		// Waits for the download to finish before checking its error.
		yield return texture_image;
		// On error both panels get null in place of an image.
		if(NetworkManager.Singleton.NetworkError(texture_image.error, image_url, false)) {
			GUIPersonalPanel.UpdateProfileImage(null);
			GUIFloatingPanel.UpdateDefaultAvatar(null);
			yield break;
		}
		
		myUserData.avatarImg = texture_image.texture;
		GUIPersonalPanel.UpdateProfileImage(myUserData.avatarImg);
		GUIFloatingPanel.UpdateDefaultAvatar(myUserData.avatarImg);
		
		
	}

	public void SetUserIcon(string image_url){
		// A null or empty URL sends null to both panels at once, with no download.
		if(image_url == null || image_url.Length == 0) {
			log.Info("Loading user avatar = null ");
			GUIPersonalPanel.UpdateProfileImage(null);
			GUIFloatingPanel.UpdateDefaultAvatar(null);
			return; 
		}
		
		log.Info("Loading user avatar: "+image_url);
		
		StartCoroutine(LoadUserIcon(image_url));
	}

	/// <summary>
	/// A cached hit calls back synchronously; otherwise the callback runs when the request
	/// completes, with null on error or an unparsable body. force skips only the cache read.
	/// </summary>
	public void GetUserInfo(int userId, Action<Hashtable> callback, bool force = false) {
		if(!force && userInfoCache.ContainsKey(userId)) {
			callback(userInfoCache[userId]);
			return;
		}
		Hashtable queryFields = new Hashtable();
		queryFields.Add("userid", userId.ToString());
		string url = NetworkManager.GetAPIURL("user", "byID", null, queryFields);
		Request userInfoRequest = new Request("get", url);
		userInfoRequest.Send((Request request) => {
			if(NetworkManager.Singleton.NetworkError(request, false)) { callback(null); return; }
			Hashtable userInfo = request.response.Object;
			if(userInfo == null) { 
				log.Warning("Could not parse user info from: " + url);
				callback(null); return; }
			// A forced refetch still calls back with the fresh data, but the cache keeps the first
			// entry.
			if(!userInfoCache.ContainsKey(userId))
				userInfoCache.Add(userId, userInfo);
			callback(userInfo);
		});
	}
}

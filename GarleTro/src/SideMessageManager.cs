/*
 * Fetches a list of side-message templates from the server, downloads each template's icon, and
 * shows short notifications as a column of boxes near the right edge of the screen using Unity's
 * immediate-mode GUI. Static trigger methods copy a template by its "type" (or build one from a
 * user notification), stamp it with an id and timer fields through AddDefaultData, and add it to a
 * pending list. UpdateSideMessages, called during a GUI pass, moves pending entries into the shown
 * list, advances their timers, draws each one, and then drops those marked for removal. The
 * updateNow and updateComplete flags, shared with Update, let timers and pending entries advance
 * at most once per frame, even though the GUI pass can run several times per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raised by AllMessagesLoaded once the icon coroutine has walked the whole template list.
/// </summary>
public delegate void SideMessagesLoadedDelegate();
/// <summary>
/// Raised by CreditsReward right after its message is queued.
/// </summary>
public delegate void SideMessagesDisplayCreditsRewardDelegate();

public class SideMessageManager : MonoBehaviour
{
	/// <summary>
	/// Messages queued by the trigger methods; AddNewMessagesToArray moves them into
	/// currentSideMessageArray and clears this list.
	/// </summary>
	private List<Hashtable> futureSideMessageArray = new List<Hashtable>();
	/// <summary>
	/// Shown messages whose "remove" flag is set, collected during the draw loop and taken out of
	/// currentSideMessageArray once the loop ends.
	/// </summary>
	private List<Hashtable> deleteSideMessageArray = new List<Hashtable>();
	/// <summary>
	/// Messages currently drawn, oldest at the bottom of the column; each is a Hashtable keyed by
	/// strings such as "type", "text", "killcount" and "remove".
	/// </summary>
	private List<Hashtable> currentSideMessageArray = new List<Hashtable>();

	/// <summary>
	/// Next value stamped into a message's "id" by AddDefaultData; it grows by one for each message
	/// that gets default data.
	/// </summary>
	public int uniqueMessageID = 1;
	public int uniqueUserNotificationID = 1;


	public SideMessagesLoadedDelegate SideMessagesLoaded;
	public SideMessagesDisplayCreditsRewardDelegate SideMessagesDisplayCreditsReward;


	/// <summary>
	/// Templates from the server, each a Hashtable looked up by its "type" or "guid";
	/// QueueUserNotification also appends its own entries here.
	/// </summary>
	public ArrayList sideMessageList;

	//SKIN REF
	public GUISkin GUISkinRefNEW;

	//SIDE MESSAGE STUFF
	public int sideMsgGroupXPos;
	public int sideMsgGroupYPos;
	public int sideMsgGroupWidth;
	public int sideMsgGroupHeight;

	public int sideMsgObjXPos;
	public int sideMsgObjYPos;

	public int sideMsgCloseBtnXPos;
	public int sideMsgCloseBtnYPos;

	public int sideMsgIconXPos;
	public int sideMsgIconYPos;

	public int sideMsgTxtXPos;
	public int sideMsgTxtYPos;
	public int sideMsgTxtWidth;
	public int sideMsgTxtHeight;

	public float killCountLimit = 10.0f;

	public int sideMsgGroupXBuffer = 30;
	public int sideMsgGroupYBuffer = 30;

	public int sideMsgObjWidth = 300;
	public int sideMsgObjHeight = 80;

	public int sideMsgCloseBtnWidth = 20;
	public int sideMsgCloseBtnHeight = 20;

	public int sideMsgIconWidth = 60;
	public int sideMsgIconHeight = 60;

	/// <summary>
	/// Set by Update and cleared by _UpdateSideMessages, so the first GUI pass of a frame advances
	/// message state and later passes only redraw.
	/// </summary>
	public bool updateNow = true;
	public bool updateComplete = false;

	private GUIStyle currentTxtStyle;
	private GUIStyle creditsTxtStyle;
	private GUIStyle normalTxtStyle;

	/// <summary>
	/// Raised while sideMessageList is being replaced or appended to; TriggerLoadSideMessageImages
	/// waits until it is false before reading the list.
	/// </summary>
	public bool lockSideMessageList = false;

	//SINGLETON
	private static SideMessageManager singleton = null;
	private static GameObject singletonGameObject = null;
	private static object singletonLock = new object();
	private static Log log = Log.GetLog(typeof(SideMessageManager).FullName);

	public static SideMessageManager Singleton
	{
		get {
			// Double-checked locking: the outer test skips the lock on the common path, and the
			// inner test keeps two callers from each creating a GameObject.
			if (singleton == null)
			{
				lock (singletonLock)
				{
					if (singleton != null)
					{
						return singleton;
					}

					log.Trace("Instantiating");

					singletonGameObject = new GameObject();
					// AddComponent builds the instance, so Awake and Start run through Unity
					// rather than through a constructor.
					singleton = singletonGameObject.AddComponent<SideMessageManager>();
					singletonGameObject.name = "SideMessageManagerObject";
				}
			}

			return singleton;
		}
	}

	private void OnApplicationQuit()
	{
		// Clearing the reference on quit keeps a later access from returning a component whose
		// GameObject is being torn down.
		singleton = null;
	}

	void Awake()
	{
	}

	void Start()
	{
		// With the defaults, the group is 300 + 30 = 330 pixels wide, so on a 1280-pixel screen it
		// starts at x = 950.
		sideMsgGroupWidth      = sideMsgObjWidth + sideMsgGroupXBuffer;
		sideMsgGroupXPos       = CameraManager.ScreenWidth - sideMsgGroupWidth;
		sideMsgGroupYPos       = CameraManager.ScreenVOffset + (int)GUITopRow.bigIconHeight + sideMsgGroupYBuffer;
		// The group runs from below the top icon row down to the top of the personal panel's
		// buttons, both offset by the vertical screen offset.
		sideMsgGroupHeight     = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - sideMsgGroupYPos - (int)GUIPersonalPanel.btnHeight;

		sideMsgIconXPos        = 10;
		// Centres the icon vertically: (80 - 60) / 2 = 10 pixels from the top of each box.
		sideMsgIconYPos        = (sideMsgObjHeight - sideMsgIconHeight) / 2;

		sideMsgTxtHeight       = sideMsgObjHeight;
		// Text starts just right of the icon at 10 + 60 = 70 and fills the remaining 300 - 70 =
		// 230 pixels.
		sideMsgTxtXPos         = sideMsgIconXPos + sideMsgIconWidth;
		sideMsgTxtWidth        = sideMsgObjWidth - sideMsgTxtXPos;
		sideMsgTxtYPos         = 0;

		// Both styles come from another manager's skin, so that manager's singleton must be usable
		// by the time Start runs.
		normalTxtStyle 		   = GUIGraffitiManager.Singleton.GUISideMessageSkinRef.FindStyle("txt-description1");
		creditsTxtStyle        = GUIGraffitiManager.Singleton.GUISideMessageSkinRef.FindStyle("txt-credits");

		MemoryUsageLogging();
		// Registered here and removed in OnDestroy, so the memory tracker does not call into a
		// destroyed component.
		MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
	}

	private void MemoryUsageLogging()
	{
		MemoryManager.TrackArray("SideMessageManager.futureSideMessageArray",  futureSideMessageArray.Capacity, futureSideMessageArray.Count);
		MemoryManager.TrackArray("SideMessageManager.deleteSideMessageArray",  deleteSideMessageArray.Capacity, deleteSideMessageArray.Count);
		MemoryManager.TrackArray("SideMessageManager.currentSideMessageArray", currentSideMessageArray.Capacity, currentSideMessageArray.Count);
	}

	void OnDestroy()
	{
		MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
	}

	// Load Side Messages
	static public void LoadSideMessages()
	{
		Singleton._LoadSideMessages();
	}

	public void _LoadSideMessages()
	{
		log.Trace("LOAD Side Messages!");

		// The response is expected to hold a JSON array of templates; a network error ends the
		// callback with no log here.
		string url = NetworkManager.GetAPIURL("sideMessages");

		HTTP.Request preq = new HTTP.Request("get", url);
        preq.Send((request) =>
        {
            if (NetworkManager.Singleton.NetworkError(request))
            {
                return;
            }
            else
            {
                //GET THE SIDE MESSAGE DATA
                Singleton.lockSideMessageList = true;


                // Assigned while the lock is raised, so a pending TriggerLoadSideMessageImages
                // retry does not read a half-replaced list.
                sideMessageList = request.response.Array;

                if (sideMessageList == null)
                {
                    Debug.LogWarning("Could not parse side message JSON!");

                    return;
                }
                else
                {
                    Singleton.lockSideMessageList = false;

                    TriggerLoadSideMessageImages();
                }
            }
        });
	}

	public void TriggerLoadSideMessageImages()
	{
		// While the list is locked, this re-checks every 5 seconds through TimingManager until the
		// lock clears, then starts the coroutine.
		if (Singleton.lockSideMessageList == false)
		{
			base.StartCoroutine(LoadSideMessageImages());
		}
		else
		{
			TimingManager.setTimeout(5.0f, () => 
			{
				TriggerLoadSideMessageImages();
			});
		}
	}

	private System.Collections.IEnumerator LoadSideMessageImages()
	{
		PelranoLog.Ben("LOAD SIDE MESSAGE IMAGES ENTERED");

		string fullFilePath;
		// Icons load one at a time, because the loop yields on each download before moving to the
		// next template.
		foreach (Hashtable msg in this.sideMessageList)
		{
			if (msg == null || msg.Count == 0)
			{
				continue;
			}

			// Hashtable.Add throws if the key already exists, so this coroutine can run only once
			// over a given set of template objects.
			msg.Add("iconImg", null);

			string fileName = (string)msg["iconUrl"];

			// A name beginning with "http" (any case) is used as a full URL; any other name, such
			// as "icon_daily_reward.png", is appended to the image asset base URL.
			if (fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0)
			{
				fullFilePath = fileName;
			}
			else
			{
				fullFilePath = NetworkManager.apiImageAssetsURL + fileName;
			}
		
			//WWW IMAGE
			WWW imageBundleRequest = new WWW(fullFilePath);
			yield return imageBundleRequest;
			// A failed download leaves "iconImg" null, and DrawSideMessage then shows the default
			// side-message icon.
			if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullFilePath))
			{
				PelranoLog.Ben("SIDE MESSAGE MANAGER - message icon img load - NETWORK ERROR");
				continue;
			}

			msg["iconImg"] = imageBundleRequest.texture;
		}

		//ALL SIDE MESSAGES HAVE BEEN LOADED
		AllMessagesLoaded();
	}

	/// <summary>
	/// Fired after every template has been tried, whether or not its icon loaded.
	/// </summary>
	void AllMessagesLoaded()
	{
		log.Trace("ALL SIDE MESSAGES LOADED!"); 

		if (SideMessagesLoaded != null)
			SideMessagesLoaded();
	}

	/*********************** SIDE MESSAGE TYPES - SOME REQUIRE METHOD TO TRIGGER THEM******************/
	static public void TaggedVariant()
	{
		PelranoLog.Ben("SIDE MSG - USER TAGGED NEW VARIANT"); 

		// Shares the lookup, default-data and queueing path of InitBasicMessage; nothing is queued
		// if no template has this type.
		Singleton.InitBasicMessage("tag");
	}

	static public void SocialVariantTag()
	{
		PelranoLog.Ben("SIDE MSG - USER TAGGED OWNED FISH"); 

		Singleton.InitBasicMessage("socialtag");
	}
	/************** OK ON CLICK TUTORIAL ******************/
	
	static public void StartClickTutorial(int clicks_left)
	{
		PelranoLog.Ben("SIDE MSG - CLICK TUTORIAL");

		// AddDefaultData passes null through, so a single null check covers both a missing
		// template and an unloaded list.
		Hashtable side_msg_data = Singleton.GetBasicMessageData("clicktutorial");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND clicktutorial SIDE MESSAGE DATA");							
			return;
		}

		string temp_text = (string)side_msg_data["text"];
		// The template text carries an "[n]" placeholder; with 3 clicks left, "[n]" becomes "3".
		side_msg_data["text"] = temp_text.Replace("[n]", clicks_left.ToString());

		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	static public void WorldOceanDay()
	{
		// No message is queued while the travel camera is active or while the player is already in
		// the WHALE sphere.
		if (CameraManager.IsInTravelCamera() || SphereManager.GetCurrentSphere() == (int)SphereIndex.WHALE)
			return;

		PelranoLog.Ben("SIDE MSG - WORLD OCEAN DAY"); 
		Singleton.InitBasicMessage("worldoceanday");
	}

	static public void CreditsReward(int credits)
	{
		PelranoLog.Ben("SIDE MSG - USER Leveled Up. "); 

		Hashtable side_msg_data = Singleton.GetBasicMessageData("creditsreward");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");							
			return;
		}

		string temp_text = (string)side_msg_data["text"];
		side_msg_data["text"] = temp_text.Replace("[n]", credits.ToString());

		Singleton.futureSideMessageArray.Add(side_msg_data);

		// Listeners are told only after the message is queued; a missing template returns earlier
		// and skips this event.
		if (singleton.SideMessagesDisplayCreditsReward != null)
			singleton.SideMessagesDisplayCreditsReward();
	}

	static public void WhaleMigration(string zone_name)
	{
		PelranoLog.Ben("SIDE MSG - WHALE MIGRATED - " + zone_name); 

		Hashtable side_msg_data = Singleton.GetBasicMessageData("whalemigration");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND WHALE MIGRATION SIDEMESSAGE DATA");							
			return;
		}

		string temp_text = (string)side_msg_data["text"];
		side_msg_data["text"] = temp_text.Replace("[n]", zone_name);

		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	static public void PointsReward(int points)
	{
		PelranoLog.Ben("SIDE MSG - USER Leveled Up. "); 
		
		Hashtable side_msg_data = Singleton.GetBasicMessageData("pointsreward");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");							
			return;
		}
		
		string temp_text = (string)side_msg_data["text"];
		side_msg_data["text"] = temp_text.Replace("[n]", points.ToString());
		
		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	static public void TutorialProgress(int progress_level, string tutorial_message)
	{
		PelranoLog.Ben("SIDE MSG - Tutorial Progress = " + tutorial_message + " at level = " + progress_level); 
		
		Hashtable side_msg_data = Singleton.GetBasicMessageData("tutorialprogress");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND tutorial progress SIDEMESSAGE DATA");							
			return;
		}

		// Unlike the other triggers, the template text is replaced whole by the caller's message
		// rather than filled in at "[n]".
		side_msg_data["text"] = tutorial_message;

		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	static public void FacebookPrompt(MessageObjectBase message_data)
	{
		PelranoLog.Ben("SIDE MSG - NEW CONNECTIONS FOUND - SHOW THE SMALL MESSAGE"); 
		
		Hashtable side_msg_data = Singleton.GetBasicMessageData("facebook");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND FACEBOOK VARIANT SIDE MESSAGE DATA");							
			return;
		}

		// "messageId" and "MessageObject" mark this entry for MessageManager, which is told when
		// it is shown, clicked and removed.
		side_msg_data.Add("messageId", message_data.MessageInfo.ID);
		side_msg_data.Add("MessageObject", message_data);
		
		// The shown text comes from the message's metadata key "small-msg-text", not from the
		// template.
		side_msg_data["text"] = JSONObject.Lookup(message_data.MessageInfo.Metadata, "small-msg-text");
		
		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	static public void NewConnection(int connection_count)
	{
		PelranoLog.Ben("SIDE MSG - USER TAGGED NEW VARIANT"); 

		Hashtable side_msg_data = Singleton.GetBasicMessageData("connection");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND TAGGED VARIANT SIDE MESSAGE DATA");							
			return;
		}

		string temp_text = (string)side_msg_data["text"];
		side_msg_data["text"] = temp_text.Replace("[n]", connection_count.ToString());

		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	/// <summary>
	/// Checks only the shown list, not messages still waiting in futureSideMessageArray.
	/// </summary>
	public bool IsMessageInCurrentArray(string type)
	{
		foreach (Hashtable side_msg in currentSideMessageArray)
		{
			if (side_msg == null) 
			{
				PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
				continue;
			}

			if (type == ((string)side_msg["type"]))
			{
				return true;
			}
		}

		return false;
	}


	//ONLY DISPLAYS WHEN DAILY REWARD IS AVAILABLE
	static public void DailyReward()
	{
		// Keeps a second daily-reward box from appearing while one is already on screen.
		if (Singleton.IsMessageInCurrentArray("dailyreward"))
		{
			return;
		}

		PelranoLog.Ben("SIDE MSG - DAILY REWARD available"); 
		
		Hashtable side_msg_data = Singleton.GetBasicMessageData("dailyreward");
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND DAILY REWARD SIDEMESSAGE DATA");							
			return;
		}
		
		// The tutorial check comes after AddDefaultData, so a message dropped here still consumes
		// an id.
		if (GUIStateManager.isTutorialActive || GUIStateManager.BluActiveState == BluActiveStateEnum.GuestClickTutorial)
			return;

		Metrics.Report("DailyReward", "Shown", UserManager.MyUser.userID.ToString() + " " + UserManager.MyUser.nickname);

		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	static public void QueueUserNotification(Hashtable notice)
	{
		Hashtable joy = ClientSettingsDataManager.Notifications();
		// Falls back to the client-settings default icon, and then to "icon_daily_reward.png" when
		// the settings have none.
		string default_icon = joy.ContainsKey("defaultNotificationIcon") ? (string)joy["defaultNotificationIcon"] : "icon_daily_reward.png";

		Hashtable user_side_message_data = new Hashtable();
		// Each field takes the notice's value when present and non-null, otherwise a fixed
		// default.
		user_side_message_data["guid"]         		   = ((notice.ContainsKey("guid") && (notice["guid"]     != null)) ? notice["guid"]     : null);

		user_side_message_data["type"]         		   = ((notice.ContainsKey("type") && (notice["type"]     != null)) ? notice["type"]     : "usernotification");
		user_side_message_data["textstyle"]    		   = ((notice.ContainsKey("textstyle") && (notice["textstyle"]     != null)) ? notice["textstyle"]     : "normal");
		user_side_message_data["iconUrl"]      		   = ((notice.ContainsKey("icon") && (notice["icon"]     != null)) ? notice["icon"]     : default_icon);

		user_side_message_data["text"]         		   = notice["notification"];

		user_side_message_data["js"]  	       		   = ((notice.ContainsKey("js") && (notice["js"]     != null)) ? notice["js"]     : "panel.showNotification()");
		user_side_message_data["panel"]        		   = ((notice.ContainsKey("panel") && (notice["panel"]     != null)) ? notice["panel"]     : "Global");

		user_side_message_data["js-singlepanel"]       = ((notice.ContainsKey("js") && (notice["js"]     != null)) ? notice["js"]     : "panel.showNotification()");
		user_side_message_data["panel-singlepanel"]    = ((notice.ContainsKey("panel") && (notice["panel"]     != null)) ? notice["panel"]     : "Global");

		// 30 is compared against "killcount", which grows by Time.deltaTime, so it counts seconds;
		// UpdateMessageState casts it to int.
		user_side_message_data["killcountlimit"]       = ((notice.ContainsKey("killcountlimit") && (notice["killcountlimit"]     != null)) ? notice["killcountlimit"]     : 30);

		Singleton.lockSideMessageList = true;
		//SPECIAL 2 STEP QUEUEING IS NECESSARY - FIRST TO ADD USER NOTIFICATION TO THE MESSAGE LIST, THEN AS AN OPTION ADD IT TO THE SIDE MESSAGE QUEUE
		if (Singleton.sideMessageList == null)
			Singleton.sideMessageList = new ArrayList();
		// The notification is stored as a template first, so a later lookup by its guid can find
		// it in sideMessageList.
		Singleton.sideMessageList.Add(user_side_message_data);
		Singleton.lockSideMessageList = false;

	
		// Either path yields a separate Hashtable, so AddDefaultData's Add calls never touch the
		// stored template; adding to it would make later copies throw on duplicate keys.
		Hashtable side_msg_data = (user_side_message_data["guid"] != null) ? Singleton.GetUserNotificationMessageData((string)user_side_message_data["guid"]) : new Hashtable(user_side_message_data);
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("EMPTY NOTIFICATION RECEIVED");							
			return;
		}
		
		if (GUIStateManager.isTutorialActive || GUIStateManager.BluActiveState == BluActiveStateEnum.GuestClickTutorial)
			return;
		
		Singleton.futureSideMessageArray.Add(side_msg_data);
	}
	

	/// <summary>
	/// The reward amount is read before the POST; points are added locally only after the server
	/// accepts the request.
	/// </summary>
	private void ClaimDailyReward()
	{
		PelranoLog.Ben("BAM! CLICKED THE DAILY REWARD BUTTON!");

		int reward = ScoreDataManager.GetRewardForAction("daily_reward");

		string url = NetworkManager.GetAPIURL("user", "rewards");

		HTTP.Request reward_request = new HTTP.Request("post", url);
        reward_request.Send((request) =>
        {
            if (NetworkManager.Singleton.NetworkError(reward_request))
            {
                log.Error("Error puting a new reward: " + url);
                return;
            }

            UserManager.Singleton.AddPoints(reward);

            Metrics.Report("DailyReward", "Claimed", UserManager.MyUser.userID.ToString() + " " + UserManager.MyUser.nickname);
        });
	}

	void InitBasicMessage(string message_type)
	{
		// Shared path for templates that need no text substitution.
		Hashtable side_msg_data = Singleton.GetBasicMessageData(message_type);
		side_msg_data = Singleton.AddDefaultData(side_msg_data);
		if (side_msg_data == null)
		{
			Debug.LogWarning ("COULD NOT FIND " + message_type + " SIDE MESSAGE DATA");							
			return;
		}
		
		Singleton.futureSideMessageArray.Add(side_msg_data);
	}

	/// <summary>
	/// Returns the first template whose "type" matches, or null when the list is not loaded or has
	/// no such type.
	/// </summary>
	private Hashtable GetBasicMessageData( string message_type )
	{
		PelranoLog.Ben("GetBasicMessageData - " + message_type);

		if (sideMessageList == null)
		{
			return null;
		}

		foreach (Hashtable side_msg in this.sideMessageList)
		{
			if (side_msg == null || side_msg.ContainsKey("type") == false)
			{
				continue;
			}

			if (message_type == ((string)side_msg["type"]))
			{
				PelranoLog.Ben("SIDE MESSAGE FOUND - RETURN DATA - " + message_type);
				
				// A shallow copy: the per-message fields added later go into the copy, so the
				// template can be reused for the next message of that type.
				return (new Hashtable(side_msg));
			}
		}
		
		return null;
	}

	/// <summary>
	/// Same search as GetBasicMessageData, but keyed on "guid"; the first matching entry wins if
	/// several share one.
	/// </summary>
	private Hashtable GetUserNotificationMessageData( string guid )
	{
		PelranoLog.Ben("GetBasicMessageData - " + guid);

		if (sideMessageList == null)
		{
			return null;
		}

		foreach (Hashtable side_msg in this.sideMessageList)
		{
			if (side_msg == null || side_msg.ContainsKey("guid") == false)
			{
				continue;
			}
			
			if (guid == ((string)side_msg["guid"]))
			{
				PelranoLog.Ben("SIDE MESSAGE FOUND - RETURN DATA - " + guid);
				
				return (new Hashtable(side_msg));
			}
		}
		
		return null;
	}


	/// <summary>
	/// Uses Hashtable.Add, so the message must not already contain these keys; callers pass fresh
	/// copies.
	/// </summary>
	private Hashtable AddDefaultData(Hashtable message)
	{		
		if (message == null)
		{
			return null;
		}

		message.Add("id", singleton.uniqueMessageID);
		// The timer starts at 1.0 rather than 0, so a limit of 30 is reached after about 29
		// seconds of frames.
		message.Add("killcount", 1.0f);
		message.Add("remove", false);
		// Set to 0 by UpdateMessageState before drawing; DrawSideMessage casts it to int when
		// placing the box.
		message.Add("xpos", null);
		message.Add("setToRemove", false);
		
		singleton.uniqueMessageID += 1;
		
		return message;
	}


	static public void UpdateSideMessages()
	{
		Singleton._UpdateSideMessages();
	}

	private void _UpdateSideMessages()
	{
		// Copied once so every step in this pass agrees, even though this.updateNow is cleared at
		// the end.
		bool update_now = this.updateNow;

		//JUST ADD ANY WAITING MESSAGES FIRST THING
		if (update_now)
		{
			AddNewMessagesToArray();
		}

		// Returning here skips the flag reset below, so updateNow stays set until a pass actually
		// draws something.
		if (singleton.currentSideMessageArray.Count == 0)
		{
			return;
		}

		// The first box sits at the bottom of the group; with a group height of 600 it lands at y
		// = 600 - 80 - 20 = 500.
		sideMsgObjYPos = sideMsgGroupHeight - sideMsgObjHeight - 20; //ACCOUNT FOR GAP TO EDGE OF SCREEN
		
		//GROUP YPOS
		GUI.BeginGroup(new Rect(sideMsgGroupXPos, sideMsgGroupYPos, sideMsgGroupWidth, sideMsgGroupHeight));
		
		foreach (Hashtable side_msg in this.currentSideMessageArray)
		{
			if (side_msg == null) 
			{
				PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
				return;
			}

			if (update_now)
			{
				UpdateMessageState(side_msg);
			}

			DrawSideMessage(side_msg);

			// Each later box moves up by 80 + 20 = 100 pixels, so the next one sits at y = 400.
			sideMsgObjYPos -= sideMsgObjHeight + 20; //INCLUDE BUFFER OF 20 PIXELS BETWEEN SIDE MESSAGES IN THE LIST
			
			//ADD TO REMOVAL ARRAY
			if ((bool)side_msg["remove"] && this.deleteSideMessageArray.Contains(side_msg) == false)
			{
				this.deleteSideMessageArray.Add(side_msg);
			}
		}
		
		GUI.EndGroup();
		
		//REMOVE PIECES
		RemoveMessagesFromCurrentArray();

		if (update_now)
		{
			this.updateNow = false;
			this.updateComplete = true;
		}
	}

	//THIS STAYS SEPARATED THE WAY THIS IS RUN
	void AddNewMessagesToArray()
	{
		if (this.futureSideMessageArray.Count == 0)
		{
			return;
		}

		foreach (Hashtable side_msg in futureSideMessageArray)
		{
			singleton.currentSideMessageArray.Add(side_msg);

			// The Hashtable indexer returns null for a missing key, so templates without
			// "MessageObject" pass this test.
			if (side_msg["MessageObject"] != null) //THIS is a facebook type message
			{
				MessageManager.StartMessage((int)side_msg["messageId"]);
			}
		}

		this.futureSideMessageArray.Clear();
	}

	public void Update()
	{
		// After the first drawing pass, this re-arms updateNow at the start of each frame, giving
		// one state update per frame.
		if (this.updateComplete == true)
		{
			this.updateNow = true;
		}
	}

	private void UpdateMessageState(Hashtable side_msg)
	{
		// Every box is drawn at the group's left edge; the x position is reset here on each state
		// pass.
		side_msg["xpos"] = 0;

		//ALWAYS ROOTED IF NOT ZERO
		if (side_msg["rooted"] != null  || (int)(side_msg["killcountlimit"]) == 0)
		{
			return;
		}

		side_msg["killcount"] = (float)side_msg["killcount"] + Time.deltaTime;
		// With a limit of 10 and a start of 1.0, the message is marked on the first frame where
		// the running total passes 10.
		if ((float)side_msg["killcount"] > (int)side_msg["killcountlimit"])
		{
			side_msg["remove"] = true;
			
			PelranoLog.Ben("REMOVE SIDE MESSAGE");
		}

		//THESE WILL NORMALLY NOT BE CALLED
		if ((bool)side_msg["setToRemove"])
		{
			side_msg["remove"] = true;
		}
	}

	
	private void DrawSideMessage(Hashtable side_msg)
	{
		// Any "textstyle" other than "normal", including a missing one, uses the credits style.
		if ((string)side_msg["textstyle"] != "normal")
		{
			currentTxtStyle = creditsTxtStyle;
		}
		else
		{
			currentTxtStyle = normalTxtStyle;
		}

		//--------------------------------------------
		//CLOSE TEXTURE
		//YPOS TO TOP OF SIDE MESSAGE LIST - Absolute
		//--------------------------------------------
		sideMsgCloseBtnXPos = (int)side_msg["xpos"] + sideMsgObjWidth - sideMsgCloseBtnWidth;
		sideMsgCloseBtnYPos = 0;



		// Coordinates inside this group are relative to the box, which is why the buttons below
		// start at 0.
		GUI.BeginGroup(new Rect((int)side_msg["xpos"], sideMsgObjYPos, sideMsgObjWidth, sideMsgObjHeight));

		GUI.Label(new Rect(0, 0, sideMsgObjWidth, sideMsgObjHeight), string.Empty, "notificationBorder1");

		//ICON
		GUI.DrawTexture(new Rect(sideMsgIconXPos, sideMsgIconYPos, sideMsgIconWidth, sideMsgIconHeight), (Texture)(side_msg["iconImg"] != null ? (Texture2D)side_msg["iconImg"] : GUIMasterManager.singleton.defaultSideMessageIcon));
	
		GUI.Label(new Rect(sideMsgTxtXPos, sideMsgTxtYPos, sideMsgTxtWidth, sideMsgTxtHeight), (string)side_msg["text"], currentTxtStyle);


		//CONTROL PRESS BUTTON
		bool action = false;
		// Two invisible buttons cover the box except the close button: a top strip left of it (300
		// - 20 wide, 20 high) and the full-width body below it.
		if (GUI.Button(new Rect(0, 0, sideMsgObjWidth - sideMsgCloseBtnWidth, sideMsgCloseBtnHeight), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none))
		{
			action = true;
		}
		if (GUIMasterManager.IsTooltipSetup() == false)
		{
			GUIMasterManager.SetupToolTip(0, sideMsgCloseBtnHeight, sideMsgObjWidth, "NO HOVER");
		}

		if (GUI.Button(new Rect(0, sideMsgCloseBtnHeight, sideMsgObjWidth, sideMsgObjHeight - sideMsgCloseBtnHeight), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none))
		{
			action = true;
		}
		if (GUIMasterManager.IsTooltipSetup() == false)
		{
			GUIMasterManager.SetupToolTip(0, sideMsgObjHeight - sideMsgCloseBtnHeight, sideMsgObjWidth, "NO HOVER");
		}

		if (action)
		{
			//HANDLE THIS ONE SPECIAL CASE - BECAUSE NORMALLY YOU DON'T WANT TO OPEN A PANEL DURING TUTORIAL
			if ((string)side_msg["type"] == "dailyreward")
			{
				ClaimDailyReward();
			}

			//REGULAR
			if (!(bool)side_msg["remove"]) //ONLY EXECUTE THIS ACTION 1 TIME
			{
				PelranoLog.Ben("SIDEMESSAGE - EXECUTE ACTION BRAVO");

				//TRAVEL
				if (side_msg["travel"] != null)
				{
					int sphere_id = (int)side_msg["travel"];

					PelranoLog.Ben("SIDEMESSAGE - TRAVEL TO SPHERE = " + sphere_id);

					bool do_travel = true;

					// For the WHALE sphere, travel is skipped if the player is already there or it
					// is loading; otherwise the trip is forced into a cinematic.
					if (sphere_id == (int)SphereIndex.WHALE) //CLASSIC IS A SPECIAL CINEMATIC CASE
					{
						if (SphereManager.GetCurrentSphere() == (int)SphereIndex.WHALE || SphereManager.GetLoadingSphere() == (int)SphereIndex.WHALE)
						{
							do_travel = false;
						}
						else
						{
							GUIStateManager.forceCinematic = true;
						}

					}

					if (do_travel)
					{
						GUIStateManager.TravelToSphere(sphere_id);						
					}
				}

				//OPEN UP THE APPROPRIATE WEBVIEW
				if (side_msg["js-singlepanel"] != null)
				{
					GUIStateManager.OpenAndFocusLargeWebview((string)side_msg["js-singlepanel"], (string)side_msg["panel-singlepanel"]);
				}

				//THIS IS LIKE THAT VERY FIRST SIDE MESSAGE WITH THE MESSAGE OBJECT
				if (side_msg["MessageObject"] != null)
				{
					MessageManager.SmallMessageClicked((int)side_msg["messageId"]);
				}

				else
				{
					PelranoLog.Ben("SIDE MESSAGE NOT A FACEBOOK MESSAGE BOOOO");
				}

				side_msg["remove"] = true;
			}
		}

		//CLOSE BUTTON  
		if (GUI.Button(new Rect(sideMsgCloseBtnXPos, sideMsgCloseBtnYPos, sideMsgCloseBtnWidth, sideMsgCloseBtnHeight), new GUIContent(string.Empty, "NO HOVER"), "close1"))
		{
			// Closing only marks the message; it is taken off screen by
			// RemoveMessagesFromCurrentArray at the end of the pass.
			if (!(bool)side_msg["remove"]) //ONLY EXECUTE THIS ACTION 1 TIME
			{
				PelranoLog.Ben("SIDEMESSAGE - CLOSE ACTION ALPHA");

				side_msg["remove"] = true;
			}
		}

		//CLOSE BUTTON - TOOLTIP
		if (GUIMasterManager.IsTooltipSetup() == false)
		{
			GUIMasterManager.SetupToolTip(sideMsgCloseBtnXPos, sideMsgCloseBtnHeight, sideMsgCloseBtnWidth, "NO HOVER");
		}

		// DRAW THE TOOLTIP
		GUIMasterManager.DrawTooltipForGroup();
		GUI.EndGroup();
	}

	/// <summary>
	/// Only flags the messages; they are marked for removal on the next state pass, except rooted
	/// ones and those with a limit of 0.
	/// </summary>
	public void RemoveMessages()
	{
		if (currentSideMessageArray.Count > 0)
		{
			PelranoLog.Ben("REMOVE THE MESSAGES!!!!");
			
			foreach (Hashtable side_msg in currentSideMessageArray)
			{
				if (side_msg == null) 
				{
					PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
					continue;
				}	
				
				side_msg["setToRemove"] = true;				
			}
		}
	}

	private void RemoveMessagesFromCurrentArray()
	{
		//REMOVE ALL THE MESSAGES THAT NEED TO BE DELETED
		foreach (Hashtable side_msg in deleteSideMessageArray)
		{
			// MessageManager is told about messages that carry a "MessageObject", matching the
			// StartMessage call made when they were shown.
			if (side_msg["MessageObject"] != null) //THIS is a facebook type message
			{
				MessageManager.RemoveSmallMessage((int)side_msg["messageId"]);
			}

			currentSideMessageArray.Remove(side_msg);
			
			PelranoLog.Ben("MESSAGE SUCCESSFULLY REMOVED");
		}
		
		//EMPTY THE DELETE ARRAY AT END
		deleteSideMessageArray.Clear();
	}

	public delegate void SideMessageCallbackFunc();
    //END SIDE MESSAGE STUFF
}

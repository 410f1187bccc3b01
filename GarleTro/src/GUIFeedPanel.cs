/*
 * Drives a scrolling grid of user activity messages along the bottom of the screen, drawn with
 * Unity's immediate-mode GUI. Messages arrive as Hashtables through LoadInitialMessageList, which
 * loads a first batch and then drip-feeds the rest through LoadSingleMessage on timers.
 * LoadMessageAndAddToFeed fills in missing keys, skips repeat user ids and starts an avatar
 * download. Showing the panel hooks DrawFeedPanel into the master render event and starts a timed
 * loop that sets isFeedAnimating once more messages are queued than fit. Update then grows a
 * vertical offset until DrawFeedEvents drops the front row and resets it. The static calls go
 * through singleton, which Awake sets.
 */
#region Using

using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Invoked by the delayed cleanup in _RemoveFeedPanel, after the draw callback is unsubscribed.
/// </summary>
public delegate void FeedPanelDestroyedDelegate();

#endregion

public class GUIFeedPanel : GUIManagerBase {
	#region Static State
	public static GUIFeedPanel singleton;
	public static float btnHeight = 40;
	public static float bottomRowYPos = btnHeight;
	private static Log log = Log.GetLog(typeof(GUIFeedPanel).FullName);
	/// <summary>
	/// Incremented once per accepted message, so the first feed id handed out is 1.
	/// </summary>
	private static int masterFeedID = 0;
	/// <summary>
	/// Messages whose feed id is below this value have been removed; avatar callbacks compare
	/// against it to discard late responses.
	/// </summary>
	private static int topFeedID = 0;
	private static float feedHeight = btnHeight;
	#endregion

	#region Properties
	public static GUIFeedPanel Singleton { get { return singleton; } }
	#endregion

	#region Inspector Data
	public FeedPanelDestroyedDelegate FeedPanelDestroyed;
	public GUISkin GUISkinRef;
	/// <summary>
	/// Seconds between checks of whether the grid should start scrolling up.
	/// </summary>
	public float messageHoldInterval;
	public Texture2D bgImg;
	public float bgImgXPos;
	public float bgImgYPos;
	public float group1HorizontalModifier;
	public float group1VerticalModifier;
	private float group1Width;
	private float group1Height;
	public float group1XOrigin;
	public float group1YOrigin;
	private float feedWidth;
	public float feedXPos;
	public float feedYPos;
	public float feedTimeTxtWidth = 75;
	public float feedTimeTxtHeight = btnHeight;
	public float feedTimeTxtXPos;
	public float feedTimeTxtYPos;
	public float iconBufferHorizontal = 5;
	public float group2HorizontalModifier;
	public float group2VerticalModifier;
	private float group2Width;
	private float group2Height;
	public float group2XOrigin;
	public float group2YOrigin;
	public bool isFeedAnimating;
	/// <summary>
	/// True while DrawFeedEvents removes the front row; loading and the scroll loop wait while it
	/// is set.
	/// </summary>
	public bool isFeedCulling;
	public float feedGroupObjHeight;
	public float feedGroupObjWidth;
	/// <summary>
	/// Pixels the grid has scrolled up; grows by feedGroupAnimDelta per second while animating.
	/// </summary>
	public float feedGroupAnimYBuffer;
	public float feedGroupAnimDelta;
	public int messageDisplayCount;
	public int rowDisplayCount;
	public int colDisplayCount;
	public float timesSquareFeedHeight;
	private ArrayList messageMasterList;
	/// <summary>
	/// Position in messageMasterList of the next entry to load.
	/// </summary>
	private int messageMasterListIndex;
	public float feedIcon1XPos;
	public float feedIcon2XPos;
	public float feedIconGroupLeftXPos;
	public float feedIconGroupRightXPos;
	public float feedIconGroupYPos;
	public float feedIconGroupWidth;
	public float feedIconGroupHeight;
	public float feedIconVertBuffer;
	public float feedIconHBuffer;
	public float feedIconYPos;
	public float feedIconWidth = 28;
	public float feedIconHeight = 28;
	public float flagWidth = 16;
	public float flagHeight = 11;
	public float flagXPos;
	public float flagYPos;
	public float feedTypeIconWidth = 48;
	public float feedTypeIconHeight = btnHeight;
	public float feedTypeIconXPos;
	public float feedTypeIconYPos;
	public int maxFeedLength;
	private GUIStyle activityFeedLoadingStyle;
	private GUIStyle feedTitleMessageStyle;
	private bool isFeedRunning;
	private bool isFeedLoaded;
	/// <summary>
	/// Bumped on every show and remove; pending scroll-loop timers carrying an older value do
	/// nothing.
	/// </summary>
	private int moveEventsGeneration;
	private List<Hashtable> feedMessages = new List<Hashtable>();
	/// <summary>
	/// User ids already in the feed, used to turn away repeats until the panel is removed.
	/// </summary>
	private List<int> messageMasterAddedList = new List<int>();
	#endregion


	public void Awake() {
		singleton = this;
	}


	// Use this for initialization
	public void Start () {
		group1Width = CameraManager.ScreenWidth;
		group1Height = btnHeight;
		feedWidth = group1Width;
		group2Width = feedWidth;
		group2Height = group1Height;
		feedIconHBuffer = 20;
		// Splits the width minus both side buffers into equal columns, e.g. (800 - 40) / 4 = 190
		// for an 800 px screen and 4 columns; colDisplayCount must be above zero.
		feedGroupObjWidth = (group2Width - (feedIconHBuffer * 2)) / colDisplayCount;
		// Centers the avatar vertically in a button-high row: (40 - 28) / 2 = 6.
		feedIconVertBuffer = (btnHeight - feedIconHeight) / 2;

		activityFeedLoadingStyle = GUISkinRef.FindStyle("txt-activityfeed-loading");
		feedTitleMessageStyle = GUISkinRef.FindStyle("txt-feedTitle"); 
	}

	void Update() {
		if(feedMessages.Count > 0 && isFeedAnimating) {
			// Scaled by frame time so the scroll speed does not depend on frame rate.
			feedGroupAnimYBuffer += feedGroupAnimDelta * Time.deltaTime;
		}
	}

	public override void FixedUpdate() {
		base.FixedUpdate();
	}

	public static void LoadInitialMessageList( ArrayList messages, bool keep_loading ) {
		PelranoLog.Ben("LOAD LoadInitialMessageList - INDEX AT = " + singleton.messageMasterListIndex );

		// Once loaded, the passed list is ignored and the call only continues the drip-feed.
		if(singleton.isFeedLoaded) {
			if (keep_loading) LoadSingleMessage(); 
			PelranoLog.Ben("LOAD LoadInitialMessageList - FEED IS LOADED! - BAILLL" );
			return;
		}

		singleton.isFeedRunning = true;
		singleton.messageMasterList = messages;

		// Loads from the saved index up to messageDisplayCount + 10 entries, e.g. indices 0 to 17
		// for a display count of 8. The index is left on the last loaded entry, so the next
		// LoadSingleMessage resubmits it and the user-id check turns it away.
		for (int i = singleton.messageMasterListIndex; i < Math.Min(singleton.messageMasterList.Count, singleton.messageDisplayCount + 10); i++) {
			singleton.LoadMessageAndAddToFeed((Hashtable) singleton.messageMasterList[i]);
			singleton.messageMasterListIndex = i;
		}
		singleton.isFeedLoaded = true;

		if (keep_loading) LoadSingleMessage(); 
	}

	/// <summary>
	/// Adds one message and reschedules itself 0.3 s later until the list runs out. It then clears
	/// isFeedLoaded, so the next LoadInitialMessageList takes a new list from the saved index.
	/// While culling it retries every 0.2 s without advancing, and it stops once isFeedRunning is
	/// cleared.
	/// </summary>
	public static void LoadSingleMessage() {
		if(!singleton.isFeedRunning) { return; }
		if(!singleton.isFeedCulling) {
			if(singleton.messageMasterListIndex < singleton.messageMasterList.Count) {
				singleton.LoadMessageAndAddToFeed((Hashtable) singleton.messageMasterList[singleton.messageMasterListIndex]);
				singleton.messageMasterListIndex++;
				TimingManager.setTimeout( 0.3f, delegate() {
					LoadSingleMessage();
				});
			} else {
				PelranoLog.Ben("LOAD LoadInitialMessageList - OUT OF MESSAGES!" );
				singleton.isFeedLoaded = false;
			}
		} else {
			PelranoLog.Ben("FEED CULLING - DONT LOAD SINGLE MESSAGE!!" );
			TimingManager.setTimeout( 0.2f, delegate() {
				LoadSingleMessage();
			});
		}
	}

	public static void ShowFeedPanel() {
		singleton._ShowFeedPanel();
	}
	
	public void _ShowFeedPanel() {
		// A true result from JSEval skips the whole show.
		if(ClientSettingsDataManager.JSEval("_ShowFeedPanel")) {
			return;
		}
		
		group1Width = CameraManager.ScreenWidth;
		group1Height = btnHeight;
		feedWidth = group1Width;
		group2Width = feedWidth;
		group2Height = group1Height;
		feedGroupObjWidth = (group2Width - (feedIconHBuffer * 2)) / colDisplayCount;
		feedIconVertBuffer = (btnHeight - feedIconHeight) / 2;

		PelranoLog.Ben("FEED - START");
		// Starts transparent and fades in over a second; _DrawFeedPanel applies the alpha through
		// GUI.color.
		feedPanelFader.alpha = 0;
		feedPanelFader.fadeInTime = 1;
		
		GUIMasterManager.Render += new RenderDelegate(DrawFeedPanel);
		
		// Invalidates any scroll loop left from an earlier show, so only the one started here
		// runs.
		moveEventsGeneration++;
		MoveEventsUpwardsAfter(0.5f);
	}
	
	public static void RemoveFeedPanel() {
		singleton._RemoveFeedPanel();
	}
	
	public void _RemoveFeedPanel() {
		PelranoLog.Ben("FEED - STOP");
		// Stops the scroll loop at once, although drawing continues through the fade-out.
		moveEventsGeneration++;
		feedPanelFader.alpha = 1;
		feedPanelFader.fadeOutTime = 1;
		
		// The two-second wait outlasts the one-second fade before the callback is unhooked and the
		// textures are destroyed.
		TimingManager.setTimeout( 2, delegate() {
			PelranoLog.Ben("REMOVE - FEED");
			PelranoLog.Ben("REMOVE - FEED");
			PelranoLog.Ben("REMOVE - FEED");
			GUIMasterManager.Render -= new RenderDelegate(DrawFeedPanel);
			FeedPanelDestroyed();
			isFeedRunning = false;
			isFeedLoaded = false;
			messageMasterListIndex = 0;
			foreach (Hashtable feedMessage in feedMessages) {
				if (feedMessage["Image"] != null) { Destroy((Texture2D)feedMessage["Image"]); }
				if (feedMessage["AvatarImg"] != null) { Destroy((Texture2D)feedMessage["AvatarImg"]); }
			}
			// Moves the threshold past every id issued, so avatar downloads still in flight are
			// discarded.
			topFeedID = masterFeedID + 1;
			feedMessages.Clear();
			// Clearing the id list lets the same users appear again on the next show.
			messageMasterAddedList.Clear();
		});
	}
	
	/// <summary>
	/// Self-rescheduling loop; it only switches animation on, and DrawFeedEvents switches it off
	/// after a row scrolls out.
	/// </summary>
	private void MoveEventsUpwards() {
		if(!isFeedCulling) {
			if(feedMessages.Count > messageDisplayCount) {
				isFeedAnimating = true;
			}
			
			MoveEventsUpwardsAfter(messageHoldInterval);
		} else {
			PelranoLog.Ben("FEED CULLING - DONT START MOVING EVENTS UPWARDS!!" );
			MoveEventsUpwardsAfter(0.1f);
		}
	}
	
	// Runs MoveEventsUpwards after the delay, unless the panel was shown or removed in between.
	private void MoveEventsUpwardsAfter(float seconds) {
		int generation = moveEventsGeneration;
		TimingManager.setTimeout(seconds, delegate() {
			if (generation == moveEventsGeneration) MoveEventsUpwards();
		});
	}
	
	public void LoadMessageAndAddToFeed( Hashtable messageToAdd ) {
		if (messageToAdd == null) {
			log.Warning("Aborting. Got null message.");
			return;
		}

		if (!messageToAdd.ContainsKey("userid")) {
			return;
		}

		// A user id is recorded before the type check below, so a message with no type still
		// blocks later messages from that user.
		if (messageMasterAddedList.Contains((int)messageToAdd["userid"])) {
			return;
		}

		messageMasterAddedList.Add((int)messageToAdd["userid"]);
		
		// SANITIZE MSG
		Hashtable message = messageToAdd;
		// Guarantees these keys exist so the casts and null checks below work on every message.
		if(!message.ContainsKey("AvatarImg")) { message.Add("AvatarImg", null); }
		if(!message.ContainsKey("Image")) { message.Add("Image", null); }
		if(!message.ContainsKey("CountryFlag")) { message.Add("CountryFlag", null); }
		if(!message.ContainsKey("FeedTxt")) { message.Add("FeedTxt", null); }
		if(!message.ContainsKey("type")) { message.Add("type", null); }
		
		string type = (string)message["type"];
		// Typeless messages are dropped here without consuming a feed id.
		if(type == null) { return; }
		
		masterFeedID++;
		int my_top_feed_id = masterFeedID;
		// Any incoming MyFeedID is overwritten with the newly issued id.
		if(!message.ContainsKey("MyFeedID")) { message.Add("MyFeedID", my_top_feed_id); } else { message["MyFeedID"] = my_top_feed_id; }
		
		// FEED TEXT
		if(message["FeedTxt"] == null) {
			if(!message.ContainsKey("nickname")) { message.Add("nickname", null); }
			if(!message.ContainsKey("content")) { message.Add("content", null); }
			
			// IndexOf("sim") != 0 means the type does not start with "sim", so such types never
			// get nickname-content text.
			if((string)message["nickname"] != null
			   && (string)message["content"] != null
			   && ((string)message["type"]).IndexOf("sim") != 0
			   )
			{
				message["FeedTxt"] = (string)message["nickname"] + " - " + (string)message["content"];	
			}
		}
		
		//	FLAG
		if(message["CountryFlag"] == null) {
			if(!message.ContainsKey("countrycode")) { message.Add("countrycode", null); }
			string countryCode = (string)message["countrycode"];
			
			if(countryCode != null && countryCode.Length > 0) {
				// The codes "us" and "um" get no flag here, so drawing falls back to the default
				// flag image.
				if(countryCode.ToLower() != "us" && countryCode.ToLower() != "um") {
					message["CountryFlag"] = ResourceTextures.GetTexture("flags/" + countryCode.ToLower());
				}
			}
		}
		
		//	AVATAR IMG
		if(message["AvatarImg"] == null) {
			if(!message.ContainsKey("avatar")) { message.Add("avatar", null); }
			string avatarURL = (string)message["avatar"];
			
			if(avatarURL != null && avatarURL.Length > 0) {
				try {
					HTTP.Request avatarRequest = new HTTP.Request("get", avatarURL);
					// The callback keeps this message's feed id and drops the response if the
					// message has since been culled or the panel removed.
					avatarRequest.Send((HTTP.Request request) => {

						if (my_top_feed_id < topFeedID) {
							log.Trace("Feed message avatar error. Top feed is old.");
							return;
						}
						if (message == null) {
							log.Trace("Feed message avatar error. Message is null.");
							return;
						}
						if (!message.ContainsKey("AvatarImg")) {
							log.Trace("Feed message avatar error. AvatarImg is gone.");
							return;
						}
						
						if(NetworkManager.Singleton.NetworkError(request, false)) {
							PelranoLog.Ben("FEED - NET ERROR - ADD MESSAGE TO ARRAY COUNT = " + feedMessages.Count);
						} else {
							// The initial size is only a placeholder; LoadImage resizes the
							// texture to the decoded image.
							Texture2D img = new Texture2D((int)feedIconWidth, (int)feedIconHeight);
							img.LoadImage(request.response.bytes);
							message["AvatarImg"] = img;
						}
						
					});
				} catch { }
			}
		}
		
		PelranoLog.Ben("ADD MESSAGE # = " + (int)message["MyFeedID"]);
		// Added before the avatar arrives; the default avatar is drawn until then.
		feedMessages.Add(message);
	}
	
	public static void DrawFeedPanel() {
		singleton._DrawFeedPanel();
	}
	
	private void _DrawFeedPanel() {
		if(ClientSettingsDataManager.JSEval("_DrawFeedPanel")) {
			return;
		}
		GUI.skin = GUISkinRef;
		GUI.color = new Color(1, 1, 1, feedPanelFader.alpha);
		// Height of all rows plus a 25 px margin, e.g. 60 * 2 + 25 = 145.
		timesSquareFeedHeight = feedGroupObjHeight * rowDisplayCount + 25;
		group1Height = timesSquareFeedHeight;
		group1Width = CameraManager.ScreenWidth;
		group1XOrigin = CameraManager.ScreenLeft;
		// Anchors the block so its bottom edge sits on the screen's bottom edge.
		group1YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - timesSquareFeedHeight;
		GUI.Label(new Rect(group1XOrigin, group1YOrigin - 40, group1Width, 40), "People across the globe following Big Blu as she roams around the world", feedTitleMessageStyle);
		GUI.BeginGroup(new Rect(group1XOrigin, group1YOrigin, group1Width, group1Height));
		GUI.DrawTexture(new Rect(bgImgXPos, bgImgYPos, group1Width, group1Height), (Texture)bgImg);
		GUI.EndGroup();
		
		DrawFeedEvents();
	}
	
	private void DrawFeedEvents() {
		// The threshold equals one row pitch, the same step used between rows below. Once the
		// first row has fully scrolled out, its messages are removed and the offset reset, so the
		// next row lands where the first row was.
		if(feedGroupAnimYBuffer > feedGroupObjHeight + 25) {
			isFeedAnimating = false;
			isFeedCulling = true;
			feedGroupAnimYBuffer = 0;
			for (int i = 0; i < colDisplayCount; i++) {
				// At least colDisplayCount messages are kept, so the removal can fall short of a
				// full row.
				if(feedMessages.Count > colDisplayCount) {
					Hashtable messageToRemove = (Hashtable)feedMessages[0];
					messageToRemove["CountryFlag"] = null;
					if(messageToRemove["Image"] != null) {
						Texture2D img = (Texture2D)messageToRemove["Image"];
						Destroy(img);
					}
					if(messageToRemove["AvatarImg"] != null) {
						Texture2D avatar = (Texture2D)messageToRemove["AvatarImg"];
						Destroy(avatar);
					}
					// Marks this id and everything before it as gone for pending avatar callbacks.
					topFeedID = (int)messageToRemove["MyFeedID"] + 1;
					feedMessages.RemoveAt(0);
				} else {
					PelranoLog.Ben("DESTROY MESSAGE FAILED!!!!");
					PelranoLog.Ben("DESTROY MESSAGE FAILED!!!!");
					PelranoLog.Ben("DESTROY MESSAGE FAILED!!!!");
				}
			}
			
			isFeedCulling = false;			
		}
		
		group2Width = group1Width;
		group2Height = group1Height;
		feedTypeIconXPos = group2XOrigin + group2Width - feedTypeIconWidth;
		group2XOrigin = group1XOrigin;
		group2YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group2Height + group2VerticalModifier;
		float feedIconLeftXPos = (feedGroupObjWidth / 2) - (feedIconWidth / 2);
		float feedIconTopYPos = 0;
		int columnI = 1;
		int rowI = 1;

		GUI.BeginGroup(new Rect(group2XOrigin, group2YOrigin, group2Width, group2Height));
		{
			if(feedMessages.Count > 0) {
				// Draws the visible messages plus one extra row that scrolls in from below.
				for (int i = 0; i < Math.Min(feedMessages.Count, messageDisplayCount + colDisplayCount); i++) {
					if(rowI > rowDisplayCount + 2) { continue; }
					
					Hashtable messageToCheck = feedMessages[i];
					// Wraps to the next row, moving down one row pitch and back to the first
					// column.
					if(columnI > colDisplayCount) {
						columnI = 1;
						rowI++;
						feedIconTopYPos += feedGroupObjHeight + 25;
						feedIconLeftXPos = (feedGroupObjWidth / 2) - (feedIconWidth / 2);
					}
					
					// Subtracting the scroll offset moves every cell up together while animating.
					GUI.BeginGroup(new Rect(feedIconLeftXPos,feedIconTopYPos - feedGroupAnimYBuffer,feedGroupObjWidth,feedGroupObjHeight));
					
					// TIP!
					string feedEventTxtStyle = "txt-activityfeed";
					GUIStyle toolTipRef = GUI.skin.FindStyle(feedEventTxtStyle);
					if(toolTipRef == null) { toolTipRef = GUI.skin.FindStyle(feedEventTxtStyle); }
					
					// AVATAR IMAGE
					feedIcon1XPos = feedIconHBuffer;
					feedIconYPos = 0;
					
					// Tucks the flag over the avatar's lower right corner, e.g. x = 20 + 28 - 16 +
					// 1 = 33 and y = 0 + 28 - 11 + 5 = 22.
					flagXPos = feedIcon1XPos + feedIconWidth - flagWidth + 1;
					flagYPos = feedIconYPos + feedIconHeight - flagHeight + 5;
					
					GUI.DrawTexture(new Rect(feedIcon1XPos,
					                         feedIconYPos,
					                         feedIconWidth,
					                         feedIconHeight),
					                (Texture)(((Texture2D)messageToCheck["AvatarImg"] != null)?(Texture2D)messageToCheck["AvatarImg"]:GUIMasterManager.singleton.defaultAvatar));
					
					GUI.DrawTexture(new Rect(flagXPos,
					                         flagYPos,
					                         flagWidth,
					                         flagHeight),
					                (Texture)(((Texture2D)messageToCheck["CountryFlag"] != null)?(Texture2D)messageToCheck["CountryFlag"]:GUIMasterManager.singleton.defaultFlagImage));
					
					// Nickname label sits directly under the avatar at the avatar's width.
					GUI.Label(new Rect( feedIcon1XPos,
					                   feedIconYPos + feedIconHeight,
					                   feedIconWidth,
					                   15),
					          ((string)messageToCheck["nickname"] != null)?(string)messageToCheck["nickname"]:string.Empty,
					          "txt-tooltip-front");
					
					GUI.EndGroup();
					
					columnI++;
					feedIconLeftXPos += feedGroupObjWidth;
				}
			} else {
				// With no messages, an empty label in the loading style fills the space.
				feedTypeIconXPos = group2Width - feedTypeIconWidth;
				feedWidth = group2Width - feedTypeIconXPos;
				feedXPos = feedIconHBuffer;
				string feedString = string.Empty;
				GUI.Label(new Rect(feedXPos,feedYPos,feedWidth,feedHeight), feedString, activityFeedLoadingStyle);
			}
		}
		GUI.EndGroup();
		// Called after the group closes and given the group's rectangle, so the tooltip is drawn
		// outside the group's clipping area.
		GUIMasterManager.DrawTooltipAfterGroup(group2XOrigin, group2YOrigin, group2Width, group2Height);
	}
}

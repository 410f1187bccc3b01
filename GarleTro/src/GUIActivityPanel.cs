/*
 * Runs a bottom-of-screen activity feed. It pulls messages from stock events, from named feeds and
 * from a system feed on repeating timers, gives each Hashtable message its display keys, and draws
 * the messages with Unity's immediate-mode GUI. Start sizes the panels and starts four timer
 * loops, and each loop reschedules itself through TimingManager.setTimeout. Every source passes
 * its message to AddNewMessageToMultiLineFeed, which builds the text, the time label and the flag,
 * then appends the message to feedMessages and starts avatar and image downloads; those downloads
 * compare MyFeedID with topFeedID so they can drop results for rows already gone. When the list
 * holds more messages than it shows, MoveEventsUpwards sets isFeedAnimating, FixedUpdate grows a
 * vertical offset, and DrawFeed drops the top message after one row height of scrolling. On the
 * app, outside Times Square, a side panel shows either a connection icon or the fish population,
 * depending on UpdateConnectionState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GUIActivityPanel : GUIManagerBase
{
    /// <summary>
    /// Set in Awake. DrawActivityPanel and UpdateConnectionState are static and dereference it, so
    /// they need an instance that has already woken.
    /// </summary>
    public static GUIActivityPanel singleton;
    public GUISkin GUISkinRef;

    // varaibles unique to Times Square
    public float tsMessageHoldInterval = 3f;
    /// <summary>
    /// Used in place of tsMessageHoldInterval when not in Times Square; Start copies the chosen
    /// value into messageHoldInterval.
    /// </summary>
    public float appMessageHoldInterval = 5f;
    public float stockEventInterval = 5f;
    /// <summary>
    /// Seconds between system events shown. The restart interval below is the longer wait used once
    /// the index has walked past the last filtered event.
    /// </summary>
    public float systemEventInterval = 30f;
    public float systemEventRestartLoopInterval = 300f;
    /// <summary>
    /// Period of both CheckForNewMessages and MoveEventsUpwards, so new messages arrive and
    /// scrolling starts at the same pace.
    /// </summary>
    private float messageHoldInterval;
    /// <summary>
    /// Position in the filtered system event list, not in the raw feed; GetSystemEvent resets it to
    /// 0 when it reaches the list's count.
    /// </summary>
    private int systemEventIndex = 0;
    public Texture2D bgImg;
    public float bgImgXPos;
    public float bgImgYPos;
    public float group1HorizontalModifier;
    public float group1VerticalModifier;
    private float group1Width;
    /// <summary>
    /// The static initializers below copy this value once, when the type initializes, so changing
    /// btnHeight later does not move bottomRowYPos, feedHeight, connectionHeight or fishPopHeight.
    /// </summary>
    public static float btnHeight = 40;
    public static float bottomRowYPos = btnHeight;
    private float group1Height;
    public float group1XOrigin;
    public float group1YOrigin;
    public float feedTimeTxtWidth = 75;
    public float feedTimeTxtHeight = btnHeight;
    private float feedWidth;
    public float feedXPos;
    public float feedYPos;
    public float feedTimeTxtXPos;
    public float feedTimeTxtYPos;
    public float group2HorizontalModifier;
    public float group2VerticalModifier;
    private float group2Width;
    private float group2Height;
    public float group2XOrigin;
    public float group2YOrigin;
    public float buttonXPos;
    public float buttonWidth;
    /// <summary>
    /// Set by MoveEventsUpwards when more messages are stored than displayed, and cleared by
    /// DrawFeed once the rows have moved up by one row height.
    /// </summary>
    public bool isFeedAnimating;
    /// <summary>
    /// Height of one feed row. On the app, _DrawActivityPanel overwrites it with btnHeight every
    /// frame, so only Times Square uses the inspector value.
    /// </summary>
    public float feedGroupObjHeight;
    /// <summary>
    /// Pixels every row is shifted upward during a scroll. It grows by feedGroupAnimDelta per fixed
    /// step and returns to 0 when DrawFeed completes the scroll.
    /// </summary>
    public float feedGroupAnimYBuffer;
    public float feedGroupAnimDelta;
    public int messageDisplayCount;                                     // toggled in start:  feedMessageTimesSquareMaxCount for TimesSquare, feedMessageAppMaxCount for app.
    public int feedMessageTimesSquareMaxCount;
    public int feedMessageAppMaxCount;
    public static List<Texture2D> fakeAvatarList = new List<Texture2D>();
    public float timesSquareFeedHeight;
    /// <summary>
    /// Index 0 is the top visible row and new messages are appended at the end, so the feed reads
    /// oldest to newest going down.
    /// </summary>
    private List<Hashtable> feedMessages = new List<Hashtable>();
    private Texture2D currentMessageTypeIcon;
    public Texture2D systemMessageTypeIcon;
    public Texture2D personalMessageTypeIcon;
    public Texture2D publicMessageTypeIcon;
    public float feedIconWidth = 28;
    public float feedIconHeight = 28;
    public float feedIcon1XPos;
    public float iconBufferHorizontal = 5f;
    public float feedIcon2XPos;
    public float feedIconGroupLeftXPos;
    public float feedIconGroupRightXPos;
    public float feedIconGroupYPos;
    public float feedIconGroupWidth;
    public float feedIconGroupHeight;
    public float feedIconVertBuffer;
    public float feedIconHBuffer;
    public float feedIconYPos;
    public float flagWidth = 16;
    public float flagHeight = 11;
    public float flagXPos;
    public float flagYPos;
    public float feedTypeIconWidth = 48;
    public float feedTypeIconHeight = btnHeight;
    public float feedTypeIconXPos;
    public float feedTypeIconYPos;
    /// <summary>
    /// Times Square truncation length. The Substring(0, maxFeedLength - 4) in
    /// AddNewMessageToMultiLineFeed needs it to be at least 4.
    /// </summary>
    public int maxFeedLength;
    public string buttonTooltip = string.Empty;
    /// <summary>
    /// Incremented for each message that gets past the null-type check, and stored in the message
    /// as MyFeedID.
    /// </summary>
    private static int masterFeedID = 0;
    /// <summary>
    /// MyFeedID of the current top row after the last removal. Download callbacks whose id is lower
    /// than this discard their result.
    /// </summary>
    private static int topFeedID = 0;

    // varaibles to display connection state on app and on Times Square
    public Texture2D connectionGood;
    public Texture2D connectionOK;
    public Texture2D connectionBad;
    private Texture2D currentConnectionStateImg;
    /// <summary>
    /// Only Bad changes the app panel to the connection icon; Good and OK both show the fish
    /// population.
    /// </summary>
    private ConnectionState connectionState;
    public float connectionWidth = 50;
    public float connectionXPos;
    public float connectionYPos;

    // NOT FINAL connection on / off image
    public Texture2D fishImg;
    private float fishImgWidth = 21f;
    private float fishImgHeight = 11f;
    public float fishImgXPos;
    public float fishImgYPos;
    private float fishPopWidth = 50;
    /// <summary>
    /// Static copies of btnHeight, fixed at type initialization.
    /// </summary>
    private static float feedHeight = btnHeight;
    private static float connectionHeight = btnHeight;
    private static float fishPopHeight = btnHeight;
    public string fishPopText;
    public float fishPopXPos;
    public float fishPopYPos;

    // group 3 is only for connection panel - on app
    public float group3HorizontalModifier = 5f;
    public float group3VerticalModifier;
    private float group3Width;
    private float group3Height;
    public float group3XOrigin;
    public float group3YOrigin;
   
    // NOT FINAL
    public static List<string> systemEventTypesAllowed = new List<string>();
    
    // tooltips
    GUIContent connectivityContent;

    // animations
    private GUIStyle activityFeedLoadingStyle;

    // logging
    private static Log log = Log.GetLog(typeof(GUIActivityPanel).FullName);

    // Start
    public void Awake()
    {
        // singleton pattern is used to work with serializeable GUIManager
        singleton = this;
    }
    /// <summary>
    /// Layout sizes come first, then the display count and hold interval are chosen by
    /// isTimesSquare. The timer loops start only after that, because every loop compares against
    /// messageDisplayCount or waits messageHoldInterval.
    /// </summary>
    public void Start()
    {
        group1Width = CameraManager.ScreenWidth / 2 + 5f;
        group1Height = btnHeight;
        // The feed width leaves room for the connection panel: with connectionWidth 50, the feed
        // gets half the screen plus 5, minus 50.
        feedWidth = group1Width - connectionWidth;
        group2Width = feedWidth;
        group2Height = group1Height;
        feedIconVertBuffer = (btnHeight - feedIconHeight) / 2;  // === 6, (40 - 28) / 2
        feedIconHBuffer = 8f;
        group3Width = connectionWidth;
        group3Height = group1Height;
        
        // connection start image
        currentConnectionStateImg = connectionGood;

        // set feed msg display count
        if (TimesSquareManager.isTimesSquare)
        {
            messageDisplayCount = feedMessageTimesSquareMaxCount;
        }
        else
        {
            messageDisplayCount = feedMessageAppMaxCount;
        }

        log.Debug("messageDisplayCount is " + messageDisplayCount);

        // messge hold intervals - diff for tt vs app
        if (TimesSquareManager.isTimesSquare)
        {
            messageHoldInterval = tsMessageHoldInterval;
        }
        else
        {
            messageHoldInterval = appMessageHoldInterval;
        }

        // Each of these three runs once now and then reschedules itself. GetSystemEvent below is
        // only scheduled, so the first system event appears after systemEventInterval.
        CheckForNewMessages();
        MoveEventsUpwards();
        GetStockMessage();

        TimingManager.setTimeout(systemEventInterval, GetSystemEvent);

        // anim
        activityFeedLoadingStyle = GUISkinRef.FindStyle("txt-activityfeed-loading");

        // tooltips connection
        connectivityContent = new GUIContent(string.Empty, "Connectivity");

        // memory tracking
        MemoryUsageLogging();
        // Removed again in OnDestroy, so the manager does not keep calling into a destroyed panel.
        MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
    }

    /// <summary>
    /// Reports the capacity and count of the three lists this panel fills, so growth of the static
    /// lists shows up in memory tracking.
    /// </summary>
    private void MemoryUsageLogging()
    {
        MemoryManager.TrackArray("GUIActivityPanel.systemEventTypesAllowed", systemEventTypesAllowed.Capacity, systemEventTypesAllowed.Count);
        MemoryManager.TrackArray("GUIActivityPanel.feedMessages", feedMessages.Capacity, feedMessages.Count);
        MemoryManager.TrackArray("GUIActivityPanel.fakeAvatarList", fakeAvatarList.Capacity, fakeAvatarList.Count);
    }

    private void OnDestroy()
    {
        MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
    }

    /// <summary>
    /// Tops the feed up each frame from the front of stockEvents, unless the fake event feed is
    /// blocked. The loop bound is recomputed every pass while both i and feedMessages.Count grow.
    /// With 4 slots and 1 message, two events are added this frame (count 1, then 2, then 3) and
    /// the gap closes on later frames.
    /// </summary>
    private void Update()
    {
        if (!TimesSquareManager.Instance.blockFakeEventFeed)
        {
            if (feedMessages.Count < messageDisplayCount)
            {
                if (TimesSquareManager.stockEvents != null && TimesSquareManager.stockEvents.Count > 0)
                {
                    for (int i = 0; i < (messageDisplayCount - feedMessages.Count); i++)
                    {
                        // Rechecked inside the loop because stockEvents can run out before the gap
                        // is filled.
                        if (TimesSquareManager.stockEvents.Count > 0)
                        {
                            AddNewMessageToMultiLineFeed((Hashtable)TimesSquareManager.stockEvents[0]);
                            TimesSquareManager.stockEvents.RemoveAt(0);
                        }
                    }
                }
            }
        }
    }

    // FixedUpdate is also called when updates are turned off in the state
    public override void FixedUpdate()
    {
        base.FixedUpdate();
        // The offset grows per fixed step, so scroll speed does not depend on frame rate. Nothing
        // moves while the feed is empty.
        if (feedMessages.Count > 0 && isFeedAnimating)
        {
            feedGroupAnimYBuffer = feedGroupAnimYBuffer + (feedGroupAnimDelta * 1f);
        }
    }

    /// <summary>
    /// Takes at most one message per call, the newest, from the end of the Sim feed first and only
    /// then from the Public feed. It returns whether a message was taken, so callers can poll it
    /// repeatedly.
    /// </summary>
    public bool GetFeedMessage()
    {
        Feed messages;

        // Sim messages
        messages = (Feed)SingletonBehaviour<FeedsManager>.Instance.feeds["Sim"];
        if (messages != null && messages.messages.Count > 0)
        {
            log.Trace("Got sim message.");
            AddNewMessageToMultiLineFeed(messages.messages[messages.messages.Count - 1]);
            // Removing after adding keeps the same message from being picked up again on the next
            // poll.
            messages.messages.RemoveAt(messages.messages.Count - 1);
            return true;
        }

        // Public messages
        messages = (Feed)SingletonBehaviour<FeedsManager>.Instance.feeds["Public"];
        if (messages != null && messages.messages.Count > 0)
        {
            log.Trace("Got public feed message.");
            AddNewMessageToMultiLineFeed(messages.messages[messages.messages.Count - 1]);
            messages.messages.RemoveAt(messages.messages.Count - 1);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the newest stock event first, so it lands at index 0, the top row, with older ones
    /// below it.
    /// </summary>
    public void InsertInitialFeedEvents()
    {
        PelranoLog.Ben("INITILIAZE FEED WITH STOCK EVENTS");
        if(TimesSquareManager.stockEvents != null)
        {
            if (TimesSquareManager.stockEvents.Count > 0)
            {
                AddNewMessageToMultiLineFeed((Hashtable)TimesSquareManager.stockEvents[TimesSquareManager.stockEvents.Count - 1]);
                // Adds up to the three newest stock events; nothing is removed from stockEvents here.
                if (TimesSquareManager.stockEvents.Count > 1)
                    AddNewMessageToMultiLineFeed((Hashtable)TimesSquareManager.stockEvents[TimesSquareManager.stockEvents.Count - 2]);
                if (TimesSquareManager.stockEvents.Count > 2)
                    AddNewMessageToMultiLineFeed((Hashtable)TimesSquareManager.stockEvents[TimesSquareManager.stockEvents.Count - 3]);
            }
        }
    }

    /// <summary>
    /// Unlike Update, which takes from the front, this takes the newest stock event from the end,
    /// one every stockEventInterval. It reschedules itself even when nothing was added or the feed
    /// is blocked.
    /// </summary>
    public void GetStockMessage()
    {
        if (TimesSquareManager.stockEvents != null)
        {
            if(TimesSquareManager.stockEvents.Count > 0 && !TimesSquareManager.Instance.blockFakeEventFeed)
            {
                AddNewMessageToMultiLineFeed((Hashtable)TimesSquareManager.stockEvents[TimesSquareManager.stockEvents.Count - 1]);
                TimesSquareManager.stockEvents.RemoveAt(TimesSquareManager.stockEvents.Count - 1);
            }
        }
        
        // The loop keeps running for the panel's lifetime; it has no stop condition.
        TimingManager.setTimeout(stockEventInterval, GetStockMessage);
    }

    /// <summary>
    /// Shows the system feed's allowed events one at a time in order, without removing them from
    /// the feed. Example with 3 events and a 30 s interval: events 0, 1 and 2 appear at 30, 60 and
    /// 90 s. At 120 s the index equals the count, so it resets and waits 300 s, and event 0 returns
    /// at 420 s.
    /// </summary>
    public void GetSystemEvent()
    {
        Feed systemFeed = (Feed)SingletonBehaviour<FeedsManager>.Instance.feeds["System"];
        if (systemFeed != null)
        {
            List<Hashtable> events = systemFeed.messages;

            // only get events that app / TS is interested in
            if (systemEventTypesAllowed.Count > 0)
            {
                // FindAll builds a new list, so systemFeed.messages itself is left unchanged.
                // Messages without a type are filtered out.
                events = events.FindAll(delegate(Hashtable message) {
                    // remove any system messages that arent in systemEventTypesAllowed
                    return message["type"] != null && systemEventTypesAllowed.Contains((string)message["type"]);
                });
            }

            // if any events pass the system event FILTER
            if (events.Count > 0)
            {
                // if we reach the end of the array, reset to begining of array
                if (systemEventIndex >= events.Count)
                {
                    systemEventIndex = 0;
                    // Returning here skips the normal reschedule at the end, so only the longer
                    // restart wait is queued.
                    TimingManager.setTimeout(systemEventRestartLoopInterval, GetSystemEvent);
                    return;
                }

                // add the recent event to the feed
                AddNewMessageToMultiLineFeed(events[systemEventIndex]);
                systemEventIndex++;
            }
        }
        TimingManager.setTimeout(systemEventInterval, GetSystemEvent);
    }

    // format date - dont want to set current time because time is being pulled from metadata 
    private string ParseDate(string event_utc_date_time)
    {
        DateTime dt = System.DateTime.Parse(event_utc_date_time);
        DateTime localTime = dt.ToLocalTime();
        string _local_time_date_Txt = localTime.ToString("MM/dd/yyyy");
        // The invariant culture keeps the "hh:mm:ss tt" layout fixed, so the fixed Substring
        // offsets below pick out hour, minute and designator.
        string _local_stamp = localTime.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);

        string _parsedActivityTime = string.Empty;
        int _mntMSGEventID = Convert.ToInt16(_local_time_date_Txt.Substring(0, 2));
        int _dtMSGEventID = Convert.ToInt16(_local_time_date_Txt.Substring(3, 2));
        int _hrMSGEventID = Convert.ToInt16(_local_stamp.Substring(0, 2));
        int _miMSGEventID = Convert.ToInt16(_local_stamp.Substring(3, 2));
        // Offset 9 relies on the two-character AM/PM designator of the invariant culture.
        string _AMPM_MSGEventID = _local_stamp.Substring(9, 2);

        // The current time comes from NetworkManager rather than the local clock, matching the
        // comment above the method.
        DateTime userTime = NetworkManager.Singleton.currentTime.ToLocalTime();
        string _us_time1 = userTime.ToString("hh:mm:ss tt", CultureInfo.InvariantCulture);
        string _us_time2 = userTime.ToString("MM/dd/yyyy");
        int _mnt = Convert.ToInt16(_us_time2.Substring(0, 2));
        int _dt = Convert.ToInt16(_us_time2.Substring(3, 2));
        int _hr = Convert.ToInt16(_us_time1.Substring(0, 2));
        int _mi = Convert.ToInt16(_us_time1.Substring(3, 2));
        string _tod_us = _us_time1.Substring(9, 2);

        if (_mnt == _mntMSGEventID)
        {
            if (_dt == _dtMSGEventID)
            {
                if (_tod_us.Equals(_AMPM_MSGEventID))
                {
                    if(_hr == _hrMSGEventID)
                    {
                        // Same hour: plain minute difference, e.g. event 3:12, now 3:40 gives "28
                        // min".
                        _parsedActivityTime = (_mi - _miMSGEventID).ToString() + " min";
                    }
                    else
                    {
                        if((_hr - _hrMSGEventID) == 1 && _miMSGEventID > _mi)
                        {
                            // Next hour with the minute wrapping: event 3:50, now 4:10 gives (60 -
                            // 50) + 10 = "20 min".
                            _parsedActivityTime = ((60 - _miMSGEventID) + _mi).ToString() + " min";
                        }
                        else
                        {
                            if (_hrMSGEventID.Equals(12))
                            {
                                // An event hour of 12 is treated as zero, so the label is the
                                // current hour: event 12:30 PM, now 2:10 PM gives "2 hr".
                                _parsedActivityTime = _hr.ToString() + " hr";
                            }
                            else
                            {
                                _parsedActivityTime = (_hr - _hrMSGEventID).ToString() + " hr";
                            }
                        }
                    }
                    
                }
                else
                {
                    // The event and now fall in different halves of the day. Event 11 AM, now 1 PM
                    // gives ((1 % 12) + 12) - (11 % 12) = 13 - 11 = "2 hr".
                    _parsedActivityTime = (((_hr % 12) + 12) - (_hrMSGEventID % 12)).ToString() + " hr";
                }
            }
            else
            {
                // On another day or month, the label is the MonthType name for the event's month
                // number followed by its day.
                MonthType _dispMessageMonth = (MonthType)_mntMSGEventID;
                _parsedActivityTime = _dispMessageMonth.ToString() + " " + _dtMSGEventID;
            }
        }
        else
        {
            MonthType _dispMessageMonth = (MonthType)_mntMSGEventID;
            _parsedActivityTime = _dispMessageMonth.ToString() + " " + _dtMSGEventID;
        }

        return _parsedActivityTime;
    }

    /// <summary>
    /// One fetch is unconditional, so one new message enters per hold interval. The padding loop
    /// then fills empty slots, with the same shrinking bound as Update because feedMessages.Count
    /// grows inside it.
    /// </summary>
    private void CheckForNewMessages()
    {
        GetFeedMessage();

        // pad initial messages on the display - get until we have enough messages to fill initil feed
        for (int i = 0; i < messageDisplayCount - feedMessages.Count; i++)
        {
            GetFeedMessage();
        }

        // top down check
        TimingManager.setTimeout(messageHoldInterval, CheckForNewMessages);
    }

    // each environment has diff message hold interval
    private void MoveEventsUpwards()
    {
        // start isFeedAnimating bool if greater threshold than messages showing
        if (feedMessages.Count > messageDisplayCount)
        {
            isFeedAnimating = true;
        }

        TimingManager.setTimeout(messageHoldInterval, MoveEventsUpwards);
    }

    #region NEW

    /// <summary>
    /// Destroys the downloaded Image and AvatarImg textures and removes their keys before dropping
    /// the entry. The pending avatar callback and LoadImage check for those keys and stop when they
    /// are gone. CountryFlag is only cleared, not destroyed.
    /// </summary>
    private void RemoveFromFeed(int index)
    {
        Hashtable remove_me = feedMessages[index];
        remove_me["CountryFlag"] = null;
        if (remove_me["Image"] != null)
        {
            Texture2D image = (Texture2D)remove_me["Image"];
            UnityEngine.Object.Destroy(image);
        }
        remove_me.Remove("Image");
        if (remove_me["AvatarImg"] != null)
        {
            Texture2D avatar_img = (Texture2D)remove_me["AvatarImg"];
            UnityEngine.Object.Destroy(avatar_img);
        }
        remove_me.Remove("AvatarImg");
        feedMessages.RemoveAt(index);
    }

    /// <summary>
    /// Prepares the given Hashtable in place and appends it, so the caller's table is the one drawn
    /// and later modified by downloads. A message with a null type is discarded, and so is a
    /// user_generated message while blockNonTSPublicFeed is set. Derived keys (TypeImg,
    /// TimeSinceTxt, FeedTxt, CountryFlag, AvatarImg, FeedOwnerUserId, Image) are filled only when
    /// still null, so values already present are kept.
    /// </summary>
    public void AddNewMessageToMultiLineFeed(Hashtable messageToAdd)
    {     
        if (messageToAdd == null)
        {
            log.Warning("Aborting. Got null message.");
            return;
        }

        // remove node level if greater than 3 over
        if (feedMessages.Count > (messageDisplayCount + 3))
        {
            int expired_message_index = messageDisplayCount + 3;
            RemoveFromFeed(expired_message_index);
        }

        // All Messages
        Hashtable _newMessage = messageToAdd;

        // make sure these keys exist up front
        if (!_newMessage.ContainsKey("TypeImg"))
        {
            _newMessage.Add("TypeImg", null);
        }
        if (!_newMessage.ContainsKey("AvatarImg"))
        {
            _newMessage.Add("AvatarImg", null);
        }
        if (!_newMessage.ContainsKey("FeedOwnerUserId"))
        {
            _newMessage.Add("FeedOwnerUserId", null);
        }
        if (!_newMessage.ContainsKey("Image"))
        {
            _newMessage.Add("Image", null);
        }
        if (!_newMessage.ContainsKey("TimeSinceTxt"))
        {
            _newMessage.Add("TimeSinceTxt", null);
        }
        if (!_newMessage.ContainsKey("CountryFlag"))
        {
            _newMessage.Add("CountryFlag", null);
        }
        if (!_newMessage.ContainsKey("FeedTxt"))
        {
            _newMessage.Add("FeedTxt", null);
        }
        if (!_newMessage.ContainsKey("type"))
        {
            _newMessage.Add("type", null);
        }

        // Returns before masterFeedID advances, so a message without a type uses no id and is
        // never appended.
        string type = (string)_newMessage["type"];
        if(type == null)
        {
            return;
        }

        // assign feed id
        masterFeedID++;
        int my_top_feed_id = masterFeedID;
        if (!_newMessage.ContainsKey("MyFeedID"))
        {
            _newMessage.Add("MyFeedID", my_top_feed_id);
        }
        else
        {
            _newMessage["MyFeedID"] = my_top_feed_id;
        }

        // Only system and the default branch set a type icon. For whale_migration, sim and
        // unblocked user_generated, TypeImg stays as given, and when it is null DrawFeed falls
        // back to systemMessageTypeIcon.
        switch (type)
        {
            case "system":
                if (_newMessage["TypeImg"] == null)
                {
                    _newMessage["TypeImg"] = systemMessageTypeIcon;
                }
                break;
            case "whale_migration":
                break;
            case "user_generated":
                if(TimesSquareManager.Instance.blockNonTSPublicFeed == true)
                {
                    PelranoLog.Ben("BLOCK REGULAR EVENT FOR TIMES SQUARE");
                    // The table has already gained the default keys, but it is not appended.
                    _newMessage = null;
                    return;
                }
                break;
            case "sim":
                PelranoLog.Ben("SIM EVENT FEED MESSAGE RECEIVED!!!");
                break;
            default:
                if (_newMessage["TypeImg"] == null)
                {
                    _newMessage["TypeImg"] = publicMessageTypeIcon;
                }
                break;
        }

        // Computed once from createdAt and never refreshed afterwards, so the label shows the age
        // at the moment of insertion.
        if (_newMessage["TimeSinceTxt"] == null)
        {
            // Parse the time using the timezone of the user's computer and the server
            if (!_newMessage.ContainsKey("createdAt"))
            {
                _newMessage.Add("createdAt", null);
            }
            string value = (string)_newMessage["createdAt"];
            if (value != null)
            {
                _newMessage["TimeSinceTxt"] = ParseDate(value);
            }
        }

        // FeedTxt determines the string to feed for each message
        if (_newMessage["FeedTxt"] == null)
        {
            if (!_newMessage.ContainsKey("nickname"))
            {
                _newMessage.Add("nickname", null);
            }
            if (!_newMessage.ContainsKey("content"))
            {
                _newMessage.Add("content", null);
            }
            // IndexOf("sim") != 0 means any type starting with "sim", such as sim_arrived, shows
            // content alone, while other types show "nickname - content" when both exist.
            if((string)_newMessage["nickname"] != null && (string)_newMessage["content"] != null && ((string)_newMessage["type"]).IndexOf("sim") != 0)
            {
                _newMessage["FeedTxt"] = (string)_newMessage["nickname"] + " - " + (string)_newMessage["content"];
            }
            else if ((string)_newMessage["content"] != null)
            {
                _newMessage["FeedTxt"] = (string)_newMessage["content"];
            }

            // trim for the Times Square length limitation
            if (_newMessage["FeedTxt"] != null && TimesSquareManager.isTimesSquare == true)
            {
                string tempFeedString = (string)_newMessage["FeedTxt"];
                // Example with maxFeedLength 40: a 40-character text becomes its first 36
                // characters plus "...", 39 in all; a 39-character text is left unchanged.
                if (tempFeedString != string.Empty && tempFeedString.Length >= maxFeedLength)
                {
                    tempFeedString = tempFeedString.Substring(0, maxFeedLength - 4);
                    tempFeedString += "...";
                    _newMessage["FeedTxt"] = tempFeedString;
                }
            }
        }

        if (_newMessage["CountryFlag"] == null)
        {
            if (!_newMessage.ContainsKey("countrycode"))
            {
                _newMessage.Add("countrycode", null);
            }
            string value = (string)_newMessage["countrycode"];
            // The flag texture is looked up as "flags/" plus the lowercased code; an empty code
            // leaves CountryFlag null and DrawFeed uses the default flag.
            if (value != null && value.Length > 0)
            {
                // The codes "us" and "um" are excluded from the flag lookup.
                if (value.ToLower() != "us" && value.ToLower() != "um")
                {
                    _newMessage["CountryFlag"] = ResourceTextures.GetTexture("flags/" + value.ToLower());
                }
            }
        }

        if (_newMessage["AvatarImg"] == null)
        {
            if (!_newMessage.ContainsKey("avatar"))
            {
                _newMessage.Add("avatar", null);
            }
            string value = (string)_newMessage["avatar"];
            if (value != null && value.Length > 0)
            {
                // Exceptions raised inside this try block leave AvatarImg null, so DrawFeed draws
                // the default avatar.
                try
                {
                    var avatarTxt = new HTTP.Request("get", value);
                    avatarTxt.Send((request) => {
						// A lower id than topFeedID means this message has already scrolled off
						// the top, so the download is discarded.
						if (my_top_feed_id < topFeedID)
						{
							log.Trace("Feed message avatar error. Top feed is old.");
							return; // Top feed has already been dequeued
						}

                        if (_newMessage == null)
                        {
                            log.Trace("Feed message avatar error. Message is null.");
                            return;
                        }

						// The key is missing once RemoveFromFeed has run for this message, for
						// example when the backlog cap removed it.
						if (_newMessage.ContainsKey("AvatarImg") == false)
                        {
							log.Trace("Feed message avatar error. AvatarImg is gone.");
							return; // Message removed
                        }

                        if (NetworkManager.Singleton.NetworkError(request, false) == true)
                        {
                            PelranoLog.Ben("FEED - NET ERROR - ADD MESSAGE TO ARRAY COUNT = " + feedMessages.Count);
                            return;
                        }

                        // Texture2D.LoadImage replaces the texture's size with that of the decoded
                        // image, so the 28 by 28 size only holds until the bytes load.
                        Texture2D img = new Texture2D((int)feedIconWidth, (int)feedIconHeight);   
                        img.LoadImage(request.response.bytes);
                        _newMessage["AvatarImg"] = img;
                        // Times Square stock avatars are also decoded into a separate texture for
                        // the static fakeAvatarList. RemoveFromFeed destroying the message's
                        // avatar therefore leaves the list's copy intact.
                        if (_newMessage["type"] != null && ((string)_newMessage["type"]) == "times_square_stock" && TimesSquareManager.isTimesSquare == true && img != null)
                        {
                            Texture2D fakeAvatar = new Texture2D((int)feedIconWidth, (int)feedIconHeight);
                            fakeAvatar.LoadImage(request.response.bytes);
                            fakeAvatarList.Add(fakeAvatar);
                        }
                    });
                }
                catch
                {
                    //no image - use default profile feed icon image
                }
            }
        }

        if (_newMessage["FeedOwnerUserId"] == null)
        {
            if (!_newMessage.ContainsKey("userid"))
            {
                _newMessage.Add("userid", null);
            }
            if (_newMessage["userid"] != null)
            {
                // The unboxing cast needs userid to be stored as a boxed int.
                _newMessage["FeedOwnerUserId"] = (int)_newMessage["userid"];
            }
        }

        if (_newMessage["Image"] == null)
        {
            if (!_newMessage.ContainsKey("image"))
            {
                _newMessage.Add("image", null);
            }
            string value = (string)_newMessage["image"];
            if (value != null && value.Length > 0)
            {
                // One coroutine per image, given the feed id so it can discard results for rows
                // already scrolled away.
                StartCoroutine(LoadImage(_newMessage, my_top_feed_id));
            }
        }

        feedMessages.Add(_newMessage);
    }

	/// <summary>
	/// The "%s" placeholder becomes "140x140", and a path not starting with "http" (any case) is
	/// prefixed with apiBaseAssetURL. Example: "fish_%s.png" becomes apiBaseAssetURL +
	/// "fish_140x140.png".
	/// </summary>
	private IEnumerator LoadImage(Hashtable message, int my_top_feed_id) {

		string fileName = (string)message["image"];
		fileName = fileName.Replace("%s", "140x140");
		string fullImageFilePath = fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0 ? fileName : NetworkManager.apiBaseAssetURL + fileName;

		WWW imageBundleRequest = new WWW (fullImageFilePath);
       
		yield return imageBundleRequest;

        // Top feed has already been dequeued
        if (my_top_feed_id < topFeedID)
            yield break;

        // Control removed
        if (message.ContainsKey("Image") == false)
            yield break;

        // Kill message if bad
        if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath, false) == true)
        {
            PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets - NETWORK ERROR");
            // Image stays null on error, so the Times Square layout falls back to
            // defaultSmallFishMessageIcon.
            message["Image"] = null;
            yield break;
        }

        // Placard is set, sweet
        message["Image"] = imageBundleRequest.texture;
    }
    #endregion NEW
    /// <summary>
    /// Static entry point for the GUI manager; it needs singleton to be set by Awake.
    /// </summary>
    public static void DrawActivityPanel()
    {
        singleton._DrawActivityPanel();
    }
    private void _DrawActivityPanel()
    {
        // When ClientSettingsDataManager.JSEval returns true for this name, nothing is drawn this
        // frame.
        if(ClientSettingsDataManager.JSEval("_DrawActivityPanel")){ return; }
        if(TimesSquareManager.isTimesSquare && !TimesSquareManager.hasFeedsPanel)
        {
            return;
        }

        GUI.skin = GUISkinRef;

        // feed panel bg
        if (TimesSquareManager.isTimesSquare)
        {
            // Panel height is rows times row height, anchored to the screen bottom. For example, 3
            // rows of 40 put the top at ScreenHeight + ScreenVOffset - 120.
            timesSquareFeedHeight = feedGroupObjHeight * messageDisplayCount;
            group1Height = timesSquareFeedHeight;
            group1Width = CameraManager.ScreenWidth;
            group1XOrigin = CameraManager.ScreenLeft;
            group1YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - timesSquareFeedHeight;
        }
        else
        {
            feedGroupObjHeight = btnHeight; // 1 item for app
            timesSquareFeedHeight = feedGroupObjHeight * messageDisplayCount;
            group1Height = timesSquareFeedHeight;
            // On the app the feed panel takes the right half of the screen, and group3 overlays
            // its right end.
            group1Width = CameraManager.ScreenWidth / 2;
            group1XOrigin = CameraManager.ScreenWidth / 2;
            group1YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group1VerticalModifier;
        }

        // The background is drawn in its own group before DrawFeed, so feed rows paint over it.
        GUI.BeginGroup(new Rect(group1XOrigin, group1YOrigin, group1Width, group1Height));
        GUI.DrawTexture(new Rect(bgImgXPos, bgImgYPos, group1Width, group1Height), bgImg);
        GUI.EndGroup();

        // FEED
        DrawFeed();

        // Panel for Connection Status on app
        if (!TimesSquareManager.isTimesSquare)
        {
            // The connection panel sits at the right screen edge, and its top lines up with the
            // feed panel's top plus group3VerticalModifier.
            group3XOrigin = CameraManager.ScreenWidth - group3Width;
            group3YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group1Height + group3VerticalModifier;
            GUI.BeginGroup(new Rect(group3XOrigin, group3YOrigin, group3Width, group3Height));

            // SHOW HIDE CONNECTION OR FISH POP
            if (singleton.connectionState == ConnectionState.Bad)
            {
                GUI.DrawTexture(new Rect(connectionXPos, connectionYPos, connectionWidth, connectionHeight), currentConnectionStateImg);
                GUI.Label(new Rect(connectionXPos, connectionYPos, connectionWidth, connectionHeight), connectivityContent, GUIStyle.none);

                if (!GUIMasterManager.IsTooltipSetup())
                {
                    GUIMasterManager.SetupToolTip(connectionXPos - 13f, connectionYPos - 15f, connectionWidth, "Connectivity");
                }
            }
            // HIDE CONNECTION - SHOW FISH POP
            else
            {
                fishImgXPos = 1;
                // Centres the 11-pixel fish icon in the 40-pixel row: 40 / 2 - 11 / 2 = 14.5. The
                // count label then starts at 1 + 21 + 3 = 25.
                fishImgYPos = group3Height / 2 - fishImgHeight / 2;
                fishPopXPos = fishImgXPos + fishImgWidth + 3f;
                fishPopYPos = 0;

                GUI.Label(new Rect(fishImgXPos, fishImgYPos, fishImgWidth, fishImgHeight), new GUIContent(fishImg, "Fish Population"), GUIStyle.none);
                if (!GUIMasterManager.IsTooltipSetup())
                {
                    GUIMasterManager.SetupToolTip(fishImgXPos, fishImgYPos - 30f, fishImgWidth, "Fish Population");
                }

                // Read from SimInstance every frame, so the count tracks the simulation without a
                // separate update call.
                fishPopText = SimInstance.Instance.crittersInPopulation.ToString();
                GUI.Label(new Rect(fishPopXPos, fishPopYPos, fishPopWidth, fishPopHeight), fishPopText, "txt-fishpop");
            }
            
            GUI.EndGroup();
            // Called after EndGroup with the group's rectangle, so the tooltip is drawn outside
            // the group's clipping area.
            GUIMasterManager.DrawTooltipAfterGroup(group3XOrigin, group3YOrigin, group3Width, group3Height);
        }
    }

    /// <summary>
    /// First finishes any completed scroll step, then lays out the feed group and draws each
    /// visible row, or a loading label while the list is empty.
    /// </summary>
    private void DrawFeed()
    {
        // this is done before we start drawing each loop
        if (feedGroupAnimYBuffer > feedGroupObjHeight)
        {
            isFeedAnimating = false;
            feedGroupAnimYBuffer = 0;

            // keep feed count consistant
            if (feedMessages.Count > messageDisplayCount)
            {
                // Removing the top row at the moment the offset resets to 0 lets the next row take
                // its place with no visible jump.
                RemoveFromFeed(0);

                // global
                if (feedMessages.Count > 0)
                {
                    Hashtable chk_me = feedMessages[0];
                    // Raising topFeedID to the new top's id makes pending downloads for removed
                    // rows discard their results. When the list is empty, topFeedID is incremented
                    // instead.
                    topFeedID = (int)chk_me["MyFeedID"];
                }
                else
                {
                    topFeedID++;
                }
            }
        }

        if (TimesSquareManager.isTimesSquare)
        {
            group2Width = group1Width;
        }
        else
        {
            group2Width = group1Width - connectionWidth;
            // App rows use a square 16 by 16 flag; Times Square keeps the field's values.
            flagWidth = 16f;
            flagHeight = 16f;
        }
        
        group2Height = group1Height;
        feedTypeIconXPos = group2XOrigin + group2Width - feedTypeIconWidth;
                         
        group2XOrigin = group1XOrigin;
        // Anchored to the screen bottom like the background panel, with its own vertical modifier.
        group2YOrigin = CameraManager.ScreenHeight + CameraManager.ScreenVOffset - group2Height + group2VerticalModifier;
        float feedYBuffer = 0f;
        float feedXBuffer = 0f;
        GUI.BeginGroup(new Rect(group2XOrigin, group2YOrigin, group2Width, group2Height));
        if (feedMessages.Count > 0)
        {
            // loop feed count
            for (int i = 0; i < Math.Min(feedMessages.Count, messageDisplayCount + 1); i++)
            {
                // all messages
                Hashtable _singleFeedMessage = feedMessages[i];
                
                // BEGIN message group
                GUI.BeginGroup(new Rect(feedXBuffer, feedYBuffer - feedGroupAnimYBuffer, group2Width, feedGroupObjHeight));

                // app / times square is dependant of feed TYPE and IS LOOPED
                string skinStyle = "txt-activityfeed";
                // Every stored message has a non-null type, because AddNewMessageToMultiLineFeed
                // discards the others, so the StartsWith in the default branch has a string to
                // work on.
                switch ((string)_singleFeedMessage["type"])
                {
                    case "system":
                    case "user_generated":
                        // no change in skinStyle
                        break;
                    case "sim_arrived":
                    case "sim_left":
                        skinStyle = "txt-activityfeed-sim";
                        break;
                    default:
                        if ((string)_singleFeedMessage["type"] == "times_square" || ((string)_singleFeedMessage["type"]).StartsWith("sexp_"))
                        {
                            skinStyle = "txt-activityfeed-userts";
                        }
                        break;
                }

                // styled different for TT vs app
                GUIStyle newSkinStyle = GUI.skin.FindStyle(skinStyle + (TimesSquareManager.isTimesSquare ? "-TS" : string.Empty));
                if (newSkinStyle == null)
                {
                    newSkinStyle = GUI.skin.FindStyle(skinStyle);
                }

                if (!TimesSquareManager.isTimesSquare)
                {
                    // control X position
                    feedTypeIconXPos = group2Width - feedTypeIconWidth;
                    feedTimeTxtXPos = feedTypeIconXPos - feedTimeTxtWidth;

                    // recalc - ICON1
                    feedIcon1XPos = feedIconHBuffer;
                    feedIconYPos = feedIconVertBuffer;
                    // The flag overlaps the avatar's lower-right corner: with the icon at x 8 and
                    // y 6, size 28, and a 16-pixel flag, flagX = 8 + 28 - 16 + 1 = 21 and flagY =
                    // 6 + 28 - 16 + 3 = 21.
                    flagXPos = feedIcon1XPos + feedIconWidth - flagWidth + 1;
                    flagYPos = feedIconYPos + feedIconHeight - flagHeight + 3;

                    GUI.DrawTexture(new Rect(feedIcon1XPos, feedIconYPos, feedIconWidth, feedIconHeight), ((Texture2D)_singleFeedMessage["AvatarImg"]) != null ? (Texture2D)_singleFeedMessage["AvatarImg"] : GUIMasterManager.singleton.defaultAvatar);

                    if ((string)_singleFeedMessage["type"] != "system")
                    {
                        GUI.DrawTexture(new Rect(flagXPos, flagYPos, flagWidth, flagHeight), (_singleFeedMessage["CountryFlag"] != null) ? (Texture2D)_singleFeedMessage["CountryFlag"] : GUIMasterManager.singleton.defaultFlagImage);
                    }

                    // open profile button
                    if (_singleFeedMessage["FeedOwnerUserId"] != null && (int)_singleFeedMessage["FeedOwnerUserId"] > 0)
                    {
                        if (GUI.Button(new Rect(feedIcon1XPos, 0, feedIconWidth, feedGroupObjHeight), new GUIContent(string.Empty, "Open Profile"), GUIStyle.none))
                        {
                            // we only want to open OWNED profiles
                            GUIStateManager.OpenUserProfile((int)_singleFeedMessage["FeedOwnerUserId"]);
                        }
                    }

                    // FEED set up tooltip for it BUTTON
                    if (!GUIMasterManager.IsTooltipSetup())
                    {
                        GUIMasterManager.SetupToolTip(feedIcon1XPos, feedIconYPos - 20f, feedIconWidth, "Open Profile");
                    }

                    // TEXT
                    feedXPos = feedIcon1XPos + feedIconWidth + feedIconHBuffer;
                    // The text runs from just right of the avatar to 4 pixels short of the type
                    // icon at the row's right end.
                    feedWidth = group2Width - feedXPos - feedTypeIconWidth - 4;
                    GUI.Label(new Rect(feedXPos, feedYPos, feedWidth, feedHeight), (string)_singleFeedMessage["FeedTxt"], newSkinStyle);

                    // CLICK NAVIGATION - START
                    // FEED - type icon
                    GUI.DrawTexture(new Rect(feedTypeIconXPos, feedTypeIconYPos, feedTypeIconWidth, feedTypeIconHeight), (_singleFeedMessage["TypeImg"] != null) ? (Texture2D)_singleFeedMessage["TypeImg"] : systemMessageTypeIcon);
                    // The tooltip depends on the message type; the same type decides below what a
                    // click does.
                    switch ((string)_singleFeedMessage["type"])
                    {
                        case "purchase":
                            buttonTooltip = "Open Store";
                            break;
                        case "invite":
                            buttonTooltip = "Send Invite";
                            break;
                        case "upgrade":
                            buttonTooltip = "Upgrade to Pro";
                            break;
                        case "sim_arrived":
                            buttonTooltip = "Follow Species";
                            break;
                        default:
                            buttonTooltip = string.Empty;
                            break;
                    }

                    buttonXPos = feedIcon1XPos + feedIconWidth + 5;
                    buttonWidth = group2Width - buttonXPos;
                    // An invisible button covers everything right of the avatar, so clicking the
                    // text or the type icon triggers the action.
                    if (GUI.Button(new Rect(buttonXPos, 0, buttonWidth, feedGroupObjHeight), new GUIContent(string.Empty, buttonTooltip), GUIStyle.none))
                    {
                        bool parsedMetadata = false;
                        Hashtable metadata = null;
                        // Metadata JSON is decoded only on click. When it is missing or fails to
                        // decode, parsedMetadata stays false and purchase opens the plain store.
                        if (_singleFeedMessage["metadata"] != null && ((string)_singleFeedMessage["metadata"]).Length > 0)
                        {
                            metadata = (Hashtable)JSON.JsonDecode((string)_singleFeedMessage["metadata"], ref parsedMetadata);
                        }
                        UnityEngine.Debug.Log("Feed message clicked: type: " + (string)_singleFeedMessage["type"] + " parsedMetadata: " + parsedMetadata + " metadata: " + ((string)_singleFeedMessage["metadata"]));

                        switch ((string)_singleFeedMessage["type"])
                        {
                            case "purchase":
                                buttonTooltip = "Open Store";
                                if (parsedMetadata)
                                {
                                    PelranoLog.Ben("PURCHASE CLICK EVENT HANDLED");
                                    // sphereid is used first; otherwise variantid is mapped to a
                                    // sphere via DatabaseManager; otherwise the store opens at
                                    // item 0.
                                    int variantid = metadata["variantid"] != null ? (int)metadata["variantid"] : -1;
                                    int sphereid = metadata["sphereid"] != null ? (int)metadata["sphereid"] : -1;
                                    if (sphereid > 0)
                                        GUIStateManager.OpenStoreToSphereItem(sphereid);
                                    else if (variantid > 0)
                                        GUIStateManager.OpenStoreToSphereItem(DatabaseManager.GetSphereIDForVariantID(variantid));
                                    else
                                        GUIStateManager.OpenStoreToSphereItem(0);
                                }
                                else
                                    GUIStateManager.OpenStore();
                                break;
                            case "invite":
                                GUIStateManager.OpenInvite();
                                break;
                            case "upgrade":
                                GUIStateManager.OpenStoreToUpgrade();
                                break;
                            case "sim_arrived":
                                if(parsedMetadata)
                                {
                                    // Follows the owned variant only when a positive ownedid is
                                    // present; otherwise the click does nothing.
                                    int ownedid = metadata["ownedid"] != null ? (int)metadata["ownedid"] : -1;
                                    if (ownedid > 0)
                                        CameraManager.AutoSwitchToFollowOwnedVariant(ownedid, true);
                                    
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    // FEED set up tooltip for it BUTTON
                    if (!GUIMasterManager.IsTooltipSetup())
                    {
                        GUIMasterManager.SetupToolTip(buttonXPos, -20f, buttonWidth, buttonTooltip);
                    }
                    // END
                }
                // TIMES SQUARE feed
                else
                {
                    // recalc - CONSTANTS
                    feedIconGroupWidth = feedIconWidth + feedIconHBuffer + flagWidth + feedIconHBuffer + feedIconWidth + feedIconHBuffer;
                    feedIconGroupHeight = feedGroupObjHeight;
                    feedIconGroupYPos = 0;
                    feedIconGroupLeftXPos = feedIconHBuffer;
                    feedIconGroupRightXPos = group2Width - feedIconGroupWidth;
                    feedTimeTxtXPos = feedIconGroupRightXPos - feedTimeTxtWidth - feedIconHBuffer;
                                        
                    // global
                    feedXPos = feedIconGroupLeftXPos + feedIconGroupWidth;
                    feedWidth = group2Width - feedXPos - feedIconGroupWidth;

                    // specific local rows
                    feedIcon1XPos = 0;
                    flagXPos = feedIcon1XPos + feedIconWidth + feedIconHBuffer;
                    feedIcon2XPos = flagXPos + flagWidth + feedIconHBuffer;

                    // row variables
                    feedIconYPos = feedIconGroupHeight / 2 - feedIconHeight / 2;
                    flagYPos = feedIconGroupHeight / 2 - flagHeight / 2;

                    // draw feed item - left side - feed feed message
                    GUI.BeginGroup(new Rect(feedIconGroupLeftXPos, feedIconGroupYPos, feedIconGroupWidth, feedIconGroupHeight));
                    GUI.DrawTexture(new Rect(feedIcon1XPos, feedIconYPos, feedIconWidth, feedIconHeight), (_singleFeedMessage["Image"] != null) ? (Texture2D)_singleFeedMessage["Image"] : GUIMasterManager.singleton.defaultSmallFishMessageIcon);
                    GUI.DrawTexture(new Rect(flagXPos, flagYPos, flagWidth, flagHeight), (_singleFeedMessage["CountryFlag"] != null) ? (Texture2D)_singleFeedMessage["CountryFlag"] : GUIMasterManager.singleton.defaultFlagImage);
                    GUI.DrawTexture(new Rect(feedIcon2XPos, feedIconYPos, feedIconWidth, feedIconHeight), (_singleFeedMessage["AvatarImg"] != null) ? (Texture2D)_singleFeedMessage["AvatarImg"] : GUIMasterManager.singleton.defaultAvatar);
                    GUI.EndGroup();

                    // text
                    GUI.Label(new Rect(feedXPos, feedYPos, feedWidth, feedIconGroupHeight), (string)_singleFeedMessage["FeedTxt"], newSkinStyle);
                    
                    // draw feed item - right side - feed users avatar
                    GUI.BeginGroup(new Rect(feedIconGroupRightXPos, feedIconGroupYPos, feedIconGroupWidth, feedIconGroupHeight));
                    GUI.DrawTexture(new Rect(feedIcon1XPos, feedIconYPos, feedIconWidth, feedIconHeight), (_singleFeedMessage["AvatarImg"] != null) ? (Texture2D)_singleFeedMessage["AvatarImg"] : GUIMasterManager.singleton.defaultAvatar);
                    GUI.DrawTexture(new Rect(flagXPos, flagYPos, flagWidth, flagHeight), (_singleFeedMessage["CountryFlag"] != null) ? (Texture2D)_singleFeedMessage["CountryFlag"] : GUIMasterManager.singleton.defaultFlagImage);
                    GUI.DrawTexture(new Rect(feedIcon2XPos, feedIconYPos, feedIconWidth, feedIconHeight), (_singleFeedMessage["Image"] != null) ? (Texture2D)_singleFeedMessage["Image"] : GUIMasterManager.singleton.defaultSmallFishMessageIcon);
                    GUI.EndGroup();
                    
                }
                // END message group
                GUI.EndGroup();

                // keep y buffer going
                feedYBuffer = feedYBuffer + feedGroupObjHeight;
            }
        }
        else
        {
            // feed empties and type icon
            feedTypeIconXPos = group2Width - feedTypeIconWidth;
            
            feedWidth = group2Width - feedTypeIconXPos;
            feedXPos = feedIconHBuffer;

            string _feedMessage = string.Empty;
            GUI.Label(new Rect(feedXPos, feedYPos, feedWidth, feedHeight), _feedMessage, activityFeedLoadingStyle);
        }
        GUI.EndGroup();
        // Tooltips set up by the rows are drawn after the feed group closes, in the group's screen
        // rectangle.
        GUIMasterManager.DrawTooltipAfterGroup(group2XOrigin, group2YOrigin, group2Width, group2Height);
    }

    /// <summary>
    /// Maps 0 to Good and 1 to OK, and any other value, including negatives, to Bad. A value equal
    /// to the current state changes nothing.
    /// </summary>
    public static void UpdateConnectionState(int new_state)
    {
        if((int)singleton.connectionState != new_state)
        {
            switch(new_state)
            {
                case 0:
                    singleton.connectionState = ConnectionState.Good;
                    singleton.currentConnectionStateImg = singleton.connectionGood;
                    break;
                case 1:
                    singleton.connectionState = ConnectionState.OK;
                    singleton.currentConnectionStateImg = singleton.connectionOK;
                    break;
                default:
                    singleton.connectionState = ConnectionState.Bad;
                    singleton.currentConnectionStateImg = singleton.connectionBad;
                    break;
            }
        }
    }
}

/*
 * Keeps the game's pop-up messages in three collections and moves each message through them. The
 * available list holds MessageInfo entries loaded from the server, a static dictionary holds the
 * live message GameObjects with their handler types, and a completed list holds finished ones.
 * Static entry points find available entries by type (and sometimes subtype), attach extra data
 * and start a coroutine. That coroutine creates the live object, takes the entry off the available
 * list and starts its loading. Display, click, completion and deactivation calls then find live
 * objects by ID, advance their MessageStatus, report completions to the server and can hand
 * messages back. The boolean flags act as cooperative locks: coroutines poll them and touch a
 * collection only when no conflicting flag is set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Raised only by AllMessagesLoaded, and only at the end of a reload pass, when LoadMessages found
/// the available list already filled.
/// </summary>
public delegate void NewAccountLoginCompleteDelegate();

public class MessageManager : MonoBehaviour
{
    /// <summary>
    /// Handler stored on a MessageInfo's MessageCallback by InitializeMessageWithMatchingSubtype,
    /// reached through TextMessageGeneric and UniqueIndependentRoamerArrived.
    /// </summary>
    public delegate void MessageCallbackFunc();

    /// <summary>
    /// Subscribers are called once per completed reload, after both server lists are processed and
    /// StartTutorial has run; it stays silent on a first load because reloadingUserData is false
    /// then.
    /// </summary>
    public NewAccountLoginCompleteDelegate NewAccountLoginComplete;

    #region Singleton

    /// <summary>
    /// The one instance, created on the first read of Singleton. Many static members below read
    /// this field directly instead of the property, so they expect Singleton to have been read at
    /// least once before they run.
    /// </summary>
    private static MessageManager singleton = null;
    private static GameObject singletonGameObject = null;
    private static object singletonLock = new object();

    public static MessageManager Singleton
    {
        get
        {
            // Double-checked locking: the outer test skips the lock once the instance exists, and
            // the inner test stops a caller that waited on the lock from creating a second
            // GameObject.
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
                    singleton = singletonGameObject.AddComponent<MessageManager>();
                    singletonGameObject.name = "MessageManagerObject";
                }
            }
            return singleton;
        }
    }

    // When Unity quits, it destroys objects in a random order.
    // In principle, a Singleton is only destroyed when application quits.
    // If any script calls Instance after it have been destroyed, 
    //   it will create a buggy ghost object that will stay on the Editor scene
    //   even after stopping playing the Application. Really bad!
    // So, this is made to be sure we're not creating that buggy ghost object.
    private void OnApplicationQuit()
    {
        singleton = null;
    }

    void Awake()
    {
    }

    #endregion

    void Start()
    {
        // Built-in texts shown until LoadHelperMessages replaces them with server text; most of
        // the same strings are reused there when a server field comes back empty.
        helpMessages.creditsTxt = "Please reference the Credits section of the FAQ for more details.";
        helpMessages.aboutTxt = "Please reference the About section of the FAQ for more details.";
        helpMessages.panelLoadingTxt = "Panel loading...";
        helpMessages.facebookConnectFailTxt = "Please try again. If you continue to encounter problems, contact support@oceanapp.example";                
        helpMessages.facebookConnectSuccessTxt = "Facebook Account Successfully Connected! \n\n Enjoy your free credits!";        

        // Links tutorial start and finish to internalTutorialActive, the API-loaded event to the
        // helper text request, and both the first-dive prompt and the early exit from the login
        // panel to StartGuestTutorial.
        MOTutorial.TutorialStart += TutorialStarted;
        MOTutorial.TutorialFinish += TutorialFinished;
        NetworkManager.LoadedAPI   += LoadHelperMessages;

        GUIFirstDiveInPrompt.StartTutorialGuest += StartGuestTutorial;
        GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly += StartGuestTutorial;
    }

    /// <summary>
    /// Removes exactly the handlers added in Start; the sources are static events or another
    /// singleton, which would otherwise keep calling into this destroyed component.
    /// </summary>
    void OnDestroy()
    {
        MOTutorial.TutorialStart -= TutorialStarted;
        MOTutorial.TutorialFinish -= TutorialFinished;
        NetworkManager.LoadedAPI   -= LoadHelperMessages;

        GUIFirstDiveInPrompt.StartTutorialGuest -= StartGuestTutorial;
        GUILoginSignupPanel.Singleton.GUILoginSignupPanelExitTutorialEarly -= StartGuestTutorial;
    }

    private static Log log = Log.GetLog(typeof(MessageManager).FullName);

    #region Variables

    /// <summary>
    /// Cooperative locks for coroutines on Unity's main thread: code sets a flag while it
    /// enumerates or changes a collection, and the wait loops in _InitMessage,
    /// StartLoadingMessageData, _MakeMessageAvailable and
    /// RemoveCurrentMessageWhenArrayIsNotAccessed poll them every 0.25 seconds before touching the
    /// same collections.
    /// </summary>
    private bool kickoffMessageInProgress = false;
    private bool destroyingMessageInProgress = false;
    private bool addingMessageInProgress = false;
    private bool modifyingAvailableMessageArray = false;
    private bool viewingAvailableMessageArray = false;
    private bool viewingCurrentMessageArray = false;
    /// <summary>
    /// Count of live messages handed back during a reload that are not yet re-added: LoadMessages
    /// adds one per live object, _MakeMessageAvailable subtracts one after re-adding, and
    /// _LoadMessages waits for zero. Example: two live messages make it 2, and loading starts only
    /// after both re-adds have run.
    /// </summary>
    private int removingCurrentMissionsBeforeSwitchingUser = 0;

    /// <summary>
    /// Set while LoadMessages trims the lists and cleared just before _LoadMessages starts, so that
    /// coroutine does not wait on it in the flow here.
    /// </summary>
    private bool prepMessageArraysForReloading = false;
    /// <summary>
    /// True from the start of a reload until AllMessagesLoaded. While set, ProcessAvailableMessages
    /// keeps only completable messages, PromptUserToPurchase does nothing, and _LoadMessages shows
    /// the login success message and resets the completed count.
    /// </summary>
    private bool reloadingUserData = false;

    /// <summary>
    /// Set only after the server reply parses, so a failed request lets the next LoadedAPI event
    /// try again; once set, later calls return at once.
    /// </summary>
    private bool helperMessagesLoaded = false;

    /// <summary>
    /// Messages that can still be started. The Initialize methods search it by MissionType, and
    /// _InitMessage removes an entry once its live object exists.
    /// </summary>
    private List<MessageInfo> availableMessageArray = new List<MessageInfo>();
    /// <summary>
    /// Live messages: each key is the GameObject made for a message and each value is the handler
    /// type added to it, which the scans pass to GetComponent to get the MessageObjectBase back. It
    /// is static, so every instance of this class shares it.
    /// </summary>
    private static Dictionary<GameObject,Type> currentMessageObjectArray = new Dictionary<GameObject,Type>();
    /// <summary>
    /// Entries loaded as completed from the server, plus those completed locally in
    /// MessageCompleted; emptied at the start of each LoadMessages.
    /// </summary>
    private List<MessageInfo> completedMessageArray = new List<MessageInfo>();

    /// <summary>
    /// Zero means a guest has finished nothing, which StartTutorial uses to show the first intro
    /// instead of the guest tutorial. Example: a reload with three completed server entries sets it
    /// to 3, and each local completion of a completable message adds one.
    /// </summary>
    public static int messagesCompleted = 0;

    /// <summary>
    /// Set before each server load in _LoadMessages and cleared by MessageLoadingCompleted; the
    /// coroutine polls it every 0.1 seconds so the two loads run one after the other.
    /// </summary>
    public bool messagesLoading = false;

    /// <summary>
    /// Texts for the help panels, given defaults in Start and overwritten by LoadHelperMessages.
    /// </summary>
    public HelpMessages helpMessages = new HelpMessages();

    
    /// <summary>
    /// Tutorial prevents intro phrases from occuring when active
    /// </summary>
    [HideInInspector] 
    public bool internalTutorialActive = false;

    #endregion

    #region Load Messages

    /// <summary>
    /// Load Complete and Available Messages. Currently Current Messages and Helper Messageeses are initiated later.
    /// </summary>
    public static void LoadMessages()
    {
        // Trims the lists and live objects synchronously, then reloads from the server in the
        // _LoadMessages coroutine, which waits for the handed-back messages to be re-added. Side
        // and info panel messages and tag data are requested right away and do not wait for that
        // coroutine.
        log.Trace("LOAD MESSSAGESSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSSS!");

        // A filled available list means this is a reload, for example after a user switch. Only
        // completable messages are dropped, since the server sends them again; entries with
        // CanComplete false stay and are not re-added. Example: with A completable and B not, B
        // stays and A returns from the server.
        if (Singleton.availableMessageArray.Count > 0)
        {
            log.Trace("RELOADINGGGGGGGGGGGGGGGGGGGGGGGGGG!");

            Singleton.prepMessageArraysForReloading = true;
            Singleton.reloadingUserData = true;

            //copy missions over
            List<MessageInfo> temparray = new List<MessageInfo>();
            // Matches are collected first and removed in a second loop, because removing from a
            // List inside its own foreach throws.
            Singleton.modifyingAvailableMessageArray = true;
            foreach (MessageInfo msg in Singleton.availableMessageArray)
            {
                if(msg.CanComplete)
                {
                    temparray.Add(msg);
                }
            }

            //remove missions
            foreach (MessageInfo tmpMsg in temparray)
            {
                log.Trace("REMOVE MESSAGE FROM AVAILABLE ARRAY -" + tmpMsg.Title);
                Singleton.availableMessageArray.Remove(tmpMsg);
            }

            Singleton.modifyingAvailableMessageArray = false;
        }

        if (Singleton.completedMessageArray.Count > 0)
        {
            log.Trace("CLEAR AVAILABLE ARRAYS!");
            Singleton.completedMessageArray.Clear();
        }

        // Live messages are torn down only when no tutorial is running. Each one is removed from
        // the display manager and its info is queued back onto the available list, and the counter
        // makes _LoadMessages wait for those re-adds.
        if (currentMessageObjectArray.Count > 0 && !singleton.internalTutorialActive)
        {
            PelranoLog.Ben("CLEAR CURRENT ARRAYS!");
            singleton.viewingCurrentMessageArray = true;

            foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
            {
                var tempMsg = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
                singleton.removingCurrentMissionsBeforeSwitchingUser ++;   
                PelranoLog.Ben("FORCE COMPLETE MISSION - " + tempMsg.MessageInfo.Title);
                MessageDisplayManager.RemoveMessage(tempMsg.MessageInfo.ID);
                singleton.MakeMessageAvailable(tempMsg.MessageInfo);
            }
            singleton.viewingCurrentMessageArray = false;
            // Cleared after the loop, because the dictionary cannot change while it is being
            // enumerated.
            currentMessageObjectArray.Clear();
        }

        // Cleared before StartCoroutine, which runs _LoadMessages at once up to its first yield,
        // so the wait loop there does not see this flag still set.
        Singleton.prepMessageArraysForReloading = false;        
        Singleton.StartCoroutine(Singleton._LoadMessages());

        SideMessageManager.LoadSideMessages();
        InfoPanelMessageManager.LoadSideMessages();

        NetworkManager.Singleton._LoadMyUserTagData(UserManager.Singleton.LoadTagData);
        NetworkManager.Singleton._LoadMyUserSocialTagData(UserManager.Singleton.LoadSocialTagData);
    }

    IEnumerator _LoadMessages()
    {
        // Waits until every handed-back message is re-added and no add or live-list scan is
        // running, so the reload starts from settled lists.
        while (removingCurrentMissionsBeforeSwitchingUser > 0 || prepMessageArraysForReloading || addingMessageInProgress || viewingCurrentMessageArray)
        {
            yield return new WaitForSeconds(0.1f);
        }

        log.Trace("LOAD AVAILABLE MESSAGES");

        log.Trace("LOGGED INTO PROFILE MESSAGE");        

        if (reloadingUserData)
        {
            // On a reload the login success message is shown unless a tutorial is active or the
            // photo panel is held open; that hold is reset here, so it affects only one reload.
            if (!GUIStateManager.isTutorialActive && !GUIStateManager.holdPhotoPanelOpenForLogin)
            {
                LoginSuccess();
            }
            if (GUIStateManager.holdPhotoPanelOpenForLogin)
            {
                GUIStateManager.holdPhotoPanelOpenForLogin = false;
            }
            // Reset before the completed list is fetched, so the count ends up equal to the server
            // entries plus later local completions.
            messagesCompleted = 0;
        }


        // Each load sets messagesLoading, passes a processing callback to NetworkManager and waits
        // until MessageLoadingCompleted clears the flag. The processing methods here do not clear
        // it themselves.
        messagesLoading = true;
        NetworkManager.Singleton.LoadAvailableMessages(new LoadMessages(Singleton.ProcessAvailableMessages));
        while (messagesLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }

        log.Trace("LOAD COMPLETED MESSAGES");

        messagesLoading = true;
        NetworkManager.Singleton.LoadCompletedMessages(new LoadMessages(Singleton.ProcessCompletedMessages));        
        while (messagesLoading)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The tutorial choice runs only after both lists are in, since it reads messagesCompleted
        // and the available list.
        StartTutorial();
        
        //Wait for the tutorial to finish initiailizing
        while (viewingCurrentMessageArray)
        {
            yield return new WaitForSeconds(0.1f);
        }
        
        // DiveInComplete then decides whether a guest gets the registration prompt or a registered
        // user gets the NewRelease message.
        AllMessagesLoaded();
        DiveInComplete();
    }

    private void AllMessagesLoaded()
    {
        // Raised only at the end of a reload; reloadingUserData is reset after it, so later
        // available-message loads keep every entry again.
        if (reloadingUserData && NewAccountLoginComplete != null)
        {
            NewAccountLoginComplete();
        }


        log.Trace("ALL MESSAGES LOADED!");
        reloadingUserData = false;
        NetworkManager.Singleton.CheckForNewConnections();
    }

    #endregion

    #region Process Necessary Calls


    /// <summary>
    /// Ends the current wait loop in _LoadMessages; it has to be called once after each of the two
    /// loads, or the coroutine keeps polling.
    /// </summary>
    public static void MessageLoadingCompleted()
    {
        Singleton.messagesLoading = false;
    }

    public void ProcessAvailableMessages(JSONObject messagesJSON)
    {
        log.Trace("ProcessAvailableMessages - LOAD AVAILABLE MESSAGES!!!! RELOADING USER DATA = " + reloadingUserData);
        // While set, _InitMessage, StartLoadingMessageData and _MakeMessageAvailable wait instead
        // of touching the list.
        modifyingAvailableMessageArray = true;
        foreach(JSONObject messageJSON in messagesJSON.list)
        {            
            MessageInfo tempMissionInfo = new MessageInfo(messageJSON);
            // A first load keeps every entry. A reload adds only completable ones, because
            // LoadMessages kept the others and adding them again would duplicate them.
            if (!reloadingUserData || tempMissionInfo.CanComplete)
            {
                availableMessageArray.Add(tempMissionInfo);
            }
        }
        modifyingAvailableMessageArray = false;
    }

    public void ProcessCompletedMessages(JSONObject missonJSONObjs)
    {
        log.Trace("LOAD COMPLETED MISSIONS!!!!");
        // Each server entry becomes one MessageInfo and adds one to messagesCompleted, which
        // _LoadMessages resets to zero only on reloads.
        foreach (JSONObject missonJSONObj in missonJSONObjs.list)
        {
            MessageInfo tempMissionInfo = new MessageInfo(missonJSONObj);

            completedMessageArray.Add(tempMissionInfo);
            messagesCompleted ++;
        }
        log.Trace("LOAD COMPLETED MISSIONS == " + messagesCompleted);
    }

    public static void StartTutorialExternally()
    {
        log.Trace("START TUTORIAL CHECK!!!!");
        // Reads the field directly, so the instance must already exist.
        singleton.StartTutorial();
    }

    public void StartTutorial()
    {
        log.Trace("START TUTORIAL CHECK!!!!");
        // Debug output only; the choice below depends on guest status and messagesCompleted.
        if (messagesCompleted > 0)
        {
            log.Trace("Messages Completed = " + messagesCompleted);
            PrintCompletedMessageQueue();
        }

        
        // Cases in order: a guest with nothing completed gets ElneDexIntro, any other guest gets
        // the guest tutorial if it is available, and a registered user gets Tutorial if it is
        // available. Otherwise the tutorial state is cleared and the GUI faded in.
        if(messagesCompleted == 0 && UserManager.MyUser.isGuest)
        {
            log.Trace("START FIRST DIVE IN PROMPT!!!!");
            singleton.InitializeMessage("ElneDexIntro");

        }        
        else if( UserManager.MyUser.isGuest)
        {
            StartGuestTutorial();
        }
        else if (!UserManager.MyUser.isGuest)
        {
            log.Trace("START TUTORIAL CHECK!!!!");
            if (IsMessageAvailable("Tutorial"))
            {
                log.Trace("START TUTORIAL!!!!");
                InitializeMessage("Tutorial");
            }
            else
            {
                log.Trace("TUTORIAL ALREADY COMPLETED!!!!");

                // With no Tutorial entry left, the tutorial state is cleared here, so the fade-in
                // and DiveInComplete's checks see it as inactive.
                GUIStateManager.isTutorialActive = false;
                GUIGraffitiManager.ExternalFadeEntireGUIIn();
            }
        }
    }

    public static void DiveInComplete()
    {
        // While a tutorial is active this returns at once, so neither the registration prompt nor
        // the NewRelease message is started.
        if (GUIStateManager.isTutorialActive)
        {
            return;
        }

        //load the Dive in Prompt for guests
        if (UserManager.MyUser.isGuest)
        {            
            // A guest gets the registration prompt only after completing at least one message, and
            // only once neither the guest tutorial nor the click tutorial is still available.
            if (MessageManager.messagesCompleted > 0 && !GUIStateManager.isTutorialActive && !IsGuestTutorialAvailable()
                && !IsClickTutorialAvailable())
            {
                GUIGuestDiveInRegPrompt.SetupGuestRegPrompt();
            }
        }

        else
        {
            // Registered users reach the NewRelease init here; it has an effect only if such an
            // entry is in the available list.
            CheckForNewRelease();
        }
    }

    public static void PromptUserToRegister()
    {
        PelranoLog.Ben("PROMPT USER TO REGISTER");
        singleton.InitializeMessage("RegisterPrompt");
    }
    
    /// <summary>
    /// Skipped during a reload, while user data is being replaced.
    /// </summary>
    public static void PromptUserToPurchase()
    {
        if (!singleton.reloadingUserData)
        {
            PelranoLog.Ben("PROMPT USER TO PURCHASE");
            singleton.InitializeMessage("PurchasePrompt");
        }
    }

    public static void NewConnectionsFound(int new_connections)
    {
        PelranoLog.Ben("NEW CONNECTIONS FOUND - SHOW THE SMALL MESSAGE");
        // The connection count travels as AdditionalIntData on the SmallMessage entry.
        singleton.InitializeMessageWithInt("SmallMessage", new_connections);        
    }

    public static void CheckForNewRelease()
    {
        PelranoLog.Ben("NEW RELEASE IDENTIFIED");
        // Compares no versions itself; it only starts a NewRelease message if one is available.
        singleton.InitializeMessage("NewRelease");
    }

    public static void StartWorldOceanDay()
    {
        PelranoLog.Ben("NEW RELEASE IDENTIFIED");
        singleton.InitializeMessage("WorldOceanDay");
    }

    public static void GuestLoginOnDive()
    {
        singleton.InitializeMessage("GuestLogin");
    }

    public static void LoginSuccess()
    {
        PelranoLog.Ben("LOGIN SUCCESS GOOOOOOOOOOOOOOOOOOOOO");
        singleton.InitializeMessage("LoginSuccess");
    }

	public static void GiftReceived(Hashtable gift)
	{
		PelranoLog.Ben("MOMessageManager - CREATE GIFT MESSAGE OBJECT");
		// The table is attached as AdditionalHashtableData to each available GiftReceived entry
		// that is not already live.
		singleton.InitializeMessageWithHashtable("GiftReceived", gift);
	}

    public static void FacebookPostPromptGeneric(string subtype, int image_data)
    {
        // Started only for users with a connected Facebook account. The subtype picks the
        // FacebookStory entry, and image_data goes into AdditionalIntData.
        if (UserManager.MyUser.FacebookConnected)
        {
            singleton.InitializeGenericFacebookMessage("FacebookStory", subtype, image_data);
        }
    }

    public static void TextMessageGeneric(string subtype, MessageCallbackFunc func)
    {
        PelranoLog.Ben("InitializeMessageWithMatchingSubtype - TEXT ONLY" + subtype);
        // Picks the TextOnlyFade entry with the matching subtype; a non-null func is stored as its
        // MessageCallback.
        singleton.InitializeMessageWithMatchingSubtype("TextOnlyFade", subtype, func);
    }

    public static void ProUpgradeSuccess()
    {
        singleton.InitializeMessage("ProUpgradeSuccess");
    }

    public static void ProUpgradeFacebookPrompt()
    {
        if (UserManager.MyUser.FacebookConnected)
        {
            singleton.InitializeMessage("ProUpgrade");
        }
    }

    public static void StartGuestTutorial()
    {
        PelranoLog.Ben("GUEST TUTORIAL CHECK!!!");
        // Does nothing when no GuestTutorial entry is in the available list.
        if (IsGuestTutorialAvailable())
        {
            PelranoLog.Ben("GUEST TUTORIAL AVAILABLE!!!");
            singleton.InitializeMessage("GuestTutorial");
        }
    }

    public static void StartClickTutorial()
    {        
        singleton.InitializeMessage("ClickTutorial");        
    }

    public static void SpherePurchased(int sphere_id)
    {
        if (UserManager.MyUser.FacebookConnected)
        {
            singleton.InitializeMessageWithInt("SpherePurchased", sphere_id);        
        }
    }

    public static void MyGalleryDiveIn()
    {
        // Runs only when visitHabitatUserID is -1; when an owned item was newly acquired, the
        // intro starts after a 10-second delay instead of at once.
        if (DynamicCritterManager.visitHabitatUserID == -1)
        {
            if (DatabaseManager.IsOwnedItemNewlyAquired())
            {
                singleton.WaitForGalleryDiveIn(10f);
            }
            else
            {
                singleton.InitializeMessage("GalleryIntro");
            }
        }
    }

    public static void InviteSent()
    {
        singleton.InitializeMessage("InviteSent");
    }

    public static void UniqueIndependentRoamerArrived(string sub_type, MessageCallbackFunc func)
    {
        // Same path as TextMessageGeneric, but for UniqueRoamerArrival entries of the given
        // subtype.
        singleton.InitializeMessageWithMatchingSubtype("UniqueRoamerArrival", sub_type, func);
    }

    #endregion

    #region Available Message Management

    private void InitializeMessage(string message_type)
    {
        // Every available entry with this MissionType is started, not only the first. The
        // IsMessageCurrent checks in _InitMessage stop a second object for an ID already live.
        bool found_message = false;
        
        PelranoLog.Ben("INIT MESSAGE - " + message_type);
        // While this flag is set, each _InitMessage started in the loop stops in its wait loop,
        // because StartCoroutine runs it at once up to its first yield. Its removal from
        // availableMessageArray therefore happens only after this foreach has finished.
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo t in Singleton.availableMessageArray)
        {
            if (string.Equals(t.MissionType, message_type))
            {
                PelranoLog.Ben("MESSAGE FOUND - INIT MESSAGE FURTHER - " + message_type);
                found_message = true;
                Singleton.InitMessage(t, MessageStatus.Init);
            }
        }
        if (!found_message)
        {
            PelranoLog.Ben("MESSAGE NOT FOUND - " + message_type);
        }
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitializeMessageWithHashtable(string message_type, Hashtable data)
    {
        // Uses the same wait mechanism as InitializeMessage. Entries already live are skipped, and
        // the table is written onto the MessageInfo before init, where the handler created later
        // can find it.
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo msg in Singleton.availableMessageArray)
        {
            //dont search for current messages
			if (string.Equals(msg.MissionType, message_type) && !IsMessageCurrent(msg.ID))
            {
                msg.AdditionalHashtableData = data;
                Singleton.InitMessage(msg, MessageStatus.Init);
            }
        }

        PelranoLog.Ben("Init Mission with Hashtable - NO MESSAGE FOUND IN AVAILABLE ARRAY");
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitializeMessageWithJSON(string message_type, JSONObject json_data)
    {
        // Same as the Hashtable variant, with the data stored in AdditionalJSONData.
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo msg in Singleton.availableMessageArray)
        {
            //dont search for current messages
            if (string.Equals(msg.MissionType, message_type) && !IsMessageCurrent(msg.ID))
            {
                msg.AdditionalJSONData = json_data;
                Singleton.InitMessage(msg, MessageStatus.Init);
            }
        }

        PelranoLog.Ben("Init Mission with JSON - NO MESSAGE FOUND IN AVAILABLE ARRAY");
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitializeMessageWithInt(string message_type, int int_data)
    {
        // Unlike the Hashtable and JSON variants, live entries are not filtered here; _InitMessage
        // still refuses to create a second object for an ID that is already live.
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo msg in Singleton.availableMessageArray)
        {
            if (string.Equals(msg.MissionType, message_type))
            {
                msg.AdditionalIntData = int_data;
                Singleton.InitMessage(msg, MessageStatus.Init);
            }
        }
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitializeMessageWithString(string message_type, string text_data)
    {
        // String variant; the text goes into AdditionalStringData.
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo msg in Singleton.availableMessageArray)
        {
            if (string.Equals(msg.MissionType, message_type))
            {
                msg.AdditionalStringData = text_data;
                Singleton.InitMessage(msg, MessageStatus.Init);
            }
        }
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitializeGenericFacebookMessage(string message_type, string sub_type, int int_data)
    {
        PelranoLog.Ben("InitializeGenericFacebookMessage GO!");
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo msg in Singleton.availableMessageArray)
        {
            // Both MissionType and MissionSubType must match, so one type can hold several entries
            // told apart by subtype.
            if (string.Equals(msg.MissionType, message_type) && string.Equals(msg.MissionSubType, sub_type))
            {
                msg.AdditionalIntData = int_data;
                PelranoLog.Ben("InitializeGenericFacebookMessage INIT - " + msg.Title);
                Singleton.InitMessage(msg, MessageStatus.Init);
            }
        }
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitializeMessageWithMatchingSubtype(string message_type, string sub_type, MessageCallbackFunc func = null)
    {
        PelranoLog.Ben("InitializeMessageWithMatchingSubtype GO!");
        Singleton.viewingAvailableMessageArray = true;
        foreach (MessageInfo msg in Singleton.availableMessageArray)
        {
            if (string.Equals(msg.MissionType, message_type) && string.Equals(msg.MissionSubType, sub_type))
            {
                // A null func leaves any callback set by an earlier call in place.
                if(func != null)
                {
                    PelranoLog.Ben("CALLBACK SET!");
                    msg.MessageCallback = func;
                }
                PelranoLog.Ben("InitializeMessageWithMatchingSubtype INIT - " + msg.Title);
                Singleton.InitMessage(msg, MessageStatus.Init);
            }
        }
        Singleton.viewingAvailableMessageArray = false;
    }

    private void InitMessage(MessageInfo message, MessageStatus status)
    {
        PelranoLog.Ben("INIT NEW message: " + message.Title);
        // Creation is deferred to a coroutine so it can wait for the collection flags.
        StartCoroutine(_InitMessage(message, status));
    }

    IEnumerator _InitMessage(MessageInfo new_message, MessageStatus status)
    {
        DebugDisplay.AddDebugText("_INIT NEW message: " + new_message.Title);
        // A message that already has a live object is never created twice, even if several
        // Initialize calls match it; the check is made again after the wait below.
        if (IsMessageCurrent(new_message.ID))
        {
            yield break;
        }

        // Waits while any add, removal, kickoff or available-list scan runs, polling every 0.25
        // seconds.
        while (kickoffMessageInProgress || destroyingMessageInProgress || addingMessageInProgress
                || modifyingAvailableMessageArray || viewingAvailableMessageArray)
        {
            yield return new WaitForSeconds(0.25f);
            DebugDisplay.AddDebugText("WAITING TO Create MESSAGE - " + new_message.Title);
        }
        if (IsMessageCurrent(new_message.ID))
        {
            yield break;
        }

        // Set here and cleared at the end of CreateCurrentMissionObject, so other coroutines wait
        // while the dictionary gains its entry.
        addingMessageInProgress = true;
        new_message.Status = status;
        CreateCurrentMissionObject(new_message);
        PelranoLog.Ben("CREATED NEW MESSAGE: " + new_message.ID);
        // Once live, the message sits only in the dictionary; Deactivate may later return it to
        // the available list.
        Singleton.availableMessageArray.Remove(new_message);
    }

    #endregion


    #region Current Message Object Array Management

    private void CreateCurrentMissionObject(MessageInfo newMessageObjectInfo)
    {
        // Example: a message with ID 12 gets a GameObject named Message.12, carrying the handler
        // type that MessageMapping assigns to its MissionType.
        GameObject newMessageObject = new GameObject("Message." + newMessageObjectInfo.ID);
        MessageObjectBase newMessageObjectScript = (MessageObjectBase)newMessageObject.AddComponent(MessageMapping.GetMessageHandlerType(newMessageObjectInfo.MissionType));
        newMessageObjectScript.SetMessageInfo(newMessageObjectInfo);
        // The handler type is stored as the value, so later scans can get the component back with
        // GetComponent(type).
        currentMessageObjectArray.Add(newMessageObject, MessageMapping.GetMessageHandlerType(newMessageObjectInfo.MissionType));
        // Starts while addingMessageInProgress is still true, so the kickoff yields at least once
        // and runs its scan after this method returns.
        StartCoroutine(StartLoadingMessageData());
        addingMessageInProgress = false;
    }

    IEnumerator StartLoadingMessageData()
    {
        // Runs after every creation, but each pass touches only objects still in Init, so several
        // queued kickoffs load each object once.
        while (destroyingMessageInProgress || addingMessageInProgress || kickoffMessageInProgress
            || modifyingAvailableMessageArray || viewingAvailableMessageArray)
        {
            yield return new WaitForSeconds(0.25f);
            DebugDisplay.AddDebugText("KICKOFF - WAITING TO KICK OFF MESSAGE");
        }

        kickoffMessageInProgress = true;
        DebugDisplay.AddDebugText("StartLoadingMessageData called");
        viewingCurrentMessageArray = true;
        foreach(KeyValuePair<GameObject, Type> pair in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)pair.Key.GetComponent(pair.Value);
            if(tempMissionObj.MessageInfo.Status == MessageStatus.Init)
            {
                // Moves Init to Loading before the handler starts loading; MessageActivated,
                // StartMessageAfterDelay, SmallMessageClicked and RemoveSmallMessage later require
                // Loaded.
                tempMissionObj.MessageInfo.Status = MessageStatus.Loading;
                PelranoLog.Ben("SEND MESSAGE TO DISPLAY MANAGER: "+ tempMissionObj.MessageInfo.Title);
                tempMissionObj.StartLoadingMessageData();
            }
        }
        viewingCurrentMessageArray = false;
        kickoffMessageInProgress = false;
        PelranoLog.Ben("StartLoadingMessageData FINISHED!!!");
    }

    #endregion

    #region Message Management Via Local Messages

    /// <summary>
    /// Linear scan by ID over the live dictionary; the viewing flag is cleared on both return
    /// paths.
    /// </summary>
    public static bool IsMessageCurrent(int messageID)
    {
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID)
            {
                DebugDisplay.AddDebugText("MESSAGE CURRENTLY ACTIVE #" + messageID);
                singleton.viewingCurrentMessageArray = false;
                return true;
            }
        }
        singleton.viewingCurrentMessageArray = false;
        DebugDisplay.AddDebugText("MESSAGE NOT CURRENT #" + messageID);
        return false;
    }

    /// <summary>
    /// True when a Tutorial object is live; otherwise falls back to whether a Tutorial entry is
    /// still available.
    /// </summary>
    public static bool IsTutorialAvailableOrCurrent()
    {
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.MissionType == "Tutorial")
            {
                DebugDisplay.AddDebugText("TUTORIAL ACTIVE!!!");
                singleton.viewingCurrentMessageArray = false;
                return true;
            }
        }
        singleton.viewingCurrentMessageArray = false;
        DebugDisplay.AddDebugText("TUTORIAL NOT CURRENT");
        return singleton.IsMessageAvailable("Tutorial");
    }

    public static bool IsGuestTutorialAvailable()
    {
        return singleton.IsMessageAvailable("GuestTutorial");
    }

    public static bool IsClickTutorialCurrent()
    {
        // Scans live objects only and does not set viewingCurrentMessageArray.
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.MissionType == "ClickTutorial")
            {
                return true;
            }
        }
        return false;
    }

    public static bool IsClickTutorialAvailable()
    {
        return singleton.IsMessageAvailable("ClickTutorial");
    }


    /// <summary>
    /// Calls OnStart on every live object with this ID, whatever its status.
    /// </summary>
    public static void StartMessage(int messageID)
    {
        PelranoLog.Ben("MESSAGE MANAGER - START MESSAGE");
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID)
            {
                tempMissionObj.OnStart();
                log.Trace("MESSAGE STARTED!!!! = " + messageID);
            }
        }
        singleton.viewingCurrentMessageArray = false;
    }

    /// <summary>
    /// Hands only the first live object with this ID to the display manager.
    /// </summary>
    public static void SendMessageToDisplay(int messageID)
    {
        log.Trace("SEND MESSAGE TO DISPLAY = " + messageID);
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID)
            {
                MessageDisplayManager.DisplayMessage(tempMissionObj);
                break;
            }
        }
        singleton.viewingCurrentMessageArray = false;        
    }

    /// <summary>
    /// Matches by type instead of ID, and takes only the first object already in Loaded status.
    /// </summary>
    public static void StartMessageAfterDelay(string message_type)
    {
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (string.Equals(tempMissionObj.MessageInfo.MissionType, message_type) && tempMissionObj.MessageInfo.Status == MessageStatus.Loaded)
            {
                tempMissionObj.SendMessageToDisplayAfterDelay();
                break;
            }
        }
        singleton.viewingCurrentMessageArray = false;        
    }

    public static void SendSmallMessageToDisplay(int messageID)
    {
        log.Trace("SEND SMALL MESSAGE TO DISPLAY = " + messageID);
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID)
            {
                // Small messages go to SideMessageManager's prompt instead of the main display
                // manager.
                SideMessageManager.FacebookPrompt(tempMissionObj);
                break;
            }
        }
        singleton.viewingCurrentMessageArray = false;   
    }

    /// <summary>
    /// Moves Loaded to Activated; calls for objects in any other status are ignored.
    /// </summary>
    public static void MessageActivated(int messageID)
    {
        log.Trace("ACTIVATE MESSAGE = " + messageID);
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID && tempMissionObj.MessageInfo.Status == MessageStatus.Loaded)
            {
                tempMissionObj.MessageInfo.Status = MessageStatus.Activated;
                log.Trace("MESSAGE ACTIVATED!!!! = " + messageID);
            }
        }
        singleton.viewingCurrentMessageArray = false;
    }

    public static void MessageClicked(int messageID)
    {
        log.Trace("MESSAGE CLICK TRYTRYTRY = " + messageID);
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            // A click counts only after activation; SmallMessageClicked below accepts Loaded
            // objects instead.
            if (tempMissionObj.MessageInfo.ID == messageID && tempMissionObj.MessageInfo.Status == MessageStatus.Activated)
            {                
                tempMissionObj.OnClick();                
                log.Trace("MESSAGE CLICKED!!!! = " + messageID);
            }
        }
        singleton.viewingCurrentMessageArray = false;
    }

    public static void SmallMessageClicked(int messageID)
    {
        log.Trace("SMALL MESSAGE CLICK TRYTRYTRY! " + messageID);
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID && tempMissionObj.MessageInfo.Status == MessageStatus.Loaded)
            {
                tempMissionObj.OnClick();                
                log.Trace("SMALL MESSAGE CLICKED!!!! = " + messageID);
            }
        }
        singleton.viewingCurrentMessageArray = false;   
    }

    public static void RemoveSmallMessage(int messageID)
    {
        log.Trace("MESSAGE REMOVE TRYTRTRY = " + messageID);
        singleton.viewingCurrentMessageArray = true;

        // Each pass marks at most one matching object and calls OnRemoval only after the foreach
        // has ended, outside the enumeration. The isMessageBeingRemoved mark keeps later passes
        // from picking the same object.
        bool noMoreSmallMessages = false;
        MessageObjectBase tempMissionObj = null;
        while (!noMoreSmallMessages)
        {
            MessageObjectBase removedObj = null;
            foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
            {
                tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
                // Objects without their handler component are skipped here.
                if (tempMissionObj == null)
                {
                    continue;
                }
                if (tempMissionObj.MessageInfo.ID == messageID && tempMissionObj.MessageInfo.Status == MessageStatus.Loaded && !tempMissionObj.isMessageBeingRemoved)
                {
                    tempMissionObj.isMessageBeingRemoved = true;
                    removedObj = tempMissionObj;
                    log.Trace("MESSAGE REMOVED!!!! = " + messageID);
                }
            }

            // The loop runs again after each removal, until no Loaded object with this ID is left
            // unflagged.
            if (removedObj != null)
            {
                removedObj.OnRemoval();
            }
            else
            {
                noMoreSmallMessages = true;
            }
            singleton.viewingCurrentMessageArray = false;   
        }
    }

    public static void MessageCompleted(int messageID)
    {
        log.Trace("MISSION COMPLETED!!! = "+ messageID);
        log.Trace("MISSION COMPLETED!!! = "+ messageID);
        log.Trace("MISSION COMPLETED!!! = " + messageID);
        // IDs are collected and Deactivate runs after the scan, because Deactivate enumerates the
        // same dictionary.
        List<int> completedIDs = new List<int>();
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID)
            {
                log.Trace("MISSION COMPLETED - MISSION FOUND IN CURRENT ARRAY!!! = " + messageID);
                // Only Activated or Failed objects can complete. Completable ones add one to
                // messagesCompleted and report progress to the server, and every completed one
                // goes into completedMessageArray.
                if (tempMissionObj.MessageInfo.Status == MessageStatus.Activated || tempMissionObj.MessageInfo.Status == MessageStatus.Failed)
                {
                    log.Trace("MISSION COMPLETED - MISSION COMPLETABLE = " + messageID);
                    tempMissionObj.MessageInfo.Status = MessageStatus.Complete;
                    completedIDs.Add(tempMissionObj.MessageInfo.ID);
                    if (tempMissionObj.MessageInfo.CanComplete)
                    {
                        messagesCompleted ++;
                        Singleton.CompleteMessageServerCall(messageID, tempMissionObj.MessageInfo.ProgressMetadata);
                    }
                    else
                    {
                        log.Trace("MISSION COMPLETED - MISSION NOT COMPLETEABLE");
                    }                    
                    Singleton.completedMessageArray.Add(tempMissionObj.MessageInfo);
                }
                else
                {
                    log.Trace("MISSION NOT COMPLETED BECAUSE NOT ACTIVE/FAILED = " + messageID);
                    log.Trace("MISSION NOT COMPLETED BECAUSE NOT ACTIVE/FAILED = " + messageID);
                    log.Trace("MISSION NOT COMPLETED BECAUSE NOT ACTIVE/FAILED = " + messageID);
                }
            }
        }
        singleton.viewingCurrentMessageArray = false;
        if (completedIDs.Count > 0)
        {
            foreach (int msgID in completedIDs)
            {
                Deactivate(msgID);
            }
        }
    }

    public static void Deactivate(int messageID)
    {
        PelranoLog.Ben("DEACTIVATE MISSION = " + messageID);
        PelranoLog.Ben("DEACTIVATE MISSION = " + messageID);
        PelranoLog.Ben("DEACTIVATE MISSION = " + messageID);
        GameObject messageObjToRemove = null;
        MessageInfo messageInfoToReactivate = null;
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            if (tempMissionObj.MessageInfo.ID == messageID)
            {
                log.Trace("MM - DEACTIVATE - " + tempMissionObj.MessageInfo.Title);
                messageObjToRemove = kvp.Key;
                // A message that cannot be completed goes back to the available list so it can be
                // shown again, unless its status is ForceQuit, in which case it is removed for
                // good.
                if(!tempMissionObj.MessageInfo.CanComplete && tempMissionObj.MessageInfo.Status != MessageStatus.ForceQuit)
                {
                    messageInfoToReactivate = tempMissionObj.MessageInfo;
                }
            }
        }
        singleton.viewingCurrentMessageArray = false;
        if (messageObjToRemove != null)
        {
            // Both the removal and the re-add run in coroutines that wait on the flags, so neither
            // has happened when Deactivate returns.
            Singleton.RemoveCurrentMessageObjectFromArray(messageObjToRemove);
        }
        if(messageInfoToReactivate != null)
        {
            Singleton.MakeMessageAvailable(messageInfoToReactivate);
        }
    }

    #endregion

    #region Quit Message Functions


        
//===========================================================================================================
    private void MakeMessageAvailable(MessageInfo message)
    {
        log.Trace("REACTIVATE MESSAGE");
        StartCoroutine(_MakeMessageAvailable(message));
    }


    IEnumerator _MakeMessageAvailable(MessageInfo message)
    {

        // Waits for kickoffs, adds and available-list scans, then appends the message and, during
        // a reload, counts down the pending re-adds.
        while (kickoffMessageInProgress || addingMessageInProgress || modifyingAvailableMessageArray || viewingAvailableMessageArray)
        {
            log.Trace("DEACTIVATE - WAITING TO DEACTIVATE MISSION");
            yield return new WaitForSeconds(0.25f);
        }

        addingMessageInProgress = true;
        
        PelranoLog.Ben("message re-added to available array = " + message.Title);
        availableMessageArray.Add(message);

        if (singleton.removingCurrentMissionsBeforeSwitchingUser > 0)
        {
            singleton.removingCurrentMissionsBeforeSwitchingUser --;
        }

        addingMessageInProgress = false;
    }

    private void RemoveCurrentMessageObjectFromArray(GameObject messageToRemove)
    {
        DebugDisplay.AddDebugText("DEACTIVATE - TRY TO REMOVE MISSION FROM ARRAY");
        StartCoroutine(RemoveCurrentMessageWhenArrayIsNotAccessed(messageToRemove));

    }

    IEnumerator RemoveCurrentMessageWhenArrayIsNotAccessed(GameObject messageToRemove)
    {
        // Waits for every flag except viewingCurrentMessageArray, then drops the dictionary entry
        // and destroys the GameObject and its handler at once.
        while (kickoffMessageInProgress || addingMessageInProgress || destroyingMessageInProgress || 
            modifyingAvailableMessageArray || viewingAvailableMessageArray)
        {
            yield return new WaitForSeconds(0.25f);
        }
        destroyingMessageInProgress = true;
        currentMessageObjectArray.Remove(messageToRemove);
        DestroyImmediate(messageToRemove);
        DebugDisplay.AddDebugText("MISSION DEACTIVATED - DESTROYEDDDDDD - ");
        destroyingMessageInProgress = false;
    }

    //*****************************************************************************/
    //    Server Calls
    //*****************************************************************************/

    List<MissionProgressAPIData> missionProgressAPICalls = new List<MissionProgressAPIData>();

    /// <summary>
    /// Batches progress reports in missionProgressAPICalls. On an empty list a new entry is added
    /// and SaveMessageData is sent with the list; otherwise an inactive entry with the same ID is
    /// updated in place, or a new entry is appended without a new request. Example: completing ID 5
    /// on an empty list sends a request, and completing ID 7 while entry 5 is still listed only
    /// appends it.
    /// </summary>
    private void CompleteMessageServerCall(int messageID, JSONObject metaData)
    {
        bool saveData = missionProgressAPICalls.Count == 0;
        if (!saveData)
        {
            foreach (MissionProgressAPIData dat in missionProgressAPICalls)
            {
                if (dat != null && !dat.active && dat.id == messageID)
                {
                    dat.progress = 4;
                    dat.complete = true;
                    dat.metadata = metaData;
                    return;
                }
            }
        }

        //didn't find, continue
        MissionProgressAPIData newData = new MissionProgressAPIData();
        newData.id = messageID;
        newData.progress = 4; //4 == complete
        newData.complete = true;
        newData.metadata = metaData;
        newData.active = false;
        missionProgressAPICalls.Add(newData);

        if (saveData)
        {
            NetworkManager.Singleton.SaveMessageData(missionProgressAPICalls, SaveMessageDataNetworkCallComplete);
        }
    }

    /// <summary>
    /// Only logs the end of the save request.
    /// </summary>
    public void SaveMessageDataNetworkCallComplete()
    {
        log.Trace("\tSaveMessageDataNetworkCallComplete");
    }
    #endregion
    //============================================================================================================

    #region Print Functions

    public static void PrintCurrentMessageQueue()
    {
        // Debug listing of live objects; it sets the viewing flag while enumerating, like the
        // other scans.
        DebugDisplay.AddDebugText("CURRENT Message QUEUE");
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            var tempMissionObj = (MessageObjectBase)kvp.Key.GetComponent(kvp.Value);
            DebugDisplay.AddDebugText("Message #" + tempMissionObj.MessageInfo.ID +
                " Message TITLE =" + tempMissionObj.MessageInfo.Title);
        }
        singleton.viewingCurrentMessageArray = false;
    }

    public static void PrintUnstartedMessageQueue()
    {
        PelranoLog.Ben("UNSTARTED Message QUEUE");
        foreach (MessageInfo info in Singleton.availableMessageArray)
        {
            PelranoLog.Ben("Message #" + info.ID + " Message TITLE =" + info.Title);
        }
    }

    bool IsMessageAvailable(string message_type)
    {
        // Sets the flag during the scan like the other available-list readers; StartTutorial and
        // the tutorial availability checks use it.
        viewingAvailableMessageArray = true;
        foreach (MessageInfo info in Singleton.availableMessageArray)
        {
            if (info.MissionType == message_type)
            {
                viewingAvailableMessageArray = false;                
                return true;
            }
        }
        viewingAvailableMessageArray = false;
        return false;
    }

    public static void PrintCompletedMessageQueue()
    {
        // Debug listing of completed entries, called from StartTutorial when at least one is
        // counted.
        DebugDisplay.AddDebugText("COMPLETED Message QUEUE");
        foreach (MessageInfo info in Singleton.completedMessageArray)
        {
            DebugDisplay.AddDebugText("Message #" + info.ID + " Message TITLE =" + info.Title);            
        }
    }
    //***--------------------------------------------------------------------***//
    // Helper Functions
    //***--------------------------------------------------------------------***//

    static List<GameObject> FindMessageObjectsOfType(Type type)
    {
        // Compares the stored handler type exactly, so objects whose handler is a subclass of type
        // are not returned.
        var objs = new List<GameObject>();
        singleton.viewingCurrentMessageArray = true;
        foreach (KeyValuePair<GameObject, Type> kvp in currentMessageObjectArray)
        {
            if (kvp.Value == type)
            {
                objs.Add(kvp.Key);
            }
        }
        singleton.viewingCurrentMessageArray = false;
        return objs;
    }
    #endregion


    /// <summary>
    /// Waits before full initialization to allow for all Dynamic Critters and Owned Items application
    /// </summary>
    void WaitForGalleryDiveIn(float delay)
    {
        // Runs the coroutine on the singleton's GameObject.
        singleton.StartCoroutine(_WaitForGalleryDiveIn(delay));
    }

    IEnumerator _WaitForGalleryDiveIn(float delay)
    {
        // After the delay, the intro starts the normal way and is skipped if no GalleryIntro entry
        // is available by then.
        yield return new WaitForSeconds(delay);

        singleton.InitializeMessage("GalleryIntro");
    }

    #region Helper Messages

    public void LoadHelperMessages()
    {
        // Once a load has succeeded, later calls return at once; a failed one leaves the flag
        // false, so the next LoadedAPI event retries.
        if (helperMessagesLoaded) { return; }

        PelranoLog.Ben("LOAD HELPER MESSAGES");

        // The request runs asynchronously, and its callback fills helpMessages.
        HTTP.Request theRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("helperMessages", null, null, null));
        theRequest.Send((request) =>
        {
            // On a network error only the credits and about texts switch to error wording; the
            // other texts keep their current values.
            if (NetworkManager.Singleton.NetworkError(request, false))
            {
                log.Trace("HELP MESSAGE DATA JSON IS NULL/BLANK");
                helpMessages.creditsTxt = "An error occurred loading this help message - please reference the Credits section of the FAQ for more details.";
                helpMessages.aboutTxt = "An error occurred loading this help message - please reference the About section of the FAQ for more details.";
                return;
            }

            PelranoLog.Ben("Helper JSON data = " + request.response.Text);
            var jsonResult = request.response.Object;

            // Each field is read on its own and falls back to its own text when missing or empty.
            // Example: a reply with about text but no credits keeps the server's about text and
            // shows the credits error text.
            if (jsonResult != null)
            {
                helpMessages.aboutTxt = (string)jsonResult["about"];
                if (helpMessages.aboutTxt.IsNullOrEmpty())
                {
                    log.Trace("HELPER MESSAGES - ABOUT TXT IS NULL OR EMPTY!");
                    helpMessages.aboutTxt = "An error occurred loading this help message - please reference the About section of the FAQ for more details.";
                }

                helpMessages.creditsTxt = (string)jsonResult["credits"];
                if (helpMessages.creditsTxt.IsNullOrEmpty())
                {
                    log.Trace("HELPER MESSAGES - CREDITS TXT IS NULL OR EMPTY!");
                    helpMessages.creditsTxt = "An error occurred loading this help message - please reference the Credits section of the FAQ for more details.";
                }

                helpMessages.panelLoadingTxt = (string)jsonResult["panelhelp"];
                if (helpMessages.panelLoadingTxt.IsNullOrEmpty())
                {
                    log.Trace("HELPER MESSAGES - panelLoadingTxt TXT IS NULL OR EMPTY!");
                    helpMessages.panelLoadingTxt = "Panel Loading...";
                }

                helpMessages.facebookConnectFailTxt = (string)jsonResult["facebookconnectfail"];
                if (helpMessages.facebookConnectFailTxt.IsNullOrEmpty())
                {
                    log.Trace("HELPER MESSAGES - facebookConnectFailTxt TXT IS NULL OR EMPTY!");
                    helpMessages.facebookConnectFailTxt = "Please try again. If you continue to encounter problems, contact support@oceanapp.example";
                }
                else
                {
                    PelranoLog.Ben("HELPER MESSAGES - facebookConnectFailTxt = " + helpMessages.facebookConnectFailTxt);
                }

                helpMessages.facebookConnectSuccessTxt = (string)jsonResult["facebookconnectsuccess"];
                if (helpMessages.facebookConnectSuccessTxt.IsNullOrEmpty())
                {
                    log.Trace("HELPER MESSAGES - facebookConnectSuccessTxt TXT IS NULL OR EMPTY!");
                    helpMessages.facebookConnectSuccessTxt = "Facebook Account Successfully Connected! \n\n Enjoy your free credits!";                    
                }
                else
                {
                    PelranoLog.Ben("HELPER MESSAGES - facebookConnectSuccessTxt = " + helpMessages.facebookConnectSuccessTxt);
                }

                // Marked as loaded only on this path, so both failure branches allow a retry.
                helperMessagesLoaded = true;
            }
            else
            {
                log.Trace("HELP MESSAGE DATA JSON IS NULL/BLANK");
                helpMessages.creditsTxt = "An error occurred loading this help meessage - please reference the Credits section of the FAQ for more details.";
                helpMessages.aboutTxt = "An error occurred loading this help meessage - please reference the About section of the FAQ for more details.";
            }
        });
    }

    void TutorialStarted()
    {
        // While true, a reload in LoadMessages leaves live messages in place instead of tearing
        // them down.
        internalTutorialActive = true;
    }

    void TutorialFinished()
    {
        // Cleared 30 seconds after the tutorial finishes, so a reload in that window still keeps
        // the live messages.
        TimingManager.setTimeout(30f,
            () => {
                internalTutorialActive = false;
            }
        );
    }

    #endregion
}

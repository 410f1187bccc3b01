/*
 * Queues and draws short info-panel side messages built from templates fetched from the server.
 * _LoadSideMessages requests the template list, and LoadSideMessageImages then fetches each
 * template's icon. The static creators (SocialVariantTag, PointsReward and the tutorial ones) copy
 * a template by its "type", stamp it with an id and state flags, and queue it in
 * futureSideMessageArray. If the templates have not loaded yet, the creators return without
 * queuing anything. Each UpdateSideMessages call, made from drawing code, moves queued messages
 * into currentSideMessageArray when updateNow is set, draws the messages stacked in one group, and
 * deletes those marked "remove" once the loop ends. Update re-arms updateNow after a pass has
 * completed, so queue moves and state changes happen on the first pass after each Update.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public delegate void ConnectionPointsRewardMessageCreatedDelegate();

/// <summary>
/// A MonoBehaviour that lives on its own GameObject, created on first access to Singleton.
/// </summary>
public class InfoPanelMessageManager : MonoBehaviour {
    private static InfoPanelMessageManager singleton = null;
    private static GameObject singletonGameObject = null;
	private static object singletonLock = new object();
	private static Log log = Log.GetLog(typeof(InfoPanelMessageManager).FullName);
    /// <summary>
    /// Double-checked lock: the first access creates a GameObject named
    /// "InfoPanelMessageManagerObject" with this component on it, and later accesses return that
    /// same component.
    /// </summary>
    public static InfoPanelMessageManager Singleton {
        get {
			if (singleton == null) {
				lock (singletonLock) {
					if (singleton == null) {
						log.Trace("Instantiating - INFOPANELMESSAGEMANAGER");
						singletonGameObject = new GameObject ();
						singleton = singletonGameObject.AddComponent<InfoPanelMessageManager> ();
						singletonGameObject.name = "InfoPanelMessageManagerObject";
					}
				}
			}
            return singleton;
        }
    }

	/// <summary>
	/// Raised by PointsReward right after a points message is queued; MOClickTutorial attaches its
	/// OnClick here, so each points reward counts as one tutorial click.
	/// </summary>
	public ConnectionPointsRewardMessageCreatedDelegate ConnectionPointsRewardMessageCreated;
    /// <summary>
    /// The template list parsed from the server response; it stays null until a load succeeds, and
    /// GetBasicMessageData returns null while it is null.
    /// </summary>
    ArrayList sideMessageList;
    /// <summary>
    /// Messages created between draw passes; they move into currentSideMessageArray on the next
    /// pass that runs with updateNow set.
    /// </summary>
    List<Hashtable> futureSideMessageArray = new List<Hashtable>();
    /// <summary>
    /// Messages flagged "remove" during a draw pass; they are removed only after the loop, because
    /// changing currentSideMessageArray inside its foreach would throw.
    /// </summary>
    List<Hashtable> deleteSideMessageArray = new List<Hashtable>();
    List<Hashtable> currentSideMessageArray = new List<Hashtable>();
    /// <summary>
    /// Starts at 1 and rises by one with each queued message, so ids follow creation order.
    /// </summary>
    public int uniqueMessageID = 1;
    public float killCountLimit = 10;

    public int sideMsgGroupXPos;
    public int sideMsgGroupYPos;
    public int sideMsgGroupWidth;
    public int sideMsgGroupHeight;
    public int sideMsgGroupXBuffer = 30;
    public int sideMsgGroupYBuffer = 30;

    public int sideMsgObjXPos;
    public int sideMsgObjYPos;
    public int sideMsgObjSmallWidth = 150;
    public int sideMsgObjNormalWidth = 225;
    public int sideMsgObjCurrentWidth;
    public int sideMsgObjNormalHeight = 45;
    public int sideMsgObjLargeHeight = 90;
    public int sideMsgObjCurrentHeight;

    public int sideMsgCloseBtnXPos;
    public int sideMsgCloseBtnYPos;
    public int sideMsgCloseBtnWidth = 20;
    public int sideMsgCloseBtnHeight = 20;

    public int sideMsgIconXPos;
    public int sideMsgIconYPos;
    public int sideMsgIconWidth = 30;
    public int sideMsgIconHeight = 30;

    public int sideMsgTxtXPos;
    public int sideMsgTxtYPos;
    public int sideMsgTxtWidth;
    public int sideMsgTxtHeight;

    /// <summary>
    /// Handshake with Update: a pass that runs with updateNow set clears it and sets
    /// updateComplete, and Update then sets updateNow again on the next frame.
    /// </summary>
    public bool updateNow = true;
    public bool updateComplete = false;
    public int sideMsgInitialXPos;

    // SKIN REFERENCES
    GUIStyle borderStyle;
    GUIStyle txtNormalStyle;
    GUIStyle txtPointsStyle;
    GUIStyle prevConnectionStyle;
    GUIStyle findFishStyle;
    GUIStyle txtCurrent;
	/// <summary>
	/// Clearing the static means a later access to Singleton builds a fresh instance instead of
	/// returning this one.
	/// </summary>
	void OnApplicationQuit() {
		singleton = null;
	}

    void Awake(){
    }

    /// <summary>
    /// Lays out the message group from screen metrics. For example, the group width is 225 + 30 =
    /// 255, the icon y is (45 - 30) / 2 = 7 with integer division, and the text width is 225 - 5 =
    /// 220.
    /// </summary>
    void Start() {
        sideMsgGroupWidth = sideMsgObjNormalWidth + sideMsgGroupXBuffer;
        sideMsgGroupYPos = CameraManager.ScreenVOffset + (int)GUITopRow.bigIconHeight + sideMsgGroupYBuffer;
        sideMsgGroupHeight = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - sideMsgGroupYPos - (int)GUIPersonalPanel.btnHeight;

        sideMsgGroupXPos = CameraManager.ScreenWidth / 2;
        sideMsgGroupHeight = 260;
        // Places the 260-pixel-high group so its bottom edge sits just above the personal panel
        // buttons; with ScreenVOffset 0, ScreenHeight 600 and btnHeight 40 the y is 600 - 260 - 40
        // = 300.
        sideMsgGroupYPos = CameraManager.ScreenVOffset + CameraManager.ScreenHeight - sideMsgGroupHeight - (int)GUIPersonalPanel.btnHeight;

        sideMsgObjCurrentHeight = sideMsgObjNormalHeight;

        sideMsgIconXPos = 10;
        sideMsgIconYPos = (sideMsgObjCurrentHeight - sideMsgIconHeight) / 2;

        sideMsgTxtHeight = sideMsgObjCurrentHeight;
        sideMsgTxtXPos = 5;
        sideMsgTxtWidth = sideMsgObjNormalWidth - sideMsgTxtXPos;
        sideMsgTxtYPos = 0;

    
        sideMsgInitialXPos = CameraManager.ScreenLeft + (CameraManager.ScreenWidth / 2);
            
        borderStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("border");
        txtNormalStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("txt-description");
        txtPointsStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("txt-points");
        prevConnectionStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("txt-prevconnection");
        findFishStyle = GUIGraffitiManager.Singleton.GUIInfoPanelMessageSkinRef.FindStyle("txt-findfish");
            
        
		// Reports the list sizes once now, then on every tracking callback until OnDestroy
		// detaches the handler.
		MemoryUsageLogging();
		MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
    }

	private void MemoryUsageLogging() {
		MemoryManager.TrackArray("InfoPanelMessageManager.futureSideMessageArray", futureSideMessageArray.Capacity, futureSideMessageArray.Count);
		MemoryManager.TrackArray("InfoPanelMessageManager.deleteSideMessageArray", deleteSideMessageArray.Capacity, deleteSideMessageArray.Count);
		MemoryManager.TrackArray("InfoPanelMessageManager.currentSideMessageArray", currentSideMessageArray.Capacity, currentSideMessageArray.Count);
	}

    public static void LoadSideMessages(){
        Singleton._LoadSideMessages();      
    }

    public void _LoadSideMessages(){
        log.Trace("LOAD INFO PANEL Side Messages!");
        
        // A GET to the "sideMessages" endpoint; the templates are kept only if the callback parses
        // a JSON array.
        HTTP.Request sideMessagesRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("sideMessages", null, null, null));

        sideMessagesRequest.Send((request) => {
            // On a network error, the method returns and sideMessageList keeps whatever it held
            // before, which is null on the first load.
            if (NetworkManager.Singleton.NetworkError(request, false)) {	return; }

            sideMessageList = request.response.Array;
            
            if(sideMessageList == null){
                Debug.LogWarning("Could not parse side message JSON!");
                return;
            }
            // load side message images
            StartCoroutine(LoadSideMessageImages());
        });
    }

    /// <summary>
    /// Icons load one at a time, in list order. A template whose icon fails to load keeps a null
    /// "iconImg" and draws with the default icon.
    /// </summary>
    private IEnumerator LoadSideMessageImages(){
        PelranoLog.Ben("LOAD INFO PANEL SIDE MESSAGE IMAGES ENTERED");
        foreach(Hashtable msg in sideMessageList) {
            // Hashtable.Add throws if the template already has an "iconImg" key; the null entry
            // marks "no icon yet" for DrawSideMessage.
            msg.Add("iconImg", null);

            string fileName = (string)msg["iconUrl"];
            // A URL that begins with "http", in any case, is used as it is; any other value is
            // appended to apiImageAssetsURL, so "icons/a.png" becomes apiImageAssetsURL +
            // "icons/a.png".
            string fullImageFilePath = (fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0) ? fileName : NetworkManager.apiImageAssetsURL + fileName;
            WWW imageBundleRequest = new WWW(fullImageFilePath);
            // Waits for each download before starting the next one.
            yield return imageBundleRequest;

            if (NetworkManager.Singleton.NetworkError(imageBundleRequest.error, fullImageFilePath, false)) { 
                PelranoLog.Ben("SIDE MESSAGE MANAGER - message icon img load - NETWORK ERROR");
                continue;
            }
            msg["iconImg"] = imageBundleRequest.texture;
        }
        AllMessagesLoaded();
    }
    
    private void AllMessagesLoaded(){
        log.Trace("ALL INFO PANEL SIDE MESSAGES LOADED!");
    }
    

    // THESE NEXT FUNCTIONS ARE CALLED VIA OTHER SCRIPTS TO ADD A SIDE MESSAGE
    public static void SocialVariantTag() {
        PelranoLog.Ben("INFO PANEL SIDE MSG - USER TAGGED OWNED FISH");
        
        // The template comes back as a shallow copy, so the keys added below go only onto this
        // message and the template stays reusable.
        Hashtable msg_data = Singleton.GetBasicMessageData("socialtag");
        if(msg_data == null){
            Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
            return;
        }

        // "remove" is what the draw loop collects for deletion; "setToRemove" is set by
        // RemoveMessages and turned into "remove" by UpdateMessageState; "xpos" is the horizontal
        // offset of the drawn message.
        msg_data.Add("id", Singleton.uniqueMessageID);
        msg_data.Add("remove", false);
        msg_data.Add("xpos", 0);
        msg_data.Add("setToRemove", false);

        Singleton.uniqueMessageID++;
        Singleton.futureSideMessageArray.Add(msg_data);
    }

    public static void ClickTutorialPrevConnected() {
        PelranoLog.Ben("INFO PANEL SIDE MSG - USER TAGGED CONNECTED FISH ALREADY");
        
        Hashtable msg_data = Singleton.GetBasicMessageData("tutorialprevconnected");
        if(msg_data == null){
            Debug.LogWarning("COULD NOT FIND tutorialprevconnected SIDEMESSAGE DATA");
            return;
        }

        msg_data.Add("id", Singleton.uniqueMessageID);
        msg_data.Add("remove", false);
        msg_data.Add("xpos", 0);
        msg_data.Add("setToRemove", false);
        
        Singleton.uniqueMessageID++;
        Singleton.futureSideMessageArray.Add(msg_data);

        // A previous-connection message is followed by a find-fish message, both queued in this
        // order, unless the find-fish template is missing.
        ClickTutorialFindFish();
    }

    public static void ClickTutorialFindFish() {
        PelranoLog.Ben("INFO PANEL SIDE MSG - TUTORIAL FIND NEW FISH");
        
        Hashtable msg_data = Singleton.GetBasicMessageData("tutorialfindnewfish");
        if(msg_data == null){
            Debug.LogWarning("COULD NOT FIND tutorialfindnewfish SIDEMESSAGE DATA");
            return;
        }

        msg_data.Add("id", Singleton.uniqueMessageID);
        msg_data.Add("remove", false);
        msg_data.Add("xpos", 0);
        msg_data.Add("setToRemove", false);
        
        Singleton.uniqueMessageID++;
        Singleton.futureSideMessageArray.Add(msg_data);
    }

    public static void PointsReward(int points) {
        
        PelranoLog.Ben("SIDE MSG - USER POINTS = " + points);

        Hashtable msg_data = Singleton.GetBasicMessageData("pointsreward");
        
        if(msg_data == null){
            Debug.LogWarning("COULD NOT FIND SOCIAL TAGGED SIDEMESSAGE DATA");
            return;
        }

        msg_data.Add("id", Singleton.uniqueMessageID);
        msg_data.Add("remove", false);
        msg_data.Add("xpos", 0);
        msg_data.Add("setToRemove", false);

        string tmp_text = (string)msg_data["text"];
        // Fills the points placeholder; a template text such as "You earned [n] points" with
        // points 25 becomes "You earned 25 points".
        msg_data["text"] = tmp_text.Replace("[n]",points.ToString());

        Singleton.uniqueMessageID++;
        Singleton.futureSideMessageArray.Add(msg_data);

        // Raised after the message is queued, so handlers run while it still sits in
        // futureSideMessageArray; the Singleton access above has already created the instance.
        if(singleton.ConnectionPointsRewardMessageCreated != null) {
            singleton.ConnectionPointsRewardMessageCreated();
        }
    }

    /// <summary>
    /// A linear scan in list order: entries that are null or have no "type" are skipped, the first
    /// match wins when types repeat, and the method returns null when nothing matches.
    /// </summary>
    private Hashtable GetBasicMessageData(string message_type){

        if(sideMessageList == null) {
            return null;
        }
        PelranoLog.Ben("GetBasicMessageData - " + message_type);
        PelranoLog.Ben("sideMessageList COUNT - " + sideMessageList.Count);
        foreach(Hashtable hash in sideMessageList) {
            
            if(hash == null || ! hash.Contains("type")) {
                continue;
            }

            if (message_type == (string)hash["type"]) {
                return new Hashtable(hash);
            }
        }

        return null;
    }

    public static void UpdateSideMessages(){
        Singleton._UpdateSideMessages();
    }

    void _UpdateSideMessages() {
        // The flag is read once so that the whole pass, including the completion step at the end,
        // uses the same value.
        bool doUpdateNow = updateNow;   
        if(doUpdateNow){
            AddNewMessagesToArray();
        }

        // With nothing to show, the method returns before updateComplete is set, so updateNow
        // stays true and newly queued messages are still picked up on the next call.
        if(Singleton.currentSideMessageArray.Count == 0) {
            return;
        }

        // Messages stack from the top of the group, 5 pixels apart; at height 45 they sit at y 0,
        // 50 and 100.
        sideMsgObjYPos = 0;

        GUI.BeginGroup(new Rect(sideMsgGroupXPos, sideMsgGroupYPos, sideMsgGroupWidth, sideMsgGroupHeight));
        foreach(Hashtable side_msg in currentSideMessageArray){
            if(side_msg == null){
                PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
                return;
            }

            if(doUpdateNow){
                UpdateMessageState(side_msg);
            }

            // State changes and removal still happen while the panel is hidden; only the drawing
            // is skipped.
            if(GUIStateManager.isInfoPanelVisible) {
                DrawSideMessage(side_msg);
            }

            // Uses the height that DrawSideMessage set for this message; when nothing is drawn,
            // the height from the last drawn message is used.
            sideMsgObjYPos += (sideMsgObjCurrentHeight + 5);

            // The Contains check stops a message from being queued twice for deletion.
            if((bool)side_msg["remove"] && ! deleteSideMessageArray.Contains(side_msg)) {
                deleteSideMessageArray.Add(side_msg);
            }
        }
        GUI.EndGroup();

        // remove any messages that are in the deleteSideMessageArray
        RemoveMessagesFromCurrentArray();
        
        if(doUpdateNow){
            updateNow = false;   
            updateComplete = true;
        }

    }

    /// <summary>
    /// Moves every queued message in order and notifies MessageManager through "messageId" for
    /// those that carry a "MessageObject". The queue is cleared only after the loop, because
    /// clearing it inside the loop would break enumeration.
    /// </summary>
    void AddNewMessagesToArray(){

        if(futureSideMessageArray.Count == 0) {
            return;
        }

        foreach(Hashtable msg_data in futureSideMessageArray) {
            currentSideMessageArray.Add(msg_data);
            if(msg_data["MessageObject"] != null) {
                MessageManager.StartMessage((int)msg_data["messageId"]);
            }
        }
        futureSideMessageArray.Clear();
    }

    /// <summary>
    /// Once one pass has completed, this re-arms updateNow on every frame.
    /// </summary>
    public void Update() {
        if(updateComplete){
            updateNow = true;   
        }
    }

    /// <summary>
    /// Only flags the messages. They leave the list on the next pass run with updateNow, through
    /// UpdateMessageState and the deletion step. Messages still waiting in futureSideMessageArray
    /// are not flagged.
    /// </summary>
    public void RemoveMessages(){
        if(currentSideMessageArray.Count > 0){
            PelranoLog.Ben("REMOVE THE MESSAGES!!!!");
            foreach(Hashtable msg_data in currentSideMessageArray) {
                if(msg_data == null){
                    PelranoLog.Ben("SIDE MESSAGE == NULL - BAIL");
                    continue;
                }

                msg_data["setToRemove"] = true;
            }
        }
    }

    /// <summary>
    /// Resets the horizontal offset to 0. A message with a "rooted" entry never turns setToRemove
    /// into remove, but a click in DrawSideMessage can still remove it.
    /// </summary>
    void UpdateMessageState(Hashtable side_msg){
        side_msg["xpos"] = 0;

        if(side_msg["rooted"] != null) {
            return;
        }

        if((bool)side_msg["setToRemove"]){
            side_msg["remove"] = true;
        }
    }



    /// <summary>
    /// Picks the text style by "type"; only the two tutorial types draw an icon, and every type
    /// currently uses the normal height of 45.
    /// </summary>
    void DrawSideMessage(Hashtable side_msg){
        bool hasIcon = false;
        if((string)side_msg["type"] == "pointsreward") {
            txtCurrent = txtPointsStyle;
            sideMsgObjCurrentHeight = sideMsgObjNormalHeight;
        } else if((string)side_msg["type"] == "tutorialprevconnected") {
            txtCurrent = prevConnectionStyle;
            sideMsgObjCurrentHeight = sideMsgObjNormalHeight;
            hasIcon = true;
        } else if((string)side_msg["type"] == "tutorialfindnewfish") {
            txtCurrent = findFishStyle;
            sideMsgObjCurrentHeight = sideMsgObjNormalHeight;
            hasIcon = true;
        } else {
            txtCurrent = txtNormalStyle;
            sideMsgObjCurrentHeight = sideMsgObjNormalHeight;
        }

        sideMsgObjCurrentWidth = sideMsgObjNormalWidth;

        // With xpos 0 this is 0 + 225 - 20 = 205.
        sideMsgCloseBtnXPos = (int)side_msg["xpos"] + sideMsgObjCurrentWidth - sideMsgCloseBtnWidth;

        sideMsgCloseBtnYPos = 0;

        // Child group for one message; the labels, icon and buttons below are positioned relative
        // to it.
        GUI.BeginGroup(new Rect((int)side_msg["xpos"], sideMsgObjYPos, sideMsgGroupWidth, sideMsgObjCurrentHeight));

        // background border
        GUI.Label(new Rect(0, 0, sideMsgObjCurrentWidth, sideMsgObjCurrentHeight), string.Empty, borderStyle);

        // text
        GUI.Label(new Rect(sideMsgTxtXPos, sideMsgTxtYPos, sideMsgTxtWidth, sideMsgTxtHeight), (string)side_msg["text"], txtCurrent);
        
        if(hasIcon) {
            // Falls back to the default icon when the icon failed to load and "iconImg" is still
            // null.
            GUI.DrawTexture( new Rect(sideMsgIconXPos, sideMsgIconYPos, sideMsgIconWidth, sideMsgIconHeight), (side_msg["iconImg"] != null) ? (Texture2D)side_msg["iconImg"] : GUIMasterManager.singleton.defaultSideMessageIcon);
        }
        // close button
        bool clicked = false;
   
        // An invisible button over the top strip, 205 x 20 at the default sizes; a click here
        // counts the same as a click on the body.
        if (GUI.Button(new Rect(0,0,sideMsgObjCurrentWidth - sideMsgCloseBtnWidth,sideMsgCloseBtnHeight), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none)) {
           
            clicked = true;
        }

        // A tooltip area is set up only when none exists yet.
        if(!GUIMasterManager.IsTooltipSetup()) {
            GUIMasterManager.SetupToolTip(0, sideMsgCloseBtnHeight, sideMsgObjCurrentWidth, "NO HOVER");
        }

        // message click
        if (GUI.Button(new Rect(0,sideMsgCloseBtnHeight,sideMsgObjCurrentWidth,sideMsgObjCurrentHeight - sideMsgCloseBtnHeight), new GUIContent(string.Empty, "NO HOVER"), GUIStyle.none)) {
           
            clicked = true;
        }

        if(!GUIMasterManager.IsTooltipSetup()) {
            GUIMasterManager.SetupToolTip(0, sideMsgObjCurrentHeight - sideMsgCloseBtnHeight, sideMsgObjCurrentWidth, "NO HOVER");
        }

        
        // The action runs once per message, because "remove" is set at the end of it and the draw
        // loop then collects the message for deletion.
        if( clicked && ! (bool)side_msg["remove"]){
            PelranoLog.Ben("SIDEMESSAGE - EXECUTE ACTION BRAVO");
            if(side_msg["travel"] != null) {
                // "travel" holds a sphere index stored as an int; the cast throws for any other
                // boxed type.
                int sphere_id = (int)side_msg["travel"];
                PelranoLog.Ben("SIDEMESSAGE - TRAVEL TO SPHERE = " + sphere_id);
                bool go_there = true;
                // Travel to the whale sphere is skipped when the player is already there or is loading
                // it. Otherwise it is forced through the cinematic.
                if(sphere_id == (int)SphereIndex.WHALE){
                    if (SphereManager.GetCurrentSphere() == (int)SphereIndex.WHALE || SphereManager.GetLoadingSphere() == (int)SphereIndex.WHALE){
                       go_there = false;
                    } else {
                        GUIStateManager.forceCinematic = true;
                    }
                }

                if(go_there) {
                    GUIStateManager.TravelToSphere(sphere_id);
                }
            }

            // Opens the large webview with the template's "js-singlepanel" and "panel-singlepanel"
            // strings.
            if(side_msg["js-singlepanel"] != null) {
                GUIStateManager.OpenAndFocusLargeWebview((string)side_msg["js-singlepanel"], (string)side_msg["panel-singlepanel"]);
            }

            if(side_msg["MessageObject"] != null) {
                MessageManager.SmallMessageClicked((int)side_msg["messageId"]);
            }                
            else {
                PelranoLog.Ben("SIDE MESSAGE NOT A FACEBOOK MESSAGE BOOOO");
            }
            
            // Clicking a points-reward message also opens the credits help panel.
            if((string)side_msg["type"] == "pointsreward") {
                GUIStateManager.OpenCreditsHelpPanel();
            }
            side_msg["remove"] = true;
        }

        GUIMasterManager.DrawTooltipForGroup();

        GUI.EndGroup();
    }

    /// <summary>
    /// Tells MessageManager about each linked message, then removes it from the current list;
    /// removing a message that is already gone has no effect. Clearing afterwards empties the queue
    /// for the next pass.
    /// </summary>
    void RemoveMessagesFromCurrentArray(){
        foreach(Hashtable msg in deleteSideMessageArray) {
            if(msg["MessageObject"] != null) {
                    MessageManager.RemoveSmallMessage((int)msg["messageId"]);
            }
            currentSideMessageArray.Remove(msg);

            PelranoLog.Ben("MESSAGE SUCCESSFULLY REMOVED");
        }
        deleteSideMessageArray.Clear();
    }

    /// <summary>
    /// Detaches the tracking callback so MemoryManager stops calling into a destroyed component.
    /// </summary>
    public void OnDestroy(){
        MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
        
    }

    public delegate void SideMessageCallbackFunc();
}

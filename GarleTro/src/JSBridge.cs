/*
 * Connects the web panels hosted in UWK views with the Unity game in both directions. Init resets
 * the UWK bridge, publishes the screen size on a "Unity" object and binds each named JavaScript
 * callback to a static handler here. A handler receives its payload as strings in args.Args, often
 * JSON, and updates user, purchase, sphere, camera or panel state through the game's managers. The
 * other direction builds JavaScript text and evaluates it either in one named panel or in every
 * valid panel, skipping the view that sent the triggering event. Several handlers finish by
 * invoking the static delegates, which other code assigns in order to hear about purchases,
 * donations, upgrades and merged accounts.
 */
using System;
using System.Collections;
using System.Text;

using UnityEngine;

using UWK;

public delegate void HabitatPurchaseCallbackDelegate();
public delegate void WhaleDonationCallbackDelegate();
public delegate void ProUpgradeCallbackDelegate();
public delegate void FacebookMergedAccountDelegate();


public class JSBridge
{
    /// <summary>
    /// Invoked only from OnUserDonated, and only while the current sphere is the whale sphere; when
    /// no handler is set, a donation takes the fallback path there instead.
    /// </summary>
    public static GenericDelegate UserDonated;
    public static HabitatPurchaseCallbackDelegate HabitatPurchaseCallback;
    public static WhaleDonationCallbackDelegate WhaleDonationCallback;
    public static ProUpgradeCallbackDelegate ProUpgradeCallback;
    public static FacebookMergedAccountDelegate FacebookMergedAccountSuccess;

    private static Log log = Log.GetLog(typeof(JSBridge).FullName);
    /// <summary>
    /// Completion callback for every EvaluateJavaScript call made here; it reads the evaluation
    /// result string out of the plugin using the command's first two integer parameters.
    /// </summary>
    private static void HandleResult(System.Object sender, UWK.CommandProcessEventArgs args)
    {
		UWK.Command command = args.Cmd; // Issued command

		string result = UWK.Plugin.GetString(command.iParams[0], command.iParams[1]);
    }

    /// <summary>
    /// Runs script in one panel looked up by name; an unknown panel, a panel without a view or an
    /// invalid view is skipped silently, with no error raised.
    /// </summary>
    public static void ExecuteJavascriptInPanel( string panelName, string javascript )
    {
        Panel panel = PanelManager.GetPanel(panelName);
        // The checks run in this order because each later member is reached through the earlier
        // one.
        if (panel != null && panel.view != null && panel.view.View != null && panel.view.View.Valid)
        {
            panel.view.View.EvaluateJavaScript(javascript, HandleResult);
        }
    }

    /// <summary>
    /// Broadcasts script to every registered panel. Passing the UWKView that raised the event as
    /// sender keeps the script from echoing back into the page that caused it; with a null sender,
    /// or one that is not a UWKView, no panel is skipped on that ground.
    /// </summary>
    public static void ExecuteJavascript(string javascript, System.Object sender)
    {
        Hashtable panels = PanelManager.GetPanels();

        UWKView senderAsView = sender as UWKView;
        foreach (Panel panel in panels.Values)
        {

            if( (panel == null) || (panel.view == null) || (panel.view.View == null) || (!panel.view.View.Valid) || (panel.view.View == senderAsView) )
            {
                continue;
            }

            panel.view.View.EvaluateJavaScript(javascript, HandleResult);
        }
    }

	//
	// SERVER EVENT RECEIVERS
	//

    public static void OnTestCallback(System.Object sender, BridgeEventArgs args)
    {
        log.Debug("Got OnTestCallback");
    }

    /// <summary>
    /// Handles a login reported by a web page, with the user record as JSON in Args[0]. When
    /// decoding fails nothing changes; otherwise authenticated is cleared before UpdateMyUserData
    /// runs with httpAuth set, and LoggedInWithinUWK listeners then get the record's email field.
    /// </summary>
    public static void OnLoggedIn(System.Object sender, BridgeEventArgs args)
    {
        log.Trace("Got a login event from UWK with user data: " + args.Args[0]);

        bool success = false;
        Hashtable user_data_hashtable = JSON.JsonDecode(args.Args[0], ref success) as Hashtable;

        if (!success) { return; }

        UserManager.Singleton.authenticated = false;
        UserManager.Singleton.UpdateMyUserData(user_data_hashtable, httpAuth: true);

        // The cast needs the "email" value to be a string or null; any other JSON type throws
        // InvalidCastException.
        if (UserManager.Singleton.LoggedInWithinUWK != null) { UserManager.Singleton.LoggedInWithinUWK((string)user_data_hashtable["email"]); }
    }

    /// <summary>
    /// Decodes the payload only when something listens on SignedUp. The new record is parsed into a
    /// separate UserData, so MyUser still holds the pre-signup state when the two are compared.
    /// </summary>
    public static void OnSignedUp(System.Object sender, BridgeEventArgs args)
    {
        log.Trace("Got a signup event from UWK with user data: " + args.Args[0]);

        if (UserManager.Singleton.SignedUp != null)
        {
            bool success = false;
            Hashtable user_data_hashtable = JSON.JsonDecode(args.Args[0], ref success) as Hashtable;

            if (!success) { return; }

            UserData user_data = new UserData();
            UserManager.ParseUserData(user_data, user_data_hashtable);

            // True only when a guest becomes a full account: MyUser.isGuest true and a parsed
            // isGuest of false gives true, while guest-to-guest or full-to-full gives false.
            UserManager.Singleton.SignedUp(UserManager.MyUser.isGuest && !user_data.isGuest);
        }
    }

    public static void OnClick(System.Object sender, BridgeEventArgs args)
    {
        log.Trace("Got OnClick");
    }

	//
	// PLATFORM EVENTS
	//

	public static void RaiseClickedVariant( int variantId, int ownedVariantId, int userId, bool first_time_click )
	{
        // Sends the click to all panels, with the flag written as a number: variantId 5,
        // ownedVariantId 9, userId 3 and a first click give
        // {variantId:5,ownedId:9,userId:3,firstClick:1}. The typeof guard makes pages without
        // elneDex ignore the script instead of throwing.
        string javascript = "if(typeof(elneDex)!='undefined'&&elneDex){elneDex.ClickedVariant.Raise({variantId:" + variantId + ",ownedId:" + ownedVariantId + ",userId:" + userId + ",firstClick:" + (first_time_click ? 1 : 0) + "});}";
        // A null sender means no panel is excluded.
        ExecuteJavascript(javascript, null);
	}

    /// <summary>
    /// Args[0] is a JSON object that may carry a variant purchase, a sphere purchase or both; each
    /// part is handled on its own when its field is present.
    /// </summary>
    public static void OnPurchaseCompleted(System.Object sender, BridgeEventArgs args)
    {
        log.Trace("Got OnPurchaseCompleted");
        log.Trace("  Purchase data: " + args.Args[0]);

        JSONObject purchaseJSON = new JSONObject(args.Args[0]);

        JSONObject variantidJSON = purchaseJSON.GetField("variantid");
        JSONObject sphereidJSON = purchaseJSON.GetField("sphereid");

        if (variantidJSON != null)
        {
            int variantid = (int)variantidJSON.n;

            // Also get owned variants JSON
            JSONObject ownedVariantsJSON = purchaseJSON.GetField("ownedvariants");
            // Without an ownedvariants list the purchase counts as one item; a list of three
            // entries makes PurchaseComplete receive 3.
            int count = 1;
            if( ownedVariantsJSON != null )
            {
                count = ownedVariantsJSON.list.Count;
            }

            // A variant id of zero or less skips the purchase notice, yet an ownedvariants list is
            // still applied below.
            if (variantid > 0)
            {
                NetworkManager.Singleton.PurchaseComplete(variantid , count);
                // Passing sender along keeps the page that reported the purchase from receiving
                // its own event back.
                ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.VariantPurchased.Raise( " + variantid + " ); }", sender);
            }

            if( ownedVariantsJSON != null )
            {
                DatabaseManager.UpdateOwnedItems_OLD( ownedVariantsJSON );
            }
        }

        if (sphereidJSON != null)
        {
            int sphereid = (int)sphereidJSON.n;

            if (sphereid > 0)
            {
                int scoreReward = ScoreDataManager.GetRewardForAction("purchased_sphere");
                UserManager.Singleton.AddPoints(scoreReward);

                SphereDataManager.SetOwned(sphereid);
                // The flag is set before TravelToSphere so that the trip is already marked as
                // following a purchase when travel starts.
                GUIStateManager.isTravelingAfterSpherePurchase = true;
                GUIStateManager.TravelToSphere(sphereid);
                ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.SpherePurchased.Raise( " + sphereid + " ); }", sender);

                // Listeners hear of a habitat purchase only after ownership, travel and the panel
                // event are done.
                if (HabitatPurchaseCallback != null) { HabitatPurchaseCallback(); }
            }
        }
    }

    public static void TravelToSphere(System.Object sender, BridgeEventArgs args)
    {
        log.Trace("Got TravelToSphere");

        // Args[0] must be numeric text; anything else makes Convert.ToInt32 throw FormatException.
        int sphereId = System.Convert.ToInt32(args.Args[0]);

        log.Trace("  Sphere id: " + sphereId);

        // Travel is requested only when the sphere differs from the current one.
        if( SphereManager.GetCurrentSphere() != sphereId )
        {
            GUIStateManager.TravelToSphere(sphereId);
        }
    }

    public static void FollowOwnedVariant( System.Object sender, BridgeEventArgs args )
    {
        log.Trace("Got FollowOwnedVariant " + args.Args.Length );

        int ownedVariantId = System.Convert.ToInt32(args.Args[0]);

        // The camera switches to follow the item before the floating and webview UI is closed.
        CameraManager.AutoSwitchToFollowOwnedVariant( ownedVariantId, false );
        GUIStateManager.CloseAllFloatingAndWebviewUI();
    }

    public static void GiftSent( System.Object sender, BridgeEventArgs args )
    {
        log.Trace("Got GiftSent");

        int count = System.Convert.ToInt32(args.Args[0]);

        MessageManager.FacebookPostPromptGeneric( "giftsent", count );
    }

    /// <summary>
    /// Runs after an upgrade made on the web side. Ownership data is fetched again so pro status is
    /// refreshed, the UI is closed and the success message shown, and only then is
    /// ProUpgradeCallback invoked if set.
    /// </summary>
    public static void ProUpgrade( System.Object sender, BridgeEventArgs args )
    {
        log.Trace("Got ProUpgrade");

        // get sphere ownership data to update pro status
        UserManager.Singleton.GetSphereOwnershipData();
        GUIStateManager.CloseAllFloatingAndWebviewUI();
        MessageManager.ProUpgradeSuccess();

		if ( ProUpgradeCallback != null ) { ProUpgradeCallback.Invoke(); }
    }

	public static void ViewWhaleCinematic( System.Object sender, BridgeEventArgs args )
    {
        log.Trace("Got View Whale Cinematic");

		// Set before the travel call so that the trip to the whale sphere plays its cinematic.
		GUIStateManager.forceCinematic = true;

		GUIStateManager.TravelToSphere((int)SphereIndex.WHALE);
    }

    /// <summary>
    /// Calls VariantIsNowInScene once for each key of the counts table that the simulation fills,
    /// that is, once per variant present whatever its count.
    /// </summary>
    public static void OnOwnedVariantsLoaded(System.Object sender, BridgeEventArgs args)
    {
        log.Trace("Got OwnedVariantsLoaded");

        Hashtable variantCounts = new Hashtable();
        SimInstance.Instance.GetVariantCountsInScene(variantCounts);

        // The keys must be boxed ints, or the foreach cast throws InvalidCastException.
        foreach (int index in variantCounts.Keys)
        {
            VariantIsNowInScene(index);
        }
    }
    
    /// <summary>
    /// Sent invites hide the invite UI with true; a cancel, below, passes false.
    /// </summary>
    public static void OnFacebookInvitesSent(System.Object sender, BridgeEventArgs args)
    {
        Facebook.HideInvite(true);

    }
    
    public static void OnFacebookInvitesCancelled(System.Object sender, BridgeEventArgs args)
    {
        Facebook.HideInvite(false);
    }

    public static void UserCreditsUpdated(System.Object sender, BridgeEventArgs args)
    {
        int value = System.Convert.ToInt32( args.Args[0] );
        log.Trace("Got UserCreditsUpdated with new value: " + value);

        // Overwrites the credit total rather than adding to it.
        UserManager.MyUser.credits = value;
    }

    public static void UserRequestedLogin(System.Object sender, BridgeEventArgs args)
    {
        GUIStateManager.OpenLogin();
    }

    public static void NicknameUpdated(System.Object sender, BridgeEventArgs args)
    {
        string newName = Convert.ToString(args.Args[0]);
        UserManager.UpdateMyUserNickname(newName);
    }

    public static void ClickUserAvatar(int user_id)
    {
        ClickUserAvatar(user_id.ToString());
    }

    /// <summary>
    /// Escapes backslashes first and quotes second so the id can sit inside a single-quoted
    /// JavaScript string: a'b becomes a\'b and a\b becomes a\\b. Escaping quotes first would get
    /// their added backslashes doubled. A null id concatenates as an empty string, so the event
    /// receives ''.
    /// </summary>
    public static void ClickUserAvatar(String user_guid_or_id)
    {
        PelranoLog.Ben("CLICK USER AVATAR = " + user_guid_or_id);

        string escapedId = user_guid_or_id == null ? null : user_guid_or_id.Replace("\\", "\\\\").Replace("'", "\\'");
        
        ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.ClickedUserAvatar.Raise( '" + escapedId + "' ); }", null);
    }

    public static void ClickedPanelAvatar(System.Object sender, BridgeEventArgs args)
    {
        PelranoLog.Ben(" USER CLICKED AVATAR IN PANEL!!");

        // Args[0] is handed to OpenUserProfile as raw text.
        GUIStateManager.OpenUserProfile(args.Args[0]);
    }

    public static void VariantIsNowInScene(int variantId)
    {
    }

    public static void VariantIsNowNotInScene(int variantId)
    {
    }
    
	/// <summary>
	/// Args[0] is the numeric user id and Args[1] is passed on unparsed, so a call with fewer than
	/// two arguments throws IndexOutOfRangeException.
	/// </summary>
	public static void VisitUserSphere(System.Object sender, BridgeEventArgs args) 
    {
        int userId = System.Convert.ToInt32(args.Args[0]);

        NetworkManager.Singleton.GetOwnedVariantsForUserId( userId, args.Args[1] );
	}
    
    /// <summary>
    /// Names an owned item from a JSON object carrying userownedvariantid and name; a JSON null
    /// payload is ignored.
    /// </summary>
    public static void UserNamedVariant(System.Object sender, BridgeEventArgs args)
    {
        JSONObject userOwnedVariantJSON = new JSONObject(args.Args[0]);
        if (userOwnedVariantJSON != null && userOwnedVariantJSON.type != JSONObject.Type.NULL)
        {
            int userOwnedVariantId = JSONObject.LookupInt(userOwnedVariantJSON, "userownedvariantid");
            string variantName = JSONObject.Lookup(userOwnedVariantJSON, "name");
            DatabaseManager.NameOwnedItem(userOwnedVariantId, variantName);
        }
    }

    public static void TrackEvent(System.Object sender, BridgeEventArgs args)
    {
        // Forwards all arguments as one metrics record; Metrics.ReportWithValue sets the stored
        // layout.
        Metrics.Report(args.Args);
    }

    /// <summary>
    /// Opens the image chooser and then subscribes for its result; AvatarUploadedComplete removes
    /// itself on its first call.
    /// </summary>
    public static void ChooseAvatar(System.Object sender, BridgeEventArgs args)
    {
        SyncManager.Singleton.ChooseAvatar();

        SyncManager.Singleton.UploadImageCompleted += AvatarUploadedComplete;
    }

    /// <summary>
    /// Closed, Failure and NonImageFile all raise AvatarUploadFailed in every panel, Success
    /// reopens the settings view in UserPanel only, and other values do nothing.
    /// </summary>
    public static void AvatarUploadedComplete(ImageUploadResult result)
    {
        // Unsubscribing first makes each subscription serve a single upload.
        SyncManager.Singleton.UploadImageCompleted -= AvatarUploadedComplete;

        switch (result)
        {
            case ImageUploadResult.Closed:
                ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.AvatarUploadFailed.Raise(); }", null);
                break;

            case ImageUploadResult.Success:
                ExecuteJavascriptInPanel("UserPanel", "panel.ShowUserSettings();");
                break;

            case ImageUploadResult.Failure:
            case ImageUploadResult.NonImageFile:
                ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.AvatarUploadFailed.Raise(); }", null);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Gives the same outcomes as the success and failure cases above, for uploads finished on the
    /// web side.
    /// </summary>
    public static void AvatarUploadedWebSuccess()
    {
        ExecuteJavascriptInPanel("UserPanel", "panel.ShowUserSettings();");
    }

    public static void AvatarUploadedWebFailure()
    {
        ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.AvatarUploadFailed.Raise(); }", null);
    }

	public static void FacebookDeniedPermission( System.Object sender, BridgeEventArgs args )
	{
		Facebook.HideAuth( false ); // denied
	}

	public static void FacebookGrantedPermission( System.Object sender, BridgeEventArgs args )
	{
		Facebook.HideAuth( true ); // granted
	}

    /// <summary>
    /// Treats a merge like a login. A decode failure changes nothing; otherwise the user data is
    /// updated as in OnLoggedIn, points are fetched again, and FacebookMergedAccountSuccess is
    /// invoked if set.
    /// </summary>
    public static void FacebookMergedAccount(System.Object sender, BridgeEventArgs args)
    {
        PelranoLog.Ben("JSBRIDGE - FACEBOOK ACCOUNT MERGED");
        PelranoLog.Ben("JSBRIDGE - FACEBOOK ACCOUNT MERGED");
        PelranoLog.Ben("JSBRIDGE - FACEBOOK ACCOUNT MERGED");

        log.Trace("Got a login event from UWK with user data: " + args.Args[0]);

        bool success = false;
        Hashtable user_data_hashtable = JSON.JsonDecode(args.Args[0], ref success) as Hashtable;

        if (!success) { return; }

        UserManager.Singleton.authenticated = false;
        UserManager.Singleton.UpdateMyUserData(user_data_hashtable, httpAuth: true);

        UserManager.Singleton.GetPoints();

        if (FacebookMergedAccountSuccess != null)
        {
            FacebookMergedAccountSuccess();
        }
    }

    /// <summary>
    /// Adds the first argument as points; with no arguments AddPoints receives 0.
    /// </summary>
    public static void UserGotPoints(System.Object sender, BridgeEventArgs args)
    {

        int points = 0;
        if (args.Args.Length > 0)
        {
            points = Convert.ToInt32(args.Args[0]);
            log.Trace("  New Points: " + points);
        }

        UserManager.Singleton.AddPoints(points);
    }


    public static void UpdateUserPoints(System.Object sender, BridgeEventArgs args)
    {
        // A guest never triggers a points update.
        if (UserManager.MyUser.isGuest) { return; }
        log.Warning("PANEL TRIGGER :: UPDATE THE USER POINTS");
        UserManager.Singleton.UpdateUserPoints();
    }

    public static void JSLog(System.Object sender, BridgeEventArgs args)
    {
        log.Debug("JAVASCRIPT LOG: " + args.Args[0]);
    }

    /// <summary>
    /// Logs the error and also reports it as the metric record Exception, JavascriptError, message.
    /// </summary>
    public static void JSErrorLog(System.Object sender, BridgeEventArgs args)
    {
        log.Warning("JAVASCRIPT ERROR: " + args.Args[0]);

        Metrics.Report(new string[] { "Exception", "JavascriptError", args.Args[0] });
    }

    /// <summary>
    /// Takes the handler path only when UserDonated is set and the player is in the whale sphere,
    /// with WhaleDonationCallback following. Otherwise the whale sphere is marked owned, a
    /// cinematic is forced, travel starts and SpherePurchased is raised in every panel except the
    /// sender.
    /// </summary>
    public static void OnUserDonated(System.Object sender, BridgeEventArgs args)
    {
		if( UserDonated != null && SphereManager.GetCurrentSphere() == (int)SphereIndex.WHALE )
		{
			PelranoLog.Ben("JSBRIDGE - USER DONATED - SUCCESS!!!");
			PelranoLog.Ben("JSBRIDGE - USER DONATED - SUCCESS!!!");
			
			UserDonated();

            if ( WhaleDonationCallback != null ) { WhaleDonationCallback(); }
		}
		else
		{
			PelranoLog.Ben("JSBRIDGE - USER DONATED - WHALE CINEMATIC CALLBACK FAILED!!!");
			PelranoLog.Ben("JSBRIDGE - USER DONATED - WHALE CINEMATIC CALLBACK FAILED!!!");

    		GUIStateManager.forceCinematic = true;

    		SphereDataManager.SetOwned((int)SphereIndex.WHALE);
            GUIStateManager.TravelToSphere((int)SphereIndex.WHALE);

            ExecuteJavascript(" if ( typeof( elneDex ) != 'undefined' && elneDex ) { elneDex.SpherePurchased.Raise( " + 15 + " ); }", sender);
		}
    }

    /// <summary>
    /// Applies layout and display settings sent by a panel's script to the panel named in the JSON
    /// "panel" field. Each key is optional and applied on its own. A missing panel field or an
    /// unknown panel logs a warning and changes nothing.
    /// </summary>
    public static void OnPanelConfig(System.Object sender, BridgeEventArgs args)
    {
        bool success = false;
        Hashtable config = JSON.JsonDecode(args.Args[0], ref success) as Hashtable;

        // Logged before the success check, so malformed payloads also show up in the log.
        Debug.Log("OnPanelConfig config=" + args.Args[0]);

        if (!success) { return; }

        string panelName;
        if( config.ContainsKey("panel") )
        {
            panelName = config["panel"].ToString();
        }
        else
        {
            log.Warning("OnPanelConfig: panel not specified");
            return;
        }

        Panel panel = PanelManager.GetPanel(panelName);
        if (panel == null) { log.Warning("OnPanelConfig: panel: " + panelName + " not found."); return; }

        // Numbers pass through float first so that decimal text is accepted. Convert.ToInt32 then
        // rounds to nearest with ties to even, so "120.4" and "120.5" both become 120 while
        // "121.5" becomes 122. Parsing uses the current culture.
        if (config.ContainsKey("width"))    { panel.view.Width = System.Convert.ToInt32(  System.Convert.ToSingle( config["width"].ToString() ) ); }
        if (config.ContainsKey("height"))   { panel.view.Height = System.Convert.ToInt32( System.Convert.ToSingle( config["height"].ToString() ) ); }
        if (config.ContainsKey("left"))     { panel.view.PositionX = System.Convert.ToInt32(System.Convert.ToSingle( config["left"].ToString() ) ); }
        if (config.ContainsKey("bottom"))   { panel.view.PositionY = System.Convert.ToInt32(System.Convert.ToSingle( config["bottom"].ToString() ) ); }
        if (config.ContainsKey("opacity"))  { panel.view.View.Transparency = System.Convert.ToSingle(config["opacity"].ToString() ); }

        if (config.ContainsKey("display"))
        {
            string display = config["display"].ToString();
            // Only the exact text "none" hides the panel; any other display value shows it through
            // PanelManager.
            if(display == "none")
            {
                panel.view.Hide();
                GUIStateManager.CloseWebkitViewWithAudio();
            }
            else
            {
               PanelManager.ShowPanel(panelName);
            }
        }

        if (config.ContainsKey("smartRects"))
        {
            string useSmartRects = config["smartRects"].ToString();
            // Only the exact lowercase "true" enables smart rects; every other value, including
            // "True", disables them.
            if (useSmartRects == "true") { panel.view.View.SmartRects = true; }
            else { panel.view.View.SmartRects = false; }
        }

        if (config.ContainsKey("eval"))
        {
            // The script runs only in the configured panel and is not broadcast.
            ExecuteJavascriptInPanel(panelName, config["eval"].ToString());
        }

    }

    public static void OnResetHUD(System.Object sender, BridgeEventArgs args)
    {
        DebugDisplay.singleton.toggleHUD(true);
    }

	public static void OnPause( System.Object sender, BridgeEventArgs args )
	{
		PauseControl.PublicSetPause( true );
	}

	public static void OnResume( System.Object sender, BridgeEventArgs args )
	{
		PauseControl.PublicSetPause( false );
	}

    /// <summary>
    /// Sets up the page-to-Unity calls. Reset comes first so earlier bindings and properties are
    /// dropped before the new set is added. Pages then see a Unity object with ScreenHeight and
    /// ScreenWidth as strings, plus one callback for each name bound below.
    /// </summary>
    public static void Init()
    {
        log.Info("Binding Javascript Methods...");

        UWK.Bridge.Reset();
        UWK.Bridge.SetProperty("Unity", "workaround", "workaround");
        UWK.Bridge.SetProperty("Unity", "ScreenHeight", CameraManager.ScreenHeight.ToString());
        UWK.Bridge.SetProperty("Unity", "ScreenWidth", CameraManager.ScreenWidth.ToString());

        UWK.Bridge.BindCallback("Unity", "TestCallback", OnTestCallback);
        UWK.Bridge.BindCallback("Unity", "LoggedIn", OnLoggedIn);
        UWK.Bridge.BindCallback("Unity", "SignedUp", OnSignedUp);
        UWK.Bridge.BindCallback("Unity", "VisitUserSphere", VisitUserSphere);
		UWK.Bridge.BindCallback( "Unity", "UserNamedVariant", UserNamedVariant );
        UWK.Bridge.BindCallback("Unity", "Click", OnClick);
        UWK.Bridge.BindCallback("Unity", "PurchaseCompleted", OnPurchaseCompleted);
        UWK.Bridge.BindCallback("Unity", "TravelToSphere", TravelToSphere);
		UWK.Bridge.BindCallback( "Unity", "FollowOwnedVariant", FollowOwnedVariant );

        UWK.Bridge.BindCallback("Unity", "OwnedVariantsLoaded", OnOwnedVariantsLoaded);
        UWK.Bridge.BindCallback("Unity", "FacebookInvitesSent", OnFacebookInvitesSent);
        UWK.Bridge.BindCallback("Unity", "FacebookInvitesCancelled", OnFacebookInvitesCancelled);
        UWK.Bridge.BindCallback("Unity", "UserCreditsUpdated", UserCreditsUpdated);
        UWK.Bridge.BindCallback("Unity", "UserRequestedLogin", UserRequestedLogin);
        UWK.Bridge.BindCallback("Unity", "NicknameUpdated", NicknameUpdated);

        UWK.Bridge.BindCallback("Unity", "GiftSent", GiftSent);
        UWK.Bridge.BindCallback("Unity", "ProUpgrade", ProUpgrade);
        UWK.Bridge.BindCallback("Unity", "ViewWhaleCinematic", ViewWhaleCinematic);

        UWK.Bridge.BindCallback("Unity", "ChooseAvatar", ChooseAvatar);
		UWK.Bridge.BindCallback( "Unity", "ClickedPanelAvatar", ClickedPanelAvatar );

        UWK.Bridge.BindCallback("Unity", "UpdateUserPoints", UpdateUserPoints);
        UWK.Bridge.BindCallback("Unity", "UserGotPoints", UserGotPoints);

		UWK.Bridge.BindCallback( "Unity", "UserDonated", OnUserDonated );

        UWK.Bridge.BindCallback("Unity", "JSLog", JSLog);
        UWK.Bridge.BindCallback("Unity", "JSErrorLog", JSErrorLog);

        UWK.Bridge.BindCallback("Unity", "FacebookMergedAccount", FacebookMergedAccount);
        UWK.Bridge.BindCallback("Unity", "TrackEvent", TrackEvent);

        UWK.Bridge.BindCallback("Unity", "FacebookDeniedPermission", FacebookDeniedPermission);
        UWK.Bridge.BindCallback("Unity", "FacebookGrantedPermission", FacebookGrantedPermission);

        UWK.Bridge.BindCallback("Unity", "PanelConfig", OnPanelConfig);

        UWK.Bridge.BindCallback("Unity", "ResetHUD", OnResetHUD);

		UWK.Bridge.BindCallback( "Unity", "Pause", OnPause );
		UWK.Bridge.BindCallback( "Unity", "Resume", OnResume );
		
        // database delegates
        DatabaseManager.VariantIsNowInScene += VariantIsNowInScene;
        DatabaseManager.VariantIsNowNotInScene += VariantIsNowNotInScene;
    }
}

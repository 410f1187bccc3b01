/*
 * Acts as the client's single network hub. Awake picks the API and asset base addresses from
 * environment variables. The first Update sends a status ping whose reply fills the static api
 * table that GetAPIURL resolves request paths from. After that reply, Update starts the version
 * check, which leads to user data and login; LoggedIn, hooked to the user manager's login event,
 * then fires the starting-sphere, sphere, set and package requests. Those replies, the ownership
 * event and the version result each set a flag and call CheckForBasicDataComplete, which enters
 * the first sphere once all five are set. Failures go through the NetworkError overloads, which
 * either warn or quit.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Text;
using System.Timers;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.CodeDom.Compiler;
using Tavis;
using Tavis.UriTemplates;
using System.Reflection;
using System.Globalization;
using HTTP;
using CalraTia;
using System.Linq.Expressions;

/// <summary>
/// Handlers receive a flag that starts as true; CheckForBasicDataComplete stops before entering the
/// first sphere when a handler sets it to false.
/// </summary>
public delegate void BasicDataBlockerDelegate(ref bool is_blocked);
public delegate void SingleUserReceivedFunc(string user_guid, UserData user);
public delegate void JSONReceivedFunc(JSONObject json);
public delegate void SingleVariantReceivedFunc(int variant_id, string data);
public delegate void VariantsReceivedFunc(string data);
public delegate void VisitorReceivedFunc(int userId, string guestData);
public delegate void TwoTexturesReceivedFunc(Texture tex, Texture tex2);
public delegate void Texture2DReceivedFunc(Texture2D tex);
public delegate void LoadMessages(JSONObject messages);
/// <summary>
/// The three object arguments are stored with the bundle request and handed back unchanged to this
/// callback, both on success and after the final failed attempt, when the bundle is null.
/// </summary>
public delegate void LoadBundleReceivedFunc(AssetBundle asset_bundle, object arg1, object arg2, object arg3);

//--------------------------------------------------------------
//--------------------------------------------------------------
//--------------------------------------------------------------
public class NetworkManager : MonoBehaviour {
    
    /// <summary>
    /// Set in Awake to the instance that woke most recently; static methods such as
    /// GetOwnedVariants and ClaimGift reach instance members through it, so an instance must have
    /// woken before they run.
    /// </summary>
    private static NetworkManager singleton = null;
    /// <summary>
    /// Only Awake changes this, from the BLU_GRAFFITI_SERVER variable; with no variable set the
    /// production base address is used.
    /// </summary>
    private ServerTarget serverTarget = ServerTarget.PRODUCTION;
    /// <summary>
    /// Used only when the server target is CUSTOMBELOW; Awake replaces both custom addresses from
    /// BLU_LOCAL_SERVER when the server type is local.
    /// </summary>
    private string customBaseURL = "http://you.reef.example";
    private string customBaseAssetsURL = "http://you.reef.example/localfiles/public/";

    /// <summary>
    /// Filled in by Awake after the target switch and any BLU_API_SERVER override; GetAPIURL
    /// prefixes every resolved path with it.
    /// </summary>
    public static string apiBaseURL;
    public static string apiBaseAssetURL = null;
    /// <summary>
    /// Built from the API base address, not the asset base, so image loads follow BLU_API_SERVER
    /// rather than BLU_ASSET_SERVER.
    /// </summary>
    public static string apiImageAssetsURL;
    public static string apiAudioBundleURL = null;
    public string editorCustomBaseURL = "http://you.reef.example";
    public string editorCustomBaseAssetsURL = "http://you.reef.example/localfiles/public/";
    public ServerTarget editorServerTarget;

    /// <summary>
    /// Lower bound sent as createdSince by GetOwnedVariants; it advances to the time of each
    /// successful request, so every poll only asks for items created since the previous one.
    /// </summary>
    DateTime lastOwnedTime;

    /// <summary>
    /// Optional hook consulted by CheckForBasicDataComplete; see BasicDataBlockerDelegate for how
    /// its flag is read.
    /// </summary>
    public static BasicDataBlockerDelegate BasicDataBlocker = null;
    bool getRoamerStatusActive = false;
    bool heartbeatActive = false;
    /// <summary>
    /// True when the final API base address equals the production address, including when
    /// BLU_API_SERVER points there.
    /// </summary>
    public static bool runningOnProduction = false;
    int startingSphereId = -1;

    public static string verifyBundleError = null;

    private float heartbeatTime = 60f;     // beat at this rate unconditionally
    public float pollTime = 2f;
    private float giftCheckTime = 20f;

    /// <summary>
    /// Update uses these two flags to send the status ping once and to hold back all later startup
    /// work until its reply has been processed.
    /// </summary>
    bool initialPingRequested = false;
    bool initialPingComplete = false;

    /// <summary>
    /// Guards so that Update starts the version check only once; versionCheckSucceeded is one of
    /// the five conditions CheckForBasicDataComplete waits for.
    /// </summary>
    bool versionCheckRequested = false;
    bool versionCheckSucceeded = false;

    /// <summary>
    /// Makes sure user data is requested once, whether the version check runs or is skipped.
    /// </summary>
    bool userDataRequested = false;

    /// <summary>
    /// Startup completion flags, cleared by InitForNewUser on each login and set by the matching
    /// reply handlers just before they call CheckForBasicDataComplete.
    /// </summary>
    bool allSpheresLoaded = false;
    bool allSetsLoaded = false;
    bool sphereOwnershipDataLoaded = false;
    bool queriedStartingSphere = false;
    private bool basicDataInitialized = false;
    public ArrayList externalCalls = new ArrayList();
    public ArrayList loadBundles = new ArrayList();
    /// <summary>
    /// Set by CookiesChanged whenever the cookie jar changes; Update writes the jar to PlayerPrefs
    /// and clears it, so several changes in one frame cost one save.
    /// </summary>
    bool cookiesAreDirty = false;
    bool pollOn = false;
    public bool editorDoVersionCheck = false;
    bool requestVisitorActive = false;

    public int userCredits = 0;

    /// <summary>
    /// Maps each top-level API key to either a path string or a table of named sub-paths. It stays
    /// null until InitialStatusPing stores the server's urls table, and GetAPIURL and GetAssetURL
    /// return null until then.
    /// </summary>
    public static Hashtable api = null;
    /// <summary>
    /// InitialStatusPing stores seconds counted from DateTime tick zero here, and
    /// ServerTimeAsDateTime converts back using that same origin.
    /// </summary>
    static double lastKnownServerTime = 0;     // unix time
    /// <summary>
    /// Value of Time.realtimeSinceStartup, in seconds, that lastKnownServerTime corresponds to,
    /// shifted back by half the ping's round trip.
    /// </summary>
    static double lastServerTimeUpdate = 0;

    /// <summary>
    /// Appended to apiBaseURL to form the address of the initial status ping.
    /// </summary>
    private static string apiRoot = "/api";

    // For debugging connections.
    public static int shortCircuitedStartingSphere = -1;
    /// <summary>
    /// Default for GetMyVersionCheck; the BLU_UPGRADE_CHECK environment variable can override it.
    /// </summary>
    public static bool doVersionCheck = true;

    public DateTime currentTime;

    /// <summary>
    /// Invoked once basic data is complete, just before the starting sphere is set up.
    /// </summary>
    public GenericDelegate LoadedSphereData;
    /// <summary>
    /// Invoked by InitialStatusPing right after the api table is stored, so listeners can already
    /// call GetAPIURL from inside it.
    /// </summary>
    public static GenericDelegate LoadedAPI;
    private static Log log = Log.GetLog(typeof(NetworkManager).FullName);

    /// <summary>
    /// Returns -1 until a starting sphere is chosen by GetStartingSphere, the short-circuit setting
    /// or the owned-sphere fallback.
    /// </summary>
    public int GetStartingSphereId() {
        return startingSphereId;
    }

    public bool BasicDataInitialized {
        get { return basicDataInitialized; }
        set { basicDataInitialized = value; }
    }

    public static NetworkManager Singleton {
        get {
            return singleton;
        }
    }

    /// <summary>
    /// Extrapolates the server clock from the last ping by adding the local seconds elapsed since
    /// then. With lastKnownServerTime at 1000 and 7.5 seconds passed since lastServerTimeUpdate it
    /// returns 1007.5. Before the ping both fields are zero, so it returns seconds since the app
    /// started.
    /// </summary>
    public static double ServerTime {
        get {
            return lastKnownServerTime + (Time.realtimeSinceStartup - lastServerTimeUpdate);
        }
    }

    public static DateTime ServerTimeAsDateTime {
        get {
            // Seconds are scaled by TimeSpan.TicksPerSecond (10,000,000), so 1.5 seconds becomes
            // 15,000,000 ticks; this inverts the subtraction from tick zero done when the ping
            // reply is parsed.
            long ticks = (long)(ServerTime * TimeSpan.TicksPerSecond);
            return new DateTime(ticks, DateTimeKind.Utc);
        }
    }

    /// <summary>
    /// Uses the same pattern InitialStatusPing parses, with literal T and Z around the time and
    /// three digits of milliseconds; the value is not converted, so callers should pass a UTC time.
    /// </summary>
    public static string GetServerTimeString(DateTime dateTime) {
        return dateTime.ToString("yyyy-MM-dd\\THH:mm:ss.fff\\Z");
    }

    /// <summary>
    /// Resolves a named endpoint to a full URL. A per-object urls table is tried first, then the
    /// api table; a string entry is used directly, while a table entry needs subApiURL. Unknown
    /// names and calls made before the ping are logged and yield null.
    /// </summary>
    public static string GetAPIURL(string topApiURL, string subApiURL = null, Hashtable urls = null, Hashtable insert_data = null) {
        if (api == null) {
            string error_string = "GetAPIURL is not initialized. Value(s) [" + topApiURL + "]";
            if (subApiURL != null) error_string += " [" + subApiURL +  "]";
            error_string += " were passed in.";
            log.Error(error_string);
            return null;
        }

        // Check to see if there are urls paths defined for this item. (Mostly used in 
        // pagination loops.

        string result = null;
        if (urls != null) {
            // When the urls table lacks the key, the null path concatenates to apiBaseURL alone,
            // so result is not null and the api lookup below is skipped.
            result = apiBaseURL + (string)urls[topApiURL];
        }

        // Check for regular URLs.
        if (result == null && api.ContainsKey(topApiURL)) {
            var top_url_array = api[topApiURL];
            // A table entry given no subApiURL matches neither branch, leaving result null and
            // reaching the unknown-value error below. A missing sub key concatenates as empty and
            // yields the bare base address.
            if (top_url_array is Hashtable && subApiURL != null) {
                Hashtable urlArray = (Hashtable)api[topApiURL];
                result = apiBaseURL + urlArray[subApiURL];
            } else if (top_url_array is string) {
                // A string entry ignores subApiURL apart from the error log and returns the
                // top-level path anyway.
                if (subApiURL != null) {
                    log.Error("Unknown subApiURL [" + subApiURL + "] passed into GetAPIURL [" + topApiURL + "]");
                }
                result = apiBaseURL + (string)top_url_array;
            }
        }

        // Check to see if there are URL parameters and fill them in from self.urls if the URL was found.
        if (result != null) {
            // Paths containing braces are URI templates. userid and userguid are always bound from
            // the logged-in user first. insert_data is applied afterwards, so it can replace them,
            // which is how GetOwnedVariantsForUser targets another user; a {userid} segment with a
            // user ID of 42 resolves to 42.
            if (result.Contains("{")) {
                UriTemplate url_template = new UriTemplate(result);
                url_template.SetParameter("userid", UserManager.MyUser.userID.ToString());
                url_template.SetParameter("userguid", UserManager.MyUser.userGUID);

                // Optional url inserted keys - will be turned dto strings when the url is resolved down below
                if (insert_data != null) {
                    foreach (DictionaryEntry kp in insert_data) {
                        // Values keep their type; a List<string>, as passed by
                        // _GetMultipleVariants, is expanded by the template as a list rather than
                        // as a single string.
                        url_template.SetParameter((string)kp.Key, kp.Value);
                    }
                }

                return url_template.Resolve();
            } else {
                return result;
            }
        } else {
            string error_string = "Unknown value(s) [" + topApiURL + "]";
            if (subApiURL != null) error_string += " [" + subApiURL +  "]";
            error_string += " were passed into GetAPIURL!";
            log.Error(error_string);
            return null;
        }
    }

    /// <summary>
    /// Only prefixes apiBaseAssetURL, but still returns null until the api table is loaded, which
    /// ties asset URLs to the same startup gate as API URLs.
    /// </summary>
    public static string GetAssetURL(string apiURL) {
        if (api == null) {
            return null;
        } else {
            string result;
            result = apiBaseAssetURL + apiURL;
            return result;
        }
    }

    /// <summary>
    /// Moves the createdSince bound back to a fixed early date so the next GetOwnedVariants asks
    /// for the full owned list; used in Awake and on each login.
    /// </summary>
    public void ResetLastOwnedTime() {
        lastOwnedTime = DateTime.Parse("2010-1-1");
    }


    /// <summary>
    /// Picks the server target, derives every base address and starts analytics. Precedence runs
    /// from BLU_GRAFFITI_SERVER, to the per-target address, to the BLU_API_SERVER and
    /// BLU_ASSET_SERVER overrides, so an override wins over any target.
    /// </summary>
    void Awake() {
        log.Trace("awakening");

        singleton = this;
        getRoamerStatusActive = false;
        heartbeatActive = false;

        ResetLastOwnedTime();

        // Values starting with qa map to QA and values ending in sandbox map to SANDBOX before the
        // exact names are tried. Those two tests are case-sensitive, while local, dev, stage,
        // junior and production are matched after lowercasing.
        string server_type = Environment.GetEnvironmentVariable("BLU_GRAFFITI_SERVER");

        if (server_type != null) {
            log.Debug("server_type from environment :: " + server_type);
            if (server_type.StartsWith("qa")) {
                serverTarget = ServerTarget.QA;
            } else if (server_type.EndsWith("sandbox")) {
                serverTarget = ServerTarget.SANDBOX;
            } else {
                switch (server_type.ToLower()) {
                case "local":
                    serverTarget = ServerTarget.CUSTOMBELOW;
                    // Both custom addresses are taken from BLU_LOCAL_SERVER, the asset address
                    // being that value with a fixed public-files path appended.
                    customBaseURL = Environment.GetEnvironmentVariable("BLU_LOCAL_SERVER");
                    customBaseAssetsURL = customBaseURL + "/localfiles/public/";
                    break;
                case "dev":
                    serverTarget = ServerTarget.DEV;
                    break;
                case "stage":
                    serverTarget = ServerTarget.STAGE;
                    break;
                case "junior":
                    serverTarget = ServerTarget.JUNIOR;
                    break;
                case "production":
                    serverTarget = ServerTarget.PRODUCTION;
                    break;
                default:
                    log.Warning("Ignoring unknown server type " + server_type);
                    break;
                }
            }
        }

        // Default asset address for every target; only CUSTOMBELOW, SANDBOXVARS with
        // BLU_SANDBOX_ASSETS, and BLU_ASSET_SERVER replace it.
        apiBaseAssetURL = "http://assets.reef.example/public/";

        string baseURL;
        switch (serverTarget) {
        case ServerTarget.CUSTOMBELOW:
            baseURL = customBaseURL;
            apiBaseAssetURL = customBaseAssetsURL;
            break;
        // The sandbox API and asset addresses each fall back to fixed values when their variable
        // is absent.
        case ServerTarget.SANDBOXVARS:
            baseURL = "http://reef.example";
            string sandboxURL = Environment.GetEnvironmentVariable("BLU_SANDBOX_API");
            if (sandboxURL != null) baseURL = sandboxURL;
            string sandboxAssetsURL = Environment.GetEnvironmentVariable("BLU_SANDBOX_ASSETS");
            if (sandboxAssetsURL != null) apiBaseAssetURL = sandboxAssetsURL;
            break;
        case ServerTarget.DEV:
            baseURL = "http://dev.reef.example";
            break;
        case ServerTarget.SANDBOX:
            baseURL = "http://sandbox.reef.example";
            break;
        case ServerTarget.QA:
        case ServerTarget.JUNIOR:
            // server_type cannot be null here, because only the environment branch above selects
            // QA or JUNIOR. The lowercased value becomes the host prefix, so a value of qa2 gives
            // a qa2 host.
            baseURL = "http://" + server_type.ToLower() + ".reef.example";
            break;
        case ServerTarget.STAGE:
            baseURL = "http://stage.reef.example";
            break;
        case ServerTarget.PRODUCTION:
            baseURL = "http://reef.example";
            break;
        default:
            // Any target without a case in this switch stops startup with an exception.
            throw new Exception("Unknown server type: " + server_type);
        }

        string api_override = Environment.GetEnvironmentVariable("BLU_API_SERVER");
        if (api_override != null) {
            log.Debug("BLU_API_SERVER override from environment :: " + api_override);
            baseURL = api_override;
        }

        string asset_override = Environment.GetEnvironmentVariable("BLU_ASSET_SERVER");
        if (asset_override != null) {
            log.Debug("BLU_ASSET_SERVER override from environment :: " + asset_override);
            apiBaseAssetURL = asset_override;
        }

        // Compares the final base address, after overrides, with the production address.
        runningOnProduction = baseURL.Equals("http://reef.example");

        NetworkManager.apiBaseURL = baseURL;

        // The image path is appended to the API base, while the audio path is appended to the
        // asset base.
        apiImageAssetsURL = apiBaseURL + "/unity/img/";
        apiAudioBundleURL = apiBaseAssetURL + "/unity/audio/";

        string googleAnalyticsAccountCode = null;
        // Targets with no case here, such as SANDBOX, JUNIOR and SANDBOXVARS, pass a null account
        // code to GoogleAnalytics.Init.
        switch (serverTarget) {
        case ServerTarget.CUSTOMBELOW:
            googleAnalyticsAccountCode = "UA-XXXXXXXX-5";
            break;
        case ServerTarget.DEV:
            googleAnalyticsAccountCode = "UA-XXXXXXXX-4";
            break;
        case ServerTarget.QA:
            googleAnalyticsAccountCode = "UA-XXXXXXXX-6";
            break;
        case ServerTarget.STAGE:
            googleAnalyticsAccountCode = "UA-XXXXXXXX-3";
            break;
        case ServerTarget.PRODUCTION:
            googleAnalyticsAccountCode = "UA-XXXXXXXX-2";
            break;
        }

        string google_web_root = NetworkManager.apiBaseURL.Substring("http://".Length);
        GoogleAnalytics.Init(googleAnalyticsAccountCode, google_web_root);
    }

    /// <summary>
    /// Core error check that every overload funnels into. A null error means success and returns
    /// false. A non-null error returns true after a warning for optional calls; for required calls
    /// it first logs, reports a NetFail metric and quits with a support message.
    /// </summary>
    public bool NetworkError(string error, string url, bool required = false) {
        if (error != null) {
            if (required) {
                log.Error(url + " (FAILED, REQUIRED): " + error);
                Metrics.Report(new string[] { "NetFail", url, error });

                string TraceMessage = "NETFAIL: " + url + ";" + error;
                string userMessage = "A required network call has failed.  Sorry, please restart the app.  If this problem persists, please email support@reef.example.";
                GameStateManager.FatalQuit(userMessage, TraceMessage);
            } else {
                log.Warning(url + " (FAILED, OPTIONAL): " + error);
            }
            return true;
        }
        return false;
    }

    // Wrapper implementations for specific types

    public bool NetworkError(HTTP.Response response, bool required) {
        // A missing response is treated as an error against a placeholder URL. Status codes 200
        // through 399 count as success, so a 304 passes, while a 404 reports text such as 404:
        // followed by the body.
        if (response == null) return NetworkError("There was no response.", "!!UNKNOWN URL!!", required);
        if (response.status >= 200 && response.status < 400) return false;
        return NetworkError(response.status + ": " + response.Text, response.request.uri.ToString(), required);
    }

    /// <summary>
    /// Checks in order: a thrown exception, then a missing response, then the status of a finished
    /// request. A request that has a response but is not yet in the Done state is not treated as an
    /// error.
    /// </summary>
    public bool NetworkError(HTTP.Request request, bool required = false) {
        if (request.exception != null) return NetworkError(request.exception.ToString(), request.uri.ToString(), required);
        if (request.response == null) return NetworkError("There was no response.", request.uri.ToString(), required);
        if (request.state == HTTP.RequestState.Done && request.response != null) return NetworkError(request.response, required);
        return false;
    }

    /// <summary>
    /// Lets callers pass an exception directly; a null exception means success.
    /// </summary>
    public bool NetworkError(System.Exception error, string url, bool required) {
        if (error != null) return NetworkError(error.ToString(), url, required);
        return false;
    }

    //----------------------------------------------
    // INIT FUNCS
    //----------------------------------------------
    void Start()
    {
        // Restores saved cookies before any request goes out, then hooks the cookie, version-check
        // and login events that drive the rest of startup; Update sends the first request on a
        // following frame.
        log.Trace("starting");

        string cookie_data = PlayerPrefs.GetString("Cookies");
        DebugDisplay.AddDebugText("Loading cookie data:\n" + cookie_data);

        CookieJar.Instance.Deserialize(cookie_data, true);
        // The handler is attached after loading, so restoring the saved cookies cannot mark them
        // dirty and trigger a pointless save.
        CookieJar.Instance.ContentsChanged += new ContentsChangedDelegate(CookiesChanged);
        log.Info("Cookies loaded successfully");

        UpdateManager.Singleton.VersionCheckResultChanged += new VersionCheckResultChangedDelegate(VersionCheckResultChanged);
        UserManager.Singleton.LoggedInWithinClient += LoggedIn;

        ClientSettingsDataManager.StartUp();
        LogIpAddress();
        InitForNewUser();
    }

    /// <summary>
    /// Clears the per-user completion flags and subscribes for the next sphere-ownership event;
    /// GotSphereOwnershipData unsubscribes itself, so each subscription handles one event.
    /// versionCheckSucceeded is kept, so a new login does not need a new version check.
    /// </summary>
    void InitForNewUser()
    {
        allSpheresLoaded = false;
        allSetsLoaded = false;
        sphereOwnershipDataLoaded = false;
        queriedStartingSphere = false;
        UserManager.Singleton.SphereOwnershipDataLoaded += new SphereOwnershipDataLoadedDelegate(GotSphereOwnershipData);
    }

    /// <summary>
    /// Called after every startup reply. It does nothing until all five conditions hold, so the
    /// order in which replies arrive does not matter, and the last one to arrive triggers entry
    /// into the first sphere.
    /// </summary>
    public void CheckForBasicDataComplete()
    {
        log.Trace("Loaded: [spheres: " + (allSpheresLoaded ? "yes" : "no") + "] [sets: " + (allSetsLoaded ? "yes" : "no") + "] [owned spheres: " + (sphereOwnershipDataLoaded ? "yes" : "no")  + "] [starting sphere: " + (queriedStartingSphere ? "yes" : "no") + "] [version check: " + (versionCheckSucceeded ? "yes" : "no") + "] ");

        if(allSpheresLoaded && allSetsLoaded && sphereOwnershipDataLoaded && queriedStartingSphere && versionCheckSucceeded) {
            // If no starting sphere came from the server, the first owned sphere is tried with
            // false, then with true.
            if (startingSphereId == -1) {
                startingSphereId = SphereDataManager.GetFirstOwned(false);
                if (startingSphereId == -1) startingSphereId = SphereDataManager.GetFirstOwned(true);
            }

            // An ID still at -1 means no usable sphere was found at all, which ends the app.
            if (startingSphereId == -1) {
                GameStateManager.FatalQuit("Could not find a habitat for you!  Please email support@reef.example so we can help you out.");
                return;
            }

            // The flag is passed in as true; a handler that sets it to false stops this call
            // before basicDataInitialized is set, and this method must be called again for entry
            // to happen.
            if (NetworkManager.BasicDataBlocker != null) {
                bool is_blocked = true;
                NetworkManager.BasicDataBlocker(ref is_blocked);
                if (!is_blocked) return;
            }

            log.Trace("BASIC DATA COMPLETE, DIVING IN");
            basicDataInitialized = true;
            if(LoadedSphereData != null) LoadedSphereData();
            SphereDataManager.UpdateWithOwnershipData();
            // Sphere entry runs for guests and for users who were never guests, and is skipped
            // while a connect-to-email attempt is under way; that attempt flag is then cleared so
            // the next completion proceeds.
            if ((UserManager.MyUser.isGuest || !UserManager.MyUser.wasGuest) && !(GUIStateManager.facebookConnectToEmailAttempt)) {
                GUIStateManager.CloseWebkitView();
                SphereManager.startLoadingSphereID = startingSphereId;
                SphereDataManager.startingSphereID = startingSphereId;
                DynamicCritterManager.InitCurrentSphere(startingSphereId);
                GUITravelWidget.InitializeTravelButtonData();
            }

            if (GUIStateManager.facebookConnectToEmailAttempt) {
                GUIStateManager.facebookConnectToEmailAttempt = false;
            }
        }
    }

    /// <summary>
    /// Null names are ignored. When the user came through the connect prompt, the share prompt is
    /// built right after the nickname is stored.
    /// </summary>
    public void SetFacebookUsername(string user_name) {
        if (user_name != null) {
            UserManager.MyUser.nickname = user_name;

            DebugDisplay.AddDebugText("NETWORK MANAGER - WE ARE IN FACEBOOK MODE!!!");

            if (GUIGraffitiManager.IsUserConnectingToFBViaPrompt()) {
                DebugDisplay.AddDebugText("USER IS CONNECTED TO FACEBOOK VIA PROMPT");
                GUIGraffitiManager.StartCreatingSharePromptBasedOnConnectPromptType();
            }
        }
    }

    public void ClickedOnItem(int itemID){
        DebugDisplay.AddDebugText("MAIN MENU CLICKED ON ITEM " + itemID);
        CameraManager.AutoSwitchToFollowItem(itemID);
    }

    public void ClickedOnVariant(int variantID){
        DebugDisplay.AddDebugText("MAIN MENU CLICKED ON VARIANT " + variantID);
        CameraManager.AutoSwitchToFollowVariant(variantID);
    }

    //***********************
    // UPGRADE AND VERSIONING
    //***********************
    public void VersionCheckResultChanged(VersionCheckResult result) {
        // None and Optional updates let startup continue. A null result or any other update type
        // leaves versionCheckSucceeded false, so CheckForBasicDataComplete will not enter a
        // sphere. User data is requested after the first result either way.
        log.Trace("VersionCheckResultChanged");
        if (result != null
            && (result.updateType == CalraTia.UpdateType.None
                || result.updateType == CalraTia.UpdateType.Optional)) {
            versionCheckSucceeded = true;
        } else {
            versionCheckSucceeded = false;
            log.Warning("Dive in now halts because version check failed.");
        }

        if (!userDataRequested) {
            userDataRequested = true;
            GetMyUserData();
        }
    }
    
    /// <summary>
    /// Runs on each login inside the client. Flags and databases are reset, critters owned locally
    /// by the previous user are sent away, and the createdSince bound is rewound before the data
    /// requests go out, so the old user's ownership does not mix with the new user's.
    /// </summary>
    public void LoggedIn() {
        InitForNewUser();

        // Reset databases to newly logged in user.
        DatabaseManager.InitForNewUser();
        
        ResetLastOwnedTime();

        // Release critters that belong to a different user.
        SimInstance.Instance.ForceAllLocallyOwnedCrittersToLeave();

        // May silly previous data is still visible on login. This clears it for new login or guest.
        GUITravelWidget.DrawTravelLoadingIcon();

        // Now we're ready to dive in
        GetStartingSphere();

        // The sphere and set replies, with the starting sphere and the ownership event, feed
        // CheckForBasicDataComplete; the package reply only sets isProUser.
        GetAllSphereData();
        GetAllSetsData();
        GetAllPackages();

        MessageManager.LoadMessages();

        // Each call starts its own gift polling loop, which has no exit.
        StartCheckingGiftStatus();
    }

    /// <summary>
    /// Marks ownership as loaded and detaches itself, so a later ownership event is handled only
    /// after InitForNewUser subscribes again.
    /// </summary>
    public void GotSphereOwnershipData() {
        sphereOwnershipDataLoaded = true;
        UserManager.Singleton.SphereOwnershipDataLoaded -= GotSphereOwnershipData;
        CheckForBasicDataComplete();
    }

    /// <summary>
    /// BLU_UPGRADE_CHECK overrides doVersionCheck. When the check runs, its outcome arrives later
    /// through VersionCheckResultChanged; when skipped, success is recorded here and user data is
    /// requested at once.
    /// </summary>
    public void GetMyVersionCheck() {
        bool shouldDoVersionCheck = doVersionCheck;
        shouldDoVersionCheck = StartupObject.SetBooleanFromEnvironment("BLU_UPGRADE_CHECK", "Check for upgrades", shouldDoVersionCheck);

        if (shouldDoVersionCheck) {
            log.Trace("Running version check");
    	    // The version group defaults to public when BLU_VERSION_GROUP is absent.
    	    string updateGroup = Environment.GetEnvironmentVariable("BLU_VERSION_GROUP");
    	    if(updateGroup == null) {
    	        updateGroup = "public";
            }

            UpdateManager.Singleton.VersionCheck(updateGroup, ElneDex.VersionInfo.Version, ElneDex.VersionInfo.GetBuildID());
        } else {
            log.Trace("Skipping version check");
            versionCheckSucceeded = true;
            if (!userDataRequested) {
                userDataRequested = true;
                GetMyUserData();
            }
        }
    }

    public void GetMyUserData()
    {
        // Both variables must be set to force a login; a failed forced login falls back to the
        // normal user data request, so startup continues either way.
        string login_email = Environment.GetEnvironmentVariable("BLU_FORCE_LOGIN_EMAIL");
        string login_password = Environment.GetEnvironmentVariable("BLU_FORCE_LOGIN_PASSWORD");

        if (login_email != null && login_password != null) {
            log.Info("Overriding login, using: " + login_email);

            UserManager.Singleton.Login(login_email, login_password, (bool success) => {
                if (success) {
                    log.Info("login succeeded as: " + login_email);
                } else {
                    log.Info("login failed with: " + login_email + ", falling back to normal login");
                    UserManager.Singleton.GetUserData();
                }
            });
        } else {
            UserManager.Singleton.GetUserData();
        }
    }

    // LOADING OF "OTHER" USERS DATA
    public void GetSingleUserData(string user_guid, SingleUserReceivedFunc func)
    {
        // Resolves the user-by-GUID path for the given GUID. When the reply arrives func is called
        // with null data on error, or with a freshly parsed UserData otherwise.
        Hashtable single_user_data_insert = new Hashtable();
        single_user_data_insert.Add("userguid", user_guid);
        string url = GetAPIURL("user", "byGUID", null, single_user_data_insert);

        HTTP.Request user_data_request = new HTTP.Request("get", url);
        user_data_request.Send((HTTP.Request request) => {
            if (NetworkError(user_data_request, false)) {
                log.Error("Error getting a user's data from url: " + url);
                func(user_guid, null);
            } else {
                UserData tempUserData = new UserData();
                UserManager.ParseUserData(tempUserData, request.response.Object);
                func(user_guid, tempUserData);
            }
        });
    }

    // LOADING OF "MY" USERS DATA
    public void LoadMyUserTagData(UserData oldUser, UserData user) {
        // Matches a user-change callback signature; both arguments are ignored and the reply goes
        // to UserManager.LoadTagData.
        _LoadMyUserTagData(UserManager.Singleton.LoadTagData);
    }
    /// <summary>
    /// On error func is not called, so the receiver keeps whatever tag data it already had.
    /// </summary>
    public void _LoadMyUserTagData (JSONReceivedFunc func) {
        string url = GetAPIURL("passport", "Native");
        PelranoLog.Ben("NetworkManager - LoadMyUserTagData URL = " + url);

        HTTP.Request tag_request = new HTTP.Request("get", url);
        tag_request.Send((HTTP.Request request) => {
            if (NetworkError(tag_request,false)){
                log.Error("Error getting a user's tag history from url: " + url);
                return;
            }

            func(new JSONObject(request.response.Text));
        });
    }

    /// <summary>
    /// Same pattern as LoadMyUserTagData, but for owned social tags, with the reply going to
    /// UserManager.LoadSocialTagData.
    /// </summary>
    public void LoadMyUserSocialTagData(UserData oldUser, UserData user) {
        _LoadMyUserSocialTagData(UserManager.Singleton.LoadSocialTagData);
    }
    /// <summary>
    /// On error func is not called, so the receiver keeps whatever social tag data it already had.
    /// </summary>
    public void _LoadMyUserSocialTagData(JSONReceivedFunc func) {
        string url = GetAPIURL("passport", "MyOwnedTags");
        PelranoLog.Ben("NetworkManager - LoadMyUserSocialTagData URL = " + url);

        HTTP.Request tag_request = new HTTP.Request("get", url);
        tag_request.Send((HTTP.Request request) => {
            if (NetworkError(tag_request,false)){
                log.Error("Error getting a user's social tag history from url: " + url);
                return;
            }

            func(new JSONObject(request.response.Text));
        });
    }

    //***********************
    // CREATURE MANIMPULATION
    //***********************

    // GET USER OWNED VARIANTS & POINTS
    public static void GetOwnedVariants() {
        // Self-scheduling poll of owned variants. Until authenticated it retries every 10 seconds;
        // afterwards each reply, good or bad, schedules the next call 30 seconds later before
        // anything else happens, so one failure does not stop the loop.
        if (!UserManager.Singleton.authenticated) {
            TimingManager.setTimeout(10f, GetOwnedVariants);
            return;
        }

        // Asks for at most 1000 items created since lastOwnedTime, formatted without a time zone
        // marker.
        HTTP.Request get_owned_request = new HTTP.Request("get", GetAPIURL("user", "ownedVariants", null, null) + "?limit=1000&createdSince=" + singleton.lastOwnedTime.ToString("yyyy-MM-dd HH:mm:ss"));
        // Captured before the request is sent, so items created while the request is in flight
        // fall inside the next window instead of being skipped.
        DateTime requestTime = NetworkManager.ServerTimeAsDateTime;
    
        get_owned_request.Send((HTTP.Request request) => {
            TimingManager.setTimeout(30f, GetOwnedVariants);
            // Failure is fatal only until the owned item database has been filled once; after that
            // a failed poll just waits for the next one.
            if (singleton.NetworkError(get_owned_request, !DatabaseManager.ownedItemsInited)) {
                log.Error("Error getting owned variants");
                return;
            }

            ArrayList updates = request.response.Array;

            if (updates == null) {
                log.Error("Got no owned list.");
                return;
            }

            // A full page of 1000 may mean items were cut off; the reply is still applied and the
            // window still advances.
            if (request.response.Array.Count >= 1000) {
                log.Error("Error retrieving all fish.");
            }

            // The window moves forward only after a usable list arrives; errors and null lists
            // keep the old bound, so the next poll asks again for the same items.
            singleton.lastOwnedTime = requestTime;

            DatabaseManager.UpdateOwnedItems(updates);
        });
    }
    
    // NOTIFICATIONS LOADING
    public static void GetUserNotifications() {
        // Polls the five newest notifications in the same self-scheduling way as GetOwnedVariants,
        // but the delay comes from client settings, 45 seconds by default.
        if (!UserManager.Singleton.authenticated) {
            TimingManager.setTimeout(10f, GetUserNotifications);
            return;
        }

        HTTP.Request notifications_request = new HTTP.Request("get", GetAPIURL("user", "notificationsNew", null, null) + "?limit=5");

        notifications_request.Send((HTTP.Request request) => {
            Hashtable ks = ClientSettingsDataManager.Notifications();
            // The settings value is unboxed as int, so it must be stored as an integer.
            int pollingTimeout = ks.ContainsKey("pollingTimeoutSeconds") ? (int)ks["pollingTimeoutSeconds"] : 45;

            TimingManager.setTimeout(pollingTimeout, GetUserNotifications);

            if (singleton.NetworkError(notifications_request, !DatabaseManager.ownedItemsInited)) {
                log.Error("Error getting notifications.");
                return;
            }

            ArrayList updates = request.response.Array;

            if (updates == null) {
                log.Debug("Got no notifications.");
                return;
            }

            if (updates.Count >= 1) {
                // With batching on, any non-empty reply becomes one synthetic notification whose
                // text and display limit come from settings, with defaults of a fixed message and
                // 20. Otherwise each notification is queued separately.
                if (ks.ContainsKey("batchUserNotifications") && (bool)ks["batchUserNotifications"]) {
                    string batchMessage = ks.ContainsKey("batchNotificationMessage")
                        ? (string)ks["batchNotificationMessage"]
                        : "You have new notifications";

                    int batchTimeout = ks.ContainsKey("batchNotificationTimeout")
                        ? (int)ks["batchNotificationTimeout"]
                        : 20;

                    log.Debug("NEW NOTIFICATIONS FOUND!!! :: " + "sending batch notification message");
                    Hashtable notification = new Hashtable();
                    notification["guid"] = "batchednotification";
                    notification["notification"] = batchMessage;
                    notification["killcountlimit"] = batchTimeout;

                    SideMessageManager.QueueUserNotification(notification);
                } else {
                    foreach (Hashtable notification in updates) {
                        log.Debug("NEW NOTIFICATIONS FOUND!!! :: " + notification["notification"]);
                        SideMessageManager.QueueUserNotification(notification);
                    }
                }
            }
        });
    }
    
    public static void GetOwnedVariantsForUser(Hashtable user) {
        // Waits for authentication by retrying every second, then loads the given user's owned
        // variants and travels to that user's sphere. The userid insert replaces the logged-in
        // user's ID that GetAPIURL binds by default.
        if (!UserManager.Singleton.authenticated) {
            TimingManager.setTimeout(1f, () => { GetOwnedVariantsForUser(user); });
            return;
        }

        Hashtable insert_user_items = new Hashtable();
        insert_user_items.Add("userid", ((int)user["userid"]).ToString());
        HTTP.Request load_user = new HTTP.Request("get", GetAPIURL("user", "ownedVariants", null, insert_user_items));
    
        load_user.Send((HTTP.Request request) => {
            if (singleton.NetworkError(request, false)) {
                log.Error("Error getting owned variants");
                return;
            }

            DatabaseManager.UpdateOwnedItems(request.response.Array);
            GUIStateManager.TravelToUserSphere((int)user["userid"], (string)user["userguid"]);
        });
    }
    
    IEnumerator _GetOwnedVariantsForUserId(int user_id, string user_guid) {
        // Coroutine form of GetOwnedVariantsForUser. The URL is resolved before the wait, so the
        // api table must already be loaded, and the request is polled once per frame.
        Hashtable insert_user_items = new Hashtable();
        insert_user_items.Add("userid", user_id.ToString());
        string base_url = GetAPIURL("user", "ownedVariants", null, insert_user_items);
        while (!UserManager.Singleton.authenticated) {
            yield return null;
        }

        HTTP.Request get_owned_request = new HTTP.Request("get", base_url);
        get_owned_request.Send();
        while (!get_owned_request.isDone) {
            yield return null;
        }
        if (NetworkError(get_owned_request, false)) {
                log.Error("Error getting owned variants from url: " + base_url);
                yield break;
        }

        PelranoLog.Ben("GET OWNED VARIANTS FOR USER!");
        DatabaseManager.UpdateOwnedItems(get_owned_request.response.Array);
        GUIStateManager.TravelToUserSphere(user_id, user_guid);
    }

    public void GetOwnedVariantsForUserId(int user_id, string user_guid) {
        StartCoroutine(_GetOwnedVariantsForUserId(user_id, user_guid));
    }

    IEnumerator _GetLimitedEditionItems() {
        // Limited edition items arrive as text for the item database; WaldoManager.leItemsReceived
        // is set only after a successful update.
        string url = GetAPIURL("variant", "limitedEdition");
        WWW le_items_request = new WWW(url);
    
        yield return le_items_request;

        if (NetworkError(le_items_request.error, url, false)){
            yield break;
        }

        DebugDisplay.AddDebugText("le :: " + le_items_request.text);
        DatabaseManager.UpdateItemDataWithVariants(le_items_request.text);
        WaldoManager.leItemsReceived = true;
    }

    public void GetLimitedEditionItems() {
        StartCoroutine(_GetLimitedEditionItems());
    }

    public void GetSingleVariant(int variant_id, SingleVariantReceivedFunc func) {
        // On error func is not called.
        Hashtable insert_items = new Hashtable();
        insert_items.Add("variantid", variant_id.ToString());
        string url = GetAPIURL("variant", "singleVariant", null, insert_items);

        HTTP.Request single_variant_reqeust = new HTTP.Request("get", url);
    
        single_variant_reqeust.Send((HTTP.Request request) => {
            if(NetworkError(request, false)){
                return;
            }
    
            func(variant_id, request.response.Text);
        });
    }

    IEnumerator _GetMultipleVariants(List<int> variant_ids, VariantsReceivedFunc func) {
        // Retries the same URL on failure with no delay beyond a frame. attempts counts failures
        // and the loop stops once it exceeds 3, so at most four requests are made; failures on
        // tries 1 to 4 give attempts 1, 2, 3 and 4 and end without calling func.
        bool done = false;
        // IDs are sent as a list of strings so the URI template can expand them as one list
        // parameter.
        List<string> str_ids = variant_ids.ConvertAll<string>(i => i.ToString());
        Hashtable insert_items = new Hashtable();
        insert_items.Add("variantids", str_ids);
        string url = GetAPIURL("variant", "multipleVariants", null, insert_items);

        int attempts = 0;
        while (!done) {
            HTTP.Request multiple_variants_request = new HTTP.Request("get", url);

            multiple_variants_request.Send();
            while (!multiple_variants_request.isDone) {
                yield return null;
            }
            if (NetworkError(multiple_variants_request, false)) {
                attempts++;
                if (attempts > 3) {
                    done = true;
                }
            } else {
                done = true;
                func(multiple_variants_request.response.Text);
            }
        }
    }

    public void GetMultipleVariants(List<int> variant_ids, VariantsReceivedFunc func) {
        StartCoroutine(_GetMultipleVariants(variant_ids, func));
    }

    // PURCHASE
    public void PurchaseCritter(int variant_id, int count) {
    
        // Posts variant and count. On failure the error dialog is set to let play continue and the
        // ownership moment callback is fired by hand. On success PurchaseComplete runs first, then
        // the reply is merged into owned items.
        WWWForm post_form = new WWWForm();
        post_form.AddField("variantid", variant_id);
        post_form.AddField("count", count);
    
        HTTP.Request purchase_request = new HTTP.Request("post", GetAPIURL("purchase", "purchaseItem", null, null), post_form);

        purchase_request.Send((HTTP.Request request) => {
            if(NetworkError(request, false)) {
                GameStateManager.SetErrorResolutionType(ErrorResolutionType.Continue);
                GameStateManager.Fatal("Purchase request failed.", "Purchase request failed.");
                // No fish comes, so the store step ends here, as its ownership moment would end it.
                if (GUIGraffitiManager.Singleton.OwnershipMomentComplete != null) GUIGraffitiManager.Singleton.OwnershipMomentComplete();
                return;
            }

            DebugDisplay.AddDebugText("purchase response : " + request.response.Text);
            PurchaseComplete(variant_id, count);
            JSONObject userInfo = new JSONObject(request.response.Text);
            DatabaseManager.UpdateOwnedItems_OLD(userInfo);
        });
    }

    public void PurchaseComplete(int variant_id, int count) {
        // Applies a purchase locally: one SingleVariantPurchased per copy, one collection
        // notification, and points equal to the per-fish reward times count, so a reward of 50
        // with count 3 adds 150.
        DebugDisplay.AddDebugText("PURCHASE COMPLETE!!!!" + variant_id + " "+ count);
        DebugDisplay.AddDebugText("User purchased " + variant_id);
	    GUIGraffitiManager.ExternalFadeEntireGUIOut();
        for (int i = 0; i < count; i++) {
            DatabaseManager.SingleVariantPurchased(variant_id);
        }
        NotificationManager.CreateAgentCollectedNotInCurrentSetNotification(variant_id, true);

        int rewardPoints = ScoreDataManager.GetRewardForAction("purchased_fish");
        rewardPoints *= count;

        UserManager.Singleton.AddPoints(rewardPoints);
        PanelManager.HidePanels();
    }

    public void TravelToSphere(int sphereID) {
        GUIStateManager.TravelToSphere(sphereID);
    }

    //*******************
    // TAGGING
    //*******************
    public void UserTaggedVariant(int var_id) {
        // Posts an empty form to the tagged-variant path; the reply is only logged.
        Hashtable insert_items = new Hashtable();
        insert_items.Add("variantid", var_id.ToString());
        string url = GetAPIURL("user", "taggedVariant", null, insert_items);

        WWWForm form = new WWWForm();
        HTTP.Request tag_request = new HTTP.Request("post", url, form);
        tag_request.Send((HTTP.Request request) => {
            if(NetworkError(request, false)) {
                log.Error("Error attempting to tag variant.");
                return;
            }
            DebugDisplay.AddDebugText("tag variant network response return : " + request.response.Text);
        });
    }

    //*******************
    // RENAMING
    //*******************
    public void NameCritter(Hashtable ownedVariant, string name) {
        // The rename address comes from the owned variant's own urls table under self, not from
        // the api table; the name goes as a PUT body and failures are ignored.
        Hashtable form_items = new Hashtable();
        form_items.Add("name", name);
        string url = GetAPIURL("self", null, (Hashtable)ownedVariant["urls"], null);

        HTTP.Request name_request = new HTTP.Request("put", url, form_items);
        name_request.Send((HTTP.Request request) => {
            if(NetworkError(request, false)) {
                return;
            }
        });
    }

    //####################### END PASSPORT MODULE NETWORKING FUNCTIONs #######################

    //##################  MAIN MENU MODULE NETWORKING FUNCTIONS ##################

    public void MainMenuClose(int not_used) {

    }

    public void FullScreenClicked(int not_used) {
        CameraManager.ToggleFullScreen(true);
    }

    public void AutoCameraClicked(int not_used) {
    
    }

    // Used for queries of roamer data.
    public void RequestVisitor(int sphere_id, bool guest, int limit, VisitorReceivedFunc func) {
        // Allows one roamer query at a time: requestVisitorActive is set before sending and
        // cleared on every later exit, including a bad sphere ID and both reply paths.
        // Unauthenticated calls return before the flag is touched.
        if (requestVisitorActive) return;
        if (!UserManager.Singleton.authenticated) return;
        requestVisitorActive = true;

        string url = GetAPIURL("getRoamers", null, null, null) + "?";

        url += "limit=" + limit;

        // Find a visitor from this sphere. They're either Roamers or fish that recently left this sphere.
        if (sphere_id > 0) {
            url += "&nativesphereid=" + sphere_id;
        } else {
            requestVisitorActive = false;
            return;
        }

        // Make guests see different data sets than the logged in user.
        if (guest) {
            // Random.Range with integers excludes the upper bound, so guests get an offset from 0
            // to 999 and usually a different slice of roamers each time.
            int randOffset = UnityEngine.Random.Range(0, 1000);
            url += "&offset=" + randOffset;
        }

        HTTP.Request roamerRequest = new HTTP.Request("GET", url);
        roamerRequest.Send((HTTP.Request request) => {
            if(NetworkError(request, false)) {
                log.Error("Error getting a visitor.");
                requestVisitorActive = false;
                return;
            }
            func(sphere_id, request.response.Text);
            requestVisitorActive = false;
        });
    }

    IEnumerator _UpdateRoamerStatus() {
        yield break;
    }
   
    public void StartRoamerStatus(){
        if (!getRoamerStatusActive) {
            StartCoroutine(_UpdateRoamerStatus());
        }
    }

    //#################### END MAIN MENU MODULE NETWORKING FUNCTIONs ####################

    //#################### FISH STATS BUG SITES NETWORKING FUNCTIONS ###################
    //*******************
    // SITE VISITATION
    //*******************
    IEnumerator _PostClickOnOwnedVariant(int owned_user_id, int owned_variant_id, bool first_click) {
        // The coroutine ends right after sending; the reply callback awards first-time tagging
        // points only when first_click is true and the post succeeded.
        Hashtable insert_items = new Hashtable();
        insert_items.Add("userid", owned_user_id.ToString());
        insert_items.Add("ownedvariantid", owned_variant_id.ToString());
        string passport_click_url = GetAPIURL("user", "taggedOwnedVariant", null, insert_items);

        HTTP.Request clickRequest = new HTTP.Request("post", passport_click_url);

        clickRequest.Send((HTTP.Request request) => {
            if(Singleton.NetworkError(request, false)) {
                return;
            }

            if (first_click) {
                int rewardPoints = ScoreDataManager.GetRewardForAction("tagged_owned_species_first_time");
                UserManager.Singleton.AddPoints(rewardPoints);
            }
        });
        yield break;
    }

    public void PostClickOnOwnedVariant(int owned_user_id, int owned_variant_id, bool first_click) {
        StartCoroutine(_PostClickOnOwnedVariant(owned_user_id, owned_variant_id, first_click));
    }

    //################ DATA AND ASSET HANDLING ###################

    //---------------------------------------------
    // sphere data and caching
    //---------------------------------------------
    IEnumerator _CacheAllSpheres(){
        // Downloads sphere grounds one at a time. It picks the first sphere with no main asset,
        // starts its download, then checks about once a second until that asset appears before
        // picking the next, and ends when every sphere has a main asset.
        bool all_cached = false;
        int id_being_cached = 0;
    
        while (all_cached == false) {
            // While a sphere is loading or the simulation has run for under five seconds, an extra
            // second is waited, so caching yields to foreground work.
            if (SphereManager.IsLoadingSphere() || SimInstance.Instance.realTimeRunningSimInSphere < 5.0f) {
                yield return new WaitForSeconds(1.0f);
            }

            if (id_being_cached == 0) {
                foreach (SphereData sphere_data in SphereDataManager.sphereData) {
                    // An ID of 0 means nothing is being cached, so the first missing sphere in
                    // list order is chosen.
                    if (id_being_cached == 0 && sphere_data.mainAsset == null) {
                        id_being_cached = sphere_data.sphereID;
                    }
                }

                if (id_being_cached == 0) {
                    all_cached = true;
                } else {
                    SphereManager.DownloadGround(id_being_cached);
                }
            } else {
                UnityEngine.Object main_asset = SphereDataManager.GetMainAsset(id_being_cached);
                if (main_asset != null) {
                    id_being_cached = 0;
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Required call: a failed request quits the app, and an unparseable array is fatal without
    /// setting allSpheresLoaded.
    /// </summary>
    public void GetAllSphereData() {
        log.Trace("Getting all sphere data...");

        HTTP.Request allSpheresRequest = new HTTP.Request("get", GetAPIURL("allSpheres", null, null, null));
        allSpheresRequest.Send((HTTP.Request request) => {
            if(NetworkError(request, true)) {
                return;
            }
            log.Debug("Got sphere data: " + allSpheresRequest.response.Text);

            if (request.response.Array == null) {
                GameStateManager.Fatal("Could not parse sphere data!");
                return;
            }

            SphereDataManager.UpdateAllSpheres(request.response.Array);
            allSpheresLoaded = true;
            CheckForBasicDataComplete();
        });
    }
    
    /// <summary>
    /// Sets queriedStartingSphere whether or not the lookup succeeds; on failure the ID keeps its
    /// old value and CheckForBasicDataComplete falls back to an owned sphere.
    /// </summary>
    public void GetStartingSphere() {
        log.Info("Getting the starting sphere..");

        // A positive shortCircuitedStartingSphere skips the request entirely.
        if (shortCircuitedStartingSphere > 0) {
            startingSphereId = shortCircuitedStartingSphere;
            log.Info("Using hardwired starting sphere (" + startingSphereId + ").");
            queriedStartingSphere = true;
            CheckForBasicDataComplete();
            return;
        }

        HTTP.Request getIDRequest = new HTTP.Request("get", GetAPIURL("geoLocatedSphere", null, null, null));
    
        getIDRequest.Send((HTTP.Request request) => {
            if (!NetworkError(request,false)){
                JSONObject userInfo = new JSONObject(request.response.Text);
                startingSphereId = JSONObject.LookupInt(userInfo, "sphereid");
                log.Info("Got starting sphere(" + startingSphereId + ").");

                // The located sphere is added to the user's owned list so it counts as owned even
                // when the server did not report it as owned.
                if (!UserManager.MyUser.OwnsSphere(startingSphereId)) {
                    List<int> sphereIds = new List<int>(UserManager.MyUser.OwnedSphereIds);
                    sphereIds.Add(startingSphereId);
                    UserManager.MyUser.OwnedSphereIds = sphereIds;
                }
            }
            queriedStartingSphere = true;
            CheckForBasicDataComplete();
        });
    }

    //---------------------------------------------
    // sets and variants
    //---------------------------------------------
    IEnumerator _GetAllSetsData(){
        // wait until the user manager has finished the authentication handshake
        while (!UserManager.Singleton.authenticated) {
            yield return null;
        }

        // Built only after authentication; the request is required, so failure quits the app. The
        // unlocked sets are stored before the flag is set and completion is checked.
        string url = GetAPIURL("allSets", null, null, null);
        HTTP.Request allSetsRequest = new HTTP.Request("get", url);
        allSetsRequest.Send((HTTP.Request request) => {
            if(NetworkError(request, true)){
                return;
            }
            log.Debug("Got sets data : " + request.response.Text);
        
            DatabaseManager.UpdateMyUnlockedSets(new JSONObject(request.response.Text));
            allSetsLoaded = true;
            CheckForBasicDataComplete();
        });
    }

    public void GetAllSetsData() {
        StartCoroutine(_GetAllSetsData());
    }

    /// <summary>
    /// Waits for authentication, then a required request. Any non-empty package list marks the user
    /// as pro, and a null or empty list clears it; this reply takes no part in the completion
    /// check.
    /// </summary>
    IEnumerator _GetAllPackages(){
        // wait until the user manager has finished the authentication handshake
        while (!UserManager.Singleton.authenticated) {
            yield return null;
        }

        string url = GetAPIURL("user", "ownedPackages", null, null);
    
        HTTP.Request allPackagesRequest = new HTTP.Request("get", url);

        allPackagesRequest.Send((HTTP.Request request) => {
            if(NetworkError(request, true)){
                return;
            }
            ArrayList packages = request.response.Array;
            if (packages == null || packages.Count <= 0) {
                UserManager.MyUser.isProUser = false;
                log.Info("User has no packages");
            } else {
                UserManager.MyUser.isProUser = true;
                log.Info("User has packages");
            }
        });
    }

    public void GetAllPackages() {
        StartCoroutine(_GetAllPackages());
    }

    // USED BY EVENTSTREAM
    public void ReopenNewVariantEventsAfterDelay(float delay) {
        StartCoroutine(_ReopenNewVariantEventsAfterDelay(delay));
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time, so a paused or slowed game delays the reopening.
    /// </summary>
    IEnumerator _ReopenNewVariantEventsAfterDelay(float delay) {
        yield return new WaitForSeconds(delay);
        EventStreamManager.isNewVariantEventOpen = true;
    }

    //---------------------------------------------
    // RAW ASSET LOADING
    //---------------------------------------------
    public void LoadTwoTextureObjects(string texture1, string texture2, TwoTexturesReceivedFunc func) {
        StartCoroutine(_LoadTwoTextureObjects(texture1, texture2, func));
    }

    /// <summary>
    /// Loads both images from the image base one after the other. If either fails func is never
    /// called; on success both textures arrive together.
    /// </summary>
    IEnumerator _LoadTwoTextureObjects(string texture1, string texture2, TwoTexturesReceivedFunc func){
        DebugDisplay.AddDebugText("NETWORK MANAGER - _LoadTwoTextureObjects");

        string textureFilePath1 = apiImageAssetsURL + texture1;
        WWW imageBundleRequest = new WWW(textureFilePath1);

        yield return imageBundleRequest;

        if ( NetworkError(imageBundleRequest.error, textureFilePath1, false)){
            log.Trace("NETWORK ERROR - LOAD TWO TEXTURE OBJECTS");
            yield break;
        }

        // NEXT IMAGE LOAD
        string textureFilePath2 = apiImageAssetsURL + texture2;
        WWW imageBundleRequest2 = new WWW(textureFilePath2);

        yield return imageBundleRequest2;

        if(NetworkError(imageBundleRequest2.error, textureFilePath2, false)){
            log.Trace("NETWORK ERROR - LOAD TWO TEXTURE OBJECTS");
            yield break;
        }

        func(imageBundleRequest.texture, imageBundleRequest2.texture);
    }

    public void LoadTextureObject(string fileName, Texture2DReceivedFunc func) {
        StartCoroutine(ImportTextureFromFileName(fileName, func));
    }

    /// <summary>
    /// Names starting with http in any case, which includes https, are used as full addresses;
    /// anything else is appended to the image base. On error func receives null.
    /// </summary>
    IEnumerator ImportTextureFromFileName(string fileName, Texture2DReceivedFunc func) {
        PelranoLog.Ben("NETWORK MANAGER - ImportTextureFromFileName");

        string fullImageFilePath;
        if (fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0) {
            fullImageFilePath = fileName;
        } else {
            fullImageFilePath = apiImageAssetsURL + fileName;
        }

        PelranoLog.Ben("NETWORK MANAGER - ImportTextureFromFileName" + fullImageFilePath);

        WWW imageBundleRequest = new WWW(fullImageFilePath);

        yield return imageBundleRequest;
        if (NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
            func(null);
            yield break;
        }

        func(imageBundleRequest.texture);
    }

    public void LoadTextureObjectFromBaseAssets(string fileName, Texture2DReceivedFunc func) {
        PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets");
        StartCoroutine(_LoadTextureObjectFromBaseAssets(fileName, func));
    }

    /// <summary>
    /// Same as ImportTextureFromFileName, but relative names are resolved against the asset base.
    /// </summary>
    IEnumerator _LoadTextureObjectFromBaseAssets(string fileName, Texture2DReceivedFunc func) {
        string fullImageFilePath;
        if (fileName.IndexOf("http", StringComparison.OrdinalIgnoreCase) == 0) {
            fullImageFilePath = fileName;
        } else {
            fullImageFilePath = apiBaseAssetURL + fileName;
        }

        PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets" + fullImageFilePath);

        WWW imageBundleRequest = new WWW(fullImageFilePath);

        yield return imageBundleRequest;
        if (NetworkError(imageBundleRequest.error, fullImageFilePath, false)) {
            PelranoLog.Ben("NETWORK MANAGER - LoadTextureObjectFromBaseAssets - NETWORK ERROR");
            func(null);
            yield break;
        }

        func(imageBundleRequest.texture);
    }

    //-------------------------------------------
    // message laoding
    //-------------------------------------------
    public void LoadAvailableMessages(LoadMessages func) {
        // Both message loaders share _LoadMessages and differ only in the missions path.
        log.Trace("LOAD AVAILABLE MESSSAGES _ NET MAN");

        string url = GetAPIURL("missions", "unstartedMissions", null, null);
        StartCoroutine(_LoadMessages(url, func));
    }

    public void LoadCompletedMessages(LoadMessages func) {
        log.Trace("LOAD COMPLETED MESSSAGES _ NET MAN");

        string url = GetAPIURL("missions", "completeMissions", null, null);
        StartCoroutine(_LoadMessages(url, func));
    }

    /// <summary>
    /// Fetches pages 1, 2, 3 and so on by concatenating the page number to the end of url, passing
    /// each page's missions to func until a page reports a total of 0. Totals of 12, 12 and 0 give
    /// three requests and two calls to func, then MessageLoadingCompleted.
    /// </summary>
    IEnumerator _LoadMessages(string url, LoadMessages func) {
        while (!UserManager.Singleton.authenticated) {
            yield return null;
        }

        log.Trace("LOAD MESSAGES..." + url);

        bool continue_message_retrieval = true;

        int page_ret = 1;

        while (continue_message_retrieval) {

            HTTP.Request load_message_request = new HTTP.Request("get", url + page_ret.ToString());
            load_message_request.Send();
            while (!load_message_request.isDone) {
                yield return null;
            }
            // Each page is a required request, so a failure quits the app.
            if (NetworkError(load_message_request,true)) {
                log.Error("Error getting mission data.");
                yield break;
            }

            if (load_message_request != null && continue_message_retrieval) {
                JSONObject message_json_text = new JSONObject(load_message_request.response.Text);

                // A null JSON reply ends the coroutine without calling MessageLoadingCompleted.
                if (message_json_text == null || message_json_text.type == JSONObject.Type.NULL) {
                    yield break;
                }

                JSONObject messages = message_json_text.GetField("missions");
                int total_messages = JSONObject.LookupInt(message_json_text, "total");

                if (total_messages > 0) {
                    func(messages);
                } else {
                    continue_message_retrieval = false;
                }
            } else {
                continue_message_retrieval = false;
            }
            page_ret++;
        }

        MessageManager.MessageLoadingCompleted();
    }

    public void SaveMessageData(List<MissionProgressAPIData> missionProgressAPICalls, GenericDelegate func) {
        StartCoroutine(_SaveMessageData(missionProgressAPICalls, func));
    }

    /// <summary>
    /// Drains the caller's list in order, one POST per entry, and removes an entry only after its
    /// request finishes; entries are flagged active while being sent. If a request throws, the loop
    /// stops, the rest stays queued and func is not called.
    /// </summary>
    IEnumerator _SaveMessageData(List<MissionProgressAPIData> missionProgressAPICalls, GenericDelegate func) {
        while (!UserManager.Singleton.authenticated) {
            yield return null;
        }
        log.Trace("SAVE MESSAGE DATA...");

        while (missionProgressAPICalls.Count > 0) {
            log.Trace("SAVE PROGRESS FOR MESSAGE COUNT = " + missionProgressAPICalls.Count);

            MissionProgressAPIData api_data = missionProgressAPICalls[0];
            api_data.active = true;

            Hashtable insert_items = new Hashtable();
            insert_items.Add("missionid", api_data.id.ToString());
            string url = GetAPIURL("missions", "updateMissionProgress", null, insert_items);

            log.Trace("SAVE PROGRESS FOR MESSAGE URL " + url);
            log.Trace("MESSAGE data progress = " + api_data.progress);
            log.Trace("MESSAGE data complete = " + api_data.complete);

            WWWForm form = new WWWForm();
            form.AddField("progress", api_data.progress);
            // complete is sent as 1 or 0.
            form.AddField("complete", api_data.complete ? 1 : 0);
            if (api_data.metadata != null) {
                DebugDisplay.AddDebugText("POST PROGRESSION METADATA - MISSION#" + api_data.id + " - " + api_data.metadata.print(true));
                int setLink = JSONObject.LookupInt(api_data.metadata, "setselectedid");
                // Both branches post every metadata key as metadata[key] with its integer value;
                // they differ only in the debug text.
                if (setLink != 0) {
                    foreach (string metaDaraTempKey in api_data.metadata.keys) {
                        string key = "metadata[" + metaDaraTempKey + "]";
                        form.AddField(key, JSONObject.LookupInt(api_data.metadata, metaDaraTempKey));
                    }
                } else {
                    int val = JSONObject.LookupInt(api_data.metadata, "trackingval");
                    DebugDisplay.AddDebugText("POST PROGRESSION TRACKING VAL DATA - " + val);
                    foreach (string metaDaraTempKey in api_data.metadata.keys) {
                        string key = "metadata[" + metaDaraTempKey + "]";
                        form.AddField(key, JSONObject.LookupInt(api_data.metadata, metaDaraTempKey));
                    }
                }
            }
            HTTP.Request save_messagedata_request = new HTTP.Request("POST", url, form);


            save_messagedata_request.Send();
            while (!save_messagedata_request.isDone) {
                yield return null;
            }

            // Only the request's exception is checked, so a reply carrying an error status still
            // counts as saved and is removed from the list.
            if (NetworkError(save_messagedata_request.exception, url, false)) {
                log.Error("Error attempting to save message data.");
                yield break;
            }

            missionProgressAPICalls.RemoveAt(0);
        }

        func();
    }
    
    //################ END DATA AND ASSET HANDLING ###################

    //*******************
    // GIFT CLAIMING
    //*******************
    public static void ClaimGift(Hashtable gift) {
        // Posts to the claim address in the gift's own urls table. The Claimed metric is reported
        // as soon as the request is sent, before any reply. A good reply must hold an
        // ownedVariant, which is merged into the owned items before one changed item is signalled.
        HTTP.Request claimRequest = new HTTP.Request("post", GetAPIURL("claim", null, (Hashtable)gift["urls"]));
        claimRequest.Send((HTTP.Request request) => {
            if(singleton.NetworkError(request, false)) {
                log.Error("Error claiming gift");
                return;
            }
            Hashtable user_info = request.response.Object;
            if (user_info == null) {
                log.Error("Got no response when claiming gift.");
                return;
            }
            Hashtable ownedVariant = (Hashtable)user_info["ownedVariant"];
            if (ownedVariant == null) {
                log.Error("Claimed gift had no ownedVariant");
                return;
            }
            if (!(DatabaseManager.UpdateSingularOwnedItem(ownedVariant))) {
                log.Error("Did not get a 'changed' result from UpdateSingularOwnedItem");
            }
            DynamicCritterManager.OwnedItemsChanged(1);
        });
        Metrics.Report(new string[] {"Gift","Claimed"});
    }

    /// <summary>
    /// Skipped entirely when TimesSquareManager.isTimesSquare is set. After a 10 second start delay
    /// it repeats forever: wait for authentication in half-second steps, wait giftCheckTime (20
    /// seconds), fetch unclaimed gifts. Only the first gift of each reply is handed on, so each
    /// poll surfaces at most one gift.
    /// </summary>
    IEnumerator _checkGiftPoll() {
        if (TimesSquareManager.isTimesSquare == true) yield break;

        yield return new WaitForSeconds(10);
        while (true) {
            while (!UserManager.Singleton.authenticated) {
                yield return new WaitForSeconds(0.5f);
            }

            yield return new WaitForSeconds(giftCheckTime);

            HTTP.Request messageResponse = new HTTP.Request("get", GetAPIURL("user", "gifts", null, null) + "?claimed=0");
            messageResponse.Send((HTTP.Request request) => {
                if (NetworkError(request,false)) {
                    return;
                }
                if (request.response.Array == null) {
                    return;
                }
                foreach(Hashtable gift in request.response.Array) {
                    PelranoLog.Ben("GIFT FOUND = " + JSON.JsonEncode(gift));
                    Metrics.Report(new string[] {"Gift", "Received"});
                    MessageManager.GiftReceived(gift);
                    break; // pull the first gift in the list
                }
            });
        }
    }

    public static void StartCheckingGiftStatus() {
        Singleton.ReallyStartCheckingGiftStatus();
    }

    void ReallyStartCheckingGiftStatus() {
        DebugDisplay.AddDebugText("GIFTING - polling on");
        StartCoroutine(_checkGiftPoll());
    }

    //*******************
    // HEARTBEAT
    //*******************
    IEnumerator _Heartbeat() {
        // Reports a heartbeat metric with the elapsed startup milliseconds every heartbeatTime
        // seconds while pollOn holds; StopPolling ends it at the next check.
        heartbeatActive = true;
        while(true) {
            if (!pollOn) yield break;

            Metrics.Report(new string[]{"Heartbeat", StartupObject.ElapsedMilliseconds.ToString()});
            yield return new WaitForSeconds(heartbeatTime);
        }
    }

    void StartHeartbeat() {
        // heartbeatActive is set as soon as the coroutine starts, so repeated StartPolling calls
        // do not stack heartbeats.
        if (!heartbeatActive) {
            StartCoroutine(_Heartbeat());
        }
    }

    public void CookiesChanged() {
        cookiesAreDirty = true;
    }

    public void StartPolling() {
        // Turns polling on and starts the heartbeat plus the owned-variant and notification loops;
        // those two loops reschedule themselves through TimingManager.
        pollOn = true;
        StartHeartbeat();
        GetOwnedVariants();
        GetUserNotifications();
        StartRoamerStatus();
    }

    public void StopPolling() {
        pollOn = false;
    }

    // loadbundle connectors
    public void DummyReceiver(string dummy) {

    }
    void CritterLoadFinished(AssetBundle asset_bundle, object arg1, object arg2, object arg3) {
        // arg1 carries the variant ID boxed by LoadCritterAssetBundle; a null bundle after failed
        // retries is ignored.
        if (asset_bundle != null) {
            int variant_id = (int)arg1;
            UnityEngine.Object main_asset = asset_bundle.mainAsset;
            DatabaseManager.AddItemObjectData(variant_id, main_asset, asset_bundle);
        }
    }

    public void LoadCritterAssetBundle(string critter_path, int variant_id) {
        // The bundle address is the asset base plus the path; the fixed positive version number
        // makes MakeLoadBundleCall go through the download cache.
        string bundle_url = NetworkManager.apiBaseAssetURL + critter_path;
        LoadBundle(bundle_url, 1, 76, false, CritterLoadFinished, variant_id, null, null);
    }

    public void LoadClickHistoryFlags(int owned_id) {
        StartCoroutine(_LoadClickHistoryFlags(owned_id));
    }

    IEnumerator _LoadClickHistoryFlags(int owned_id) {
        // Loads one small flag image per click record in sequence, lowercasing the country code
        // into the file name and using us.png when the code is empty or null. The first failed
        // download stops the loop, leaving later records without flags.
        OwnedItemData owned_fish = DatabaseManager.GetOwnedItemData(owned_id);
        foreach (ClickHistoryData click_data in owned_fish.clickHistoryDataArray){
            // load the texture for the flag
            string flag_url_base = NetworkManager.apiBaseAssetURL + "img/flags/small/";
            string flag_url_add = string.Empty;
            if (click_data.countryCode != string.Empty && click_data.countryCode != null) {
                flag_url_add = click_data.countryCode.ToLower() + ".png";
            } else {
                flag_url_add = "us.png";
            }
            string flag_url_final = flag_url_base + flag_url_add;
            WWW flag_texture_request = new WWW(flag_url_final);
            yield return flag_texture_request;
            if (NetworkError(flag_texture_request.error, flag_url_final, false)) break;

            click_data.flag = flag_texture_request.texture;
        }
    }

    public void LoadClickHistoryUserImgs(int owned_id) {
        StartCoroutine(_LoadClickHistoryUserImgs(owned_id));
    }

    IEnumerator _LoadClickHistoryUserImgs(int owned_id) {
        OwnedItemData owned_fish = DatabaseManager.GetOwnedItemData(owned_id);
        foreach (ClickHistoryData click_data in owned_fish.clickHistoryDataArray) {
            // load the texture for the user's img
            string image_url_final = string.Empty;
            WWW image_Bundle_Request = new WWW(image_url_final);
            yield return image_Bundle_Request;
            if (NetworkError(image_Bundle_Request.error, image_url_final, false)){
                break;
            }

            click_data.userImg = image_Bundle_Request.texture;
        }
    }

    //************** UNITY5 BUNDLE LOADING FUNC ****************
    public void LoadBundle(string url, int priority, int version, bool display_progress,
                            LoadBundleReceivedFunc func, object arg1, object arg2, object arg3) {
        if (url.StartsWith("http://")) {
            // Unity really wants urls with a single / after the protocol.
            string after_protocol = url.Substring("http://".Length);
            after_protocol = after_protocol.Replace("//", "/");
            url = "http://" + after_protocol;
        }

        // Packs the request so the coroutine can hand arg1 to arg3 back unchanged to func.
        LoadBundleData data = new LoadBundleData();
        data.url = url;
        data.priority = priority;
        data.version = version;
        data.func = func;
        data.arg1 = arg1;
        data.arg2 = arg2;
        data.arg3 = arg3;

        int count = 0;
        foreach (LoadBundleData bundleData in loadBundles) {
            if (bundleData != null) {
                if (bundleData.active || bundleData.priority >= priority) count++;
            }
        }
        StartCoroutine(MakeLoadBundleCall(data, display_progress));
    }

    private const int MAX_LOAD_ATTEMPTS = 3;
    /// <summary>
    /// Tries up to MAX_LOAD_ATTEMPTS times. Success means a bundle with a main asset, which is
    /// handed to func at once. A network error is only logged; the bundle check alone decides
    /// whether the attempt failed. After the last failure func gets a null bundle, so callers hear
    /// back either way.
    /// </summary>
    IEnumerator MakeLoadBundleCall(LoadBundleData data, bool display_progress) {
        // Cleared at the start of every load, so it only reflects the most recent failure.
        verifyBundleError = null;

        yield return null; // potential fix for incorrect bundle loads on consecutive loads.

        int curLoadAttempt = 0;
        while (curLoadAttempt < MAX_LOAD_ATTEMPTS) {
            data.active = true;

            log.Trace("loading bundle " + data.url);

            Stopwatch watch = new Stopwatch();
            watch.Start();

            WWW bundle_load_request = null;
            // A positive version loads through Unity's cache keyed by URL and version; zero or
            // less always downloads afresh.
            if (data.version > 0) {
                bundle_load_request = WWW.LoadFromCacheOrDownload(data.url, data.version);
            } else {
                bundle_load_request = new WWW(data.url);
            }
            // With display_progress the loading bar is updated every frame until the request is
            // done; otherwise the coroutine simply waits on the request.
            if (display_progress) {
                GUIGraffitiManager.SetLoadingPercentageActive(true);
                while (!bundle_load_request.isDone) {
                    GUIGraffitiManager.SetLoadingPercentage(bundle_load_request.progress);
                    yield return null;
                }
                GUIGraffitiManager.SetLoadingPercentageActive(false);
            } else {
                yield return bundle_load_request;
            }

            watch.Stop();

            if (NetworkError(bundle_load_request.error, data.url, false)) {
                log.Warning("Failed to load bundle " + data.url + " after " + watch.ElapsedMilliseconds + " ms");
            }

            if (bundle_load_request.assetBundle != null && bundle_load_request.assetBundle.mainAsset != null) {
                data.func(bundle_load_request.assetBundle, data.arg1, data.arg2, data.arg3);
                log.Info("Loaded bundle successfully " + data.url + " after " + watch.ElapsedMilliseconds + " ms");
                yield break;
            } else {
                log.Warning("Loaded corrupt bundle " + data.url + " after " + watch.ElapsedMilliseconds + " ms");
                curLoadAttempt++;
                if(curLoadAttempt < MAX_LOAD_ATTEMPTS) {
                    log.Warning("Retrying Bundle " + data.url + " (" + curLoadAttempt + " / " + MAX_LOAD_ATTEMPTS + ")");
                }
            }

        }

        log.Error("Bundle " + data.url + " failed " + curLoadAttempt + " times, aborting.");

        // In verify-asset mode the failure text is kept in verifyBundleError for display.
        if (SimInstance.isVerifyAssetMode) {
            verifyBundleError = "BUNDLE ERROR \n" + data.url + "\n failed " + curLoadAttempt + " times, aborting.";
        }
        data.func(null, data.arg1, data.arg2, data.arg3);

        yield break;
    }
    

    IEnumerator _LoadBundles()
    {
        yield return null;
    
        log.Warning("You are running what is believed to be dead code. (guess it's not dead)");

        while (loadBundles.Count > 0) {
            LoadBundleData data = (LoadBundleData)loadBundles[0];
            data.active = true;

            DebugDisplay.AddDebugText("loading bundle:: " + data.url);
            WWW bundle_load_request = null;
            if (data.version > 0) {
                bundle_load_request = WWW.LoadFromCacheOrDownload(data.url, data.version);
            } else {
                bundle_load_request = new WWW(data.url);
            }

            yield return bundle_load_request;
            
            if (NetworkError(bundle_load_request.error, data.url, false)) {
                DebugDisplay.AddDebugText("ERROR LOADING BUNDLE::" + bundle_load_request.error);
                yield break;
            }

            DebugDisplay.AddDebugText("finished bundle:: " + data.url);
            if (bundle_load_request.assetBundle != null && bundle_load_request.assetBundle.mainAsset != null) {
                data.func(bundle_load_request.assetBundle, data.arg1, data.arg2, data.arg3);
            } else {
                DebugDisplay.AddDebugText("NULL BUNDLE DATA:: Aborting!");
            }

            // mark the bundle as gone
            loadBundles.RemoveAt(0);
        }
        DebugDisplay.AddDebugText("bundle loader finished");
    }

    /// <summary>
    /// Gates the whole client. A failed request, a non-object reply, a server below
    /// MinAllowedServerVersion or a reply without urls quits the app. On success it syncs the
    /// server clock, stores the api table and only then sets initialPingComplete, which lets Update
    /// continue.
    /// </summary>
    public void InitialStatusPing() {
        string root_url = apiBaseURL + apiRoot;
        log.Trace("Initial are you there ping: " + root_url);

        HTTP.Request pingRequest = new HTTP.Request("get", root_url);

        System.Diagnostics.Stopwatch timer = new System.Diagnostics.Stopwatch();
        timer.Start();

        pingRequest.Send((HTTP.Request request) => {
            // If the server is unresponsive, give up.
            if(NetworkError(request, false)) {
                string userMessage = "Cannot contact server.\n(" + NetworkManager.apiBaseURL;
                userMessage += ")\nCannot continue.";
                GameStateManager.FatalQuit(userMessage);
                return;
            }

            Hashtable response = request.response.Object;

            if (response == null) {
                string userMessage = "Cannot communicate with server.\n(" + NetworkManager.apiBaseURL;
                userMessage += ")\nCannot continue.";
                GameStateManager.FatalQuit(userMessage);
                return;
            }

            // Make sure the server version runs on the client.
            string serverVersion = (string)response["version"];
            // A reply without a version is treated as a fixed default version for the
            // compatibility check.
            if (serverVersion == null) serverVersion = "1.0.1";

            // Make sure we're aiming at a compatible server.
            if (!UpdateManager.ServerMeetsMinimumRequirements(serverVersion, ElneDex.VersionInfo.MinAllowedServerVersion)) {
                string userMessage = "Server does not meet client requirements.\n";
                userMessage += "("+ NetworkManager.apiBaseURL + " is ";
                userMessage += serverVersion + ", needs " + ElneDex.VersionInfo.MinAllowedServerVersion + ") \n";
                userMessage += "Cannot continue.";
                GameStateManager.FatalQuit(userMessage);
                return;
            }

            // Store the server time for sanity purposes.
            string serverTime = (string)response["time"];
            if (serverTime != null) {
                // responseTime is divided by 1000 and by 2, treating it as milliseconds and
                // assuming half the round trip had passed when the server stamped its time; a 400
                // ms round trip read at 12.0 seconds stores 11.8.
                lastServerTimeUpdate = Time.realtimeSinceStartup - (request.responseTime / 1000f / 2f);
                // The parsed UTC stamp minus tick zero gives seconds since the start of year 1,
                // which ServerTimeAsDateTime converts back to a DateTime.
                lastKnownServerTime = (DateTime.ParseExact(serverTime, "yyyy-MM-dd\\THH:mm:ss.fff\\Z", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal) - new DateTime(0L, DateTimeKind.Utc)).TotalSeconds;
            }
        
            // Get an overview of the methods the server allows.
            api = (Hashtable)response["urls"];

            if (api == null) {
                string userMessage = "Cannot understand server response.\n(" + NetworkManager.apiBaseURL;
                userMessage += ")\nCannot continue.";
                GameStateManager.FatalQuit(userMessage);
                return;
            }
        
            if (LoadedAPI != null) LoadedAPI();

            long startupTime = timer.ElapsedMilliseconds;

            initialPingComplete = true;
            StartupObject.singleton.SyncServerTimeToStatusResponse(pingRequest, startupTime);
        });
    }

    public bool APILoaded() {
        return initialPingComplete;
    }

    /// <summary>
    /// Drives startup one stage at a time: the ping is sent on the first frame, nothing else runs
    /// until its reply is processed, then the version check is sent once. Dirty cookies are written
    /// to PlayerPrefs at most once per frame.
    /// </summary>
    void Update() {
        if (!initialPingRequested) {
            initialPingRequested = true;
            InitialStatusPing();
        }

        if (!initialPingComplete) {
            return;
        }

        if(!versionCheckRequested) {
            versionCheckRequested = true;
            GetMyVersionCheck();
        }

        if (cookiesAreDirty) {
            string cookie_string = CookieJar.Instance.Serialize();
            PlayerPrefs.SetString("Cookies", cookie_string);
            PlayerPrefs.Save();
            cookiesAreDirty = false;
        }
    }

    public void CheckForNewConnections()
    {
        // Schedules its next run 60 seconds ahead before any checks, so the poll keeps going while
        // the user is a guest, in Times Square mode or not authenticated. A non-empty reply raises
        // one message carrying the count.
        TimingManager.setTimeout(60, CheckForNewConnections);

        if ( UserManager.MyUser.isGuest || TimesSquareManager.isTimesSquare )
        {
            PelranoLog.Ben("Network manager - CHECK FOR NEW CONNECTIONS - GUEST - BAILLLLLLL");
            return;
        }

        if ( !UserManager.Singleton.authenticated )
        {
            PelranoLog.Ben("Network manager - CHECK FOR NEW CONNECTIONS - NOT AUTHENTICATED - BAILLLLLLL");
            return;
        }

        PelranoLog.Ben("Network manager - CHECK FOR NEW CONNECTIONS");

        HTTP.Request ownedVariantRequest = new HTTP.Request("get", GetAPIURL("user", "connectionNotifications", null, null));
        ownedVariantRequest.Send(( HTTP.Request request ) => {

            if ( NetworkError(request, false) ) return;

            ArrayList response = request.response.Array;
            int count = response != null ? response.Count : 0;
            
            if ( count > 0 )
            {
                PelranoLog.Ben("SEND NEW CONNECTION MESSAGE!");
                SideMessageManager.NewConnection(count);
            }
        });
    }

    public void LogIpAddress() {
        // BLU_IP_LOOKUP_URL can replace the lookup address. The reply text is cut to 40 characters
        // before being reported, so a 55-character reply keeps its first 40.
        string url = StartupObject.SetStringFromEnvironment("BLU_IP_LOOKUP_URL", "IP lookup URL", "http://api.externalip.net/ip/");
        HTTP.Request ipAddressRequest = new HTTP.Request("get", url);
        ipAddressRequest.Send(( HTTP.Request request ) => {
            if ( NetworkError(request, false) ) return;
            string address = request.response.Text;
            if (address.Length > 40) address = address.Substring(0,40);

            Metrics.Report(new string[]{"IpAddress", address});
        });
    }

}

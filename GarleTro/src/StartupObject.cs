/*
 * Runs the app's start-up. Awake sets the singleton and starts a clock, seeds randomness, logs
 * identity and build, loads settings.txt into environment variables, hooks Unity logging, checks
 * video memory, reports metrics and reads command-line flags. Start reads environment-driven HTTP
 * logging, waits for the UWK process and the API before loading panels, and subscribes to restart
 * and login events. The static time properties return defaults until singleton is set.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using ElneDex;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using HTTP;

/// <summary>
/// This class contains all the code for start-up metrics load and settings for the whole App.
/// </summary>
public class StartupObject: MonoBehaviour
{
	/// <summary>
	/// The main log thresholds.
	/// </summary>
	public Log.LogThreshold[] customLogLevels;
	
	/// <summary>
	/// The git version string.
	/// </summary>
	[HideInInspector]
	public string gitVersionString = "v1.2.008-20-backstop";
	
	/// <summary>
	/// The main log level.
	/// </summary>
	public Log.LogThreshold mainLogLevel = new Log.LogThreshold(Log.DefaultLogThreshold);
	
	/// <summary>
	/// if the app is exiting
	/// </summary>
	public bool isExiting;
	
	/// <summary>
	/// Server initial contact
	/// </summary>
	public DateTime serverInitialContactTime;
	/// <summary>
	/// The client start time.
	/// </summary>
	public DateTime clientStartTime;
	/// <summary>
	/// The server last contact time.
	/// </summary>
	public DateTime serverLastContactTime;
	
	/// <summary>
	/// Started in Awake and never reset, so it measures time since the first StartupObject woke.
	/// </summary>
	private Stopwatch epoch = new Stopwatch();
	/// <summary>
	/// Must update on each call, otherwise restarts again at 0 if you run preview and play
	/// </summary>
	public Stopwatch elapsedSinceServerLastContactTime = new Stopwatch();
	
	/// <summary>
	/// The log.
	/// </summary>
	private static Log log = Log.GetLog(typeof(StartupObject).FullName);
	
    /// <summary>
    /// The singleton.
    /// </summary>
    public static StartupObject singleton = null;
	
	/// <summary>
	/// The last returned elapsed milliseconds answer.
	/// </summary>
	private static long lastReturnedElapsedMillisecondsAnswer = 1L;
	
	/// <summary>
	/// Synchronize the server time to client time, so that we have time syced from the server to client.
	/// </summary>
	public void SyncServerTimeToStatusResponse(Request request, long roundTripTime){
        JSONObject response = new JSONObject(request.response.Text);
        // An unparseable body gives a NULL-type object, and the sync ends without updating any
        // times.
        if ( response.type == JSONObject.Type.NULL ) {
            log.Warning("Could not parse status time response: " + request.response.Text);
            return;
        }
		
        string timestr = JSONObject.Lookup(response, "time");
        if ( timestr != null && timestr.Length > 0 ) {
            try {
                DateTime serverNow = DateTime.Parse(timestr);
                // Stored as UTC. DateTime.Parse turns a string carrying an offset or Z into local
                // time, and ToUniversalTime brings it back.
                serverLastContactTime = serverNow.ToUniversalTime();
                //reset timer
                elapsedSinceServerLastContactTime.Reset();
                // Restarting this clock here is what makes ServerTime count from this sync.
                elapsedSinceServerLastContactTime.Start();
                
                // Only the first successful sync sets the initial time, and from then on
                // HaveEstabledServerTime is true. The metric records the placeholder clock value
                // at that moment.
                if(serverInitialContactTime == DateTime.MinValue){
					serverInitialContactTime = serverLastContactTime;
                    Metrics.ReportWithValue(ServerTimePlaceholderValue().Ticks, "InitialTimeSync", timestr);				
                    log.Trace("InitialServerTime set to: " + serverInitialContactTime + " " + serverInitialContactTime.Kind); 
                }
                Metrics.Report("TimeSync");
            } catch ( Exception ) {
                log.Warning("Could not parse status time response: " + timestr);
            }
        } else {
            log.Warning("Status response did not include time field: " + request.response.Text);
        }
	}
	
    /// <summary>
    /// Gets the client start time for the project.
    /// </summary>
    /// <value>
    /// The client start time.
    /// </value>
    public static DateTime ClientStartTime {
        // Derives the start time lazily as now minus ElapsedMilliseconds, then caches it. For
        // example, 4000 ms elapsed gives a time 4 seconds before the first read. Without a
        // singleton it returns MinValue and caches nothing.
        get{
            if ( singleton == null ) {
                return DateTime.MinValue;
            }
            if ( singleton.clientStartTime == DateTime.MinValue ) {
                singleton.clientStartTime = DateTime.Now.AddMilliseconds(0 - ElapsedMilliseconds);
            }
            return singleton.clientStartTime;
        }
    }
	
	/// <summary>
	/// Whether the server time has been established
	/// </summary>
	/// <value>
	/// <c>true</c> if the server time has been established; otherwise, <c>false</c>.
	/// </value>
	public static bool HaveEstabledServerTime {
		get {
			if ( singleton == null || singleton.serverInitialContactTime == DateTime.MinValue) {
				return false;
			} else {
				return true;
			}
		}
	}
	
	/// <summary>
	/// Placeholder time for short time scale timing used by the app.
	/// </summary>
	/// <returns>
	/// The time placeholder value.
	/// </returns>
	public static DateTime ServerTimePlaceholderValue(){
		// This is DateTime.MinValue plus elapsed milliseconds, so 1500 ms gives MinValue plus 1.5
		// seconds. It is good for differences, not as a wall-clock time.
		DateTime placeHolderTime = DateTime.MinValue;
		return placeHolderTime.AddMilliseconds(ElapsedMilliseconds);
	}
	
	/// <summary>
	/// Gets the server time. estimate what the current time is on the server based on last-successfully-contact server time with optional estabilshed server time. All time syncing is based on this.
	/// </summary>
	/// <value>
	/// The server time.
	/// </value>
	public static DateTime ServerTime {
		get {
			if(HaveEstabledServerTime){ 
				// The last synced server time plus the time since that sync. For example, a sync
				// reading 12:00:00 UTC followed by 3.2 s gives 12:00:03.2 UTC. Before any sync it
				// falls back to the placeholder.
				return singleton.serverLastContactTime.Add(singleton.elapsedSinceServerLastContactTime.Elapsed);
			}else{ 
				return ServerTimePlaceholderValue(); 
			}
		}
	}
	
	/// <summary>
	/// Errors the callback.
	/// </summary>
	/// <param name='condition'>
	/// Condition.
	/// </param>
	/// <param name='stacktrace'>
	/// Stacktrace.
	/// </param>
	/// <param name='type'>
	/// Type.
	/// </param>
	void ErrorCallback(string condition, string stacktrace, LogType type){
		
		//Log what ever error is happening
		if ( type == LogType.Exception ) {
			// Exceptions are escalated to GameStateManager.Fatal. Errors and asserts go to the
			// error log, warnings go to the warning log, and plain logs are dropped.
			GameStateManager.Fatal(condition, condition + ", stack: " + stacktrace);
		} else if ( type == LogType.Error || type == LogType.Assert ) {
			Log.Main.Error(condition + ", stack: " + stacktrace);
		} else if ( type == LogType.Warning ) {
			Log.Main.Warning(condition + ", stack: " + stacktrace);
		}
	}
	
	/// <summary>
	/// Logins the and reload panels.
	/// </summary>
	/// <returns>
	/// The and reload panels.
	/// </returns>
	IEnumerator _LoginAndReloadPanels(){
		while(PanelManager.PanelsAreReady() == false) yield return null;
		// Polls once per frame until the panels are ready, so a login that arrives before they
		// load is deferred rather than lost.
		PanelManager.LoginAndReload();
	}
	
	/// <summary>
	/// Logs the user in (public call)
	/// </summary>
	void LoggedInWithinClient(){
		StartCoroutine(_LoginAndReloadPanels());
	}
	
	/// <summary>
	/// Sets the environmental vars from settings file.
	/// </summary>
	void SetEnvVarsFromSettingsFile(){
        // Element 0 of the command line is the executable path, so the settings file is looked for
        // beside it.
        string startupDirectory = System.Environment.GetCommandLineArgs()[0];
        string sep = "" + System.IO.Path.PathSeparator;
        // PathSeparator separates entries in path lists: ':' on Unix-like systems and ';' on
        // Windows. It is mapped here to that platform's directory separator.
        if (sep == ":") {
            sep = "/";
        }
        if (sep == ";") {
            sep = "\\";
        }
        string settingsFileName = System.IO.Path.GetDirectoryName(startupDirectory) + sep + "settings.txt";
		
        if ( System.IO.File.Exists(settingsFileName) ) {
            log.Trace("Settings File Exists: " + settingsFileName);
            string[] settings = System.IO.File.ReadAllLines(settingsFileName);
            for ( int i = 0; i < settings.Length; i++ ) {
                string setting = settings[i].Trim();
                // Blank lines and lines starting with # are skipped.
                if ( setting == string.Empty || setting.StartsWith("#") ) {
                    continue;
                }
                // Splits on '='. "KEY=value" sets KEY. "KEY=" passes an empty value, which removes
                // KEY. "A=b=c" has three parts and is skipped. Spaces around '=' are kept in the
                // name and the value.
                string[] parts = setting.Split("="[0]);
                if ( parts.Length != 2 ) {
                    log.Trace("setting not understood: " + setting);
                    continue;
                }
                log.Trace("setting variable " + parts[0] + " to " + parts[1]);
                // These variables exist only in this process. SetBooleanFromEnvironment and
                // SetStringFromEnvironment read them later.
                System.Environment.SetEnvironmentVariable(parts[0], parts[1]);
            }
        } else {
            log.Trace("Settings File Does not exist: " + settingsFileName);
        }
	}
	
	/// <summary>
	/// Awake this instance. Initialize game start-up and load up RuntimeID (unique string to each client - not used). Application start-up settings are also called.
	/// </summary>
	void Awake ()
	{
		//Update single ton before telling the console that we are awake --> more  transparency in log data.
        if ( singleton != null ) {
			// A second instance only warns and returns, which keeps the first singleton and its
			// clock.
			log.Warning("Danger: two startup objects!");
			return;
		}
        singleton = this;
		
		//Start timer at begining of loading sequence
		epoch.Start(); // epoch starts during Awake
		
		// Set up a more-consistent random number generator
		UnityEngine.Random.seed = System.Environment.TickCount;
		
		// Preview mode stops after the singleton and clock are set. The time properties still
		// work, but no log hook, settings or metrics are set up.
		if (AppBase.Instance.RunningAsPreview()) {
			return;
		}
		
		// Initialize some logging things
		log.Trace("awakening");
		log.Trace("RuntimeID is " + RuntimeID.Get.ToString());
        string startToken = RuntimeID.ClientToken;
        Metrics.Report("ClientToken", startToken);
		log.Trace("ClientToken is " + startToken);
		log.Info("UserString is " + RuntimeID.UserString);
		
		// Calling this from VersionInfo ends up in all sorts of trouble.
		Metrics.Report("BuildString", gitVersionString);
		log.Info("GitBuildVersion is " + gitVersionString);
		
		Metrics.Report("VersionInfo", VersionInfo.Version);
		log.Trace("Client version is" + VersionInfo.Version);
		
		// This runs in Awake so that variables from settings.txt already exist when Start reads
		// BLU_HTTP_VERBOSE_LOGGING.
		SetEnvVarsFromSettingsFile();
		
		// Adding error messaging for the game to standard logs.
		Application.RegisterLogCallback(ErrorCallback);
		
		//Checks for graphics memory found on the clients system
		if(SystemInfo.graphicsMemorySize < 64){ // SEE: http://docs.unity3d.com/documentation/ScriptReference/SystemInfo-graphicsMemorySize.html
			GameStateManager.ErrorQuit("64MB of video memory is needed to use ElneDex.\n\nYou may be able to adjust your video memory using your settings panel or in your computer's BIOS.\n");
		}
		
		//Tell metrics we are about to start
		Metrics.Report("DiveIn", ElapsedMilliseconds.ToString());
		
		
		
		SystemSpec.Setup(); // Needs ElapsedMilliseconds to start up
		
		
		//Command Line Processing
        HandleCommandLineArguments();
	}
	
	/// <summary>
	/// Update this instance - The F5 key causes the game is to close abruptly with an error message if triggered
	/// </summary>
	void Update ()
	{
		if(InputManager.GetKeyDown(KeyCode.F5)){
			GameStateManager.Fatal("Abort triggered by F5");
		}
	}
    
#region Metrics
    /// <summary>
    /// Delayeds the frame quit - Frame Quit is called when metrics complete
    /// </summary>
    /// <param name='numFrames'>
    /// Number frames.
    /// </param>
    public void DelayedFrameQuit( long numFrames ) {
		// isExiting turns repeat calls into no-ops, so only one quit coroutine ever runs.
		if ( this.isExiting ) {
			return;
		}
		this.isExiting = true;
		StartCoroutine(_DoDelayedFrameQuit(numFrames));
	}
	
    /// <summary>
    /// Does the delayed frame quit - reports the dive out metric, waits numFrames / 60 seconds so metrics can complete, then quits.
    /// </summary>
    /// <returns>
    /// The delayed frame quit.
    /// </returns>
    /// <param name='numFrames'>
    /// Number frames.
    /// </param>
    public IEnumerator _DoDelayedFrameQuit( long numFrames ) {
        Metrics.ReportWithValue(ElapsedMilliseconds, "DiveOut");
		Metrics.updateMetricsNow = true;

        // Frames are converted at a fixed 60 per second, so 120 frames wait 2 seconds whatever the
        // real frame rate.
        float secondsToDelay = ((float)numFrames) / 60.0f;
        yield return new WaitForSeconds(secondsToDelay);
        log.Info("ElneDex is quiting now.");
        Application.Quit();
		yield break;
	}
    #endregion
	
	/// <summary>
	/// Gets the elapsed milliseconds.
	/// </summary>
	/// <value>
	/// The elapsed milliseconds.
	/// </value>
	public static long ElapsedMilliseconds {
        get {
            if ( singleton == null ) {
                return 0;
            }
            // Each read returns at least one more than the previous one, so values strictly
            // increase even when the stopwatch has not ticked. The first read is at least 2, and
            // the last answer is static, shared by all callers.
            long answer = Math.Max(lastReturnedElapsedMillisecondsAnswer + 1, singleton.epoch.ElapsedMilliseconds);
            lastReturnedElapsedMillisecondsAnswer = answer;
            return answer;
        }
	}
	
	/// <summary>
	/// Load the default panels once the UWK and API are fully loaded.
	/// </summary>
	IEnumerator _StartPanelManager()
	{
		while(UWKCore.ProcessUp == false || NetworkManager.Singleton.APILoaded() == false){
			yield return null;
		}
		
		PanelManager.InitDefaultPanels();
		JSBridge.Init();
	}

	
	/// <summary>
	/// After a UWK restart the JS bridge is initialised again before the panels reload and log in.
	/// </summary>
	void UWKProcessRestarted(){
		UnityEngine.Debug.LogWarning("UWKProcessRestarted");
		JSBridge.Init();
		PanelManager.LoginAndReload();
	}
	/// <summary>
	/// Hashes the string with MD5 and returns it as lowercase hex.
	/// </summary>
	/// <returns>
	/// The enhash.
	/// </returns>
	/// <param name='input'>
	/// Input.
	/// </param>
    public static string SafelyEnhash(string input) {
		
        byte[] result;
		using (MD5 md5 = MD5.Create()) {
            result = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(input));
        }
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < result.Length; i++) {
            // "x2" writes each byte as two lowercase hex digits, so the 16-byte MD5 hash becomes
            // 32 characters.
            sb.Append(result[i].ToString("x2"));
        }
        return sb.ToString();
    }
	
	/// <summary>
	/// Start this instance and set up some defaults.
	/// </summary>
	void Start ()
	{
		if (singleton != this || AppBase.Instance.RunningAsPreview()) {
			return;
		}
		
		Request.LogAllRequests = true;
		
		Request.VerboseLogging = SetBooleanFromEnvironment("BLU_HTTP_VERBOSE_LOGGING", "HTTP Verbose Logging", Request.VerboseLogging);
		

        StartCoroutine(_StartPanelManager());
        UWKCore.UWKProcessRestarted += new UWKProcessRestartedDelegate(this.UWKProcessRestarted);
		
		//Auto login check done by PanelManager automatically
		UserManager.Singleton.LoggedInWithinClient += new LoggedInWithinClientDelegate(LoggedInWithinClient);
	}

	/// <summary>
	/// Sets the boolean from environment.
	/// </summary>
	/// <returns>
	/// The boolean from environment.
	/// </returns>
	/// <param name='envVarName'>
	/// Environment variable name.
	/// </param>
	/// <param name='logName'>
	/// Variable name displayed in the log
	/// </param>
	/// <param name='originalValue'>
	/// Original value, returned if the variable is unset or not understood.
	/// </param>
    public static bool SetBooleanFromEnvironment(string envVarName, string logName, bool originalValue) {
        string varVal = System.Environment.GetEnvironmentVariable(envVarName);
		
        if ( varVal != null ) {
            varVal = varVal.ToLower();
            // Matching ignores case after ToLower. "TRUE", "Yes" and "1" enable the setting; "no",
            // "false" and "0" disable it; anything else keeps originalValue.
            if ( varVal == "no" || varVal == "false" || varVal == "0" ) {
                log.Info("disabling " + logName);
                return false;
            }
            if ( varVal == "yes" || varVal == "true" || varVal == "1" ) {
                log.Info("enabling " + logName);
                return true;
            }
            log.Info("doing nothing for " + logName + " (" + varVal + "), remains " + originalValue);
        }
		
        return originalValue;
    }
	
    /// <summary>
    /// Sets the string from environment.
    /// </summary>
    /// <returns>
    /// The string from environment.
    /// </returns>
    /// <param name='envVarName'>
    /// Env variable name.
    /// </param>
    /// <param name='logName'>
    /// Log name.
    /// </param>
    /// <param name='originalValue'>
    /// Original value.
    /// </param>
    public static string SetStringFromEnvironment(string envVarName, string logName, string originalValue) {
        string newValue = System.Environment.GetEnvironmentVariable(envVarName);
        // originalValue is returned only when the variable is unset.
        if ( newValue != null ) {
            log.Info("Reading setting " + logName + " as " + newValue);
            return newValue;
        }
        return originalValue;
    }
	
	/// <summary>
	/// Handles the command line arguments and reports the launch type.
	/// </summary>
    void HandleCommandLineArguments() {
        string[] args = System.Environment.GetCommandLineArgs();
        string launchType = "Application";
        for ( int i = 1; i < args.Length; i++ ) { // Skip the 0th element... it's just the exe name
            switch ( args[i].ToLower() ) {
            case "-quit":
            case "/quit":
                // Application.Quit does not stop the loop. Later arguments are still read, and the
                // launch metric is still sent.
                Application.Quit();
                break;
            case "-screensaver":
            case "/screensaver":
                launchType = "Screensaver";
                break;
            }
        }
        string launchVersion = "unknown";
        
        // The launch version is always reported as WIN, whatever platform is running.
        launchVersion = "WIN";
        
        Metrics.Report("LaunchType", launchType, launchVersion);
    }
}

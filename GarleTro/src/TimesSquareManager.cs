/*
 * Runs a timed session when enabled through environment settings. Awake reads the settings and
 * publishes this component as the static instance. Start hides the UI, builds an optional
 * countdown schedule of spheres and hooks network and feed events. Update then raises one-shot
 * stage events as the seconds before the finale run down. CheckForSphereChange turns elapsed time
 * into the next sphere to visit, while a coroutine posts to a shared-experience endpoint and
 * pushes the remaining time back. Feed filter and stock event data are fetched into static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ElneDex;
 
public delegate void GenericTSEventDelegate();
 
public class TimesSquareManager : MonoBehaviour 
{
	public bool editorDoTimesSquare = false;

	public bool editorDoReutersMode = false;
	public bool editorDoCountdown = false;
	public bool editorDoPushTimeout = false;
	private bool doTimesSquare = false;
	private bool doReutersMode = false;
	private bool doCountdown = false;

	/// <summary>
	/// Thresholds in seconds before the finale, compared in Update; with 0 the stage fires once
	/// less than a second is left.
	/// </summary>
	public int fishplosionTime = 0;
	public int finaleTime = 0;
	/// <summary>
	/// Parallel lists built in Start: entry i holds a sphere number and the elapsed second at which
	/// that sphere is left.
	/// </summary>
	public static List<int> countdownSphereTimeouts = null;
	public static List<int> countdownSphereOrder = null;
	public string[] snapShotFiles;

	static TimesSquareManager _instance = null;
	static Log log = Log.GetLog(typeof(TimesSquareManager).FullName);

	private bool doPushTimeout = true;
	private string experienceEventType = "times_square";
	private string experiencePromotionID = "Times Square";
	private string experienceStockEventsFile = "stock_events.json";
	private string websiteText = "ocean.example/ny";

	/// <summary>
	/// Slot of the sphere last chosen in the countdown list or in sphereLoop; -1 means none yet,
	/// and Reset does not clear it.
	/// </summary>
	public static int curSphereIndex = -1;
	public static int introTime = 37;
	public static int secondsPerSphere = 35;
	public int bringFishTogetherTime = 15;
	public int creditsTime = 1;
	/// <summary>
	/// Session length in seconds; the fade to black starts when two or fewer seconds of it remain.
	/// </summary>
	public int runTime = 307;
	/// <summary>
	/// With the defaults, finalePoint becomes 307 - 30 = 277, and the countdown spheres must end
	/// before 277 - 15 = 262.
	/// </summary>
	public static int finaleIntroBuffer = 15;
	public static int finaleEndBuffer = 30;
	/// <summary>
	/// Sphere numbers visited in this order and repeated; entry 0 is also the starting sphere
	/// handed to NetworkManager.
	/// </summary>
	public static int[] sphereLoop = { 6, 2, 9, 16, 4, 1, 10 };
	public static int finalePoint = -1;
	
	public static Hashtable currentExperience = null;
	public static ArrayList stockEvents = null;
	public static ArrayList feedFilters = null;

	public static GenericTSEventDelegate ExperienceLoaded = null;

    private static bool emittedBeginBringingFishTogether = false;
	public static GenericTSEventDelegate BeginBringingFishTogether = null;

	private static bool emittedBeginFishplosion = false;
    public static GenericTSEventDelegate BeginFishplosion = null;

	private static bool emittedBeginFinale = false;
	public static GenericTSEventDelegate BeginFinale = null;

	private static bool emittedBeginCredits = false;
	public static GenericTSEventDelegate BeginCredits = null;

	private static bool haveDoneFadeOut = false;

	//block non-TS feed event
	public bool blockFakeEventFeed = false;
    public bool blockNonTSPublicFeed = false;
    

	public static TimesSquareManager Instance
	{
		get
		{
			return _instance;
		}
	}

	public static bool isTimesSquare
	{
		get
		{
			if (_instance == null)
			{
				return false;
			}

			return _instance.doTimesSquare;
		}
	}

	public static bool hasFeedsPanel {
		get {
			bool status = false;
			if (_instance != null && _instance.doTimesSquare && !_instance.doReutersMode)
				status = true;
			return status;
		}
	}

	public static bool hasCountdownPanel
	{
		get
		{
			if (_instance == null)
			{
				return false;
			}

			return (_instance.doTimesSquare && !_instance.doReutersMode && _instance.doCountdown);
		}
	}

	public static string EventType
	{
		get
		{
			if (_instance == null)
			{
				return "times_square";
			}

			return _instance.experienceEventType;
		}
	}

	public static string PromotionID
	{
		get
		{
			if (_instance == null)
			{
				return "Times Square";
			}
			return _instance.experiencePromotionID;
		}
	}

	public static string WebsiteText
	{
		get
		{
			if (_instance == null)
			{
				return "Times Square";
			}
			return _instance.websiteText;
		}
	}

	/// <summary>
	/// Clears the experience and every one-shot flag so the stages can fire again; curSphereIndex
	/// and the schedules are kept.
	/// </summary>
	public void Reset()
	{
		currentExperience = null;
		emittedBeginBringingFishTogether = false;
        emittedBeginFishplosion = false;
		emittedBeginFinale = false;
		emittedBeginCredits = false;
		haveDoneFadeOut = false;
	}

	void Awake()
	{
		_instance = this;

		// Each setting goes through StartupObject with an environment key, a log label and the
		// current value.
		doTimesSquare = StartupObject.SetBooleanFromEnvironment("BLU_TIMES_SQUARE", "TimesSquare mode", doTimesSquare);
		doReutersMode = StartupObject.SetBooleanFromEnvironment("BLU_TS_REUTERS", "TimesSquare as Reuters", doReutersMode);
		doCountdown = StartupObject.SetBooleanFromEnvironment("BLU_TS_DO_COUNTDOWN", "TimesSquare Countdown", doCountdown);
		doPushTimeout = StartupObject.SetBooleanFromEnvironment("BLU_TS_PUSH_TIMEOUT", "TimesSquare push timeout", doPushTimeout);
		experienceEventType = StartupObject.SetStringFromEnvironment("BLU_EXPERIENCE_EVENT_TYPE", "Experience Event Type", experienceEventType);
		experiencePromotionID = StartupObject.SetStringFromEnvironment("BLU_EXPERIENCE_PROMOTION_ID", "Experience Promotion ID", experiencePromotionID);
		experienceStockEventsFile = StartupObject.SetStringFromEnvironment("BLU_EXPERIENCE_STOCK_EVENTS_FILE", "Experience Stock Events File", experienceStockEventsFile);
		websiteText = StartupObject.SetStringFromEnvironment("BLU_EXPERIENCE_WEBSITE_TEXT", "Experience Website Text", websiteText);

		if (doTimesSquare == true)
		{
			NetworkManager.doVersionCheck = false;
		}
	}

	void Start()
	{
		Reset();
		if (doTimesSquare == false)
		{
			log.Trace("times square mode not enabled");
			return;
		}
		log.Info("Switching into times square mode...");
		GUIMasterManager.HideEntireUI();
		Screen.showCursor = false;
		// Polling runs for the whole session until a push succeeds, or until one fetch succeeds
		// when push timeout is off.
		StartCoroutine(_UpdateTimeout());

		GameStateManager.Instance.surfaceErrors = false;
		CalraTia.UpdateManager.Singleton.surfaceOptionalUpgrades = false;

		if (doCountdown == true)
		{
			countdownSphereOrder = new List<int>();
			countdownSphereTimeouts = new List<int>();
			finalePoint = runTime - finaleEndBuffer;
			int turnAroundSecond = runTime - finaleEndBuffer - finaleIntroBuffer;
			int bt = introTime;
			// With the defaults, bt steps 72, 107, 142, 177, 212, 247 and adds spheres 6, 2, 9,
			// 16, 4, 1; the next step, 282, is not below 262, so the loop stops.
			while (bt + secondsPerSphere < turnAroundSecond)
			{
				bt += secondsPerSphere;
				int playSphere = sphereLoop[countdownSphereOrder.Count % sphereLoop.Length];
				countdownSphereOrder.Add(playSphere);
				countdownSphereTimeouts.Add(bt);
			}
			// Sphere 5 is appended last with a timeout an hour past runTime, so it holds until the
			// session ends.
			countdownSphereOrder.Add(5); // Reuters
			countdownSphereTimeouts.Add(runTime + 3600);
		}

		NetworkManager.LoadedAPI += UpdateFeedFilters;
		NetworkManager.shortCircuitedStartingSphere = sphereLoop[0];

		FeedsManager.Instance.FeedsChanged += OnFeedsChanged;

		// Make sure we can see this activity
		GUIActivityPanel.systemEventTypesAllowed.Add("times_square_system");
	}

	void Update()
	{
		if (doTimesSquare == false)
		{
			return;
		}
		
		if (InputManager.GetKeyDown(KeyCode.Tab))
		{
			Screen.showCursor = true;
			GUIMasterManager.RevealEntireUI();
		}
		
		// Holds whole seconds left until the finale point. Without a countdown, finalePoint is -1
		// and -1 / 1000 truncates to 0, so every stage below fires as soon as it has a subscriber.
		long tsSecondsElapsed = MillisecondsUntilFinale / 1000;
		long totalSecondsElapsed = (runTime - StartupObject.ElapsedMilliseconds / 1000);

		// A stage is marked emitted only when it has a subscriber, so a late subscriber still gets
		// it, because the remaining time only falls.
		if (tsSecondsElapsed <= bringFishTogetherTime && emittedBeginBringingFishTogether == false && BeginBringingFishTogether != null)
		{
			BeginBringingFishTogether();
			emittedBeginBringingFishTogether = true;
		}
        if (tsSecondsElapsed <= fishplosionTime && emittedBeginFishplosion == false && BeginFishplosion != null)
        {
            BeginFishplosion();
			emittedBeginFishplosion = true;
        }
		if (tsSecondsElapsed <= finaleTime && emittedBeginFinale == false && BeginFinale != null)
		{
			BeginFinale();
			emittedBeginFinale = true;
		}
		// Strict less-than means credits fire when under creditsTime seconds remain; the flag is
		// set even when the mode check skips the call.
		if (tsSecondsElapsed < creditsTime && emittedBeginCredits == false && BeginCredits != null)
		{
			if (doCountdown == true && doReutersMode == false) BeginCredits();
			emittedBeginCredits = true;
		}
		if (totalSecondsElapsed <= 2 && haveDoneFadeOut == false)
		{
			GUIMasterManager.StartCameraFadeToBlack(2);
			haveDoneFadeOut = true;
		}
	}

	public static long MillisecondsUntilFinale
	{
		get
		{
			if (finalePoint < 0) {
				return finalePoint;
			}
			// Example: finalePoint 277 with 100,000 ms elapsed gives 177,000; the value turns
			// negative after the finale.
			return ((1000 * (long)finalePoint) - StartupObject.ElapsedMilliseconds);
		}
	}

	public void UpdateFeedFilters()
	{
		PelranoLog.Ben("UPDATE FEED FILTER DATA");
		HTTP.Request feedFilterRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("timesSquareFeedFilters"));
		feedFilterRequest.Send((HTTP.Request request) =>
		{
			if (NetworkManager.Singleton.NetworkError(request, false))
			{
				log.Warning("Could not get feed filter data.");
				return;
			}
			
			bool status = true;
			if (feedFilters != null)
	        {
	            feedFilters = null;
	        }
			PelranoLog.Ben("FEED FILTER DATA JSON = "+ request.response.Text);
			feedFilters = (ArrayList)JSON.JsonDecode(request.response.Text, ref status);
			
			if (status == false)
			{
				log.Warning("Could not parse feed filter data.");
				feedFilters = null;
				return;
			}
			if (feedFilters == null)
			{
				return;
			}
			// The response must be a JSON array whose first object holds the flags; an absent key
			// leaves its flag unchanged, and any nonzero value turns it on.
			Hashtable currFilterSettings = (Hashtable)feedFilters[0];
			if (currFilterSettings[("BlockFakeEvent")] != null)
			{
				PelranoLog.Ben ("FEED FILTER DATA BlockFakeEvent = "+ (int)currFilterSettings[("BlockFakeEvent")]);
				if ((int)currFilterSettings[("BlockFakeEvent")] == 0)
					blockFakeEventFeed = false;
				else
                    blockFakeEventFeed = true;
			}
			if (currFilterSettings[("BlockNonTSPublicFeed")] != null)
            {
                PelranoLog.Ben ("FEED FILTER DATA BlockNonTSPublicFeed = "+ (int)currFilterSettings[("BlockNonTSPublicFeed")]);
				if ((int)currFilterSettings[("BlockNonTSPublicFeed")] == 0)
					blockNonTSPublicFeed = false;
				else
                    blockNonTSPublicFeed = true;
            }
		});
		// Scheduled outside the callback, so another fetch follows 20 seconds later whether or not
		// this one succeeds.
		TimingManager.setTimeout(20.0f, UpdateFeedFilters);
	}

	public void OnFeedsChanged()
	{
		// Only the "Public" feed is changed; when the limit variable is set to any value, or the
		// server flag is on, its query is limited to EventType.
		Feed feed = (Feed)FeedsManager.Instance.feeds["Public"];
		if (feed != null)
		{
			string limitToTSEvents = System.Environment.GetEnvironmentVariable("BLU_TIMES_SQUARE_LIMIT_TO_TS_EVENTS");
			if (limitToTSEvents != null || blockNonTSPublicFeed == true)
			{
				PelranoLog.Ben("BLOCK NON-TS BLU PUBLIC FEED EVENTS");
				feed.queryOptions.Add("type", EventType);
			}
			//increase the check for new events
			feed.updateInterval = 3f;
		}

		if (experienceStockEventsFile == "none")
		{
			log.Info("No stock events file, skipping stock events.");
			return;
		}

		Hashtable getParams = new Hashtable();
		getParams.Add("filename", experienceStockEventsFile);
		HTTP.Request stockEventsRequest = new HTTP.Request("get", NetworkManager.GetAPIURL("genericDataFile", null, null, getParams));
		stockEventsRequest.Send((HTTP.Request request) =>
		{
			if (NetworkManager.Singleton.NetworkError(request, false) == true)
			{
				log.Warning("Could not get stock messages.");
				return;
			}

			bool status = true;
			stockEvents = (ArrayList)JSON.JsonDecode(request.response.Text, ref status);

			if (status == false)
			{
				log.Warning("Could not parse stock messages.");
				stockEvents = null;
				return;
			}

			// Shuffles in place with a seed taken from the low 16 bits of the tick count; each
			// slot n, from the end down to 1, swaps with a random index from 0 to n-1.
			System.Random random = new System.Random((int)DateTime.Now.Ticks & 0x0000ffff);
			for (int n = stockEvents.Count - 1; n > 0; --n)
			{
				int k = random.Next(n);
				object temp = stockEvents[n];
				stockEvents[n] = stockEvents[k];
				stockEvents[k] = temp;
			}
		});
	}

	/// <summary>
	/// Returns a sphere to travel to, -1 for no travel, or 100 once the countdown list runs out;
	/// curSphereIndex advances even when the target is the current sphere.
	/// </summary>
	public static int CheckForSphereChange()
	{
		if (_instance == null)
		{
			return -1;
		}

		long now = StartupObject.ElapsedMilliseconds / 1000;

		int newIndex = -1;
		int planeToSphere = -1;

		if (_instance.doCountdown)
		{
			int lastVal = countdownSphereOrder.Count;

			for (int i = 0; i < lastVal; ++i)
			{
				// On the first call (index -1) every pass picks slot 0; after that only the
				// current slot can advance, once its timeout has passed. Example: at 72 s in slot
				// 0, newIndex becomes 1, so the target is sphere 2.
				if (curSphereIndex == -1 || (curSphereIndex == i && now >= countdownSphereTimeouts[i]))
				{
					newIndex = curSphereIndex + 1;
					
					// Leaving the last slot puts the index past the end, so later calls match
					// nothing and return -1.
					if (newIndex >= lastVal)
					{
						curSphereIndex = newIndex;

						log.Info("Exiting at time " + now);
						
						return 100;
					}
				}
			}

			if (newIndex != -1 && newIndex != curSphereIndex)
			{
				planeToSphere = countdownSphereOrder[newIndex];
			}
		}
		else
		{
			int trackDay = -1;

			// The intro and the first slot both map to index 0. Example: at 100 s, (100 - 37) %
			// 245 = 63 and 63 / 35 = 1, giving sphere 2; at 300 s, 263 % 245 = 18, which is index
			// 0, sphere 6.
			if (now < introTime)
			{
				trackDay = 0;
				newIndex = 0;
			}
			else
			{
				long daySinceIntro = now - introTime;
				daySinceIntro = daySinceIntro % (sphereLoop.Length * secondsPerSphere);
				trackDay = (int)(daySinceIntro / secondsPerSphere);
				newIndex = trackDay;
			}

			if (newIndex != curSphereIndex)
			{
				planeToSphere = sphereLoop[trackDay];
			}
		}

		if (planeToSphere == -1)
		{
			return -1;
		}

		log.Trace("Sphere changing from #" + curSphereIndex + " to sphere #" + newIndex);
		curSphereIndex = newIndex;

		// The index is stored before this check, so the same slot does not trigger travel again.
		if (SphereManager.GetCurrentSphere() == planeToSphere)
		{
			log.Info("No need to travel to sphere " + planeToSphere + ", we are already there.");
			return -1;
		}

		log.Info("Traveling to sphere #" + curSphereIndex + " = " + planeToSphere + " at time " + now);
		return planeToSphere;
	}

	IEnumerator _UpdateTimeout()
	{
		log.Trace("Beginning Timeout Update Loop");

		// Both locals are captured by the request callbacks, which end the loop or allow the next
		// attempt.
		bool keepTrying = true;
		bool inFlight = false;
		while (keepTrying == true)
		{
			if (NetworkManager.Singleton.APILoaded() == false)
			{
				yield return new WaitForSeconds(1);
				continue;
			}

			string url = NetworkManager.GetAPIURL("sharedExperience");
			if (url == null)
			{
				yield return new WaitForSeconds(1);
				continue;
			}
			// Only one request chain is outstanding at a time; the loop rechecks every 0.1 s until
			// a callback clears inFlight.
			if (inFlight == true)
			{
				yield return new WaitForSeconds(0.1f);
				continue;
			}
			inFlight = true;

			log.Debug("polling: " + url);
			Hashtable data = new Hashtable();
			data["promotionid"] = PromotionID;
			HTTP.Request sharedExperienceRequest = new HTTP.Request("post", url, System.Text.Encoding.UTF8.GetBytes(JSON.JsonEncode(data)));
			sharedExperienceRequest.AddHeader("Content-Type", "application/json");
			sharedExperienceRequest.Send((HTTP.Request request) =>
			{
				if (NetworkManager.Singleton.NetworkError(request, false))
				{
					log.Warning("error polling url: " + url);
					inFlight = false;
					return;
				}

				bool status = true;
				currentExperience = (Hashtable)JSON.JsonDecode(request.response.Text, ref status);

				if (status == false)
				{
					log.Warning("Could not parse shared experience from url: " + url);
					currentExperience = null;
					inFlight = false;
					return;
				}

				if (ExperienceLoaded != null)
				{
					ExperienceLoaded();
				}

				string endDate = (string)currentExperience["endsAt"];
				if (endDate == null)
				{
					log.Trace("existing shared experience has no end date");
				}
				else
				{
					log.Trace("existing shared experience ends: " + endDate);
				}

				if (doPushTimeout == false)
				{
					inFlight = false;
					keepTrying = false;
					return;
				}

				Hashtable sharedExperienceUrls = (Hashtable)currentExperience["urls"];

				Hashtable updatePostData = new Hashtable();
				updatePostData["secret"] = "YOUR_SHARED_EXPERIENCE_SECRET";
				// The remaining seconds until the finale are sent to the URL taken from the
				// experience's "urls" table; without a countdown this is 0.
				updatePostData["timeout"] = MillisecondsUntilFinale / 1000;

				string updateUrl = NetworkManager.GetAPIURL("url", null, sharedExperienceUrls, null);
				HTTP.Request request2 = new HTTP.Request("put", updateUrl, System.Text.Encoding.UTF8.GetBytes(JSON.JsonEncode(updatePostData)));
				request2.AddHeader("Content-Type", "application/json");
				request2.Send((HTTP.Request updateRequest) => {
					if (NetworkManager.Singleton.NetworkError(updateRequest, false))
					{
						log.Warning("error updating url: " + updateUrl);
						inFlight = false;
						return;
					}

					// Polling stops only after the PUT succeeds; any earlier error sends a new
					// POST on a later pass.
					inFlight = false;
					keepTrying = false;
				});
			});
		}
	}

	/// <summary>
	/// Returns the first snapShotFiles entry found in the current sphere's bundle URL, so list
	/// order decides between matches. Returns null without an instance, for sphere 5 in the
	/// alternate mode, or when nothing matches.
	/// </summary>
	public static string GetSnapshotFile()
	{
		if (_instance == null)
		{
			return null;
		}
		int surSphere = SphereManager.GetCurrentSphere();
		if (surSphere == 5 && _instance.doReutersMode == true)
		{
			return null;
		}

		string filePlaneToSphere = SphereDataManager.GetBundleURL(surSphere);
		foreach(string file in _instance.snapShotFiles)
		{
			if (filePlaneToSphere.Contains(file))
				return file;
		}
		return null;
	}
}

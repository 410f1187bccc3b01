/*
 * Keeps the critter population of the current sphere in motion by adding critters to a queue and
 * removing old ones on a timer. A coroutine started in Start wakes every updateTime seconds and
 * decides whether a cycle is due. In the gallery base sphere a cycle goes through
 * UpdateGalleryMode and DefaultPlaylistCritterManagement; in every other sphere it goes through
 * DynamicCritterManagement. Both paths pick critters with ChooseAOwnedCritterToAdd and
 * ChooseACritterToAdd, which append entries to the static critterQueue, and UpdateCritterQueue
 * then hands those entries to SimInstance, sometimes behind a camera fade. Almost all state is
 * static: outside callers set flags such as ownedItemsChanged and forceCycleCritters, and each
 * processed tick reads and then clears them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// simulates more natural ebb and flow of a sphere population
public class DynamicCritterManager : MonoBehaviour 
{
	/// <summary>
	/// Set in Awake. The static methods read tuning fields and shareDuration through this instance,
	/// so one must exist before they run.
	/// </summary>
	private static DynamicCritterManager singleton;
	public static DynamicCritterManager Singleton { get { return singleton; } }

	public float updateTime = 1f;					// how often to call update - in seconds
	public float cycleCritterTime = 7.5f;			// how long to wait before forcing a recycle of critters - happens all the time in the background - in seconds
	/// <summary>
	/// Only assigned from client settings in this class.
	/// </summary>
	public float checkWhiteBoardTime = 1.5f;
	public float minPopulationPercentageForLeaveCycleToStart = 0.6f;	// do not initiate the leave cycle till we have X% of critters in sci w initial spawn - tries to prevent light spawn freq
	public float ownedMinLifeTime = 60f;				// can not leave the sphere easily until minimum amount of seconds has passed
	public float ownedLeaveChanceBase = 0.5f;			// only applies if ownedMinLifeTime has passed, initial chance each cycle that an owned critter will leave
	public float ownedLeaveChanceInc = 0.15f;			// how fast the chance increases each cycle
	public float ownedAddChanceBase = 0.25f;			// initial change each cycle that an owned critter will be added
	public float ownedAddChanceInc = 0.2f;			// how fast the chance increases each cycle

	/// <summary>
	/// Passed as the minimum lifetime to ForceAnOldCritterToLeave when DynamicCritterManagement
	/// forces a non-owned critter out.
	/// </summary>
	public float systemMinLifeTime = 45f;
	/// <summary>
	/// Starting chance for the system leave roll. It returns to this value after every successful
	/// roll and grows by systemLeaveChanceInc after every miss. With the defaults the chance goes
	/// 0.6, 0.8, 1.0 over three misses in a row.
	/// </summary>
	public float systemLeaveChanceBase = 0.6f;
	public float systemLeaveChanceInc = 0.2f;			// how fast the chance increases

	public float minSystemRoamerInSphereLifetime = 50f;
	public float maxSystemRoamerInSphereLifetime = 70f;

	/// <summary>
	/// Outside the gallery base sphere, an owned critter must have been out of the scene longer
	/// than this many seconds before the longest-absent pass of ChooseAOwnedCritterToAdd will bring
	/// it back.
	/// </summary>
	public float shareDuration = 75f;				// default length of time to make sure owned critter is visiting the sphere else the critter gets shared the time there


	// Management variables

	private static List<CritterQueueData> critterQueue;
	
	/// <summary>
	/// Stays null until InitCurrentSphere runs. The Get* accessors return 0 or false while it is
	/// null.
	/// </summary>
	private static SphereData	currentSphereData = null;
	/// <summary>
	/// Set by Start, by sphere loading, and by a change of visited habitat. The next management
	/// pass clears it and then runs the initial population for the scene.
	/// </summary>
	private static bool			initScene = false;
	/// <summary>
	/// Reported by DoesSceneHaveInitialCritters. The coroutine sets it once the queue is empty and
	/// SimInstance has no adds pending.
	/// </summary>
	private static bool			sceneHasInitialCritters = false;
	/// <summary>
	/// Gates the one-time geoLocPop seeding in InitializeSceneWithCritters.
	/// </summary>
	private static bool 		firstScene = true;
	/// <summary>
	/// While true, a newly acquired critter spawns without a fade, because fade_out is !firstFrame.
	/// It is cleared after each processed pass and set again while a sphere is loading.
	/// </summary>
	private static bool			firstFrame = false;
	
	/// <summary>
	/// Set by OwnedItemsChanged or by an active ownership moment. It forces a cycle, makes the
	/// owned-add roll always pass, and suppresses quest repopulation. It is cleared at the end of
	/// each tick.
	/// </summary>
	private static bool			ownedItemsChanged = false;	
	private static bool			collectedItemsChanged = false;
	/// <summary>
	/// When this is above 1, newly acquired critters are queued one after another in batch mode
	/// instead of getting a single ownership moment.
	/// </summary>
	private static int			newOwnedItemsCount = 0;

	// the player can visit other habitats using the whiteboard.  set this to the user_id of the person they are visiting
	public static string visitHabitatUserGUID = null;
	
	// these are mainly used to show the critters of someone elses habitat that we are visiting
	private static int 	visitingHabitatUserID = -1;
	/// <summary>
	/// UpdateGalleryMode compares this public value with visitingHabitatUserID. On a difference it
	/// copies the value and reinitializes the scene. DefaultPlaylistCritterManagement then fills
	/// owned critters for that user.
	/// </summary>
	public static int	visitHabitatUserID = -1;
	
	/// <summary>
	/// A one-shot request for a cycle. The next tick reads it and then clears it.
	/// </summary>
	private static bool forceCycleCritters = false;

	/// <summary>
	/// The running chances for the three rolls. Each one resets to its base when its roll succeeds
	/// and grows by its increment when the roll misses.
	/// </summary>
	private static float ownedLeaveChance;
	private static float ownedAddChance;
	private static float systemLeaveChance;

	/// <summary>
	/// Counts down by the measured dt. When it goes below zero it forces a cycle and is reloaded
	/// with cycleCritterTime.
	/// </summary>
	private static float cycleCritterTimer = 0f;
	private static float lastUpdateTime = 0f;

	/// <summary>
	/// True while a camera fade is waiting to spawn queued critters. UpdateCritterQueue skips every
	/// entry and the coroutine skips management until the fade callback clears it.
	/// </summary>
	private static bool fadeForSpawnActive = false;

	public static bool paused = false;	//stop managing critters in the current sphere but keep things loaded

	/// <summary>
	/// Set when a newly acquired critter belongs to another sphere and a travel was started. While
	/// it is set, spawnOwnedIDs is not re-queued and the longest-absent owned pass is skipped.
	/// </summary>
	private static bool hasNewlyAquiredCritter = false;


	//gallery playlist management variables
	public static float leaveIntoTheBlueRatio = 0.5f;
	/// <summary>
	/// Chooses which branch UpdateGalleryMode takes. Start resets it to true.
	/// </summary>
	private static bool playingDefaultMasterPlaylist = true;
	private static int masterPlaylistID = -1;
	/// <summary>
	/// The variant of the critter a travel was started for. IsNewlyAquiredCritterLocal checks it.
	/// </summary>
	private static int newlyAquiredCritterVariantID = -1;


	/// <summary>
	/// Publishes the instance in Awake, so it is available before any Start runs.
	/// </summary>
	void Awake ()
	{
		singleton = this;
	}

	/// <summary>
	/// Static fields outlive a single instance, so Start resets them all here. The queue list is
	/// created here, and every static queue method needs it to exist. The timer starts full, so the
	/// first timed cycle comes cycleCritterTime seconds after start.
	/// </summary>
	void Start() 
	{
		critterQueue = new List<CritterQueueData>();
		initScene = true;
		firstFrame = true;
		firstScene = true;
		paused = false;
		ownedItemsChanged = false;
		collectedItemsChanged = false;
		fadeForSpawnActive = false;
		playingDefaultMasterPlaylist = true;
		masterPlaylistID = -1;

		cycleCritterTimer = cycleCritterTime;

		// The coroutine yields WaitForSeconds before doing anything else, so lastUpdateTime is
		// already set when the first dt is computed.
		StartCoroutine(UpdateCritters());
		lastUpdateTime = Time.time;

		ownedLeaveChance = ownedLeaveChanceBase;
		ownedAddChance = ownedAddChanceBase;
		systemLeaveChance = systemLeaveChanceBase;

		// The server settings replace the inspector values once ClientSettingsDataManager raises
		// this event.
		ClientSettingsDataManager.ClientSettingsInited += this.ClientSettingsInited;
	}

	/// <summary>
	/// Reads roamingCheckoutDuration at the top level and every other value from the "sim" table. A
	/// missing key throws inside ToString or Parse, and any fields after it keep their earlier
	/// values.
	/// </summary>
	private void ClientSettingsInited()
	{
		Hashtable simSettings = (Hashtable)ClientSettingsDataManager.settings["sim"];
		shareDuration = float.Parse(ClientSettingsDataManager.settings["roamingCheckoutDuration"].ToString());
		updateTime = float.Parse(simSettings["updateTime"].ToString());
		cycleCritterTime = float.Parse(simSettings["cycleCritterTime"].ToString());
		checkWhiteBoardTime = float.Parse(simSettings["checkWhiteBoardTime"].ToString());
		minPopulationPercentageForLeaveCycleToStart = float.Parse(simSettings["minPopulationPercentageForLeaveCycleToStart"].ToString());
		ownedMinLifeTime = float.Parse(simSettings["ownedMinLifeTime"].ToString());
		ownedLeaveChanceBase = float.Parse(simSettings["ownedLeaveChanceBase"].ToString());
		ownedLeaveChanceInc = float.Parse(simSettings["ownedLeaveChanceInc"].ToString());
		ownedAddChanceBase = float.Parse(simSettings["ownedAddChanceBase"].ToString());
		ownedAddChanceInc = float.Parse(simSettings["ownedAddChanceInc"].ToString());
		systemMinLifeTime = float.Parse(simSettings["systemMinLifeTime"].ToString());
		systemLeaveChanceBase = float.Parse(simSettings["systemLeaveChanceBase"].ToString());
		systemLeaveChanceInc = float.Parse(simSettings["systemLeaveChanceInc"].ToString());
		minSystemRoamerInSphereLifetime = float.Parse(simSettings["minSystemRoamerInSphereLifetime"].ToString());
		maxSystemRoamerInSphereLifetime = float.Parse(simSettings["maxSystemRoamerInSphereLifetime"].ToString());
		// Only the two leave chances are reset here. ownedAddChance moves to the new base after
		// its next successful roll.
		ownedLeaveChance = ownedLeaveChanceBase;
		systemLeaveChance = systemLeaveChanceBase;
	}
	
	/// <summary>
	/// In preview mode this always returns true.
	/// </summary>
	public static bool DoesSceneHaveInitialCritters()
	{
		if(AppBase.Instance.RunningAsPreview())
		{
			return true;
		}
		return sceneHasInitialCritters;
	}

	/// <summary>
	/// Changes the sphere's max population and requests a cycle on the next tick. DecMaxCritters
	/// does the same in the other direction.
	/// </summary>
	public static void IncMaxCritters()
	{
		SphereDataManager.IncMaxPop(currentSphereData);
		forceCycleCritters = true;
	}
	
	public static void DecMaxCritters()
	{
		SphereDataManager.DecMaxPop(currentSphereData);
		forceCycleCritters = true;
	}
	
	/// <summary>
	/// Selecting a sphere also unpauses management.
	/// </summary>
	public static void InitCurrentSphere(int sphere_id)
	{
		currentSphereData = SphereDataManager.GetData(sphere_id);
		paused = false;
	}

	/// <summary>
	/// Preview and snapshot capture report 500 so that no limit applies. Otherwise the value comes
	/// from the sphere's current max.
	/// </summary>
	public static int GetCurrentSphereMaxPop()
	{
		if(AppBase.Instance.RunningAsPreview() || SnapshotSetup.takingSnapShot)
		{
			return 500;
		}
		
		if (currentSphereData == null)
			return 0;
		
		return currentSphereData.curMaxPop;
	}

	public static int GetCurrentSphereMaxNonNativePop()
	{
		if (currentSphereData == null)
			return 0;
		
		return currentSphereData.curMaxNonNativePop;
	}

	/// <summary>
	/// During FUE the native cap takes the place of the visitor cap. The non-native method below
	/// does the same with the non-native cap.
	/// </summary>
	public static int GetCurrentSphereMaxNativeVisitorsPop()
	{
		if(currentSphereData == null)
			return 0;
		
		if(UserManager.Singleton.FUEActive())
			return currentSphereData.curMaxNativePop;
		
		return currentSphereData.curMaxNativeVisitorsPop;
	}
	
	public static int GetCurrentSphereMaxNonNativeVisitorsPop()
	{
		if(currentSphereData == null)
			return 0;

		if (UserManager.Singleton.FUEActive())
			return currentSphereData.curMaxNonNativePop;
		
		return currentSphereData.curMaxNonNativeVisitorsPop;
	}

	public static bool IsGalleryOpen()
	{
		if (currentSphereData == null)
			return false;
		
		return (currentSphereData.sphereID == SphereDataManager.galleryBaseSphereID);
	}


	/// <summary>
	/// Appends one entry that may spawn several critters, because amount is a count.
	/// UpdateCritterQueue spawns it later, and with fadeOutBeforeSpawn set it spawns behind a
	/// camera fade.
	/// </summary>
	public static void QueueUpCritter(int variant_id, int owned_id, int amount, WaldoData waldo, bool fade_out_before_spawn)
	{
		CritterQueueData critter = new CritterQueueData();
		critter.variantID = variant_id;
		critter.ownedID = owned_id;
		critter.amount = amount;
		critter.waldoData = waldo;
		critter.fadeOutBeforeSpawn = fade_out_before_spawn;
		critterQueue.Add(critter);
	}

	/// <summary>
	/// Snapshot entries spawn at the given position and rotation through AddCritterFromSnapshot and
	/// never fade.
	/// </summary>
	public static void QueueUpSnapshotCritter(int variant_id, Vector3 pos, Quaternion rot)
	{
		CritterQueueData critter = new CritterQueueData();
		critter.variantID = variant_id;
		critter.ownedID = -1;
		critter.amount = 1;
		critter.waldoData = null;
		critter.pos = pos;
		critter.rot = rot;
		critter.fadeOutBeforeSpawn = false;
		critter.fromSnapshot = true;
		critterQueue.Add(critter);
	}

	public static void ClearQueue()
	{
		critterQueue.Clear();
		critterQueue.TrimExcess();
	}

	/// <summary>
	/// Counts critters, not entries, and adds the adds still pending in SimInstance. Queue amounts
	/// 2 and 3 plus 1 pending add give 6.
	/// </summary>
	public static int GetNumInQueue()
	{
		int amt = 0;
		foreach(CritterQueueData m_cdata in critterQueue)
		{
			amt += m_cdata.amount;
		}
		amt += SimInstance.Instance.GetNumAddCritters();

		return amt;
	}

	/// <summary>
	/// The same total with entries that carry waldo data left out.
	/// </summary>
	public static int GetNumNonWaldosInQueue()
	{
		int amt = 0;
		foreach(CritterQueueData m_cdata in critterQueue)
		{
			if(m_cdata.waldoData == null) 
				amt += m_cdata.amount;
		}
		amt += SimInstance.Instance.GetNumNonWaldosInAddCritters();
		
		return amt;
	}

	/// <summary>
	/// Checks the queue first and then the adds pending in SimInstance.
	/// </summary>
	public static bool IsOwnedItemInQueue(int owned_id)
	{
		foreach(CritterQueueData m_cdata in critterQueue)
		{
			if(m_cdata.ownedID == owned_id)
			{
				return true;
			}
		}
		if (SimInstance.Instance.IsOwnedItemInAddCritters(owned_id))
			return true;
		
		return false;
	}

	public static void CollectedItemsChanged()
	{
		collectedItemsChanged = true;
	}

	/// <summary>
	/// The count picks batch mode (above 1) or a single ownership moment in
	/// ChooseAOwnedCritterToAdd and UpdateCritterQueue.
	/// </summary>
	public static void OwnedItemsChanged(int count)
	{
		ownedItemsChanged = true;
		newOwnedItemsCount = count;
	}

	public static void UseMasterPlaylistID(int master_playlist_id)
	{
		masterPlaylistID = master_playlist_id;
	}

	public static void UpdateCrittersForPlaylist(int playlist_id)
	{
		singleton._UpdateCrittersForPlaylist(playlist_id);
	}

	private void _UpdateCrittersForPlaylist(int playlist_id)
	{
	}

	/// <summary>
	/// Returns false when there is no SnapshotSetup or no data for the current level. Otherwise it
	/// adds the critters straight to the population, bypassing the queue, and pauses management so
	/// the layout stays as captured.
	/// </summary>
	public static bool InitializeForASnapshot()
	{
		if(SnapshotSetup.Singleton == null)
			return false;

		SnapshotData d = SnapshotSetup.Singleton.GetDataForCurrentLevel();
		if(d == null)
			return false;

		foreach(TESTCrittersInSphere critter_data in d.critters)
		{
			int var_id = DatabaseManager.GetVariantIDFromUrlKey(critter_data.critter.name);

			SimInstance.Instance.AddCrittersToPopulation(critter_data.critter, critter_data.count, var_id, -1, null);
		}

		sceneHasInitialCritters = true;
		paused = true;
		SnapshotSetup.takingSnapShot = true;
		return true;
	}

	/// <summary>
	/// Works only in Times Square. It raises curMaxPop to specMaxPop, loads the named JSON from
	/// Resources under Snapshots/, and queues each critter with its stored transform. Unlike the
	/// method above, it does not pause management.
	/// </summary>
	public static bool InitializeFromASnapshot()
	{
		//not currently used except for times square
		if(!TimesSquareManager.isTimesSquare)
			return false;

		string snap_shot_file = TimesSquareManager.GetSnapshotFile();

		if(snap_shot_file == null)
			return false;

		currentSphereData.curMaxPop = currentSphereData.specMaxPop;
		SphereDataManager.UpdatePops(currentSphereData);
		string path = "Snapshots/"+snap_shot_file;

		TextAsset bd = (TextAsset)Resources.Load(path, typeof(TextAsset));
		// The JSON is read as a list of objects, each with variant_id, position {x,y,z} and
		// rotation {x,y,z,w}.
		JSONObject critters = new JSONObject(bd.text); //possible fail point with large snapshots,

		foreach (JSONObject critter in critters.list)
		{
			int var_id = JSONObject.LookupInt(critter, "variant_id");

			Vector3 pos = Vector3.zero;
			JSONObject pos_node = critter.GetField("position");
			pos.x = JSONObject.LookupFloat(pos_node, "x");
			pos.y = JSONObject.LookupFloat(pos_node, "y");
			pos.z = JSONObject.LookupFloat(pos_node, "z");
			

			Quaternion rot = Quaternion.identity;
			JSONObject rot_node = critter.GetField("rotation");
			rot.x = JSONObject.LookupFloat(rot_node, "x");
			rot.y = JSONObject.LookupFloat(rot_node, "y");
			rot.z = JSONObject.LookupFloat(rot_node, "z");
			rot.w = JSONObject.LookupFloat(rot_node, "w");

			QueueUpSnapshotCritter(var_id, pos, rot);
		}

		sceneHasInitialCritters = true;

		return true;
	}

	//this gets the master playlist and decides when or if to go into another playlist
	public static void UpdateGalleryMode(float dt)
	{
		if(playingDefaultMasterPlaylist)
		{
			// A change of visited habitat makes the initialization below run again for the new
			// user.
			if(visitHabitatUserID != visitingHabitatUserID)
			{
				visitingHabitatUserID = visitHabitatUserID;
				initScene = true;
			}
			
			// Initialization tries the two snapshot paths in order. Only if both decline does it
			// clear the scene and re-queue the critters in spawnOwnedIDs, one each.
			if(initScene) 
			{
				initScene = false;
				if(InitializeForASnapshot()) 
					return;
				
				if(InitializeFromASnapshot()) 
					return;
				
				// With sceneHasInitialCritters false, the coroutine marks the scene initialized
				// again once the queue drains.
				SimInstance.Instance.AllCrittersLeaveScene();
				sceneHasInitialCritters = false;
				
				if(SphereManager.spawnOwnedIDs.Count > 0 && !hasNewlyAquiredCritter)
				{
					foreach(int owned_id in SphereManager.spawnOwnedIDs)
					{
						OwnedItemData d = DatabaseManager.GetOwnedItemData(owned_id);
						QueueUpCritter(d.variantID, d.ownedID, 1, null, false);
					}
				}
			}
			
			// A newly acquired critter that was waiting on travel becomes an owned-items change
			// once the travel camera is done, so the next pass brings it in.
			if(!CameraManager.IsInTravelCamera() && hasNewlyAquiredCritter)
			{
				ownedItemsChanged = true;
				hasNewlyAquiredCritter = false;
			}
			
			// A non-empty queue also counts as a reason to cycle, because this path drains the
			// queue only through DefaultPlaylistCritterManagement.
			bool cycle_critters = initScene || ownedItemsChanged || forceCycleCritters || critterQueue.Count > 0;
			forceCycleCritters = false;
			cycleCritterTimer -= dt;
			if(cycleCritterTimer < 0)
			{
				cycle_critters = true;
				// The method is static, so the reload value is read through the singleton.
				cycleCritterTimer = DynamicCritterManager.singleton.cycleCritterTime;
			}
			
			if(cycle_critters)
			{
				//this will loop the master playlist with the number of playlist being the multiplier on the max pop
				//for each playlist in the playlist
				DefaultPlaylistCritterManagement();
			}
		}
		else if(masterPlaylistID != -1 && DatabaseManager.IsMasterPlaylistDataLocal(masterPlaylistID))
		{
			MasterPlaylistData master_playlist_data = DatabaseManager.GetMasterPlaylistData(masterPlaylistID);

			if(master_playlist_data.playlistIDs.Count > 0)
			{
				UpdateCrittersForPlaylist(master_playlist_data.playlistIDs[0]);
			}
		}
		// Cleared on every gallery tick, even when no cycle ran.
		ownedItemsChanged = false;
	}

	/// <summary>
	/// Looks up the variant's size and leaves the decision to DoesSpeciesSizeFitInSphere.
	/// </summary>
	private static bool CanCritterFitInSphere(int variant_id)
	{
		SpeciesSize species_sz = DatabaseManager.GetSpeciesSizeForVariantID(variant_id);

				
		return DoesSpeciesSizeFitInSphere(species_sz, variant_id);
	}

	/// <summary>
	/// Only HUGE is restricted. Spheres 1, 4 and 6 reject every HUGE species, and sphere 2 also
	/// rejects variants 161 and 162. Any other size fits everywhere.
	/// </summary>
	public static bool DoesSpeciesSizeFitInSphere(SpeciesSize sz, int variant_id)
	{
		int cur_sphere = SphereManager.GetCurrentSphere();
		if(sz == SpeciesSize.HUGE)
		{
			if(cur_sphere == 1 || cur_sphere == 4 || cur_sphere == 6)
			{
				return false;
			}
			
			//special exception
			if(variant_id == 162 || variant_id == 161)
			{
				if(cur_sphere == 2)
					return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// The amount is purchaseSpawnCnt, raised to 1 with an error log if it is not positive, and
	/// then capped at max_amount. The weight count takes the amount before the positive check, so a
	/// max of 0 adds 0. Example: purchaseSpawnCnt 3 with max 2 queues 2 and adds 2 to curWeightCnt.
	/// </summary>
	private static int AddOwnedItemToQueue(OwnedItemData owned_item_to_add, int max_amount, bool fade_out)
	{
		int amt_to_spawn = owned_item_to_add.itemData.purchaseSpawnCnt;
		if(amt_to_spawn <= 0)
		{
			Log.Main.Error ("DB ERROR: Purchase spawn cnt invalid (<=0) for variantid :: "+owned_item_to_add.variantID);
			amt_to_spawn = 1;
		}
		if(amt_to_spawn > max_amount) amt_to_spawn = max_amount;
		
		owned_item_to_add.itemData.curWeightCnt += amt_to_spawn;
		if(owned_item_to_add.itemData.curWeightCnt >= owned_item_to_add.itemData.weightSatisfiedCnt)
		{
			owned_item_to_add.itemData.weightWasSatisfied = true;
		}
		
		if(amt_to_spawn > 0)
			QueueUpCritter(owned_item_to_add.variantID, owned_item_to_add.ownedID, amt_to_spawn, null, fade_out);
		return amt_to_spawn;
	}

	/// <summary>
	/// Runs two passes over the owned items. The first handles newly acquired critters: it queues
	/// them, or it starts travel to where they live and returns 0. Only if the first pass produced
	/// nothing and no travel is pending, the second pass picks the owned critter that has been out
	/// of the scene the longest. The return value is the number of critters queued.
	/// </summary>
	private static int ChooseAOwnedCritterToAdd(int max_amount, int for_user_id)
	{
		OwnedItemData owned_item_to_add = null;
		bool fade_out = false;
		
		float longest_time = 0f;
		float cur_time = Time.realtimeSinceStartup;

		int amt_to_add = 0;

		if(DatabaseManager.ownedItems.Count > 0)
		{
			foreach(OwnedItemData ownedD in DatabaseManager.ownedItems)
			{
				// Folds each item's purchase count into its sphere's curMaxPop once, capped at
				// specMaxPop. The flag stops it from being added again.
				if(!ownedD.addedPurchaseAmountIntoSphereTotal && ownedD.itemData.purchaseSpawnCnt > 0)
				{
					SphereData sd = SphereDataManager.GetData(ownedD.itemData.sphereID);
					if(sd != null)
					{
						sd.curMaxPop += ownedD.itemData.purchaseSpawnCnt;
						if(sd.curMaxPop > sd.specMaxPop)
							sd.curMaxPop = sd.specMaxPop;
						SphereDataManager.UpdatePops(sd);
						
						ownedD.addedPurchaseAmountIntoSphereTotal = true;
 					}
				}
				
				int od_sphere_id = ownedD.itemData.sphereID;
				
				// An item counts as here if it belongs to this sphere, or if it is a gallery-base
				// item and the current sphere is not true-blu.
				bool in_current_sphere = (od_sphere_id == SphereDataManager.galleryBaseSphereID && currentSphereData.isTrueBlu == false) || od_sphere_id == SphereManager.GetCurrentSphere();
				bool in_sib_gal = (currentSphereData.sphereID == SphereDataManager.galleryBaseSphereID);
				bool can_spawn_in_sib_gal = in_sib_gal || in_current_sphere;

				bool owned_in_gallery_base = SphereDataManager.GetOwned(od_sphere_id);

				//special for if we are visiting someone elses habitat right now - they do not get the critters in that habitat unless they are from a blue
				if(for_user_id != UserManager.MyUser.userID)
				{
					in_sib_gal = false;
					in_current_sphere = false;
					can_spawn_in_sib_gal = false;
					owned_in_gallery_base = false;
				}
				
				// Only the first matching item gets through. It must be a named critter owned by
				// me, newly acquired and not yet tracked, with no travel camera active and the sim
				// running for more than 8 seconds.
				if(owned_item_to_add == null && ownedD.itemData.type == ItemType.CRITTER
				   && !SphereManager.spawnOwnedIDs.Contains(ownedD.ownedID) 
				   && ownedD.userID == UserManager.MyUser.userID && ownedD.newlyAquired
				   && !CameraManager.IsInTravelCamera() && SimManager.realTimeRunningSim > 8f && ownedD.name != null)
				{
					//if its aquirable from a blue - its shared
					if(!ownedD.shared || in_sib_gal)
					{
						if(ownedD.name.Length > 0 && !IsOwnedItemInQueue(ownedD.ownedID))
						{							
							// The item is tracked before the spawn-or-travel decision, so later
							// passes do not consider it again.
							SphereManager.spawnOwnedIDs.Add(ownedD.ownedID);
							if(can_spawn_in_sib_gal)
							{
								// In batch mode each item is queued at once, fading unless this is
								// the first frame. A single item is remembered and queued after
								// the loop.
								if(newOwnedItemsCount > 1)
								{
									//multiple animals unlocked - bring them all in one by one
									amt_to_add += AddOwnedItemToQueue(ownedD, max_amount, !firstFrame);
								}
								else
								{
									owned_item_to_add = ownedD;
									fade_out = !firstFrame;
								}
							}
							else if(!in_current_sphere){
								//need to travel 
								DebugDisplay.AddDebugText("want to travel for ownership "+newOwnedItemsCount);
								hasNewlyAquiredCritter = true;
								newlyAquiredCritterVariantID = ownedD.variantID;
								SphereManager.postLoadSpawnVariantID = ownedD.variantID;
								SphereManager.postLoadSpawnFade = true;

								// A single remote item starts travel to its own sphere if that
								// sphere is owned, otherwise to sphere 5, and returns 0. In batch
								// mode each remote item lowers the count instead, and once the
								// count is down to 1 the next remote item starts the travel.
								if(newOwnedItemsCount <= 1)
								{
									if(owned_in_gallery_base)
									{
										DebugDisplay.AddDebugText("TRAVEL TO OWNED SPHERE FOR OWNERSHIP MOMENT");
										GUIStateManager.TravelToSphere(od_sphere_id);
									}
									else
									{
										DebugDisplay.AddDebugText("TRAVEL TO GALLERY FOR OWNERSHIP MOMENT");
										GUIStateManager.TravelToSphere(5);
									}
									
									return 0;
								}
								else
								{
									newOwnedItemsCount --;
								}
							}
						}
					}
				}
			}
		
			// The longest-absent pass runs only when the first pass queued nothing and no travel
			// is pending.
			if(owned_item_to_add == null && amt_to_add == 0 && !hasNewlyAquiredCritter)
			{
				bool in_sib_gal = (currentSphereData.sphereID == SphereDataManager.galleryBaseSphereID);
				// In the gallery base the threshold is 0, so any absent critter qualifies.
				// Elsewhere it must have been gone longer than shareDuration, because the
				// comparison is strict.
				longest_time = in_sib_gal ? 0 : singleton.shareDuration;
			
				foreach(OwnedItemData ownedD in DatabaseManager.ownedItems)
				{
					int od_sphere_id = ownedD.itemData.sphereID;
					
					// In the gallery base every sphere's items count as here.
					bool in_current_sphere = in_sib_gal || (od_sphere_id == SphereDataManager.galleryBaseSphereID && currentSphereData.isTrueBlu == false) || od_sphere_id == currentSphereData.sphereID;
					
					if(ownedD.userID == for_user_id && !SphereManager.spawnOwnedIDs.Contains(ownedD.ownedID) && ownedD.itemData.type == ItemType.CRITTER && !ownedD.inScene)
					{
						//if the critter is from a blue - then we can only spawn it in the aquarium
						if(!ownedD.shared || in_sib_gal)
						{
							if(ownedD.name != null && !ownedD.newlyAquired && !ownedD.waitingToName 
							   && ownedD.name.Length > 0 && !IsOwnedItemInQueue(ownedD.ownedID)
							   && in_current_sphere)
							{							
								// Seconds since the critter was last in a sphere. With cur_time
								// 500 and lastInSphereTime 400 the gap is 100, which beats the 75
								// default. The largest gap wins.
								float time_since_in_scene = (cur_time - ownedD.lastInSphereTime);
								if(time_since_in_scene > longest_time)
								{
									owned_item_to_add = ownedD;
									longest_time = time_since_in_scene;
								}
							}
						}
					}
				}
			}
		}
		

		//poplulate owned now
		if(owned_item_to_add != null)
		{
			return AddOwnedItemToQueue(owned_item_to_add, max_amount, fade_out);
		}
		
		return amt_to_add;
	}
	
	//return amount chosen to add
	private static int ChooseACritterToAdd(int max_amount)
	{
		int variant_id_to_add = -1;
		int amt_to_add = 0;

		
		int num_in_db = DatabaseManager.itemData.Count;
		if(num_in_db > 0)
		{
			// The random start spreads picks across the list. Index 7 of 10 scans 7, 8, 9, 0 … 6.
			int rnd = UnityEngine.Random.Range(0, num_in_db);
			
			for(int a=0; a < num_in_db; a++)
			{
				int index = rnd + a;
				if(index >= num_in_db)
					index -= num_in_db;
				
				ItemData itemD = DatabaseManager.itemData[index];
				if(itemD.type != ItemType.CRITTER)
					continue;
				
				bool var_is_owned = DatabaseManager.IsVariantOwned(itemD.variantID, true);
				
				// A must-purchase variant may spawn only in a true-blu sphere and only if the
				// variant is owned.
				bool owned_exception = itemD.mustPurchaseToSpawn && currentSphereData.isTrueBlu && var_is_owned;
				if(variant_id_to_add == -1 && !itemD.weightWasSatisfied && (!itemD.mustPurchaseToSpawn || owned_exception))
				{
					if(!DatabaseManager.IsVariantLimitedEdition(itemD.variantID) && (itemD.sphereID == currentSphereData.sphereID))
					{
						// An owned variant is chosen only if one is already in the scene or the
						// exception above applies.
						if(!var_is_owned || DatabaseManager.IsOwnedVariantInScene(itemD.variantID) || owned_exception)
						{
							//check a sphere data lookup to make sure this is in the current sphere
							//check if a native critter here
							
							variant_id_to_add = itemD.variantID;
							// The integer Random.Range leaves out its max when min is less than
							// max. With min 2 and max 5 the draw is 2 to 4. The result is then
							// capped by max_amount and by the weight still left. Example: draw 3,
							// curWeightCnt 4 and weightSatisfiedCnt 5 give a new total of 7, so 1
							// is queued and the weight is satisfied.
							amt_to_add = UnityEngine.Random.Range(itemD.minSpawnCnt, itemD.maxSpawnCnt);
							if(amt_to_add > max_amount)
								amt_to_add = max_amount;
							
							int newTotal = itemD.curWeightCnt + amt_to_add;
							if(newTotal > itemD.weightSatisfiedCnt)
							{
								amt_to_add = itemD.weightSatisfiedCnt - itemD.curWeightCnt;
							}
							
							itemD.curWeightCnt += amt_to_add;
							if(itemD.curWeightCnt >= itemD.weightSatisfiedCnt)
							{
								itemD.weightWasSatisfied = true;
							}
						}
					}
				}
			}
		}
		
		//queue up critter if something found
		if(variant_id_to_add != -1 && amt_to_add > 0)
		{
			QueueUpCritter(variant_id_to_add, -1, amt_to_add, null, false);
			
			return amt_to_add;
		}

		//reset weights
		DatabaseManager.UpdateVariantWeightsSatisfiedForSphere(currentSphereData.sphereID);
		
		return 0;
	}

	/// <summary>
	/// Scans the owned items in a circle from a random start and returns the first one that fits.
	/// It returns null after a full lap. Like the method above, it also folds purchase counts into
	/// sphere maximums.
	/// </summary>
	private static OwnedItemData GetRandomOwnedNotInQueue()
	{
		int owned_count = DatabaseManager.ownedItems.Count;
		if(owned_count > 0)
		{			
			int rnd = UnityEngine.Random.Range(0, owned_count);
			
			int start_index = rnd;
			while(true)
			{
				OwnedItemData owned_item = DatabaseManager.ownedItems[rnd];
				
				if(!owned_item.addedPurchaseAmountIntoSphereTotal && owned_item.itemData.purchaseSpawnCnt > 0)
				{
					SphereData sd = SphereDataManager.GetData(owned_item.itemData.sphereID);
					if(sd != null)
					{
						sd.curMaxPop += owned_item.itemData.purchaseSpawnCnt;
						if(sd.curMaxPop > sd.specMaxPop)
							sd.curMaxPop = sd.specMaxPop;
						SphereDataManager.UpdatePops(sd);
						
						owned_item.addedPurchaseAmountIntoSphereTotal = true;
					}
				}
				
				bool in_sci = false;

				// In the gallery base an item from any sphere qualifies.
				if(SphereManager.GetCurrentSphere() == SphereDataManager.galleryBaseSphereID)
					in_sci = true;
				else
					in_sci = owned_item.itemData.sphereID == SphereManager.GetCurrentSphere();

				// The item must be an owned critter of mine whose weight is not yet satisfied, not
				// tracked, not in the scene, not newly acquired, located here and not queued.
				if(owned_item.userID == UserManager.MyUser.userID && !owned_item.itemData.weightWasSatisfied &&
				   !SphereManager.spawnOwnedIDs.Contains(owned_item.ownedID) && 
				   owned_item.itemData.type == ItemType.CRITTER && !owned_item.inScene && !owned_item.newlyAquired && in_sci && !IsOwnedItemInQueue(owned_item.ownedID))
				{
					//queue up owned critter that we can fit in the sphere and that is not already in it
					return owned_item;
				}
				
				rnd ++;
				if(rnd >= owned_count) rnd = 0;
				
				if(rnd == start_index)
				{
					return null;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// Builds the starting population. Owned critters fill curMaxNativePop first, and unless
	/// only_owned is set, quest critters from ChooseACritterToAdd fill what is left. In FUE, forced
	/// visitors take the place of all of this when FUE data exists.
	/// </summary>
	private static void InitializeSceneWithCritters(bool only_owned)
	{
		if(firstScene)
		{
			// On the first scene, when GetFirstOwned(false) returns -1, curMaxPop is seeded from
			// geoLocPop.
			int phys = SphereDataManager.GetFirstOwned(false);
			if(phys == -1)
			{
				currentSphereData.curMaxPop = currentSphereData.geoLocPop;
				SphereDataManager.UpdatePops(currentSphereData);
			}
			
			firstScene = false;
		}
		
		//if user is new and we are in the FUE sphere - we need to spawn the FUE critters - so their first experience is the FUE critters
		if(UserManager.Singleton.FUEActive()) 
		{
			//make sure we only get the fue critters from the fuedata manager
			ArrayList fue_critters = null;
			// FUE visitors come from roamerData when it is set. Otherwise they come from fueData
			// versions → default → current sphere → ownedvariants. If neither yields a list,
			// normal population follows.
			if(FUEDataManager.roamerData != null)
			{
				fue_critters = FUEDataManager.roamerData;
			}
			else
			{
				Hashtable versions = (Hashtable)FUEDataManager.fueData["versions"];
				Hashtable defaultVersion = (Hashtable)versions["default"];
				Hashtable curSphereInfo = (Hashtable)defaultVersion[SphereManager.GetCurrentSphere().ToString()];
				if(curSphereInfo != null)
				{
					fue_critters = (ArrayList)curSphereInfo["ownedvariants"];
				}
			}
			
			if(fue_critters != null)
			{
				foreach(Hashtable fueCritterInfo in fue_critters)
				{
					WaldoManager.ForceFUEVisitor(fueCritterInfo);
				}
				return;
			}
		}
		
		// The queue is emptied so the fresh population does not stack on top of earlier entries.
		critterQueue.Clear();
		critterQueue.TrimExcess();
		
		//makes it possible to go in predetermined quest order - rather then randomly
		DatabaseManager.ClearVariantWeightsSatisfiedForSphere(currentSphereData.sphereID);
		//mark critters populated sice we last left this sphere as already satisfied
		SphereDataManager.UpdateNativeVariantWeightCnts(currentSphereData);
		
		//queue up current owned temp critters
		if(SphereManager.spawnOwnedIDs.Count > 0 && !hasNewlyAquiredCritter)
		{
			foreach(int owned_id in SphereManager.spawnOwnedIDs)
			{
				OwnedItemData d = DatabaseManager.GetOwnedItemData(owned_id);
				QueueUpCritter(d.variantID, d.ownedID, 1, null, false);
			}
		}


		//populate sci now

		int total_max_pop_of_native_critters = 0;
		// Owned fill. Each pick adds its purchase count, trimmed to the room left. With a max of
		// 10 and picks of 4, 4 and 4, the third is trimmed to 2. A null pick ends the loop by
		// pushing i to the limit.
		for(int i=0; i < currentSphereData.curMaxNativePop; ++i)
		{
			//fail check
			if(total_max_pop_of_native_critters >= currentSphereData.curMaxNativePop)
			{
				return;
			}

			OwnedItemData owned = GetRandomOwnedNotInQueue();
			if(owned == null)
			{
				i = currentSphereData.curMaxNativePop;//hack to exit the outer loop
			}
			else
			{
				
				int num_to_spawn = owned.itemData.purchaseSpawnCnt;
				//if user can not see all of the critters of this type in the current sphere - adjust
				if(total_max_pop_of_native_critters+num_to_spawn > currentSphereData.curMaxNativePop)
				{
					num_to_spawn = currentSphereData.curMaxNativePop - total_max_pop_of_native_critters;
				}
				
				total_max_pop_of_native_critters += num_to_spawn;
				
				owned.itemData.curWeightCnt += num_to_spawn;
				if(owned.itemData.curWeightCnt >= owned.itemData.weightSatisfiedCnt)
				{
					owned.itemData.weightWasSatisfied = true;
				}
				
				if(num_to_spawn > 0) QueueUpCritter(owned.variantID, owned.ownedID, num_to_spawn, null, false);
			}
		}
		
		if(only_owned) return;

		//populate quest
		int amt_left_to_spawn = currentSphereData.curMaxNativePop - total_max_pop_of_native_critters;
		
		for(int i=0; i < amt_left_to_spawn; ++i)
		{
			//fail check
			if(total_max_pop_of_native_critters >= currentSphereData.curMaxNativePop)
			{
				return;
			}

			int max_to_add = currentSphereData.curMaxNativePop - total_max_pop_of_native_critters;

			
			total_max_pop_of_native_critters += ChooseACritterToAdd(max_to_add);
		}
	}

	/// <summary>
	/// Cycle logic for every sphere other than the gallery base. On initialization it populates the
	/// scene and returns, unless a newly acquired critter is pending. In that case the pass goes on
	/// with ownedItemsChanged set, so the critter is brought in right away. It then runs leave
	/// rolls, an owned add roll and quest repopulation.
	/// </summary>
	private static void DynamicCritterManagement()
	{
		if(initScene)
		{
			initScene = false;
			if(InitializeForASnapshot()) return;
			if(InitializeFromASnapshot()) return;

			InitializeSceneWithCritters(false);
			sceneHasInitialCritters = false;
			if(hasNewlyAquiredCritter)
			{
				ownedItemsChanged = true;
				hasNewlyAquiredCritter = false;
				newlyAquiredCritterVariantID = -1;
			}
			else
				return;
		}

		//get the number of users visiting
		int num_users_visiting = SimInstance.Instance.GetNumCrittersExitingSceneInPopulation();
		//get num users visiting leave into the blue
		int num_users_visiting_lib = SimInstance.Instance.GetNumNonNativeInSphere();
	   
		// The count of native critters: the population plus queued non-waldos, minus critters on
		// their way out and non-natives. For example, 18 + 2 − 1 − 3 gives 16.
		int critters_in_pop = SimInstance.Instance.crittersInPopulation + GetNumNonWaldosInQueue() - num_users_visiting - num_users_visiting_lib;
	   
		// The leave rolls start only at this fraction of the native cap. With a cap of 20 and the
		// 0.6 default, that means 12 critters.
		int min_to_init_leave = (int)(currentSphereData.curMaxNativePop * singleton.minPopulationPercentageForLeaveCycleToStart);
	   
		// Times Square and FUE never start the leave rolls.
		bool has_enough_critters = critters_in_pop >= min_to_init_leave && !TimesSquareManager.isTimesSquare && !UserManager.Singleton.FUEActive();
		//cycle critters out only if we have enough critters to show off
		if(has_enough_critters)
		{
			// cycling a critter out - purely because sphere is full and so we know we need to cycle a critter in
			float rnd = UnityEngine.Random.value;
			if(rnd < systemLeaveChance)
			{
				CritterInfo info_to_remove = SimInstance.Instance.ForceAnOldCritterToLeave(false, true, 0.1f, singleton.systemMinLifeTime);
				if(info_to_remove != null)
				{
					//update this count if we remove a critter
					critters_in_pop --;
				}
				// The chance goes back to base even when no critter could be removed.
				systemLeaveChance = singleton.systemLeaveChanceBase;
			}
			else
			{
				systemLeaveChance += singleton.systemLeaveChanceInc;
			}
		}
	   
		//owned critters may leave the sphere for a new critter at any time - even if population is not maxed
		if(has_enough_critters)
		{
			float rnd = UnityEngine.Random.value;
			if(rnd < ownedLeaveChance)
			{
				CritterInfo info_to_remove = SimInstance.Instance.ForceAnOldCritterToLeave(true, false, 0.1f, singleton.ownedMinLifeTime);
				ownedLeaveChance = singleton.ownedLeaveChanceBase;
				if(info_to_remove != null)
				{
					//update this count if we remove a critter
					critters_in_pop --;
				}
			}
			else
			{
				ownedLeaveChance += singleton.ownedLeaveChanceInc;
			}
		}
		
		//dont do this every time as it stresses out system - do it at a percentage chance of it doing owned just happened or not
		float rnd_owned_add = ownedItemsChanged ? 0 : UnityEngine.Random.value;
		if(rnd_owned_add < ownedAddChance)
		{
			int max_to_add = currentSphereData.curMaxNativePop - critters_in_pop;
			// An ownership change always gets room for at least one critter, even in a full
			// sphere.
			if(max_to_add <= 0 && ownedItemsChanged)
			{
				max_to_add = 1;
			}
			critters_in_pop += ChooseAOwnedCritterToAdd(max_to_add, UserManager.MyUser.userID);
			ownedAddChance = singleton.ownedAddChanceBase;
		}
		else
		{
			ownedAddChance += singleton.ownedAddChanceInc;
		}

		
		// Quest critters are not topped up while an ownership change or FUE is in progress, so the
		// owned critter keeps the free slot.
		if(!ownedItemsChanged && !UserManager.Singleton.FUEActive())
		{
			//repopulate quests now
			int amt_left_to_spawn = currentSphereData.curMaxNativePop - critters_in_pop;
			
			for(int i=0; i < amt_left_to_spawn; ++i)
			{
				//fail check
				if(critters_in_pop >= currentSphereData.curMaxNativePop)
				{
					return;
				}
				
				int max_to_add = currentSphereData.curMaxNativePop - critters_in_pop;
				
				critters_in_pop += ChooseACritterToAdd(max_to_add);
			}
		}
	}

	/// <summary>
	/// Gallery version of the cycle, working against specMaxPop with owned critters only. Owned
	/// means the population plus queued adds minus unowned critters. At or above the limit it rolls
	/// an owned leave. It then tries to add owned critters one at a time for the visited user or
	/// for me, and finally drains the queue.
	/// </summary>
	private static void DefaultPlaylistCritterManagement()
	{
		int unowned_pop = SimInstance.Instance.GetNumUnownedCrittersInPopulation();
		int critters_in_pop = SimInstance.Instance.crittersInPopulation + GetNumInQueue();
		//take owned out of the pop equation

		int num_owned_critters = critters_in_pop - unowned_pop;
		if(num_owned_critters >= currentSphereData.specMaxPop && !TimesSquareManager.isTimesSquare) 
		{
			float rnd = UnityEngine.Random.value;
			if(rnd < ownedLeaveChance)
			{
				SimInstance.Instance.ForceAnOldCritterToLeave(true, false, 0.1f, singleton.ownedMinLifeTime);
				ownedLeaveChance = singleton.ownedLeaveChanceBase;
			}
			else
			{
				ownedLeaveChance += singleton.ownedLeaveChanceInc;
			}
		}

		//force add next cycle
		if(ownedItemsChanged && num_owned_critters >= currentSphereData.specMaxPop)
		{
			// An ownership change lowers the count to one below the limit, so the fill loop makes
			// at least one attempt.
			num_owned_critters = currentSphereData.specMaxPop - 1;
		}

		int user_id = (visitingHabitatUserID != -1) ? visitingHabitatUserID : UserManager.MyUser.userID; 

		// The loop runs at most specMaxPop minus the owned count times. Each call adds 0 or 1, and
		// reaching the limit ends the loop early.
		for(int i=num_owned_critters; i < currentSphereData.specMaxPop; i++)
		{
			num_owned_critters += ChooseAOwnedCritterToAdd(1, user_id);
			if(num_owned_critters >= currentSphereData.specMaxPop)
			{
				i = currentSphereData.specMaxPop;
			}
		}
		
		UpdateCritterQueue();
		ownedItemsChanged = false;
		collectedItemsChanged = false;
		
		firstFrame = false;
	}

	/// <summary>
	/// Fade callback for a single entry. It spawns the entry, clears the fade flag, and marks the
	/// entry so the next UpdateCritterQueue removes it.
	/// </summary>
	public static void SpawnCritterFromQueue(object arg)
	{
		CritterQueueData qentry = (CritterQueueData)arg;
		Object obj = DatabaseManager.GetOrLoadItemObject(qentry.variantID);
		
		if(obj != null)
			SimInstance.Instance.AddCrittersToPopulation(obj, qentry.amount, qentry.variantID, qentry.ownedID, qentry.waldoData);
		fadeForSpawnActive = false;
		qentry.markedForRemove = true;
	}
	
	/// <summary>
	/// Fade callback for batch mode. It spawns every unmarked entry that wanted a fade. Entries
	/// without a fade wait for the next UpdateCritterQueue.
	/// </summary>
	public static void SpawnCrittersFromQueue(object arg)
	{
		foreach(CritterQueueData qentry in critterQueue)
		{
			if(qentry == null)
				continue;
			
			if(qentry.markedForRemove)
				continue;

			Object obj = DatabaseManager.GetOrLoadItemObject(qentry.variantID);
			
			if(obj != null && qentry.fadeOutBeforeSpawn)
			{
				SimInstance.Instance.AddCrittersToPopulation(obj, qentry.amount, qentry.variantID, qentry.ownedID, qentry.waldoData);
				qentry.markedForRemove = true;
			}
		}
		fadeForSpawnActive = false;
	}

	/// <summary>
	/// Two stages. The first spawns each unmarked entry directly, from its snapshot transform, or
	/// by starting a camera fade. The second removes the marked entries.
	/// </summary>
	private static void UpdateCritterQueue()
	{
		bool need_update_queue = false;
		
		foreach(CritterQueueData qentry in critterQueue)
		{
			if(qentry == null)
				continue;
			
			// Once a fade has started, every later entry in this pass is skipped, marked ones
			// included, until the callback clears the flag.
			if(fadeForSpawnActive)
				continue;
			
			if(qentry.markedForRemove)
			{
				need_update_queue = true;
				continue;
			}
			
			Object obj = DatabaseManager.GetOrLoadItemObject(qentry.variantID);
			
			if(obj != null)
			{

				//when loading a snapshot - spawn at the loaction that was given
				if(qentry.fromSnapshot)
				{
					SimInstance.Instance.AddCritterFromSnapshot(obj, qentry.variantID, qentry.pos, qentry.rot);
					qentry.markedForRemove = true;
					need_update_queue = true;
				}
				else if(qentry.fadeOutBeforeSpawn)
				{
					// The fade entry stays in the queue unmarked. The callback spawns it and then
					// marks it, or in batch mode spawns all waiting fade entries.
					if(newOwnedItemsCount <= 1)
						GUIMasterManager.StartCameraFadeToBlack(1.75f, SpawnCritterFromQueue, qentry);
					else
						GUIMasterManager.StartCameraFadeToBlack(1.75f, SpawnCrittersFromQueue, null);
					
					fadeForSpawnActive = true;
				}
				else
				{
					SimInstance.Instance.AddCrittersToPopulation(obj, qentry.amount, qentry.variantID, qentry.ownedID, qentry.waldoData);
					
					qentry.markedForRemove = true;
					need_update_queue = true;
				}
			}
		}
		
		if(need_update_queue)
		{
			bool found_something_to_remove = false;
			
			CritterQueueData to_remove = null;
			
			// Removes one marked entry per scan, because the list cannot be changed inside
			// foreach. Scanning repeats until none are left.
			while(!found_something_to_remove)
			{
				to_remove = null;
				
				foreach(CritterQueueData qentry in critterQueue)
				{
					if(to_remove != null)
						continue;
					
					if(qentry == null)
						continue;
					
					if(qentry.markedForRemove)
					{
						to_remove = qentry;
					}
				}
				
				if(to_remove != null)
				{
					critterQueue.Remove(to_remove);
				}
				else
					found_something_to_remove = true;
			}
		}
	}

	public static bool IsLoadingSphereForNewlyAquiredCritter()
	{
		return hasNewlyAquiredCritter;
	}

	/// <summary>
	/// Non-positive ids give false. Otherwise the result is true once the variant's object can be
	/// loaded.
	/// </summary>
	public static bool IsNewlyAquiredCritterLocal()
	{
		if(newlyAquiredCritterVariantID <= 0)
			return false;

		Object obj = DatabaseManager.GetOrLoadItemObject(newlyAquiredCritterVariantID);
		
		if(obj != null)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The main loop. It waits updateTime between ticks and never exits.
	/// </summary>
	IEnumerator UpdateCritters()
	{
		//wait until some scene is initialized properly
		while(true)
		{
			yield return new WaitForSeconds(updateTime);//update so often		
			
			// While paused, the queue still drains, so snapshot critters already queued still
			// spawn.
			if(paused || SimInstance.isVerifyAssetMode)
			{
				if(critterQueue.Count > 0)
					UpdateCritterQueue();
				continue;
			}

			float now = Time.time;
			// dt is the real time between ticks, which can be longer than updateTime.
			float dt = now - lastUpdateTime;
			lastUpdateTime = now;

			
			// While a sphere loads, owned items are not ready, or sphere 15 or 16 is current with
			// no ownership moment, initScene and firstFrame are set again. The first settled tick
			// then reinitializes.
			if(SphereManager.LoadingUserSphere() || SphereManager.IsLoadingSphere() || !DatabaseManager.ownedItemsInited || (!DatabaseManager.IsOwnershipMomentActive() && (SphereManager.GetCurrentSphere() == 15 || SphereManager.GetCurrentSphere() == 16)))
			{
				initScene = true;
				firstFrame = true;
				continue;
			}
			
			//wait for add critters to finish before we update critters
			if(SimInstance.Instance.AddCrittersIsActive())
			{
				continue;
			}
			// An ownership moment with no intro or travel camera active counts as an owned-items
			// change.
			if(DatabaseManager.IsOwnershipMomentActiveRaw() && !CameraManager.IsInCritterIntroCamMode() && 
			   !CameraManager.IsInIntroCamMode() && !CameraManager.IsInTravelCamera() && !ownedItemsChanged)
			{
				ownedItemsChanged = true;
			}

			// The gallery base is handled entirely by UpdateGalleryMode, and the check below skips
			// the rest of the tick for it.
			if(currentSphereData.sphereID == SphereDataManager.galleryBaseSphereID)
				UpdateGalleryMode(dt);

			//special case - gallery does not use  colllected items
			if(!sceneHasInitialCritters && critterQueue.Count <= 0 && !SimInstance.Instance.AddCrittersIsActive())
			{
				sceneHasInitialCritters = true;
			}

			if(fadeForSpawnActive || currentSphereData.sphereID == SphereDataManager.galleryBaseSphereID)
				continue;

			// A cycle is also due when the population is above curMaxPop.
			bool cycle_critters = initScene || ownedItemsChanged || collectedItemsChanged || forceCycleCritters || SimInstance.Instance.crittersInPopulation > currentSphereData.curMaxPop;

			forceCycleCritters = false;
			cycleCritterTimer -= dt;
			if(cycleCritterTimer < 0)
			{
				cycle_critters = true;
				cycleCritterTimer = cycleCritterTime;
			}
			
			// With no cycle due and an empty queue there is nothing to do this tick.
			if(!cycle_critters && critterQueue.Count <= 0)
				continue;
			
			if(cycle_critters)
				DynamicCritterManagement();

			UpdateCritterQueue();
			
			// The flags are cleared after every processed tick, so each change triggers one cycle.
			ownedItemsChanged = false;
			collectedItemsChanged = false;
			
			firstFrame = false;
		}
	}
}

/*
 * Keeps a list of tracked roamers for the current habitat: system roamers, visitors from other
 * players and limited-edition spawns. UpdateWaldos is called with a frame delta. It moves received
 * visitors into that list, queues new entries into the sim, counts down each spawned roamer's
 * lifetime until it asks the sim to remove it, and tops up system roamers to the habitat's
 * non-native cap. Coroutines started in Start poll the server for visitors, limited-edition spawns
 * and the whale's migration zone, and periodically rotate which of the player's owned creatures
 * are marked shared. InitWaldos must run before Start's memory logging and before any count or
 * add, because it creates both lists.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public delegate void VisitingCritterDelegate(int variantId, int userId, int ownedId);
public delegate void ForceTriggerWorldOceanDayDelegate();

public class WaldoManager : MonoBehaviour
{
	/// <summary>
	/// When set, the whale loop forces its zone difference to zero. launchWOD makes that loop
	/// locally unlock the whale sphere if the player doesn't own it.
	/// </summary>
	public static bool launchWhale = false;
	public static bool launchWOD = false;
	/// <summary>
	/// Filled by UpdateUniqueRoamers: the zone table once, myZone once, and critterZone on every
	/// poll. GetWhaleGeolocation reads it from anywhere.
	/// </summary>
	static UniqueMigratorData blueWhaleData = new UniqueMigratorData();

	void Awake ()
    {
	}
	
	/// <summary>
	/// Visitors received from the server, waiting to be released; entries stay here with released
	/// set until RemoveWaldo drops them along with their tracking entry.
	/// </summary>
	private static List<WanderingWaldoData> wanderingWaldos;	
	/// <summary>
	/// Every roamer added through AddAWaldo. Entries whose wanderingData is null are system or
	/// limited-edition roamers, and the others are visitors.
	/// </summary>
	private static List<WaldoTrackingData> waldos;

	private static Log log = Log.GetLog(typeof(WaldoManager).FullName);

	// LIMITED EDITION ITEMS
	public static bool leItemsReceived = false;
	/// <summary>
	/// Counts successful limited-edition spawns this session. LimitedEditionCheck ends once it
	/// reaches leMaxSpawnCntPerSession.
	/// </summary>
	private static int leSpawnCnt = 0;
	private static int leMaxSpawnCntPerSession = 1;
	/// <summary>
	/// Seconds the sim must have run in the current sphere before a limited-edition spawn is tried.
	/// </summary>
	private static float leMinInSphereTime = 30f;
	/// <summary>
	/// Initial delay, in seconds, before the first limited-edition check.
	/// </summary>
	private static float leMinInGameTime = 300f;
	private static float leCheckAgainTime = 600f;
	/// <summary>
	/// Sent as the "time" parameter on both spawn-count queries.
	/// </summary>
	private static int leSpawnTimeBlob = 120;
	/// <summary>
	/// A spawn proceeds only when the server's count is at most this. With 0, it proceeds only when
	/// the server reports no earlier spawns.
	/// </summary>
	private static int leSpawnTimeBlobMaxCount = 0;

	// visitors
	private static float getNewVisitorTimer = 0f;

	// shared roamers
	private static float updateSharedRoamersTime = 21f;
	/// <summary>
	/// These three ranges, in seconds, serve two purposes. GetShareDuration draws share times from
	/// them, and UpdateSharedRoamers treats them as age brackets since an item last roamed.
	/// </summary>
	private static int lowShareTimeMin   = 120; // 2 minutes
	private static int lowShareTimeMax   = 240; // 4 minutes

	private static int medShareTimeMin   = 14400; // 4 hrs
	private static int medShareTimeMax   = 21600; // 6 hrs

	private static int highShareTimeMin = 64800; // 18 hrs
	private static int highShareTimeMax = 86400; // 24 hrs

	/// <summary>
	/// Cycles 0, 1, 2 so that successive GetShareDuration calls for larger collections use the low,
	/// medium and high range in turn.
	/// </summary>
	private static int shareTimeToggler = 0;

	// world ocean day
	public static ForceTriggerWorldOceanDayDelegate ForceTriggerWorldOceanDay;

	// visiting critters
	public static VisitingCritterDelegate VisitingCritterArrived;
	public static VisitingCritterDelegate VisitingCritterLeft;

	/// <summary>
	/// Flipped on every visitor poll, so native and non-native visitors alternate priority.
	/// </summary>
	private static bool nativeHasPriority = false;

	public static bool showFirstWaldoNotification = false;

	/// <summary>
	/// Visitor polling runs in every mode. When TimesSquareManager.isTimesSquare is set, no other
	/// coroutines start and memory logging isn't registered.
	/// </summary>
	void Start()
    {
		StartCoroutine(UpdateVisitors());

		if(TimesSquareManager.isTimesSquare)
		{
			return;
		}

		StartCoroutine(UpdateUniqueRoamers());

		StartCoroutine(LimitedEditionCheck());
		StartCoroutine(UpdateLastRoamedTime());
		StartCoroutine(UpdateSharedRoamers());

		MemoryUsageLogging();
		MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
	}

	void MemoryUsageLogging()
	{
		// Dereferences both lists, so InitWaldos must already have created them.
		MemoryManager.TrackArray("WaldoManager.wanderingWaldos", wanderingWaldos.Capacity, wanderingWaldos.Count);
		MemoryManager.TrackArray("WaldoManager.waldos", waldos.Capacity, waldos.Count);
	}

	void OnDestroy()
	{
		MemoryManager.MemoryTrackingDelegates -= MemoryUsageLogging;
	}

	void UniqueMigratorMessageClicked()
	{
		// Travel starts only if the whale sphere is neither current nor already loading, so
		// repeated clicks don't restart the trip.
		if(SphereManager.GetCurrentSphere() != (int)SphereIndex.WHALE &&
			SphereManager.GetLoadingSphere() != (int)SphereIndex.WHALE)
		{
			GUIStateManager.TravelToSphere((int)SphereIndex.WHALE);
		}
	}

	IEnumerator UpdateLastRoamedTime()
	{
		while(true)
		{
			// Repeats once per share duration, for as long as this component runs.
			NetworkManager.Singleton.ResetLastOwnedTime();
			yield return new WaitForSeconds(DynamicCritterManager.Singleton.shareDuration);
		}
	}

	/// <summary>
	/// Orders owned items by lastRoamedDateTime, earliest first. For example, if x roamed 10
	/// seconds before y, diff is -10 and the result is -1.
	/// </summary>
	private static int CompareOwnedLastRoamerTime(OwnedItemData x, OwnedItemData y)
	{
		float diff = (float)x.lastRoamedDateTime.Subtract(y.lastRoamedDateTime).TotalSeconds;

		if (diff == 0)
		{
			return 0;
		}
		else if (diff < 0)
		{
			return -1;
		}

		return 1;
	}

	/// <summary>
	/// After sorting, the first max_cnt eligible items become shared and the rest unshared.
	/// Eligible means owned by this user, not newly acquired and not waiting for a name. Ineligible
	/// items keep their flag and don't count. Example: with max 3 and five eligible items, the
	/// three that roamed earliest are shared and the other two are not.
	/// </summary>
	private void InitSharedRoamers()
	{
		DatabaseManager.ownedItems.Sort(CompareOwnedLastRoamerTime);

		int max_cnt = DatabaseManager.GetCurMaxShareCnt();

		int roamCnt = 0;

		int my_id = UserManager.MyUser.userID;
		foreach (OwnedItemData oi in DatabaseManager.ownedItems)
		{
			if (oi.userID != my_id || oi.newlyAquired == true || oi.waitingToName == true)
			{
				continue;
			}

			oi.shared = roamCnt < max_cnt ? true : false;

			roamCnt++;
		}
	}

	/// <summary>
	/// Waits for owned items, seeds the shared flags once, then loops every updateSharedRoamersTime
	/// seconds. Each pass first shares newly eligible items, then unshares items in three stages
	/// until the shared count is back at the maximum.
	/// </summary>
	IEnumerator UpdateSharedRoamers()
	{
		// wait for data inited
		while (DatabaseManager.ownedItemsInited == false)
		{
			yield return null;
		}

		InitSharedRoamers();

		while (true)
		{
			// start out on the initial pass by releasing new roamers
			int my_id = UserManager.MyUser.userID;
			foreach (OwnedItemData oi in DatabaseManager.ownedItems)
			{
				// A diff below 31 seconds means the item's roam time was reset within about one
				// pass. A negative diff, meaning a roam time ahead of server time, also passes.
				float diff = (float)StartupObject.ServerTime.Subtract(oi.lastRoamedDateTime).TotalSeconds;

				if (oi.shared == false && oi.userID == my_id && oi.newlyAquired == false
					&& oi.waitingToName == false && diff < (updateSharedRoamersTime + 10f))
				{
					bool ok = true;

					CritterInfo critter = SimInstance.Instance.GetOwnedCritterWithOwnedID(oi.ownedID);
					// If the creature is in the local scene, it is taken out before being marked
					// shared. If it has lived 60 seconds or less, sharing is left for a later
					// pass.
					if (critter != null)
					{
						if (critter.lifetime > 60f)
						{
							SimInstance.Instance.LeaveScene(critter, true, -1);
						}
						else
						{
							ok = false;
						}
					}

					if (ok == true)
					{
						oi.shared = true;
					}
				}
			}

			int cur_share = DatabaseManager.GetCurShareCnt();
			int max_share = DatabaseManager.GetCurMaxShareCnt();
			
			if (cur_share > max_share)
			{
				// Number of shares to drop. For example, 7 shared with a maximum of 5 gives 2.
				int numNoMoreShare = cur_share - max_share;

				// unshare roamers with really long durations
				foreach (OwnedItemData oi in DatabaseManager.ownedItems)
				{
					if (oi.userID != my_id || oi.shared == false || numNoMoreShare <= 0)
					{
						continue;
					}

					float diff = (float)StartupObject.ServerTime.Subtract(oi.lastRoamedDateTime).TotalSeconds;

					// First stage: random unsharing by age bracket. Items under 21 seconds old are
					// skipped, and so are items up to 120 seconds old. Items aged 120–240 s have a
					// 5% chance, 14400–21600 s a 10% chance, 64800–86400 s a 20% chance, and any
					// other age over 120 s a 5% chance.
					if(diff < updateSharedRoamersTime)
					{
						continue;
					} 
					else if (diff > lowShareTimeMin)
					{
						if (diff < lowShareTimeMax)
						{
							if (Random.value < 0.05f)
							{
								oi.shared = false;
								numNoMoreShare--;
							}
						}
						else if (diff > medShareTimeMin && diff < medShareTimeMax)
						{
							if (Random.value < 0.1f)
							{
								oi.shared = false;
								numNoMoreShare--;
							}
						}
						else if (diff > highShareTimeMin && diff < highShareTimeMax)
						{
							if (Random.value < 0.2f)
							{
								oi.shared = false;
								numNoMoreShare--;
							}
						}
						else if (Random.value < 0.05f)
						{
							oi.shared = false;
							numNoMoreShare--;
						}
					}
				}

				if(numNoMoreShare > 0)
				{
					// Second stage: unshares, in sorted order, any shared item older than
					// updateSharedRoamersTime until the excess is gone.
					foreach (OwnedItemData oi in DatabaseManager.ownedItems)
					{
						if (oi.userID != my_id || oi.shared == false || numNoMoreShare <= 0)
						{
							continue;
						}
						
						float diff = (float)StartupObject.ServerTime.Subtract(oi.lastRoamedDateTime).TotalSeconds;

						if(diff > updateSharedRoamersTime)
						{
							oi.shared = false;
							numNoMoreShare--;
						} 
					}
				}

				if(numNoMoreShare > 0)
				{
					// unshare based on sphere
					foreach (OwnedItemData oi in DatabaseManager.ownedItems)
					{
						if (oi.userID != my_id || oi.shared == false || numNoMoreShare <= 0)
						{
							continue;
						}

						int sphere_id = DatabaseManager.GetSphereIDForVariantID(oi.variantID);

						if (sphere_id == SphereManager.GetCurrentSphere())
						{
							oi.shared = false;
							numNoMoreShare--;
						}
					}
				}
			}

			yield return new WaitForSeconds(updateSharedRoamersTime);
		}
	}

	/// <summary>
	/// Waits out the intro camera and fetches the migration table once, ending on any failure. It
	/// then works out the player's zone and polls the whale's current zone every 30 seconds.
	/// </summary>
	IEnumerator UpdateUniqueRoamers()
	{
		while (CameraManager.IsInIntroCamMode())
		{
			yield return new WaitForSeconds(10f);
		}

		// get blue whale migration data
		string url = NetworkManager.GetAPIURL("blueWhaleMigrationData");

		HTTP.Request data_request = new HTTP.Request("get", url);
		data_request.Send();

		while (!data_request.isDone)
		{
			yield return null;
		}

		if (NetworkManager.Singleton.NetworkError(data_request))
		{
			Log.Main.Error("Network Error getting blue whale migration data from server. Blue whale not migrating here. :(");
			yield break;
		}

		Hashtable blue_data = data_request.response.Object;
		if (blue_data == null)
		{
			Log.Main.Error("Could not parse blue whale migration data from server. Blue whale not migrating here. :(");
			yield break;
		}

		// These unboxing casts need the values to arrive boxed as int (string for the text fields
		// below). Any other type throws, which ends the coroutine.
		blueWhaleData.numberOfZones = (int)blue_data["number_of_zones"];
		blueWhaleData.timeInZone = (int)blue_data["time_in_zone"];

		ArrayList zone_data = (ArrayList)blue_data["zone_data"];
		if (zone_data == null)
		{
			Log.Main.Error("No zone data? Blue whale not migrating here. :(");
			yield break;
		}

		blueWhaleData.zoneData = new List<UniqueMigratorZoneData>();

		for (int i = 0; i < zone_data.Count; i++)
		{
			Hashtable zone = (Hashtable)zone_data[i];
			UniqueMigratorZoneData new_data = new UniqueMigratorZoneData();
			new_data.zoneID = (int)zone["zone"];
			new_data.interest = (string)zone["interest"];
			new_data.city = (string)zone["city"];
			new_data.country = (string)zone["country"];
			new_data.message = (string)zone["message"];

			blueWhaleData.zoneData.Add(new_data);
		}

		// get user's zone
		float my_long = UserManager.MyUser.longitude;
		// Maps longitude from -180..180 to 0..360, so -90 becomes 270.
		if (my_long < 0f)
		{
			my_long = 360f + my_long;
		}

		// Zones are numbered from 1. Example: with 12 zones each spans 30°, so longitude 270 gives
		// 9, plus 1, which is zone 10. Longitude 0 gives zone 1.
		float deg_per_zone = 360f / (float)blueWhaleData.numberOfZones;
		float count = my_long / deg_per_zone;
		count = count + 1f;
		blueWhaleData.myZone = (int)count;

		while (true)
		{
			yield return new WaitForSeconds(30f);
			// get Whale zone
			url = NetworkManager.GetAPIURL("blueWhaleZone");
			HTTP.Request zone_request = new HTTP.Request("get", url);
			zone_request.Send();

			while (!zone_request.isDone)
			{
				yield return null;
			}

			if (NetworkManager.Singleton.NetworkError(zone_request))
			{
				log.Warning("Problem getting whale location");
				// A failed poll is retried after the next 30-second wait.
				continue;
			}

			Hashtable whale_zone = zone_request.response.Object;
			if (whale_zone == null)
			{
				log.Warning("Could not parse blue whale migration data from server. Blue whale not migrating here. :(");
				yield break;
			}

			int og_zone = blueWhaleData.critterZone;
			blueWhaleData.critterZone = (int)whale_zone["current_zone"];

			// Announces a move only when the previous zone was positive, so an unset starting zone
			// doesn't trigger the side message.
			if (og_zone != blueWhaleData.critterZone && og_zone > 0)
			{
				// send side message
				SideMessageManager.WhaleMigration(GetWhaleGeolocation());
			}

			PelranoLog.Ben("GLOBAL WHALE - MY ZONE = " + blueWhaleData.myZone);

			int zone_diff = blueWhaleData.myZone - blueWhaleData.critterZone;

			if (launchWhale == true)
			{
				zone_diff = 0;
			}

			if (launchWOD == true && UserManager.MyUser.OwnsSphere((int)SphereIndex.WHALE) == false)
			{
				PelranoLog.Ben("LOCAL UNLOCK WHALE SPHERE BECAUSE IT IS WOD!");
				GUITravelWidget.LocalUnlockSphere((int)SphereIndex.WHALE);
				PelranoLog.Ben("LOCAL UNLOCK WHALE SPHERE BECAUSE IT IS WOD!");
			}
		}
	}

	/// <summary>
	/// Returns the country of the zone matching critterZone. When the table isn't loaded or no zone
	/// matches, it returns a fixed default name.
	/// </summary>
	public static string GetWhaleGeolocation()
	{
		if (blueWhaleData != null && blueWhaleData.zoneData != null)
		{
			foreach (UniqueMigratorZoneData data in blueWhaleData.zoneData)
			{
				if (blueWhaleData.critterZone == data.zoneID)
				{
					return data.country;
				}
			}
		}

		return "Atlantic Ocean";
	}

	/// <summary>
	/// Waits leMinInGameTime, requests the limited-edition items, and polls once a second until
	/// leItemsReceived is set elsewhere. Each check pauses for snapshots and travel, and for the
	/// whale and zen spheres. It then picks a variant, asks the server how often that variant has
	/// spawned within the time window, and spawns it only if the count is low enough. Network or
	/// parse failures end the coroutine.
	/// </summary>
	IEnumerator LimitedEditionCheck()
	{
		// wait for game to settle down
		yield return new WaitForSeconds(leMinInGameTime);

		// first pull in all the le item data
		NetworkManager.Singleton.GetLimitedEditionItems();
		while (leItemsReceived == false)
		{
			yield return new WaitForSeconds(1.0f);
		}

		while (true)
		{
			// wait for snapshot
			if (SnapshotSetup.takingSnapShot == true)
			{
				yield return new WaitForSeconds(30f);
			}

			// if we are traveling, wait
			if (SphereManager.IsLoadingSphere() == true || CameraManager.IsInTravelCamera() == true || SphereManager.GetCurrentSphere() == (int)SphereIndex.WHALE
				|| SphereManager.GetCurrentSphere() == (int)SphereIndex.ZEN)
			{
				yield return new WaitForSeconds(10f);
			}
		
			if (SimInstance.Instance.realTimeRunningSimInSphere > leMinInSphereTime)
			{
				// if we have never owned it, spawn it

				// try for an uncollected item in the sphere
				int le_variant_id = DatabaseManager.GetRandomUncollectedLimitedEditionVariantForCurrentSphere();

				// No uncollected variant for this sphere: falls back to a collected one a third of
				// the time, otherwise skips this check.
				if (le_variant_id == -1)
				{
				if (Random.value < 0.33f)
				{
					// let us get one we have collected
					le_variant_id = DatabaseManager.GetRandomCollectedLimitedEditionVariantForCurrentSphere();
				}
				}

				if (le_variant_id != -1)
				{
					// first see if someone else on blob already has it
					Hashtable insert_data = new Hashtable();
					insert_data.Add("variantid", le_variant_id.ToString());
					insert_data.Add("time", leSpawnTimeBlob.ToString());
					string url = NetworkManager.GetAPIURL("variant", "leSpawnCount", null, insert_data);

					HTTP.Request spawn_request = new HTTP.Request("get", url);
					spawn_request.Send();

					while (!spawn_request.isDone)
					{
						yield return null;
					}

					if (NetworkManager.Singleton.NetworkError(spawn_request))
					{
						// network error, just drop out
						yield break;
					}

					log.Trace("spawn count response : " + spawn_request.response.Text);
					JSONObject response = new JSONObject(spawn_request.response.Text);

					if (response == null || response.type == JSONObject.Type.NULL)
					{
						yield break;
					}

					// if the count is less than the blob time max, then post it
					int cnt = JSONObject.LookupInt(response, "count");
					if (cnt <= leSpawnTimeBlobMaxCount)
					{
						// The roamer is added locally before the spawn is posted. If the post
						// fails, the coroutine ends without counting the spawn.
						AddAWaldo(le_variant_id, -1, null);
						
						// post it now, so no one else spawns it
						url = NetworkManager.GetAPIURL("variant", "leAddSpawn", null, insert_data);
						HTTP.Request new_spawn_request = new HTTP.Request("post", url);
						new_spawn_request.Send();

						while (!new_spawn_request.isDone)
						{
							yield return null;
						}

						if (NetworkManager.Singleton.NetworkError(new_spawn_request))
						{
							log.Error("Error posting about our spawn.");
							yield break;
						}

						leSpawnCnt++;
						DebugDisplay.AddDebugText("spawned limited edition :: " + spawn_request.response.Text);
						NotificationManager.CreateLESpawnedNotification();
					}
				}
			}

			// if we've been spawned X time, don't check again this session
			if (leSpawnCnt >= leMaxSpawnCntPerSession)
			{
				yield break;
			}

			// wait to check again
			yield return new WaitForSeconds(leCheckAgainTime);			
		}
	}

	/// <summary>
	/// Creates the tracking lists and resets the session's limited-edition counters. The first
	/// visitor poll waits the white-board check time set here.
	/// </summary>
	public static void InitWaldos()
	{
		waldos = new List<WaldoTrackingData>();
		leSpawnCnt = 0;
		leItemsReceived = false;
		wanderingWaldos = new List<WanderingWaldoData>();
		getNewVisitorTimer = DynamicCritterManager.Singleton.checkWhiteBoardTime;
	}

	/// <summary>
	/// Empties both lists and releases their storage. This method doesn't tell the sim to remove
	/// the roamers.
	/// </summary>
	public static void ClearWaldoLists(int sphere_id)
	{
		waldos.Clear();
		waldos.TrimExcess();

		wanderingWaldos.Clear();
		wanderingWaldos.TrimExcess();
	}

	/// <summary>
	/// True when any tracked entry with this variant has no wanderingData, meaning a system or
	/// limited-edition roamer.
	/// </summary>
	public static bool DoesFoundSystemWaldoExist(int variant_id)
	{
		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null || waldo.variantID != variant_id || waldo.wanderingData != null)
			{
				continue;
			}

			return true;
		}

		return false;
	}

	public static int NumWaldos()
	{
		int num = 0;

		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null)
			{
				continue;
			}

			num++;
		}

		return num;
	}


	/// <summary>
	/// Counts entries that aren't visitors.
	/// </summary>
	public static int NumSystemWaldos()
	{
		int num = 0;

		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null || waldo.wanderingData != null)
			{
				continue;
			}

			num++;
		}

		return num;
	}

	public static int NumVisitorWaldos()
	{
		int num = 0;

		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null || waldo.wanderingData == null)
			{
				continue;
			}

			num++;
		}

		return num;
	}

	/// <summary>
	/// A visitor counts as native when its variant's sphere is the current sphere.
	/// NumNonNativeVisitorWaldos counts the rest.
	/// </summary>
	public static int NumNativeVisitorWaldos()
	{
		int num = 0;

		int cur_sphere_id = SphereManager.GetCurrentSphere();

		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null || waldo.wanderingData == null)
			{
				continue;
			}

			int sphere_id = DatabaseManager.GetSphereIDForVariantID(waldo.variantID);
			if (sphere_id == cur_sphere_id)
			{
				num++;
			}
		}

		return num;
	}

	public static int NumNonNativeVisitorWaldos()
	{
		int num = 0;

		int cur_sphere_id = SphereManager.GetCurrentSphere();

		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null || waldo.wanderingData == null)
			{
				continue;
			}

			int sphere_id = DatabaseManager.GetSphereIDForVariantID(waldo.variantID);
			if (sphere_id != cur_sphere_id)
			{
				num++;
			}
		}

		return num;
	}

	public static bool IsWaldoValid(WaldoData waldo_to_check)
	{
		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null)
			{
				continue;
			}

			// Matches by reference on the WaldoData instance.
			if (waldo.waldoData == waldo_to_check)
			{
				return true;
			}
		}

		return false;
	}

	public static string GetWandererName(WaldoData waldo_data)
	{
		if (waldo_data.isWanderer == false)
		{
			return null;
		}

		foreach (WaldoTrackingData waldo in waldos)
		{
			if(waldo == null)
			{
				continue;
			}

			if (waldo.waldoData == waldo_data)
			{
				// A name is returned only for visitors with a positive owned ID. VisitorReceived
				// leaves name null for the others anyway.
				if (waldo.wanderingData.ownedID > 0)
				{
					return waldo.wanderingData.name;
				}
			}
		}

		return null;
	}

	public static int GetWandererUserID(WaldoData waldo_data)
	{
		if (waldo_data.isWanderer == false)
		{
			return -1;
		}

		foreach (WaldoTrackingData waldo in waldos)
		{
			if (waldo == null)
			{
				continue;
			}

			if (waldo.waldoData == waldo_data)
			{
				if (waldo.wanderingData.ownedID > 0)
				{
					return waldo.wanderingData.userID;
				}
			}
		}

		return -1;
	}

	public static void ForceAddAWaldo(int variant_id, int owned_id, bool post_load)
	{
		WaldoTrackingData newWaldoData = AddAWaldo(variant_id, owned_id, null);

		if (post_load == true)
		{
			// Marks the roamer as loaded after the habitat itself.
			newWaldoData.waldoData.postLoadRoamer = true;
		}
	}

	/// <summary>
	/// Builds and stores a tracking entry. A masterIndex of -1 means not yet in the sim, and a
	/// showDelay of 0 makes UpdateWaldos queue it on its next call. Visitors live for their share
	/// duration; other roamers get a random lifetime between the DynamicCritterManager minimum and
	/// maximum.
	/// </summary>
	private static WaldoTrackingData AddAWaldo(int variant_id, int owned_id, WanderingWaldoData wander_data)
	{
		WaldoTrackingData td = new WaldoTrackingData();
		td.variantID = variant_id;
		td.ownedID = owned_id;
		td.showDelay = 0f;
		td.waldoData = new WaldoData();
		td.waldoData.isWanderer = wander_data != null;
		td.waldoData.postLoadRoamer = false;
		td.waldoData.masterIndex = -1;
		td.released = false;
		td.wanderingData = wander_data;
		td._marked = false;

		if (wander_data != null)
		{
			td.waldoData.totalLifeTime = wander_data.duration;
		}
		else
		{
			td.waldoData.totalLifeTime = Random.Range(DynamicCritterManager.Singleton.minSystemRoamerInSphereLifetime, DynamicCritterManager.Singleton.maxSystemRoamerInSphereLifetime);
		}

		waldos.Add(td);

		return td;
	}

	/// <summary>
	/// Finds the last entry with this sim master index, removes its visitor record too, then drops
	/// it. If there is no match, it only trims the list.
	/// </summary>
	public static void RemoveWaldo(int master_index)
	{
		WaldoTrackingData temp = null;

		for (int i = 0; i < waldos.Count; i++)
		{
			WaldoTrackingData td = waldos[i];
			if(td.waldoData.masterIndex == master_index)
			{
				temp = td;
			}
		}

		if(temp != null)
		{
			// clean up wanderingWaldos as well
			if (temp.wanderingData != null)
			{
				wanderingWaldos.Remove(temp.wanderingData);
			}

			waldos.Remove(temp);
		}		
	
		waldos.TrimExcess();
	}

	/// <summary>
	/// Collections no larger than ownedCntForMin use the low range, with a 1% chance of the medium
	/// one. Larger collections cycle low, medium, high on successive calls. Random.Range with ints
	/// excludes max: the third call on a large collection returns 64800–86399.
	/// </summary>
	public static int GetShareDuration()
	{
		int min = lowShareTimeMin;
		int max = lowShareTimeMax;

		if (DatabaseManager.ownedItems.Count <= DatabaseManager.ownedCntForMin)
		{
			if (Random.value < 0.01f)
			{
				min = medShareTimeMin;
				max = medShareTimeMax;
			}
		}
		else
		{
			if (shareTimeToggler == 1)
			{
				min = medShareTimeMin;
				max = medShareTimeMax;
			}
			else if (shareTimeToggler == 2)
			{
				min = highShareTimeMin;
				max = highShareTimeMax;
			}

			shareTimeToggler++;
			if (shareTimeToggler > 2) { shareTimeToggler = 0; }
		}

		return Random.Range(min, max);
	}

	/// <summary>
	/// Callback for RequestVisitor, ignored while a sphere loads or the travel camera is active. A
	/// null or unparseable response, or an empty list, marks the sphere as having no visitors. Each
	/// entry becomes a pending visitor with the share duration as its lifetime, and UpdateWaldos
	/// releases it later.
	/// </summary>
	public static void VisitorReceived(int sphere_id, string json_text)
	{
		if(SphereManager.IsLoadingSphere() == true
			|| CameraManager.IsInTravelCamera() == true) 
		{
			return;
		}

		if (json_text == null)
		{
			SphereDataManager.SetNoVisitors(sphere_id);
			return;
		}

		JSONObject json = new JSONObject(json_text);
		if (json == null || json.type == JSONObject.Type.NULL)
		{
			SphereDataManager.SetNoVisitors(sphere_id);
			return;
		}

		int num = json.list.Count;
		if (num <= 0)
		{
			SphereDataManager.SetNoVisitors(sphere_id);
			return;
		}

		foreach (JSONObject jo in json.list)
		{
			if (jo == null)
			{
				continue;
			}

			WanderingWaldoData newVisitor = new WanderingWaldoData();
			// Both visitorID and ownedID come from the same field.
			newVisitor.visitorID = JSONObject.LookupInt(jo, "userownedvariantid");
			newVisitor.variantID = JSONObject.LookupInt(jo, "itemvariantid");
			newVisitor.userID = JSONObject.LookupInt(jo, "userid");
			newVisitor.ownedID = JSONObject.LookupInt(jo, "userownedvariantid");

			if (newVisitor.ownedID > 0)
			{
				newVisitor.name = JSONObject.Lookup(jo, "name");
			}
			else
			{
				newVisitor.name = null;
			}

			newVisitor.duration = (int)DynamicCritterManager.Singleton.shareDuration;
			newVisitor.released = false;	

			wanderingWaldos.Add(newVisitor);

				SphereDataManager.ResetNoVisitors();
		}
	}

	/// <summary>
	/// Queues a visitor directly from a hashtable. The casts need ints and a string, and the
	/// no-visitors flag is left untouched.
	/// </summary>
	public static void ForceFUEVisitor(Hashtable visitor)
	{
		WanderingWaldoData newVisitor = new WanderingWaldoData();
		newVisitor.visitorID = (int)visitor["userownedvariantid"];
		newVisitor.variantID = (int)visitor["itemvariantid"];
		newVisitor.userID = (int)visitor["userid"];
		newVisitor.ownedID = (int)visitor["userownedvariantid"];
		newVisitor.name = (string)visitor["name"];		
		newVisitor.duration = (int)DynamicCritterManager.Singleton.shareDuration;
		newVisitor.released = false;

		wanderingWaldos.Add(newVisitor);
	}

	/// <summary>
	/// Polls every getNewVisitorTimer seconds, skipping the pass until data, app and owned items
	/// are ready and while intro, snapshot, gallery, travel or a sphere-5 load is active.
	/// </summary>
	IEnumerator UpdateVisitors()
	{
		while(true)
		{
			yield return new WaitForSeconds(getNewVisitorTimer);

			if (NetworkManager.Singleton.BasicDataInitialized == false
				|| AppBase.Instance.Initialized() == false
				|| DatabaseManager.ownedItemsInited == false
				|| CameraManager.IsInIntroCamMode() == true
				|| SnapshotSetup.takingSnapShot == true)
			{
				continue;
			}

			if (DynamicCritterManager.IsGalleryOpen() == true
				|| CameraManager.IsInTravelCamera() == true
				|| SphereManager.GetLoadingSphere() == 5)
			{
				continue;
			}

			// When both kinds have room, the later assignment wins. So with nativeHasPriority true
			// the current sphere is chosen, and with it false a random for-sale sphere is chosen.
			nativeHasPriority = !nativeHasPriority;
			int sphere_id = -1;

			// if native has priority, let them in if the space is there, else look for non native
			if (nativeHasPriority == true)
			{
				int max_non_native = DynamicCritterManager.GetCurrentSphereMaxNonNativeVisitorsPop();
				if (max_non_native > 0)
				{
					int num_non_native_visitors = NumNonNativeVisitorWaldos();
					if (num_non_native_visitors < max_non_native)
					{
						sphere_id = SphereDataManager.GetRandomForSaleSphereIDForVisitors();
					}
				}

				int max_native = DynamicCritterManager.GetCurrentSphereMaxNativeVisitorsPop();
				if (max_native > 0)
				{
					int num_native_visitors = NumNativeVisitorWaldos();
					if (num_native_visitors < max_native)
					{
						sphere_id = SphereManager.GetCurrentSphere();
					}
				}
			}
			else
			{
				// if we don't get priority, give priority to non natives then natives
				int max_native = DynamicCritterManager.GetCurrentSphereMaxNativeVisitorsPop();
				if (max_native > 0)
				{
					int num_native_visitors = NumNativeVisitorWaldos();
					if (num_native_visitors < max_native)
					{
						sphere_id = SphereManager.GetCurrentSphere();
					}
				}

				int max_non_native = DynamicCritterManager.GetCurrentSphereMaxNonNativeVisitorsPop();
				if (max_non_native > 0)
				{
					int num_non_native_visitors = NumNonNativeVisitorWaldos();
					if (num_non_native_visitors < max_non_native)
					{
						sphere_id = SphereDataManager.GetRandomForSaleSphereIDForVisitors();
					}
				}
			}

			// -1 means neither kind had room. Otherwise one visitor is requested for that sphere.
			if (sphere_id > 0)
			{
				NetworkManager.Singleton.RequestVisitor(sphere_id, UserManager.MyUser.isGuest ? true : false, 1, VisitorReceived);
			}
		}
	}

	/// <summary>
	/// Does nothing until the app and owned items are ready, while the sim is paused or a snapshot
	/// runs, and in the whale and zen spheres.
	/// </summary>
	public static void UpdateWaldos(float dt)
	{
		if (AppBase.Instance.Initialized() == false || DatabaseManager.ownedItemsInited == false
			|| SimInstance.Instance.IsSimPaused() == true || SnapshotSetup.takingSnapShot == true
			|| SphereManager.GetCurrentSphere() == (int)SphereIndex.WHALE || SphereManager.GetCurrentSphere() == (int)SphereIndex.ZEN)
		{
			return;
		}

		// add visitors
		if (CameraManager.IsInTravelCamera() == false
			&& SphereManager.GetCurrentSphere() != 5)
		{
			// Releases each pending visitor into the tracked list exactly once and raises the
			// arrival event.
			foreach (WanderingWaldoData wwd in wanderingWaldos)
			{
				if (wwd == null || wwd.released == true)
				{
					continue;
				}

				AddAWaldo(wwd.variantID, wwd.ownedID, wwd);

				if (VisitingCritterArrived != null)
				{
					VisitingCritterArrived(wwd.variantID, wwd.userID, wwd.ownedID);
				}

				wwd.released = true;
			}
		}

		// do update for wanderers
		foreach (WaldoTrackingData td in waldos)
		{
			if (td == null || td.waldoData == null)
			{
				continue;
			}

			// Roamers already in the sim count down their lifetime. For example, 90 seconds at dt
			// 0.5 lasts 180 calls. At zero the sim is asked to remove the roamer once, and _marked
			// stops repeat requests. The entry stays tracked until RemoveWaldo.
			if (td.waldoData.masterIndex != -1)
			{
				CritterInfo c = SimInstance.Instance.GetCritterInfoFromIndex(td.waldoData.masterIndex);

				if (c == null)
				{
					continue;
				}

				if (c != null && c.waldoData != null)
				{
					// decrement and see if we need to die
					td.waldoData.totalLifeTime -= dt;
					if (td.waldoData.totalLifeTime <= 0 && td._marked == false)
					{
						SimInstance.Instance.LeaveScene(c, false, -1);
						td._marked = true;

						if (td.waldoData.isWanderer == true && VisitingCritterLeft != null)
						{
							VisitingCritterLeft(td.variantID, td.wanderingData.userID, td.wanderingData.ownedID);
						}
					}
				}
			}
			else
			{
				// Roamers not yet in the sim wait out showDelay and are then queued into
				// DynamicCritterManager exactly once.
				if (td.released == true)
				{
					// ok
				}
				else
				{
					td.showDelay -= dt;

					if (td.showDelay <= 0.0f)
					{
						DynamicCritterManager.QueueUpCritter(td.variantID, td.ownedID, 1, td.waldoData, false);
						td.released = true;
					}
				}
			}
		}

		// add spawns
		if (TimesSquareManager.isTimesSquare == true || UserManager.Singleton.FUEActive() == true || SphereManager.GetCurrentSphere() == 5) return;

		// non native sphere waldos
		int maxNonNativePop = DynamicCritterManager.GetCurrentSphereMaxNonNativePop();
		if (maxNonNativePop > 0)
		{
			// System roamers and non-native visitors share the non-native cap, but native visitors
			// don't count against it. At most one system roamer is added per call.
			int numVNonNativeWaldos = NumSystemWaldos() + NumNonNativeVisitorWaldos();
			if (numVNonNativeWaldos < maxNonNativePop && CameraManager.IsInIntroCamMode() == false &&
				GUIMasterManager.IsCameraFadeActive() == false && SphereManager.IsLoadingSphere() == false
				&& CameraManager.IsInTravelCamera() == false)
			{
				int variant_id = -1;

				// grab a random non native
				variant_id = DatabaseManager.GetRandomNonNativeVariant();

				if (variant_id != -1)
				{
					AddAWaldo(variant_id, -1, null);
				}
			}
		}
	}
}

/*
 * Holds the client's catalogue of environments (spheres) in one static list keyed by sphereID.
 * Server records fill it through UpdateSpheres, and asset bundle loads and unloads update it. The
 * user's owned ids, which live on UserManager.MyUser, are read and extended here. Population caps
 * are derived from the machine tier and the sphere's percentages through UpdatePops, which also
 * re-weights the sphere's items. Random pickers choose destinations for visitors and automatic
 * travel, using traveledTo and noVisitors flags that reset once every candidate is used. Init must
 * run first, since the list is null until then.
 */
using System;
using System.Collections;
using UnityEngine;
using Random=UnityEngine.Random;
using System.Collections.Generic;

public class SphereDataManager  
{
	#region public properties 
	/// <summary>
	/// Lookups are linear scans by sphereID. Most getters return a fixed fallback when the id is
	/// absent.
	/// </summary>
	public static List<SphereData> sphereData;
	#endregion //propeties 

	//-----
    #region unity functions & other common functions 
	//---
	private static Log log = Log.GetLog(typeof(SphereDataManager).FullName);

    /// <summary>
    /// Only InitForNewUser writes this flag here, setting it back to false.
    /// </summary>
    public static bool freeSphereSetup = false;

    //--- set to base sphere atm
    public static int startingSphereID = 0;
    // this will be the sphere ID of the 3 gallery spheres, which will always be the same starting point for all users
    public static int galleryBaseSphereID = 5;

    //---
    private static float minTimeToVisitComingSoonSphere = 300;
    /// <summary>
    /// Idle time is measured in seconds. The first automatic visit to a coming-soon sphere happens
    /// after 300 to 360 seconds of no input.
    /// </summary>
    private static float maxTimeToVisitComingSoonSphere = 360;
    private static float timeToVisitComingSoonSphere = -1;
    /// <summary>
    /// Holds the threshold that last triggered, or -1. CheckTravelToComingSoonSphere uses it to
    /// notice when the user becomes active again.
    /// </summary>
    private static float lastTimeToVisitComingSoonSphere = -1;
    //---

    public static void Init()
	{
		sphereData = new List<SphereData>();
        // Seeds the first idle threshold. The memory logger is called once immediately and then
        // registered, so later tracking passes report the list again.
        timeToVisitComingSoonSphere = UnityEngine.Random.Range(minTimeToVisitComingSoonSphere, maxTimeToVisitComingSoonSphere);
        MemoryUsageLogging();
        MemoryManager.MemoryTrackingDelegates += MemoryUsageLogging;
	}

    private static void MemoryUsageLogging()
    {
        MemoryManager.TrackArray("SphereDataManager.sphereData", sphereData.Capacity, sphereData.Count);
    }

    public static void InitForNewUser()
    {
        if (sphereData.Count > 0)
        {
            foreach (SphereData sphere_data in sphereData)
            {
                if (sphere_data == null)
                    continue;
                // Each sphere falls back to its tier minimum population. The derived caps are then
                // recomputed so they stay consistent with the new total.
                sphere_data.curMaxPop = sphere_data.specMinPop;
                UpdatePops(sphere_data);
            }
        }
        freeSphereSetup = false;
    }

    public static void MarkAsFailedToLoad ( int sphere_id )
    {
        SphereData sphere_data = GetData(sphere_id);
        if (sphere_data == null)
        {
            return;
        }
        sphere_data.failedToLoad = true;
        // Records when loading failed. GetAnyValidSphere skips spheres with failedToLoad set.
        sphere_data.lastFailedLoadTime = DateTime.Now;
    }

    //---
    public static void UpdateWithOwnershipData()
    {
        if ((sphereData.Count == 0) || (UserManager.MyUser.OwnedSphereIds == null))
        {
            log.Warning("Unable to update sphere ownership.");
            return;
        }
        // Passing false skips the gallery base sphere, so the chosen sphere is the first
        // non-gallery id in the owned list.
        int sphere_id = GetFirstOwned(false);
        if (sphere_id < 0)
        {
            log.Warning("User does not own any spheres.");
            return;
        }
        SphereData sphere_data = GetData(sphere_id);
        if (sphere_data == null)
        {
            log.Warning("Could not get sphere data for sphere with id: " + sphere_id);
            return;
        }
        //----
        sphere_data.curMaxPop = sphere_data.geoLocPop;
        UpdatePops(sphere_data);
        //----
        log.Info("First owned sphere: " + sphere_data.name + " max pop: " + sphere_data.curMaxPop + " max non-native: " + sphere_data.curMaxNonNativePop + " max native: " + sphere_data.curMaxNativePop);
        GUITravelWidget.InitializeTravelButtonData();
    }

    public static int GetMinPop (SphereData sphere_data)
    {
        // Any tier other than Low or Medium falls through to the high-spec value. GetMaxPop
        // follows the same rule.
        if (SystemSpec.sysLevel == SystemLevel.Low)
        {
            return sphere_data.lowSpecMinPop;
        }
        if (SystemSpec.sysLevel == SystemLevel.Medium)
        {
            return sphere_data.medSpecMinPop;
        }
        return sphere_data.highSpecMinPop;
    }

    public static int GetMaxPop(SphereData sphere_data)
    {
        if (SystemSpec.sysLevel == SystemLevel.Low)
        {
            return sphere_data.lowSpecMaxPop;
        }
        if (SystemSpec.sysLevel == SystemLevel.Medium)
        {
            return sphere_data.medSpecMaxPop;
        }
        return sphere_data.highSpecMaxPop;
    }

    public static UnityEngine.Object GetMainAsset(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.mainAsset;
            }
        }
        return null;
    }

    public static SphereData GetData(int sphere_id)
    {
        // Only warns on an empty list and still scans. It returns null when the id is absent.
        if( sphereData.Count == 0  ) log.Warning( "Tried to get sphere data before we have it!" );


        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere;
            }
        }
        return null;
    }

    public static bool IsSphereInList(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return true;
            }
        }
        return false;
    }

    public static int GetIDForName ( string name )
    {
        foreach (SphereData sphere in sphereData)
        {
           //this is sorta screwy, but bundle name is not in our sphere data
            //this really will work for now since all asset bundle URLs are the asset bundle name
            if ((sphere.bundleURL != null) && sphere.bundleURL.Contains(name))
            {
                return sphere.sphereID;
            }
        }
        return -1;
    }

    public static void AddID(int sphere_id)
    {
        // Duplicate ids are ignored. A new entry has only its id set, and everything else stays
        // default until UpdateSpheres fills it.
        if (IsSphereInList(sphere_id))
        {
            return;
        }
        SphereData sphere_data = new SphereData();
        sphere_data.sphereID = sphere_id;
        sphere_data.mainAsset = null;
        sphere_data.assetBundle = null;
        sphereData.Add(sphere_data);
    }

    public static void UpdateBundle(int sphere_id, AssetBundle asset_bundle)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                sphere.assetBundle = asset_bundle;
                // Caches the bundle's main asset alongside the bundle, so GetMainAsset needs no
                // bundle access.
                sphere.mainAsset = asset_bundle.mainAsset;
            }
        }
    }

    public static void UnloadSphere(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                sphere.mainAsset = null;

                if (sphere.assetBundle != null)
                {
                    // Unload(true) also destroys any objects already loaded from the bundle, and
                    // the references here are cleared to match.
                    sphere.assetBundle.Unload(true);
                    sphere.assetBundle = null;
                }
            }
        }
    }

    public static int GetRandomForSaleSphereID()
    {
        // Counts the for-sale spheres, picks a random position among them, then walks the list
        // again to find that position. With none for sale the walk finds nothing and the current
        // sphere is returned.
        int cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.forSale)
                cnt++;
        }
        int get_index = UnityEngine.Random.Range(0, cnt);
        cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.forSale)
            {
                if (get_index == cnt)
                {
                    return sphere.sphereID;
                }
                cnt++;
            }
        }
        return SphereManager.GetCurrentSphere();
    }

    public static int GetRandomOwnedSphereID()
    {
        int cnt = 0;
        int chosen_sphere = SphereManager.GetCurrentSphere(); 
        foreach (SphereData sphere in sphereData)
        {
            // The current sphere is left out of both passes. For example, if spheres 2, 4 and 9
            // are owned and 4 is current, the choice is between 2 and 9.
            if (sphere.sphereID == chosen_sphere)
                continue;
            if (UserManager.MyUser.OwnsSphere(sphere.sphereID))
                cnt++;
        }
        // With no other owned sphere, cnt is 0, so Random.Range(0, 0) gives 0. Nothing matches and
        // the current sphere is returned.
        int get_index = UnityEngine.Random.Range(0, cnt);
        cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            if (UserManager.MyUser.OwnsSphere(sphere.sphereID))
            {
                if (sphere.sphereID == chosen_sphere)
                    continue;
                if (get_index == cnt)
                {
                    return sphere.sphereID;
                }
                cnt++;
            }
        }
        return chosen_sphere;
    }

    public static void SetTraveledTo ( int sphere_id )
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                sphere.traveledTo = true;
            }
        }
    }

    public static void ResetTraveledTo (bool coming_soon)
    {
        foreach (SphereData sphere in sphereData)
        {
            // Passing true clears the flag on every sphere, because non-coming-soon spheres are
            // caught by the else branch. Passing false clears only the non-coming-soon spheres.
            if (coming_soon && sphere.comingSoon)
            {
                sphere.traveledTo = false;
            }
            else if (!sphere.comingSoon)
            {
                sphere.traveledTo = false;
            }
        }
    }

    private static int CheckTravelToComingSoonSphere()
    {
        // Triggers only when both keyboard and mouse have been idle at least as long as the
        // current threshold.
        if ((InputManager.timeSinceAnyKeyPress >= timeToVisitComingSoonSphere) && (InputManager.timeSinceMouseMovement >= timeToVisitComingSoonSphere))
        {
            lastTimeToVisitComingSoonSphere = timeToVisitComingSoonSphere;
            //--- calculate next time...
            float usedTime = Mathf.Max(InputManager.timeSinceAnyKeyPress, InputManager.timeSinceMouseMovement);
            // The next threshold is measured from the current idle time. For example, 310 seconds
            // idle with a random 330 makes the next trigger 640 seconds.
            timeToVisitComingSoonSphere = usedTime + UnityEngine.Random.Range(minTimeToVisitComingSoonSphere, maxTimeToVisitComingSoonSphere);
            //--- get sphere...
            List<int> spheres = new List<int>();
            foreach( SphereData sphere in sphereData )
            {
                if (!sphere.traveledTo && sphere.comingSoon)
                {
                    spheres.Add(sphere.sphereID);
                }  
            }
            //--- doh, out of spheres, start over
            if (spheres.Count <= 0)
            {
                ResetTraveledTo(true);
                foreach (SphereData sphere in sphereData)
                {
                    if (sphere.comingSoon)
                    {
                        spheres.Add(sphere.sphereID);
                    }
                }
            }
            //---
            if (spheres.Count > 0)
            {
                int index = UnityEngine.Random.Range(0, spheres.Count);
                return spheres[index];
            }
            //---
            return -1;
        }
        //---
        if ((InputManager.timeSinceAnyKeyPress < lastTimeToVisitComingSoonSphere) && (InputManager.timeSinceMouseMovement < lastTimeToVisitComingSoonSphere))
        {
 			timeToVisitComingSoonSphere = UnityEngine.Random.Range(minTimeToVisitComingSoonSphere, maxTimeToVisitComingSoonSphere);
            lastTimeToVisitComingSoonSphere = -1;
        }
        return -1;
    }

    public static int GetRandomOwnedSphereForAutoTravel()
    {
        int auto_travel_sphere_id = CheckTravelToComingSoonSphere();
        // A coming-soon destination takes priority. Any result of 0 or less falls through to the
        // owned spheres.
        if (auto_travel_sphere_id > 0)
        {
            return auto_travel_sphere_id;
        }

        if ((UserManager.MyUser.OwnedSphereIds == null) || (UserManager.MyUser.OwnedSphereIds.Count <= 0))
        {
            return SphereManager.GetCurrentSphere();
        }
        List<int> available = new List<int>();
        foreach (int id in UserManager.MyUser.OwnedSphereIds)
        {
            // The whale sphere is never a candidate for automatic travel.
            if (id == (int)SphereIndex.WHALE) continue;
            SphereData sphere_data = GetData(id);
            if ((sphere_data != null) && !sphere_data.traveledTo)
            {
                available.Add(id);
            }
        }
        // When every owned sphere has been visited, only the non-coming-soon flags are reset. Then
        // all owned ids except the whale sphere are used.
        if (available.Count <= 0)
        {
            ResetTraveledTo( false );
            foreach (int id in UserManager.MyUser.OwnedSphereIds)
            {
                if (id == (int)SphereIndex.WHALE) continue;
                available.Add(id);
            }
        }
        //---
        if (available.Count <= 0)
        {
            return SphereManager.GetCurrentSphere();
        }
        int index = UnityEngine.Random.Range( 0, available.Count);
        // The current sphere is avoided by moving to the next index with wraparound. For example,
        // with [3, 8], current 8 and a pick of 1, the index moves to 2 and wraps to 0, giving 3.
        // The current sphere is returned only if it is the only candidate.
        if (available[index] == SphereManager.GetCurrentSphere())
        {
            index++;
            if (index >= available.Count)
            {
                index = 0;
            }
        }
        return available[index];
    }
    //---

    public static void ResetNoVisitors()
    {
        foreach (SphereData sphere in sphereData)
        {
            // Clears the marks that SetNoVisitors sets, which the visitor pickers use to skip
            // spheres.
            sphere.noVisitors = false;
        }
    }

    //----
    public static void SetNoVisitors( int sphere_id )
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                sphere.noVisitors = true;
            }
        }
    }
    //----

    public static int GetRandomForSaleSphereIDForVisitors()
    {
        int cnt = 0;
        int avail_cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            // The gallery base sphere and id 7 are excluded. avail_cnt counts eligible spheres and
            // cnt counts those not yet marked noVisitors.
            if ((sphere.forSale) && 
                (sphere.sphereID != galleryBaseSphereID) && 
                (sphere.sphereID != 7))
            {
                avail_cnt++;
                if (!sphere.noVisitors)
                {
                    cnt++;
                }
            }
        }
        // When every eligible sphere is marked, the marks are cleared and a plain for-sale pick is
        // returned. That pick does not exclude the gallery or id 7.
        if ((avail_cnt > 0) && (cnt <= 0))
        {
            //--- all spots with at least one visitor have been consumed, reset...
            ResetNoVisitors();
            return GetRandomForSaleSphereID();
        }

        // If no sphere is eligible at all, both counts are 0. The walk then finds nothing and the
        // current sphere is returned.
        int get_index = UnityEngine.Random.Range(0, cnt);
        cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            if ((sphere.forSale) && 
                (sphere.noVisitors == false) &&
                (sphere.sphereID != galleryBaseSphereID) && 
                (sphere.sphereID != 7))
            {
                if (get_index == cnt)
                {
                    return sphere.sphereID;
                }
                cnt++;
            }
        }
        return SphereManager.GetCurrentSphere();
    }

    public static int GetRandomOwnedSphereIDForVisitors()
    {
        int cnt = 0;
        int avail_cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            // The owned-sphere version excludes only id 7. It uses the same count, reset and walk
            // as the for-sale picker.
            if (UserManager.MyUser.OwnsSphere(sphere.sphereID) && (sphere.sphereID != 7))
            {
                avail_cnt++;
                if (!sphere.noVisitors)
                {
                    cnt++;
                }
            }
        }
        if ((avail_cnt > 0) && (cnt <= 0))
        {
            //--- all spots with at least one visitor have been consumed, reset...
            ResetNoVisitors();
            return GetRandomOwnedSphereID();
        }
        int get_index = UnityEngine.Random.Range(0, cnt);
        cnt = 0;
        foreach (SphereData sphere in sphereData)
        {
            //---
            if(UserManager.MyUser.OwnsSphere(sphere.sphereID) && (sphere.noVisitors == false ) && (sphere.sphereID != 7))
            {
                if (get_index == cnt)
                {
                    return sphere.sphereID;
                }
                cnt++;
            }
        }
        return SphereManager.GetCurrentSphere();
    }

    public static string GetName( int sphere_id )
    {
        foreach( SphereData sphere in sphereData )
        {
            if( sphere.sphereID == sphere_id )
            {
                return sphere.name;
            }
        }
        return "Default Environment";
    }

    public static string GetDescription(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.description;
            }
        }
        return "Default Environment";
    }

    public static string GetImageURL(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                // Stored image paths are relative and get the API base URL in front. Unknown ids
                // return null.
                return NetworkManager.apiBaseURL + sphere.imageURL;
            }
        }
        return null;
    }

    public static int GetPrice(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.price;
            }
        }
        return 0;
    }

    public static bool IsSphereComingSoon(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.comingSoon;
            }
        }
        // Unknown ids count as coming soon.
        return true;
    }

    public static string GetGeoLocation(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.geoLocation;
            }
        }
        return "Blu";
    }

    public static string GetGeoLocationSphereName( int sphere_id )
    {
        string result = "Default Environment";
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                // Id 5, the default gallery base id, shows only its name. Other spheres show
                // "geoLocation: name".
                if (sphere.sphereID == 5)
                    result = sphere.name; //--do not show the geo laocation, just show the sphere name for this gallery
                else
                    result = sphere.geoLocation + ": " + sphere.name;
            }
        }
        return result;
    }

    public static string GetRoamingImage(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.roamingImage;
            }
        }
        return "roamingdestinationbtn-reef.png";
    }

    public static bool GetAvailable(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.available;
            }
        }
        return false;
    }

    public static bool GetCurrentAvailable()
    {
        return GetAvailable(SphereManager.GetCurrentSphere());
    }
    
    public static bool GetOwned(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                // Returns false for ids missing from the catalogue, even if they appear in the
                // owned list.
                return UserManager.MyUser.OwnsSphere(sphere.sphereID);
            }
        }
        return false;
    }
    
    public static int GetTotalSpheresOwned()
    {
        // A null owned list counts as zero.
        return (UserManager.MyUser.OwnedSphereIds != null) ? UserManager.MyUser.OwnedSphereIds.Count : 0;
    }

    public static int GetFirstOwned(bool allowGallery)
    {
        if (UserManager.MyUser.OwnedSphereIds == null)
            return -1;
        foreach (int id in UserManager.MyUser.OwnedSphereIds)
            if (allowGallery || id != galleryBaseSphereID)
                return id;
        return -1;
    }

    public static int GetAnyValidSphere( bool not_gallery )
    {
        // Returns the first owned non-gallery sphere that has catalogue data and has not failed to
        // load, or -1 when there is none.
        if (UserManager.MyUser.OwnedSphereIds == null)
            return -1;
        foreach (int id in UserManager.MyUser.OwnedSphereIds)
        {
            if (id != galleryBaseSphereID)
            {
                SphereData sphere_data = GetData(id);
                if ((sphere_data != null) && !sphere_data.failedToLoad)
                {
                    return id;
                }
            }
        }
        return -1;
    }

    public static bool AreAllEnvOwned()
    {
        if (UserManager.MyUser.OwnedSphereIds == null)
            return false;
        // Compares counts only, so the result depends on the owned list holding no ids outside the
        // catalogue.
        return (sphereData.Count == UserManager.MyUser.OwnedSphereIds.Count);
    }

    public static void OverrideSpherePrice(int sphere_id, int price)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                sphere.price = price;
            }
        }
    }

    public static bool GetCurrentOwned()
    {
        return GetOwned(SphereManager.GetCurrentSphere());
    }

	public static void SetOwned(int sphere_id)
	{
        PelranoLog.Ben("SPHEREDATAMANGER - SET OWNED SPHERE = " + sphere_id);
        PelranoLog.Ben("SPHEREDATAMANGER - SET OWNED SPHERE = " + sphere_id);
        PelranoLog.Ben("SPHEREDATAMANGER - SET OWNED SPHERE = " + sphere_id);
		if (UserManager.MyUser.OwnedSphereIds == null || !UserManager.MyUser.OwnedSphereIds.Contains(sphere_id))
        {
            // Builds a new list from the old one plus the id, and assigns it back instead of
            // adding in place. A null list starts empty, and an id already owned leaves the list
            // unchanged.
            List<int> new_ids = (UserManager.MyUser.OwnedSphereIds == null) ? new List<int>() : new List<int>(UserManager.MyUser.OwnedSphereIds);
            new_ids.Add(sphere_id);
            UserManager.MyUser.OwnedSphereIds = new_ids;
		}
        // The travel buttons are updated whether or not the id was newly added.
        GUITravelWidget.UpdateTravelButtonArrayOnTravel(sphere_id);
	}

    public static string GetBundleURL( int sphere_id )
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.bundleURL;
            }
        }
        return null;
    }

    public static int GetStartingSetID(int sphere_id)
    {
        foreach (SphereData sphere in sphereData)
        {
            if (sphere.sphereID == sphere_id)
            {
                return sphere.startingSetID;
            }
        }
        return -1;
    }

    public static int GetCurrentStartingSetID()
    {
        return GetStartingSetID(SphereManager.GetCurrentSphere());
    }
    //--- code for population adjusting, simulate different machines easier ---
    public static void IncMaxPop( SphereData sphere_data )
    {
        sphere_data.curMaxPop++;
        UpdatePops(sphere_data);
        DebugDisplay.AddDebugText( "Incremented Sphere MAX POPULATION :: " + sphere_data.curMaxPop );
    }

    public static void DecMaxPop(SphereData sphere_data)
    {
        // Decrementing never goes below 1. Incrementing has no upper bound. Both recompute the
        // derived caps afterwards.
        sphere_data.curMaxPop--;
        if (sphere_data.curMaxPop < 1)
        {
            sphere_data.curMaxPop = 1;
        }
        UpdatePops(sphere_data);
        DebugDisplay.AddDebugText( "Decremented Sphere MAX POPULATION :: " + sphere_data.curMaxPop );
    }
    //--- 

    public static void UpdatePops(SphereData sphere_data)
    {
        // Worked example: curMaxPop 20 with nonNative 0.25 gives 5 non-native and 15 native. With
        // ownedNative 0.4 that is 6 native visitors, and ownedNonNative 0.5 gives 2, because the
        // int cast truncates 2.5.
        sphere_data.curMaxNonNativePop = (int)(sphere_data.nonNativePercentage * sphere_data.curMaxPop);
        sphere_data.curMaxNativePop = sphere_data.curMaxPop - sphere_data.curMaxNonNativePop;
        sphere_data.curMaxNativeVisitorsPop = (int)(sphere_data.ownedNativePercentage * sphere_data.curMaxNativePop);
        sphere_data.curMaxNonNativeVisitorsPop = (int)(sphere_data.ownedNonNativePercentage * sphere_data.curMaxNonNativePop);
        UpdateNativeVariantWeightCnts(sphere_data);
    }

    public static void UpdateTotalVariantWeight(SphereData sphere_data)
    {
        int cnt = 0;
        int total_weight = 0;
        foreach (ItemData item_data in DatabaseManager.itemData)
        {
            // Only critter items count toward the total. Items that must be purchased count only
            // in a TrueBlu sphere where the variant is owned.
            if ((item_data.sphereID == sphere_data.sphereID) && (item_data.type == ItemType.CRITTER))
            {
                bool calculate = true;
                if (item_data.mustPurchaseToSpawn)
                {
                    calculate = false;
                    if (sphere_data.isTrueBlu)
                    {
                        int owned_id = DatabaseManager.GetOwnedIDForVariantID(item_data.variantID);
                        if (owned_id > 0)
                        {
                            calculate = true;
                        }
                    }
                }
                if (calculate)
                {
                    cnt++;
                    total_weight += item_data.weight;
                }

            }
        }
        //---
        sphere_data.totalVariantWeight = total_weight;
    }

    public static void UpdateNativeVariantWeightCnts(SphereData sphere_data)
    {
        bool calculate_ratio = false;
        // The total is computed lazily. When it is rebuilt, every included item's percentage is
        // recomputed. Otherwise only items whose percentage is still at or below 0 are recomputed.
        if (sphere_data.totalVariantWeight <= 0)
        {
            UpdateTotalVariantWeight(sphere_data);
            calculate_ratio = true;
        }
        foreach (ItemData item_data in DatabaseManager.itemData)
        {
            if (item_data.sphereID == sphere_data.sphereID)
            {
                bool include = true;
                if (item_data.mustPurchaseToSpawn)
                {
                    include = false;
                    if (sphere_data.isTrueBlu)
                    {
                        int owned_id = DatabaseManager.GetOwnedIDForVariantID(item_data.variantID);
                        if (owned_id > 0)
                        {
                            include = true;
                        }
                    }
                }
                if (include)
                {
                    int cnt = item_data.weightSatisfiedCnt;
                    if (calculate_ratio || (item_data.percentage <= 0.0f))
                    {
                        item_data.percentage = (float)item_data.weight / (float)sphere_data.totalVariantWeight;
                    }
                    // Worked example: weight 30 of 120 gives 0.25. With 15 native spots, that is
                    // floor(3.75) = 3, and adding 1 gives 4.
                    item_data.weightSatisfiedCnt = Mathf.FloorToInt(item_data.percentage * sphere_data.curMaxNativePop);
                    item_data.weightSatisfiedCnt++; //--- want at least one always...

                    // If the required count went up, an item previously marked satisfied is marked
                    // unsatisfied again, so it can be spawned up to the new count.
                    if ((cnt < item_data.weightSatisfiedCnt) && item_data.weightWasSatisfied)
                    {
                        item_data.weightWasSatisfied = false;
                    }
                }

            }
        }
    }

    public static void UpdateSpheres ( ArrayList spheres )
    {
        foreach (Hashtable sphere in spheres)
        {
            int sphere_id = sphere["sphereid"].LoadAsInt();

            SphereData sphere_data = null;
            //---
            foreach (SphereData sp_data in sphereData)
            {
                if (sp_data.sphereID == sphere_id)
                {
                    sphere_data = sp_data;
                }
            }
            if (sphere_data == null)
            {
                sphere_data = new SphereData();
                sphereData.Add(sphere_data);
            }
            //---
            sphere_data.sphereID = sphere_id;
            sphere_data.name = (string)sphere["name"];
            sphere_data.geoLocation = (string)sphere["geolocation"];
            sphere_data.roamingImage = (string)sphere["roamingimage"];
            sphere_data.startingSetID = sphere["startingsetid"].LoadAsInt();

            sphere_data.imageURL = (string)sphere["image"];
            sphere_data.description = (string)sphere["description"];
            sphere_data.lowSpecMinPop = sphere["lowspecminpop"].LoadAsInt();
            sphere_data.lowSpecMaxPop = sphere["lowspecmaxpop"].LoadAsInt();
            sphere_data.medSpecMinPop = sphere["medspecminpop"].LoadAsInt();
            sphere_data.medSpecMaxPop = sphere["medspecmaxpop"].LoadAsInt();
            sphere_data.highSpecMinPop = sphere["highspecminpop"].LoadAsInt();
            sphere_data.highSpecMaxPop = sphere["highspecmaxpop"].LoadAsInt();
            sphere_data.geoLocPop = sphere["geolocpop"].LoadAsInt();
            float pop_temp = sphere["roamerpercentage"].LoadAsInt();
            // The server sends whole percentages, which become fractions here. For example, 25
            // becomes 0.25.
            sphere_data.nonNativePercentage = pop_temp / 100.0f;
            pop_temp = sphere["ownednativepercent"].LoadAsInt();
            sphere_data.ownedNativePercentage = pop_temp / 100.0f;
            pop_temp = sphere["ownednonnativepercent"].LoadAsInt();
            sphere_data.ownedNonNativePercentage = pop_temp / 100.0f;
            
            sphere_data.isTrueBlu = sphere["trueblu"].LoadAsBool();
            sphere_data.forSale = sphere["forsale"].LoadAsBool();
            sphere_data.comingSoon = sphere["comingsoon"].LoadAsBool();


            sphere_data.specMinPop = GetMinPop(sphere_data);
            sphere_data.specMaxPop = GetMaxPop(sphere_data);
            // The gallery base sphere starts at its tier maximum and every other sphere at its
            // tier minimum. UpdatePops must follow, because it reads curMaxPop and the percentages
            // set above.
            if (sphere_data.sphereID == galleryBaseSphereID)
            {
                sphere_data.curMaxPop = sphere_data.specMaxPop;
            }
            else
            {
                sphere_data.curMaxPop = sphere_data.specMinPop;
            }
            UpdatePops(sphere_data);

            sphere_data.price = sphere["price"].LoadAsInt();
            sphere_data.available = true;
            sphere_data.bundleURL = (string)sphere["bundleurl"];
            if (sphere_data.bundleURL != null)
            {
                // Removes every backslash, for example turning an escaped "\/" into "/".
                sphere_data.bundleURL = sphere_data.bundleURL.Replace("\\", string.Empty);
            }
        }
        //---
        GUITravelWidget.UpdateTravelButtonArray();
    }

    //---
    public static void UpdateAllSpheres( ArrayList spheres)
    {
        log.Trace("UPDATE ALL SPHERES");
        UpdateSpheres(spheres);
    }
    #endregion
}

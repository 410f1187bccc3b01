using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public delegate void OwnedMomentTriggeredDelegate(int user_id, int owned_id);

/// <summary>
/// Loads the spheres (habitats). A request sets startLoadingSphereID; the next Update loads that
/// sphere's bundle through NetworkManager, behind the travel camera when a sphere is already
/// shown. On arrival the level object is placed, the sim restarts empty, DynamicCritterManager and
/// the travel widget are told, and the newly owned critter the travel was for is queued. It also
/// starts the ownership moment of a newly owned critter that enters the sim.
/// </summary>
public class SphereManager : MonoBehaviour
{
    private static SphereManager singleton;

    private static Log log = Log.GetLog(typeof(SphereManager).FullName);

    public static OwnedMomentTriggeredDelegate ownedMomentTriggered;

    /// <summary>
    /// The sphere last asked for; Update loads it when it differs from the current one, or when
    /// a user gallery visit starts from inside a gallery (the same base sphere, another user).
    /// </summary>
    public static int startLoadingSphereID = -1;
    public static float travelFadeTime = 1.0f;

    /// <summary>
    /// Owned critters spawned in a sphere other than their own home, such as a newly owned critter
    /// shown where it was bought; DynamicCritterManager queues them again on each scene start.
    /// </summary>
    public static List<int> spawnOwnedIDs = new List<int>();
    /// <summary>
    /// The newly owned variant whose sphere is being loaded; it is spawned after the load, with a
    /// fade when postLoadSpawnFade is set.
    /// </summary>
    public static int postLoadSpawnVariantID = -1;
    public static bool postLoadSpawnFade = false;

    private static int currentSphere = -1;
    private static int loadingSphere = -1;
    private static int previousSphere = -1;
    private static GameObject sphereObject = null;

    /// <summary>
    /// Seconds the sim must have run in a new sphere before the waiting owned critter is queued,
    /// so DynamicCritterManager's scene start does not clear it.
    /// </summary>
    public float postLoadSpawnDelay = 3.0f;

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        TravelCameraMode.Singleton.TravelFinished += ReloadSphereRules;
        TravelCameraMode.Singleton.TravelFinished += EndGalleryVisitStart;
    }

    /// <summary>
    /// A trip to a user gallery has ended: its banner, which reads the start flag when the sphere
    /// image arrives, is gone, so the flag is cleared here rather than on arrival.
    /// </summary>
    private void EndGalleryVisitStart()
    {
        GUIStateManager.startVisitingUserGallery = false;
    }

    /// <summary>
    /// After a travel the new sphere's rule objects have started: the rules are reloaded and
    /// checked at once, so an arrival response runs before the later TravelFinished handlers.
    /// </summary>
    private void ReloadSphereRules()
    {
        WMRRManager.Instance.LoadInNewRules();
        WMRRManager.Instance.EvaluateAllOnce();
    }

    void Update()
    {
        if (loadingSphere == -1 && startLoadingSphereID > 0
            && (startLoadingSphereID != currentSphere || GUIStateManager.startVisitingUserGallery && !GUIStateManager.isVisitingUserGallery)
            && SphereDataManager.sphereData != null && SphereDataManager.IsSphereInList(startLoadingSphereID))
        {
            StartLoadingSphere(startLoadingSphereID);
        }
    }

    public static int GetCurrentSphere()
    {
        return currentSphere;
    }

    public static int GetLoadingSphere()
    {
        return loadingSphere;
    }

    public static int GetPreviousSphere()
    {
        return previousSphere;
    }

    public static bool IsLoadingSphere()
    {
        return loadingSphere != -1;
    }

    /// <summary>
    /// True while the sphere of another user's gallery visit loads.
    /// </summary>
    public static bool LoadingUserSphere()
    {
        return loadingSphere != -1 && GUIStateManager.startVisitingUserGallery;
    }

    public static void TravelToSphere(int sphere_id)
    {
        startLoadingSphereID = sphere_id;
    }

    /// <summary>
    /// Downloads a sphere's bundle into the cache without going there.
    /// </summary>
    public static void DownloadGround(int sphere_id)
    {
        if (SphereDataManager.GetMainAsset(sphere_id) != null)
        {
            return;
        }
        LoadBundle(sphere_id, false, singleton.GroundLoaded);
    }

    private void GroundLoaded(AssetBundle asset_bundle, object arg1, object arg2, object arg3)
    {
        int sphere_id = (int)arg1;
        if (asset_bundle == null)
        {
            SphereDataManager.MarkAsFailedToLoad(sphere_id);
            return;
        }
        SphereDataManager.UpdateBundle(sphere_id, asset_bundle);
    }

    private static void LoadBundle(int sphere_id, bool display_progress, LoadBundleReceivedFunc func)
    {
        string url = SphereDataManager.GetBundleURL(sphere_id);
        if (string.IsNullOrEmpty(url))
        {
            log.Error("Sphere " + sphere_id + " has no bundle url");
            func(null, sphere_id, null, null);
            return;
        }
        if (!url.StartsWith("http"))
        {
            url = NetworkManager.apiBaseAssetURL + url;
        }
        NetworkManager.Singleton.LoadBundle(url, 1, 1, display_progress, func, sphere_id, null, null);
    }

    /// <summary>
    /// Leaving a sphere: the travel camera takes over, the critters leave and the owned critters
    /// whose ownership moment is over stop being spawned here.
    /// </summary>
    private void StartLoadingSphere(int sphere_id)
    {
        log.Info("Loading sphere " + sphere_id);
        loadingSphere = sphere_id;
        if (currentSphere != -1)
        {
            CameraManager.SwitchToCamera(CameraType.TravelCamera, true);
            SimInstance.Instance.AllCrittersLeaveScene();
            spawnOwnedIDs.RemoveAll(IsOwnedMomentOver);
        }

        if (SphereDataManager.GetMainAsset(sphere_id) != null)
        {
            Arrive(sphere_id);
            return;
        }
        LoadBundle(sphere_id, true, SphereLoaded);
    }

    private static bool IsOwnedMomentOver(int owned_id)
    {
        OwnedItemData data = DatabaseManager.GetOwnedItemData(owned_id);
        return data == null || !data.newlyAquired;
    }

    private void SphereLoaded(AssetBundle asset_bundle, object arg1, object arg2, object arg3)
    {
        int sphere_id = (int)arg1;
        if (asset_bundle != null)
        {
            SphereDataManager.UpdateBundle(sphere_id, asset_bundle);
            Arrive(sphere_id);
            return;
        }

        // A failed sphere is left out from now on; the view stays in (or goes to) a valid one.
        log.Error("Sphere " + sphere_id + " failed to load");
        SphereDataManager.MarkAsFailedToLoad(sphere_id);
        loadingSphere = -1;
        startLoadingSphereID = (currentSphere != -1) ? currentSphere : SphereDataManager.GetAnyValidSphere(true);
        if (startLoadingSphereID == -1)
        {
            GameStateManager.FatalQuit("Could not load a habitat.");
        }
    }

    /// <summary>
    /// The new sphere is shown: its level object replaces the old one, and the sim, the critter
    /// population, the roamers, the travel widget and the GUI state start over for it.
    /// </summary>
    private void Arrive(int sphere_id)
    {
        if (sphereObject != null)
        {
            Destroy(sphereObject);
        }
        Object main_asset = SphereDataManager.GetMainAsset(sphere_id);
        sphereObject = (main_asset as GameObject != null) ? Instantiate(main_asset) as GameObject : null;

        bool traveled = currentSphere != -1;
        previousSphere = currentSphere;
        currentSphere = sphere_id;
        loadingSphere = -1;
        log.Info("Arrived in sphere " + sphere_id);

        SimInstance.Instance.ResetForNewSphere();
        WaldoManager.ClearWaldoLists(sphere_id);
        DynamicCritterManager.InitCurrentSphere(sphere_id);
        SphereDataManager.SetTraveledTo(sphere_id);
        CameraManager.RefreshCameraList();

        if (GUITravelWidget.singleton != null)
        {
            GUITravelWidget.UpdateTravelButtonArrayOnTravel(sphere_id);
        }
        if (traveled && (!GUIStateManager.startVisitingUserGallery || GUIVisitingSphere.singleton != null))
        {
            FeedEventEmitter.Singleton.TravelToHabitat(sphere_id);
        }
        if (GUIStateManager.startVisitingUserGallery)
        {
            GUIStateManager.isVisitingUserGallery = true;
        }
        if (GUIStateManager.isTravelingToComingSoonSphere)
        {
            GUIStateManager.isInComingSoonSphere = true;
        }

        // The first arrival ends the intro; a travel is ended by the travel camera.
        if (CameraManager.IsInIntroCamMode())
        {
            CameraManager.SwitchToCamera(CameraType.GraffitiCamera);
        }

        if (postLoadSpawnVariantID > 0)
        {
            StartCoroutine(SpawnWaitingOwnedCritters(postLoadSpawnVariantID, postLoadSpawnFade));
            postLoadSpawnVariantID = -1;
            postLoadSpawnFade = false;
        }
    }

    /// <summary>
    /// Once the new scene's first population is in, queues the owned critters of variant_id that
    /// wait in spawnOwnedIDs and are not in the sim yet.
    /// </summary>
    private IEnumerator SpawnWaitingOwnedCritters(int variant_id, bool fade)
    {
        int sphere_id = currentSphere;
        while (currentSphere == sphere_id && (CameraManager.IsInTravelCamera()
               || SimInstance.Instance.realTimeRunningSimInSphere < postLoadSpawnDelay
               || !DynamicCritterManager.DoesSceneHaveInitialCritters()))
        {
            yield return new WaitForSeconds(0.5f);
        }
        if (currentSphere != sphere_id)
        {
            yield break;
        }
        foreach (int owned_id in spawnOwnedIDs)
        {
            OwnedItemData data = DatabaseManager.GetOwnedItemData(owned_id);
            if (data != null && data.variantID == variant_id
                && SimInstance.Instance.GetOwnedCritterWithOwnedID(owned_id) == null
                && !DynamicCritterManager.IsOwnedItemInQueue(owned_id))
            {
                log.Info("Spawning owned critter " + owned_id + " after the sphere load");
                DynamicCritterManager.QueueUpCritter(variant_id, owned_id, 1, null, fade);
            }
        }
    }

    /// <summary>
    /// A newly owned critter of the user entered the sim: the intro camera flies to it and the
    /// server is told that its ownership moment happened.
    /// </summary>
    public static void StartOwnedMoment(CritterInfo critter, OwnedItemData owned)
    {
        owned.newlyAquired = false;
        CameraManager.currentTarget = critter.critterObject;
        CameraManager.SwitchToCamera(CameraType.IntroSwimmingCritterCamera, true);
        if (ownedMomentTriggered != null) ownedMomentTriggered(owned.userID, owned.ownedID);
    }
}

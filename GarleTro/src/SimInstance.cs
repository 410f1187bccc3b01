using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The live critter population of the current sphere. Critters are made from item objects and
/// swim freely inside the habitat (a heading and a speed); adds to the population go through a
/// pending list that spawns one critter a frame. Leaving critters swim out of the habitat and are
/// removed after exitTime. Entering and leaving are reported to DatabaseManager, roamers to
/// WaldoManager.
/// </summary>
public class SimInstance : MonoBehaviour
{
    private static SimInstance instance;
    public static SimInstance Instance { get { return instance; } }

    private static Log log = Log.GetLog(typeof(SimInstance).FullName);

    /// <summary>
    /// Set while every asset is loaded for verification; the dynamic population then only spawns
    /// what is already queued.
    /// </summary>
    public static bool isVerifyAssetMode = false;

    public List<CritterInfo> critters = new List<CritterInfo>();
    public int crittersInPopulation { get { return critters.Count; } }

    public float realTimeRunningSimInSphere = 0.0f;
    public float speedMult = 1.0f;

    /// <summary>
    /// Seconds a leaving critter swims before it is removed.
    /// </summary>
    public float exitTime = 6.0f;
    public float turnRate = 1.5f;
    public float minHeadingTime = 3.0f;
    public float maxHeadingTime = 8.0f;

    private List<CritterToAdd> addCritters = new List<CritterToAdd>();
    private int nextMasterIndex = 0;

    private Vector3 habitatCenter = new Vector3(0.0f, -220.0f, 0.0f);
    private float habitatRadius = 450.0f;

    void Awake()
    {
        instance = this;
        WaldoManager.InitWaldos();
    }

    void Update()
    {
        float dt = Time.deltaTime;

        if (addCritters.Count > 0 && !SwimFree.forceMe)
        {
            SpawnNextAddCritter();
        }

        if (!IsSimPaused())
        {
            realTimeRunningSimInSphere += dt;
            SimManager.realTimeRunningSim += dt;
            WaldoManager.UpdateWaldos(dt);
        }

        List<CritterInfo> gone = null;
        foreach (CritterInfo c in critters)
        {
            if (c.critterObject == null || c.preMarkedForRemove)
            {
                if (gone == null) gone = new List<CritterInfo>();
                gone.Add(c);
                continue;
            }
            if (!IsSimPaused())
            {
                SwimCritter(c, dt);
                if (c.generalSpeciesData.isExitingScene && c.generalSpeciesData.exitTimer >= exitTime)
                {
                    c.markedForRemove = true;
                }
            }
            if (c.markedForRemove)
            {
                if (gone == null) gone = new List<CritterInfo>();
                gone.Add(c);
            }
            else if (c.fishNameObject != null)
            {
                c.fishNameObject.UpdateForCritter(c);
            }
        }

        if (gone != null)
        {
            foreach (CritterInfo c in gone)
            {
                RemoveCritter(c);
            }
        }
    }

    /// <summary>
    /// Turns the critter toward its desired direction and moves it at its speed. A free critter
    /// picks a new heading toward a random point of the habitat when its heading timer runs out;
    /// a leaving one heads out from the habitat centre.
    /// </summary>
    private void SwimCritter(CritterInfo c, float dt)
    {
        GeneralSpeciesData species = c.generalSpeciesData;
        c.lifetime += dt;

        if (species.switchBehavior)
        {
            species.switchBehavior = false;
            species.myCurrentBehaviorType = SwimBehaviorType.SWIM_FREE;
            c.animBase.currentClip = null;
            c.generalMotionData.currentSpeed = c.swimFreeData.swimSpeed;
        }

        if (species.isExitingScene)
        {
            species.exitTimer += dt;
            if (species.exitTimer < 0.0f)
            {
                return;
            }
            c.swimFreeData.desiredDirection = c.critterTransform.position - habitatCenter;
        }
        else if (c.animBase.currentClip != null)
        {
            // A scripted animation holds the critter where it was placed.
            return;
        }
        else if (!AI.blockChecks)
        {
            c.swimFreeData.headingTimer -= dt;
            Vector3 fromCenter = c.critterTransform.position - habitatCenter;
            if (c.swimFreeData.headingTimer <= 0.0f || fromCenter.magnitude > habitatRadius)
            {
                Vector3 point = habitatCenter + Random.insideUnitSphere * habitatRadius * 0.8f;
                c.swimFreeData.desiredDirection = point - c.critterTransform.position;
                c.swimFreeData.headingTimer = Random.Range(minHeadingTime, maxHeadingTime);
            }
        }

        if (c.swimFreeData.desiredDirection.sqrMagnitude > 0.0001f)
        {
            c.critterTransform.forward = Vector3.RotateTowards(c.critterTransform.forward, c.swimFreeData.desiredDirection.normalized, turnRate * dt, 0.0f);
        }
        c.critterTransform.position += c.critterTransform.forward * (c.generalMotionData.currentSpeed * speedMult * dt);
    }

    private void SpawnNextAddCritter()
    {
        CritterToAdd entry = addCritters[0];
        Vector3 dir = Random.onUnitSphere;
        Vector3 pos = habitatCenter + dir * habitatRadius;
        CritterInfo c = CreateCritter(entry.critter, pos, Quaternion.identity, entry.variantID, entry.ownedID, entry.waldo);
        if (c != null)
        {
            c.critterTransform.forward = -dir;
        }
        entry.amount--;
        if (entry.amount <= 0)
        {
            addCritters.RemoveAt(0);
        }
    }

    /// <summary>
    /// Makes a critter GameObject from the item object and gives it the components the sim and the
    /// cameras read. The entry is reported to DatabaseManager before it is counted.
    /// </summary>
    private CritterInfo CreateCritter(Object prefab, Vector3 pos, Quaternion rot, int variantID, int ownedID, WaldoData waldo)
    {
        GameObject go = null;
        if (prefab as GameObject != null)
        {
            go = Instantiate(prefab, pos, rot) as GameObject;
        }
        if (go == null)
        {
            go = new GameObject();
            go.transform.position = pos;
            go.transform.rotation = rot;
        }
        go.name = "Critter " + variantID + (ownedID != -1 ? " owned " + ownedID : string.Empty);

        CritterInfo c = new CritterInfo();
        c.critterObject = go;
        c.critterTransform = go.transform;
        c.generalSpeciesData = GetOrAdd<GeneralSpeciesData>(go);
        c.generalMotionData = GetOrAdd<GeneralMotionData>(go);
        c.swimFreeData = GetOrAdd<SwimFreeData>(go);
        c.critterBendData = GetOrAdd<FishBendControllerData>(go);
        c.animBase = GetOrAdd<CritterAnimationBase>(go);
        c.critterLODData = GetOrAdd<LODModelData>(go);
        GetOrAdd<FishCameraConstants>(go);
        c.critterBoxCollider = go.GetComponent<BoxCollider>();
        c.critterItemData = go.GetComponent<PelranoItemData>();
        if (c.critterBoxCollider != null)
        {
            c.generalMotionData.critterBoxColliderRadius = c.critterBoxCollider.size.magnitude * 0.5f;
        }
        // The collider a click on the critter hits; an item object without one gets a box of the critter's radius.
        c.critterCollider = go.GetComponentInChildren<Collider>();
        if (c.critterCollider == null)
        {
            BoxCollider box = go.AddComponent<BoxCollider>();
            box.size = Vector3.one * c.generalMotionData.critterBoxColliderRadius;
            c.critterCollider = box;
        }

        c.itemData = DatabaseManager.GetItemDataForVariant(variantID);
        if (c.itemData != null)
        {
            c.generalSpeciesData.mySize = c.itemData.speciesSize;
        }
        c.dbItemID = DatabaseManager.GetItemID(variantID);
        c.dbVariantID = variantID;
        c.dbOwnedID = ownedID;
        c.waldoData = waldo;
        c.masterIndex = nextMasterIndex++;
        if (waldo != null)
        {
            waldo.masterIndex = c.masterIndex;
        }
        c.generalMotionData.currentSpeed = c.swimFreeData.swimSpeed;
        c.swimFreeData.desiredDirection = c.critterTransform.forward;
        c.swimFreeData.headingTimer = Random.Range(minHeadingTime, maxHeadingTime);

        OwnedItemData owned = (ownedID != -1) ? DatabaseManager.GetOwnedItemData(ownedID) : null;
        if (ownedID != -1 && GUIGraffitiManager.Singleton != null)
        {
            string critter_name = (owned != null) ? owned.name : null;
            bool other_users = owned == null || owned.userID != UserManager.MyUser.userID;
            c.hasName = critter_name != null;
            c.fishNameObject = new OwnedFishNameObject(c, critter_name, other_users);
        }

        log.Trace("Critter " + c.masterIndex + " of variant " + variantID + " entered");
        DatabaseManager.ItemEnteredScene(c);
        critters.Add(c);

        if (owned != null && owned.newlyAquired && owned.userID == UserManager.MyUser.userID && DatabaseManager.IsOwnershipMomentActiveRaw())
        {
            SphereManager.StartOwnedMoment(c, owned);
        }
        return c;
    }

    private static T GetOrAdd<T>(GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        return comp;
    }

    /// <summary>
    /// Takes the critter out of the population at once, then tells DatabaseManager, so a count of 0
    /// there means the variant is gone.
    /// </summary>
    private void RemoveCritter(CritterInfo c)
    {
        if (!critters.Remove(c))
        {
            return;
        }
        c.markedForRemove = true;
        if (c.fishNameObject != null)
        {
            Destroy(c.fishNameObject.critterNameObject);
            Destroy(c.fishNameObject.critterNameLabel);
            Destroy(c.fishNameObject.critterOwnedDot);
        }
        if (c.critterObject != null)
        {
            Destroy(c.critterObject);
        }
        if (c.waldoData != null)
        {
            WaldoManager.RemoveWaldo(c.masterIndex);
        }
        DatabaseManager.ItemExitedScene(c.dbOwnedID, c.dbVariantID);
    }

    /// <summary>
    /// Empties the population and the pending adds and restarts the in-sphere clock; the habitat
    /// volume comes from the level's LevelCameraData when there is one.
    /// </summary>
    public void ResetForNewSphere()
    {
        addCritters.Clear();
        foreach (CritterInfo c in critters.ToArray())
        {
            RemoveCritter(c);
        }
        realTimeRunningSimInSphere = 0.0f;
        speedMult = 1.0f;
        LevelCameraData level = FindObjectOfType(typeof(LevelCameraData)) as LevelCameraData;
        if (level != null)
        {
            habitatCenter = level.followCamSphereCenter;
            habitatRadius = level.followCamSphereDistance;
        }
    }

    public bool IsSimPaused()
    {
        return SphereManager.IsLoadingSphere();
    }

    // ---- adding ----

    /// <summary>
    /// Adds one critter right away at the given pose, as a migrator.
    /// </summary>
    public CritterInfo AddCritterAtLocation(Object prefab, Vector3 pos, Quaternion rot, int variantID)
    {
        CritterInfo c = CreateCritter(prefab, pos, rot, variantID, -1, null);
        c.migrator = true;
        return c;
    }

    public void AddCritterFromSnapshot(Object prefab, int variantID, Vector3 pos, Quaternion rot)
    {
        CreateCritter(prefab, pos, rot, variantID, -1, null);
    }

    /// <summary>
    /// Puts count critters on the pending add list; they swim in from the habitat's edge one a
    /// frame.
    /// </summary>
    public void AddCrittersToPopulation(Object prefab, int count, int variantID, int ownedID = -1, WaldoData waldoData = null)
    {
        if (count <= 0)
        {
            return;
        }
        CritterToAdd entry = new CritterToAdd();
        entry.critter = prefab;
        entry.amount = count;
        entry.variantID = variantID;
        entry.ownedID = ownedID;
        entry.waldo = waldoData;
        addCritters.Add(entry);
    }

    public bool AddCrittersIsActive()
    {
        return addCritters.Count > 0;
    }

    public int GetNumAddCritters()
    {
        int num = 0;
        foreach (CritterToAdd entry in addCritters)
        {
            num += entry.amount;
        }
        return num;
    }

    public int GetNumNonWaldosInAddCritters()
    {
        int num = 0;
        foreach (CritterToAdd entry in addCritters)
        {
            if (entry.waldo == null) num += entry.amount;
        }
        return num;
    }

    public bool IsOwnedItemInAddCritters(int ownedID)
    {
        foreach (CritterToAdd entry in addCritters)
        {
            if (entry.ownedID == ownedID) return true;
        }
        return false;
    }

    // ---- leaving ----

    /// <summary>
    /// Starts the critter swimming out of the habitat. param is its roam destination. A critter
    /// already leaving keeps its timer.
    /// </summary>
    public void LeaveScene(CritterInfo critter, bool forced, int param = -1)
    {
        if (critter == null || critter.generalSpeciesData == null || critter.generalSpeciesData.isExitingScene)
        {
            return;
        }
        critter.roamDest = param;
        critter.generalSpeciesData.isExitingScene = true;
        critter.generalSpeciesData.exitTimer = 0.0f;
        critter.animBase.currentClip = null;
    }

    /// <summary>
    /// Sends out the critter of the category (owned or system, never roamers or migrators) that has
    /// lived longest, if it has lived at least minLifeTime; it starts leaving after leaveDelay
    /// seconds. The critter the camera follows is kept.
    /// </summary>
    public CritterInfo ForceAnOldCritterToLeave(bool owned, bool system, float leaveDelay, float minLifeTime)
    {
        CritterInfo oldest = null;
        foreach (CritterInfo c in critters)
        {
            if (c.generalSpeciesData.isExitingScene || c.migrator || c.waldoData != null || c.lifetime < minLifeTime)
                continue;
            if (c.critterObject == CameraManager.currentTarget)
                continue;
            bool is_owned = c.dbOwnedID != -1;
            if ((is_owned && !owned) || (!is_owned && !system))
                continue;
            if (oldest == null || c.lifetime > oldest.lifetime)
                oldest = c;
        }
        if (oldest != null)
        {
            LeaveScene(oldest, true);
            oldest.generalSpeciesData.exitTimer = -leaveDelay;
        }
        return oldest;
    }

    public void AllCrittersLeaveScene()
    {
        addCritters.Clear();
        foreach (CritterInfo c in critters)
        {
            LeaveScene(c, true);
        }
    }

    /// <summary>
    /// Release critters that belong to a different user: every owned critter that is not a roamer
    /// leaves.
    /// </summary>
    public void ForceAllLocallyOwnedCrittersToLeave()
    {
        foreach (CritterInfo c in critters)
        {
            if (c.dbOwnedID != -1 && c.waldoData == null)
            {
                LeaveScene(c, true);
            }
        }
    }

    /// <summary>
    /// Removes the leaving critters at once; used when the view cuts away.
    /// </summary>
    public void ForceExitingCrittersOut()
    {
        foreach (CritterInfo c in critters)
        {
            if (c.generalSpeciesData.isExitingScene)
            {
                c.markedForRemove = true;
            }
        }
    }

    public void RemoveAllMigratorsFromSim()
    {
        foreach (CritterInfo c in critters.ToArray())
        {
            if (c.migrator)
            {
                RemoveCritter(c);
            }
        }
    }

    // ---- counts and look-ups ----

    public int GetNumCrittersExitingSceneInPopulation()
    {
        int num = 0;
        foreach (CritterInfo c in critters)
        {
            if (c.generalSpeciesData.isExitingScene) num++;
        }
        return num;
    }

    public int GetNumCrittersOfVariantInPopulation(int variantID)
    {
        int num = 0;
        foreach (CritterInfo c in critters)
        {
            if (c.dbVariantID == variantID) num++;
        }
        return num;
    }

    /// <summary>
    /// Critters whose home sphere is not the current one.
    /// </summary>
    public int GetNumNonNativeInSphere()
    {
        int num = 0;
        int sphere = SphereManager.GetCurrentSphere();
        foreach (CritterInfo c in critters)
        {
            if (DatabaseManager.GetSphereIDForVariantID(c.dbVariantID) != sphere) num++;
        }
        return num;
    }

    public int GetNumUnownedCrittersInPopulation()
    {
        int num = 0;
        foreach (CritterInfo c in critters)
        {
            if (c.dbOwnedID == -1) num++;
        }
        return num;
    }

    /// <summary>
    /// Fills counts with variant id to the number of critters of that variant.
    /// </summary>
    public void GetVariantCountsInScene(Hashtable counts)
    {
        foreach (CritterInfo c in critters)
        {
            if (counts.ContainsKey(c.dbVariantID))
                counts[c.dbVariantID] = (int)counts[c.dbVariantID] + 1;
            else
                counts[c.dbVariantID] = 1;
        }
    }

    public CritterInfo GetCritterInfoForObject(GameObject go)
    {
        if (go == null) return null;
        return critters.Find(c => c.critterObject == go);
    }

    public CritterInfo GetCritterInfoFromIndex(int masterIndex)
    {
        return critters.Find(c => c.masterIndex == masterIndex);
    }

    public CritterInfo GetCritterWithVariantId(int variantID)
    {
        return critters.Find(c => c.dbVariantID == variantID);
    }

    public CritterInfo GetOwnedCritterWithOwnedID(int ownedID)
    {
        return critters.Find(c => c.dbOwnedID == ownedID);
    }
}

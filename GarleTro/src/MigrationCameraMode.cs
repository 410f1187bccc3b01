/*
 * Runs a timed cinematic camera mode. On start it places the camera at a fixed intro pose and
 * spawns a grid-shaped school of one creature variant, polling for the asset if it isn't loaded
 * yet. The creature at the middle grid cell becomes the lead. Each frame the camera eases toward
 * an offset from the lead along one of three route directions, fading and cutting to the next
 * route every five seconds, then parks beside the lead and slowly turns away. A separate drift
 * target is re-picked at random intervals. After minTravelTime seconds a final fade hands control
 * to the graffiti camera through ArrivalFadeFinished.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MigrationCameraMode : BaseCameraMode
{
    /// <summary>
    /// Set in Awake and read by the static GetTargetObject, so the most recently awakened instance
    /// is the one reported.
    /// </summary>
    private static MigrationCameraMode singleton;

    private GameObject target;
    /// <summary>
    /// Camera start position, origin of the spawn grid, and the height ceiling that
    /// UpdateCameraMode enforces every frame.
    /// </summary>
    [SerializeField] private Vector3 introLocation = new Vector3(0.0f, -250.0f, -20000.0f);
    [SerializeField] private Vector3 introRotationEuler = new Vector3(0.0f, 90, 0.0f);
    /// <summary>
    /// Seconds after StartCameraMode before the final fade to black begins.
    /// </summary>
    [SerializeField] private float minTravelTime = 20.0f;
    /// <summary>
    /// Overwritten with SphereManager.travelFadeTime in StartCameraMode, so the serialized value
    /// only matters before the first start.
    /// </summary>
    [SerializeField] private float fadeTime = 0.5f;
    /// <summary>
    /// Countdown to the next drift target. CalculateDriftPositions zeroes it, so the first update
    /// picks a target immediately.
    /// </summary>
    [SerializeField] private float timeToSwitchLocation = 5.0f;
    public float smoothTimeMin = 2.0f;
    public float smoothTimeMax = 15.0f;
    public float smoothTimeRawBias = 5.0f;
    public float smoothTimePower = 1.5f;
    /// <summary>
    /// Min, max, bias and power are passed to RandomExt.FloatWithBiasPower to pick each new drift
    /// countdown.
    /// </summary>
    public float switchLocationTimeMin = 2.0f;
    public float switchLocationTimeMax = 10.0f;
    public float switchLocationTimeRawBias = 4.0f;
    public float switchLocationTimePower = 1.5f;
    /// <summary>
    /// Compared against UnityEngine.Random.value in [0,1]. At the default 1.0 the fixed drift
    /// points are picked on essentially every switch.
    /// </summary>
    public float useDriftLocationRatio = 1.0f;
    /// <summary>
    /// Half-widths of the random offset along camRight and camUp around ogPosition.
    /// </summary>
    public float xRandomBounds = 200.0f;
    public float yRandomBounds = 200.0f;
    /// <summary>
    /// Speed cap for the drift SmoothDamp toward desiredLocation.
    /// </summary>
    public float speedMax = 60.0f;
    private OwnedFishNameObject nameObject;
    private GameObject introGodRayObject;
    private float travelTime;
    private bool fadeTriggered;

    private static GameObject introOcean = null;

    /// <summary>
    /// Set from the creature's box collider size during spawning, and last assigned the box height.
    /// Scales the route offset (6x), the final park distance (7x) and the fog distance (20x).
    /// </summary>
    private float spaceDistance;

    Vector3[] driftLocations = null;
    /// <summary>
    /// Builds three points 100 units right, up and left of the current position along world axes.
    /// Pass true the first time so the array exists before it is filled.
    /// </summary>
    void CalculateDriftPositions(bool init_me)
    {
        if (init_me)
            driftLocations = new Vector3[3];

        driftLocations[0] = Vector3.right * 100 + transform.position;
        driftLocations[1] = Vector3.up * 100 + transform.position;
        driftLocations[2] = Vector3.left * 100 + transform.position;

        timeToSwitchLocation = 0.0f;
    }

    /// <summary>
    /// Must be set before the mode starts. It selects the asset to load and is passed through to
    /// AddCritterAtLocation.
    /// </summary>
    static int varientIDToLoad;
    public static void SetVarientIDToLoad(int varientID)
    {
        varientIDToLoad = varientID;
    }

    void Awake()
    {
        singleton = this;
        cameraType = CameraType.MigrationCamera;
        myTransform = transform;
        cameraName = "Migration Camera";
        target = null;
        // GameObject.Find returns null when no object has that name. Its renderer is enabled on
        // start and disabled in ArrivalFadeFinished.
        introOcean = GameObject.Find("ocean_intro");
    }

    /// <summary>
    /// Returns null whenever the mode is inactive.
    /// </summary>
    public static GameObject GetTargetObject()
    {
        if (singleton.modeActive)
            return singleton.target;

        return null;
    }

    /// <summary>
    /// The lead creature chosen in SpawnCritters. UpdateCameraMode reads its live transform every
    /// frame, and holds the route until a deferred spawn has chosen it.
    /// </summary>
    CritterInfo currentFollowCritterInfo = null;

    int cameraRouteIndex = 0;

    /// <summary>
    /// Unit direction offsets from the lead, rebuilt on every StartCameraMode.
    /// </summary>
    List<Vector3> cameraRoutes = new List<Vector3>();

    /// <summary>
    /// The inited guard makes this run once. It seeds the drift state from the intro pose rather
    /// than from wherever the camera was.
    /// </summary>
    public override void InitCameraMode()
    {
        if (inited)
            return;

        base.InitCameraMode();
        fadeTriggered = false;
        myTransform.position = introLocation;
        myTransform.rotation = Quaternion.Euler(introRotationEuler);
        desiredLocation = myTransform.position;
        CalculateDriftPositions(true);
        // Captured once here. Random drift targets are always measured from this origin and these
        // axes.
        ogPosition = myTransform.position;
        camRight = myTransform.right;
        camUp = myTransform.up;
        currentVelocity = Vector3.zero;
    }

    Vector3 rotationSpeed = Vector3.zero;

    /// <summary>
    /// Polls every half second for as long as the lookup returns null, then spawns with the loaded
    /// object.
    /// </summary>
    IEnumerator AddCrittersToSpawnToMigrationCameraArea()
    {
        Object critterToAdd = null;
        while(critterToAdd == null)
        {
            critterToAdd = DatabaseManager.GetOrLoadItemObject(varientIDToLoad);
            yield return new WaitForSeconds(0.5f);
        }

        SpawnCritters(critterToAdd);
        GlobalOceanShaderAdjust.SetDist(20 * spaceDistance);
    }

    /// <summary>
    /// Example: a box of size (10,5,20) gives spacings 42, 14 and 56. The counts are then
    /// 3500/42≈83.3, 3000/14≈214.3 and 3500/56=62.5. X is clamped to 62.5*0.95≈59.4 and Y to
    /// 62.5*0.75≈46.9, before the loop below reduces the total.
    /// </summary>
    void SpawnCritters(Object critterToAdd)
    {
        GameObject collisionBox = null;
        if ((critterToAdd as GameObject).transform.FindChild("boxCollider"))
        {
            collisionBox = (critterToAdd as GameObject).transform.FindChild("boxCollider").gameObject;
        }
        // Checked after boxCollider, so boxCollision wins when a prefab has both children.
        if ((critterToAdd as GameObject).transform.FindChild("boxCollision"))
        {
            collisionBox = (critterToAdd as GameObject).transform.FindChild("boxCollision").gameObject;
        }
        Vector3 boxSize = collisionBox.GetComponent<BoxCollider>().size;

        float critterSizeX = boxSize.x;
        float critterSizeY = boxSize.y;
        float critterSizeZ = boxSize.z;

        // stay away from others.
        float criterSpaceRatio = 2.8f;

        float random_space_some = 1.5f;

        float spaceOutX = critterSizeX * criterSpaceRatio * random_space_some;
        float spaceOutY = critterSizeY * criterSpaceRatio;
        float spaceOutZ = critterSizeZ * criterSpaceRatio;

        float sizeOfSiteX = 3500.0f;
        float sizeOfSiteY = 3000.0f;
        float sizeOfSiteZ = 3500.0f;

        spaceDistance = critterSizeX;

        // Fits the spacing into a fixed 3500 x 3000 x 3500 site.
        float critterCountX = sizeOfSiteX / spaceOutX;
        float critterCountY = sizeOfSiteY / spaceOutY;
        float critterCountZ = sizeOfSiteZ / spaceOutZ;

        float critterXRatio = 0.95f;
        float critterYRatio = 0.75f;

        // X and Y counts are capped relative to the Z count, not the site size.
        float max_critter = critterCountZ * critterXRatio;
        if (critterCountX > max_critter)
            critterCountX = max_critter;

        float max_critter2 = critterCountZ * critterYRatio;
        if (critterCountY > max_critter2)
            critterCountY = max_critter2;

        int critterXRun = (int)critterCountX;
        int critterYRun = (int)critterCountY;
        int critterZRun = (int)critterCountZ;
        int totalRun = critterXRun * critterYRun * critterZRun;
        // Each pass scales Z and X by 0.95 and resets Y to 0.75 of Z. Because all three shrink,
        // the truncated product eventually drops to 140 or below.
        while (totalRun > 140)
        {
            critterCountZ *= 0.95f;
            critterCountX *= critterXRatio;
            critterCountY = critterCountZ * critterYRatio;
            totalRun = (int)critterCountX * (int)critterCountY * (int)critterCountZ;
        }
        critterXRun = (int)critterCountX;
        critterYRun = (int)critterCountY;
        critterZRun = (int)critterCountZ;

        // Uses the run counts, with integer division, as distances rather than the spacing values.
        Vector3 followCritterLocation = Vector3.forward * (critterXRun / 2);
        Vector3 followCritterLocationY = Vector3.up * (critterYRun / 2);
        Vector3 allCritterStartLocation = introLocation + followCritterLocation + followCritterLocationY;
        // Keeps the grid start at least one box height below y = 0.
        if (allCritterStartLocation.y > -critterSizeY) // don't spawn above the water surface.
            allCritterStartLocation.y = -critterSizeY;
        allCritterStartLocation += new Vector3(50, 0.0f, 0.0f);
        allCritterStartLocation += Vector3.back * (spaceOutX * 0.5f);
        allCritterStartLocation += Vector3.right * (spaceOutZ * 0.5f);
        allCritterStartLocation += Vector3.down * (spaceOutY * 0.5f);

        bool startedFollow = false;
        // Integer-division middle indices. The creature spawned at exactly these indices becomes
        // the lead.
        int foundMyX = (int)(critterXRun / 2);
        int foundMyY = (int)(critterYRun / 2);
        int foundMyZ = (int)(critterZRun / 2);
        spaceDistance = critterSizeY;
        // Axes are remapped: xx steps backward by spaceOutX, yy steps right by spaceOutZ, and zz
        // steps down by spaceOutY.
        for (int xx = 0; xx < critterXRun; xx++)
            for (int yy = 0; yy < critterYRun; yy++)
                for (int zz = 0; zz < critterZRun; zz++)
                {
                    // Jitters each creature by up to one box extent per axis.
                    Vector3 randomize = RandomExt.VectorRange(critterSizeZ, critterSizeY, critterSizeX);
                    Vector3 spawnVector = allCritterStartLocation;
                    spawnVector += Vector3.back * (spaceOutX * xx);
                    spawnVector += Vector3.right * (spaceOutZ * yy);
                    spawnVector += Vector3.down * (spaceOutY * zz);
                    spawnVector += randomize;

                    // Adds up to ±7 degrees of pitch and ±15 of yaw on top of the camera's
                    // rotation, so the school roughly faces the camera's heading.
                    Vector3 randomRotation = new Vector3(UnityEngine.Random.Range(-7.0f, 7.0f), UnityEngine.Random.Range(-15.0f, 15.0f), 0.0f);
                    Vector3 randomRotationVar = transform.rotation.eulerAngles + randomRotation;
                    Quaternion angle = Quaternion.Euler(randomRotationVar);

                    CritterInfo critterInfo = SimInstance.Instance.AddCritterAtLocation(critterToAdd, spawnVector, angle, varientIDToLoad);
                    if (foundMyX == xx && foundMyY == yy && foundMyZ == zz)
                    {
                        currentFollowCritterInfo = critterInfo;
                        target = critterInfo.critterObject;
                        // A position snapshot. The route target stays fixed until the next cut
                        // refreshes it.
                        initialFollowCritterPosition = currentFollowCritterInfo.critterTransform.position;
                    }

                    if (!startedFollow)
                    {
                        startedFollow = true;
                    }
                }
    }

    void StartCrittersSpawned()
    {

    }

    void UpdateCrittersSpawned()
    {
    }

    /// <summary>
    /// When spawning runs synchronously here, spaceDistance is already set before SetDist, so the
    /// fog distance is twenty times the creature's box height. A deferred spawn sets it again.
    /// </summary>
    public override void StartCameraMode()
    {
        stopCameraMoving = false;
        accuTime = 0.0f;
        cameraRouteIndex = 0;
        cameraRoutes.Clear();
        // Three cut directions visited in order, with the camera sitting 6*spaceDistance along
        // each from the lead.
        cameraRoutes.Add(new Vector3(-1, 1, -1).normalized);
        cameraRoutes.Add(new Vector3(-1, -1, 1).normalized);
        cameraRoutes.Add(new Vector3(-1, 0, 0).normalized);
        AudioManager.SetupVolumeDropScale(0.1f, 16.0f);
        AudioManager.PlayInGameAudio(SoundFXID.Migration);

        myTransform.position = introLocation;
        myTransform.rotation = Quaternion.Euler(introRotationEuler);
        CameraManager.UpdateCurrentCameraTransform();
        fadeTriggered = false;
        travelTime = 0.0f;
        currentFollowCritterInfo = null;
        target = null;

        Object critterToAdd = DatabaseManager.GetOrLoadItemObject(varientIDToLoad);
        if (critterToAdd == null)
        {
            StartCoroutine(AddCrittersToSpawnToMigrationCameraArea());
        }
        else
        {
            SpawnCritters(critterToAdd);
        }

        introOcean.renderer.enabled = true;

        GlobalOceanShaderAdjust.ResetToOG();
        GlobalOceanShaderAdjust.SetDist(20 * spaceDistance);

        fadeTime = SphereManager.travelFadeTime;
        GUIMasterManager.StartCameraFadeFromBlack(fadeTime, null, null);
    }

    /// <summary>
    /// Called when the final fade completes. It hides the intro ocean, switches to the graffiti
    /// camera and resets names. It fades back in unless a sphere for a newly acquired critter is
    /// loading.
    /// </summary>
    private void ArrivalFadeFinished(object arg)
    {
        introOcean.renderer.enabled = false;

        CameraManager.SwitchToCamera(CameraType.GraffitiCamera);
        SimManager.ResetCritterNames(false);
        if(!DynamicCritterManager.IsLoadingSphereForNewlyAquiredCritter())
        {
            GUIMasterManager.StartCameraFadeFromBlack(SphereManager.travelFadeTime, null, null);
        }

        // Only cinematic events stop the event stream and may queue the connect prompt or mark the
        // migration as shared.
        if (EventStreamManager.isCinematic)
        {
            EventStreamManager.StopCinematicEvent();
            GUIGraffitiManager.StopMigrationFrame();
            if (!UserManager.MyUser.FacebookConnected)
            {
                GUIGraffitiManager.DelayFacebookConnectPanelSetup(ConnectPromptType.GlobalMigration, 3.0f, -1, "Connect to Facebook to tell your friends about this awesome migration!");
            }
            else if (UserManager.MyUser.FacebookConnected && !GUIGraffitiManager.HasUserSharedGlobalMigration())
            {
                GUIGraffitiManager.UserSharedGlobalMigration();
            }
        }
    }

    float accuTime = 0.0f;
    bool stopCameraMoving = false;

    /// <summary>
    /// Removes every migrator from the sim and restores the level's fog settings.
    /// </summary>
    public override void EndCameraMode()
    {
        SimInstance.Instance.RemoveAllMigratorsFromSim();

        GlobalOceanShaderAdjust.ResetToLevel();
    }

    Vector3 desiredLocation;
    Vector3 ogPosition;

    Vector3 camRight;
    Vector3 camUp;
    Vector3 currentVelocity;

    Vector3 initialFollowCritterPosition;

    public override void UpdateCameraMode()
    {
        float delta = Time.deltaTime;

        runCollision = CameraCollisionType.None;
        travelTime += delta;
        // fadeTriggered makes the final fade start only once per run.
        if (!fadeTriggered && travelTime > minTravelTime)
        {
            fadeTriggered = true;
            GUIMasterManager.StartCameraFadeToBlack(fadeTime, ArrivalFadeFinished, null);
        }
        // never let the camera rise above the intro depth
        if (myTransform.position.y > introLocation.y)
            myTransform.position = new Vector3(myTransform.position.x, introLocation.y, myTransform.position.z);
        
        accuTime += delta;

        if(!stopCameraMoving && currentFollowCritterInfo != null)
        {
            // Example: with spaceDistance 5, the target is 30 units from the snapshot along the
            // current route direction.
            myTransform.position = Vector3.Lerp(myTransform.position, initialFollowCritterPosition + cameraRoutes[cameraRouteIndex] * 6 * spaceDistance, Time.deltaTime * 5.0f);
            myTransform.position = Vector3.SmoothDamp(myTransform.position, initialFollowCritterPosition + cameraRoutes[cameraRouteIndex] * 6 * spaceDistance, ref followSpeed, 2);

            // Aims toward the lead's live position, not the snapshot, so the view follows the
            // swimming creature.
            myTransform.forward = Vector3.SmoothDamp(myTransform.forward, (currentFollowCritterInfo.critterTransform.position - myTransform.position).normalized, ref followRotationSpeed, 3.5f);
            // Between 4.5 and 5.0 seconds a short fade out is requested, and FadeFinished fades
            // back in. Past 5.0 the camera cuts to the next route.
            if (accuTime > 4.5f)
            {
                // transition at this point.
                GUIMasterManager.StartCameraFadeToBlack(0.7f, FadeFinished, null);

                if (accuTime > 5.0f)
                {
                    cameraRouteIndex++;
                    if (cameraRouteIndex >= cameraRoutes.Count)
                    {
                        // After the last route the camera parks 7*spaceDistance along the lead's
                        // right, and route motion stops for good.
                        myTransform.position = currentFollowCritterInfo.critterTransform.right * spaceDistance * 7 + currentFollowCritterInfo.critterTransform.position;
                        myTransform.forward = new Vector3(0.1f, 0, 1).normalized;
                        stopCameraMoving = true;
                    }
                    else
                    {
                        myTransform.position = currentFollowCritterInfo.critterTransform.position + cameraRoutes[cameraRouteIndex] * 6 * spaceDistance;
                        myTransform.forward = (currentFollowCritterInfo.critterTransform.position - myTransform.position).normalized;
                        initialFollowCritterPosition = currentFollowCritterInfo.critterTransform.position;
                    }

                    // Resetting the timer here starts the next segment's 4.5-second window.
                    accuTime = 0.0f;
                }
            }
        }
        else if(stopCameraMoving)
        {
            // Once parked, the camera only turns slowly toward this fixed world direction.
            Vector3 lookAwayForward = new Vector3(-1.0f, 0.0f, 0.5f);
            lookAwayForward = lookAwayForward.normalized;
            myTransform.forward = Vector3.SmoothDamp(myTransform.forward, lookAwayForward, ref rotationSpeed, 4.0f);
        }

        // Drift runs in both branches, so its SmoothDamp also moves the camera on top of the route
        // motion each frame.
        timeToSwitchLocation -= delta;
        if (timeToSwitchLocation <= 0.0f)
        {
            float finalChoice = UnityEngine.Random.value;
            if (driftLocations != null && driftLocations.Length > 0 && finalChoice < useDriftLocationRatio)
            {
                int chosen = UnityEngine.Random.Range(0, driftLocations.Length);
                desiredLocation = driftLocations[chosen];
            }
            else
            {
                float xRandom = RandomExt.FloatRange(-xRandomBounds, xRandomBounds);
                float yRandom = RandomExt.FloatRange(-yRandomBounds, yRandomBounds);
                desiredLocation = ogPosition + camUp * yRandom + camRight * xRandom;
            }
            timeToSwitchLocation = RandomExt.FloatWithBiasPower(switchLocationTimeMin, switchLocationTimeMax, switchLocationTimeRawBias, switchLocationTimePower);
        }
        // Uses a ten-second smooth time capped at speedMax, so drift stays a gentle background
        // pull.
        myTransform.position = Vector3.SmoothDamp(myTransform.position, desiredLocation, ref currentVelocity, 10.0f, speedMax);
    }

    /// <summary>
    /// Callback for each per-route fade, giving a half-second fade back in after the cut.
    /// </summary>
    private void FadeFinished(object arg)
    {
        GUIMasterManager.StartCameraFadeFromBlack(0.5f, null, null);
    }

    /// <summary>
    /// SmoothDamp velocities kept between frames. StartCameraMode doesn't reset them, so they carry
    /// over into later runs.
    /// </summary>
    Vector3 followRotationSpeed = Vector3.zero;
    Vector3 followSpeed = Vector3.zero;
}

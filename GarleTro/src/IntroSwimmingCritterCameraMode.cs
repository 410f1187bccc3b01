/*
 * Plays the fly-in toward a newly owned critter. On a target change it places the camera far out
 * on a flat heading 25° off the critter's forward. It then accelerates and slows in along that
 * line, starting the ownership panel halfway. After that it hands over to the rope-and-stick
 * follow logic. blockSwitch stays set until the 8 s timer switches to the follow-behind camera,
 * and WrapUp ends the ownership moment when the timer runs out or the mode ends early.
 */
using UnityEngine;

public class IntroSwimmingCritterCameraMode : BaseCameraMode
{
    private GameObject internalTarget = null;
    private CritterInfo internalCritter = null;
    private Transform internalTargetTransform = null;

    /// <summary>
    /// The start distance is the critter's desired distance times 7, clamped to 500–2000. A desired
    /// distance of 100 gives 700, 50 gives 500, and 400 gives 2000.
    /// </summary>
    private float startDistance = 0.0f;
    private float endDistance = 0.0f;
    private float startDistanceMultiplier = 7.0f;
    private float minDistance = 500.0f;
    private float maxDistance = 2000.0f;

    private float speed = 0.0f;
    private float startSpeed = 150.0f;
    private float maxSpeed = 1500.0f;
    private float speedAccel = 550.0f;
    private float speedDecel = 500.0f;

    private bool decelActive = false;

    /// <summary>
    /// Measured from the start point toward endDistance, so it reaches distanceToTravel when the
    /// camera arrives.
    /// </summary>
    private float distanceTraveled = 0.0f;
    private float distanceToTravel = 0.0f;

    private Vector3 startingDirection = new Vector3();

    private bool collectionPanelTriggered = false;
    /// <summary>
    /// Fraction of the flight after which the ownership panel opens.
    /// </summary>
    private float panelTriggerRatio = 0.5f;

    private bool followCamInit = false;

    /// <summary>
    /// Seconds for the whole reveal, counted across both the flight and the follow phase.
    /// </summary>
    private float introCamTime = 8.0f;
    private float introCamTimer = 0.0f;

    void Awake()
    {
        cameraType = CameraType.IntroSwimmingCritterCamera;
        myTransform = transform;
        cameraName = "Intro Swimming Critter Camera";
        internalTarget = null;
    }

    public override bool GetFollowsTargets()
    {
        return true;
    }
    
    public override void StartCameraMode()
    {
        internalTarget = null;
        // Held for the whole reveal; EndCameraMode and the timer path both clear it before WrapUp,
        // so WrapUp runs once.
        blockSwitch = true;
        introCamTimer = introCamTime;
        followCamInit = false;
        decelActive = false;
    }

    public override void EndCameraMode()
    {
        // True only if the mode ends before the timer expires.
        if (blockSwitch)
        {
            blockSwitch = false;
            WrapUp();
        }
    }

    public override void UpdateCameraMode()
    {
        float dt = Time.deltaTime;
        runCollision = CameraCollisionType.None;

        // StartCameraMode clears internalTarget, so the first update always takes this setup
        // branch. Without a target or critter, the view returns to the first ordered camera.
        if (internalTarget != CameraManager.currentTarget)
        {
            internalTarget = CameraManager.currentTarget;

            if (internalTarget == null)
            {
                CameraManager.JumpToCameraOrder(0);
                return;
            }

            internalTargetTransform = internalTarget.transform;
            internalCritter = SimManager.GetCritterForCameraTarget();

            if (internalCritter == null)
            {
                CameraManager.JumpToCameraOrder(0);
                return;
            }

            distanceTraveled = 0.0f;
            FishCameraConstants fcc = internalTarget.GetComponent<FishCameraConstants>();

            endDistance = fcc.ropeAndStick_desiredDistance;
            startDistance = endDistance * startDistanceMultiplier;

            if (startDistance > maxDistance)
            {
                startDistance = maxDistance;
            }
            if (startDistance < minDistance)
            {
                startDistance = minDistance;
            }

            // For example, 700 − 100 gives 600 units of flight.
            distanceToTravel = startDistance - endDistance;

            // The heading is flattened to y = 0 so the flight is horizontal; Ray normalizes it.
            Vector3 startPos = MathfExt.YawVector (internalTargetTransform.forward, 25.0f * Mathf.Deg2Rad);

            Vector3 det_start_pos = internalTargetTransform.position + startPos * distanceToTravel;
            Vector3 direction = det_start_pos - internalTargetTransform.position;
            direction[1] = 0.0f;
            Ray ray = new Ray(internalTargetTransform.position, direction);
            startingDirection = ray.direction;

            // Sphere cast of radius 5 against layer bit 14. On a hit, the camera starts 20 units
            // short of it and the blocked part counts as already traveled.
            int player_layer = 1<<14;
            Ray start_ray = new Ray(internalTargetTransform.position, ray.direction);

            RaycastHit hit;
            if(Physics.SphereCast(start_ray, 5.0f, out hit, startDistance, player_layer))
            {
                float dist = startDistance - hit.distance;
                distanceTraveled += dist;

                myTransform.position = internalTargetTransform.position + (ray.direction * (hit.distance - 20.0f));
            }
            else
            {
                myTransform.position = internalTargetTransform.position + (ray.direction * startDistance);
            }

            Vector3 targetPos = internalTargetTransform.position;
            myTransform.LookAt(targetPos, Vector3.up);

            speed = startSpeed;
            decelActive = false;

            // Fades in over 1 s, ducks the audio and plays the purchased sound once per new
            // target.
            GUIMasterManager.StartCameraFadeFromBlack(1.0f);

            AudioManager.SetupVolumeDropScale(0.1f, 6.0f);
            AudioManager.PlayInGameAudio(SoundFXID.Purchased);
        }
        else
        {
            Vector3 targetPos = internalTargetTransform.position;

            // Travel is recomputed from the real distance so a shortened start is counted.
            if (distanceToTravel > distanceTraveled)
            {
                Vector3 vec = myTransform.position - internalTargetTransform.position;
                float distance = vec.magnitude;
                distanceTraveled = startDistance - distance;

                if (distanceToTravel > distanceTraveled)
                {
                    // Advances speed, distanceTraveled and the decel flag through ref.
                    MathfExt.AccelDampDelt(distanceToTravel, speedAccel, speedDecel, dt, maxSpeed, ref speed, ref distanceTraveled, ref decelActive);
                }

                float test_ratio = distanceTraveled / distanceToTravel;
                
                // The panel opens once per reveal; WrapUp re-arms the flag.
                if (test_ratio > panelTriggerRatio && !collectionPanelTriggered)
                {
                    collectionPanelTriggered = true;
                    GUIGraffitiManager.StartOwnershipMode(internalCritter.dbVariantID, internalCritter.dbOwnedID);
                }

                // The camera sits on the fixed heading at the remaining distance plus endDistance;
                // after 300 of 600 with end 100, it is 400 units out.
                Vector3 new_pos = internalTargetTransform.position + (startingDirection * (distanceToTravel - distanceTraveled + endDistance));
                myTransform.position = new_pos;
                myTransform.LookAt(targetPos, Vector3.up);
            }
            else
            {
                // DoNotInitPosition lets rope-and-stick start from the current pose instead of
                // jumping.
                if (!followCamInit)
                {
                    followCamInit = true;
                    RopeAndStickCameraMode.DoNotInitPosition(true);
                    CameraManager.UpdateCurrentCameraTransform();
                    RopeAndStickCameraMode.StaticStartCameraMode();
                }
                RopeAndStickCameraMode.StaticUpdateCameraMode();
                Transform t = RopeAndStickCameraMode.GetTransform();
                myTransform.position = t.position;
                myTransform.rotation = t.rotation;

            }

            introCamTimer -= dt;
            if (introCamTimer < 0.0f)
            {
                // blockSwitch is cleared before SwitchToTarget so the EndCameraMode this triggers
                // does not run WrapUp a second time.
                blockSwitch = false;
                RopeAndStickCameraMode.DoNotInitPosition(true);
                CameraManager.UpdateCurrentCameraTransform();
                CameraManager.SwitchToTarget(internalCritter.critterObject, CameraType.FollowBehindCamera);
                WrapUp();
            }
        }
    }

    /// <summary>
    /// Stops ownership mode and shows the post prompt keyed by whether this was a gift. It also
    /// clears the gift flag, completes the moment and fades in the critter's name.
    /// </summary>
    void WrapUp()
    {
        GUIGraffitiManager.StopOwnershipMode();
        if (GUIStateManager.isOwnershipMomentForAGift)
        {
            MessageManager.FacebookPostPromptGeneric("giftreceived", internalCritter.dbVariantID);
            GUIStateManager.isOwnershipMomentForAGift = false;
        }
        else
        {
            MessageManager.FacebookPostPromptGeneric("fishpurchased", internalCritter.dbVariantID);
        }
        DatabaseManager.OwnershipMomentComplete();
        collectionPanelTriggered = false;

        internalCritter.fishNameObject.StartFadeUp();
    }
}

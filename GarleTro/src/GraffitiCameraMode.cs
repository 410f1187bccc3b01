/*
 * Runs the automatic view director by wrapping one inner camera mode at a time and mirroring its
 * transform every frame. ModeSwitchToCamera ends the old inner mode and starts the new one. A
 * countdown, held full while the user is active, starts a fade to black. At black, FadeFinished
 * picks the next camera: the next ordered camera when the user asked, otherwise a random one. It
 * then fades back up, and FadeUpFinished clears the shared static fade flag. Once per start, long
 * idle time can also send the app to another owned sphere.
 */
using UnityEngine;
using System;

public class GraffitiCameraMode : BaseCameraMode
{
    /// <summary>
    /// Inner mode that actually moves the view; the getters, the update and the transform copy all
    /// defer to it once it is set.
    /// </summary>
    private BaseCameraMode passThroughCameraMode = null;
    /// <summary>
    /// Last seen CameraManager.currentTarget. A change away from a non-null value forces a switch
    /// to the follow-behind camera.
    /// </summary>
    private GameObject previousCritterTarget = null;
    /// <summary>
    /// Set only by GotoNextCamera so the fade back up uses the short input fade time; cleared when
    /// the fade-up ends.
    /// </summary>
    private bool inputCameraSwitch= false;
    /// <summary>
    /// Auto-travel is tried at most once; re-armed by StartCameraMode and whenever the intro
    /// critter camera is selected.
    /// </summary>
    private bool travelCheckDone = false;

    private bool resetCritterNames = false;

    /// <summary>
    /// Seconds left before an automatic fade to a new camera.
    /// </summary>
    private float timeLeftForCam = 0.0f;
    /// <summary>
    /// Compared with activeCameraIndex each update to detect that a switch happened since the last
    /// frame.
    /// </summary>
    private int previousActiveCameraIndex = -1;
    private int activeCameraIndex = -1;
    /// <summary>
    /// Order index of the most recent camera that has one, or -1 before any; the base for user
    /// cycling.
    /// </summary>
    private int lastOrderedCamera = -1;
    /// <summary>
    /// While true, ModeSwitchToCamera ignores requests and the countdown is held full.
    /// </summary>
    public static bool blockSwitches = false;
    private static Log log = Log.GetLog(typeof(GraffitiCameraMode).FullName);
    /// <summary>
    /// Seconds of no key, no mouse and running simulation in the sphere before auto-travel is
    /// tried.
    /// </summary>
    private float inSphereTime = 180.0f;

    /// <summary>
    /// Non-follow switches since the last follow camera; drives how often a follow view is chosen.
    /// </summary>
    private int modeSwitchesSinceFollow = 0;

    public float atCamMinTime = 10.0f;
    public float atCamMaxTime = 20.0f;
    public float atCamFollowMinTime = 10.0f;
    public float atCamFollowMaxTime = 15.0f;
    public float chooseFollowRatio = 0.25f;

    public int minSwitchesForFollow = 2;
    public int maxSwitchesThenFollow = 5;

    public int minSwitchesForRepeatView = 4;
    public float camFadeTime = 2.25f;
    public float initialCamFadeTime = 4.0f;
    private float inputCamFadeTime = 0.3f;

    /// <summary>
    /// True from the start of a fade to black until the fade back up ends; it pauses the countdown
    /// in UpdateCameraMode.
    /// </summary>
    private static bool fadeToNewCameraActive = false;
    public static bool FadeToNewCameraActive { get { return fadeToNewCameraActive; } }

    void Awake()
    {
        previousActiveCameraIndex = -1;
        activeCameraIndex = -1;
        cameraType = CameraType.GraffitiCamera;
        myTransform = transform;
        cameraName = "GraffitiCamera Camera";
        passThroughCameraMode = null;
        previousCritterTarget = null;
        resetCritterNames = false;
    }

    /// <summary>
    /// Fade-to-black callback; the argument is the from_gui bool passed to StartCameraFadeToBlack.
    /// For a user request, a follow view returns to the last ordered camera. With no ordered camera
    /// yet, it goes to order 0; otherwise it steps to the next order and wraps, so with 4 ordered
    /// cameras, 3 goes to 0.
    /// </summary>
    void FadeFinished(object from_gui_object)
    {
        bool from_gui = (bool) from_gui_object;
        if (from_gui)
        {
            if (GetFollowsTargets() && lastOrderedCamera != -1)
            {
                CameraData camData = CameraManager.GetCameraDataInOrder(lastOrderedCamera);
                ModeSwitchToCamera(camData.cameraMasterIndex);
            }
            else if (lastOrderedCamera == -1)
            {
                CameraData camData = CameraManager.GetCameraDataInOrder(0);
                ModeSwitchToCamera(camData.cameraMasterIndex);
            }
            else
            {
                int next = lastOrderedCamera + 1;
                if (next >= CameraManager.GetCameraDataInOrderCnt ()) next = 0;
                CameraData camData = CameraManager.GetCameraDataInOrder(next);
                ModeSwitchToCamera(camData.cameraMasterIndex);
            }
        }
        else
        {
            GotoNewRandomCamera();
        }
        // The user fade back up takes 0.3 s; the automatic one takes camFadeTime.
        float fade_time = (inputCameraSwitch) ? inputCamFadeTime : camFadeTime;
        GUIMasterManager.StartCameraFadeFromBlack(fade_time, FadeUpFinished);
    }

    void FadeUpFinished(object arg)
    {
        inputCameraSwitch = false;
        fadeToNewCameraActive = false;
    }

    /// <summary>
    /// Reports the inner mode's value, or false before any inner mode is set.
    /// </summary>
    public override bool GetFollowsTargets()
    {
        if (passThroughCameraMode != null)
        {
            return passThroughCameraMode.GetFollowsTargets();
        }

        return false;
    }

    public override int GetCameraOrderIndex()
    {
        if (passThroughCameraMode != null)
        {
            return passThroughCameraMode.GetCameraOrderIndex ();
        }
        return cameraOrderIndex;
    }

    /// <summary>
    /// activeCameraIndex is cleared first so ModeSwitchToCamera does not reject order 0 as already
    /// active. Setting the follow counter to its maximum forces the first automatic switch onto a
    /// follow camera when a target exists.
    /// </summary>
    public override void StartCameraMode()
    {
        blockSwitches = false;
        activeCameraIndex = -1;
        CameraData camData = CameraManager.GetCameraDataInOrder(0);
        ModeSwitchToCamera(camData.cameraMasterIndex);

        timeLeftForCam = atCamMinTime;
        modeSwitchesSinceFollow = maxSwitchesThenFollow;
        resetCritterNames = true;

        previousCritterTarget = null;
        fadeToNewCameraActive = false;
        travelCheckDone = false;
    }

    public override void EndCameraMode()
    {
    }

    public void ModeSwitchToCamera(int idx)
    {
        // Ignores a request for the active camera, for this wrapper's own master index (it would
        // drive itself), or while switches are blocked.
        if (idx == activeCameraIndex || idx == masterIndex || blockSwitches) return;

        SimInstance.Instance.ForceExitingCrittersOut();

        // The old inner mode is ended and deactivated before the new one starts, so only one inner
        // mode is active at a time.
        if (passThroughCameraMode != null)
        {
            passThroughCameraMode.EndCameraMode();
            passThroughCameraMode.modeActive = false;
        }

        activeCameraIndex = idx;
        CameraData camData = CameraManager.GetCameraData(idx);

        passThroughCameraMode = camData.cameraBase;

        if (camData.cameraType == CameraType.IntroSwimmingCritterCamera)
            travelCheckDone = false;

        // Cameras with order index -1 leave lastOrderedCamera unchanged, so user cycling resumes
        // from the last ordered view.
        int orderIdx = camData.cameraBase.GetCameraOrderIndex ();
        if (orderIdx != -1)
            lastOrderedCamera = orderIdx;

        passThroughCameraMode.modeActive = true;
        passThroughCameraMode.StartCameraMode();
    }

    /// <summary>
    /// Starts at a random index and scans forward with wraparound for the first eligible camera. In
    /// follow mode only FollowBehindCamera qualifies; otherwise the camera must be unlocked,
    /// ordered, not active and not of an excluded type. If the scan comes back to its start, that
    /// start index is used.
    /// </summary>
    void GotoNewRandomCamera()
    {
        int num_cams = CameraManager.GetCameraDataCnt();
        int curr_idx = UnityEngine.Random.Range(0, num_cams - 1);

        int start_idx = curr_idx;
        bool found = false;

        bool go_follow = false;

        float rand = UnityEngine.Random.value;

        // Follow is never chosen in sphere 16 or without a target. Otherwise it is forced once the
        // count reaches maxSwitchesThenFollow (5). With the defaults, from the third switch on it
        // is also chosen with probability chooseFollowRatio (0.25).
        if (SphereManager.GetCurrentSphere() != 16 && CameraManager.currentTarget != null)
        {
            if (modeSwitchesSinceFollow >= maxSwitchesThenFollow || (rand < chooseFollowRatio && modeSwitchesSinceFollow > minSwitchesForFollow))
            {
                go_follow = true;
            }
        }

        while (!found)
        {
            bool skip = false;
            CameraData camData = CameraManager.GetCameraData(curr_idx);

            if (go_follow)
            {
                if (camData.cameraType != CameraType.FollowBehindCamera)
                {
                    skip = true;
                }
            }
            else
            {
                if (curr_idx == activeCameraIndex ||
                    camData.cameraBase.GetCameraOrderIndex () == -1 ||
                    camData.cameraType == CameraType.FPSCamera ||
                    camData.cameraType == CameraType.PreviewSceneMakerDebugCamera ||
                    camData.cameraType == CameraType.RotateAroundObjectCamera ||
                    camData.cameraType == CameraType.OLDFollowBehindCamera ||
                    camData.cameraType == CameraType.TravelCamera ||
                    camData.cameraType == CameraType.IntroSwimmingCritterCamera ||
                    camData.cameraType == CameraType.GraffitiCamera ||
                    camData.cameraType == CameraType.FollowBehindCamera ||
                    camData.cameraType == CameraType.FollowPlanarCamera ||
                    camData.cameraType == CameraType.DynamicDriftCamera ||
                    camData.cameraType == CameraType.StaticCamera ||
                    camData.cameraType == CameraType.StaticFollowCamera ||
                    !camData.cameraBase.unlocked)
                {
                    skip = true;
                }
            }

            if (skip)
            {
                curr_idx++;
                if (curr_idx >= num_cams)
                {
                    curr_idx = 0;
                }

                if (curr_idx == start_idx)
                {
                    found = true;
                }
            }
            else
            {
                found = true;
            }
        }

        // Every camera except the chosen one ages by one switch; the chosen one is reset to 0
        // below.
        for (int i = 0; i < num_cams; i++)
        {
            if (i == curr_idx)
            {
                continue;
            }
            CameraData camData = CameraManager.GetCameraData(i);
            camData.modeSwitchesSinceLastUsed++;
        }

        CameraData new_camData = CameraManager.GetCameraData(curr_idx);
        CameraType type = new_camData.cameraType;

        new_camData.modeSwitchesSinceLastUsed = 0;

        // A follow camera advances the critter target and clears the follow counter. If no target
        // results, it returns without switching, but the timer has already been refilled.
        if (type == CameraType.FollowBehindCamera || type == CameraType.OLDFollowBehindCamera ||
            type == CameraType.FollowPlanarCamera)
        {
            modeSwitchesSinceFollow = 0;
            CameraManager.currentTarget = SimManager.IncrementCameraTarget(true, 1);
            timeLeftForCam = atCamFollowMinTime;

            if (CameraManager.currentTarget == null)
            {
                return;
            }
        }
        else
        {
            // Any other camera adds one to the follow counter and gets the normal dwell time.
            modeSwitchesSinceFollow += 1;
            timeLeftForCam = atCamMinTime;
        }

        ModeSwitchToCamera(curr_idx);
    }

    public override void UpdateCameraMode()
    {
        // Nothing runs while a sphere is loading, not even the inner mode's update.
        if (SphereManager.IsLoadingSphere())
        {
            return;
        }

        // Name reset is deferred to here so that switches flagged on an earlier frame reset names
        // once.
        if (resetCritterNames)
        {
            resetCritterNames = false;
            SimManager.ResetCritterNames(false);
        }

        float dt = Time.deltaTime;

        // The countdown runs in preview or when no fade, panel, ownership moment, name input,
        // dive-in hold, tutorial or asset check is active; otherwise the timer stays full.
        if (AppBase.Instance.RunningAsPreview() || 
            (!fadeToNewCameraActive &&
            !PanelManager.PanelIsVisible() &&
            !DatabaseManager.IsOwnershipMomentActive() && 
            !GUIGraffitiManager.isVariantNameInputDisplayed () && 
            !GUIGraffitiManager.HoldGraffitiCamForInitialDiveIn () && 
            !GUIStateManager.isTutorialActive && 
            !SimInstance.isVerifyAssetMode 
        ))
        {
            // Any key or mouse movement within the last 0.5 s refills the timer, so an automatic
            // switch needs atCamMinTime of continuous idle.
            if (InputManager.timeSinceAnyKeyPress <= 0.5f ||
                InputManager.timeSinceMouseMovement <= 0.5f ||
                blockSwitches)
            {
                timeLeftForCam = atCamMinTime;
            }


            timeLeftForCam -= dt;

            // Space starts a user switch; otherwise a timeout starts an automatic fade with
            // from_gui false, which leads to a random camera.
            if(InputManager.GetKeyDown("space"))
            {
                GotoNextCamera(true);
            }
            else if (timeLeftForCam < 0.0f)
            {
                fadeToNewCameraActive = true;
                GUIMasterManager.StartCameraFadeToBlack(camFadeTime, FadeFinished, false);
            }
        
            if (TimesSquareManager.isTimesSquare)
            {
                // A result of 100 schedules a quit after 240 frames; any other positive result
                // travels to that sphere.
                int new_sphere = TimesSquareManager.CheckForSphereChange();

                if (new_sphere == 100)
                {
                    StartupObject.singleton.DelayedFrameQuit(240);
                }
                else if (new_sphere > 0)
                {
                    GUIStateManager.TravelToSphere(new_sphere);
                    if (new_sphere == 5)
                    {
                        GUIMasterManager.singleton.fadeFeedOut = true;
                        GUICountdown.HoldUrlText();
                    }
                }
            }
            else if (!travelCheckDone &&
                     InputManager.timeSinceAnyKeyPress >= inSphereTime &&
                     InputManager.timeSinceMouseMovement >= inSphereTime &&
                     SimInstance.Instance.realTimeRunningSimInSphere >= inSphereTime)
            {
                travelCheckDone = true;

                int sphere = SphereDataManager.GetRandomOwnedSphereForAutoTravel();

                // Staying in the current sphere or a non-positive result means no travel.
                if (sphere > 0 && sphere != SphereManager.GetCurrentSphere())
                {
                    GUIStateManager.TravelToSphere(sphere);
                }
            }

        }
        else
        {
            timeLeftForCam = atCamMinTime;
        }

        // The inner mode moves its own transform, and this wrapper copies the pose so the active
        // camera follows it.
        if (passThroughCameraMode != null)
        {
            passThroughCameraMode.UpdateCameraMode();

            myTransform.position = passThroughCameraMode.myTransform.position;
            myTransform.rotation = passThroughCameraMode.myTransform.rotation;
        }


        // Ground collision is the default. It is dropped to None on frames where the target or
        // camera changes, so the new view is placed without collision.
        runCollision = CameraCollisionType.Ground;

        if (previousCritterTarget != CameraManager.currentTarget)
        {
            //ensure this does not run on the first one that inits to null.
            if (previousCritterTarget != null && !DatabaseManager.IsOwnershipMomentActive())
            {
                CameraManager.SwitchToTarget(CameraManager.currentTarget, CameraType.FollowBehindCamera);

                runCollision = CameraCollisionType.None;
                resetCritterNames = true;
            }
            previousCritterTarget = CameraManager.currentTarget;
        }

        if (previousActiveCameraIndex != activeCameraIndex)
        {
            runCollision = CameraCollisionType.None;
            resetCritterNames = true;
            previousActiveCameraIndex = activeCameraIndex;
        }
    }

    /// <summary>
    /// User switch: a short 0.3 s fade to black whose callback receives from_gui; the variant and
    /// maker info is removed right away.
    /// </summary>
    public override void GotoNextCamera(bool from_gui)
    {
        inputCameraSwitch = true;
        fadeToNewCameraActive = true;
        GUIMasterManager.StartCameraFadeToBlack(inputCamFadeTime, FadeFinished, from_gui);
        GUIMasterManager.RemoveVariantAndMakerInfo();
    }
}

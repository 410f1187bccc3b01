using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Owns the camera modes of the scene and the drawing area. One top-level mode is active at a
/// time: the graffiti director, the travel camera or the migration camera; any other mode runs
/// inside the graffiti director. Each frame the active mode is updated and its myTransform pose
/// is copied to the real camera, sliding along the ground when the mode asks for collision.
/// Until the first sphere has loaded no mode is active (the intro). Automatic requests are
/// refused while the running mode has blockSwitch set.
/// </summary>
public class CameraManager : MonoBehaviour
{
    private static CameraManager singleton;

    private static Log log = Log.GetLog(typeof(CameraManager).FullName);

    public static GameObject currentTarget = null;

    /// <summary>
    /// Radius and layer of the ground sphere cast for CameraCollisionType.Ground.
    /// </summary>
    public float collisionRadius = 5.0f;
    public int collisionLayerMask = 1 << 14;

    private static List<CameraData> cameraData = new List<CameraData>();
    private static List<CameraData> cameraDataInOrder = new List<CameraData>();
    private static BaseCameraMode activeMode = null;
    private static GraffitiCameraMode graffitiMode = null;

    // ---- drawing area ----

    public static int ScreenWidth { get { return Screen.width; } }
    public static int ScreenHeight { get { return Screen.height; } }
    public static int ScreenLeft { get { return 0; } }
    public static int ScreenVOffset { get { return 0; } }
    /// <summary>
    /// Bottom and top of the drawing area in bottom-up screen pixels.
    /// </summary>
    public static int ScreenBottom { get { return Screen.height - ScreenVOffset - ScreenHeight; } }
    public static int ScreenTop { get { return ScreenBottom + ScreenHeight; } }

    /// <summary>
    /// The mouse in drawing-area pixels, y from the bottom.
    /// </summary>
    public static Vector3 MousePosition
    {
        get { return Input.mousePosition - new Vector3(ScreenLeft, ScreenBottom, 0.0f); }
    }

    public static void ToggleFullScreen(bool on)
    {
        Screen.fullScreen = on ? !Screen.fullScreen : false;
    }

    void Awake()
    {
        singleton = this;
    }

    void Start()
    {
        RefreshCameraList();
    }

    void Update()
    {
        if (activeMode == null)
        {
            return;
        }
        activeMode.UpdateCameraMode();
        CopyToCamera(activeMode, activeMode.runCollision);
    }

    /// <summary>
    /// Builds the camera list from every mode in the scene; the level's LevelCameraData gives the
    /// user-cycling order, otherwise the modes' own order indices do. New modes are inited.
    /// </summary>
    public static void RefreshCameraList()
    {
        cameraData.Clear();
        cameraDataInOrder.Clear();
        graffitiMode = null;
        foreach (Object o in FindObjectsOfType(typeof(BaseCameraMode)))
        {
            BaseCameraMode mode = o as BaseCameraMode;
            CameraData data = new CameraData();
            data.cameraBase = mode;
            data.cameraMasterIndex = cameraData.Count;
            data.cameraType = mode.cameraType;
            mode.masterIndex = data.cameraMasterIndex;
            cameraData.Add(data);
            if (graffitiMode == null && mode is GraffitiCameraMode)
            {
                graffitiMode = mode as GraffitiCameraMode;
            }
            if (!mode.modeActive)
            {
                mode.InitCameraMode();
            }
        }

        LevelCameraData level = FindObjectOfType(typeof(LevelCameraData)) as LevelCameraData;
        if (level != null && level.cameraOrder != null)
        {
            foreach (GameObject go in level.cameraOrder)
            {
                BaseCameraMode mode = (go != null) ? go.GetComponent(typeof(BaseCameraMode)) as BaseCameraMode : null;
                CameraData data = (mode != null) ? GetCameraData(mode.masterIndex) : null;
                if (data == null || data.cameraBase != mode) continue;
                mode.cameraOrderIndex = cameraDataInOrder.Count;
                cameraDataInOrder.Add(data);
            }
        }
        else
        {
            foreach (CameraData data in cameraData)
            {
                if (data.cameraBase.cameraOrderIndex >= 0) cameraDataInOrder.Add(data);
            }
            cameraDataInOrder.Sort((a, b) => a.cameraBase.cameraOrderIndex.CompareTo(b.cameraBase.cameraOrderIndex));
        }
        log.Trace("Cameras: " + cameraData.Count + ", in order: " + cameraDataInOrder.Count);
    }

    // ---- camera list ----

    public static CameraData GetCameraData(int masterIndex)
    {
        return (masterIndex >= 0 && masterIndex < cameraData.Count) ? cameraData[masterIndex] : null;
    }

    public static int GetCameraDataCnt()
    {
        return cameraData.Count;
    }

    public static CameraData GetCameraDataInOrder(int order)
    {
        return (order >= 0 && order < cameraDataInOrder.Count) ? cameraDataInOrder[order] : null;
    }

    public static int GetCameraDataInOrderCnt()
    {
        return cameraDataInOrder.Count;
    }

    // ---- switching ----

    public static void SwitchToCamera(CameraType type)
    {
        SwitchToCamera(type, false);
    }

    /// <summary>
    /// force skips the blockSwitch check; the sphere travel uses it.
    /// </summary>
    public static void SwitchToCamera(CameraType type, bool force)
    {
        if (!force && IsSwitchBlocked(type))
        {
            log.Trace("Switch to " + type + " refused");
            return;
        }
        foreach (CameraData data in cameraData)
        {
            if (data.cameraType == type)
            {
                SwitchToCameraData(data);
                return;
            }
        }
        log.Warning("No camera of type " + type);
    }

    public static void SwitchToTarget(GameObject target, CameraType type)
    {
        if (IsSwitchBlocked(type))
        {
            log.Trace("Switch to target refused");
            return;
        }
        currentTarget = target;
        SwitchToCamera(type);
    }

    /// <summary>
    /// A scripted jump; inside the graffiti director it obeys GraffitiCameraMode.blockSwitches.
    /// </summary>
    public static void JumpToCameraMasterIndex(int masterIndex)
    {
        CameraData data = GetCameraData(masterIndex);
        if (data != null)
        {
            SwitchToCameraData(data);
        }
    }

    public static void JumpToCameraOrder(int order)
    {
        CameraData data = GetCameraDataInOrder(order);
        if (data != null)
        {
            SwitchToCameraData(data);
        }
    }

    public static void GotoNextCamera(bool fromGui)
    {
        if (activeMode != null && !IsSwitchBlocked(CameraType.GraffitiCamera))
        {
            activeMode.GotoNextCamera(fromGui);
        }
    }

    public static void AutoSwitchToFollowItem(int itemID)
    {
        if (SimInstance.Instance == null) return;
        foreach (CritterInfo c in SimInstance.Instance.critters)
        {
            if (c.dbItemID == itemID)
            {
                SwitchToTarget(c.critterObject, CameraType.FollowBehindCamera);
                return;
            }
        }
        log.Info("No critter of item " + itemID + " to follow");
    }

    public static void AutoSwitchToFollowVariant(int variantID)
    {
        CritterInfo c = (SimInstance.Instance != null) ? SimInstance.Instance.GetCritterWithVariantId(variantID) : null;
        if (c == null)
        {
            log.Info("No critter of variant " + variantID + " to follow");
            return;
        }
        SwitchToTarget(c.critterObject, CameraType.FollowBehindCamera);
    }

    public static void AutoSwitchToFollowOwnedVariant(int ownedID, bool fromFeed)
    {
        CritterInfo c = (SimInstance.Instance != null) ? SimInstance.Instance.GetOwnedCritterWithOwnedID(ownedID) : null;
        if (c == null)
        {
            log.Info("Owned critter " + ownedID + " is not in the sphere" + (fromFeed ? " (feed)" : string.Empty));
            return;
        }
        SwitchToTarget(c.critterObject, CameraType.FollowBehindCamera);
    }

    /// <summary>
    /// Graffiti, travel and migration cameras run as the top-level mode; any other runs inside the
    /// graffiti director when there is one.
    /// </summary>
    private static void SwitchToCameraData(CameraData data)
    {
        if (graffitiMode == null || IsTopLevel(data.cameraType))
        {
            SetActiveMode(data.cameraBase);
            return;
        }
        if (activeMode != graffitiMode)
        {
            SetActiveMode(graffitiMode);
        }
        graffitiMode.ModeSwitchToCamera(data.cameraMasterIndex);
    }

    private static void SetActiveMode(BaseCameraMode mode)
    {
        if (mode == activeMode)
        {
            return;
        }
        if (activeMode != null)
        {
            activeMode.EndCameraMode();
            activeMode.modeActive = false;
        }
        activeMode = mode;
        log.Trace("Camera mode " + mode.cameraName);
        mode.modeActive = true;
        mode.StartCameraMode();
    }

    private static bool IsTopLevel(CameraType type)
    {
        return type == CameraType.GraffitiCamera || type == CameraType.TravelCamera || type == CameraType.MigrationCamera;
    }

    /// <summary>
    /// Refused while the running mode (the top-level one or the one inside the director) has
    /// blockSwitch set, and during travel except for the director that ends it.
    /// </summary>
    private static bool IsSwitchBlocked(CameraType requested)
    {
        if (activeMode == null)
        {
            return false;
        }
        if (activeMode.cameraType == CameraType.TravelCamera && requested != CameraType.GraffitiCamera)
        {
            return true;
        }
        BaseCameraMode inner = GetInnerMode();
        return activeMode.blockSwitch || (inner != null && inner.blockSwitch);
    }

    /// <summary>
    /// The mode running inside the graffiti director, or null.
    /// </summary>
    private static BaseCameraMode GetInnerMode()
    {
        if (activeMode == null || activeMode != graffitiMode)
        {
            return null;
        }
        foreach (CameraData data in cameraData)
        {
            if (data.cameraBase != activeMode && data.cameraBase.modeActive)
            {
                return data.cameraBase;
            }
        }
        return null;
    }

    // ---- queries ----

    public static bool IsInTravelCamera()
    {
        return activeMode != null && activeMode.cameraType == CameraType.TravelCamera;
    }

    public static bool IsInIntroCamMode()
    {
        return activeMode == null;
    }

    public static bool IsInMigrationCamMode()
    {
        return activeMode != null && activeMode.cameraType == CameraType.MigrationCamera;
    }

    public static bool IsInCritterIntroCamMode()
    {
        BaseCameraMode inner = GetInnerMode();
        return inner != null && inner.cameraType == CameraType.IntroSwimmingCritterCamera;
    }

    public static bool CurrentCameraFollowsTargets()
    {
        return activeMode != null && activeMode.GetFollowsTargets();
    }

    public static int GetCurrentCameraOrder()
    {
        return (activeMode != null) ? activeMode.GetCameraOrderIndex() : -1;
    }

    public static Camera GetCurrentCamera()
    {
        return Camera.main;
    }

    public static Transform GetCurrentCameraTransform()
    {
        return Camera.main.transform;
    }

    /// <summary>
    /// Puts the real camera on the running mode's pose at once, without collision.
    /// </summary>
    public static void UpdateCurrentCameraTransform()
    {
        BaseCameraMode mode = GetInnerMode();
        if (mode == null) mode = activeMode;
        if (mode != null)
        {
            CopyToCamera(mode, CameraCollisionType.None);
        }
    }

    private static void CopyToCamera(BaseCameraMode mode, CameraCollisionType collision)
    {
        Camera cam = Camera.main;
        if (cam == null || mode.myTransform == null)
        {
            return;
        }
        Transform t = cam.transform;
        if (collision == CameraCollisionType.Ground && singleton != null)
        {
            Vector3 norm = Vector3.up;
            CollisionHelpers.SphereSlide(t, mode.myTransform.position - t.position, singleton.collisionRadius, singleton.collisionLayerMask, 3, ref norm);
        }
        else
        {
            t.position = mode.myTransform.position;
        }
        t.rotation = mode.myTransform.rotation;
    }
}

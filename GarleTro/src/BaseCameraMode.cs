using UnityEngine;

/// <summary>
/// Base of every camera mode. A mode moves its own myTransform; CameraManager starts and ends
/// modes, updates the active one each frame and copies its pose to the real camera.
/// </summary>
public class BaseCameraMode : MonoBehaviour
{
    public Transform myTransform;
    public CameraType cameraType;
    public string cameraName;
    public CameraCollisionType runCollision = CameraCollisionType.Ground;
    public bool modeActive = false;
    /// <summary>
    /// Index in CameraManager's camera list.
    /// </summary>
    public int masterIndex = -1;
    /// <summary>
    /// Position in the level's camera order, or -1 when the user cycling skips this camera.
    /// </summary>
    public int cameraOrderIndex = -1;
    public bool unlocked = true;
    /// <summary>
    /// While set, CameraManager refuses automatic requests to switch away from this mode.
    /// </summary>
    public bool blockSwitch = false;
    protected bool inited = false;

    public virtual void InitCameraMode()
    {
        inited = true;
    }

    public virtual void StartCameraMode()
    {
    }

    public virtual void EndCameraMode()
    {
    }

    public virtual void UpdateCameraMode()
    {
    }

    public virtual void GotoNextCamera(bool from_gui)
    {
    }

    public virtual bool GetFollowsTargets()
    {
        return false;
    }

    public virtual int GetCameraOrderIndex()
    {
        return cameraOrderIndex;
    }
}

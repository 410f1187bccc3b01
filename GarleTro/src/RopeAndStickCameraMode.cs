using UnityEngine;

/// <summary>
/// The follow-behind camera of CameraManager.currentTarget. The camera hangs on a rope of the
/// target's desired distance: it is pulled along when the target swims away, pushed back when it
/// comes too close, and drifts round behind the target while always looking at it. Without a
/// target it picks a random critter. The static calls let other modes run it from inside their
/// own update.
/// </summary>
public class RopeAndStickCameraMode : BaseCameraMode
{
    private static RopeAndStickCameraMode singleton;
    private static bool doNotInitPosition = false;

    /// <summary>
    /// How fast, per second, the camera drifts round to the point behind the target.
    /// </summary>
    public float behindFollowRate = 0.5f;
    /// <summary>
    /// Height of the camera above the target, as a share of the desired distance.
    /// </summary>
    public float heightRatio = 0.25f;
    public float defaultDistance = 100.0f;

    void Awake()
    {
        singleton = this;
        cameraType = CameraType.FollowBehindCamera;
        myTransform = transform;
        cameraName = "Rope And Stick Camera";
    }

    public override bool GetFollowsTargets()
    {
        return true;
    }

    /// <summary>
    /// Jumps behind the target, unless DoNotInitPosition or SetPos asked to start from the current
    /// pose.
    /// </summary>
    public override void StartCameraMode()
    {
        runCollision = CameraCollisionType.Ground;
        GameObject target = GetTarget();
        if (doNotInitPosition)
        {
            doNotInitPosition = false;
        }
        else if (target != null)
        {
            Transform t = target.transform;
            myTransform.position = BehindPoint(t, DesiredDistance(target));
            myTransform.LookAt(t.position, Vector3.up);
        }
    }

    public override void UpdateCameraMode()
    {
        GameObject target = GetTarget();
        if (target == null)
        {
            return;
        }
        Transform t = target.transform;
        float desired = DesiredDistance(target);
        float dt = Time.deltaTime;

        Vector3 pos = Vector3.Lerp(myTransform.position, BehindPoint(t, desired), Mathf.Clamp01(behindFollowRate * dt));
        Vector3 rope = pos - t.position;
        float length = rope.magnitude;
        if (length > desired)
        {
            pos = t.position + rope * (desired / length);
        }
        else if (length < desired * 0.5f && length > 0.001f)
        {
            pos = t.position + rope * (desired * 0.5f / length);
        }
        myTransform.position = pos;
        myTransform.LookAt(t.position, Vector3.up);
    }

    private GameObject GetTarget()
    {
        if (CameraManager.currentTarget == null)
        {
            CameraManager.currentTarget = SimManager.GetRandomCameraTarget(true, false);
        }
        return CameraManager.currentTarget;
    }

    private float DesiredDistance(GameObject target)
    {
        FishCameraConstants fcc = target.GetComponent<FishCameraConstants>();
        return (fcc != null) ? fcc.ropeAndStick_desiredDistance : defaultDistance;
    }

    private Vector3 BehindPoint(Transform t, float distance)
    {
        return t.position - t.forward * distance + Vector3.up * (distance * heightRatio);
    }

    /// <summary>
    /// With true, the next start keeps the real camera's pose instead of jumping behind the
    /// target.
    /// </summary>
    public static void DoNotInitPosition(bool b)
    {
        doNotInitPosition = b;
        if (b && singleton != null && Camera.main != null)
        {
            singleton.myTransform.position = Camera.main.transform.position;
            singleton.myTransform.rotation = Camera.main.transform.rotation;
        }
    }

    public static void StaticStartCameraMode()
    {
        singleton.StartCameraMode();
    }

    public static void StaticUpdateCameraMode()
    {
        singleton.UpdateCameraMode();
    }

    public static Transform GetTransform()
    {
        return singleton.myTransform;
    }

    /// <summary>
    /// Places the camera at pos; the next start keeps it there.
    /// </summary>
    public static void SetPos(Vector3 pos)
    {
        singleton.myTransform.position = pos;
        doNotInitPosition = true;
    }

    public static void BlockSwitch(bool block)
    {
        singleton.blockSwitch = block;
    }
}

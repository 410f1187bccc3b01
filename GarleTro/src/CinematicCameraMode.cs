using UnityEngine;

public delegate void CameraModeFinishedDelegate(BaseCameraMode the_camera);

/// <summary>
/// A scripted camera: it plays its path from its own pose to pathEnd over playTime seconds, then
/// calls the finished callback with itself. Without pathEnd it is a static view.
/// </summary>
public class CinematicCameraMode : BaseCameraMode
{
    public float switchFadeTime = 1.0f;
    public float playTime = 10.0f;
    public Transform pathEnd;

    private CameraModeFinishedDelegate finishedCallback;
    private Vector3 startPosition;
    private Quaternion startRotation;
    private float timer = 0.0f;
    private bool finished = false;

    void Awake()
    {
        cameraType = CameraType.CinematicCamera;
        myTransform = transform;
        cameraName = "Cinematic Camera";
    }

    /// <summary>
    /// Keeps the placed pose as the start of the path.
    /// </summary>
    public override void InitCameraMode()
    {
        if (inited) return;
        base.InitCameraMode();
        startPosition = myTransform.position;
        startRotation = myTransform.rotation;
    }

    public void SetFinishedCallback(CameraModeFinishedDelegate callback)
    {
        finishedCallback = callback;
    }

    public override void StartCameraMode()
    {
        InitCameraMode();
        runCollision = CameraCollisionType.None;
        timer = 0.0f;
        finished = false;
        myTransform.position = startPosition;
        myTransform.rotation = startRotation;
    }

    public override void UpdateCameraMode()
    {
        timer += Time.deltaTime;
        float t = (playTime > 0.0f) ? Mathf.Clamp01(timer / playTime) : 1.0f;
        if (pathEnd != null)
        {
            myTransform.position = Vector3.Lerp(startPosition, pathEnd.position, t);
            myTransform.rotation = Quaternion.Lerp(startRotation, pathEnd.rotation, t);
        }
        if (!finished && t >= 1.0f)
        {
            finished = true;
            if (finishedCallback != null) finishedCallback(this);
        }
    }
}

using System.Collections;
using UnityEngine;

public delegate void TravelFinishedDelegate();

/// <summary>
/// The sphere-to-sphere travel. It fades to black and shows the traveling icon, drifts forward
/// while SphereManager loads the new sphere, and once the load is done and minTravelTime has passed
/// hands over to the graffiti director and fades back in. TravelFinished is raised the frame after
/// the mode ends.
/// </summary>
public class TravelCameraMode : BaseCameraMode
{
    private static TravelCameraMode singleton;
    public static TravelCameraMode Singleton { get { return singleton; } }

    public TravelFinishedDelegate TravelFinished;

    public float minTravelTime = 2.0f;
    public float travelSpeed = 50.0f;

    private float travelTime = 0.0f;
    private bool blackReached = false;
    private bool arrived = false;

    void Awake()
    {
        singleton = this;
        cameraType = CameraType.TravelCamera;
        myTransform = transform;
        cameraName = "Travel Camera";
    }

    public override void StartCameraMode()
    {
        runCollision = CameraCollisionType.None;
        travelTime = 0.0f;
        blackReached = false;
        arrived = false;
        if (Camera.main != null)
        {
            myTransform.position = Camera.main.transform.position;
            myTransform.rotation = Camera.main.transform.rotation;
        }
        GUIMasterManager.StartCameraFadeToBlack(SphereManager.travelFadeTime, FadedToBlack, null);
    }

    private void FadedToBlack(object arg)
    {
        blackReached = true;
        GUIGraffitiManager.StartTravelingIcon();
    }

    public override void UpdateCameraMode()
    {
        float dt = Time.deltaTime;
        travelTime += dt;
        myTransform.position += myTransform.forward * (travelSpeed * dt);

        // The time limit covers a fade to black that was refused because another fade was pending.
        bool black = blackReached || travelTime > SphereManager.travelFadeTime + 2.0f;
        if (!arrived && black && travelTime >= minTravelTime && !SphereManager.IsLoadingSphere())
        {
            arrived = true;
            CameraManager.SwitchToCamera(CameraType.GraffitiCamera);
            GUIMasterManager.StartCameraFadeFromBlack(SphereManager.travelFadeTime, null, null);
        }
    }

    public override void EndCameraMode()
    {
        GUIGraffitiManager.StopLoadingIcon();
        GUITravel.CloseTravelUI();
        GUIGraffitiManager.ExternalFadeEntireGUIIn();
        StartCoroutine(RaiseTravelFinished());
    }

    // Raised a frame later, once the next mode has taken over, so handlers may switch cameras.
    private IEnumerator RaiseTravelFinished()
    {
        yield return null;
        if (TravelFinished != null) TravelFinished();
    }
}

/// <summary>
/// Kind of a camera mode; CameraManager finds modes by it.
/// </summary>
public enum CameraType
{
    GraffitiCamera,
    IntroSwimmingCritterCamera,
    MigrationCamera,
    FollowBehindCamera,
    OLDFollowBehindCamera,
    FollowPlanarCamera,
    FPSCamera,
    PreviewSceneMakerDebugCamera,
    RotateAroundObjectCamera,
    TravelCamera,
    DynamicDriftCamera,
    StaticCamera,
    StaticFollowCamera,
    CinematicCamera
}

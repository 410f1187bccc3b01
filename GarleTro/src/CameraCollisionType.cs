/// <summary>
/// How CameraManager moves the real camera onto a mode's pose: straight there, or sliding along the
/// ground.
/// </summary>
public enum CameraCollisionType
{
    None,
    Ground
}

/// <summary>
/// One entry of CameraManager's camera list: the mode, its index in the list and its type.
/// </summary>
public class CameraData
{
    public BaseCameraMode cameraBase;
    public int cameraMasterIndex;
    public CameraType cameraType;
    public int modeSwitchesSinceLastUsed;
}

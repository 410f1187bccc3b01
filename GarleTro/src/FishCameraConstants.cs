using UnityEngine;

/// <summary>
/// Per-critter camera settings: how far behind the critter the follow camera hangs.
/// </summary>
public class FishCameraConstants : MonoBehaviour
{
    public float ropeAndStick_desiredDistance = 100.0f;
}

using UnityEngine;

/// <summary>
/// A critter's motion state: its speed, its avoidance flags and the radius of its body.
/// </summary>
public class GeneralMotionData : MonoBehaviour
{
    public float currentSpeed = 0.0f;
    public bool avoidFish = false;
    public bool avoidGround = false;
    public bool useAvoidance = true;
    public float critterBoxColliderRadius = 10.0f;
}

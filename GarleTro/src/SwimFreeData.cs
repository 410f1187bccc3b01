using UnityEngine;

/// <summary>
/// Free swim settings: the cruising speed, the heading the critter turns to and how long it keeps
/// that heading.
/// </summary>
public class SwimFreeData : MonoBehaviour
{
    public float swimSpeed = 40.0f;
    public Vector3 desiredDirection = Vector3.forward;
    public float headingTimer = 0.0f;
}

using UnityEngine;

/// <summary>
/// Base of the critter steering scripts.
/// </summary>
public class SteeringBase : MonoBehaviour
{
}

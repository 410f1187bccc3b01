using UnityEngine;

/// <summary>
/// Settings of the body bend of a swimming critter; OFF turns the bend off.
/// </summary>
public class FishBendControllerData : MonoBehaviour
{
    public bool OFF = false;
}

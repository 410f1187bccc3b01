using UnityEngine;

/// <summary>
/// Inspector component of a critter or scene object; no code reads its values.
/// </summary>
public class SwimStrafingData : MonoBehaviour
{
}

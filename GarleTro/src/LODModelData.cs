using UnityEngine;

/// <summary>
/// The levels of detail of a model, nearest first.
/// </summary>
public class LODModelData : MonoBehaviour
{
}

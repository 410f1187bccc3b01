using UnityEngine;

/// <summary>
/// A critter's species state: its size, its current swim behaviour and whether it is leaving.
/// </summary>
public class GeneralSpeciesData : MonoBehaviour
{
    /// <summary>
    /// Set to drop whatever the critter is doing (such as a scripted animation) and go back to free
    /// swim; the sim clears it.
    /// </summary>
    public bool switchBehavior = false;
    public bool isExitingScene = false;
    public SwimBehaviorType myCurrentBehaviorType = SwimBehaviorType.SWIM_FREE;
    public SpeciesSize mySize = SpeciesSize.UNKNOWN;
    /// <summary>
    /// Seconds since the critter started leaving; negative while a leave delay runs.
    /// </summary>
    public float exitTimer = 0.0f;
}

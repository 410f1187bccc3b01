using System;
using UnityEngine;

/// <summary>
/// Scripting object that wraps all data needed to make a new critter.
/// </summary>
[Serializable]
public class CritterToAdd
{
    /// <summary>
    /// The critter prefab to instantiate.
    /// </summary>
	public UnityEngine.Object critter;

    /// <summary>
    /// How many of this critter to spawn.
    /// </summary>
	public int amount;

    /// <summary>
    /// Critter variant.
    /// </summary>
    public int variantID;

    /// <summary>
    /// The critters owned item ID.
    /// </summary>
    public int ownedID;

	/// <summary>
	/// Reference the critters waldo data.
	/// </summary>
	public WaldoData waldo;
}

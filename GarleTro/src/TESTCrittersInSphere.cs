using System;

/// <summary>
/// A critter prefab and how many of it a snapshot spawns.
/// </summary>
[Serializable]
public class TESTCrittersInSphere
{
    public UnityEngine.Object critter;
    public int count;
}

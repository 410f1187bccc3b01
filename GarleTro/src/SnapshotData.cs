using System;

/// <summary>
/// The critters a snapshot puts into the level whose bundle name contains levelName.
/// </summary>
[Serializable]
public class SnapshotData
{
    public string levelName;
    public TESTCrittersInSphere[] critters;
}

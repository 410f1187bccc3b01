using UnityEngine;

/// <summary>
/// One entry of DynamicCritterManager's spawn queue.
/// </summary>
public class CritterQueueData
{
    public int variantID;
    public int ownedID;
    public int amount;
    public WaldoData waldoData;
    public bool fadeOutBeforeSpawn;
    public bool fromSnapshot;
    public Vector3 pos;
    public Quaternion rot;
    public bool markedForRemove;
}

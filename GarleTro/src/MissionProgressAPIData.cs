/*
 * Holds one mission's active and complete flags, id, progress count and metadata.
 */
using UnityEngine;

public class MissionProgressAPIData
{
     public bool active;
     public int id;
     public int progress;
     public bool complete;
     public JSONObject metadata;
}

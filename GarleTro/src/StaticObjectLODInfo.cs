/*
 * Serializable record linking a scene object and its transform to its LOD model data.
 */
using System;

[Serializable]
public class StaticObjectLODInfo {
	public UnityEngine.GameObject obj;
	public UnityEngine.Transform objTransform;
	public LODModelData objLodData;
}

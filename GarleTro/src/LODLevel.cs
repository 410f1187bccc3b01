/*
 * One serializable level-of-detail entry: an object and its distance, plus a cached renderer,
 * material and squared distance hidden from the inspector.
 */
using UnityEngine;

[System.Serializable]
public class LODLevel {
	
	public GameObject LOD;
	
	public float distance;
	
	[HideInInspector]
	public Renderer LODrenderer;
	[HideInInspector]
	public float distanceSqrd;

	[HideInInspector]
	public Material LODmaterial;
	
}

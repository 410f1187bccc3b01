/*
 * Serializable pairs of far and near lightmap textures, kept on a component together with a
 * lightmap mode.
 */
using UnityEngine;

[System.Serializable]
public class PelranoLightmapData {
	public Texture2D far; //reference because we don't want this object to persist if it is changed or else we'll have a copy here
	public Texture2D near;
}

public class LightmapDataHolder : MonoBehaviour {
	public PelranoLightmapData[] lightmapData;
	public LightmapsMode lightmapsMode; //useful for determining if the lightmaps are directional
}

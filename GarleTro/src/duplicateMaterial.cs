/*
 * Gives each listed object its own copy of its material and tints every copy with one shared
 * colour.
 */
using UnityEngine;

public class duplicateMaterial : MonoBehaviour {
	
	public GameObject[] objects;
	public Color baseColor = new Color(0.8f,0.8f,0.8f,1.0f);
	public Vector3 randRGB = new Vector3(0.2f, 0.2f, 0.2f);
	
	
	// Use this for initialization
	void Start () {
		
		// Computed once, so all objects get the same offset: each channel adds between 0 and
		// randRGB, and 0.8 plus up to 0.2 reaches 1.0.
		Vector3 randColor = new Vector3(randRGB.x * Random.value, randRGB.y *Random.value, randRGB.z * Random.value);
		
		for(int i = 0; i < objects.Length; i++)
		{
			
			GameObject cur = objects[i];
			Material mat = cur.renderer.material;
			
			Material newMat = new Material(mat.shader);
			newMat.CopyPropertiesFromMaterial(mat);
			DestroyImmediate(cur.renderer.material);
			cur.renderer.material = newMat;
			
			Color newColor = new Color(baseColor.r+randColor.x, baseColor.g+randColor.y, baseColor.b+randColor.z, 1.0f);
			
			newMat.SetColor("_MainTexColor", newColor);
			
			
		}
	}
}

/*
 * Holds inspector references to a ShaderPointLight, three unlit and blend material pairs, an
 * illumination material and a deep-sea flag; Start does nothing.
 */
using UnityEngine;

public class ShaderPointLightNode : MonoBehaviour {
    
    public ShaderPointLight shaderPointLight;
    
    public Material unlitMaterial;
    public Material unlitMaterialBlend;

    public Material unlitMaterial01;
    public Material unlitMaterialBlend01;

    public Material unlitMaterial02;
    public Material unlitMaterialBlend02;

    public Material illumination;

    public bool imDeepSea = true;

	// Use this for initialization
	void Start () {
        
	}	
}

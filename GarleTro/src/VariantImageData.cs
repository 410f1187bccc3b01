/*
 * Holds a variant id, its price and its image texture.
 */
using UnityEngine;

public class VariantImageData
{

	public int variantID;
	
	public int price;
	
	public Texture2D variantImage;
}

/*
 * Inspector-set identity and credit data for one creature item model.
 */
using UnityEngine;

public class PelranoItemData : MonoBehaviour
{
	public string	speciesName;
	public string	makerNames = "Model, Texture, Rig, Animation";
	/// <summary>
	/// -1 marks an ID that has not been assigned.
	/// </summary>
	public int		itemID = -1;
	public int		variantID = -1;
	[HideInInspector]
	public string	buildInfoString;
}

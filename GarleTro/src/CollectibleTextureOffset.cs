/*
 * Scrolls the renderer's main texture diagonally. The offset equals elapsed time multiplied by
 * scrollSpeed, so it keeps growing.
 */
using UnityEngine;

public class CollectibleTextureOffset : MonoBehaviour
{
	public float scrollSpeed = 0.25f;
	
	void Start ()
	{
	
	}
	
	void FixedUpdate ()
	{
		float offset = Time.time * scrollSpeed;
		renderer.material.mainTextureOffset = new Vector2(offset, offset);		
	}

	void Update()
	{
	}
}

/*
 * Each frame, writes a fixed string to the assigned GUIText, if there is one.
 */
using UnityEngine;

public class fps : MonoBehaviour {
	
	
	public GUIText textObj;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
		if(textObj)
		{
			textObj.text = "fdsfsdfsd";
		}
		
	}
}

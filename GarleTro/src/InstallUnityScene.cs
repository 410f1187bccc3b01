using UnityEngine;

public class InstallUnityScene : MonoBehaviour {
    static bool called = false;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // The static flag makes the page call happen once per run, even if the scene reloads.
        if (!called)
        {
            Application.ExternalCall("goToSphere");
            called = true;
        }
	}
}

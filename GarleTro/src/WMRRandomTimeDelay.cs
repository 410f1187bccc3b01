using UnityEngine;
using System.Collections;

/// <summary>
/// Passes after a random amount of live sim time in the sphere, chosen again on each Reset.
/// </summary>
public class WMRRandomTimeDelay : WMRuleBase
{
	private float theTime;
	
	//these are the min and max time for the random number to decide we're good versus having to wait for something else
	public float minTimeFromSphereLoad = 5.0f;
	public float maxTimeFromSphereLoad = 30.0f;
	
	private float updateTime = 1.0f;
	
	//picks the random delay
	//this counts as live time in the sphere, so it should work with various amounts of tiling
	public override void Reset ()
	{
		base.Reset();
		
		// The float overload gives a value from 5 to 30 s with defaults; Reset must run first, or
		// theTime stays 0 and the rule passes at once.
		theTime = Random.Range(minTimeFromSphereLoad, maxTimeFromSphereLoad);
	}
	
	//this function sits cycling to figure out when the time is right to play the response
    public override IEnumerator Evaluate(WMRuleResultsFunc results_func)
    {
    	// Time spent in intro, travel or loading is not skipped, but the check waits for all of
    	// them to end as well as for the delay.
    	while(CameraManager.IsInIntroCamMode() || CameraManager.IsInTravelCamera() || SphereManager.IsLoadingSphere() || SimInstance.Instance.realTimeRunningSimInSphere < theTime)
		{
    		yield return new WaitForSeconds(updateTime);
		}
		
		// Reports false if the owning rule container was marked for removal during the wait.
		results_func(!myContainer.markedForRemove);
		
		yield break;
	}
}

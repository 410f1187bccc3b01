using UnityEngine;
using System.Collections;

/// <summary>
/// Fades out, follows the nearest critter for a while, then cuts to a static camera and moves on to
/// the next camera.
/// </summary>
public class WMTimesSquareFollowFishMoment : WMResponseBase
{
	private CritterInfo theCritter;
	private Vector3 finalDir;
	
	public float followFishTime = 8.0f;
	public float allowFishToLeaveTime = 2.5f;
	
	public override void Run()
	{
		//do a little guard here, THIS SHOULD ONLY BE A TS RULE, and this is a stupid thing to do, but also hard to guard against
		if (SphereManager.GetCurrentSphere() == SphereDataManager.galleryBaseSphereID || SphereManager.GetCurrentSphere() == 16)
			return;
		
		GraffitiCameraMode.blockSwitches = true;
		
		StartCoroutine(_PreStart());
	}
	
	private IEnumerator _PreStart ()
	{
		// Waits for any camera fade already in progress so the two fades don't overlap.
		while (GraffitiCameraMode.FadeToNewCameraActive)
		{
			yield return new WaitForSeconds(0.5f);
		}
		
		GUIMasterManager.StartCameraFadeToBlack(0.5f, FadeFinished, false);
	}
	
	private void FadeFinished (object arg)
	{
		GameObject startObj = SimManager.GetClosestCameraTarget(true);
		
		// On either early return the screen fades back in and switches are unblocked.
		if (startObj == null)
		{
			RecoverView();
			return;
		}
		
		theCritter = SimInstance.Instance.GetCritterInfoForObject(startObj);
		
		if (theCritter == null)
		{
			RecoverView();
			return;
		}
		
		GraffitiCameraMode.blockSwitches = false;
		
		CameraManager.SwitchToTarget(startObj, CameraType.FollowBehindCamera);

		GraffitiCameraMode.blockSwitches = true;
		
		StartCoroutine(_InternalUpdate());
		
		GUIMasterManager.StartCameraFadeFromBlack(0.5f, SecondFadeFinished, false);
	}
	
	private void RecoverView ()
	{
		GraffitiCameraMode.blockSwitches = false;
		GUIMasterManager.StartCameraFadeFromBlack(0.5f);
	}
	
	private void SecondFadeFinished (object arg)
	{
		// Sends the followed critter out of the scene once it is in view.
		SimInstance.Instance.LeaveScene(theCritter, true);
	}
	
	//show up for a little bit, then do a regular swim operation - might want to add the option to come in from outside
	private IEnumerator _InternalUpdate ()
	{
		yield return new WaitForSeconds(followFishTime);
		
		GraffitiCameraMode.blockSwitches = false;
		
		CameraManager.SwitchToCamera(CameraType.StaticCamera);
		
		GraffitiCameraMode.blockSwitches = true;
		
		yield return new WaitForSeconds(allowFishToLeaveTime);
		
		GraffitiCameraMode.blockSwitches = false;
		
		CameraManager.GotoNextCamera(false);
	}
}

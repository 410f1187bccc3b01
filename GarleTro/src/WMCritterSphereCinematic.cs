using System.Collections;
using System;

using UnityEngine;

/// <summary>
/// Cinematic response built around one critter: an intro camera, then either a timed free-swim sim
/// or a randomly chosen middle section, then the outro camera and travel back to the previous
/// sphere.
/// </summary>
public class WMCritterSphereCinematic : WMResponseBase
{
	public BaseCameraMode introCamera;
	
	public BaseCameraMode outroCamera;

	public AnimationClip introCritterAnimation;

	public AnimationClip outroCritterAnimation;

	public UnityEngine.Object critterPrefab;

	public MiddleCinematicSection[] midSections;

	/// <summary>
	/// Probability of taking the free-swim sim after the intro; 0.35 means a roll below 0.35 starts
	/// the sim and anything else plays a middle section.
	/// </summary>
	public float midSimChoice = 0.35f;

	/// <summary>
	/// Seconds the free-swim sim runs before fading to black for the outro.
	/// </summary>
	public float simActiveTime = 60.0f;

	[HideInInspector]
	public CritterInfo myCritter;

	public Vector3 followCamOffset = new Vector3(-2000.0f, -600.0f, 3000.0f);

	public Vector3 critterSimOffset = new Vector3(0.0f, -450.0f, 0.0f);

	//so we can tell which sphere we're on when timers are up
	private int currentSphereID;

	/// <summary>
	/// Static, so it is shared by every instance; set true by Run and false in OnDestroy.
	/// </summary>
	public static bool isPlaying = false;

	//--PUBLIC METHODS--// 
	public override void Start ()
	{
		PelranoLog.Ben("CRITTER SPHERE CINEMATIC - BASE - START");
	}
	
    /// <summary>
    /// Registers every camera callback before jumping to the intro camera, so the intro's finish
    /// always has a handler.
    /// </summary>
    public override void Run()
    {
    	//playing the thematic music
        AudioSource myAud = gameObject.audio;
        if (myAud != null && myAud.clip != null)
        {
			// Drops other audio for the clip length plus one second, e.g. a 20 s clip gives 21 s.
			AudioManager.SetupVolumeDropScale(0.0f, myAud.clip.length + 1.0f);
			AudioManager.Instance.PlayAudio(myAud);
		}
    	
		//we need this to know whether it is actually appropriate to start the timers in the end of the sim
		currentSphereID = SphereManager.GetCurrentSphere();
    
        //add a critter that lives for the entire cinematic
    	myCritter = SimInstance.Instance.AddCritterAtLocation(critterPrefab, Vector3.zero, Quaternion.identity, 176);
        
        //add the anims (on the arf object) to the animbase so it knows about this anim
        myCritter.animBase.AddAnimation(introCritterAnimation);
        myCritter.animBase.AddAnimation(outroCritterAnimation);
        
        foreach (MiddleCinematicSection mid in midSections)
        {
			CinematicCameraMode midChoiceCam = mid.midCamera as CinematicCameraMode;
        	// Each middle camera is cast to CinematicCameraMode and used without a null check, so
        	// every entry in midSections must hold one.
        	midChoiceCam.SetFinishedCallback(MidCameraFinished);
        	myCritter.animBase.AddAnimation(mid.critterAnim);
        }
        
        myCritter.critterTransform.position = Vector3.zero;
        myCritter.critterTransform.rotation = Quaternion.identity;
        myCritter.animBase.PlayAnimation(introCritterAnimation, true, false);

        // Keeps the critter out of migration handling for the length of the cinematic.
        myCritter.migrator = false;
        
        CinematicCameraMode cinCam = introCamera as CinematicCameraMode;
        cinCam.SetFinishedCallback(IntroCameraFinished);
        
        cinCam = outroCamera as CinematicCameraMode;
        cinCam.SetFinishedCallback(OutroCameraFinished);
        
        //get cam/timers into place to start
        CameraManager.JumpToCameraMasterIndex(introCamera.masterIndex);
        
        //stop the camera from switching so it doesn't pop to something else
        GraffitiCameraMode.blockSwitches = true;
    
        isPlaying = true;
    }
    
    //--COROUTINES--//    
    private IEnumerator _SimTimer ()
	{
		// Captures the sphere ID at Run so that a travel or reload during the wait can be detected
		// afterwards.
		yield return new WaitForSeconds(simActiveTime);
		
		//*** we use these checks so the hardcoded amount of time doesn't get messed up by proximity
		//if this isn't true, it means the render was tossed somehow, we shouldn't do anything
		if (SphereManager.GetCurrentSphere() != currentSphereID || SphereManager.IsLoadingSphere())
		{
			yield break;
		}
		
		CinematicCameraMode cinCam = introCamera as CinematicCameraMode;
		GUIMasterManager.StartCameraFadeToBlack(cinCam.switchFadeTime, SimActiveFadeFinished, null);
	}
    
    //--PRIVATE METHODS--//  
    private void PlayOutCinematic()
    {
		Debug.Log("TRIGGERING END!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
    	//turn bend data on for the critter and trigger the end animation
		myCritter.critterBendData.OFF = true;
		myCritter.critterTransform.position = Vector3.zero;
		myCritter.critterTransform.rotation = Quaternion.identity;
		myCritter.animBase.PlayAnimation(outroCritterAnimation, true, false);
		
		// Switches are unblocked only long enough for the jump to go through, then blocked again
		// so nothing else takes over the camera.
		GraffitiCameraMode.blockSwitches = false;
		
		//jump to the outro camera and fade in from black
		CameraManager.JumpToCameraMasterIndex(outroCamera.masterIndex);

		GraffitiCameraMode.blockSwitches = true;
		
		CinematicCameraMode cinCam = outroCamera as CinematicCameraMode;
		GUIMasterManager.StartCameraFadeFromBlack(cinCam.switchFadeTime, null, null);
    }
    
    //--FinishedCallback--// 
    private void SimActiveFadeFinished (object arg)
	{		
		//if we've travelled out or something, don't play the outro
		if (SphereManager.GetCurrentSphere() != currentSphereID || SphereManager.IsLoadingSphere())
		{
			//just fade back in from black
			CinematicCameraMode cinCam = outroCamera as CinematicCameraMode;
			GUIMasterManager.StartCameraFadeFromBlack(cinCam.switchFadeTime, null, null);
			
			return;
		}
		else
		{
			//play the end stuff if the fade to black is finished
			PlayOutCinematic();
		}
	}
	
	//this is called to un-pause the critter sim, turn off bend data on all the critters so they can swim
	private void IntroCameraFinished (BaseCameraMode the_camera)
    {    	
    	//roll to decide between starting the sim and doing a mid critter section instead
    	float rand = UnityEngine.Random.value;
    	
    	// Random.value lies in [0, 1], so midSimChoice 0 never starts the sim and 1 always does.
    	if (rand < midSimChoice)
    	{
			Debug.Log("STARTING THE SIM!");
    		
    		myCritter.generalSpeciesData.switchBehavior = true;
    		myCritter.critterBendData.OFF = false;
    		myCritter.generalMotionData.currentSpeed = myCritter.swimFreeData.swimSpeed;

	    	myCritter.critterTransform.position += critterSimOffset;
    		
    		//move the cam to a place more behind the fish
    		RopeAndStickCameraMode.SetPos(followCamOffset);

			//stop the camera from switching so it doesn't pop to something else
			GraffitiCameraMode.blockSwitches = false;
			
			//this force-switches to the guy
			CameraManager.SwitchToTarget(myCritter.critterObject, CameraType.FollowBehindCamera);
			
			//set the cam back so we can't leave
			GraffitiCameraMode.blockSwitches = true;
			
			StartCoroutine(_SimTimer());
		}
		else
		{
			//choose at random what mid non-sim section to do
			int choice = UnityEngine.Random.Range(0, midSections.Length);
			
			Debug.Log("CHOOSING A MID_SECTION ! " + choice);
			
			//force yourself to switch to that environment & that camera
			MiddleCinematicSection middle = midSections[choice];
			//tell the critter to change to that area
			myCritter.critterTransform.position = Vector3.zero;
			myCritter.critterTransform.rotation = Quaternion.identity;
			myCritter.animBase.PlayAnimation(middle.critterAnim, true, false);

			//stop the camera from switching so it doesn't pop to something else
			GraffitiCameraMode.blockSwitches = false;
			
			CameraManager.JumpToCameraMasterIndex(middle.midCamera.masterIndex);

			GraffitiCameraMode.blockSwitches = true;				
		}
    }

	//the mid thing finished, go to the outro
	private void MidCameraFinished (BaseCameraMode the_camera)
	{
		PlayOutCinematic();
	}
	
	//this is what actually boots us from the sphere and puts the player back to where they were
	private void OutroCameraFinished (BaseCameraMode the_camera)
	{	
		// Taking the player back to the previous sphere destroys this response, which is where
		// OnDestroy clears the flags.
		int lastSphere = SphereManager.GetPreviousSphere();
		GUIStateManager.TravelToSphere(lastSphere);
        
        //re-enable this so the cams work right on this sphere
        GraffitiCameraMode.blockSwitches = false;
	}
	
	//this gets called to trigger the critter to be setup for migration
	public void InitializeCritter ()
	{
		// May run from a timeout after the cinematic, so partly torn-down critter data is
		// tolerated.
		if (myCritter == null || myCritter.generalSpeciesData == null || myCritter.critterBendData == null)
			return;
		
		myCritter.generalSpeciesData.switchBehavior = true;
		myCritter.critterBendData.OFF = false;
	}
	
	//clean up some things when we're about to be destroyed
	public override void OnDestroy ()
	{
		base.OnDestroy();
		
		isPlaying = false;
		
		//to be safe depending where in the routine this is; if the parent is destroyed and something didnt go right
		GraffitiCameraMode.blockSwitches = false;
	}
}

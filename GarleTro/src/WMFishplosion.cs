using UnityEngine;
using System.Collections;

/// <summary>
/// Finale response: gathers small free-swimming critters into a shrinking spinning tornado around
/// one point, then sends them all out of the scene with a growing speed multiplier.
/// </summary>
public class WMFishplosion : WMResponseBase
{
	//the camera that is locked to during the fishplosion
	public BaseCameraMode lockAtCamera;
	
	//this is the point that all the critters spin around before the explosion
	public GameObject pointOfTogetheredness;
	
	/// <summary>
	/// Tornado tuning: height is the spread of per-critter heights, radius shrinks by radiusSpeed
	/// each second, and spin speed grows by radialSpeedAccel each second, all in degrees or units.
	/// </summary>
	public float height = 250.0f;
	public float radius = 200.0f;
	public float radiusSpeed = 50.0f;
	public float radialSpeed = 50.0f;
	public float radialSpeedAccel = 180.0f;
	
	//time after the final explosion to start the credits
	public float timeAfterExplosionToStartCredits = 5.0f;
	
	//wait this many real-time seconds till gathering starts
	public float comeTogetherTime = 20.0f;
	//how much the speed mult changes every second, and how fast it can get to
	public float comeTogetherSpeedAccel = 0.2f;
	public float comeTogetherSpeedMax = 1.5f;
	
	//wait this many seconds till the fishplosion happens
	public float fishplosionTime = 1.0f;
	//how much the speed mult increases as things go on for increasing dramatic effect
	public float explosionSpeedAccel = 1.0f;
	
	//this is how often things update, and the time checked to change stages
	public float updateTimer = 0.05f;
	
	private Vector3 comeTogetherPoint;
	
	//this stat the speed mult at 1 and lets it go on till we hit fishplosion time
	private float speedMult = 1.0f;
	//this is the fake countdown used when not running in times square
	private float testTimer = 30.0f;
	
	//this is used to gather the critters back in
	private float radialOffset;
	private float[] heights;
	private float[] radialOffsets;
	
	private FishplosionStates fishplosionState;
	
	public override void Run()
	{
		//start off in the nothing state, that updates and goes to the next after startup minimal stuff
		fishplosionState = FishplosionStates.Nothing;
		
		comeTogetherPoint = pointOfTogetheredness.transform.position;
		
		//prevent the dynamic system from doing it's sim stuff and from switching things around
		SwimFree.forceMe = true;
		// These overrides are lifted again when the explosion stage starts.
		AI.blockChecks = true;
		
		//always force the camera to the one we need, so don't allow regular switching
		if (lockAtCamera != null)
		{
			CameraManager.JumpToCameraMasterIndex(lockAtCamera.masterIndex);

			GraffitiCameraMode.blockSwitches = true;
		}
		
		//find the right ones and force them to go into the swim state so they can actually move; note: if a critter is in a bad enough spot,
		//it may not be able to move in SwimFree properly and therefor not make it out to the tornado; most state switching is suspended though
		for (int i = 0; i < SimInstance.Instance.crittersInPopulation; i++)
		{
			CritterInfo tempC = SimInstance.Instance.critters[i];
			
			if (tempC != null)
			{
				tempC.generalSpeciesData.switchBehavior = true;
			}
		}
		
		StartCoroutine(_internalUpdate());
	}
	
	private void SetupTheTornado ()
	{
		// Arrays are sized to the population at gather time; TornadoTheCritters indexes them by
		// the live count, so the population must not grow after this.
		int count = SimInstance.Instance.crittersInPopulation;
		
		heights = new float[count];
		radialOffsets = new float[count];
		
		for (int i = 0; i < count; i++)
		{
			heights[i] = Random.Range(0.0f, height);
			// The int overload gives whole degrees from -180 to 179.
			radialOffsets[i] = Random.Range(-180, 180);
		}
	}
	
	private void TornadoTheCritters ()
	{
		// Runs once per update tick, so rates are scaled by updateTimer; with defaults, radius
		// falls 2.5 units a tick and reaches zero after 4 s, then holds there.
		radialSpeed += (radialSpeedAccel * updateTimer);
		radialOffset += (radialSpeed * updateTimer);
		
		radialOffset = MathfExt.WrapAngle(radialOffset);
		
		radius = Mathf.Max(radius - (radiusSpeed * updateTimer), 0.0f);
		
		for (int i = 0; i < SimInstance.Instance.crittersInPopulation; i++)
		{
			CritterInfo cInfo = SimInstance.Instance.critters[i];
			
			// Only small or medium critters in free swim that aren't leaving or avoiding anything
			// get steered.
			if (cInfo != null && !cInfo.markedForRemove && !cInfo.generalSpeciesData.isExitingScene && !cInfo.generalMotionData.avoidFish
				&& cInfo.generalSpeciesData.mySize != SpeciesSize.HUGE
				&& cInfo.generalSpeciesData.mySize != SpeciesSize.LARGE
				&& !cInfo.generalMotionData.avoidGround
				&& cInfo.generalSpeciesData.myCurrentBehaviorType == SwimBehaviorType.SWIM_FREE)
			{
				SwimFreeData swf = cInfo.swimFreeData;
				Vector3 origin = comeTogetherPoint + (Vector3.up * heights[i]);
				float radDeg = MathfExt.WrapAngle(radialOffset + radialOffsets[i]);
				
				Vector3 radOffset = MathfExt.YawVector(Vector3.forward, radDeg * Mathf.Deg2Rad);
				
				origin += radOffset * radius;
				
				Vector3 dir = origin - cInfo.critterTransform.position;
				
				swf.desiredDirection = dir;
				// A long heading timer keeps the set direction from being replaced before the next
				// tick.
				swf.headingTimer = 10.0f;
				
				cInfo.generalMotionData.useAvoidance = false;
			}
		}
	}
	
	//--COROUTINES-START--//
	//this is a non-standard way to do this; since there's no visuals being dependant on seconds and time these coroutines just run behind the scenes updating variables in the sim class
	private IEnumerator _internalUpdate ()
	{
		//if you're testing this in some sphere that doesn't have times square set, this must set to false
		bool testing = !TimesSquareManager.isTimesSquare;

		// Never ends on its own; it stops only when this component is disabled or destroyed.
		while (true)
		{
			yield return new WaitForSeconds(updateTimer);
			
			//this timer is used for testing, ts can only know when it's time to go by looking at server time
			testTimer -= updateTimer;
			
			//if we're not running this way, use the fake timer, otherwise times square info
			float use_time = testing ? testTimer : TimesSquareManager.MillisecondsUntilFinale / 1000.0f;
			
			switch (fishplosionState)
			{
				case FishplosionStates.Nothing:
				
					//wait for some amount of time; in times square say 90 seconds from the finale, when there's one camera, it can see everything, and nothing gets culled
					if (use_time < comeTogetherTime)
					{
						SetupTheTornado();
						
						fishplosionState = FishplosionStates.ComingTogether;
					}
				break;
				
				case FishplosionStates.ComingTogether:
					// With defaults, the multiplier climbs 0.01 a tick and caps at 1.5 after 50 s.
					speedMult += (comeTogetherSpeedAccel * updateTimer);
					if (speedMult > comeTogetherSpeedMax)
						speedMult = comeTogetherSpeedMax;
					
					SimInstance.Instance.speedMult = speedMult;
					
					TornadoTheCritters();

					if (use_time < fishplosionTime)
					{
						fishplosionState = FishplosionStates.Fishplosion;
						
						//tell the critters to kill themselves so they don't hang around forever
						SimInstance.Instance.AllCrittersLeaveScene();
						
						//stop all the prist timing so they don't mess with the sim anymore
						DynamicCritterManager.paused = true;
						
						//give the dynamic stuff control of the critters again
						AI.blockChecks = false;
						SwimFree.forceMe = false;
					}
				break;
				
				case FishplosionStates.Fishplosion:
					// No cap in this stage; the multiplier keeps rising until the response is
					// destroyed.
					speedMult += (explosionSpeedAccel * updateTimer);
					SimInstance.Instance.speedMult = speedMult;
				break;
			}
		}
	}
	//--COROUTINES-END--//
}

/*
 * Switches a particle emitter and its child emitters on or off. Also provides coroutines that turn
 * a transform or rigidbody over a duration by feeding a growing fraction to the blend helpers each
 * frame.
 */
using UnityEngine;
using System.Collections;

namespace Galnenix
{
	public static class ParticleEmitterExtension 
	{
		public static void SetEnabledRecursively(this ParticleEmitter emitter, bool enable)
		{
			emitter.enabled = enable;
			
			// GetComponentsInChildren also returns the emitters on this object, this one included,
			// and skips inactive children.
			ParticleEmitter[] emitters = emitter.GetComponentsInChildren<ParticleEmitter>();
			foreach(ParticleEmitter childEmitter in emitters) 
			{
				childEmitter.enabled = enable;
			}
		}
	}

	public static class Rotate 
	{	
		public static IEnumerator Transform(Transform transformToRotate, Quaternion startRotation, Quaternion endRotation, float time)
		{
			float elapsedTime = 0.0f;
			
			// With a time of 2 and frames of 0.5 s, the fraction goes 0.25, 0.5, 0.75, 1.0 and
			// then the loop stops.
			float speed = 1.0f / time;
			
			while (elapsedTime < 1.0f)
			{
				// The fraction is not clamped here, so the last value passed can exceed 1, for
				// example 1.1.
				elapsedTime += (Time.deltaTime * speed);
				
				transformToRotate.LerpRotation(startRotation, endRotation, elapsedTime);
				
				yield return null;
			}
		}
		
		public static IEnumerator Transform(Transform transformToRotate, Vector3 startRotation, Vector3 endRotation, float time)
		{
			float elapsedTime = 0.0f;
			
			float speed = 1.0f / time;
			
			while (elapsedTime < 1.0f)
			{
				elapsedTime += (Time.deltaTime * speed);

				transformToRotate.LerpRotation(startRotation, endRotation, elapsedTime);
				
				yield return null;
			}
		}
		
		public static IEnumerator Rigidbody(Rigidbody transformToRotate, Vector3 startRotation, Vector3 endRotation, float time)
		{
			float elapsedTime = 0.0f;
			
			float speed = 1.0f / time;
			
			while (elapsedTime < 1.0f)
			{
				elapsedTime += (Time.deltaTime * speed);
				
				transformToRotate.LerpMoveRotation(startRotation, endRotation, elapsedTime);
				
				yield return null;
			}
		}
	}
}

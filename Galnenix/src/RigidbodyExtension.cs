/*
 * Drives a rigidbody toward a position or rotation through Rigidbody.MovePosition and
 * MoveRotation. Each method takes a start, an end and a fraction, blends them with a Galnenix.Math
 * curve and applies the result. The caller must call it again with a growing fraction, as
 * Rotate.Rigidbody does each frame. Positions are blended as vectors. Rotations are blended as
 * Euler angles and rebuilt with Quaternion.Euler, except for the quaternion overload of
 * LerpMoveRotation, which uses Quaternion.Lerp.
 */
using UnityEngine;

namespace Galnenix
{
	public static class RigidBodyExtension 
	{	
		/// <summary>
		/// The start is not remembered, so callers pass the same start on every step.
		/// </summary>
		public static void LerpMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3Lerp(positionFrom, positionTo, time));
		}

		/// <summary>
		/// Blends the quaternions themselves; Quaternion.Lerp clamps the fraction to 0..1, and no
		/// Euler conversion is involved.
		/// </summary>
		public static void LerpMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Lerp(positionFrom, rotationTo, time));
		}
		
		/// <summary>
		/// Euler angles are blended as plain numbers, so going from 350 to 10 degrees on one axis
		/// covers 340 degrees instead of 20.
		/// </summary>
		public static void LerpMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Lerp(positionFrom, rotationTo, time)));
		}

		/// <summary>
		/// Has the same shape as LerpMovePosition but passes the fraction to Math.Vector3Hermite;
		/// the curve families below repeat this pattern.
		/// </summary>
		public static void HermiteMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3Hermite(positionFrom, positionTo, time));
		}
		
		/// <summary>
		/// eulerAngles gives each axis in 0..360, so the same wrap applies: a start of 350 and an
		/// end of 10 are blended across 340 degrees.
		/// </summary>
		public static void HermiteMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Hermite(positionFrom.eulerAngles, rotationTo.eulerAngles, time)));
		}
		
		public static void HermiteMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Hermite(positionFrom, rotationTo, time)));
		}

		/// <summary>
		/// The Sinerp, Coserp, Berp, Clerp and SmoothStep sets each offer a position move, a
		/// quaternion rotation routed through eulerAngles, and an Euler rotation.
		/// </summary>
		public static void SinerpMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3Sinerp(positionFrom, positionTo, time));
		}
		
		public static void SinerpMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Sinerp(positionFrom.eulerAngles, rotationTo.eulerAngles, time)));
		}
		
		public static void SinerpMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Sinerp(positionFrom, rotationTo, time)));
		}

		public static void CoserpMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3Coserp(positionFrom, positionTo, time));
		}
		
		public static void CoserpMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Coserp(positionFrom.eulerAngles, rotationTo.eulerAngles, time)));
		}
		
		public static void CoserpMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Coserp(positionFrom, rotationTo, time)));
		}

		public static void BerpMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3Berp(positionFrom, positionTo, time));
		}
		
		public static void BerpMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Berp(positionFrom.eulerAngles, rotationTo.eulerAngles, time)));
		}
		
		public static void BerpMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Berp(positionFrom, rotationTo, time)));
		}

		public static void ClerpMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3Clerp(positionFrom, positionTo, time));
		}
		
		public static void ClerpMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Clerp(positionFrom.eulerAngles, rotationTo.eulerAngles, time)));
		}
		
		public static void ClerpMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3Clerp(positionFrom, rotationTo, time)));
		}

		/// <summary>
		/// These wrappers pass the fraction through unchanged, so how far it may go outside 0..1
		/// depends on the Math curve used.
		/// </summary>
		public static void SmoothStepMovePosition(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 positionTo, float time)
		{
			rigidbody.MovePosition(Math.Vector3SmoothStep(positionFrom, positionTo, time));
		}
		
		public static void SmoothStepMoveRotation(this Rigidbody rigidbody, Quaternion positionFrom, Quaternion rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3SmoothStep(positionFrom.eulerAngles, rotationTo.eulerAngles, time)));
		}
		
		public static void SmoothStepMoveRotation(this Rigidbody rigidbody, Vector3 positionFrom, Vector3 rotationTo, float time)
		{
			rigidbody.MoveRotation(Quaternion.Euler(Math.Vector3SmoothStep(positionFrom, rotationTo, time)));
		}
	}
}

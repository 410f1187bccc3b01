using System;
using System.Collections.Generic;
using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Extensions for UnityEngine's MonoBehaviour class.
	/// </summary>
	public static class MonoBehaviourExtension
	{
		/// <summary>
		/// Adds a child to the Transform of the given MonoBehaviour.
		/// </summary>
		/// <returns>Array of same size as the componentTypes passed in as a param with each being a result of a GameObject.AddComponent.</returns>
		/// <param name="behaviour">Behaviour who's Transform will be the parent of the new child GameObject.</param>
		/// <param name="childName">Child name for the new GameObject.</param>
		/// <param name="componentTypes">Array of componentTypes to add to the new child GameObject.</param>
		public static Component[] AddChildWithComponents(this MonoBehaviour behaviour, string childName, params Type[] componentTypes )
		{
			GameObject child = new GameObject ( childName );
			// The child keeps its world position when it is parented, because assigning parent
			// does that.
			child.transform.parent = behaviour.gameObject.transform;
			return AddComponentsToChild ( child, componentTypes );
		}

		// Add components to a new GameObject.
		private static Component[] AddComponentsToChild( GameObject go, params Type[] componentTypes )
		{
			// The output order matches componentTypes. AddComponent can return null for a type
			// that cannot be added.
			var components = new List<Component> ( componentTypes.Length );
			foreach ( Type componentType in componentTypes )
			{
				Component component = go.AddComponent ( componentType );
				components.Add ( component );
			}
			return components.ToArray ();
		}

		/// <summary>
		/// Adds a child to the Transform of the given MonoBehaviour.
		/// </summary>
		/// <returns>Result of a Gameobject.AddComponent call adding to the new child GameObject.</returns>
		/// <param name="behaviour">Behaviour who's Transform will be the parent of the new child GameObject.</param>
		/// <param name="childName">Child name for the new GameObject.</param>
		/// <param name="componentType">Type of Component to add to the new child GameObject.</param>
		public static Component AddChildWithComponent(this MonoBehaviour behaviour, string childName, Type componentType )
		{
			GameObject child = new GameObject ( childName );
			child.transform.parent = behaviour.gameObject.transform;
			// The child is created even if AddComponent fails.
			return child.AddComponent ( componentType );
		}

		/// <summary>
		/// Sets whether or not the behaviours are enabled recursively within the MonoBehaviour
		/// tree.
		/// </summary>
		/// <param name="behaviour">Behaviour to be recursed down from to set enabled value.</param>
		/// <param name="enable">True to set MonoBehaviours to be enabled, and false otherwise.</param>
		public static void SetEnabledRecursively( this MonoBehaviour behaviour, bool enable )
		{
			behaviour.enabled = enable;
			// The result includes the behaviour itself and only the children that are active.
			MonoBehaviour[] behaviours = behaviour.GetComponentsInChildren<MonoBehaviour> ();
			foreach ( MonoBehaviour mono in behaviours )
			{
				mono.enabled = enable;
			}
		}

		/// <summary>
		/// Linearly interpolates a Transform's position from a known starting point to a
		/// known ending Position over a given period of time. Uses MoveTransform in the
		/// cause that one wishes to use a Coroutine in their own MonoBehaviour
		/// </summary>
		/// <param name="transformToMove">The Transform you want to move across the game world.</param>
		/// <param name="positionFrom">The position to start the MonoBehaviour from.</param>
		/// <param name="positionTo">The position to go to for the MonoBehaviour.</param>
		/// <param name="timeItTakesToMove">The amount of time it should take to go from the
		/// beginning point and to the end point.</param>
		public static void LerpPositionOverTime( this MonoBehaviour monoBehaviour, Transform transformToMove, Vector3 positionFrom, Vector3 positionTo, float timeItTakesToMove )
		{
			// The coroutine belongs to monoBehaviour, so disabling or destroying it stops the
			// movement.
			monoBehaviour.StartCoroutine ( Move.LerpTransform (
				transformToMove, positionFrom, positionTo, timeItTakesToMove ) );
		}

		/// <summary>
		/// Linearly interpolates a Transform's rotation from a known starting point to a
		/// known ending Rotation over a given period of time. Uses MoveTransform in the
		/// cause that one wishes to use a Coroutine in their own MonoBehaviour
		/// </summary>
		/// <param name="transformToRotate">The Transform you want to rotate across the game world.</param>
		/// <param name="rotationFrom">The rotation to start the MonoBehaviour from.</param>
		/// <param name="rotationTo">The rotation to go to for the MonoBehaviour.</param>
		/// <param name="timeItTakesToRotate">The amount of time it should take to go from the
		/// beginning point and to the end point.</param>
		public static void LerpRotationOverTime( this MonoBehaviour monoBehaviour, Transform transformToRotate, Quaternion rotationFrom, Quaternion rotationTo, float timeItTakesToRotate )
		{
			// The coroutine is tied to monoBehaviour's lifetime, not to the transform being
			// rotated.
			monoBehaviour.StartCoroutine ( Rotate.Transform (
				transformToRotate, rotationFrom, rotationTo, timeItTakesToRotate ) );
		}

		/// <summary>
		/// Linearly interpolates a Transform's rotation from a known starting point to a
		/// known ending Rotation over a given period of time. Uses MoveTransform in the
		/// cause that one wishes to use a Coroutine in their own MonoBehaviour
		/// </summary>
		/// <param name="transformToRotate">The Transform you want to rotate across the game world.</param>
		/// <param name="rotationFrom">The rotation to start the MonoBehaviour from.</param>
		/// <param name="rotationTo">The rotation to go to for the MonoBehaviour.</param>
		/// <param name="timeItTakesToRotate">The amount of time it should take to go from the
		/// beginning point and to the end point.</param>
		public static void LerpRotationOverTime( this MonoBehaviour monoBehaviour, Transform transformToRotate, Vector3 rotationFrom, Vector3 rotationTo, float timeItTakesToRotate )
		{
			// This overload passes Euler vectors straight to Rotate.Transform.
			monoBehaviour.StartCoroutine ( Rotate.Transform (
				transformToRotate, rotationFrom, rotationTo, timeItTakesToRotate ) );
		}
	}
}

/*
 * Sets enabled on a behaviour and on every Behaviour found on its GameObject and its active
 * children.
 */
using UnityEngine;

namespace Galnenix
{
	public static class BehaviourExtension 
	{
		public static void SetEnabledRecursively(this Behaviour behaviour, bool enable)
		{
			behaviour.enabled = enable;
			
			Behaviour[] behaviours = behaviour.GetComponentsInChildren<Behaviour>();
			
			foreach (Behaviour childBehaviour in behaviours) 
			{
				childBehaviour.enabled = enable;
			}
		}
	}
}

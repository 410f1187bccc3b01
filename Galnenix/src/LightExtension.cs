/*
 * Sets a light's colour partway between two colours by Color.Lerp.
 */
using UnityEngine;

namespace Galnenix
{
	public static class LightExtension 
	{
		public static void LerpColor(this Light value, Color from , Color to, float time)
		{
			value.color = Color.Lerp(from, to, time);
		}
	}
}

using System;
using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Class representing randomized Vector2 values, with the ability to choose individually
	/// what axes one would like randomized
	/// </summary>
	[Serializable]
	public class RandomVector2
	{
		/// <summary>
		/// Whether this variable should be randomized
		/// </summary>
		/// <returns><c>true</c>, if is use was ised, <c>false</c> otherwise.</returns>
		public bool IsUse()
		{
			// Randomization counts as in use when either axis has Use set.
			return X.Use || Y.Use;
		}

		/// <summary>
		/// Each axis is a separate RandomFloat, so every axis keeps its own Use flag.
		/// </summary>
		public RandomFloat X = new RandomFloat();
		public RandomFloat Y = new RandomFloat();
	}
}

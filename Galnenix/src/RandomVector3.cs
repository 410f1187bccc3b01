using System;
using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Class containing randomized Vector3 values, whereby one can choose whether each 
	/// axis is randomized or not
	/// </summary>
	[Serializable]
	public class RandomVector3
	{
		/// <summary>
		/// Whether this variable should be randomized
		/// </summary>
		/// <returns><c>true</c>, if is use was ised, <c>false</c> otherwise.</returns>
		public bool IsUse()
		{
			// Randomization counts as in use when at least one axis has Use set, so a single
			// enabled axis is enough to return true.
			return X.Use || Y.Use || Z.Use;
		}

		/// <summary>
		/// Each axis is a separate RandomFloat, so every axis keeps its own Use flag.
		/// </summary>
		public RandomFloat X = new RandomFloat();
		public RandomFloat Y = new RandomFloat();
		public RandomFloat Z = new RandomFloat();
	}
}

using System;
using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Static class for using random number generation
	/// </summary>
	public class Random
	{
		/// <summary>
		/// This one shared instance backs NextBytes. Everything else here draws from
		/// UnityEngine.Random and its seed.
		/// </summary>
		private static readonly System.Random StaticSystemRandom = new System.Random ();

		/// <summary>
		/// Gets a Random Integer with MaxValue as the bounds of that number
		/// </summary>
		/// <returns>The next.</returns>
		public static int Next()
		{
			// UnityEngine.Random's integer Range excludes its maximum, so this never returns
			// int.MaxValue.
			return NextInt ( int.MaxValue );
		}

		/// <summary>
		/// Gets a Random Float with MaxValue as the bounds of that number
		/// </summary>
		/// <returns>The next.</returns>
		public static float NextFloat()
		{
			// The result spans [0, float.MaxValue], so it is almost never a small number.
			return NextFloat( float.MaxValue );
		}

		/// <summary>
		/// Gets a Random Integer in the range of [0, maxValue)
		/// </summary>
		/// <returns>The next int.</returns>
		/// <param name="maxValue">Max value.</param>
		public static int NextInt( int maxValue )
		{
			return Range ( 0, maxValue );
		}

		/// <summary>
		/// Gets a Random Float in the range of [0, maxValue)
		/// </summary>
		/// <returns>The next float.</returns>
		/// <param name="maxValue">Max value.</param>
		public static float NextFloat( float maxValue )
		{
			return Range ( 0.0f, maxValue );
		}

		/// <summary>
		/// Gets a Random Integer in a range between minValue, maxValue
		/// </summary>
		/// <returns>The range.</returns>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		public static int Range( int minValue, int maxValue )
		{
			// The integer overload excludes maxValue. For example, Range(0, 3) gives 0, 1 or 2.
			return UnityEngine.Random.Range ( minValue, maxValue );
		}

		/// <summary>
		/// Gets a Random Float in a range between minValue, maxValue
		/// </summary>
		/// <returns>The range.</returns>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		public static float Range( float minValue, float maxValue )
		{
			// Unlike the int overload, the float overload of UnityEngine.Random.Range includes
			// maxValue.
			return UnityEngine.Random.Range ( minValue, maxValue );
		}

		/// <summary>
		/// Fills the given buffer with random bytes.
		/// </summary>
		/// <returns><c>true</c>, if the buffer was filled, <c>false</c> otherwise.</returns>
		/// <param name="buffer">The byte array that you'd like to be filled with values.</param>
		public static bool NextBytes( byte[] buffer )
		{
			try
			{
				StaticSystemRandom.NextBytes ( buffer );
			}
			catch ( ArgumentNullException exception )
			{
				Debug.LogWarning ( exception.Message );
				return false;
			}
			return true;
		}

		/// <summary>
		/// Gets the next bytes from seed.
		/// </summary>
		/// <returns>The next bytes from seed.</returns>
		/// <param name="buffer">Buffer.</param>
		/// <param name="seed">The seed used to generate the random numbers.</param>
		public static bool NextBytesFromSeed( byte[] buffer, int seed )
		{
			try
			{
				// A new generator is built on each call, so the same seed and length always give
				// the same bytes.
				var rnd = new System.Random (seed);
				rnd.NextBytes ( buffer );
			}
			catch ( ArgumentNullException exception )
			{
				Debug.LogWarning ( exception.Message );
				return false;
			}
			return true;
		}


		/// <summary>
		/// Gets a random value between 0.0 and 1.0
		/// </summary>
		/// <returns>The next double.</returns>
		public static double NextDouble()
		{
			// UnityEngine.Random.value is a float in [0, 1], widened here to double.
			return UnityEngine.Random.value;
		}

		/// <summary>
		/// Gets a Random Vector 2, which is a vector in a unit circle
		/// </summary>
		/// <returns>The next vector2.</returns>
		public static Vector2 NextVector2()
		{
			return UnityEngine.Random.insideUnitCircle;
		}

		/// <summary>
		/// Gets a Random Vector 2 between the values of minValue, maxValue
		/// </summary>
		/// <returns>The range.</returns>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		public static Vector2 Range( Vector2 minValue, Vector2 maxValue )
		{
			float x = Range ( minValue.x, maxValue.x );
			float y = Range ( minValue.y, maxValue.y );
			return new Vector2 ( x, y );
		}

		/// <summary>
		/// Gets a Random Vector 3, which is a vector in a unit sphere
		/// </summary>
		/// <returns>The next vector3.</returns>
		public static Vector3 NextVector3()
		{
			return UnityEngine.Random.insideUnitSphere;
		}

		/// <summary>
		/// Gets a Random Vector 3 between the values of minValue, maxValue
		/// </summary>
		/// <returns>The range.</returns>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		public static Vector3 Range( Vector3 minValue, Vector3 maxValue )
		{
			float x = Range ( minValue.x, maxValue.x );
			float y = Range ( minValue.y, maxValue.y );
			float z = Range ( minValue.z, maxValue.z );
			return new Vector3 ( x, y, z );
		}

		/// <summary>
		/// Gets a Random Vector 3, which is a vector on the surface of a unit sphere
		/// </summary>
		/// <returns>The next vector3 edge.</returns>
		public static Vector3 NextVector3Edge()
		{
			return UnityEngine.Random.onUnitSphere;
		}

		/// <summary>
		/// Gets a Random Quaternion
		/// </summary>
		/// <returns>The next quaternion.</returns>
		public static Quaternion NextQuaternion()
		{
			return UnityEngine.Random.rotation;
		}

		/// <summary>
		/// Gets a Random Quaternion from the values of minValue, maxValue
		/// </summary>
		/// <returns>The range.</returns>
		/// <param name="minValue">Minimum value.</param>
		/// <param name="maxValue">Maximum value.</param>
		public static Quaternion Range( Quaternion minValue, Quaternion maxValue )
		{
			// Euler angles come back in 0 to 360, so a range that crosses 0 degrees takes the long
			// way round. For example, 350 to 10 samples 10 to 350.
			Vector3 min = minValue.eulerAngles;
			Vector3 max = maxValue.eulerAngles;
			float x = Range ( min.x, max.x );
			float y = Range ( min.y, max.y );
			float z = Range ( min.z, max.z );
			return Quaternion.Euler ( x, y, z );
		}

		/// <summary>
		/// Gets the seed.
		/// </summary>
		/// <returns>The seed.</returns>
		public static int GetSeed()
		{
			// This uses UnityEngine.Random.seed, so it reads and sets the same state that every
			// Range call here draws from.
			return UnityEngine.Random.seed;
		}

		/// <summary>
		/// Sets the seed.
		/// </summary>
		/// <param name="seed">Seed.</param>
		public static void SetSeed( int seed )
		{
			UnityEngine.Random.seed = seed;
		}
	}
}

using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Vector4 extension.
	/// </summary>
	public static class Vector4Extension
	{
		/// <summary>
		/// Determines if a Vector4 is not a number
		/// </summary>
		/// <returns><c>true</c>, if any value of the Vector4 is NaN, <c>false</c> otherwise.</returns>
		/// <param name="value">The given Vector4 being evaluated.</param>
		public static bool IsNaN( this Vector4 value )
		{
			// Infinity is not NaN, so infinite components return false.
			return float.IsNaN ( value.x ) || float.IsNaN ( value.y ) || float.IsNaN ( value.z ) || float.IsNaN ( value.w );
		}

		/// <summary>
		/// Clamps a given Vector4 between a minimum value and a maximum value.
		/// </summary>
		/// <returns>The same Vector4, except clamped with a minimum and a maximum.</returns>
		/// <param name="value">Vector4 for which to perform a minimum and maximum clamp operation.</param>
		/// <param name="minimum">The minimum value the Vector4 is allowed to have.</param>
		/// <param name="maximum">The maximum value the Vector4 is allowed to have.</param>
		public static Vector4 Clamp( this Vector4 value, float minimum, float maximum )
		{
			// The same scalar bounds are applied to all four components.
			value.x = value.x.Clamp ( minimum, maximum );
			value.y = value.y.Clamp ( minimum, maximum );
			value.z = value.z.Clamp ( minimum, maximum );
			value.w = value.w.Clamp ( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Clamp the specified value, minimum and maximum.
		/// </summary>
		/// <returns>The clampe vector4.</returns>
		/// <param name="value">Value.</param>
		/// <param name="minimum">Minimum.</param>
		/// <param name="maximum">Maximum.</param>
		public static Vector4 Clamp( this Vector4 value, Vector4 minimum, Vector4 maximum )
		{
			// Each component is clamped by its matching component of minimum and maximum.
			value.x = value.x.Clamp ( minimum.x, maximum.x );
			value.y = value.y.Clamp ( minimum.y, maximum.y );
			value.z = value.z.Clamp ( minimum.z, maximum.z );
			value.w = value.w.Clamp ( minimum.w, maximum.w );
			return value;
		}

		/// <summary>
		/// Sets all the values of a Vector4 to a minimum degree of 0 and a maximum of 360.
		/// </summary>
		/// <returns>Value with x, y, z, and w set to be between 0 and 360.</returns>
		/// <param name="value">Value for whom's Vector4 values should be set between 0 and 360.</param>
		public static Vector4 ClampBetween0And360( this Vector4 value )
		{
			// All four components are wrapped, including w, even though Vector4 is not normally
			// used for angles.
			value.x = value.x.ClampBetween0And360WithWrap ();
			value.y = value.y.ClampBetween0And360WithWrap ();
			value.z = value.z.ClampBetween0And360WithWrap ();
			value.w = value.w.ClampBetween0And360WithWrap ();
			return value;
		}

		/// <summary>
		/// Increments each value of the passed in Vector4 with the increment values per value
		/// </summary>
		/// <returns>The incremented Vector4 with x += increment.x, etc.</returns>
		/// <param name="value">Vector4 who's values should be incremented</param>
		/// <param name="increment">Values to increment the Vector4 by</param>
		public static Vector4 IncrementDegrees( this Vector4 value, Vector4 increment )
		{
			// Each component is incremented through the float IncrementDegrees extension.
			value.x = value.x.IncrementDegrees ( increment.x );
			value.y = value.y.IncrementDegrees ( increment.y );
			value.z = value.z.IncrementDegrees ( increment.z );
			value.w = value.w.IncrementDegrees ( increment.w );
			return value;
		}

		/// <summary>
		/// Increments each value of the passed in Vector4 with the increment value
		/// </summary>
		/// <returns>The incremented Vector4 with x += increment, etc.</returns>
		/// <param name="value">Vector4 who's values should be incremented</param>
		/// <param name="increment">Value to increment the Vector4 by</param>
		public static Vector4 IncrementDegrees( this Vector4 value, float increment )
		{
			// The same increment is added to all four components.
			value.x = value.x.IncrementDegrees ( increment );
			value.y = value.y.IncrementDegrees ( increment );
			value.z = value.z.IncrementDegrees ( increment );
			value.w = value.w.IncrementDegrees ( increment );
			return value;
		}
	}
}

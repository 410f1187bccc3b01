using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Vector3 extension.
	/// </summary>
	public static class Vector3Extension
	{
		/// <summary>
		/// The fields are separated by periods rather than commas.
		/// </summary>
		private const string DebugText = "V3({0}. {1}. {2}. m: {3})";

		/// <summary>
		/// Debugs the Vector3 contents by using String.Format with {0} being x, {1} being
		/// y, {2} being z, and {3} being its vector's magnitude.
		/// </summary>
		/// <returns>The string with Vector3's contents.</returns>
		/// <param name="vector">Vector for whom's debug you'd like to print.</param>
		public static string DebugLog( this Vector3 vector )
		{
			// Each component uses the float DebugLog extension, so its formatting decides how the
			// numbers appear.
			return string.Format ( DebugText,
				vector.x.DebugLog (), vector.y.DebugLog (), vector.z.DebugLog (), vector.magnitude.DebugLog () );
		}

		/// <summary>
		/// Determines if a Vector3 is not a number
		/// </summary>
		/// <returns><c>true</c>, if any value of the Vector3 is NaN, <c>false</c> otherwise.</returns>
		/// <param name="value">The given Vector3 being evaluated.</param>
		public static bool IsNaN( this Vector3 value )
		{
			// Infinity is not NaN, so a vector with infinite components returns false.
			return float.IsNaN ( value.x ) || float.IsNaN ( value.y ) || float.IsNaN ( value.z );
		}

		/// <summary>
		/// Sets the x-value of a given Vector3 between its minimum and maximum values
		/// </summary>
		/// <returns>The clamped Vector3</returns>
		/// <param name="value">Vector3 for whom's x-axis values to clamp along</param>
		/// <param name="minimum">The given value's minimum value</param>
		/// <param name="maximum">The given value's maximum value</param>
		public static Vector3 ClampX( this Vector3 value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			// The default bounds leave finite values unchanged, and the caller must use the
			// returned copy.
			value.x = value.x.Clamp ( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Sets the y-value of a given Vector3 between its minimum and maximum values
		/// </summary>
		/// <returns>The clamped Vector3</returns>
		/// <param name="value">Vector3 for whom's y-axis values to clamp along</param>
		/// <param name="minimum">The given value's minimum value</param>
		/// <param name="maximum">The given value's maximum value</param>
		public static Vector3 ClampY( this Vector3 value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			value.y = value.y.Clamp ( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Sets the z-value of a given Vector3 between its minimum and maximum values
		/// </summary>
		/// <returns>The clamped Vector3</returns>
		/// <param name="value">Vector3 for whom's z-axis values to clamp along</param>
		/// <param name="minimum">The given value's minimum value</param>
		/// <param name="maximum">The given value's maximum value</param>
		public static Vector3 ClampZ( this Vector3 value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			value.z = value.z.Clamp ( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Sets the x-value of a given Vector3 between 0.0f and 1.0f
		/// </summary>
		/// <returns>The clamped Vector3</returns>
		/// <param name="value">Vector3 for whom's x-axis values to clamp along</param>
		public static Vector3 ClampXBetween0And1( this Vector3 value )
		{
			value.x = value.x.ClampBetween0And1 ();
			return value;
		}

		/// <summary>
		/// Sets the y-value of a given Vector3 between 0.0f and 1.0f
		/// </summary>
		/// <returns>The clamped Vector3</returns>
		/// <param name="value">Vector3 for whom's y-axis values to clamp along</param>
		public static Vector3 ClampYBetween0And1( this Vector3 value )
		{
			value.y = value.y.ClampBetween0And1 ();
			return value;
		}

		/// <summary>
		/// Sets the z-value of a given Vector3 between 0.0f and 1.0f
		/// </summary>
		/// <returns>The clamped Vector3</returns>
		/// <param name="value">Vector3 for whom's z-axis values to clamp along</param>
		public static Vector3 ClampZBetween0And1( this Vector3 value )
		{
			value.z = value.z.ClampBetween0And1 ();
			return value;
		}

		/// <summary>
		/// Sets the x-value, y-value, and z-value of the given Vector3 between 0 and 360.
		/// </summary>
		/// <returns>The clamped vector with all values clamped between 0 and 360</returns>
		/// <param name="value">Vector3 for whom to clamp all values.</param>
		public static Vector3 ClampBetween0And360( this Vector3 value )
		{
			// Values are wrapped rather than clamped, as the WithWrap helper name indicates, so
			// each component is handled on its own.
			value.x = value.x.ClampBetween0And360WithWrap ();
			value.y = value.y.ClampBetween0And360WithWrap ();
			value.z = value.z.ClampBetween0And360WithWrap ();
			return value;
		}

		/// <summary>
		/// Sets the x-value of the given Vector3 between 0 and 360.
		/// </summary>
		/// <returns>The clamped vector with x-value clamped between 0 and 360</returns>
		/// <param name="value">Vector3 for whom to clamp Vector3.x.</param>
		public static Vector3 ClampXBetween0And360( this Vector3 value )
		{
			value.x = value.x.ClampBetween0And360WithWrap ();
			return value;
		}

		/// <summary>
		/// Sets the y-value of the given Vector3 between 0 and 360.
		/// </summary>
		/// <returns>The clamped vector with y-value clamped between 0 and 360</returns>
		/// <param name="value">Vector3 for whom to clamp Vector3.y.</param>
		public static Vector3 ClampYBetween0And360( this Vector3 value )
		{
			value.y = value.y.ClampBetween0And360WithWrap ();
			return value;
		}

		/// <summary>
		/// Sets the z-value of the given Vector3 between 0 and 360.
		/// </summary>
		/// <returns>The clamped vector with z-value clamped between 0 and 360</returns>
		/// <param name="value">Vector3 for whom to clamp Vector3.z.</param>
		public static Vector3 ClampZBetween0And360( this Vector3 value )
		{
			value.z = value.z.ClampBetween0And360WithWrap ();
			return value;
		}

		/// <summary>
		/// Sets the x-value, y-value, and z-value of the given Vector3 from 0 to 360 again
		/// if they exceed 360 or go below 0.
		/// </summary>
		/// <returns>The incremented Vector3 with appropriate value overflow.</returns>
		/// <param name="value">Vector3 for whom's values should be incremented.</param>
		/// <param name="increment">increment.</param>
		public static Vector3 IncrementDegrees( this Vector3 value, Vector3 increment )
		{
			// Each axis wraps on its own through the float IncrementDegrees extension.
			value.x = value.x.IncrementDegrees ( increment.x );
			value.y = value.y.IncrementDegrees ( increment.y );
			value.z = value.z.IncrementDegrees ( increment.z );
			return value;
		}

		/// <summary>
		/// Sets the x-value, y-value, and z-value of the given Vector3 from 0 to 360 again
		/// if they exceed 360 or go below 0.
		/// </summary>
		/// <returns>The incremented Vector3 with appropriate value overflow.</returns>
		/// <param name="value">Vector3 for whom's values should be incremented.</param>
		/// <param name="increment">increment.</param>
		public static Vector3 IncrementDegrees( this Vector3 value, float increment )
		{
			// The same increment is added to all three axes.
			value.x = value.x.IncrementDegrees ( increment );
			value.y = value.y.IncrementDegrees ( increment );
			value.z = value.z.IncrementDegrees ( increment );
			return value;
		}

		/// <summary>
		/// Returns whether a Vector3 is approximately equal to a given value with a margin
		/// of error
		/// </summary>
		/// <returns><c>true</c>, if Vector3 was within the range of a point with error, <c>false</c> otherwise.</returns>
		/// <param name="value">Vector3 value being measured</param>
		/// <param name="about">The value the Vector3 is measured against</param>
		/// <param name="range">The maximum margin of error the values are allowed to have</param>
		public static bool Approx( this Vector3 value, Vector3 about, float range )
		{
			// Squared lengths avoid a square root. The strict comparison means a distance exactly
			// equal to range does not count, and a range of 0 never matches. For example, a range
			// of 0.1 compares against 0.01.
			return ( value - about ).sqrMagnitude < ( range * range );
		}
	}
}

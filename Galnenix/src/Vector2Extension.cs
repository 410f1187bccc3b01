/*
 * Provides debug formatting, NaN checks, clamping and angle wrapping for 2D vectors, each
 * returning a modified copy.
 */
using UnityEngine;

namespace Galnenix
{
	public static class Vector2Extension 
	{
		const string DebugText = "V2({0}. {1}. m: {2})";
		public static string DebugLog (this Vector2 vector)
		{
			return string.Format(DebugText, vector.x.DebugLog(), vector.y.DebugLog(), vector.magnitude.DebugLog());
		}
		
		public static bool IsNaN(this Vector2 value)
		{
			return float.IsNaN (value.x) || float.IsNaN(value.y);
		}
		
		public static Vector2 Clamp(this Vector2 value, float minimum, float maximum)
		{
			// Vector2 is a struct, so the argument is a copy and the caller's vector stays
			// unchanged until it assigns the result.
			value.x = value.x.Clamp(minimum, maximum);
			value.y = value.y.Clamp(minimum, maximum);
			return value;
		}
		
		public static Vector2 Clamp(this Vector2 value, Vector2 minimum, Vector2 maximum)
		{
			value.x = value.x.Clamp(minimum.x, maximum.x);
			value.y = value.y.Clamp(minimum.y, maximum.y);
			return value;
		}

		/// <summary>
		/// Each component is wrapped into (0, 360], so (-90, 450) becomes (270, 90).
		/// </summary>
		public static Vector2 ClampVector3Between0And360(this Vector2 value)
		{
			value.x = value.x.ClampBetween0And360WithWrap();
			value.y = value.y.ClampBetween0And360WithWrap();
			return value;
		}
	}
}

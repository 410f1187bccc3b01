/*
 * Provides float helpers for debug text, sign and range checks, clamping and degree wrapping; the
 * sign and range checks return false for NaN.
 */
using UnityEngine;

namespace Galnenix
{
	public static class FloatExtension 
	{	
		/// <summary>
		/// Prints four decimals, so 1.5 becomes 1.5000.
		/// </summary>
		const string DebugText = "{0:0.0000}";
		public static string DebugLog (this float value)
		{
			return string.Format(DebugText, value);
		}
		
		public static bool IsNaN(this float value)
		{
			return float.IsNaN(value);
		}
		
		public static bool IsZero(this float value)
		{
			if (!value.IsNaN())
			{
				return value.Equals (0.0f);
			}
			
			return false;
		}
		
		/// <summary>
		/// Zero counts as negative here, and float.Epsilon itself is neither negative nor positive.
		/// </summary>
		public static bool IsNegative(this float value)
		{
			if (!value.IsNaN())
			{
				return value < float.Epsilon;
			}
			
			return false;
		}
		
		public static bool IsPositive(this float value)
		{
			if (!value.IsNaN())
			{
				return value > float.Epsilon;
			}
			
			return false;
		}
		
		public static bool IsBetween(this float value, float minimum, float maximum)
		{
			if (!value.IsNaN())
			{
				return value < maximum && value > minimum;
			}
			
			return false;
		}
		
		/// <summary>
		/// Both bounds are exclusive, so 0 and 1 return false.
		/// </summary>
		public static bool IsBetween0And1(this float value)
		{
			return value.IsBetween(float.Epsilon, 1.0f);
		}
		
		public static float ClampBetween0And1(this float value)
		{
			return value.Clamp(float.Epsilon, 1.0f);
		}

		public static float ClampBetween0And360(this float value)
		{
			return value.Clamp(float.Epsilon, 360.0f);
		}

		public static float ClampBetween0And360WithWrap(this float value)
		{
			// 725 becomes 5, -30 becomes 330 and 0 becomes 360, so results lie in [Epsilon, 360].
			while (value > 360.0f)
			{
				value -= 360.0f;
			}
			
			while (value < float.Epsilon)
			{
				value += 360.0f;
			}
			
			return value;
		}

		public static float IncrementDegrees(this float value, float increment)
		{
			value += increment;
			
			// Only one wrap is applied, so 350 plus 400 returns 390.
			if (value < 0.0f) 
			{
				value += 360.0f;
			} 
			else if (value > 360.0f) 
			{
				value -= 360.0f;
			}
			
			return value;
		}
		
		public static bool Approx(this float value, float about, float range)
		{
			// The test is strict, so a difference equal to range fails.
			return Mathf.Abs(value - about) < range;
		}

		public static float Lerp(this float value, float to , float time)
		{
			return Math.Lerp(value, to, time);
		}
	}
}

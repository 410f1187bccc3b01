/*
 * Interpolation curves for the movement and colour helpers. Each takes a start, an end and a
 * fraction, clamps the fraction to 0..1 so that a last step past 1 lands on the end, and blends
 * per component.
 */
using System;
using UnityEngine;

namespace Galnenix
{
	public static class Math
	{
		public static float Lerp(float from, float to, float time)
		{
			return from + (to - from) * Clamp01(time);
		}

		public static Color ColorLerp(Color from, Color to, float time)
		{
			return new Color(Lerp(from.r, to.r, time), Lerp(from.g, to.g, time), Lerp(from.b, to.b, time), Lerp(from.a, to.a, time));
		}

		public static Vector3 Vector3Lerp(Vector3 from, Vector3 to, float time)
		{
			return new Vector3(Lerp(from.x, to.x, time), Lerp(from.y, to.y, time), Lerp(from.z, to.z, time));
		}

		/// <summary>
		/// Eases in and out: t * t * (3 - 2t).
		/// </summary>
		public static Vector3 Vector3Hermite(Vector3 from, Vector3 to, float time)
		{
			time = Clamp01(time);
			return Vector3Lerp(from, to, time * time * (3.0f - 2.0f * time));
		}

		/// <summary>
		/// Eases out along a quarter sine wave.
		/// </summary>
		public static Vector3 Vector3Sinerp(Vector3 from, Vector3 to, float time)
		{
			return Vector3Lerp(from, to, MathF.Sin(Clamp01(time) * MathF.PI * 0.5f));
		}

		/// <summary>
		/// Eases in along a quarter cosine wave.
		/// </summary>
		public static Vector3 Vector3Coserp(Vector3 from, Vector3 to, float time)
		{
			return Vector3Lerp(from, to, 1.0f - MathF.Cos(Clamp01(time) * MathF.PI * 0.5f));
		}

		/// <summary>
		/// Boing: overshoots the end, springs back around it and settles on it at 1.
		/// </summary>
		public static Vector3 Vector3Berp(Vector3 from, Vector3 to, float time)
		{
			time = Clamp01(time);
			time = (MathF.Sin(time * MathF.PI * (0.2f + 2.5f * time * time * time)) * MathF.Pow(1.0f - time, 2.2f) + time) * (1.0f + 1.2f * (1.0f - time));
			return from + (to - from) * time;
		}

		/// <summary>
		/// Treats each component as degrees and turns the short way round 360, so 350 to 10 passes
		/// through 360 and ends on 370, the same angle as 10.
		/// </summary>
		public static Vector3 Vector3Clerp(Vector3 from, Vector3 to, float time)
		{
			return new Vector3(Clerp(from.x, to.x, time), Clerp(from.y, to.y, time), Clerp(from.z, to.z, time));
		}

		/// <summary>
		/// The smooth step curve -2t^3 + 3t^2 of the clamped fraction, which is the Hermite curve.
		/// </summary>
		public static Vector3 Vector3SmoothStep(Vector3 from, Vector3 to, float time)
		{
			return Vector3Hermite(from, to, time);
		}

		private static float Clerp(float from, float to, float time)
		{
			float difference = to - from;
			if (difference > 180.0f)
			{
				difference -= 360.0f;
			}
			else if (difference < -180.0f)
			{
				difference += 360.0f;
			}
			return from + difference * Clamp01(time);
		}

		private static float Clamp01(float value)
		{
			return value < 0.0f ? 0.0f : (value > 1.0f ? 1.0f : value);
		}
	}
}

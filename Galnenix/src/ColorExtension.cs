using UnityEngine;

namespace Galnenix
{
	/// <summary>
	/// Color extension.
	/// </summary>
	public static class ColorExtension
	{
		/// <summary>
		/// Clamp r value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="minimum">Minimum.</param>
		/// <param name="maximum">Maximum.</param>
		public static Color ClampR( this Color value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			// Color is a struct, so only the returned copy holds the clamped value and the
			// caller's colour is left unchanged. The default bounds leave any finite value as it
			// is.
			value.r = value.r.Clamp ( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Clamp g value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="minimum">Minimum.</param>
		/// <param name="maximum">Maximum.</param>
		public static Color ClampG( this Color value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			// This works on a copy of the struct, so the caller has to use the returned Color.
			value.g = value.g.Clamp( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Clamp b value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="minimum">Minimum.</param>
		/// <param name="maximum">Maximum.</param>
		public static Color ClampB( this Color value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			// This works on a copy of the struct, so the caller has to use the returned Color.
			value.b = value.b.Clamp( minimum, maximum );
			return value;
		}

		/// <summary>
		/// Clamp alpha a value.
		/// </summary>
		/// <param name="value">Value.</param>
		/// <param name="minimum">Minimum.</param>
		/// <param name="maximum">Maximum.</param>
		public static Color ClampA( this Color value, float minimum = float.MinValue, float maximum = float.MaxValue )
		{
			// Alpha is clamped with the same generic Clamp, and the default bounds leave it
			// unchanged.
			value.a = value.a.Clamp( minimum, maximum );
			return value;
		}
	}
}

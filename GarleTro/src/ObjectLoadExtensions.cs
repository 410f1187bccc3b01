using System;
using System.Globalization;

/// <summary>
/// Reads a decoded JSON value as a number or flag. Numbers, numeric strings, bools and "true" or
/// "yes" convert; null or anything else gives 0 or false.
/// </summary>
public static class ObjectLoadExtensions
{
	public static int LoadAsInt(this object o)
	{
		return (int)LoadAsLong(o);
	}

	public static long LoadAsLong(this object o)
	{
		if (o is long) return (long)o;
		if (o is int) return (int)o;
		string s = o as string;
		long l;
		if (s != null && long.TryParse(s.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out l)) return l;
		return (long)LoadAsDouble(o);
	}

	public static float LoadAsFloat(this object o)
	{
		return (float)LoadAsDouble(o);
	}

	public static bool LoadAsBool(this object o)
	{
		return LoadAsDouble(o) != 0;
	}

	private static double LoadAsDouble(object o)
	{
		if (o == null) return 0;
		if (o is bool) return (bool)o ? 1 : 0;
		string s = o as string;
		if (s != null) {
			double d;
			s = s.Trim().ToLowerInvariant();
			if (s == "true" || s == "yes") return 1;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ? d : 0;
		}
		if (o is IConvertible) {
			try {
				return Convert.ToDouble(o, CultureInfo.InvariantCulture);
			} catch (Exception) {
				return 0;
			}
		}
		return 0;
	}
}

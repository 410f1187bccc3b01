using System.Text.RegularExpressions;

public static class StringExtension
{
	/// <summary>
	/// Determines if text is null or empty, and if so returns true, else returns false.
	/// </summary>
	/// <returns><c>true</c>, if null or empty, <c>false</c> otherwise.</returns>
	/// <param name="text">The string being evaluated for whether it's null or empty</param>
	public static bool IsNullOrEmpty ( this string text )
	{
		return string.IsNullOrEmpty ( text );
	}

	/// <summary>
	/// Determines if a string matches a given regular expression pattern.
	/// </summary>
	/// <returns><c>true</c>, if string matched a regular expression pattern, <c>false</c> otherwise.</returns>
	/// <param name="text">The given string being evaluated to see if it follows a given "regexPattern"</param>
	/// <param name="regexPattern">The regular expression being used to evaluate the string.</param>
	public static bool IsMatch ( this string text, string regexPattern )
	{
		// A new pattern is interpreted on every call, and a null text or pattern throws.
		return Regex.IsMatch ( text, regexPattern );
	}

	/// <summary>
	/// Determines if a string contains a set of given characters.
	/// </summary>
	/// <returns><c>true</c>, if the set of given characters was found, <c>false</c> otherwise.</returns>
	/// <param name="text">The string being evaluated to see if it contains a set of given characters</param>
	/// <param name="characters">A given series of characters to evaluate</param>
	public static bool Contains ( this string text, params char[] characters )
	{
		// An empty characters array always returns false. Any single match is enough to return
		// true.
		return text.IndexOfAny ( characters ) >= 0;
	}
}

/*
 * String extensions that strip spaces, repeat a string and split identifiers into words.
 */
using System.Text.RegularExpressions;

public static class StringHelpers
{
	public static string RemoveSpaces( this string s )
	{
		return s.Replace(" ", string.Empty );
	}

	public static string Repeat( this string s, int count )
	{
		string result = string.Empty;
		for( int i = 0; i < count; i++ )
			result += s;

		return result;
	}

	public static string SplitCamel( this string s )
	{
		// Each of the three alternatives marks a zero-width point that gets a space: "HTMLParser"
		// becomes "HTML Parser", "camelCase" becomes "camel Case", "Level2" becomes "Level 2".
		Regex regex = new Regex(@"(?<=[A-Z])(?=[A-Z][a-z]) |
				(?<=[^A-Z])(?=[A-Z]) |
				(?<=[A-Za-z])(?=[^A-Za-z])",
		                        RegexOptions.IgnorePatternWhitespace);
		return regex.Replace(s, " ");
	}
}

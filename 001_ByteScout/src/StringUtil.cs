/*
 * Builds a string by appending each char in order; an empty array gives an empty string and a null
 * array throws.
 */
using System.Text;

internal class StringUtil
{
	public static string CharsToString(char[] chars)
	{
		StringBuilder stringBuilder = new StringBuilder();
		for (int i = 0; i < chars.Length; i++)
		{
			stringBuilder.Append(chars[i]);
		}
		return stringBuilder.ToString();
	}
}

/// <summary>
/// The text layout's multiline search: the page text holds a line break between its lines, so a
/// phrase that wraps is found when any white space of the pattern may stand for a line break.
/// </summary>
internal static class TextMatcher
{
	/// <summary>
	/// Index of the first match of pattern in text at or after start, or -1. The match is as long
	/// as the pattern; each white-space character of the pattern matches any white-space
	/// character of the text (a space, a tab or a line break), all other characters match
	/// themselves, ignoring case unless caseSensitive. A match crosses at most maxBreaks line
	/// breaks ('\n'), so 1 lets a phrase run over two lines.
	/// </summary>
	internal static int IndexOf(string text, string pattern, int maxBreaks, bool caseSensitive, int start)
	{
		if (pattern.Length == 0 || start < 0)
		{
			return -1;
		}
		for (int i = start; i + pattern.Length <= text.Length; i++)
		{
			int breaks = 0;
			int j = 0;
			for (; j < pattern.Length; j++)
			{
				char c = text[i + j];
				char p = pattern[j];
				if (char.IsWhiteSpace(p))
				{
					if (!char.IsWhiteSpace(c))
					{
						break;
					}
					if (c == '\n' && ++breaks > maxBreaks)
					{
						break;
					}
				}
				else if (c != p && (caseSensitive || char.ToLowerInvariant(c) != char.ToLowerInvariant(p)))
				{
					break;
				}
			}
			if (j == pattern.Length)
			{
				return i;
			}
		}
		return -1;
	}
}

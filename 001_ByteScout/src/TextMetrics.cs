using System;
using System.Globalization;

/// <summary>
/// Rates how unreadable extracted text is, for the extractors' repair pass: text drawn with fonts
/// that have no usable character map comes out as control, private-use or replacement characters.
/// </summary>
internal static class TextMetrics
{
	/// <summary>
	/// The score of text in which no word is readable.
	/// </summary>
	internal const float MaxScore = 1f;

	/// <summary>
	/// Share of the whitespace-separated words that are unreadable, from 0 to MaxScore. A word is
	/// readable when it holds at least one letter or digit and no control, private-use, surrogate,
	/// unassigned or replacement character. Text without words scores 0.
	/// </summary>
	internal static float GetScore(string text)
	{
		int words = 0;
		int unreadable = 0;
		bool inWord = false;
		bool hasLetter = false;
		bool hasBad = false;
		for (int i = 0; i <= text.Length; i++)
		{
			if (i == text.Length || char.IsWhiteSpace(text[i]))
			{
				if (inWord)
				{
					words++;
					if (hasBad || !hasLetter)
					{
						unreadable++;
					}
					inWord = false;
				}
				continue;
			}
			if (!inWord)
			{
				inWord = true;
				hasLetter = false;
				hasBad = false;
			}
			char c = text[i];
			if (char.IsLetterOrDigit(c))
			{
				hasLetter = true;
			}
			else if (IsUnreadable(c))
			{
				hasBad = true;
			}
		}
		if (words == 0)
		{
			return 0f;
		}
		return MaxScore * unreadable / words;
	}

	private static bool IsUnreadable(char c)
	{
		if (c == '\uFFFD')
		{
			return true;
		}
		switch (CharUnicodeInfo.GetUnicodeCategory(c))
		{
			case UnicodeCategory.Control:
			case UnicodeCategory.PrivateUse:
			case UnicodeCategory.Surrogate:
			case UnicodeCategory.OtherNotAssigned:
				return true;
			default:
				return false;
		}
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

/// <summary>
/// The text layout's helpers: rounding of box coordinates, overlaps of ranges and boxes, unions of
/// boxes, and the small text tests and clean-ups of the extracted text.
/// </summary>
internal static partial class PdfUtil
{
	/// <summary>
	/// A layout coordinate rounded to three decimals, so that boxes computed along different
	/// paths compare equal.
	/// </summary>
	public static double RoundValue(double value)
	{
		return Math.Round(value, 3);
	}

	/// <summary>
	/// True when the two coordinates differ by less than a hundredth of a unit.
	/// </summary>
	public static bool AreClose(double a, double b)
	{
		return Math.Abs(a - b) < 0.01;
	}

	/// <summary>
	/// The angle brought into 0 to 359 degrees (-90 gives 270, 450 gives 90).
	/// </summary>
	public static int NormalizeAngle(int angle)
	{
		angle %= 360;
		if (angle < 0)
		{
			angle += 360;
		}
		return angle;
	}

	/// <summary>
	/// Sets every element of the array to the value.
	/// </summary>
	public static void Fill(double[] array, double value)
	{
		for (int i = 0; i < array.Length; i++)
		{
			array[i] = value;
		}
	}

	/// <summary>
	/// How much of the range from left to right lies inside the range from start to end, in whole
	/// percent of its length (0 for an empty range). The ends may come in either order.
	/// </summary>
	public static int Overlap(double left, double right, double start, double end)
	{
		return (int)RangeOverlap(left, right, start, end, false);
	}

	/// <summary>
	/// The length that the two ranges share (0 when they do not meet). The ends may come in either
	/// order.
	/// </summary>
	public static double RangeOverlap(double start, double end, double otherStart, double otherEnd)
	{
		double low = Math.Max(Math.Min(start, end), Math.Min(otherStart, otherEnd));
		double high = Math.Min(Math.Max(start, end), Math.Max(otherStart, otherEnd));
		return high > low ? high - low : 0.0;
	}

	/// <summary>
	/// The length that the two ranges share, in percent of the first range's length, or of the
	/// other range's length when ofOther is set (0 when that range is empty).
	/// </summary>
	public static double RangeOverlap(double start, double end, double otherStart, double otherEnd, bool ofOther)
	{
		double length = ofOther ? Math.Abs(otherEnd - otherStart) : Math.Abs(end - start);
		if (length <= 0.0)
		{
			return 0.0;
		}
		return RangeOverlap(start, end, otherStart, otherEnd) * 100.0 / length;
	}

	/// <summary>
	/// How much of the first rectangle's height lies across the second one's height, in percent.
	/// </summary>
	public static double CoveredHeightPercent(RectangleF rectangle, RectangleF other)
	{
		return RangeOverlap(rectangle.Top, rectangle.Bottom, other.Top, other.Bottom, false);
	}

	/// <summary>
	/// True when the text, trimmed of white space, is an inline dictionary ("&lt;&lt; ... &gt;&gt;").
	/// </summary>
	public static bool IsDictionary(string text)
	{
		return text != null && text.Trim().StartsWith("<<", StringComparison.Ordinal);
	}

	/// <summary>
	/// True when the character is one of the delimiters.
	/// </summary>
	public static bool IsDelimiter(char c, string delimiters)
	{
		return delimiters.IndexOf(c) >= 0;
	}

	/// <summary>
	/// The index of the last line break in the text, -1 when there is none.
	/// </summary>
	public static int LastBreakIndex(StringBuilder text)
	{
		for (int i = text.Length - 1; i >= 0; i--)
		{
			if (text[i] == '\n')
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// Where the word holding the character at the index starts: the index moves back over
	/// characters that are neither white space nor delimiters.
	/// </summary>
	public static int WordStart(string text, int index, string delimiters)
	{
		while (index > 0 && !char.IsWhiteSpace(text[index - 1]) && !IsDelimiter(text[index - 1], delimiters))
		{
			index--;
		}
		return index;
	}

	/// <summary>
	/// Where the word that runs up to the index ends: the index moves on over characters that are
	/// neither white space nor delimiters. The result is the index after the word's last character.
	/// </summary>
	public static int WordEnd(string text, int index, string delimiters)
	{
		while (index < text.Length && !char.IsWhiteSpace(text[index]) && !IsDelimiter(text[index], delimiters))
		{
			index++;
		}
		return index;
	}

	/// <summary>
	/// True when the text ends with the character; with trim set, trailing white space is passed
	/// over first. Null or empty text gives false.
	/// </summary>
	public static bool EndsWithChar(string text, char c, bool trim)
	{
		if (string.IsNullOrEmpty(text))
		{
			return false;
		}
		if (trim)
		{
			text = text.TrimEnd();
		}
		return text.Length > 0 && text[text.Length - 1] == c;
	}

	/// <summary>
	/// Removes control characters other than tab, carriage return and line feed (the zero bytes and
	/// other codes that undecoded glyphs leave).
	/// </summary>
	public static string CleanText(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		StringBuilder builder = new StringBuilder(text);
		CleanUp(builder);
		return builder.ToString();
	}

	/// <summary>
	/// Removes, in place, control characters other than tab, carriage return and line feed.
	/// </summary>
	public static void CleanUp(StringBuilder builder)
	{
		for (int i = builder.Length - 1; i >= 0; i--)
		{
			char c = builder[i];
			if (char.IsControl(c) && c != '\t' && c != '\r' && c != '\n')
			{
				builder.Remove(i, 1);
			}
		}
	}

	/// <summary>
	/// Trims white space from both ends of the text.
	/// </summary>
	public static string TrimText(string text)
	{
		return text == null ? null : text.Trim();
	}

	/// <summary>
	/// Turns every run of spaces and tabs into one space; line breaks stay.
	/// </summary>
	public static string CompressWhitespace(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		StringBuilder builder = new StringBuilder(text.Length);
		bool space = false;
		foreach (char c in text)
		{
			if (c == ' ' || c == '\t')
			{
				if (!space)
				{
					builder.Append(' ');
				}
				space = true;
				continue;
			}
			space = false;
			builder.Append(c);
		}
		return builder.ToString();
	}

	/// <summary>
	/// Trims white space and control or format characters (zero-width marks, byte order marks)
	/// from both ends of the text.
	/// </summary>
	public static string TrimSymbols(string text)
	{
		int start = 0;
		int end = text.Length;
		while (start < end && IsTrimmedSymbol(text[start]))
		{
			start++;
		}
		while (end > start && IsTrimmedSymbol(text[end - 1]))
		{
			end--;
		}
		return text.Substring(start, end - start);
	}

	private static bool IsTrimmedSymbol(char c)
	{
		return char.IsWhiteSpace(c) || char.IsControl(c) || char.GetUnicodeCategory(c) == System.Globalization.UnicodeCategory.Format;
	}

	/// <summary>
	/// True when the text is not empty and all its characters are among the given ones.
	/// </summary>
	public static bool MatchesPattern(string text, string characters)
	{
		if (text.Length == 0)
		{
			return false;
		}
		foreach (char c in text)
		{
			if (characters.IndexOf(c) < 0)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The entries of a choice field's /Opt array: each entry is one string (the shown text) or an
	/// array of two (the export value and the shown text), and gives one array of its strings
	/// ("[(A) [(b) (Bee)]]" gives {"A"} and {"b", "Bee"}). Literal strings lose their parentheses and
	/// escapes; hexadecimal strings are read as bytes.
	/// </summary>
	public static string[][] ParseOptionArray(string text)
	{
		List<string[]> options = new List<string[]>();
		List<string> entry = null;
		int depth = 0;
		int i = 0;
		while (i < text.Length)
		{
			char c = text[i];
			if (c == '[')
			{
				depth++;
				if (depth == 2)
				{
					entry = new List<string>();
				}
				i++;
			}
			else if (c == ']')
			{
				if (depth == 2 && entry != null)
				{
					options.Add(entry.ToArray());
					entry = null;
				}
				depth--;
				i++;
			}
			else if (c == '(' || c == '<')
			{
				string value = c == '(' ? ReadLiteralString(text, ref i) : ReadHexString(text, ref i);
				if (entry != null)
				{
					entry.Add(value);
				}
				else
				{
					options.Add(new string[] { value });
				}
			}
			else
			{
				i++;
			}
		}
		return options.ToArray();
	}

	private static string ReadLiteralString(string text, ref int i)
	{
		StringBuilder value = new StringBuilder();
		int nesting = 1;
		i++;
		while (i < text.Length)
		{
			char c = text[i++];
			if (c == '\\' && i < text.Length)
			{
				char next = text[i++];
				switch (next)
				{
				case 'n': value.Append('\n'); break;
				case 'r': value.Append('\r'); break;
				case 't': value.Append('\t'); break;
				case 'b': value.Append('\b'); break;
				case 'f': value.Append('\f'); break;
				case '\r':
				case '\n':
					break;
				default:
					if (next >= '0' && next <= '7')
					{
						int code = next - '0';
						for (int k = 0; k < 2 && i < text.Length && text[i] >= '0' && text[i] <= '7'; k++)
						{
							code = code * 8 + (text[i++] - '0');
						}
						value.Append((char)(code & 0xFF));
					}
					else
					{
						value.Append(next);
					}
					break;
				}
				continue;
			}
			if (c == '(')
			{
				nesting++;
			}
			else if (c == ')' && --nesting == 0)
			{
				break;
			}
			value.Append(c);
		}
		return value.ToString();
	}

	private static string ReadHexString(string text, ref int i)
	{
		int end = text.IndexOf('>', i);
		if (end < 0)
		{
			end = text.Length;
		}
		string hex = text.Substring(i + 1, end - i - 1);
		i = end + 1;
		return BytesToString(HexToBytes(hex));
	}

	/// <summary>
	/// Removes the comments of PDF text: from a % outside a string to the end of its line. The
	/// line break stays.
	/// </summary>
	public static string RemoveComments(string text)
	{
		if (text.IndexOf('%') < 0)
		{
			return text;
		}
		StringBuilder result = new StringBuilder(text.Length);
		int nesting = 0;
		for (int i = 0; i < text.Length; i++)
		{
			char c = text[i];
			if (nesting > 0)
			{
				if (c == '\\' && i + 1 < text.Length)
				{
					result.Append(c);
					c = text[++i];
				}
				else if (c == '(')
				{
					nesting++;
				}
				else if (c == ')')
				{
					nesting--;
				}
				result.Append(c);
				continue;
			}
			if (c == '(')
			{
				nesting++;
			}
			else if (c == '%')
			{
				while (i + 1 < text.Length && text[i + 1] != '\r' && text[i + 1] != '\n')
				{
					i++;
				}
				continue;
			}
			result.Append(c);
		}
		return result.ToString();
	}

	/// <summary>
	/// Takes the first inline dictionary ("&lt;&lt; ... &gt;&gt;", nested ones included) out of the
	/// text: inline is its text, or null when there is none, and the rest of the text is returned.
	/// </summary>
	public static string ExtractDictionary(string text, out string inline)
	{
		inline = null;
		int start = text.IndexOf("<<", StringComparison.Ordinal);
		if (start < 0)
		{
			return text;
		}
		int depth = 0;
		for (int i = start; i < text.Length - 1; i++)
		{
			if (text[i] == '<' && text[i + 1] == '<')
			{
				depth++;
				i++;
			}
			else if (text[i] == '>' && text[i + 1] == '>')
			{
				depth--;
				i++;
				if (depth == 0)
				{
					inline = text.Substring(start, i + 1 - start);
					return text.Substring(0, start) + " " + text.Substring(i + 1);
				}
			}
		}
		return text;
	}

	/// <summary>
	/// True when the builder's first character is the given one (no trimming, as for EndsWith on
	/// a builder).
	/// </summary>
	public static bool StartsWithChar(StringBuilder builder, char c)
	{
		return builder != null && builder.Length > 0 && builder[0] == c;
	}

	/// <summary>
	/// Appends one run of text to the page text. A run on a new line (newLine) starts a new line,
	/// unless join is set: then the line is unwrapped into the previous one with one space. A run on
	/// the same line gets one space before it when spaced is set and neither side has one. With
	/// removeHyphens, a line ending in a hyphenated word part ("infor-") is closed up with the word's
	/// rest. A run that starts with one of the delimiters is never preceded by an added space.
	/// </summary>
	public static void AppendText(ref StringBuilder text, string piece, bool join, bool removeHyphens, string delimiters, bool newLine, bool spaced)
	{
		if (text == null)
		{
			text = new StringBuilder();
		}
		if (piece == null)
		{
			piece = "";
		}
		if (text.Length == 0)
		{
			text.Append(piece);
			return;
		}
		if (newLine)
		{
			if (removeHyphens && EndsWithWordHyphen(text) && StartsWithWordPart(piece))
			{
				text.Length = text.Length - 1;
				if (join)
				{
					text.Append(piece.TrimStart());
					return;
				}
				// The rest of the word moves up to the hyphenated line; the new line keeps what
				// follows it, with the piece's own indent.
				string trimmed = piece.TrimStart();
				string indent = piece.Substring(0, piece.Length - trimmed.Length);
				int end = trimmed.IndexOf(' ');
				if (end < 0)
				{
					text.Append(trimmed);
					return;
				}
				text.Append(trimmed, 0, end);
				text.AppendLine();
				text.Append(indent).Append(trimmed.Substring(end + 1).TrimStart());
				return;
			}
			if (join)
			{
				if (!EndsWith(text, ' ') && !StartsWithDelimiter(piece, delimiters))
				{
					text.Append(' ');
				}
				text.Append(piece.TrimStart());
				return;
			}
			text.AppendLine();
			text.Append(piece);
			return;
		}
		if (spaced && !EndsWith(text, ' ') && !piece.StartsWith(" ", StringComparison.Ordinal) && !StartsWithDelimiter(piece, delimiters))
		{
			text.Append(' ');
		}
		text.Append(piece);
	}

	/// <summary>
	/// Appends one row of the layout text: as AppendText, with the row's leading spaces (its
	/// indent) dropped when trimStart is set.
	/// </summary>
	public static void AppendBlock(ref StringBuilder text, string row, bool join, bool removeHyphens, bool newLine, string delimiters, bool trimStart, bool spaced)
	{
		if (trimStart && row != null)
		{
			row = row.TrimStart();
		}
		AppendText(ref text, row, join, removeHyphens, delimiters, newLine, spaced);
	}

	/// <summary>
	/// True when the text ends in a letter followed by a hyphen.
	/// </summary>
	private static bool EndsWithWordHyphen(StringBuilder text)
	{
		int length = text.Length;
		return length > 1 && text[length - 1] == '-' && char.IsLetter(text[length - 2]);
	}

	/// <summary>
	/// True when the text, after its leading spaces, starts with a lower-case letter, so it can be
	/// the rest of a hyphenated word.
	/// </summary>
	private static bool StartsWithWordPart(string text)
	{
		string trimmed = text.TrimStart();
		return trimmed.Length > 0 && char.IsLower(trimmed[0]);
	}

	private static bool StartsWithDelimiter(string text, string delimiters)
	{
		return !string.IsNullOrEmpty(text) && !string.IsNullOrEmpty(delimiters) && IsDelimiter(text[0], delimiters);
	}

	/// <summary>
	/// Index of the value in the array, or -1 when it is not there or there is no array.
	/// </summary>
	public static int IndexOf(int value, int[] values)
	{
		return values == null ? -1 : Array.IndexOf(values, value);
	}

	/// <summary>
	/// The text with its characters in reverse order, for right-to-left runs stored in visual
	/// order; a surrogate pair stays one character. Text with no right-to-left letter stays as it is.
	/// </summary>
	public static string ReverseText(string text)
	{
		if (string.IsNullOrEmpty(text) || !text.Any(PdfUtil.IsRightToLeft))
		{
			return text;
		}
		StringBuilder result = new StringBuilder(text.Length);
		for (int i = text.Length - 1; i >= 0; i--)
		{
			if (i > 0 && char.IsSurrogatePair(text[i - 1], text[i]))
			{
				result.Append(text[i - 1]).Append(text[i]);
				i--;
			}
			else
			{
				result.Append(text[i]);
			}
		}
		return result.ToString();
	}
}

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Helpers shared by the PDF reader, the content interpreter and the text layout: reading numbers,
/// arrays and indirect references from the text of PDF objects, simple tests on strings, angle
/// conversions and comparisons with a tolerance. Numbers are read with the invariant culture, as
/// PDF writes them; text that is not a number reads as 0.
/// </summary>
internal static partial class PdfUtil
{
	/// <summary>
	/// The file formats a page element's image can be saved in; the names are the file
	/// extensions.
	/// </summary>
	internal enum ImageType
	{
		png,
		jpg,
		bmp,
		gif,
		tif,
		emf,
		webp
	}

	/// <summary>
	/// What a collected content item is. Text runs are Horizontal (no flag set); a path is Path,
	/// and painting it adds Fill (non-zero winding), EvenOddFill, Stroke or Draw.
	/// </summary>
	[Flags]
	internal enum ItemFlags
	{
		Horizontal = 0,
		Path = 1,
		Fill = 2,
		EvenOddFill = 4,
		Stroke = 8,
		Draw = 16
	}

	private static readonly char[] ArraySeparators = new char[] { ' ', '\t', '\r', '\n', '\f', '\0', '[', ']' };

	public static float ParseFloat(string text)
	{
		float value;
		if (text != null && float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0f;
	}

	public static double ParseDouble(string text)
	{
		double value;
		if (text != null && double.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out value))
		{
			return value;
		}
		return 0.0;
	}

	/// <summary>
	/// Reads a whole number. A real number is cut to its whole part, as PDF readers do where an
	/// integer is expected ("3.0" gives 3).
	/// </summary>
	public static int ParseInt(string text)
	{
		int value = 0;
		TryParseInt(text, ref value);
		return value;
	}

	/// <summary>
	/// Reads a whole number into value and tells whether the text was one; value is left as it was
	/// otherwise. A real number is accepted and cut to its whole part.
	/// </summary>
	public static bool TryParseInt(string text, ref int value)
	{
		if (text == null)
		{
			return false;
		}
		text = text.Trim();
		int whole;
		if (int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out whole))
		{
			value = whole;
			return true;
		}
		double real;
		if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out real) && real >= int.MinValue && real <= int.MaxValue)
		{
			value = (int)real;
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when the text is a whole number, such as the generation number of a reference.
	/// </summary>
	public static bool IsInteger(string text)
	{
		int value;
		return text != null && int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value);
	}

	/// <summary>
	/// Reads the numbers of an array written as text, with or without its brackets
	/// ("[0 0 612 792]" gives 0, 0, 612, 792). Null gives null.
	/// </summary>
	public static double[] ParseDoubleArray(string text)
	{
		if (text == null)
		{
			return null;
		}
		string[] parts = text.Split(ArraySeparators, StringSplitOptions.RemoveEmptyEntries);
		double[] values = new double[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = ParseDouble(parts[i]);
		}
		return values;
	}

	public static float[] ParseFloatArray(string text)
	{
		if (text == null)
		{
			return null;
		}
		string[] parts = text.Split(ArraySeparators, StringSplitOptions.RemoveEmptyEntries);
		float[] values = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = ParseFloat(parts[i]);
		}
		return values;
	}

	public static int[] ParseIntArray(string text)
	{
		if (text == null)
		{
			return null;
		}
		string[] parts = text.Split(ArraySeparators, StringSplitOptions.RemoveEmptyEntries);
		int[] values = new int[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = ParseInt(parts[i]);
		}
		return values;
	}

	/// <summary>
	/// The tokens of the text between runs of white space.
	/// </summary>
	public static string[] SplitTokens(string text)
	{
		return text.Split(new char[] { ' ', '\t', '\r', '\n', '\f', '\0' }, StringSplitOptions.RemoveEmptyEntries);
	}

	/// <summary>
	/// The tokens of an array's text: white space separates them, each bracket is a token of its
	/// own, and a name starts a new token ("/DeviceN [/Cyan/Magenta]" gives "/DeviceN", "[",
	/// "/Cyan", "/Magenta", "]").
	/// </summary>
	public static string[] SplitArrayTokens(string text)
	{
		List<string> tokens = new List<string>();
		StringBuilder token = new StringBuilder();
		foreach (char c in text)
		{
			if (char.IsWhiteSpace(c) || c == '\0' || c == '[' || c == ']' || c == '/')
			{
				if (token.Length > 0)
				{
					tokens.Add(token.ToString());
					token.Length = 0;
				}
				if (c == '[' || c == ']')
				{
					tokens.Add(c.ToString());
				}
				else if (c == '/')
				{
					token.Append(c);
				}
				continue;
			}
			token.Append(c);
		}
		if (token.Length > 0)
		{
			tokens.Add(token.ToString());
		}
		return tokens.ToArray();
	}

	/// <summary>
	/// True when the text is null, empty or only white space.
	/// </summary>
	public static bool IsBlank(string text)
	{
		return text == null || text.Trim().Length == 0;
	}

	/// <summary>
	/// True when the characters from the position to the end are only white space (or there are
	/// none).
	/// </summary>
	public static bool IsBlankFrom(string text, int position)
	{
		return IsBlankRange(text, position, text.Length - position);
	}

	/// <summary>
	/// True when the count characters from start are only white space (or there are none). The
	/// range is cut to the text.
	/// </summary>
	public static bool IsBlankRange(string text, int start, int count)
	{
		int end = Math.Min(text.Length, start + count);
		for (int i = Math.Max(0, start); i < end; i++)
		{
			if (!char.IsWhiteSpace(text[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The number of spaces the text starts with.
	/// </summary>
	public static int CountLeadingSpaces(string text)
	{
		int count = 0;
		while (count < text.Length && text[count] == ' ')
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// The number of spaces the text ends with.
	/// </summary>
	public static int CountTrailingSpaces(string text)
	{
		int count = 0;
		while (count < text.Length && text[text.Length - 1 - count] == ' ')
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// The number of times the character repeats at the start of the builder's text.
	/// </summary>
	public static int CountLeading(StringBuilder builder, char c)
	{
		int count = 0;
		while (count < builder.Length && builder[count] == c)
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// The number of times the character repeats at the end of the builder's text.
	/// </summary>
	public static int CountTrailing(StringBuilder builder, char c)
	{
		int count = 0;
		while (count < builder.Length && builder[builder.Length - 1 - count] == c)
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// The index of the first occurrence of the value in the text, compared character by
	/// character; -1 when it does not occur.
	/// </summary>
	public static int IndexOfText(string text, string value)
	{
		return text.IndexOf(value, StringComparison.Ordinal);
	}

	/// <summary>
	/// The bytes that hexadecimal digits stand for, two digits a byte ("FEFF0041" gives FE FF 00
	/// 41). White space is passed over, and an odd last digit is read as if a 0 followed it.
	/// </summary>
	public static byte[] HexToBytes(string hex)
	{
		List<byte> bytes = new List<byte>(hex.Length / 2);
		int high = -1;
		foreach (char c in hex)
		{
			int digit = HexDigitValue(c);
			if (digit < 0)
			{
				continue;
			}
			if (high < 0)
			{
				high = digit;
			}
			else
			{
				bytes.Add((byte)((high << 4) | digit));
				high = -1;
			}
		}
		if (high >= 0)
		{
			bytes.Add((byte)(high << 4));
		}
		return bytes.ToArray();
	}

	private static int HexDigitValue(char c)
	{
		if (c >= '0' && c <= '9')
		{
			return c - '0';
		}
		if (c >= 'A' && c <= 'F')
		{
			return c - 'A' + 10;
		}
		if (c >= 'a' && c <= 'f')
		{
			return c - 'a' + 10;
		}
		return -1;
	}

	/// <summary>
	/// True for a letter of a script written from right to left: Hebrew, Arabic, Syriac, Thaana,
	/// N'Ko and the other scripts up to U+08FF, and the Hebrew and Arabic presentation forms.
	/// </summary>
	public static bool IsRightToLeft(char c)
	{
		return (c >= '\u0590' && c <= '\u08FF') || (c >= '\uFB1D' && c <= '\uFDFF') || (c >= '\uFE70' && c <= '\uFEFF');
	}

	/// <summary>
	/// How much of the first rectangle lies inside the second, in percent of its area (0 when it
	/// has no area).
	/// </summary>
	public static double CoveredPercent(RectangleF rectangle, RectangleF other)
	{
		double area = (double)rectangle.Width * rectangle.Height;
		if (area <= 0.0)
		{
			return 0.0;
		}
		RectangleF common = RectangleF.Intersect(rectangle, other);
		if (common.IsEmpty)
		{
			return 0.0;
		}
		return (double)common.Width * common.Height * 100.0 / area;
	}

	/// <summary>
	/// The bytes read as one unsigned big-endian number, as a character code of a CMap
	/// (&lt;0102&gt; gives 258).
	/// </summary>
	public static int BytesToInt(byte[] bytes)
	{
		int value = 0;
		for (int i = 0; i < bytes.Length; i++)
		{
			value = (value << 8) | bytes[i];
		}
		return value;
	}

	/// <summary>
	/// A CMap code of one byte widened to two, with a zero high byte (&lt;20&gt; gives
	/// &lt;0020&gt;), so that the two ends of a range compare byte for byte; longer codes are
	/// returned as they are.
	/// </summary>
	public static byte[] ToTwoByteCode(byte[] code)
	{
		if (code.Length >= 2)
		{
			return code;
		}
		byte[] result = new byte[2];
		if (code.Length == 1)
		{
			result[1] = code[0];
		}
		return result;
	}

	/// <summary>
	/// True when the text is an indirect reference, "12 0 R".
	/// </summary>
	public static bool IsReferenceValue(string text)
	{
		int objectNumber;
		return TryParseReference(text, out objectNumber);
	}

	/// <summary>
	/// Reads the object number of an indirect reference ("12 0 R" gives 12). False, and 0, for any
	/// other text.
	/// </summary>
	public static bool TryParseReference(string text, out int objectNumber)
	{
		objectNumber = 0;
		if (text == null)
		{
			return false;
		}
		string[] parts = text.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		if (parts.Length != 3 || parts[2] != "R" || !IsInteger(parts[1]))
		{
			return false;
		}
		return int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out objectNumber);
	}

	/// <summary>
	/// The object numbers of the indirect references in the text, boxed, in their order
	/// ("[4 0 R 7 0 R]" gives 4 and 7). Tokens that do not form a reference are passed over.
	/// </summary>
	public static object[] ParseReferenceNumbers(string text)
	{
		List<object> numbers = new List<object>();
		if (text == null)
		{
			return numbers.ToArray();
		}
		string[] parts = text.Split(ArraySeparators, StringSplitOptions.RemoveEmptyEntries);
		for (int i = 0; i + 2 < parts.Length; i++)
		{
			int objectNumber;
			if (parts[i + 2] == "R" && IsInteger(parts[i + 1]) && int.TryParse(parts[i], NumberStyles.Integer, CultureInfo.InvariantCulture, out objectNumber))
			{
				numbers.Add(objectNumber);
				i += 2;
			}
		}
		return numbers.ToArray();
	}

	/// <summary>
	/// The object number of an indirect reference, or -1 when the text is none.
	/// </summary>
	public static int GetObjectNumber(string text)
	{
		int objectNumber;
		if (TryParseReference(text, out objectNumber))
		{
			return objectNumber;
		}
		return -1;
	}

	/// <summary>
	/// True when the first character that is not white space is c.
	/// </summary>
	public static bool StartsWithChar(string text, char c)
	{
		if (text == null)
		{
			return false;
		}
		string trimmed = text.TrimStart();
		return trimmed.Length > 0 && trimmed[0] == c;
	}

	/// <summary>
	/// True when the last character that is not white space is c.
	/// </summary>
	public static bool EndsWith(string text, char c)
	{
		if (text == null)
		{
			return false;
		}
		string trimmed = text.TrimEnd();
		return trimmed.Length > 0 && trimmed[trimmed.Length - 1] == c;
	}

	/// <summary>
	/// True when the last character of the builder is c.
	/// </summary>
	public static bool EndsWith(StringBuilder builder, char c)
	{
		return builder != null && builder.Length > 0 && builder[builder.Length - 1] == c;
	}

	/// <summary>
	/// True when the builder ends with the given text.
	/// </summary>
	public static bool EndsWith(StringBuilder builder, string text)
	{
		if (builder == null || builder.Length < text.Length)
		{
			return false;
		}
		int start = builder.Length - text.Length;
		for (int i = 0; i < text.Length; i++)
		{
			if (builder[start + i] != text[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Ordinal test of the start of text; false for null.
	/// </summary>
	public static bool StartsWithText(string text, string start)
	{
		return text != null && text.StartsWith(start, StringComparison.Ordinal);
	}

	/// <summary>
	/// Ordinal test of the end of text; false for null.
	/// </summary>
	public static bool EndsWithText(string text, string end)
	{
		return text != null && text.EndsWith(end, StringComparison.Ordinal);
	}

	/// <summary>
	/// True when the bytes written so far end with the ASCII text, as a reader copies a stream byte
	/// by byte up to a keyword.
	/// </summary>
	public static bool StreamEndsWith(ref MemoryStream stream, string text)
	{
		long length = stream.Length;
		if (length < text.Length)
		{
			return false;
		}
		byte[] buffer = stream.GetBuffer();
		int start = (int)length - text.Length;
		for (int i = 0; i < text.Length; i++)
		{
			if (buffer[start + i] != (byte)text[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// The position of the first occurrence of the ASCII text in the bytes of the stream, or -1.
	/// </summary>
	public static int IndexOf(ref MemoryStream stream, string text)
	{
		return IndexOf(ref stream, text, 0);
	}

	/// <summary>
	/// The position of the first occurrence of the ASCII text at or after start, or -1.
	/// </summary>
	public static int IndexOf(ref MemoryStream stream, string text, int start)
	{
		byte[] buffer = stream.GetBuffer();
		int last = (int)stream.Length - text.Length;
		for (int i = Math.Max(start, 0); i <= last; i++)
		{
			if (MatchesAt(buffer, i, text))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// The position of the last occurrence of the ASCII text in the bytes of the stream, or -1.
	/// </summary>
	public static int LastIndexOf(ref MemoryStream stream, string text)
	{
		byte[] buffer = stream.GetBuffer();
		for (int i = (int)stream.Length - text.Length; i >= 0; i--)
		{
			if (MatchesAt(buffer, i, text))
			{
				return i;
			}
		}
		return -1;
	}

	/// <summary>
	/// True when the ASCII text occurs anywhere in the bytes of the stream.
	/// </summary>
	public static bool StreamContains(ref MemoryStream stream, string text)
	{
		return IndexOf(ref stream, text, 0) != -1;
	}

	/// <summary>
	/// A new stream with the bytes from start to the end of the source.
	/// </summary>
	public static MemoryStream CopyFrom(MemoryStream source, int start)
	{
		return CopyRange(source, start, (int)source.Length - start);
	}

	/// <summary>
	/// A new stream with count bytes of the source, from start on.
	/// </summary>
	public static MemoryStream CopyRange(MemoryStream source, int start, int count)
	{
		MemoryStream result = new MemoryStream();
		result.Write(source.GetBuffer(), start, count);
		result.Position = 0L;
		return result;
	}

	private static bool MatchesAt(byte[] buffer, int index, string text)
	{
		for (int i = 0; i < text.Length; i++)
		{
			if (buffer[index + i] != (byte)text[i])
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// True when the text ends with a line break.
	/// </summary>
	public static bool EndsWithNewLine(string text)
	{
		return text != null && text.Length > 0 && (text[text.Length - 1] == '\n' || text[text.Length - 1] == '\r');
	}

	public static bool EndsWithNewLine(StringBuilder builder)
	{
		return builder != null && builder.Length > 0 && (builder[builder.Length - 1] == '\n' || builder[builder.Length - 1] == '\r');
	}

	/// <summary>
	/// The ASCII bytes of the text, one byte for each character.
	/// </summary>
	public static byte[] ToAsciiBytes(string text)
	{
		byte[] bytes = new byte[text.Length];
		for (int i = 0; i < text.Length; i++)
		{
			bytes[i] = (byte)text[i];
		}
		return bytes;
	}

	/// <summary>
	/// Reads hexadecimal digits ("1F" gives 31).
	/// </summary>
	public static int ParseHex(string text)
	{
		return int.Parse(text.Trim(), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Removes the angle brackets around a hexadecimal string ("&lt;0041&gt;" gives "0041").
	/// </summary>
	public static string StripAngleBrackets(string text)
	{
		return text.Trim().TrimStart('<').TrimEnd('>');
	}

	/// <summary>
	/// Removes the brackets around an array written as text ("[1 2]" gives "1 2").
	/// </summary>
	public static string StripArrayBrackets(string text)
	{
		return text.Trim().TrimStart('[').TrimEnd(']');
	}

	/// <summary>
	/// Turns every run of white space into one space and trims the ends.
	/// </summary>
	public static string NormalizeSpaces(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		bool space = false;
		foreach (char c in text)
		{
			if (char.IsWhiteSpace(c))
			{
				space = true;
				continue;
			}
			if (space && builder.Length > 0)
			{
				builder.Append(' ');
			}
			space = false;
			builder.Append(c);
		}
		return builder.ToString();
	}

	/// <summary>
	/// Like NormalizeSpaces for the text of a content-stream operator, but the inside of a literal
	/// string, "(...)" with its escapes, is kept as it is, so spaces the text shows stay.
	/// </summary>
	public static string NormalizeOperatorSpaces(string text)
	{
		StringBuilder builder = new StringBuilder(text.Length);
		bool space = false;
		int depth = 0;
		bool escaped = false;
		foreach (char c in text)
		{
			if (depth > 0)
			{
				builder.Append(c);
				if (escaped)
				{
					escaped = false;
				}
				else if (c == '\\')
				{
					escaped = true;
				}
				else if (c == '(')
				{
					depth++;
				}
				else if (c == ')')
				{
					depth--;
				}
				continue;
			}
			if (char.IsWhiteSpace(c))
			{
				space = true;
				continue;
			}
			if (space && builder.Length > 0)
			{
				builder.Append(' ');
			}
			space = false;
			builder.Append(c);
			if (c == '(')
			{
				depth = 1;
			}
		}
		return builder.ToString();
	}

	/// <summary>
	/// Reads an indirect reference ("12 0 R") as an ObjectRef of object number and generation.
	/// False, and the reference (0, 0), for any other text.
	/// </summary>
	public static bool TryParseObjectRef(string text, out ObjectRef reference)
	{
		reference = new ObjectRef(0, 0);
		int objectNumber;
		if (!TryParseReference(text, out objectNumber))
		{
			return false;
		}
		string[] parts = text.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
		reference = new ObjectRef(objectNumber, ParseInt(parts[1]));
		return true;
	}

	/// <summary>
	/// The bytes as text, one character for each byte. Null gives an empty string.
	/// </summary>
	public static string BytesToString(byte[] bytes)
	{
		if (bytes == null)
		{
			return "";
		}
		return AsciiHelper.ToAsciiString(bytes);
	}

	public static double ToRadians(double degrees)
	{
		return degrees * Math.PI / 180.0;
	}

	public static double ToDegrees(double radians)
	{
		return radians * 180.0 / Math.PI;
	}

	public static double CosDegrees(double degrees)
	{
		return Math.Cos(ToRadians(degrees));
	}

	public static double SinDegrees(double degrees)
	{
		return Math.Sin(ToRadians(degrees));
	}

	public static int RoundToInt(double value)
	{
		return (int)Math.Round(value);
	}

	/// <summary>
	/// Compares a with b: Zero when they differ by no more than tolerance, else Negative when a is
	/// the smaller and Positive when it is the larger.
	/// </summary>
	public static Sign2 CompareWithTolerance(double a, double b, double tolerance)
	{
		if (Math.Abs(a - b) <= tolerance)
		{
			return Sign2.Zero;
		}
		return a < b ? Sign2.Negative : Sign2.Positive;
	}

	public static void Swap(ref double first, ref double second)
	{
		double value = first;
		first = second;
		second = value;
	}

	/// <summary>
	/// Disposes the bitmap, if any, and clears the reference.
	/// </summary>
	public static void DisposeBitmap(ref Bitmap bitmap)
	{
		if (bitmap != null)
		{
			bitmap.Dispose();
			bitmap = null;
		}
	}

	/// <summary>
	/// Encodes the characters that HTML gives a meaning to (&amp;, &lt;, &gt;, quotes).
	/// </summary>
	public static string HtmlEncode(string text)
	{
		if (text == null)
		{
			return "";
		}
		return System.Net.WebUtility.HtmlEncode(text);
	}

	/// <summary>
	/// The file name without folder and extension.
	/// </summary>
	public static string GetBaseName(string path)
	{
		return Path.GetFileNameWithoutExtension(path);
	}

	/// <summary>
	/// Copies the whole source stream, from its start, to the target.
	/// </summary>
	public static void CopyStream(Stream source, Stream target)
	{
		source.Position = 0L;
		byte[] buffer = new byte[81920];
		int read;
		while ((read = source.Read(buffer, 0, buffer.Length)) > 0)
		{
			target.Write(buffer, 0, read);
		}
	}
}

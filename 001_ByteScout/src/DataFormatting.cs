using System;
using System.IO;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

internal static class DataFormatting
{
	// sets current position in the stream to line by line position
	public static string ReadAsciiLine(Stream stream)
	{
		// The returned string runs from here through the line terminator, so it keeps the trailing
		// CR, LF or CRLF bytes; the stream is rewound to this point after scanning and then read
		// forward again.
		long pos = stream.Position;

		long len = stream.Length;
		while (stream.Position < len)
		{
			byte b = (byte)stream.ReadByte();

			// A lone CR ends the line just as CRLF does; when the byte after CR is not LF, the
			// seek puts it back so it starts the next line.
			if (b == '\r')
			{
				b = (byte)stream.ReadByte();
				if (b != '\n')
					stream.Seek(-1, SeekOrigin.Current);
				break;
			}
			else if (b == '\n')
				break;
		}

		int len1 = (int)(stream.Position - pos);

		// Nothing was consumed, which happens only at end of stream, so null signals there are no
		// more lines.
		if (len1 == 0)
			return null;

		byte[] bytes = new byte[len1];

		stream.Seek(pos, SeekOrigin.Begin);
		stream.Read(bytes, 0, len1);

		return Encoding.ASCII.GetString(bytes, 0, len1);
	}

	public static void WriteDouble(double d, Stream output)
	{
		// The integer part is truncated toward zero, and the fraction is scaled to eight digits
		// and also truncated, not rounded. For example, 3.25 gives d1 = 3 and d2 = 25000000.
		long d1 = (long)d;
		int d2 = (int)((d - d1) * 100000000d);
		d1 = Abs(d1);
		d2 = Abs(d2);
		if (d1 == 0 && d2 == 0)
		{
			output.WriteByte((byte)'0');
			return;
		}

		byte[] bytes = new byte[16];
		int len = 0;
		// The sign is taken from d itself because both parts were made non-negative above. For
		// example, -0.5 writes '-', then '0', then ".5".
		if (d < 0)
		{
			//write minus sign
			output.WriteByte((byte)'-');
		}
		// The digit loop below writes nothing for a zero integer part, so the leading zero is
		// written here.
		if (d1 == 0)
		{
			output.WriteByte((byte)'0');
		}

		for (; d1 != 0; d1 /= 10)
			bytes[len++] = (byte)(d1 % 10 + '0');

		int i;
		for (i = 0; i < len; i++)
			output.WriteByte(bytes[len - i - 1]);

		if (d2 == 0) return;
		output.WriteByte((byte)'.');

		// The eight fraction digits are stored lowest first, so for 25000000 the array holds six
		// '0's and then '5', '2'.
		for (i = 0; i < 8; i++)
		{
			bytes[i] = (byte)(d2 % 10 + '0');
			d2 /= 10;
		}

		// Leading zeros in the array are trailing zeros of the fraction. Here zeroCount is 6, so
		// only bytes[7] and bytes[6] are written, giving "25".
		int zeroCount = 0;
		for (int j = 0; j < 8; j++)
		{
			if (bytes[j] == '0')
			{
				zeroCount++;
			}
			else
			{
				break;
			}
		}

		for (i = 0; i < 8 - zeroCount; i++)
			output.WriteByte(bytes[7 - i]);
	}

	public static string FormatInvariant(double d)
	{
		NumberFormatInfo format = new NumberFormatInfo();
		format.NumberDecimalSeparator = ".";
		// The pattern always gives eight decimals with a '.' separator whatever the current
		// culture, so 1.5 becomes "1.50000000".
		return d.ToString("0.00000000", format);
	}

	public static string FormatWordBytes(UInt16 number)
	{
		// The high byte comes first, and each byte is padded to two uppercase hex digits, so
		// 0x0A3F becomes "0A3F".
		byte a = (byte)(number / 0x100);
		byte b = (byte)(number - a * 0x100);
		string result = "";
		string tmp = a.ToString("X");
		if (tmp.Length == 1)
			result += @"0" + tmp;
		else
			result += tmp;
		tmp = b.ToString("X");
		if (tmp.Length == 1)
			result += @"0" + tmp;
		else
			result += tmp;

		return result;
	}

	public static DateTime ParseDateOrMin(string s)
	{
		DateTime t = DateTime.MinValue;
		try
		{
			// A string with no four-digit run makes ParseMatchInfo return null, and DateTime.Parse
			// then throws. That failure, like any other parse failure, falls through to
			// DateTime.MinValue.
			t = DateTime.Parse(ParseMatchInfo(s));
		}
		catch (Exception)
		{ }

		return t;
	}

	public static string FormatTimestamp(DateTime time)
	{
		// Builds "D:" plus year, month, day, hour, minute and second. Every field except the year
		// is padded to two digits, so month 3 becomes "03".
		string str = @"D:";
		str += time.Year.ToString();
		if (time.Month < 10)
			str += @"0";
		str += time.Month.ToString();
		if (time.Day < 10)
			str += @"0";
		str += time.Day.ToString();
		if (time.Hour < 10)
			str += @"0";
		str += time.Hour.ToString();
		if (time.Minute < 10)
			str += @"0";
		str += time.Minute.ToString();
		if (time.Second < 10)
			str += @"0";
		str += time.Second.ToString();
		return str;
	}

	internal static string ParseMatchInfo(string date)
	{
		string result = null;
		// The pattern is not anchored, so it matches the first four-digit run anywhere, for
		// instance after a "D:" prefix. Each later field counts only if all the fields before it
		// are present.
		Match match = Regex.Match(date, @"(?<year>\d{4})(?:(?<month>\d{2})(?:(?<day>\d{2})(?:(?<hour>\d{2})(?:(?<minute>\d{2})(?:(?<second>\d{2}))?)?)?)?)?(?:(?<tou>Z)|(?<tov>[+-]+)(?<tooh>\d{2})(?:')(?<toom>\d{2})(?:')?)?");
		if (match.Success)
		{
			Group group = match.Groups["year"];
			int year = group.Success ? Int32.Parse(group.Value) : 1;

			group = match.Groups["month"];
			// Missing month or day default to 1, and missing time fields to 0, so a bare year YYYY
			// yields "YYYY-1-1 0:0:0 UTC". Fields are not zero-padded.
			int month = group.Success ? Int32.Parse(group.Value) : 1;

			group = match.Groups["day"];
			int day = group.Success ? Int32.Parse(group.Value) : 1;

			group = match.Groups["hour"];
			int hour = group.Success ? Int32.Parse(group.Value) : 0;

			group = match.Groups["minute"];
			int minute = group.Success ? Int32.Parse(group.Value) : 0;

			group = match.Groups["second"];
			int second = group.Success ? Int32.Parse(group.Value) : 0;

			group = match.Groups["tov"];
			string tov = group.Success ? group.Value : "";

			group = match.Groups["tooh"];
			string tooh = group.Success ? group.Value : "";

			group = match.Groups["toom"];
			string toom = group.Success ? group.Value : "";

			result = String.Format(CultureInfo.InvariantCulture, @"{0}-{1}-{2} {3}:{4}:{5} UTC", year, month, day, hour, minute, second);
			if (tov != "")
				result += tov == "Z" ? "Z" : String.Format(CultureInfo.InvariantCulture, @" {0}{1}:{2}", tov, tooh, toom);
		}

		return result;
	}

	private static int Abs(int value)
	{
		if (value < 0)
			return -value;
		return value;
	}

	private static long Abs(long value)
	{
		if (value < 0)
			return -value;
		return value;
	}

	public static bool RewriteDocumentText(PdfStream pdfStream, string newText, float spacedValue, float fontSize = -1.0f)
	{
		pdfStream.ApplyFilters();
		MemoryStream fontStream = pdfStream.GetContentStream();

		// The content is handled as text in the default encoding and written back with the same
		// encoding.
		string fontData = System.Text.Encoding.Default.GetString(fontStream.ToArray());
		if (fontData == "")
		{
			return false;
		}

		// A zero spacedValue skips the "/W" value replacement, and only the bracketed text is
		// rewritten.
		if (spacedValue != 0)
		{
			fontData = ReplaceSpacedValue(fontData, spacedValue);
			// Null from either helper means no "cidrange" was found, and the stream is then left
			// untouched. A helper that found nothing else returns its input unchanged, which is
			// still written back.
			if (fontData == null)
			{
				return false;
			}
		}

		fontData = ReplaceBracketedValue(fontData, newText, fontSize);
		if (fontData == null)
		{
			return false;
		}

		byte[] newData = System.Text.Encoding.Default.GetBytes(fontData);
		// Setting the length to zero truncates the stream, so no old bytes remain past shorter new
		// content.
		fontStream.Position = 0;
		fontStream.SetLength(0);
		fontStream.Write(newData, 0, newData.Length);

		return true;
	}

	public static string ReplaceBracketedValue(string fontData, string text, float fontSize = -1.0f)
	{
		int startIndex = fontData.IndexOf("cidrange");
		if (startIndex == -1)
			return null;

		int startOfText = fontData.IndexOf(@"<0030>", startIndex);
		// This searches backward from "<0030>" over only the span after "cidrange".
		int endOfText = fontData.LastIndexOf(@"<0062>", startOfText, startOfText - startIndex);

		if (endOfText > -1)
		{
			int startExcludedPart = fontData.IndexOf('(', startIndex);
			// The span between the first '(' after "cidrange" and the last ')' at or before
			// "<0062>" is replaced by the new text, and the parentheses themselves are kept.
			int endExcludedPart = fontData.LastIndexOf(')', endOfText);

			if (startOfText > -1 && endOfText > -1 && startExcludedPart > -1 && endExcludedPart > -1 && endExcludedPart > startExcludedPart)
			{
				startExcludedPart += 1;
				fontData = fontData.Remove(startExcludedPart, endExcludedPart - startExcludedPart);
				fontData = fontData.Insert(startExcludedPart, text);

				if (fontSize > 0)
				{
					// "/Widths" is looked for only between "cidrange" and the inserted text.
					// Without it, a "size Tf" line is inserted two characters before the text.
					int nextWidthsPosition = fontData.IndexOf(@"/Widths", startIndex, startExcludedPart - startIndex);
					if (nextWidthsPosition == -1)
					{
						fontData = fontData.Insert(startExcludedPart - 2, Environment.NewLine + fontSize.ToString() + @" Tf" + Environment.NewLine);
					}
					else
					{
						int startOfWidth = fontData.LastIndexOf(' ', nextWidthsPosition - 2);
						startOfWidth -= 1;
						int wi = startOfWidth;
						// This walks left from the character before that space across digits and
						// dots to find where the number starts.
						for (; Char.IsDigit(fontData[wi]) || fontData[wi] == '.'; wi--) ;

						wi += 1;

						fontData = fontData.Remove(wi, startOfWidth - wi);
						fontData = fontData.Insert(wi, fontSize.ToString(CultureInfo.InvariantCulture));
					}
				}
				return fontData;
			}
			return fontData;
		}

		// This is the fallback when "<0062>" is absent. The last bracket pair before the "/W "
		// between "cidrange" and "<0030>" gets its contents replaced with " [text] ".
		int nextBeforeWidth = fontData.IndexOf(@"/W ", startIndex, startOfText - startIndex);
		if (nextBeforeWidth > -1)
		{
			int startOfWidthArrray = fontData.LastIndexOf('[', nextBeforeWidth);
			int endOfWidthArray = fontData.LastIndexOf(']', nextBeforeWidth);

			if (startOfText > -1 && nextBeforeWidth > -1 && startOfWidthArrray > -1 && endOfWidthArray > -1 && endOfWidthArray > startOfWidthArrray)
			{
				startOfWidthArrray += 1;
				fontData = fontData.Remove(startOfWidthArrray, endOfWidthArray - startOfWidthArrray);
				fontData = fontData.Insert(startOfWidthArrray, " [" + text + "] ");
				return fontData;
			}
		}

		return fontData;
	}

	public static string ReplaceSpacedValue(string fontData, float fontSize)
	{
		int startIndex = fontData.IndexOf("cidrange");
		if (startIndex == -1)
			return null;

		int startOfText = fontData.IndexOf(@"<0030>", startIndex);
		// The token between the two spaces preceding "/W " is replaced, so "0 1000 /W [" becomes
		// "0 12 /W [" for a value of 12. The number is formatted with the current culture.
		int nextBeforeWidth = fontData.IndexOf(@"/W ", startIndex, startOfText - startIndex);
		if (nextBeforeWidth > -1)
		{
			int endOfValue = fontData.LastIndexOf(' ', nextBeforeWidth);
			int startOfValue = endOfValue > 0 ? fontData.LastIndexOf(' ', endOfValue - 1) : -1;

			if (startIndex > -1 && startOfText > -1 && nextBeforeWidth > -1 && endOfValue > -1 && startOfValue > -1 && endOfValue > startOfValue)
			{
				startOfValue += 1;
				fontData = fontData.Remove(startOfValue, endOfValue - startOfValue);
				fontData = fontData.Insert(startOfValue, fontSize.ToString());
				return fontData;
			}
		}

		return fontData;
	}
}

using System.IO;

/// <summary>
/// Decodes CCITTFaxDecode data (Group 3 one- or two-dimensional, Group 4) into one bit per pixel,
/// rows padded to whole bytes, 0 meaning black unless /BlackIs1 is true; CcittFaxDecoder does the
/// decoding. /K, /Columns, /Rows,
/// /EncodedByteAlign, /EndOfLine and /BlackIs1 are read from the decode parameters, with the
/// defaults of the PDF specification; with no /Rows the rows are read until the data ends.
/// </summary>
internal static class StreamDecoder
{
	public static MemoryStream Decode(MemoryStream data, PdfDictionary2 parameters)
	{
		int k = ReadInt(parameters, "K", 0);
		int columns = ReadInt(parameters, "Columns", 1728);
		int rows = ReadInt(parameters, "Rows", 0);
		bool byteAlign = ReadBool(parameters, "EncodedByteAlign");
		bool endOfLine = ReadBool(parameters, "EndOfLine");
		bool blackIs1 = ReadBool(parameters, "BlackIs1");
		byte[] decoded = endOfLine
			? CcittFaxDecoder.DecodeWithDamagedRows(data.ToArray(), k, columns, rows, byteAlign, 0)
			: CcittFaxDecoder.Decode(data.ToArray(), k, columns, rows, byteAlign);
		if (!blackIs1)
		{
			// The fax codec writes black as 1.
			for (int j = 0; j < decoded.Length; j++)
			{
				decoded[j] ^= 0xFF;
			}
		}
		MemoryStream output = new MemoryStream(decoded);
		output.Position = 0L;
		return output;
	}

	private static int ReadInt(PdfDictionary2 parameters, string key, int defaultValue)
	{
		PdfNumber number = parameters == null ? null : parameters[key] as PdfNumber;
		return number == null ? defaultValue : (int)number.GetValue();
	}

	private static bool ReadBool(PdfDictionary2 parameters, string key)
	{
		PdfBoolean value = parameters == null ? null : parameters[key] as PdfBoolean;
		return value != null && value.GetValue();
	}
}

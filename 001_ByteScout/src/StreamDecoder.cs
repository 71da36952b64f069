using System.IO;
using BitMiracle.LibTiff.Classic;

/// <summary>
/// Decodes CCITTFaxDecode data (Group 3 one- or two-dimensional, Group 4) into one bit per pixel,
/// rows padded to whole bytes, 0 meaning black unless /BlackIs1 is true. The data is wrapped in a
/// TIFF image in memory and decoded by LibTiff's fax codec. /K, /Columns, /Rows,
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
		byte[] encoded = data.ToArray();
		// Without /Rows the image is given as many rows as the data has bits, the most it can
		// hold; decoding stops at the first row the data no longer provides.
		int maxRows = rows > 0 ? rows : System.Math.Max(1, encoded.Length * 8);
		MemoryStream tiffData = new MemoryStream();
		using (Tiff writer = Tiff.ClientOpen("ccitt", "w", tiffData, new TiffStream()))
		{
			writer.SetField(TiffTag.IMAGEWIDTH, columns);
			writer.SetField(TiffTag.IMAGELENGTH, maxRows);
			writer.SetField(TiffTag.BITSPERSAMPLE, 1);
			writer.SetField(TiffTag.SAMPLESPERPIXEL, 1);
			writer.SetField(TiffTag.ROWSPERSTRIP, maxRows);
			writer.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISWHITE);
			writer.SetField(TiffTag.FILLORDER, FillOrder.MSB2LSB);
			if (k < 0)
			{
				writer.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX4);
			}
			else if (k == 0 && byteAlign && !endOfLine)
			{
				// Byte-aligned rows without end-of-line codes are TIFF's Modified Huffman coding.
				writer.SetField(TiffTag.COMPRESSION, Compression.CCITTRLE);
			}
			else
			{
				writer.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX3);
				Group3Opt options = k > 0 ? Group3Opt.ENCODING2D : (Group3Opt)0;
				if (byteAlign)
				{
					options |= Group3Opt.FILLBITS;
				}
				writer.SetField(TiffTag.GROUP3OPTIONS, options);
			}
			writer.WriteRawStrip(0, encoded, encoded.Length);
			writer.WriteDirectory();
		}
		// Closing the writer closed its stream; the bytes are still there to read.
		MemoryStream output = new MemoryStream();
		using (Tiff reader = Tiff.ClientOpen("ccitt", "r", new MemoryStream(tiffData.ToArray()), new TiffStream()))
		{
			byte[] row = new byte[(columns + 7) / 8];
			for (int i = 0; i < maxRows; i++)
			{
				if (!reader.ReadScanline(row, i))
				{
					break;
				}
				if (!blackIs1)
				{
					// The fax codec writes black as 1.
					for (int j = 0; j < row.Length; j++)
					{
						row[j] ^= 0xFF;
					}
				}
				output.Write(row, 0, row.Length);
			}
		}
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

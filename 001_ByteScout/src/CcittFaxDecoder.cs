using System.IO;
using BitMiracle.LibTiff.Classic;

/// <summary>
/// Decodes CCITT fax data (/K &lt; 0 Group 4, /K = 0 Group 3 one-dimensional, /K &gt; 0 Group 3
/// two-dimensional) into one bit per pixel, rows padded to whole bytes, 1 meaning black. The data
/// is wrapped in a TIFF image in memory and decoded by LibTiff's fax codec; each row that the codec
/// warns about (bad code, wrong row length, early end of data) counts as damaged. Decode tolerates no damaged row; DecodeWithDamagedRows (data with end-of-line
/// codes) tolerates as many as /DamagedRowsBeforeError gives. Either throws CcittFaxException past
/// that. With rows &lt;= 0 the rows are read until the data ends.
/// </summary>
internal static class CcittFaxDecoder
{
	// the reader of the decode running on this thread and the damaged rows it reported
	[System.ThreadStatic]
	private static Tiff activeReader;
	[System.ThreadStatic]
	private static int damagedCount;

	static CcittFaxDecoder()
	{
		DamageCounter counter = new DamageCounter();
		counter.Previous = Tiff.SetErrorHandler(counter);
	}

	public static byte[] Decode(byte[] data, int k, int columns, int rows, bool encodedByteAlign)
	{
		return Decode(data, k, columns, rows, encodedByteAlign, false, 0);
	}

	public static byte[] DecodeWithDamagedRows(byte[] data, int k, int columns, int rows, bool encodedByteAlign, int damagedRows)
	{
		return Decode(data, k, columns, rows, encodedByteAlign, true, damagedRows);
	}

	private static byte[] Decode(byte[] data, int k, int columns, int rows, bool encodedByteAlign, bool endOfLine, int damagedRows)
	{
		if (columns <= 0 || data == null || data.Length == 0)
		{
			throw new CcittFaxException();
		}
		// Without a row count the image is given as many rows as the data has bits, the most it
		// can hold; decoding stops at the first row the data no longer provides.
		int maxRows = rows > 0 ? rows : System.Math.Max(1, data.Length * 8);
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
			else if (k == 0 && encodedByteAlign && !endOfLine)
			{
				// byte-aligned rows without end-of-line codes: TIFF's Modified Huffman coding
				writer.SetField(TiffTag.COMPRESSION, Compression.CCITTRLE);
			}
			else
			{
				writer.SetField(TiffTag.COMPRESSION, Compression.CCITTFAX3);
				Group3Opt options = k > 0 ? Group3Opt.ENCODING2D : 0;
				if (encodedByteAlign)
				{
					options |= Group3Opt.FILLBITS;
				}
				writer.SetField(TiffTag.GROUP3OPTIONS, options);
			}
			writer.WriteRawStrip(0, data, data.Length);
			writer.WriteDirectory();
		}
		MemoryStream output = new MemoryStream();
		using (Tiff reader = Tiff.ClientOpen("ccitt", "r", new MemoryStream(tiffData.ToArray()), new TiffStream()))
		{
			activeReader = reader;
			damagedCount = 0;
			try
			{
				byte[] row = new byte[(columns + 7) / 8];
				for (int index = 0; index < maxRows; index++)
				{
					int damagedBefore = damagedCount;
					bool read = reader.ReadScanline(row, index);
					if (rows <= 0 && damagedCount > damagedBefore)
					{
						// with no row count, the first row the data cannot fill is its end
						damagedCount = damagedBefore;
						break;
					}
					if (!read)
					{
						break;
					}
					output.Write(row, 0, row.Length);
				}
			}
			finally
			{
				activeReader = null;
			}
			if (damagedCount > damagedRows)
			{
				throw new CcittFaxException();
			}
		}
		return output.ToArray();
	}

	/// <summary>
	/// Counts the warnings and errors of the reader of this thread's decode instead of printing
	/// them; those of any other TIFF go to the handler that was set before.
	/// </summary>
	private class DamageCounter : TiffErrorHandler
	{
		public TiffErrorHandler Previous;

		public override void WarningHandler(Tiff tif, string method, string format, params object[] args)
		{
			if (tif != null && tif == activeReader)
			{
				damagedCount++;
			}
			else if (Previous != null)
			{
				Previous.WarningHandler(tif, method, format, args);
			}
		}

		public override void WarningHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args)
		{
			if ((tif == null || tif != activeReader) && Previous != null)
			{
				Previous.WarningHandlerExt(tif, clientData, method, format, args);
			}
		}

		public override void ErrorHandler(Tiff tif, string method, string format, params object[] args)
		{
			if (tif != null && tif == activeReader)
			{
				damagedCount++;
			}
			else if (Previous != null)
			{
				Previous.ErrorHandler(tif, method, format, args);
			}
		}

		public override void ErrorHandlerExt(Tiff tif, object clientData, string method, string format, params object[] args)
		{
			if ((tif == null || tif != activeReader) && Previous != null)
			{
				Previous.ErrorHandlerExt(tif, clientData, method, format, args);
			}
		}
	}
}

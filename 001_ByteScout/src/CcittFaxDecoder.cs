using System;
using System.IO;
using BitMiracle.LibTiff.Classic;

/// <summary>
/// Decodes CCITT fax data (Group 3 one- or two-dimensional, Group 4) into one bit per pixel, rows
/// padded to whole bytes, black as 1 (the fax codec's way). The data is wrapped in a TIFF image in
/// memory and decoded by LibTiff's fax codec. K is the /K of the PDF filter: negative for Group 4,
/// 0 for one-dimensional Group 3, positive for two-dimensional Group 3. With no row count the rows
/// are read until the data ends.
/// </summary>
internal static class CcittFaxDecoder
{
	/// <summary>
	/// The decoded rows; CcittFaxException when not even one row decodes.
	/// </summary>
	public static byte[] Decode(byte[] data, int k, int columns, int rows, bool byteAlign)
	{
		return DecodeOrThrow(data, k, columns, rows, byteAlign, false, 0);
	}

	/// <summary>
	/// The decoded rows of data whose rows end with end-of-line codes, where up to damagedRows rows
	/// that do not decode are given as white rows; CcittFaxException when not even one row decodes.
	/// </summary>
	public static byte[] DecodeWithDamagedRows(byte[] data, int k, int columns, int rows, bool byteAlign, int damagedRows)
	{
		return DecodeOrThrow(data, k, columns, rows, byteAlign, true, damagedRows);
	}

	private static byte[] DecodeOrThrow(byte[] data, int k, int columns, int rows, bool byteAlign, bool endOfLine, int damagedRows)
	{
		byte[] decoded;
		try
		{
			decoded = DecodeRows(data, k, columns, rows, byteAlign, endOfLine, damagedRows);
		}
		catch (Exception e)
		{
			throw new CcittFaxException(e);
		}
		if (decoded.Length == 0)
		{
			throw new CcittFaxException(null);
		}
		return decoded;
	}

	/// <summary>
	/// The rows that decode, as many as the data gives (up to the row count when there is one).
	/// A row that does not decode ends the rows, unless damagedRows allows it: then it is given
	/// as a white row and decoding goes on.
	/// </summary>
	internal static byte[] DecodeRows(byte[] encoded, int k, int columns, int rows, bool byteAlign, bool endOfLine, int damagedRows)
	{
		// Without a row count the image is given as many rows as the data has bits, the most it
		// can hold; decoding stops at the first row the data no longer provides.
		int maxRows = rows > 0 ? rows : Math.Max(1, encoded.Length * 8);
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
			int damaged = 0;
			for (int i = 0; i < maxRows; i++)
			{
				if (!reader.ReadScanline(row, i))
				{
					if (rows <= 0 || damaged >= damagedRows)
					{
						break;
					}
					damaged++;
					Array.Clear(row, 0, row.Length);
				}
				output.Write(row, 0, row.Length);
			}
		}
		return output.ToArray();
	}
}

/// <summary>
/// Thrown when CCITT fax data does not decode.
/// </summary>
internal class CcittFaxException : Exception
{
	public CcittFaxException(Exception inner)
		: base(null, inner)
	{
	}
}

using System;
using System.IO;
using System.IO.Compression;

/// <summary>
/// Zlib (RFC 1950) data for the FlateDecode filter: inflating with the filter's predictor
/// parameters undone, and deflating with the zlib header and Adler-32 trailer.
/// </summary>
internal static class ZlibHelper
{
	/// <summary>
	/// Inflates zlib data from the start of the stream. A null parameters dictionary, or a
	/// Predictor below 2, leaves the inflated bytes as they are. Data cut short yields what could
	/// be inflated before the break.
	/// </summary>
	public static MemoryStream Inflate(MemoryStream source, PdfDictionary2 decodeParms)
	{
		source.Position = 0L;
		MemoryStream result = new MemoryStream();
		if (source.Length > 2)
		{
			// The two zlib header bytes are skipped; DeflateStream reads the raw deflate data.
			source.Position = 2L;
			byte[] buffer = new byte[4096];
			try
			{
				using (DeflateStream inflater = new DeflateStream(source, CompressionMode.Decompress, true))
				{
					int read;
					while ((read = inflater.Read(buffer, 0, buffer.Length)) > 0)
					{
						result.Write(buffer, 0, read);
					}
				}
			}
			catch (InvalidDataException)
			{
			}
		}
		result.Position = 0L;
		if (decodeParms == null)
		{
			return result;
		}
		int predictor = GetInt(decodeParms, "Predictor", 1);
		if (predictor < 2)
		{
			return result;
		}
		int colors = GetInt(decodeParms, "Colors", 1);
		int bitsPerComponent = GetInt(decodeParms, "BitsPerComponent", 8);
		int columns = GetInt(decodeParms, "Columns", 1);
		byte[] data = result.ToArray();
		byte[] decoded = predictor == 2
			? UndoTiffPredictor(data, colors, bitsPerComponent, columns)
			: UndoPngPredictor(data, colors, bitsPerComponent, columns);
		MemoryStream output = new MemoryStream();
		output.Write(decoded, 0, decoded.Length);
		output.Position = 0L;
		return output;
	}

	/// <summary>
	/// Writes the source's bytes, from its start, to target as zlib data.
	/// </summary>
	public static void Deflate(MemoryStream source, MemoryStream target)
	{
		byte[] data = source.GetBuffer();
		int length = (int)source.Length;
		target.WriteByte(120);
		target.WriteByte(156);
		using (DeflateStream deflater = new DeflateStream(target, CompressionMode.Compress, true))
		{
			deflater.Write(data, 0, length);
		}
		uint adler = Adler32(data, length);
		target.WriteByte((byte)(adler >> 24));
		target.WriteByte((byte)(adler >> 16));
		target.WriteByte((byte)(adler >> 8));
		target.WriteByte((byte)adler);
	}

	private static uint Adler32(byte[] data, int length)
	{
		uint a = 1;
		uint b = 0;
		for (int i = 0; i < length; i++)
		{
			a = (a + data[i]) % 65521;
			b = (b + a) % 65521;
		}
		return (b << 16) | a;
	}

	private static int GetInt(PdfDictionary2 parms, string key, int fallback)
	{
		PdfNumber number = parms[key] as PdfNumber;
		if (number == null)
		{
			return fallback;
		}
		return (int)number.GetValue();
	}

	/// <summary>
	/// Each row starts with a PNG filter type byte (0 none, 1 sub, 2 up, 3 average, 4 Paeth);
	/// the rows are returned without those bytes. An incomplete last row is dropped.
	/// </summary>
	private static byte[] UndoPngPredictor(byte[] data, int colors, int bitsPerComponent, int columns)
	{
		int bytesPerPixel = Math.Max(1, (colors * bitsPerComponent + 7) / 8);
		int rowLength = (colors * bitsPerComponent * columns + 7) / 8;
		int rows = data.Length / (rowLength + 1);
		byte[] output = new byte[rows * rowLength];
		byte[] previous = new byte[rowLength];
		for (int row = 0; row < rows; row++)
		{
			int source = row * (rowLength + 1);
			int filter = data[source];
			int start = row * rowLength;
			for (int i = 0; i < rowLength; i++)
			{
				int raw = data[source + 1 + i];
				int left = i >= bytesPerPixel ? output[start + i - bytesPerPixel] : 0;
				int up = previous[i];
				int upLeft = i >= bytesPerPixel ? previous[i - bytesPerPixel] : 0;
				int value;
				switch (filter)
				{
					case 1:
						value = raw + left;
						break;
					case 2:
						value = raw + up;
						break;
					case 3:
						value = raw + ((left + up) >> 1);
						break;
					case 4:
						value = raw + Paeth(left, up, upLeft);
						break;
					default:
						value = raw;
						break;
				}
				output[start + i] = (byte)value;
			}
			Array.Copy(output, start, previous, 0, rowLength);
		}
		return output;
	}

	private static int Paeth(int left, int up, int upLeft)
	{
		int p = left + up - upLeft;
		int pa = Math.Abs(p - left);
		int pb = Math.Abs(p - up);
		int pc = Math.Abs(p - upLeft);
		if (pa <= pb && pa <= pc)
		{
			return left;
		}
		if (pb <= pc)
		{
			return up;
		}
		return upLeft;
	}

	/// <summary>
	/// TIFF predictor 2: each component is stored as the difference from the same component of
	/// the pixel to its left. Only 8 bits a component is undone; other depths are returned as
	/// they are.
	/// </summary>
	private static byte[] UndoTiffPredictor(byte[] data, int colors, int bitsPerComponent, int columns)
	{
		if (bitsPerComponent != 8)
		{
			return data;
		}
		int rowLength = colors * columns;
		for (int start = 0; start + rowLength <= data.Length; start += rowLength)
		{
			for (int i = colors; i < rowLength; i++)
			{
				data[start + i] = (byte)(data[start + i] + data[start + i - colors]);
			}
		}
		return data;
	}
}

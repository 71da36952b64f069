/*
 * Turns a PNG file into a PDF image stream, and all of the work happens inside the constructor.
 * ReadHeader parses IHDR into the header fields, and those fields drive every later step.
 * ReadChunks then walks the chunks before the pixel data, putting palette or gamma color spaces
 * into Dictionary and remembering where tRNS sits. One reader per color type then writes the
 * pixels. Non-interlaced images without alpha keep their compressed bytes and get predictor 15
 * DecodeParms; every other image is inflated, unfiltered and de-interlaced by DecodeImageData. The
 * shared FileStream position is the cursor, and each step must leave it on a chunk boundary.
 */
using System;
using System.IO;

internal class ImageFileReader : PdfStream
{
	private int width;

	private int height;

	private byte bitDepth;

	private byte colorType;

	private byte compressionMethod;

	private byte filterMethod;

	private byte interlaceMethod;

	/// <summary>
	/// Adam7 pass tables, 1-based and indexed by pass number 0 to 6: pixels of a pass sit at start,
	/// start+step and so on. DecodeImageData subtracts 1 to get 0-based offsets.
	/// </summary>
	private readonly byte[] passColumnStart = new byte[] { 1, 5, 1, 3, 1, 2, 1 };

	private readonly byte[] passColumnStep = new byte[] { 8, 8, 4, 4, 2, 2, 1 };

	private readonly byte[] passRowStart = new byte[] { 1, 1, 5, 1, 3, 1, 2 };

	private readonly byte[] passRowStep = new byte[] { 8, 8, 8, 4, 4, 2, 2 };

	public int Width
	{
		get
		{
			return this.width;
		}
	}

	public int Height
	{
		get
		{
			return this.height;
		}
	}

	/// <summary>
	/// The stream is fully parsed here, so Width, Height and Dictionary are complete once
	/// construction returns. Malformed input throws UnsupportedFormatException.
	/// </summary>
	public ImageFileReader(FileStream fileStream)
	{
		this.Dictionary.Set("PNGHdr", new PdfName("IHDR"));
		this.Dictionary.Set("PNGParams", new PdfName("ICCProfile"));
		this.ReadHeader(fileStream);
	}

	/// <summary>
	/// Position 12 skips the 8-byte signature and the 4-byte IHDR length. The width and height
	/// reads then reuse the same buffer. ReadBigEndianInt32 reverses that buffer in place, so each
	/// value must be read fresh before it is decoded.
	/// </summary>
	private void ReadHeader(FileStream fileStream)
	{
		byte[] buffer = new byte[4];
		fileStream.Position = 12L;
		fileStream.Read(buffer, 0, buffer.Length);
		if (AsciiHelper.ToAsciiString(buffer) != "IHDR")
		{
			throw new UnsupportedFormatException();
		}
		fileStream.Read(buffer, 0, buffer.Length);
		this.width = this.ReadBigEndianInt32(buffer);
		fileStream.Read(buffer, 0, buffer.Length);
		this.height = this.ReadBigEndianInt32(buffer);
		this.bitDepth = (byte)fileStream.ReadByte();
		this.colorType = (byte)fileStream.ReadByte();
		this.compressionMethod = (byte)fileStream.ReadByte();
		this.filterMethod = (byte)fileStream.ReadByte();
		this.interlaceMethod = (byte)fileStream.ReadByte();
		if (this.width <= 0 || this.height <= 0 || (this.bitDepth != 1 && this.bitDepth != 2 && this.bitDepth != 4 && this.bitDepth != 8 && this.bitDepth != 16))
		{
			throw new UnsupportedFormatException();
		}
		// Skips the IHDR CRC so that ReadChunks starts on the next chunk's length field.
		fileStream.Position += 4L;
		this.Dictionary.Set("Width", new PdfNumber(width));
		this.Dictionary.Set("Height", new PdfNumber(height));
		this.Dictionary.Set("BitDepth", new PdfNumber(bitDepth));
		// chunkPosition is 0 when no tRNS chunk exists. A real chunk can never start at offset 0,
		// because the signature occupies it. Color types 4 and 6 ignore chunkPosition, since their
		// transparency comes from the alpha channel.
		long chunkPosition = this.ReadChunks(fileStream);
		switch (this.colorType)
		{
		case 0:
			this.ReadGrayscale(fileStream, chunkPosition);
			return;
		case 2:
			this.ReadTrueColor(fileStream, chunkPosition);
			return;
		case 3:
			this.ReadIndexed(fileStream, chunkPosition);
			return;
		case 4:
			this.ReadGrayscaleWithAlpha(fileStream);
			return;
		case 6:
			this.ReadTrueColorWithAlpha(fileStream);
			return;
		default:
			throw new UnsupportedFormatException();
		}
	}

	/// <summary>
	/// Reads length and type for each chunk and handles PLTE, gAMA and tRNS; every other chunk is
	/// skipped by its data length plus 4 CRC bytes. The loop stops on the first IDAT or IEND.
	/// </summary>
	private long ReadChunks(FileStream fileStream)
	{
		long chunkPosition = 0L;
		byte[] buffer = new byte[4];
		int chunkLength = 0;
		string text = "";
		do
		{
			chunkLength = this.ReadChunkLength(fileStream, buffer);
			fileStream.Read(buffer, 0, buffer.Length);
			text = AsciiHelper.ToAsciiString(buffer);
			if (text == "PLTE")
			{
				// The palette holds 3 bytes per entry, so the high index is length/3 - 1. For
				// example, a 768-byte PLTE gives 256 entries and a high index of 255. An earlier
				// gAMA entry under PNGPalette becomes the base space, and this array then replaces
				// it.
				byte[] palette = new byte[chunkLength];
				fileStream.Read(palette, 0, chunkLength);
				PdfObject baseColorSpace;
				if (this.Dictionary["PNGPalette"] != null)
				{
					baseColorSpace = this.Dictionary["PNGPalette"];
				}
				else
				{
					baseColorSpace = new PdfName("Palette");
				}
				PdfArray colorSpace = new PdfArray();
				colorSpace.Add(new PdfName("ColorSpace"));
				colorSpace.Add(baseColorSpace);
				colorSpace.Add(new PdfNumber(chunkLength / 3 - 1));
				colorSpace.Add(new PdfString(palette, true));
				this.Dictionary.Set("PNGPalette", colorSpace);
				fileStream.Position += 4L;
			}
			else if (text == "gAMA")
			{
				// The gamma is stored as an integer times 100000, and fewer than 4 bytes cannot
				// hold it. Gray types (0 and 4) get a one-channel calibrated space and all others
				// get an RGB one.
				if (chunkLength < 4)
				{
					throw new UnsupportedFormatException();
				}
				byte[] gammaData = new byte[chunkLength];
				fileStream.Read(gammaData, 0, chunkLength);
				PdfArray calibratedColorSpace = new PdfArray();
				if (this.colorType == 0 || this.colorType == 4)
				{
					this.AddCalibratedGray(calibratedColorSpace, this.ReadBigEndianInt32(gammaData));
				}
				else
				{
					this.AddCalibratedRgb(calibratedColorSpace, this.ReadBigEndianInt32(gammaData));
				}
				this.Dictionary.Set("PNGPalette", calibratedColorSpace);
				fileStream.Position += 4L;
			}
			else if (text == "tRNS")
			{
				// Records the start of this chunk's length field: the stream has just passed 4
				// length bytes and 4 type bytes. The readers can then seek back to it after the
				// pixel-data chunks are found.
				chunkPosition = fileStream.Position - 8L;
				fileStream.Position += 4 + chunkLength;
			}
			else if (text == "IDAT" || text == "IEND")
			{
				// Rewinds over length and type so that CopyImageData can read this chunk header
				// again.
				fileStream.Position -= 8L;
			}
			else
			{
				fileStream.Position += 4 + chunkLength;
			}
		}
		while (text != "IDAT" && text != "IEND");
		return chunkPosition;
	}

	private void ReadTrueColorWithAlpha(FileStream fileStream)
	{
		this.WriteImageDataWithAlpha(fileStream, "FlateDecode", 3);
	}

	private void ReadGrayscaleWithAlpha(FileStream fileStream)
	{
		this.WriteImageDataWithAlpha(fileStream, "FlateDecode", 1);
	}

	/// <summary>
	/// Builds the calibrated RGB array: a decoded name followed by a parameter dictionary holding
	/// the fixed white point, a 9-entry matrix and a per-channel gamma. The gamma is 100000 divided
	/// by the raw gAMA value, so a raw 45455 becomes about 2.2.
	/// </summary>
	private void AddCalibratedRgb(PdfArray colorSpace, int gamma)
	{
		PdfDictionary2 parameters = new PdfDictionary2();
		colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 62159)));
		PdfArray whitePoint = new PdfArray();
		PdfArray matrix = new PdfArray();
		whitePoint.Add(new PdfNumber(0.950439989566803));
		whitePoint.Add(new PdfNumber(1.0));
		whitePoint.Add(new PdfNumber(1.0889300107955933));
		matrix.Add(new PdfNumber(0.4124000072479248));
		matrix.Add(new PdfNumber(0.21264000236988068));
		matrix.Add(new PdfNumber(0.019339999184012413));
		matrix.Add(new PdfNumber(0.357589989900589));
		matrix.Add(new PdfNumber(0.7151700258255005));
		matrix.Add(new PdfNumber(0.11919999867677689));
		matrix.Add(new PdfNumber(0.18046000599861145));
		matrix.Add(new PdfNumber(0.07219000160694122));
		matrix.Add(new PdfNumber(0.9503999948501587));
		parameters.Set(ResourceStrings.DecodeString("", 61890), whitePoint);
		parameters.Set(ResourceStrings.DecodeString("", 63151), matrix);
		PdfArray gammaValues = new PdfArray();
		gammaValues.Add(new PdfNumber(100000f / gamma));
		gammaValues.Add(new PdfNumber(100000f / gamma));
		gammaValues.Add(new PdfNumber(100000f / gamma));
		parameters.Set(ResourceStrings.DecodeString("", 63629), gammaValues);
		colorSpace.Add(parameters);
	}

	/// <summary>
	/// Gray counterpart of AddCalibratedRgb. It uses the same white point and a single gamma number
	/// computed the same way.
	/// </summary>
	private void AddCalibratedGray(PdfArray colorSpace, int gamma)
	{
		PdfDictionary2 parameters = new PdfDictionary2();
		colorSpace.Add(new PdfName(ResourceStrings.DecodeString("", 60869)));
		PdfArray whitePoint = new PdfArray();
		whitePoint.Add(new PdfNumber(0.950439989566803));
		whitePoint.Add(new PdfNumber(1.0));
		whitePoint.Add(new PdfNumber(1.0889300107955933));
		parameters.Set(ResourceStrings.DecodeString("", 59712), whitePoint);
		parameters.Set(ResourceStrings.DecodeString("", 61951), new PdfNumber(100000f / gamma));
		colorSpace.Add(parameters);
	}

	private void ReadIndexed(FileStream fileStream, long chunkPosition)
	{
		// Reads the tRNS alpha entries and restores the stream position, then keeps only their
		// largest value. For example, entries {0, 128, 255} produce Decode [255 255].
		if (chunkPosition != 0L)
		{
			long position = fileStream.Position;
			fileStream.Position = chunkPosition;
			byte[] array = new byte[4];
			int chunkLength = this.ReadChunkLength(fileStream, array);
			fileStream.Position += 4L;
			byte[] array2 = new byte[chunkLength];
			fileStream.Read(array2, 0, array2.Length);
			fileStream.Position = position;
			byte maximum = 0;
			for (int i = 0; i < array2.Length; i++)
			{
				if (maximum < array2[i])
				{
					maximum = array2[i];
				}
			}
			PdfArray range = new PdfArray();
			range.Add(new PdfNumber(maximum));
			range.Add(new PdfNumber(maximum));
			this.Dictionary.Set("Decode", range);
		}
		// When the image is not interlaced, the compressed IDAT bytes pass through unchanged. The
		// PDF reader undoes the PNG row filters itself through Predictor 15, with one colour per
		// pixel at bitDepth bits.
		if (this.interlaceMethod != 1)
		{
			this.CopyImageData(this.GetContentStream(), fileStream);
			PdfDictionary2 decodeParms = new PdfDictionary2();
			decodeParms.Set("Predictor", new PdfNumber(15.0));
			decodeParms.Set("Colors", new PdfNumber(1.0));
			decodeParms.Set("BitsPerComponent", new PdfNumber(bitDepth));
			decodeParms.Set("Columns", new PdfNumber(width));
			this.Dictionary.Set("Type", new PdfName("XObject"));
			this.Dictionary.Set("DecodeParms", decodeParms);
			return;
		}
		// Interlaced data must be inflated and de-interlaced here, because the PDF predictor only
		// handles sequential rows. One byte per pixel is used as the filter distance.
		MemoryStream memoryStream = new MemoryStream();
		memoryStream.Position = 0L;
		this.CopyImageData(memoryStream, fileStream);
		MemoryStream inflated = ZlibHelper.Inflate(memoryStream, null);
		byte[] data = this.DecodeImageData(inflated, 1);
		this.GetContentStream().Write(data, 0, data.Length);
	}

	private void ReadTrueColor(FileStream fileStream, long chunkPosition)
	{
		if (chunkPosition != 0L)
		{
			long position = fileStream.Position;
			fileStream.Position = chunkPosition;
			byte[] array = new byte[4];
			int chunkLength = this.ReadChunkLength(fileStream, array);
			fileStream.Position += 4L;
			byte[] array2 = new byte[chunkLength];
			fileStream.Read(array2, 0, array2.Length);
			// Holds three samples of 2 bytes each, one per R, G and B. At 8 bits only the low byte
			// counts; at 16 bits both bytes are combined. Each value is added twice, as its own
			// min and max. For example, bytes 00 FF 00 00 00 10 give [255 255 0 0 16 16].
			if (array2.Length < 6)
			{
				throw new UnsupportedFormatException();
			}
			PdfArray mask = new PdfArray();
			for (int i = 0; i < 3; i++)
			{
				int value = array2[i * 2 + 1];
				if (this.bitDepth == 16)
				{
					value = (array2[i * 2] << 8 | array2[i * 2 + 1]);
				}
				mask.Add(new PdfNumber(value));
				mask.Add(new PdfNumber(value));
			}
			this.Dictionary.Set(ResourceStrings.DecodeString("", 59865), mask);
			fileStream.Position = position;
		}
		this.WriteImageData(fileStream, "IDAT", 3);
	}

	private void ReadGrayscale(FileStream fileStream, long chunkPosition)
	{
		if (chunkPosition != 0L)
		{
			long position = fileStream.Position;
			fileStream.Position = chunkPosition;
			byte[] array = new byte[4];
			int chunkLength = this.ReadChunkLength(fileStream, array);
			fileStream.Position += 4L;
			byte[] array2 = new byte[chunkLength];
			fileStream.Read(array2, 0, array2.Length);
			// The single gray sample needs 2 bytes and is decoded the same way as in
			// ReadTrueColor.
			if (array2.Length < 2)
			{
				throw new UnsupportedFormatException();
			}
			PdfArray mask = new PdfArray();
			for (int i = 0; i < 1; i++)
			{
				int value = array2[i * 2 + 1];
				if (this.bitDepth == 16)
				{
					value = (array2[i * 2] << 8 | array2[i * 2 + 1]);
				}
				mask.Add(new PdfNumber(value));
				mask.Add(new PdfNumber(value));
			}
			this.Dictionary.Set(ResourceStrings.DecodeString("", 60687), mask);
			fileStream.Position = position;
		}
		this.WriteImageData(fileStream, "IDAT", 1);
	}

	/// <summary>
	/// The filter name is set only when no entry exists yet. The passthrough path copies compressed
	/// data and adds predictor parameters; the other path inflates and decodes the data here.
	/// </summary>
	private void WriteImageData(FileStream fileStream, string filter, int colors)
	{
		if (this.Dictionary[ResourceStrings.DecodeString("", 63114)] == null)
		{
			this.Dictionary.Set(ResourceStrings.DecodeString("", 63114), new PdfName(filter));
		}
		if (this.interlaceMethod != 1)
		{
			this.CopyImageData(this.GetContentStream(), fileStream);
			PdfDictionary2 decodeParms = new PdfDictionary2();
			decodeParms.Set(ResourceStrings.DecodeString("", 60030), new PdfNumber(15.0));
			decodeParms.Set(ResourceStrings.DecodeString("", 59952), new PdfNumber(colors));
			decodeParms.Set(ResourceStrings.DecodeString("", 58218), new PdfNumber(bitDepth));
			decodeParms.Set(ResourceStrings.DecodeString("", 59956), new PdfNumber(width));
			this.Dictionary.Set(ResourceStrings.DecodeString("", 59556), new PdfName(ResourceStrings.DecodeString("", 61345)));
			this.Dictionary.Set(ResourceStrings.DecodeString("", 59866), decodeParms);
			return;
		}
		MemoryStream memoryStream = new MemoryStream();
		memoryStream.Position = 0L;
		this.CopyImageData(memoryStream, fileStream);
		MemoryStream inflated = ZlibHelper.Inflate(memoryStream, null);
		if (this.bitDepth == 16)
		{
			// Unfiltering works byte-wise, so 16-bit samples double the filter distance. For
			// example, 3 colors at 16 bits gives 6 bytes.
			colors *= 2;
		}
		byte[] data = this.DecodeImageData(inflated, colors);
		this.GetContentStream().Write(data, 0, data.Length);
	}

	/// <summary>
	/// Starts from the chunk header that ReadChunks rewound to. It appends the payload of each
	/// chunk whose type matches one decoded name and skips the CRC after it. Every other chunk is
	/// skipped whole. The loop ends after reading a chunk whose type matches the terminating
	/// decoded name.
	/// </summary>
	private void CopyImageData(MemoryStream target, FileStream fileStream)
	{
		byte[] buffer = new byte[4];
		string chunkType = "";
		int chunkLength = 0;
		while (chunkType != ResourceStrings.DecodeString("", 59740))
		{
			chunkLength = this.ReadChunkLength(fileStream, buffer);
			fileStream.Read(buffer, 0, buffer.Length);
			chunkType = AsciiHelper.ToAsciiString(buffer);
			if (chunkType == ResourceStrings.DecodeString("", 60780))
			{
				byte[] data = new byte[chunkLength];
				fileStream.Read(data, 0, data.Length);
				target.Write(data, 0, data.Length);
				fileStream.Position += 4L;
			}
			else
			{
				fileStream.Position += 4 + chunkLength;
			}
		}
	}

	/// <summary>
	/// Splits interleaved colour+alpha pixels into two streams: the colour bytes go to the content
	/// stream and one alpha byte per pixel goes to a soft-mask stream attached to Dictionary.
	/// </summary>
	private void WriteImageDataWithAlpha(FileStream fileStream, string filter, int colors)
	{
		if (this.Dictionary[ResourceStrings.DecodeString("", 59060)] == null)
		{
			this.Dictionary.Set(ResourceStrings.DecodeString("", 59060), new PdfName(filter));
		}
		MemoryStream alphaData = new MemoryStream();
		PdfStream softMask = new PdfStream(new PdfDictionary2(), alphaData);
		this.SetSoftMaskProperties(softMask);
		this.Dictionary.Set(ResourceStrings.DecodeString("", 57765), softMask);
		MemoryStream memoryStream = new MemoryStream();
		memoryStream.Position = 0L;
		this.CopyImageData(memoryStream, fileStream);
		MemoryStream inflated = ZlibHelper.Inflate(memoryStream, null);
		// For bitDepth 1, 2 or 4, integer division gives 0, and those depths are rejected.
		// Otherwise a pixel is colors plus one alpha sample: 4 bytes for 8-bit RGBA, 8 bytes for
		// 16-bit RGBA.
		int bytesPerSample = this.bitDepth / 8;
		if (bytesPerSample == 0)
		{
			throw new UnsupportedFormatException();
		}
		int pixelSize = (colors + 1) * bytesPerSample;
		byte[] data = this.DecodeImageData(inflated, pixelSize);
		for (int i = 0; i < data.Length; i += pixelSize)
		{
			this.GetContentStream().Write(data, i, colors * bytesPerSample);
			byte alpha = data[i + colors * bytesPerSample];
			// Keeps the high byte of a 16-bit alpha value, so alpha bytes AB CD give 0xABCD/256 =
			// 0xAB. This keeps the mask at one byte per pixel.
			if (this.bitDepth == 16)
			{
				alpha = (byte)((alpha << 8 | data[i + colors * bytesPerSample + 1]) / 256);
			}
			alphaData.WriteByte(alpha);
		}
	}

	/// <summary>
	/// Width and height come from the header, so ReadHeader must run first. The 8 matches the one
	/// alpha byte per pixel that WriteImageDataWithAlpha writes.
	/// </summary>
	private void SetSoftMaskProperties(PdfStream softMask)
	{
		softMask.Dictionary.Set(ResourceStrings.DecodeString("", 59942), new PdfName(ResourceStrings.DecodeString("", 63497)));
		softMask.Dictionary.Set(ResourceStrings.DecodeString("", 62830), new PdfName(ResourceStrings.DecodeString("", 59103)));
		softMask.Dictionary.Set(ResourceStrings.DecodeString("", 61591), new PdfNumber(width));
		softMask.Dictionary.Set(ResourceStrings.DecodeString("", 60272), new PdfNumber(height));
		softMask.Dictionary.Set(ResourceStrings.DecodeString("", 61529), new PdfNumber(8.0));
		softMask.Dictionary.Set(ResourceStrings.DecodeString("", 63318), new PdfName(ResourceStrings.DecodeString("", 59566)));
	}

	private byte[] DecodeImageData(MemoryStream stream, int bytesPerPixel)
	{
		// The result holds the whole image as packed rows, sized by GetImageDataSize.
		byte[] result = new byte[this.GetImageDataSize()];
		stream.Position = 0L;
		if (this.interlaceMethod == 0)
		{
			// Each stored row is a filter byte followed by rowLength data bytes. Unfilter rewrites
			// those bytes in place and restores the position, so the following Read copies the
			// reconstructed row. Passing row+1 makes row 1 mean there is no row above.
			int rowLength = result.Length / this.height;
			for (int row = 0; row < this.height; row++)
			{
				byte filterType = (byte)stream.ReadByte();
				this.Unfilter(stream, bytesPerPixel, row + 1, rowLength, filterType);
				stream.Read(result, rowLength * row, rowLength);
			}
			return result;
		}
		byte packed = 0;
		// rowSize is the byte length of one full-width output row, used to place pass pixels.
		int rowSize = this.GetImageDataSize(this.width, this.height) / this.height;
		for (int pass = 0; pass < 7; pass++)
		{
			// Rows in a pass are numbered from 1 again, so the first row of each pass has no upper
			// row for unfiltering. The upper row is then the previous row of the same pass,
			// because pass rows are stored one after another. A pass with no rows or no columns
			// reads nothing.
			int passRows = this.CountPassRows(this.passRowStep[pass], this.passRowStart[pass]);
			int passColumns = this.CountPassColumns(this.passColumnStep[pass], this.passColumnStart[pass]);
			int passRowLength = 0;
			if (passRows != 0)
			{
				passRowLength = this.GetImageDataSize(passColumns, passRows) / passRows;
			}
			int mask = 0;
			for (int row = 0; row < passRows; row++)
			{
				if (passColumns != 0)
				{
					byte filterType = (byte)stream.ReadByte();
					this.Unfilter(stream, bytesPerPixel, row + 1, passRowLength, filterType);
					for (int column = 0; column < passColumns; column++)
					{
						int rowStart = (row * this.passRowStep[pass] + this.passRowStart[pass] - 1) * rowSize;
						int columnIndex = column * this.passColumnStep[pass] + this.passColumnStart[pass] - 1;
						if (this.bitDepth < 8)
						{
							if (column * this.bitDepth % 8 == 0)
							{
								mask = (this.bitDepth == 1) ? 1 : (this.bitDepth * this.bitDepth - 1);
								for (int i = 0; i < 8 / this.bitDepth - 1; i++)
								{
									mask <<= this.bitDepth;
								}
								packed = (byte)stream.ReadByte();
							}
							int index = rowStart + columnIndex * this.bitDepth / 8;
							// The sample is shifted to the top of the byte by its source offset,
							// then down to its output bit offset, and ORed in. For example, at
							// depth 1 in pass 0, column 1 maps to output column 8, which is byte 1
							// of the row at bit offset 0.
							byte value = (byte)(packed & mask);
							value <<= column * this.bitDepth % 8;
							mask >>= this.bitDepth;
							value >>= columnIndex * this.bitDepth % 8;
							result[index] = (byte)(result[index] | value);
						}
						else
						{
							stream.Read(result, rowStart + columnIndex * bytesPerPixel, bytesPerPixel);
						}
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Rejects negative lengths and any length longer than the bytes left in the file. This keeps
	/// the later byte-array allocations and seeks bounded by the file size.
	/// </summary>
	private int ReadChunkLength(FileStream fileStream, byte[] buffer)
	{
		fileStream.Read(buffer, 0, buffer.Length);
		int length = this.ReadBigEndianInt32(buffer);
		if (length < 0 || length > fileStream.Length - fileStream.Position)
		{
			throw new UnsupportedFormatException();
		}
		return length;
	}

	/// <summary>
	/// Reverses the bytes in place so that BitConverter reads a big-endian value on a little-endian
	/// host; bytes 00 00 01 00 give 256. The caller's buffer is left reversed.
	/// </summary>
	private int ReadBigEndianInt32(byte[] bytes)
	{
		for (int i = 0; i < bytes.Length / 2; i++)
		{
			byte temp = bytes[i];
			bytes[i] = bytes[bytes.Length - i - 1];
			bytes[bytes.Length - i - 1] = temp;
		}
		return BitConverter.ToInt32(bytes, 0);
	}

	/// <summary>
	/// Counts the rows at start, start+step and onward within the height, which is a ceiling
	/// division. For example, with height 5, start 5 and step 8, (5-5+1)/8 = 0 with remainder 1,
	/// which gives 1 row.
	/// </summary>
	private int CountPassRows(int step, int start)
	{
		int count = 0;
		if (this.height < start)
		{
			return count;
		}
		count += (this.height - start + 1) / step;
		if ((this.height - start + 1) % step != 0)
		{
			count++;
		}
		return count;
	}

	/// <summary>
	/// Same count for columns; with width 10, start 1 and step 8 it gives 2 (columns 1 and 9).
	/// </summary>
	private int CountPassColumns(int step, int start)
	{
		int count = 0;
		if (this.width < start)
		{
			return count;
		}
		count += (this.width - start + 1) / step;
		if ((this.width - start + 1) % step != 0)
		{
			count++;
		}
		return count;
	}

	private int GetImageDataSize()
	{
		return this.GetImageDataSize(this.width, this.height);
	}

	/// <summary>
	/// Row bytes are columns × channels × bitDepth bits, rounded up to whole bytes. Gray width 10
	/// at depth 1 is 10 bits, which is 2 bytes. The checks are done in long so that huge headers
	/// throw instead of overflowing int.
	/// </summary>
	private int GetImageDataSize(int columns, int rows)
	{
		int channels = 0;
		switch (this.colorType)
		{
		case 0:
			channels = 1;
			break;
		case 2:
			channels = 3;
			break;
		case 3:
			channels = 1;
			break;
		case 4:
			channels = 2;
			break;
		case 6:
			channels = 4;
			break;
		}
		long rowBits = (long)columns * channels * this.bitDepth;
		long rowBytes = (rowBits % 8 == 0) ? (rowBits / 8) : (rowBits / 8 + 1);
		if (rowBytes > int.MaxValue || rowBytes * rows > int.MaxValue)
		{
			throw new UnsupportedFormatException();
		}
		return (int)(rowBytes * rows);
	}

	/// <summary>
	/// Works in place on the inflated stream, which starts at the first data byte after the filter
	/// byte. Previous rows and pixels have already been reconstructed, so the predictions use final
	/// values. The left byte is bytesPerPixel back. The up byte is rowLength+1 back, where the
	/// extra 1 skips this row's filter byte. Missing neighbours stay 0.
	/// </summary>
	private void Unfilter(MemoryStream stream, int bytesPerPixel, int row, int rowLength, int filterType)
	{
		if (filterType == 0)
		{
			return;
		}
		long position = stream.Position;
		for (int pixel = 0; pixel < rowLength / bytesPerPixel; pixel++)
		{
			for (int i = 0; i < bytesPerPixel; i++)
			{
				byte left = 0;
				byte up = 0;
				byte upperLeft = 0;
				byte current = 0;
				if (pixel != 0)
				{
					stream.Position -= bytesPerPixel;
					left = (byte)stream.ReadByte();
					stream.Position += bytesPerPixel - 1;
					if (row != 1)
					{
						stream.Position -= bytesPerPixel + rowLength + 1;
						upperLeft = (byte)stream.ReadByte();
						stream.Position += bytesPerPixel + rowLength;
					}
				}
				if (row != 1)
				{
					stream.Position -= rowLength + 1;
					up = (byte)stream.ReadByte();
					stream.Position += rowLength;
				}
				current = (byte)stream.ReadByte();
				stream.Position -= 1L;
				switch (filterType)
				{
				case 1:
					stream.WriteByte(this.FilterSub(current, left));
					break;
				case 2:
					stream.WriteByte(this.FilterUp(current, up));
					break;
				case 3:
					stream.WriteByte(this.FilterAverage(current, left, up));
					break;
				case 4:
					stream.WriteByte(this.FilterPaeth(current, left, up, upperLeft));
					break;
				}
			}
		}
		stream.Position = position;
	}

	/// <summary>
	/// Byte addition wraps mod 256, as the PNG filters require: current 10 with left 250 gives 4.
	/// </summary>
	private byte FilterSub(byte current, byte left)
	{
		return (byte)(current + left);
	}

	private byte FilterUp(byte current, byte up)
	{
		return (byte)(current + up);
	}

	/// <summary>
	/// The sum is computed in int before halving, so 200 and 100 average to 150 without wrapping.
	/// </summary>
	private byte FilterAverage(byte current, byte left, byte up)
	{
		return (byte)(current + (left + up) / 2);
	}

	private byte FilterPaeth(byte current, byte left, byte up, byte upperLeft)
	{
		return (byte)(current + this.PaethPredictor(left, up, upperLeft));
	}

	/// <summary>
	/// Picks the neighbour closest to left+up-upperLeft, with ties going first to left and then to
	/// up. For example, left 10, up 20 and upperLeft 15 give an estimate of 15 and distances 5, 5
	/// and 0, so upperLeft wins.
	/// </summary>
	private byte PaethPredictor(byte left, byte up, byte upperLeft)
	{
		int estimate = left + up - upperLeft;
		int distanceLeft = Math.Abs(estimate - left);
		int distanceUp = Math.Abs(estimate - up);
		int distanceUpperLeft = Math.Abs(estimate - upperLeft);
		if (distanceLeft <= distanceUp && distanceLeft <= distanceUpperLeft)
		{
			return left;
		}
		if (distanceUp <= distanceUpperLeft)
		{
			return up;
		}
		return upperLeft;
	}
}

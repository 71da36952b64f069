/*
 * Writes and reads the drawing records that carry a workbook's pictures and shapes. Each record is
 * a byte array led by an 8-byte RecordHeader. Every builder appends the body first and then
 * inserts the header at position 0, because only then is the length known. On the write side, the
 * workbook constructor gathers each sheet's ChartImage pictures into images. Serialize then wraps
 * the drawing-group record, the picture store and two fixed byte tables in one 0xF000 container,
 * while the Build methods emit per-sheet shape data whose ids derive from the sheet index. On the
 * read side, ReadRecord dispatches on the header type and recurses through nested records,
 * decoding each picture payload it meets into an Image.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Drawing;
using Bytescout.Spreadsheet;

internal class PictureRecordWriter
{
	/// <summary>
	/// Source of the sheets whose pictures and data-validation counts drive the builders.
	/// </summary>
	internal Workbook workbook;
	/// <summary>
	/// Filled by CollectImages; Serialize writes a picture store only when it holds at least one
	/// entry.
	/// </summary>
	private ImageCollection2 images;

	/// <summary>
	/// The underlying byte is written twice at the start of each blip; only Jpeg and Png get past
	/// BuildBlip's final switch.
	/// </summary>
	internal enum ImageKind : byte { None = 0, Unknown = 1, Emf = 2, Wmf = 3, Pict = 4, Jpeg = 5, Png = 6, Dib = 7, Tiff = 17, CmykJpeg = 18 }

	/// <summary>
	/// Maps RawFormat onto ImageKind by equality; Bmp becomes Dib, and any format not listed
	/// returns Unknown, which includes in-memory bitmaps whose RawFormat matches none of these.
	/// </summary>
	private ImageKind GetImageKind(Image image)
	{
		if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Jpeg))
			return ImageKind.Jpeg;
		else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Png))
			return ImageKind.Png;
		else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Wmf))
			return ImageKind.Wmf;
		else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Emf))
			return ImageKind.Emf;
		else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Bmp))
			return ImageKind.Dib;
		else if (image.RawFormat.Equals(System.Drawing.Imaging.ImageFormat.Tiff))
			return ImageKind.Tiff;
		return ImageKind.Unknown;
	}

	/// <summary>
	/// View of an 8-byte header, either freshly built or lying at offset inside a larger buffer, so
	/// reading needs no copy. Bytes 0-1 hold version (low 4 bits) and instance (upper 12 bits),
	/// bytes 2-3 the type, and bytes 4-7 the body length, all in BitConverter byte order.
	/// </summary>
	internal struct RecordHeader
	{
		private uint offset;
		public byte[] Data;

		public byte Version
		{
			// Reads only the first byte, which holds the low nibble of the packed ushort on a
			// little-endian machine.
			get { return (byte)(Buffer.GetByte(Data, (int)offset) & 0xF); }
		}

		public ushort Instance
		{
			// Shifting out the 4 version bits leaves the 12-bit instance.
			get { return (ushort)((BitConverter.ToUInt16(Data, (int)offset)) >> 4); }
		}

		public ushort Type
		{
			get { return BitConverter.ToUInt16(Data, (int)offset + 2); }
		}

		public uint Length
		{
			get { return BitConverter.ToUInt32(Data, (int)offset + 4); }
		}

		public RecordHeader(byte version, ushort instance, ushort type, uint length)
		{
			offset = 0;
			Data = new byte[8];
			// Packs version and instance into one ushort, e.g. version 0xF and instance 3 give
			// 0x3F; instance bits above the low 12 are lost by the ushort cast.
			BitConverter.GetBytes((ushort)((version & 0xF) | (instance << 4))).CopyTo(Data, 0);
			BitConverter.GetBytes(type).CopyTo(Data, 2);
			BitConverter.GetBytes(length).CopyTo(Data, 4);
		}

		/// <summary>
		/// Keeps a reference to data, not a copy, so later changes to the array show through the
		/// properties.
		/// </summary>
		public RecordHeader(byte[] data, uint offset)
		{
			Data = data;
			this.offset = offset;
		}
	}

	/// <summary>
	/// Collects pictures in the constructor, so each ChartImage.shapeId is set before
	/// BuildObjectRecord reads it.
	/// </summary>
	public PictureRecordWriter(Workbook workbook)
	{
		this.workbook = workbook;
		images = new ImageCollection2();
		CollectImages();
	}

	/// <summary>
	/// Sets only the workbook; images stays null, so Serialize and BuildBlipStore need the other
	/// constructor.
	/// </summary>
	public PictureRecordWriter(Workbook workbook, ContinuedRecord record)
	{
		this.workbook = workbook;
	}

	/// <summary>
	/// Walks every sheet's Formatting list in order and stores in each ChartImage.shapeId the value
	/// images.Add returns; BuildObjectRecord later writes shapeId + 1 as the picture reference.
	/// </summary>
	private void CollectImages()
	{
		for (int i = 0; i < workbook.Sheets.Count; i++)
		{
			Worksheet sheet = workbook.Sheets[i];
			for (int j = 0; j < sheet.Formatting.Count; j++)
			{
				ChartImage image = sheet.Formatting[j];
				image.shapeId = images.Add(image.Image);
			}
		}
	}

	/// <summary>
	/// Reads the header at offset and hands records whose type has the top nibble 0xF to a reader
	/// chosen by type; other types are left unread. The returned header lets callers step past the
	/// record by 8 + Length, which is how ReadContainer and ReadSequence walk children, so pictures
	/// found at any depth are added in the order met.
	/// </summary>
	public static RecordHeader ReadRecord(byte[] data, uint offset, List<Image> pictures)
	{
		RecordHeader header = new RecordHeader(data, offset);
		if ((header.Type & 0xF000) == 0xF000)
		{
			switch (header.Type)
			{
				case 0xF000:
					ReadContainer(data, offset, header, pictures);
					break;

				case 0xF001:
					ReadSequence(data, offset, header, pictures);
					break;

				case 0xF007:
					ReadSmallRecord(data, offset, header, pictures);
					break;

				// 0xF01B bodies are compressed, while 0xF01D and 0xF01E below are stored as-is.
				case 0xF01B:
					if (pictures == null)
						pictures = new List<Image>();
					Image compressed = ReadCompressedImage(data, offset, header);
					pictures.Add(compressed);
					break;

				case 0xF01D:
				case 0xF01E:
					if (pictures == null)
						pictures = new List<Image>();
					Image picture = ReadImage(data, offset, header);
					pictures.Add(picture);
					break;
			}
		}
		return header;
	}

	/// <summary>
	/// Builds the body first so the outer 0xF000 header can carry its exact length. Version 0xF is
	/// used on every record here that holds further records.
	/// </summary>
	internal byte[] Serialize()
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BuildDrawingGroup());
		if (images.Count > 0)
			buffer.AddRange(BuildBlipStore());
		buffer.AddRange(GetDefaultOptions());
		buffer.AddRange(GetSplitMenuColors());
		RecordHeader header = new RecordHeader(0xF, 0, 0xF000, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Walks child records from just past the 8-byte header, stepping by 8 + each child's Length.
	/// It stops once position minus offset reaches the container's Length or a child would run past
	/// the end of data; the ulong casts keep that sum from wrapping.
	/// </summary>
	internal static void ReadContainer(byte[] data, uint offset, RecordHeader header, List<Image> pictures)
	{
		for (uint position = offset + 8; position - offset < header.Length; )
		{
			uint length = ReadRecord(data, position, pictures).Length;
			if ((ulong)position + 8 + length > (ulong)data.Length)
				break;
			position = position + 8 + length;
		}
	}

	/// <summary>
	/// Counts only sheets with at least one Formatting entry or data validation; each adds a pair
	/// (drawing number, shape count) to clusters, with shape count = 1 + pictures + validations.
	/// Example: sheet one with 2 pictures and sheet two with 1 validation give clusters
	/// (1,3),(2,2), then the fields 2*1024+2 = 2050, 3, 5 and 2.
	/// </summary>
	private byte[] BuildDrawingGroup()
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		uint shapeTotal = 0;
		ByteBuffer2 clusters = new ByteBuffer2();
		uint drawingCount = 0;
		uint lastShapeCount = 0;
		for (int i = 0; i < workbook.Sheets.Count; i++)
		{
			Worksheet sheet = workbook.Sheets[i];
			if ((sheet.Formatting == null || sheet.Formatting.Count < 1) && (sheet.DataValidation == null || sheet.DataValidation.Count < 1))
				continue;
			drawingCount++;
			clusters.AddRange(BitConverter.GetBytes(drawingCount));
			uint shapeCount = 1 + ((sheet.Formatting != null) ? (uint)sheet.Formatting.Count : 0) + ((sheet.DataValidation != null) ? (uint)sheet.DataValidation.Count : 0);
			clusters.AddRange(BitConverter.GetBytes(shapeCount));
			lastShapeCount = shapeCount;
			shapeTotal += shapeCount;
		}
		// Uses the last counted sheet's shape count; with no qualifying sheet the four fields are
		// 0, 1, 0, 0 and clusters is empty.
		buffer.AddRange(BitConverter.GetBytes(drawingCount * 1024 + lastShapeCount));
		buffer.AddRange(BitConverter.GetBytes(drawingCount + 1));
		buffer.AddRange(BitConverter.GetBytes(shapeTotal));
		buffer.AddRange(BitConverter.GetBytes(drawingCount));
		buffer.AddBuffer(clusters);
		RecordHeader header = new RecordHeader(0, 0, 0xF006, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Concatenates one blip per collected image in collection order, and puts the image count in
	/// the header instance.
	/// </summary>
	private byte[] BuildBlipStore()
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		for (int i = 0; i < images.Count; i++)
			buffer.AddRange(BuildBlip(images[i]));
		RecordHeader header = new RecordHeader(15, (ushort)images.Count, 0xF001, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Same walk as ReadContainer, but it advances past each child header before reading it and
	/// checks only the child body against the end of data.
	/// </summary>
	internal static void ReadSequence(byte[] data, uint offset, RecordHeader header, List<Image> pictures)
	{
		uint position = offset;
		while (position - offset < header.Length)
		{
			position += 8;
			uint length = ReadRecord(data, position, pictures).Length;
			if ((ulong)position + length > (ulong)data.Length)
				break;
			position += length;
		}
	}

	/// <summary>
	/// Encodes the image, hashes the encoded bytes into uid, and writes a block of fixed fields
	/// followed by the nested JPEG or PNG blip. The whole is wrapped in a 0xF007 header whose
	/// instance is the final kind.
	/// </summary>
	private byte[] BuildBlip(Image image)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		ImageKind kind = GetImageKind(image);
		using (MemoryStream stream = new MemoryStream())
		{
			// Unrecognised formats are re-encoded as PNG, but only when the image is a Bitmap;
			// anything else throws.
			if (kind == ImageKind.Unknown)
			{
				if (!(image is Bitmap))
					throw new SpreadsheetException();
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				kind = ImageKind.Png;
			}
			else if (kind == ImageKind.Dib || kind == ImageKind.Tiff)
			{
				// DIB and TIFF inputs are stored as PNG as well, so the switch below sees Png for
				// them.
				image.Save(stream, System.Drawing.Imaging.ImageFormat.Png);
				kind = ImageKind.Png;
			}
			else
				image.Save(stream, image.RawFormat);
			// Hashes the bytes actually stored rather than the source image, so identical
			// encodings give identical uids.
			byte[] uid = new Md5Hasher2().HashBytes(stream.ToArray());
			buffer.Add((byte)kind);
			buffer.Add((byte)kind);
			buffer.AddRange(uid);
			buffer.AddRange(BitConverter.GetBytes((ushort)0xFF));
			// Declared size is the encoded length plus 17 plus 8, the 8 being the header that the
			// nested blip builder prepends.
			buffer.AddRange(BitConverter.GetBytes((uint)(stream.Length + 17 + 8)));
			buffer.AddRange(BitConverter.GetBytes((uint)1));
			buffer.AddRange(BitConverter.GetBytes((uint)0));
			buffer.AddRange(BitConverter.GetBytes((uint)0));
			// WMF and EMF, saved in their raw format above, reach the default case and throw.
			switch (kind)
			{
				case ImageKind.Jpeg:
					buffer.AddRange(BuildJpegBlip(stream.ToArray(), uid));
					break;

				case ImageKind.Png:
					buffer.AddRange(BuildPngBlip(stream.ToArray(), uid));
					break;

				default:
					throw new SpreadsheetException();
			}
		}
		RecordHeader header = new RecordHeader(2, (ushort)kind, 0xF007, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Reads a one-byte length at body offset 33, then skips 36 fixed body bytes plus that many
	/// more to reach the nested picture record. Example: a value of 4 there puts the nested header
	/// at offset + 8 + 40.
	/// </summary>
	internal static void ReadSmallRecord(byte[] data, uint offset, RecordHeader header, List<Image> pictures)
	{
		byte nameLength = System.Buffer.GetByte(data, (int)offset + 8 + 33);
		uint position = offset + 8 + 36 + nameLength;
		ReadRecord(data, position, pictures);
	}

	/// <summary>
	/// Copies in 2000-byte chunks until Read returns 0, then flushes; input is not rewound, so
	/// copying starts at its current position.
	/// </summary>
	private static void CopyStream(Stream input, Stream output)
	{
		byte[] buffer = new byte[2000];
		int read;
		while ((read = input.Read(buffer, 0, 2000)) > 0)
			output.Write(buffer, 0, read);
		output.Flush();
	}

	/// <summary>
	/// Skips 50 leading body bytes, or 66 when Instance is 1761, inflates the rest and decodes it
	/// into an Image. Throws SpreadsheetException when Length is shorter than the skip or the
	/// record runs past the end of data.
	/// </summary>
	private static Image ReadCompressedImage(byte[] data, uint offset, RecordHeader header)
	{
		uint skip = (header.Instance != 1761) ? 50u : 66u;
		if (header.Length < skip || (ulong)offset + 8 + header.Length > (ulong)data.Length)
			throw new SpreadsheetException();
		byte[] buffer = (header.Instance != 1761) ? new byte[header.Length - 50] : new byte[header.Length - 66];
		if (header.Instance != 1761)
			Buffer.BlockCopy(data, (int)(offset + 8 + 50), buffer, 0, (int)(header.Length - 50));
		else
			Buffer.BlockCopy(data, (int)(offset + 8 + 50 + 16), buffer, 0, (int)(header.Length - 66));
		// The blip is zlib data: the library's own inflater (ZlibStreams, with no predictor) reads it.
		MemoryStream output = ZlibStreams.DecompressToMemory(new MemoryStream(buffer), null);
		buffer = output.ToArray();
		// Image.FromStream needs its stream open for the Image's lifetime, so result is not
		// disposed here.
		MemoryStream result = new MemoryStream(buffer);
		return Image.FromStream(result);
	}

	/// <summary>
	/// Body is uid, one 0xFF byte, then the encoded bytes, under type 0xF01E, which ReadRecord
	/// routes to ReadImage.
	/// </summary>
	private byte[] BuildPngBlip(byte[] data, byte[] uid)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(uid);
		buffer.Add(0xFF);
		buffer.AddRange(data);
		RecordHeader header = new RecordHeader(0, 1760, 0xF01E, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Skips 17 leading body bytes, or 33 when Instance is 1761, and decodes the rest. Example:
	/// Length 1017 with instance 1760 yields a 1000-byte image copied from offset + 25.
	/// </summary>
	private static Image ReadImage(byte[] data, uint offset, RecordHeader header)
	{
		uint skip = (header.Instance != 1761) ? 17u : 33u;
		if (header.Length < skip || (ulong)offset + 8 + header.Length > (ulong)data.Length)
			throw new SpreadsheetException();
		byte[] buffer = (header.Instance != 1761) ? new byte[header.Length - 17] : new byte[header.Length - 33];
		if (header.Instance != 1761)
			Buffer.BlockCopy(data, (int)(offset + 8 + 17), buffer, 0, (int)(header.Length - 17));
		else
			Buffer.BlockCopy(data, (int)(offset + 8 + 17 + 16), buffer, 0, (int)(header.Length - 33));
		// Left open for the same reason as the stream in ReadCompressedImage.
		MemoryStream stream = new MemoryStream(buffer);
		return Image.FromStream(stream);
	}

	/// <summary>
	/// Same layout as BuildPngBlip, differing only in type 0xF01F and instance 1960.
	/// </summary>
	private byte[] BuildDibBlip(byte[] data, byte[] uid)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(uid);
		buffer.Add(0xFF);
		buffer.AddRange(data);
		RecordHeader header = new RecordHeader(0, 1960, 0xF01F, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Same layout as BuildPngBlip, differing only in type 0xF020 and instance 1764.
	/// </summary>
	private byte[] BuildTiffBlip(byte[] data, byte[] uid)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(uid);
		buffer.Add(0xFF);
		buffer.AddRange(data);
		RecordHeader header = new RecordHeader(0, 1764, 0xF020, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Same layout as BuildPngBlip under type 0xF01D, which ReadRecord also routes to ReadImage.
	/// </summary>
	private byte[] BuildJpegBlip(byte[] data, byte[] uid)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(uid);
		buffer.Add(0xFF);
		buffer.AddRange(data);
		RecordHeader header = new RecordHeader(0, 1130, 0xF01D, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Fixed record bytes that Serialize appends unchanged after the picture store.
	/// </summary>
	private byte[] GetDefaultOptions()
	{
		return new byte[]
		{
			0x33,0,11,240,18,0,0,0,191,0,8,0,8,0,129,1,65,0,0,8,192,1,64,0,0,8
		};
	}

	/// <summary>
	/// Writes every property's fixed bytes first, then the tails of the hidden ones in the same
	/// order, so all variable data follows the fixed entries. The header carries version 3 and the
	/// property count as instance.
	/// </summary>
	private byte[] BuildOptions(TokenList properties)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		for (int i = 0; i < properties.Count; i++)
			buffer.AddRange(properties[i].ToBytes());
		for (int i = 0; i < properties.Count; i++)
			if (properties[i].IsHidden)
				buffer.AddRange(properties[i].GetTail());
		RecordHeader header = new RecordHeader(3, (ushort)properties.Count, 0xF00B, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Builds the same id and description pair that BuildObjectRecord adds for each picture.
	/// </summary>
	private TokenList BuildNameOptions(ChartImage image)
	{
		TokenList properties = new TokenList();
		properties.Add(new IdRecord4((uint)(image.shapeId + 1)));
		properties.Add(new TextRecord3(image.Description));
		return properties;
	}

	/// <summary>
	/// Fixed record bytes that close Serialize's container.
	/// </summary>
	private byte[] GetSplitMenuColors()
	{
		return new byte[]
		{
			0x40,0,30,241,16,0,0,0,13,0,0,8,12,0,0,8,23,0,0,8,247,0,0,16
		};
	}

	/// <summary>
	/// The 0xF002 length counts this array's drawing and group headers plus length more bytes,
	/// which the caller must append right after, because the returned array alone is not a complete
	/// record.
	/// </summary>
	internal byte[] BuildPageRecord(int sheetIndex, int shapeCount, int length)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BuildDrawingRecord(sheetIndex, shapeCount));
		buffer.AddRange(BuildGroupContainerHeader(length));
		RecordHeader header = new RecordHeader(0xf, 0, 0xF002, (uint)(buffer.Length + length));
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Stores shapeCount + 1 and the id of the sheet's last shape, matching BuildShapeRecord's ids;
	/// sheetIndex 1 with 3 shapes gives 4 and 0x400*2+3 = 2051.
	/// </summary>
	private byte[] BuildDrawingRecord(int sheetIndex, int shapeCount)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((uint)(shapeCount + 1)));
		buffer.AddRange(BitConverter.GetBytes((uint)(0x400 * (sheetIndex + 1) + shapeCount)));
		RecordHeader header = new RecordHeader(0, 1, 0xF008, 8);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Returns only an 8-byte header that declares length body bytes; the caller writes that body.
	/// </summary>
	private byte[] BuildGroupContainerHeader(int length)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		RecordHeader header = new RecordHeader(0xf, 0, 0xF003, (uint)length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Wraps a group shape and the sheet's base shape record, id 0x400 * (sheetIndex + 1), in a
	/// 0xF004 header.
	/// </summary>
	internal byte[] BuildCellSection(int sheetIndex, int shapeIndex)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		{
			buffer.AddRange(BuildGroupShape());
			buffer.AddRange(BuildShapeRecord(sheetIndex, -1, 0));
			{
				RecordHeader header = new RecordHeader(0xf, 0, 0xF004, (uint)buffer.Length);
				buffer.InsertRange(0, header.Data);
			}
		}
		return buffer.ToArray();
	}

	/// <summary>
	/// Uses a fixed property set for a chart shape, then writes the shape record with type 0xc9,
	/// the options, an anchor from chart.Scale and empty client data, all wrapped in 0xF004.
	/// </summary>
	internal byte[] BuildShapeSection(ChartModel chart, int sheetIndex, int shapeIndex)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		TokenList properties = new TokenList();
		properties.Add(new PatternRecord(chart));
		properties.Add(new DefaultPatternRecord());
		properties.Add(new ColorRecord());
		properties.Add(new FillColorRecord());
		properties.Add(new PlotRecord(default(Layer)));
		properties.Add(new BorderColorRecord(SystemColors.WindowText));
		properties.Add(new FrameRecord());
		properties.Add(new EndRecord());
		buffer.AddRange(BuildShapeRecord(sheetIndex, shapeIndex, 0xc9));
		buffer.AddRange(BuildOptions(properties));
		buffer.AddRange(BuildChildAnchor(chart));
		buffer.AddRange(BuildClientData());
		RecordHeader header = new RecordHeader(0xf, 0, 0xF004, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Adds each property only when it differs from a default (rotation 0, margins 0, ratios 0.5,
	/// line width 0.75, automatic line style). BuildOptions writes them in the order added, so the
	/// order of Add calls is the output order. A null image yields the same group-shape section as
	/// BuildCellSection.
	/// </summary>
	internal byte[] BuildObjectRecord(ChartImage image, int sheetIndex, int shapeIndex)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		if (image != null)
		{
			TokenList properties = new TokenList();
			if (image.Rotation != 0.0)
				properties.Add(new PercentRecord2(image.Rotation));
			if (image.RightPixel != image.Image.Height || image.BottomPixel != image.Image.Width || image.Rotation != 0)
				properties.Add(new PatternRecord(image));
			if (image.LeftMargin != 0.0)
				properties.Add(new RatioRecord2(image.LeftMargin));
			if (image.RightMargin != 0.0)
				properties.Add(new ShiftRecord(image.RightMargin));
			if (image.TopMargin != 0.0)
				properties.Add(new ShiftTwoRecord(image.TopMargin));
			if (image.BottomMargin != 0.0)
				properties.Add(new ScaleRecord2(image.BottomMargin));
			// Always written, whatever the defaults: picture reference shapeId + 1 and the
			// description.
			properties.Add(new IdRecord4((uint)(image.shapeId + 1)));
			properties.Add(new TextRecord3(image.Description));
			if (image.HorizontalRatio != 0.5)
				properties.Add(new WidthRecord(image.HorizontalRatio));
			if (image.VerticalRatio != 0.5)
				properties.Add(new OffsetRecord4(image.VerticalRatio));
			if (image.LineStyle != Density.Automatic)
				properties.Add(new LineStyleRecord(image));
			if (image.Layout.Visible)
			{
				if (image.Layout.ShapeType != 0)
					properties.Add(new TypeRecord(image.Layout.ShapeType));
				properties.Add(new ColorRecord(image.Layout));
				if (image.Layout.Opacity2 != 0.0)
					properties.Add(new TransparencyRecord(image.Layout));
				if (image.Layout.ShapeType == Layer.ShadeCenter || image.Layout.ShapeType == Layer.ShadeShape || image.Layout.ShapeType == Layer.ShadeScale)
				{
					properties.Add(new FillColorRecord(image.Layout));
					if (image.Layout.Angle != 0.0)
						properties.Add(new WeightRecord(image.Layout));
					properties.Add(new AngleRecord(image.Layout));
				}
				if (image.Layout.Alignment == Weight22.LineFillType)
				{
					if (image.Layout.ShapeType == Layer.ShadeCenter || image.Layout.ShapeType == Layer.ShadeScale)
					{
						// Levels 2, 3 and 4 add different property sets; any other level adds
						// none.
						switch (image.Layout.Level)
						{
							case 2:
								properties.Add(new LegendRecord(image.Layout));
								properties.Add(new MarkerRecord3(image.Layout));
								break;

							case 3:
								properties.Add(new LabelRecord(image.Layout));
								properties.Add(new GridRecord(image.Layout));
								break;

							case 4:
								properties.Add(new LegendRecord(image.Layout));
								properties.Add(new LabelRecord(image.Layout));
								properties.Add(new MarkerRecord3(image.Layout));
								properties.Add(new GridRecord(image.Layout));
								break;
						}
					}
				}
				if (image.Layout.Alignment == Weight22.LineFillType)
					properties.Add(new AxisRecord(image.Layout));
				properties.Add(new PlotRecord(image.Layout.ShapeType));
			}
			if (image.Position.Enabled)
			{
				properties.Add(new PlotRecord());
				properties.Add(new BorderColorRecord(image.Position.Color2));
				if (image.Position.Width2 != 0.75)
					properties.Add(new SizeRecord2(image.Position));
				if (image.Position.Placement != 0)
					properties.Add(new FontRecord(image.Position));
				if (image.Position.Style != 0)
					properties.Add(new AlignRecord(image.Position));
			}
			// One frame property closes the set: layout-based when Layout is visible, plain when
			// only Position is enabled, none otherwise.
			if (image.Layout.Visible)
				properties.Add(new FrameRecord(image.Layout));
			else if (image.Position.Enabled)
				properties.Add(new FrameRecord());
			if (image.RightPixel != image.Image.Height || image.BottomPixel != image.Image.Width || image.Rotation != 0)
				properties.Add(new ScrollRecord(image));
			buffer.AddRange(BuildShapeRecord(sheetIndex, shapeIndex, 0x4b));
			buffer.AddRange(BuildOptions(properties));
			buffer.AddRange(BuildClientAnchor(image));
			buffer.AddRange(BuildClientData());
		}
		else
		{
			buffer.AddRange(BuildGroupShape());
			buffer.AddRange(BuildShapeRecord(sheetIndex, -1, 0));
		}
		RecordHeader header = new RecordHeader(0xf, 0, 0xF004, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Body is four zero ints, 16 bytes in all.
	/// </summary>
	private byte[] BuildGroupShape()
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes(0));
		buffer.AddRange(BitConverter.GetBytes(0));
		buffer.AddRange(BitConverter.GetBytes(0));
		buffer.AddRange(BitConverter.GetBytes(0));
		RecordHeader header = new RecordHeader(0x1, 0, 0xF009, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Id is 0x400 * (sheetIndex + 1) + shapeIndex + 1, so sheet 0 with shape 2 gives 1027. A
	/// shapeIndex of -1 gives the sheet's base id 1024 and flags 5 instead of 0xA00; shapeType goes
	/// into the header instance.
	/// </summary>
	private byte[] BuildShapeRecord(int sheetIndex, int shapeIndex, ushort shapeType)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((uint)(0x400 * (sheetIndex + 1) + shapeIndex + 1)));
		if (shapeIndex > -1)
			buffer.AddRange(BitConverter.GetBytes((ushort)0xA00));
		else
			buffer.AddRange(BitConverter.GetBytes((ushort)5));
		buffer.AddRange(BitConverter.GetBytes((ushort)0));
		RecordHeader header = new RecordHeader(0x2, shapeType, 0xF00A, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Writes a leading zero ushort, then each Scale field cast to ushort, so values above 65535
	/// are truncated.
	/// </summary>
	private byte[] BuildChildAnchor(ChartModel chart)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)0));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.XEndIndex));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.XEndOffset));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.XStartIndex));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.XStartOffset));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.YEndIndex));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.YEndOffset));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.YStartIndex));
		buffer.AddRange(BitConverter.GetBytes((ushort)chart.Scale.YStartOffset));
		RecordHeader header = new RecordHeader(0, 0, 0xF010, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Row and column indexes are cast to ushort, while each fraction is written at the width of
	/// its own type.
	/// </summary>
	private byte[] BuildClientAnchor(ChartImage image)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.AddRange(BitConverter.GetBytes((ushort)image.Placement));
		buffer.AddRange(BitConverter.GetBytes((ushort)image.RowIndex));
		buffer.AddRange(BitConverter.GetBytes(image.TopFraction));
		buffer.AddRange(BitConverter.GetBytes((ushort)image.ColumnIndex));
		buffer.AddRange(BitConverter.GetBytes(image.LeftFraction));
		buffer.AddRange(BitConverter.GetBytes((ushort)image.EndRowIndex));
		buffer.AddRange(BitConverter.GetBytes(image.BottomFraction));
		buffer.AddRange(BitConverter.GetBytes((ushort)image.EndColumnIndex));
		buffer.AddRange(BitConverter.GetBytes(image.RightFraction));
		RecordHeader header = new RecordHeader(0, 0, 0xF010, (uint)buffer.Length);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}

	/// <summary>
	/// Header-only record with zero length, 8 bytes in all.
	/// </summary>
	private byte[] BuildClientData()
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		RecordHeader header = new RecordHeader(0, 0, 0xF011, 0);
		buffer.InsertRange(0, header.Data);
		return buffer.ToArray();
	}
}

/*
 * Reads a fixed block of six 16-bit and five 32-bit fields from a font table at a given offset,
 * and ToBytes writes those fields back in the same order, ignoring the glyph list it receives.
 * Read must run before ToBytes, because ToBytes serialises whatever the fields currently hold.
 * Only the second 16-bit pair is exposed, through MaxBounds.
 */
using System.Drawing;
using System.IO;

class BoundingTable : Section
{
	private Point version = Point.Empty;
	private Point maxBounds = Point.Empty;
	private int underlinePosition;
	private int underlineThickness;
	private uint fixedPitch;
	private uint minMemory42;
	private uint maxMemory42;
	private uint minMemory1;
	private uint maxMemory1;
	public Point MaxBounds
	{
		get
		{
			return maxBounds;
		}
	}
	public override void Read(ByteScanner scanner, int offset, int length)
	{
		// length only has to be non-negative and offset must fall inside the scanner; Read then
		// always takes 32 bytes starting at offset, whatever length says.
		if (length < 0 || offset <= 0 || offset >= scanner.Length)
		{
			throw new FontFormatException();
		}
		scanner.Cursor = offset;
		version.X = scanner.ReadUInt16();
		version.Y = scanner.ReadUInt16();
		maxBounds.X = scanner.ReadUInt16();
		maxBounds.Y = scanner.ReadUInt16();
		// The cast reinterprets the 16 bits as signed, so a stored 0xFF9C becomes -100; ToBytes
		// casts back to ushort to restore the same bits.
		underlinePosition = (short)scanner.ReadUInt16();
		underlineThickness = (short)scanner.ReadUInt16();
		fixedPitch = (uint)scanner.ReadUInt32();
		minMemory42 = (uint)scanner.ReadUInt32();
		maxMemory42 = (uint)scanner.ReadUInt32();
		minMemory1 = (uint)scanner.ReadUInt32();
		maxMemory1 = (uint)scanner.ReadUInt32();
	}
	public override byte[] ToBytes(ushort[] glyphIds)
	{
		MemoryStream memoryStream = new MemoryStream();
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)version.X), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)version.Y), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)maxBounds.X), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)maxBounds.Y), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)underlinePosition), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)underlineThickness), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt32Bytes(fixedPitch), 0, 4);
		memoryStream.Write(ByteConverter.ToUInt32Bytes(minMemory42), 0, 4);
		memoryStream.Write(ByteConverter.ToUInt32Bytes(maxMemory42), 0, 4);
		memoryStream.Write(ByteConverter.ToUInt32Bytes(minMemory1), 0, 4);
		memoryStream.Write(ByteConverter.ToUInt32Bytes(maxMemory1), 0, 4);
		memoryStream.Write(ByteConverter.ToUInt32Bytes(maxMemory1), 0, 4);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(0), 0, 2);
		byte[] array = new byte[memoryStream.Length];
		memoryStream.Position = 0L;
		memoryStream.Read(array, 0, array.Length);
		return array;
	}
}

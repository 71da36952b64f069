/*
 * Parses a 32-byte table and rebuilds it for a list of glyph ids: a version pair followed by
 * fourteen unsigned 16-bit counts and limits. Read fills every field from the scanner. ToBytes
 * writes the fields back in the same order, but replaces the stored glyph count with one derived
 * from the glyph id list. The rest of the output therefore depends only on what Read stored.
 */
using System;
using System.Drawing;
using System.IO;

class FontHeader : Section
{
	private ushort glyphCount;
	private ushort maxPoints;
	private ushort maxContours;
	private ushort maxCompositePoints;
	private ushort maxCompositeContours;
	private ushort maxZones;
	private ushort maxTwilightPoints;
	private ushort maxStorage;
	private ushort maxFunctionDefs;
	private ushort maxInstructionDefs;
	private ushort maxStackElements;
	private ushort maxSizeOfInstructions;
	private ushort maxComponentElements;
	private ushort maxComponentDepth;
	private Point version = Point.Empty;
	/// <summary>
	/// Returns the glyph count, which Read takes from the third 16-bit field; the version pair
	/// itself is not exposed.
	/// </summary>
	public ushort Version
	{
		get
		{
			return glyphCount;
		}
	}
	public override void Read(ByteScanner scanner, int offset, int length)
	{
		// length only needs to be non-negative; Read always consumes 32 bytes starting at offset.
		if (length < 0 || offset <= 0 || offset >= scanner.Length)
		{
			throw new FontFormatException();
		}
		scanner.Cursor = offset;
		version.X = scanner.ReadUInt16();
		version.Y = scanner.ReadUInt16();
		glyphCount = (ushort)scanner.ReadUInt16();
		maxPoints = (ushort)scanner.ReadUInt16();
		maxContours = (ushort)scanner.ReadUInt16();
		maxCompositePoints = (ushort)scanner.ReadUInt16();
		maxCompositeContours = (ushort)scanner.ReadUInt16();
		maxZones = (ushort)scanner.ReadUInt16();
		maxTwilightPoints = (ushort)scanner.ReadUInt16();
		maxStorage = (ushort)scanner.ReadUInt16();
		maxFunctionDefs = (ushort)scanner.ReadUInt16();
		maxInstructionDefs = (ushort)scanner.ReadUInt16();
		maxStackElements = (ushort)scanner.ReadUInt16();
		maxSizeOfInstructions = (ushort)scanner.ReadUInt16();
		maxComponentElements = (ushort)scanner.ReadUInt16();
		maxComponentDepth = (ushort)scanner.ReadUInt16();
	}
	public override byte[] ToBytes(ushort[] glyphIds)
	{
		MemoryStream memoryStream = new MemoryStream();
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)version.X), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)version.Y), 0, 2);
		// The count is the last glyph id plus one, e.g. {0, 5, 9} gives 10, so glyphIds must be
		// non-empty and must end with its highest id; a last id of 65535 wraps the ushort to 0.
		ushort count = (ushort)(glyphIds[glyphIds.Length - 1] + 1);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(count), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxPoints), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxContours), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxCompositePoints), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxCompositeContours), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxZones), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxTwilightPoints), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxStorage), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxFunctionDefs), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxInstructionDefs), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxStackElements), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxSizeOfInstructions), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxComponentElements), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(maxComponentDepth), 0, 2);
		// Rewinding to the start lets Read copy the whole stream; left at the end position, Read
		// would copy nothing and the array would stay zero-filled.
		memoryStream.Position = 0L;
		byte[] array = new byte[memoryStream.Length];
		memoryStream.Read(array, 0, array.Length);
		return array;
	}
}

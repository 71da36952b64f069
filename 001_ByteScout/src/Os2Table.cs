/*
 * Parses a table of metrics, classification and character-range fields and writes it back
 * unchanged for any glyph list. Read fills the fields in file order and reads a second block only
 * when version is non-zero. ToBytes repeats that test, so its output is 68 bytes for version 0 and
 * 96 otherwise. Only the weight class and the ten bytes read into panose are exposed, through
 * WeightClass and GetPanose.
 */
using System.IO;

class Os2Table : Section
{
	private ushort version;
	private short avgCharWidth;
	private ushort weightClass;
	private ushort widthClass;
	private short typeFlags;
	private short subscriptXSize;
	private short subscriptYSize;
	private short subscriptXOffset;
	private short subscriptYOffset;
	private short superscriptXSize;
	private short superscriptYSize;
	private short superscriptXOffset;
	private short superscriptYOffset;
	private short strikeoutSize;
	private short strikeoutPosition;
	private short familyClass;
	/// <summary>
	/// The three arrays have fixed sizes, 10 bytes, four 32-bit values and 4 bytes, which set how
	/// much Read consumes and ToBytes writes.
	/// </summary>
	private byte[] panose = new byte[10];
	private uint[] unicodeRange = new uint[4];
	private byte[] vendorId = new byte[4];
	private ushort selection;
	private ushort firstCharIndex;
	private ushort lastCharIndex;
	private short typoAscender;
	private short typoDescender;
	private short typoLineGap;
	private ushort winAscent;
	private ushort winDescent;
	private uint codePageRange1;
	private uint codePageRange2;
	private short xHeight;
	private short capHeight;
	private ushort defaultChar;
	private ushort breakChar;
	private ushort maxContext;
	public ushort WeightClass
	{
		get
		{
			return weightClass;
		}
	}
	/// <summary>
	/// index must be below 10; a larger value throws IndexOutOfRangeException from the array
	/// access.
	/// </summary>
	public byte GetPanose(ushort index)
	{
		return panose[index];
	}
	public override void Read(ByteScanner scanner, int offset, int length)
	{
		// Only the start offset is checked; length just has to be non-negative, and Read takes 68
		// or 96 bytes from offset whatever length says.
		if (length < 0 || offset <= 0 || offset >= scanner.Length)
		{
			throw new FontFormatException();
		}
		scanner.Cursor = offset;
		version = (ushort)scanner.ReadUInt16();
		// Signed fields reinterpret the 16 bits, so a stored 0xFF9C becomes -100; ToBytes casts
		// back to ushort to write the same bits.
		avgCharWidth = (short)scanner.ReadUInt16();
		weightClass = (ushort)scanner.ReadUInt16();
		widthClass = (ushort)scanner.ReadUInt16();
		typeFlags = (short)scanner.ReadUInt16();
		subscriptXSize = (short)scanner.ReadUInt16();
		subscriptYSize = (short)scanner.ReadUInt16();
		subscriptXOffset = (short)scanner.ReadUInt16();
		subscriptYOffset = (short)scanner.ReadUInt16();
		superscriptXSize = (short)scanner.ReadUInt16();
		superscriptYSize = (short)scanner.ReadUInt16();
		superscriptXOffset = (short)scanner.ReadUInt16();
		superscriptYOffset = (short)scanner.ReadUInt16();
		strikeoutSize = (short)scanner.ReadUInt16();
		strikeoutPosition = (short)scanner.ReadUInt16();
		familyClass = (short)scanner.ReadUInt16();
		scanner.ReadBytes(panose);
		for (int i = 0; i < unicodeRange.Length; i++)
		{
			unicodeRange[i] = (uint)scanner.ReadUInt32();
		}
		// The vendor id is copied byte by byte, with no decoding.
		for (int j = 0; j < vendorId.Length; j++)
		{
			vendorId[j] = (byte)scanner.ReadByte();
		}
		selection = (ushort)scanner.ReadUInt16();
		firstCharIndex = (ushort)scanner.ReadUInt16();
		lastCharIndex = (ushort)scanner.ReadUInt16();
		// version is unsigned, so this test is true only for version 0; any higher version reads
		// the same 28 extra bytes and no more, ending 96 bytes past offset.
		if (version <= 0)
		{
			return;
		}
		typoAscender = (short)scanner.ReadUInt16();
		typoDescender = (short)scanner.ReadUInt16();
		typoLineGap = (short)scanner.ReadUInt16();
		winAscent = (ushort)scanner.ReadUInt16();
		winDescent = (ushort)scanner.ReadUInt16();
		codePageRange1 = (uint)scanner.ReadUInt32();
		codePageRange2 = (uint)scanner.ReadUInt32();
		xHeight = (short)scanner.ReadUInt16();
		capHeight = (short)scanner.ReadUInt16();
		defaultChar = (ushort)scanner.ReadUInt16();
		breakChar = (ushort)scanner.ReadUInt16();
		maxContext = (ushort)scanner.ReadUInt16();
	}
	public override byte[] ToBytes(ushort[] glyphIds)
	{
		MemoryStream memoryStream = new MemoryStream();
		// Fields go out in the same order Read consumed them, so each value lands at the position
		// it was read from.
		memoryStream.Write(ByteConverter.ToUInt16Bytes(version), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)avgCharWidth), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(weightClass), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(widthClass), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)typeFlags), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)subscriptXSize), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)subscriptYSize), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)subscriptXOffset), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)subscriptYOffset), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)superscriptXSize), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)superscriptYSize), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)superscriptXOffset), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)superscriptYOffset), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)strikeoutSize), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)strikeoutPosition), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)familyClass), 0, 2);
		memoryStream.Write(panose, 0, panose.Length);
		// Each range is written as 4 bytes, matching the four ReadUInt32 calls in Read.
		for (int i = 0; i < unicodeRange.Length; i++)
		{
			memoryStream.Write(ByteConverter.ToUInt32Bytes(unicodeRange[i]), 0, 4);
		}
		memoryStream.Write(vendorId, 0, vendorId.Length);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(selection), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(firstCharIndex), 0, 2);
		memoryStream.Write(ByteConverter.ToUInt16Bytes(lastCharIndex), 0, 2);
		// Mirrors the version test in Read, so a version 0 table comes back as exactly 68 bytes
		// and the unread fields are not written.
		if (version > 0)
		{
			memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)typoAscender), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)typoDescender), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)typoLineGap), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes(winAscent), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes(winDescent), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt32Bytes(codePageRange1), 0, 4);
			memoryStream.Write(ByteConverter.ToUInt32Bytes(codePageRange2), 0, 4);
			memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)xHeight), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)capHeight), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes(defaultChar), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes(breakChar), 0, 2);
			memoryStream.Write(ByteConverter.ToUInt16Bytes(maxContext), 0, 2);
		}
		// Rewinding before Read is needed to copy the whole stream; at the end position Read would
		// copy nothing.
		memoryStream.Position = 0L;
		byte[] array2 = new byte[memoryStream.Length];
		memoryStream.Read(array2, 0, array2.Length);
		return array2;
	}
}

/// <summary>
/// Holds one 12-byte directory entry of a name table. Read fills six 16-bit fields in file order:
/// platform, encoding, language, name id, string length and string offset, advancing the scanner 12
/// bytes. The offset is relative to a storage area that the caller locates.
/// </summary>
class NameRecord4
{
	private ushort platformId;
	private ushort encodingId;
	private ushort languageId;
	private ushort nameId;
	private ushort length;
	private ushort offset;
	public int Length
	{
		get
		{
			return length;
		}
	}
	public int Offset
	{
		get
		{
			return offset;
		}
	}
	public ushort PlatformId
	{
		get
		{
			return platformId;
		}
	}
	public ushort EncodingId
	{
		get
		{
			return encodingId;
		}
	}
	public ushort LanguageId
	{
		get
		{
			return languageId;
		}
	}
	public ushort NameId
	{
		get
		{
			return nameId;
		}
	}
	public static NameRecord4 Read(ByteScanner scanner)
	{
		return new NameRecord4
		{
			platformId = (ushort)scanner.ReadUInt16(),
			encodingId = (ushort)scanner.ReadUInt16(),
			languageId = (ushort)scanner.ReadUInt16(),
			nameId = (ushort)scanner.ReadUInt16(),
			length = (ushort)scanner.ReadUInt16(),
			offset = (ushort)scanner.ReadUInt16()
		};
	}
}

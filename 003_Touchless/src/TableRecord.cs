/// <summary>
/// Reads and writes one 16-byte directory entry: a four-character tag built from four single bytes,
/// then a checksum, offset and length as big-endian 32-bit values. Data holds the parsed table that
/// the entry points to. Offset, Length and Checksum can be set, so the entry can be rewritten to
/// describe an output layout before WriteTo emits it again.
/// </summary>
internal class TableRecord
{

	private string tag;

	private long checksum;

	private long offset;

	private long length;

	private FontTable data;

	public string Tag
	{
		get
		{
			return tag;
		}
	}

	public long Checksum
	{
		get
		{
			return checksum;
		}
		set
		{
			checksum = value;
		}
	}

	public long Offset
	{
		get
		{
			return offset;
		}
		set
		{
			offset = value;
		}
	}

	public long Length
	{
		get
		{
			return length;
		}
		set
		{
			length = value;
		}
	}

	public FontTable Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
		}
	}

	public void ReadFrom(BigEndianReader reader)
	{
		tag = "";
		for (int i = 0; i < 4; i++)
		{
			tag += ((char)reader.ReadByte()).ToString();
		}
		checksum = reader.ReadInt32();
		offset = reader.ReadInt32();
		length = reader.ReadInt32();
	}

	public void WriteTo(System.IO.Stream stream)
	{
		stream.Write(System.Text.Encoding.ASCII.GetBytes(tag), 0, tag.Length);
		// The (uint) casts keep the low 32 bits, so a checksum above int range that was stored as
		// a long is written back as the same four bytes.
		stream.Write(BigEndianBytes.FromUInt32((uint)checksum), 0, 4);
		stream.Write(BigEndianBytes.FromUInt32((uint)offset), 0, 4);
		stream.Write(BigEndianBytes.FromUInt32((uint)length), 0, 4);
	}

	public override string ToString()
	{
		return tag;
	}
}

/// <summary>
/// Reads an id and a category word, then up to four optional trailing fields. Each getter returns 0
/// when the payload is too short to hold its field; for example, a 10-byte payload yields OriginX
/// and OriginY but zero extents.
/// </summary>
internal class StyleRecord : BiffRecord
{
	public ushort Id => ReadUInt16(0);

	public ChartFlags Category => (ChartFlags)ReadUInt16(2);

	public ushort OriginX
	{
		get
		{
			if (PayloadLength < 6)
			{
				return 0;
			}
			return ReadUInt16(4);
		}
	}

	public ushort OriginY
	{
		get
		{
			if (PayloadLength < 8)
			{
				return 0;
			}
			return ReadUInt16(6);
		}
	}

	public uint ExtentX
	{
		get
		{
			if (PayloadLength < 12)
			{
				return 0u;
			}
			return ReadUInt32(8);
		}
	}

	public uint ExtentY
	{
		get
		{
			if (PayloadLength < 16)
			{
				return 0u;
			}
			return ReadUInt32(12);
		}
	}

	internal StyleRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal StyleRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}
}

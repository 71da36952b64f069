/// <summary>
/// Byte 4 gives outline level (bits 0–5), collapsed (bit 6) and hidden (bit 7). Byte 5 gives a
/// six-bit sheet index and an unshifted type in bits 6–7. Byte 6 is a count, and a short string
/// starts at byte 7. IsCollapsed and IsHiddenRow return 64 or 128, not 1.
/// </summary>
internal class NamedRecord : FileInfoRecord
{
	internal NamedRecord(byte[] bytes) : this(bytes, 0U)
	{
	}

	internal NamedRecord(byte[] bytes, uint offset) : base(bytes, offset)
	{
	}

	public ushort OutlineLevel
	{
		get
		{
			return (ushort)(base.ReadByte(4) & 63);
		}
	}

	public ushort IsCollapsed
	{
		get
		{
			return (ushort)(base.ReadByte(4) & 64);
		}
	}

	public ushort IsHiddenRow
	{
		get
		{
			return (ushort)(base.ReadByte(4) & 128);
		}
	}

	public ushort SheetIndex
	{
		get
		{
			return (ushort)(base.ReadByte(5) & 63);
		}
	}

	public ushort SheetType
	{
		get
		{
			return (ushort)(base.ReadByte(5) & 192);
		}
	}

	public ushort ItemCount
	{
		get
		{
			return base.ReadByte(6);
		}
	}

	public string Title
	{
		get
		{
			return StringCodec.ReadShortString(this.data, this.offset + 7);
		}
	}
}

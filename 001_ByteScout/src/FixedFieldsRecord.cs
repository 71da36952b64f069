/// <summary>
/// Reads a one-byte Kind at offset 0, a one-byte SubKind at offset 1 and a 16-bit Length at offset
/// 2 through the BiffRecord readers.
/// </summary>
internal class FixedFieldsRecord : BiffRecord
{
	internal FixedFieldsRecord(byte[] bytes, uint offset) : base(bytes, offset)
	{
	}

	internal FixedFieldsRecord(byte[] bytes) : this(bytes, 0U)
	{
	}

	public byte Kind
	{
		get
		{
			return base.ReadByte(0);
		}
	}

	public byte SubKind
	{
		get
		{
			return base.ReadByte(1);
		}
	}

	public ushort Length
	{
		get
		{
			return base.ReadUInt16(2);
		}
	}
}

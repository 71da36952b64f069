/// <summary>
/// Exposes the first six payload bytes as a row start, a column start and two one-byte spans, which
/// Range combines. Everything from offset 12 onward is Payload, and its first two bytes are also
/// read as Tag.
/// </summary>
internal class CellPositionRecord : BiffRecord
{
	public ushort RowStart => ReadUInt16(0);

	public ushort ColumnStart => ReadUInt16(2);

	public byte RowSpan => ReadByte(4);

	public byte ColumnSpan => ReadByte(5);

	public ushort Tag => ReadUInt16(12);

	public byte[] Payload => ReadBytes(12, base.PayloadLength - 12);

	public CellRange3 Range => new CellRange3(RowStart, ColumnStart, RowSpan, ColumnSpan);

	internal CellPositionRecord(byte[] buffer)
		: this(buffer, 0u)
	{
	}

	internal CellPositionRecord(byte[] buffer, uint position)
		: base(buffer, position)
	{
	}
}

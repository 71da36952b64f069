/// <summary>
/// Read-only view of a record payload: words at offsets 0, 2 and 8, and bytes at 4, 5 and 7.
/// Payload copies everything from offset 8 to the payload end, so it begins with ThirdWord's two
/// bytes.
/// </summary>
internal class HeaderRecord2 : BiffRecord
{
    internal HeaderRecord2(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal HeaderRecord2(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort FirstWord
    {
        get { return ReadUInt16(0); }
    }

    public ushort SecondWord
    {
        get { return ReadUInt16(2); }
    }

    public byte FirstByte
    {
        get { return ReadByte(4); }
    }

    public byte SecondByte
    {
        get { return ReadByte(5); }
    }

    public byte ThirdByte
    {
        get { return ReadByte(7); }
    }

    public ushort ThirdWord
    {
        get { return ReadUInt16(8); }
    }

    public byte[] Payload
    {
        get { return ReadBytes(8, base.PayloadLength - 8); }
    }
}

/// <summary>
/// Reads two leading 16-bit values at positions 0 and 2 of a record and single bytes at positions 4
/// and 5, without checking the record's length.
/// </summary>
internal class RecordHeader : BiffRecord
{
    internal RecordHeader(byte[] data)
        : this(data, 0)
    {
    }

    internal RecordHeader(byte[] data, uint offset)
        : base(data, offset)
    {
    }

    public ushort Tag
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public ushort Size
    {
        get
        {
            return ReadUInt16(2);
        }
    }

    public byte Mode
    {
        get
        {
            return ReadByte(4);
        }
    }

    public byte Level
    {
        get
        {
            return ReadByte(5);
        }
    }
}

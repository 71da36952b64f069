/// <summary>
/// Read-only view of a record whose payload starts with one signed 16-bit value, exposed as Offset.
/// </summary>
internal class OffsetRecord3 : BiffRecord
{
    internal OffsetRecord3(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal OffsetRecord3(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public short Offset
    {
        get { return ReadInt16(0); }
    }
}

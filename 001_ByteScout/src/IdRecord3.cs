/// <summary>
/// Read-only view of a record whose payload starts with one 16-bit value, exposed as Id.
/// </summary>
internal class IdRecord3 : BiffRecord
{
    internal IdRecord3(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal IdRecord3(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort Id
    {
        get { return ReadUInt16(0); }
    }
}

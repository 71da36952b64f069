/// <summary>
/// Wraps a record with no readable fields and builds its six-byte form: type word, body size 2 and
/// a zero body word.
/// </summary>
internal class PlaceholderRecord : BiffRecord
{
    internal PlaceholderRecord(byte[] data)
        : this(data, 0)
    {
    }

    internal PlaceholderRecord(byte[] data, uint offset)
        : base(data, offset)
    {
    }

    public static byte[] CreateNullBytes()
    {
        int cbSize = 2;

        byte[] data = new byte[cbSize + 4];
        System.BitConverter.GetBytes((ushort)0x1001).CopyTo(data, 0);
        byte[] bCbSize = System.BitConverter.GetBytes((ushort)cbSize);
        bCbSize.CopyTo(data, 2);
        System.BitConverter.GetBytes((ushort)0).CopyTo(data, 4);

        return data;
    }
}

/// <summary>
/// Reads two flag bits from a record's first body word and builds a six-byte record whose bit 0 is
/// set for surface chart types.
/// </summary>
internal class FlagsRecord4 : BiffRecord
{
    internal FlagsRecord4(byte[] data)
        : this(data, 0)
    {
    }

    internal FlagsRecord4(byte[] data, uint offset)
        : base(data, offset)
    {
    }

    public bool IsPrimary
    {
        get
        {
            return (Flags & 0x01) == 0x01;
        }
    }

    public bool IsSecondary
    {
        get
        {
            return (Flags & 0x02) == 0x02;
        }
    }

    public ushort Flags
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    /// <summary>
    /// The body is one word with bit 0 set for Surface and SurfaceTopView and 0 for every other
    /// ChartType, so the result is 6 bytes.
    /// </summary>
    public static byte[] CreateHeader(ChartType charSet)
    {
        int cbSize = 2;
        ushort character = 0;

        if (charSet == ChartType.Surface || charSet == ChartType.SurfaceTopView)
            character |= 0x01;

        byte[] data = new byte[cbSize + 4];
        System.BitConverter.GetBytes((ushort)0x103F).CopyTo(data, 0);
        byte[] bCbSize = System.BitConverter.GetBytes((ushort)cbSize);
        bCbSize.CopyTo(data, 2);
        System.BitConverter.GetBytes(character).CopyTo(data, 4);

        return data;
    }
}

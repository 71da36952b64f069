/// <summary>
/// Reads five doubles and a flag word from a 42-byte record body and builds a default record with
/// the doubles zeroed.
/// </summary>
internal class MatrixRecord : BiffRecord
{
    internal MatrixRecord(byte[] data)
        : this(data, 0)
    {
    }

    internal MatrixRecord(byte[] data, uint offset)
        : base(data, offset)
    {
    }

    /// <summary>
    /// The doubles take eight bytes each at body positions 0, 8, 16, 24 and 32, and Flags follows
    /// at 40, filling the 42-byte body.
    /// </summary>
    public double ScaleX
    {
        get
        {
            return ReadDouble(0);
        }
    }

    public double SkewY
    {
        get
        {
            return ReadDouble(8);
        }
    }

    public double SkewX
    {
        get
        {
            return ReadDouble(16);
        }
    }

    public double ScaleY
    {
        get
        {
            return ReadDouble(24);
        }
    }

    public double TranslateX
    {
        get
        {
            return ReadDouble(32);
        }
    }

    public ushort Flags
    {
        get
        {
            return ReadUInt16(40);
        }
    }

    public static byte[] CreateMatrixBytes()
    {
        int cbSize = 42;

        byte[] data = new byte[cbSize + 4];
        System.BitConverter.GetBytes((ushort)0x101F).CopyTo(data, 0);
        byte[] bCbSize = System.BitConverter.GetBytes((ushort)cbSize);
        bCbSize.CopyTo(data, 2);
        // Data indices 4 through 36 are body positions 0 through 32, since the first four bytes
        // hold the type and size words.
        System.BitConverter.GetBytes((double)0).CopyTo(data, 4);
        System.BitConverter.GetBytes((double)0).CopyTo(data, 12);
        System.BitConverter.GetBytes((double)0).CopyTo(data, 20);
        System.BitConverter.GetBytes((double)0).CopyTo(data, 28);
        System.BitConverter.GetBytes((double)0).CopyTo(data, 36);
        // The flag word takes the last two body bytes, ending at data[45].
        System.BitConverter.GetBytes((ushort)0x11F).CopyTo(data, 44);

        return data;
    }
}

/// <summary>
/// Exposes the fields of a brush record held as a byte block and builds a default one; the getters
/// read through the BiffRecord helpers and ColorPacker, and CreateBrushBytes writes matching bytes
/// behind a four-byte type-and-size header.
/// </summary>
internal class BrushRecord : BiffRecord
{
    internal BrushRecord(byte[] data)
        : this(data, 0)
    {
    }

    internal BrushRecord(byte[] data, uint offset)
        : base(data, offset)
    {
    }

    /// <summary>
    /// The four code bytes are body positions 0 to 3, which the builder fills at data[4] to
    /// data[7].
    /// </summary>
    public byte StyleCode
    {
        get
        {
            return ReadByte(0);
        }
    }

    public byte HatchCode
    {
        get
        {
            return ReadByte(1);
        }
    }

    public byte Flag1
    {
        get
        {
            return ReadByte(2);
        }
    }

    public byte Flag2
    {
        get
        {
            return ReadByte(3);
        }
    }

    public System.Drawing.Color FillColor
    {
        get
        {
            return ColorPacker.ReadColor(data, End + 4);
        }
    }

    /// <summary>
    /// The three words sit at body positions 24, 26 and 28, the last two bytes of the 30-byte body.
    /// </summary>
    public ushort MetricX
    {
        get
        {
            return ReadUInt16(24);
        }
    }

    public ushort MetricY
    {
        get
        {
            return ReadUInt16(26);
        }
    }

    public ushort MetricZ
    {
        get
        {
            return ReadUInt16(28);
        }
    }

    public static byte[] CreateBrushBytes()
    {
        // The buffer is the 30-byte body plus the four header bytes, 34 in all; the type and size
        // words come first and the body starts at data[4].
        int cbSize = 30;

        byte[] data = new byte[cbSize + 4];
        System.BitConverter.GetBytes((ushort)0x101E).CopyTo(data, 0);
        byte[] bCbSize = System.BitConverter.GetBytes((ushort)cbSize);
        bCbSize.CopyTo(data, 2);
        data[4] = 0x02;
        data[5] = 0x00;
        data[6] = 0x03;
        data[7] = 0x01;
        // The color is packed from data[8], right after the four single-byte codes.
        ColorPacker.WriteColor(data, 8, System.Drawing.SystemColors.WindowText);
        // Each data index here is four above its body position, so these words land at body
        // positions 24, 26 and 28, ending at data[33].
        System.BitConverter.GetBytes((ushort)0x23).CopyTo(data, 28);
        System.BitConverter.GetBytes((ushort)0x4D).CopyTo(data, 30);
        System.BitConverter.GetBytes((ushort)0).CopyTo(data, 32);
        return data;
    }
}

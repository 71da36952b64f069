/// <summary>
/// Exposes the fields of a 32-byte pen record body and builds one with CreatePenRecord, which takes
/// the four 32-bit values from its arguments, or fixed values when negCorrectionOffset is null.
/// </summary>
internal class PenRecord : BiffRecord
{
    internal PenRecord(byte[] data)
        : this(data, 0)
    {
    }

    internal PenRecord(byte[] data, uint offset)
        : base(data, offset)
    {
    }

    public byte Style
    {
        get
        {
            return ReadByte(0);
        }
    }

    public byte Cap
    {
        get
        {
            return ReadByte(1);
        }
    }

    public ushort Weight
    {
        get
        {
            return ReadUInt16(2);
        }
    }

    public System.Drawing.Color Color
    {
        get
        {
            return ColorPacker.ReadColor(data, End + 4);
        }
    }

    /// <summary>
    /// Four signed 32-bit values at body positions 8 to 20, followed by four words from 24 to 30.
    /// </summary>
    public int Left
    {
        get
        {
            return ReadInt32(8);
        }
    }

    public int Top
    {
        get
        {
            return ReadInt32(12);
        }
    }

    public int Right
    {
        get
        {
            return ReadInt32(16);
        }
    }

    public int Bottom
    {
        get
        {
            return ReadInt32(20);
        }
    }

    public ushort FillStyle
    {
        get
        {
            return ReadUInt16(24);
        }
    }

    public ushort HatchStyle
    {
        get
        {
            return ReadUInt16(26);
        }
    }

    public ushort ShapeFlags
    {
        get
        {
            return ReadUInt16(28);
        }
    }

    public ushort ExtraFlags
    {
        get
        {
            return ReadUInt16(30);
        }
    }

    /// <summary>
    /// Every value is written at a fixed data index four above its body position, because of the
    /// type and size header.
    /// </summary>
    public static byte[] CreatePenRecord(
        ChartModel negCorrectionOffset
        , int height
        , int width
        , int escapement
        , int orientation
		, bool strikeoutFont
		, ushort fontFaceNameOffset
		)
	{
		int cbSize = 32;
		ushort weight = 129;
		ushort character = 0x2FF0;

		byte[] data = new byte[cbSize + 4];
		System.BitConverter.GetBytes((ushort)0x1025).CopyTo(data, 0);
		byte[] bCbSize = System.BitConverter.GetBytes((ushort)cbSize);
		bCbSize.CopyTo(data, 2);
		// The body opens with two bytes of 2, the word 1, and then the color from data[8].
		data[4] = 0x02;
		data[5] = 0x02;
		System.BitConverter.GetBytes((ushort)1).CopyTo(data, 6);
		ColorPacker.WriteColor(data, 8, System.Drawing.SystemColors.WindowText);

		// With a null negCorrectionOffset the height, width, escapement, orientation and
		// strikeoutFont arguments are ignored: -47, -78, 0 and 0 are written, the weight word
		// becomes 129 | 48 = 177, and data[32] gets 0x3170.
		if (negCorrectionOffset == null)
		{
			weight |= 48;
			System.BitConverter.GetBytes(-47).CopyTo(data, 12);
			System.BitConverter.GetBytes(-78).CopyTo(data, 16);
			System.BitConverter.GetBytes(0).CopyTo(data, 20);
			System.BitConverter.GetBytes(0).CopyTo(data, 24);
			System.BitConverter.GetBytes(weight).CopyTo(data, 28);
			System.BitConverter.GetBytes((ushort)0x4D).CopyTo(data, 30);
			System.BitConverter.GetBytes((ushort)0x3170).CopyTo(data, 32);
			System.BitConverter.GetBytes(fontFaceNameOffset).CopyTo(data, 34);
			return data;
		}

		// Otherwise the four ints go to data[12] through data[24] in argument order, and the
		// weight word stays 129.
		System.BitConverter.GetBytes(height).CopyTo(data, 12);
		System.BitConverter.GetBytes(width).CopyTo(data, 16);
		System.BitConverter.GetBytes(escapement).CopyTo(data, 20);
		System.BitConverter.GetBytes(orientation).CopyTo(data, 24);
		System.BitConverter.GetBytes(weight).CopyTo(data, 28);
		System.BitConverter.GetBytes((ushort)0x4D).CopyTo(data, 30);

		// 0x2FF0 | 10 is 0x2FFA when strikeoutFont is false; when true the word stays 0x2FF0.
		if (strikeoutFont == false)
		{
			character |= 10;
		}

		System.BitConverter.GetBytes(character).CopyTo(data, 32);
		System.BitConverter.GetBytes(fontFaceNameOffset).CopyTo(data, 34);

		return data;
	}
}

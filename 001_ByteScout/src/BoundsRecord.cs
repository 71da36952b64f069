/*
 * Reads a record payload made of six consecutive 16-bit values, and builds new records of that
 * shape from three counts.
 */
using System;

internal class BoundsRecord : BiffRecord
{
    internal BoundsRecord(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal BoundsRecord(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort FirstValue
    {
        get { return ReadUInt16(0); }
    }

    public ushort SecondValue
    {
        get { return ReadUInt16(2); }
    }

    public ushort ThirdValue
    {
        get { return ReadUInt16(4); }
    }

    public ushort FourthValue
    {
        get { return ReadUInt16(6); }
    }

    public ushort FifthValue
    {
        get { return ReadUInt16(8); }
    }

    public ushort SixthValue
    {
        get { return ReadUInt16(10); }
    }

    /// <summary>
    /// Create returns 16 bytes: a fixed code word, the payload length 12, then the words 1, 1,
    /// categoryCount, valueCount, 1, bubbleSizeCount at array offsets 4 to 14, the same spacing the
    /// getters read at 0 to 10. For example, Create(5, 3, 0) yields payload words 1, 1, 5, 3, 1, 0.
    /// </summary>
    public static byte[] Create(ushort categoryCount, ushort valueCount, ushort bubbleSizeCount)
    {
        int size = 12;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4099).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes((ushort)1).CopyTo(array, 4);
        BitConverter.GetBytes((ushort)1).CopyTo(array, 6);
        BitConverter.GetBytes(categoryCount).CopyTo(array, 8);
        BitConverter.GetBytes(valueCount).CopyTo(array, 10);
        BitConverter.GetBytes((ushort)1).CopyTo(array, 12);
        BitConverter.GetBytes(bubbleSizeCount).CopyTo(array, 14);
        return array;
    }
}

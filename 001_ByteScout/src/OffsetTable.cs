/*
 * Reads and builds a table record: a 16-bit count followed by that many 16-bit entries.
 */
using System;

internal class OffsetTable : BiffRecord
{
    internal OffsetTable(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal OffsetTable(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort Count
    {
        get { return ReadUInt16(0); }
    }

    public ushort this[ushort index]
    {
        get { return ReadUInt16(2 + index * 2); }
    }

    /// <summary>
    /// Build sizes the payload as 2 + 2 × Layout.Count and fills the entries with 1, 2, … count.
    /// Three layout items give payload words 3, 1, 2, 3 in a 12-byte record, so this[0] returns 1.
    /// </summary>
    public static byte[] Build(ChartModel model)
    {
        ushort count = (ushort)model.Layout.Count;
        int size = 2 + count * 2;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4118).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes(count).CopyTo(array, 4);
        for (ushort i = 0; i < count; i++)
        {
            BitConverter.GetBytes((ushort)(i + 1)).CopyTo(array, 6 + i * 2);
        }
        return array;
    }
}

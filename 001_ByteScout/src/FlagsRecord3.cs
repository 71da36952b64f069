/*
 * Reads a record whose payload is one 16-bit flag word tested bit by bit, and builds such a record
 * from a chart series.
 */
using System;

internal class FlagsRecord3 : BiffRecord
{
    internal FlagsRecord3(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal FlagsRecord3(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public bool IsEnabled
    {
        get { return (Flags & 1) == 1; }
    }

    public bool IsHidden
    {
        get { return (Flags & 2) == 2; }
    }

    public bool IsLocked
    {
        get { return (Flags & 4) == 4; }
    }

    internal ushort Flags
    {
        get { return ReadUInt16(0); }
    }

    /// <summary>
    /// Build sets bit 0 for a smoothed series and bit 1 for the Bubble3DEffect kind, and never sets
    /// bit 2. It wraps the word in a 6-byte record with payload length 2, so a smoothed
    /// Bubble3DEffect series gives flags 3.
    /// </summary>
    public static byte[] Build(ChartSeries series)
    {
        ushort flags = 0;
        if (series.IsSmoothed)
        {
            flags = (ushort)(flags | 1);
        }
        if (series.Kind == ChartType.Bubble3DEffect)
        {
            flags |= 2;
        }
        int size = 2;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4189).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes(flags).CopyTo(array, 4);
        return array;
    }
}

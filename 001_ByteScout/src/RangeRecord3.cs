/*
 * Seven-byte operand token with code 0x39 holding a start index and an end index as two 16-bit
 * values; it has no value and an empty text form.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;

internal class RangeRecord3 : BaseRecord
{
    internal RangeRecord3(byte[] data, ushort offset) : base(data, offset) { Size = 7; }
    internal RangeRecord3(ushort start, ushort end) : base(0x39)
    {
        Size = 7;
        Data = new byte[Size];
        Data[0] = 0x39;
        BitConverter.GetBytes(start).CopyTo(Data, 1);
        BitConverter.GetBytes(end).CopyTo(Data, 3);
    }

    public ushort StartIndex
    {
        get { return (ushort)ReadUInt16(1); }
    }

    public ushort EndIndex
    {
        // Returns the stored end minus one: 5 reads as 4, and 0 wraps to 65535.
        get { return (ushort)(ReadUInt16(3) - 1); }
    }

    internal override object GetValue()
    {
        return null;
    }

    public override string ToString()
    {
        return string.Empty;
    }
}

/*
 * Five-byte operand token with code 0x23 holding one 16-bit index, which reads back one lower
 * through ZeroBasedIndex.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;

internal class ShortRecord : BaseRecord
{
    internal ShortRecord(byte[] data, ushort offset) : base(data, offset) { Size = 5; }
    internal ShortRecord(ushort index) : base(0x23)
    {
        Size = 5;
        Data = new byte[Size];
        Data[0] = 0x23;
        BitConverter.GetBytes(index).CopyTo(Data, 1);
    }

    public ushort ZeroBasedIndex
    {
        // ShortRecord(3) reads back 2; a stored 0 wraps to 65535.
        get { return (ushort)(ReadUInt16(1) - 1); }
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

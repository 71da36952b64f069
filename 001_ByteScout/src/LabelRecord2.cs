/*
 * Seven-byte operand token with code 0x3C and a 16-bit Number at position 1. Its value is always
 * the FormulaError 0x17, whatever Number holds.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;

internal class LabelRecord2 : BaseRecord
{
    internal LabelRecord2(byte[] data, ushort offset) : base(data, offset) { Size = 7; }
    internal LabelRecord2() : base(0x3C)
    {
        Size = 7;
        Data = new byte[Size];
        Data[0] = 0x3c;
    }
    /// <summary>
    /// Writes the number right after the code byte; the last four bytes stay zero.
    /// </summary>
    internal LabelRecord2(ushort number) : this() { BitConverter.GetBytes(number).CopyTo(Data, 1); }

    public ushort Number
    {
        get { return (ushort)ReadUInt16(1); }
    }

    internal override object GetValue()
    {
        return (FormulaError)0x17;
    }

    public override string ToString()
    {
        return ResourceStrings.DecodeString("iBKVh", 60786);
    }
}

/*
 * Nine-byte constant token: code 0x1F followed by an 8-byte double. It is built from a double or
 * from text and read back by GetValue and ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using System.Text;

internal class NumberRecord : ConstantToken
{
    internal NumberRecord(byte[] data, ushort offset) : base(data, offset) { Size = 9; }
    internal NumberRecord(double value) : base(0x1F)
    {
        Size = 9;
        Data = new byte[Size];
        Data[0] = 0x1f;
        BitConverter.GetBytes((double)value).CopyTo(Data, 1);
    }

    internal NumberRecord(string text) : base(0x1F)
    {
        Size = 9;
        Data = new byte[Size];
        Data[0] = 0x1f;
        // Parses with the invariant culture, so "1.5" means one and a half on any machine; text
        // that is not a number throws FormatException.
        BitConverter.GetBytes(double.Parse(text, CultureInfo.InvariantCulture)).CopyTo(Data, 1);
    }

    internal override object GetValue()
    {
        return ReadDouble(1);
    }

    public override string ToString()
    {
        return Convert.ToString(ReadDouble(1), System.Globalization.CultureInfo.InvariantCulture);
    }

    public override string ToString(System.Globalization.CultureInfo Locale)
    {
        return Convert.ToString(ReadDouble(1), Locale);
    }
}

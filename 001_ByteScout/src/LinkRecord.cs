/*
 * Seven-byte operand token with no value that records where a variable-length block lies and how
 * long it is.
 */
using System;
using System.Resources;

internal class LinkRecord : BaseRecord
{
    ushort dataOffset, dataLength;

    internal LinkRecord(byte[] data, ushort offset) : base(data, offset) { Size = 7; }

    public uint Total
    {
        get { return (ushort)ReadUInt32(5); }
    }

    public ushort DataOffset
    {
        // Reads a 16-bit count at dataOffset and sets DataLength to 8 bytes per entry plus 2, so a
        // count of 3 gives 26. The ushort cast wraps counts of 8192 or more.
        set
        {
            dataOffset = value;
            ushort count = System.BitConverter.ToUInt16(Data, dataOffset);
            dataLength = (ushort)((8 * count) + 2);
        }
    }

    public ushort DataLength
    {
        get { return dataLength; }
    }

    internal override object GetValue()
    {
        return null;
    }

    public override string ToString()
    {
        return "";
    }
}

/*
 * Reads and builds a record holding a 16-bit Identifier followed by a one-byte Flag.
 */
using System;

internal class MarkerRecord2 : BiffRecord
{
    internal MarkerRecord2(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal MarkerRecord2(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort Identifier
    {
        get { return ReadUInt16(0); }
    }

    public byte Flag
    {
        get { return ReadByte(2); }
    }

    /// <summary>
    /// Builds 8 bytes with payload length 4: Identifier 10, then Flag 0 at array offset 6, with the
    /// last byte left at its default zero.
    /// </summary>
    public static byte[] Create()
    {
        int size = 4;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4164).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes((ushort)10).CopyTo(array, 4);
        array[6] = 0;
        return array;
    }
}

/*
 * Reads and builds a record carrying a single 16-bit index.
 */
using System;

internal class IndexRecord2 : BiffRecord
{
    internal IndexRecord2(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal IndexRecord2(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort Index
    {
        get { return ReadUInt16(0); }
    }

    /// <summary>
    /// Produces 6 bytes: a fixed code word, payload length 2, then the index, which Index reads
    /// back at payload offset 0.
    /// </summary>
    public static byte[] Create(ushort index)
    {
        int size = 2;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4197).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes(index).CopyTo(array, 4);
        return array;
    }
}

/*
 * Reads and builds a record carrying a single 16-bit key.
 */
using System;

internal class KeyRecord : BiffRecord
{
    internal KeyRecord(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal KeyRecord(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public ushort Key
    {
        get { return ReadUInt16(0); }
    }

    /// <summary>
    /// Produces 6 bytes: a fixed code word, payload length 2, then the key, which Key reads back at
    /// payload offset 0.
    /// </summary>
    public static byte[] Create(ushort key)
    {
        int size = 2;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4165).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes(key).CopyTo(array, 4);
        return array;
    }
}

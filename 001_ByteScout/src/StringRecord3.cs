/*
 * Reads and builds a record that holds one short string after a leading zero word.
 */
using System;

internal class StringRecord3 : BiffRecord
{
    internal StringRecord3(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal StringRecord3(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    public string Text
    {
        get { return StringCodec.ReadByteLengthString(data, offset + 2); }
    }

    /// <summary>
    /// The payload is a zero word followed by the bytes from EncodeShortString. Its length is
    /// therefore 2 plus the encoded length, and the whole record is 4 bytes more.
    /// </summary>
    public static byte[] Create(string text)
    {
        byte[] encoded = StringCodec.EncodeShortString(text);
        int size = 2 + encoded.Length;
        byte[] array = new byte[size + 4];
        BitConverter.GetBytes((ushort)4109).CopyTo(array, 0);
        BitConverter.GetBytes((ushort)size).CopyTo(array, 2);
        BitConverter.GetBytes((ushort)0).CopyTo(array, 4);
        Array.Copy(encoded, 0, array, 6, encoded.Length);
        return array;
    }
}

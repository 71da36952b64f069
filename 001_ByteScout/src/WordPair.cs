/*
 * Holds two 16-bit values, either given directly or read from a byte array at offset and offset +
 * 2.
 */
using System;

struct WordPair
{
    public UInt16 first;
    public UInt16 second;

    public WordPair(byte[] bytes, int offset) { first = BitConverter.ToUInt16(bytes, offset); second = BitConverter.ToUInt16(bytes, offset + 2); }
    public WordPair(ushort firstValue, ushort secondValue) { first = firstValue; second = secondValue; }
}

/*
 * RangeEntry subtype that only adds a constructor for parsing from a buffer.
 */
using System.Resources;

internal class PlainRangeEntry : RangeEntry
{
    internal PlainRangeEntry(byte[] data, ushort offset) : base(data, offset) { }
}

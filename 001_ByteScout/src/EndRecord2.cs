/*
 * Control token that can be parsed from a buffer or built from the single code byte 0x15.
 */
using System.Resources;

internal class EndRecord2 : FixedRecord
{
    internal EndRecord2(byte[] data, ushort offset) : base(data, offset) { }
    internal EndRecord2() : base(0x15) { }
}

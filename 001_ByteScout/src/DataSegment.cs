/*
 * Plain data holder that one constructor fills with an int array of values and another with a bit
 * array plus its length, Tag mode and 16-bit checksum.
 */
using System.Collections;

class DataSegment
{
    public int[] Values;
    public BitArray Bits;
    public int Length;
    public Tag Mode;
    public ushort Checksum;
    public float Score;

    public DataSegment()
    {
    }

    public DataSegment(int[] values)
    {
        Values = values;
    }

    public DataSegment(BitArray bits, int length, Tag mode, ushort checksum)
    {
        Bits = bits;
        Length = length;
        Mode = mode;
        Checksum = checksum;
    }
}

/// <summary>
/// Reads a packed record: a Direction22 byte at 0, Width and Height at 1 and 3, signed OffsetX at 5
/// and Count at 7. Regions builds a new collection on each call from Count 6-byte entries starting
/// at offset 9, each two words then two bytes, so two entries sit at 9 and 15.
/// </summary>
internal class RegionRecord : BiffRecord
{
    internal RegionRecord(byte[] buffer, uint position) : base(buffer, position)
    {
    }

    internal RegionRecord(byte[] buffer) : this(buffer, 0u)
    {
    }

    public Direction22 Kind
    {
        get { return (Direction22)ReadByte(0); }
    }

    public ushort Width
    {
        get { return ReadUInt16(1); }
    }

    public ushort Height
    {
        get { return ReadUInt16(3); }
    }

    public short OffsetX
    {
        get { return ReadInt16(5); }
    }

    public ushort Count
    {
        get { return ReadUInt16(7); }
    }

    public CellRange2Collection Regions
    {
        get
        {
            int cursor = 9;
            int count = Count;
            CellRange2Collection regions = new CellRange2Collection(count);
            for (int i = 0; i < count; i++)
            {
                regions.Add(new CellRange2(ReadUInt16(cursor), ReadUInt16(cursor + 2), ReadByte(cursor + 4), ReadByte(cursor + 5)));
                cursor += 6;
            }
            return regions;
        }
    }
}

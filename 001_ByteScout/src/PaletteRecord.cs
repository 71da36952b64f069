internal class PaletteRecord : BiffRecord
{
    internal PaletteRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal PaletteRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public ushort EntryCount
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public CellRange3 GetEntry( ushort index )
    {
        ushort first = ReadUInt16(2 + 8 * index);
        ushort second = ReadUInt16(4 + 8 * index);
        ushort third = ReadUInt16(6 + 8 * index);
        ushort fourth = ReadUInt16(8 + 8 * index);

        return new CellRange3(first, second, third, fourth);
    }
}

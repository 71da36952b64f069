internal class SheetNameRecord : BiffRecord
{
    private ColumnInfoRecord columnInfo;

    internal SheetNameRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal SheetNameRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
        columnInfo = new ColumnInfoRecord(bytes, (int) start);
    }

    public ushort NameLength
    {
        get
        {
            return ReadUInt16(12);
        }
    }

    public ushort ValueLength
    {
        get
        {
            return ReadUInt16(14);
        }
    }

    public string SheetName
    {
        get
        {
            return StringCodec.ReadFlaggedString(data, End + 16, NameLength);
        }
    }

    public string Target
    {
        get
        {
            return StringCodec.ReadFlaggedString(data, End + 17 + ((data[End + 16] & 1) == 1 ? NameLength * 2 : NameLength), ValueLength);
        }
    }
}

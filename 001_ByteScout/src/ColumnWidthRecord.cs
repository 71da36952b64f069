internal class ColumnWidthRecord : FileInfoRecord
{
    internal ColumnWidthRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    internal ColumnWidthRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    public ushort GetValue(ushort index)
    {
        unchecked
        {
            int position = 4 + 2 * (index - Minor);

            return position > (PayloadLength - 2) ? (ushort) 0 : ReadUInt16(position);
        }
    }

    public ushort LastIndex
    {
        get
        {
            return ReadUInt16(PayloadLength - 2);
        }
    }
}

internal class RowInfoRecord : FileInfoRecord
{
    internal RowInfoRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal RowInfoRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public ushort GetIndex(ushort index)
    {
        unchecked
        {
            int position = 4 + 6 * (index - Minor);

            return position > (PayloadLength - 2) ? (ushort) 0 : ReadUInt16(position);
        }
    }

    public double GetDouble(ushort index)
    {
        unchecked
        {
            int position = 6 + 6 * (index - Minor);

            return position > PayloadLength ? 0 : RatioRecord.DecodeRatio(ReadUInt32(position));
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

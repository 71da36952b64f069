internal class OffsetRecord : ModifiableRecord
{
    internal OffsetRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    internal OffsetRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    public uint DataOffset
    {
        get
        {
            return IsModifiable ? ReadUInt32(4) : ReadUInt16(4);
        }
    }

    public uint ExtraOffset
    {
        get
        {
            return IsModifiable ? ReadUInt32(8) : ReadUInt16(6);
        }
    }

    public uint[] Entries
    {
        get
        {
            int length = PayloadLength;
            int index = IsModifiable ? 16 : 12;

            if ( length <= index )
            {
                return new uint[0];
            }
            else
            {
                UintBuffer buffer = new UintBuffer((length - index) / 4);
                for ( int i = index; i < length; i += 4 )
                {
                    buffer.Add(ReadUInt32(i));
                }

                return buffer.ToArray();
            }
        }
    }
}

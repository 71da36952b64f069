internal class ObjectIdRecord : FileInfoRecord
{
    internal ObjectIdRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal ObjectIdRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public uint ObjectId
    {
        get
        {
            return ReadUInt16(6);
        }
    }
}

using System;

internal class VersionRecord : BiffRecord
{
    internal VersionRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal VersionRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public ushort Version
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public ushort Kind
    {
        get
        {
            return ReadUInt16(2);
        }
    }

    public ushort Status
    {
        get
        {
            return ReadUInt16(4);
        }
    }

    public uint Checksum
    {
        get
        {
            return ReadUInt32(6);
        }
    }

    public string Title
    {
        get
        {
            return StringCodec.ReadDisplayString(data, End + 8);
        }
    }
}

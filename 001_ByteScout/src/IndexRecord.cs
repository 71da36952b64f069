using System;
using System.Collections.Generic;
using System.Text;

internal class IndexRecord : BiffRecord
{
    internal IndexRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal IndexRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public ushort Index
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public static byte[] CreateBytes( ushort index )
    {
        int length = 2;

        byte[] bytes = new byte[length + 4];
        BitConverter.GetBytes((ushort) 0x104E).CopyTo(bytes, 0);
        BitConverter.GetBytes((ushort) length).CopyTo(bytes, 2);
        BitConverter.GetBytes(index).CopyTo(bytes, 4);

        return bytes;
    }
}

using System;
using System.Collections.Generic;
using System.Text;

internal class PageSetupRecord : BiffRecord
{
    internal PageSetupRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal PageSetupRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public uint Left
    {
        get
        {
            return ReadUInt32(0);
        }
    }

    public uint Top
    {
        get
        {
            return ReadUInt32(4);
        }
    }

    public uint Right
    {
        get
        {
            return ReadUInt32(8);
        }
    }

    public uint Bottom
    {
        get
        {
            return ReadUInt32(12);
        }
    }

    public byte Visibility
    {
        get
        {
            return ReadByte(17);
        }
    }

    public ushort TabIndex
    {
        get
        {
            return ReadUInt16(18);
        }
    }

    public static byte[] CreateDefault()
    {
        int length = 20;

        byte[] bytes = new byte[length + 4];
        BitConverter.GetBytes((ushort) 0x1015).CopyTo(bytes, 0);
        BitConverter.GetBytes((ushort) length).CopyTo(bytes, 2);
        BitConverter.GetBytes((uint) 0x0E1A).CopyTo(bytes, 4);
        BitConverter.GetBytes((uint) 0x06F3).CopyTo(bytes, 8);
        BitConverter.GetBytes((uint) 0x0164).CopyTo(bytes, 12);
        BitConverter.GetBytes((uint) 0xE9).CopyTo(bytes, 16);
        bytes[20] = 0x03;
        bytes[21] = 0x01;
        BitConverter.GetBytes((ushort) 0x001F).CopyTo(bytes, 22);

        return bytes;
    }
}

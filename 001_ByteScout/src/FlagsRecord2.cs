using System;
using System.Collections.Generic;
using System.Text;

internal class FlagsRecord2 : BiffRecord
{
    internal FlagsRecord2( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal FlagsRecord2( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public bool IsLocked
    {
        get
        {
            return (ReadUInt16(0) & 0x0001) == 0x0001;
        }
    }

    public bool IsHidden
    {
        get
        {
            return (ReadUInt16(0) & 0x0002) == 0x0002;
        }
    }

    public bool IsPrinted
    {
        get
        {
            return (ReadUInt16(0) & 0x0004) == 0x0004;
        }
    }

    public static byte[] CreateBytes( ChartType value )
    {
        unchecked
        {
            ushort val;
            switch ( value )
            {
                case ChartType.LineStacked:
                case ChartType.LineMarkersStacked:
                    val = 1;
                    break;
                case ChartType.LineStacked100:
                case ChartType.LineMarkersStacked100:
                    val = 3;
                    break;
                default:
                    val = 0;
                    break;
            }
            int length = 2;

            byte[] bytes = new byte[length + 4];
            BitConverter.GetBytes((ushort) 0x1018).CopyTo(bytes, 0);
            BitConverter.GetBytes((ushort) length).CopyTo(bytes, 2);
            BitConverter.GetBytes(val).CopyTo(bytes, 4);

            return bytes;
        }
    }
}

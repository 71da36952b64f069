using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

internal class BorderRecord : BiffRecord
{
    internal BorderRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal BorderRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public Color Color
    {
        get
        {
            return ColorPacker.ReadColor(data, End);
        }
    }

    public ushort Padding
    {
        get
        {
            return ReadUInt16(4);
        }
    }

    public short Angle
    {
        get
        {
            return ReadInt16(6);
        }
    }

    public ushort Width
    {
        get
        {
            return ReadUInt16(8);
        }
    }

    public ushort Height
    {
        get
        {
            return ReadUInt16(10);
        }
    }

    public static byte[] CreateBytes( BorderFormat format )
    {
        int length = 12;

        byte[] bytes = new byte[length + 4];
        BitConverter.GetBytes((ushort) 0x1007).CopyTo(bytes, 0);
        BitConverter.GetBytes((ushort) length).CopyTo(bytes, 2);

        if ( format != null )
        {
            unchecked
            {
                ColorPacker.WriteColor(bytes, 4, PaletteColors.OffsetColor(format.ColorIndex)); // color
                // line style
                switch ( format.LineStyle )
                {
                    case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dash:
                        BitConverter.GetBytes((ushort) 1).CopyTo(bytes, 8);
                        break;
                    case Bytescout.Spreadsheet.Constants.BorderLineStyle.Dot:
                        BitConverter.GetBytes((ushort) 2).CopyTo(bytes, 8);
                        break;
                    case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDot:
                        BitConverter.GetBytes((ushort) 3).CopyTo(bytes, 8);
                        break;
                    case Bytescout.Spreadsheet.Constants.BorderLineStyle.DashDotDot:
                        BitConverter.GetBytes((ushort) 4).CopyTo(bytes, 8);
                        break;
                    case Bytescout.Spreadsheet.Constants.BorderLineStyle.LineStyleNone:
                        BitConverter.GetBytes((ushort) 5).CopyTo(bytes, 8);
                        break;
                    default:
                        BitConverter.GetBytes((ushort) 0).CopyTo(bytes, 8);
                        break;
                }

                // weight
                short weight;
                switch ( format.Weight )
                {
                    case BorderWeight.Thin:
                        weight = 0;
                        break;
                    case BorderWeight.Medium:
                        weight = 1;
                        break;
                    case BorderWeight.Thick:
                        weight = 2;
                        break;
                    default:
                        weight = -1;
                        break;
                }
                BitConverter.GetBytes(weight).CopyTo(bytes, 10);

                // flags
                ushort flags = 0;
                if ( format.ColorIndex == -4105 )
                {
                    flags |= 0x0008;
                    if ( weight == -1 && BitConverter.ToUInt16(bytes, 8) == 0)
                    {
                        flags |= 0x0001;
                    }
                }
                BitConverter.GetBytes(flags).CopyTo(bytes, 12);
                // color index
                ushort colorIndex;
                switch ( format.ColorIndex )
                {
                    case -4105:
                        colorIndex = 0x004D;
                        break;
                    case 0:
                        colorIndex = 0x004F;
                        break;
                    case 57:
                        colorIndex = 0x0040;
                        break;
                    default:
                        colorIndex = (ushort) (format.ColorIndex + 7);
                        break;
                }
                BitConverter.GetBytes(colorIndex).CopyTo(bytes, 14);
            }
        }
        else
        {
            ColorPacker.WriteColor(bytes, 4, SystemColors.WindowText);
            BitConverter.GetBytes((ushort) 0).CopyTo(bytes, 8);
            BitConverter.GetBytes((short) (-1)).CopyTo(bytes, 10);
            BitConverter.GetBytes((ushort) 0x0009).CopyTo(bytes, 12);
            BitConverter.GetBytes((ushort) 0x004D).CopyTo(bytes, 14);
        }

        return bytes;
    }
}

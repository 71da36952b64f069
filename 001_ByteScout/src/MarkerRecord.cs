using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;

internal class MarkerRecord : BiffRecord
{
    internal MarkerRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    internal MarkerRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    public Color ForegroundColor
    {
        get
        {
            unchecked
            {
                byte red = ReadByte(0);
                byte green = ReadByte(1);
                byte blue = ReadByte(2);
                return Color.FromArgb(red, green, blue);
            }
        }
    }

    public Color BackgroundColor
    {
        get
        {
            unchecked
            {
                byte red = ReadByte(4);
                byte green = ReadByte(5);
                byte blue = ReadByte(6);
                return Color.FromArgb(red, green, blue);
            }
        }
    }

    public ushort LineFlags
    {
        get
        {
            return ReadUInt16(8);
        }
    }

    public ushort Padding
    {
        get
        {
            return ReadUInt16(10);
        }
    }

    public ushort MarkerSymbol
    {
        get
        {
            return ReadUInt16(12);
        }
    }

    public ushort MarkerFlags
    {
        get
        {
            return ReadUInt16(14);
        }
    }

    public uint MarkerSymbolCode
    {
        get
        {
            return ReadUInt32(12);
        }
    }

    public static byte[] CreateBytes( MarkerOptions borderFormat, bool autoSize )
    {
        int length = 20;

        byte[] bytes = new byte[length + 4];
        BitConverter.GetBytes((ushort) 0x1009).CopyTo(bytes, 0);
        BitConverter.GetBytes((ushort) length).CopyTo(bytes, 2);

        if ( borderFormat != null )
        {
            ColorPacker.WriteColor(bytes, 4, SystemColors.WindowText);
            ColorPacker.WriteColor(bytes, 8, SystemColors.WindowText);

            ushort symbol;
            switch ( borderFormat.Style )
            {
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Square:
                    symbol = 1;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Diamond:
                    symbol = 2;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Triangle:
                    symbol = 3;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.X:
                    symbol = 4;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Star:
                    symbol = 5;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Dot:
                    symbol = 6;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Dash:
                    symbol = 7;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Circle:
                    symbol = 8;
                    break;
                case Bytescout.Spreadsheet.Charts.MarkerStyle.Plus:
                    symbol = 9;
                    break;
                default:
                    symbol = 0;
                    break;
            }
            BitConverter.GetBytes(symbol).CopyTo(bytes, 12);

            ushort autofmt;
            if ( symbol != 0 && autoSize )
            {
                autofmt = 1;
            }
            else
            {
                autofmt = 0;
            }
            BitConverter.GetBytes(autofmt).CopyTo(bytes, 14);
            BitConverter.GetBytes((ushort) 0x004D).CopyTo(bytes, 16);
            BitConverter.GetBytes((ushort) 0x004D).CopyTo(bytes, 18);
            BitConverter.GetBytes((uint) Math.Round(borderFormat.Size / 72d * 1440d)).CopyTo(bytes, 20); // marker size in twips
        }
        else
        {
            ColorPacker.WriteColor(bytes, 4, SystemColors.WindowText);
            ColorPacker.WriteColor(bytes, 8, SystemColors.WindowText);
            BitConverter.GetBytes((ushort) 0).CopyTo(bytes, 12);
            BitConverter.GetBytes((ushort) 0).CopyTo(bytes, 14);
            BitConverter.GetBytes((ushort) 0x004D).CopyTo(bytes, 16);
            BitConverter.GetBytes((ushort) 0x004D).CopyTo(bytes, 18);
            BitConverter.GetBytes((uint) 60).CopyTo(bytes, 20);
        }

        return bytes;
    }
}

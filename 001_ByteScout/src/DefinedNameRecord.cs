using System;
using System.Collections.Generic;
using System.Text;

internal class DefinedNameRecord : ModifiableRecord
{
    internal DefinedNameRecord( byte[] bytes, uint start ) : base(bytes, start)
    {
    }

    internal DefinedNameRecord( byte[] bytes ) : this(bytes, 0)
    {
    }

    public ushort Flags
    {
        get
        {
            return ReadUInt16(0);
        }
    }

    public byte Level
    {
        get
        {
            return ReadByte(2);
        }
    }

    public byte NameLength
    {
        get
        {
            return ReadByte(3);
        }
    }

    public ushort FormulaSize
    {
        get
        {
            return ReadUInt16(4);
        }
    }

    public ushort Index
    {
        get
        {
            return ReadUInt16(8);
        }
        set
        {
            unchecked
            {
                WriteUInt16(value, 8);
            }
        }
    }

    public string Name
    {
        get
        {
            if ( (Flags & 0x0020) == 0x0020 && NameLength == 1 )
            {
                Bytescout.Spreadsheet.Constants.BuiltInNames builtInName = (Bytescout.Spreadsheet.Constants.BuiltInNames) ReadByte(0x0F);
                return builtInName.ToString();
            }
            if ( IsModifiable )
            {
                return StringCodec.ReadFlaggedString(data, End + 0x0E, NameLength);
            }
            else
            {
                return StringCodec.ReadAnsiString(data, End + 0x0E, NameLength);
            }
        }
    }

    public byte[] Formula
    {
        get
        {
            unchecked
            {
                bool isUnicode = (data[End + 0x0E] & 0x01) == 0x01;
                int position = End + 0x0F;
                if ( IsModifiable )
                {
                    position += isUnicode ? NameLength * 2 : NameLength;
                }
                else
                {
                    position += NameLength;
                }
                if ( FormulaSize > 0 )
                {
                    int length = PayloadLength - (position - End);
                    if ( length < 0 || position > data.Length || length > data.Length - position )
                    {
                        return null;
                    }
                    byte[] bytes = new byte[length + 2];
                    BitConverter.GetBytes(FormulaSize).CopyTo(bytes, 0);
                    System.Buffer.BlockCopy(data, position, bytes, 2, length);
                    return bytes;
                }
                return null;
            }
        }
    }
}

/*
 * Operand token whose second byte is a type code that fixes its size; its properties read the
 * words that follow the code.
 */
using System;
using System.Resources;

internal class DataRecord2 : BaseRecord
{
    byte typeCode;

    internal DataRecord2(byte[] data, ushort offset) : base(data, offset)
    {
        // Size starts at 2 for the tag and type bytes. The first group of codes adds four bytes,
        // so code 0x0A gives Size 6; the second group and any unlisted code keep Size 2.
        typeCode = data[offset + 1];
        Size = 2;
        switch (typeCode)
        {
            case 0x01:
            case 0x02:
            case 0x03:
            case 0x06:
            case 0x07:
            case 0x0A:
            case 0x0B:
            case 0x0D:
            case 0x0F:
            case 0x10:
            case 0x1D:
                Size += 4;
                break;
            case 0x04:
            case 0x05:
            case 0x08:
            case 0x09:
            case 0x0C:
            case 0x0E:
            case 0x1E:
                break;
        }
    }

    public byte TypeCode
    {
        get { return typeCode; }
    }

    public uint PayloadWord
    {
        get { return ReadUInt16(2); }
    }

    public uint LowByte
    {
        get { return ReadUInt16(4) & 0xFF; }
    }

    /// <summary>
    /// Bit 15 of the word at position 4. IsReadOnly is bit 14 and LowByte is the low 8 bits of the
    /// same word.
    /// </summary>
    public bool IsCompressed
    {
        get { return (ReadUInt16(4) & 0x8000) == 0x8000; }
    }

    public bool IsReadOnly
    {
        get { return (ReadUInt16(4) & 0x4000) == 0x4000; }
    }

    internal override object GetValue()
    {
        return null;
    }

    public byte ReadByteAt(ushort position)
    {
        return Data[Offset + position];
    }

    public ushort ReadUInt16At(ushort position)
    {
        return BitConverter.ToUInt16(Data, Offset + position);
    }


    public ushort ShortValue
    {
        get { return (ushort)ReadUInt16(2); }
    }
}

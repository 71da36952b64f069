/*
 * Five-byte cell reference token with code 0x44. It holds a 16-bit row at position 1, then a word
 * at position 3 whose low byte is the column and whose top bits are the row- and column-relative
 * flags. Constructors and setters cache Row and Column in fields. GetValue reads the referenced
 * cell from Table when one is set. ToBytes and ToString build their output from the cached values.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;

internal class RangeEntry : CellTokenBase
{
    private Worksheet table;
    uint row, column;
    /// <summary>
    /// Returned by GetValue when no Table is attached.
    /// </summary>
    internal object fallbackValue;

    internal RangeEntry(byte[] data, ushort offset) : base(data, offset)
    {
        Size = 5;
        row = ReadUInt16(1);
        column = ReadUInt16(3) & 0x00ff;
    }
    internal RangeEntry() : base(0x44)
    {
        Size = 5;
        Data = new byte[5];
        Data[0] = 0x44;
    }

    internal RangeEntry(CellAddress address) : base(0x44)
    {
        Size = 5;
        Data = new byte[5];
        Data[0] = 0x44;
        Row = (uint)address.Row;
        Column = (uint)address.Column;
        RowRelative = address.RowRelative;
        ColumnRelative = address.ColumnRelative;
    }

    public override uint Row
    {
        get { return row; }
        set
        {
            row = value;
            // Updates both the field and the buffer; the row is cut to 16 bits when written.
            BitConverter.GetBytes((ushort)value).CopyTo(Data, Offset + 1);
        }
    }

    public override uint Column
    {
        get { return column; }
        set
        {
            column = value;
            // Keeps the flag byte and replaces the column byte, so word 0x8002 set to column 7
            // becomes 0x8007. A column above 0xFF spills into the flags.
            BitConverter.GetBytes((ushort)((ReadUInt16(3) & 0xFF00) + value)).CopyTo(Data, Offset + 3);
        }
    }

    public override bool RowRelative
    {
        get
        {
            if ((ReadUInt16(3) & 0x8000) == 0x8000)
            {
                return true;
            }
            return false;
        }
        set { BitConverter.GetBytes((ushort)((ReadUInt16(3) & 0x7FFF) + (value == true ? 0x8000 : 0x0000))).CopyTo(Data, Offset + 3); }
    }

    public override bool ColumnRelative
    {
        get
        {
            if ((ReadUInt16(3) & 0x4000) == 0x4000)
            {
                return true;
            }
            return false;
        }
        set { BitConverter.GetBytes((ushort)((ReadUInt16(3) & 0xBFFF) + (value == true ? 0x4000 : 0x0000))).CopyTo(Data, Offset + 3); }
    }

    public Worksheet Table
    {
        get { return table; }
        set { table = value; }
    }

    internal override object GetValue()
    {
        if (table != null)
        {
            return table[(int)Row, (int)Column].Value;
        }
        return fallbackValue;
    }

    public override byte[] ToBytes()
    {
        byte[] bytes = new byte[Size];
        Buffer.BlockCopy(Data, Offset, bytes, 0, Size);
        // Rewrites row and column from the cached fields over the copied bytes and keeps the flag
        // byte. Row 4, column 2 with flags 0xC000 give bytes 04 00 and 02 C0 on a little-endian
        // host.
        BitConverter.GetBytes((ushort)Row).CopyTo(bytes, 1);
        BitConverter.GetBytes((ushort)((ReadUInt16(3) & 0xFF00) + Column)).CopyTo(bytes, 3);
        return bytes;
    }

    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        if (ColumnRelative == false)
            builder.Append(ResourceStrings.DecodeString("iMqyZ", 62428));
        builder.Append(SpreadsheetConversions.ColumnIndexToName((int)Column));
        if (RowRelative == false)
            builder.Append(ResourceStrings.DecodeString("iMqyZ", 62428));
        builder.Append((Row + 1).ToString());
        return builder.ToString();
    }
}

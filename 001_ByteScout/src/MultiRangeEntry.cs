/*
 * Seven-byte cell reference token with code 0x3A that carries an identifier, a row and a column,
 * and can also hold a Worksheet array and a cached value. The setters write Row and Column into
 * both fields and buffer. The two relative flags live only in the top bits of the word at position
 * 5. AggregateOperation treats this token as a multi-sheet reference and merges its Cells into the
 * union's parts.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Text;

internal class MultiRangeEntry : CellTokenBase
{
    private Worksheet[] cells;
    uint row, column;
    object value;

    internal MultiRangeEntry(byte[] data, ushort offset) : base(data, offset)
    {
        Size = 7;
        row = ReadUInt16(3);
        // Only the low byte of the word at position 5 is the column; the high byte holds the flag
        // bits.
        column = ReadUInt16(5) & 0x00ff;
    }
    internal MultiRangeEntry() : base(0x3A)
    {
        Size = 7;
        Data = new byte[7];
        Data[0] = 0x3A;
    }
    internal MultiRangeEntry(ushort identifier, CellAddress address) : base(0x3A)
    {
        Size = 7;
        Data = new byte[7];
        Data[0] = 0x3A;
        BitConverter.GetBytes(identifier).CopyTo(Data, 1);
        Row = (uint)address.Row;
        Column = (uint)address.Column;
        RowRelative = address.RowRelative;
        ColumnRelative = address.ColumnRelative;
    }
    public ushort Identifier
    {
        get { return (ushort)ReadUInt16(1); }
        set { BitConverter.GetBytes(value).CopyTo(Data, 1); }
    }

    public override uint Row
    {
        get { return row; }
        set
        {
            row = value;
            BitConverter.GetBytes((ushort)value).CopyTo(Data, 3 + Offset);
        }
    }

    public override uint Column
    {
        get { return column; }
        set
        {
            column = value;
            // Keeps the high byte with the flags and replaces the low byte: word 0xC003 set to
            // column 5 becomes 0xC005. A column above 0xFF would carry into the flag bits.
            BitConverter.GetBytes((ushort)((ReadUInt16(5) & 0xFF00) + value)).CopyTo(Data, 5 + Offset);
        }
    }

    public override bool RowRelative
    {
        get
        {
            if ((ReadUInt16(5) & 0x8000) == 0x8000)
            {
                return true;
            }
            return false;
        }
        // Clears bit 15 and sets it again from value, so word 0x0005 becomes 0x8005 for true;
        // ColumnRelative below does the same with bit 14.
        set { BitConverter.GetBytes((ushort)((ReadUInt16(5) & 0x7FFF) + (value == true ? 0x8000 : 0x0000))).CopyTo(Data, 5 + Offset); }
    }

    public override bool ColumnRelative
    {
        get
        {
            if ((ReadUInt16(5) & 0x4000) == 0x4000)
            {
                return true;
            }
            return false;
        }
        set { BitConverter.GetBytes((ushort)((ReadUInt16(5) & 0xBFFF) + (value == true ? 0x4000 : 0x0000))).CopyTo(Data, 5 + Offset); }
    }

    public Worksheet[] Cells
    {
        get { return cells; }
        set { cells = value; }
    }

    internal override object GetValue()
    {
        return value;
    }

    internal void SetValue(object newValue)
    {
        value = newValue;
    }

    public override string ToString()
    {
        System.Text.StringBuilder builder = new System.Text.StringBuilder();
        if (ColumnRelative == false)
            builder.Append(ResourceStrings.DecodeString("iDRpY", 62695));
        // Row is stored zero-based, so row 0 prints as 1. The resource string goes in front of
        // each part whose relative flag is false.
        builder.Append(SpreadsheetConversions.ColumnIndexToName((int)Column));
        if (RowRelative == false)
            builder.Append(ResourceStrings.DecodeString("iDRpY", 62695));
        builder.Append((Row + 1).ToString());
        return builder.ToString();
    }
}

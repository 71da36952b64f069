/*
 * Holds a range of cells as nine bytes: a kind byte, then two-byte words for the first row, last
 * row, first column and last column. Row and column numbers are cached in fields that the setters
 * and ToBytes keep in step with the bytes. The four relative flags live only in the high bits of
 * the two column words. ToString renders the range in A1 style, with $ before each non-relative
 * part.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class AreaToken : AreaTokenBase
{
  /// <summary>
  /// Stored only; neither ToBytes nor ToString reads it.
  /// </summary>
  private Worksheet sourceSheet;
  private uint rowFirst;
  private uint rowLast;
  private uint columnFirst;
  private uint columnLast;

  /// <summary>
  /// Only the low byte of each column word becomes the column, because the high byte holds the
  /// flags; a word of 49155 gives column 3 with both relative flags set.
  /// </summary>
  internal AreaToken(byte[] data, ushort offset)
    : base(data, offset)
  {
    this.Size = 9;
    this.rowFirst = this.ReadUInt16(1);
    this.rowLast = this.ReadUInt16(3);
    this.columnFirst = this.ReadUInt16(5) & byte.MaxValue;
    this.columnLast = this.ReadUInt16(7) & byte.MaxValue;
  }

  internal AreaToken()
    : base(69)
  {
    this.Size = 9;
    this.Data = new byte[Size];
    this.Data[0] = 37;
  }

  /// <summary>
  /// body supplies the bytes after the kind byte; a shorter one leaves the rest zero, and one
  /// longer than eight bytes makes Array.Copy throw.
  /// </summary>
  internal AreaToken(byte[] body)
    : base(69)
  {
    this.Size = 9;
    this.Data = new byte[Size];
    this.Data[0] = 37;
    Array.Copy(body, 0, Data, 1, body.Length);
    this.rowFirst = this.ReadUInt16(1);
    this.rowLast = this.ReadUInt16(3);
    this.columnFirst = this.ReadUInt16(5) & byte.MaxValue;
    this.columnLast = this.ReadUInt16(7) & byte.MaxValue;
  }

  /// <summary>
  /// Goes through the setters so the fields and bytes agree; the column setters and flag setters
  /// each preserve the other's bits, so their order does not matter.
  /// </summary>
  internal AreaToken(CellRange3 range)
    : base(69)
  {
    this.Size = 9;
    this.Data = new byte[Size];
    this.Data[0] = 37;
    this.RowFirst = (uint) range.FirstRow;
    this.RowLast = (uint) range.LastRow;
    this.ColumnFirst = (uint) range.FirstColumn;
    this.ColumnLast = (uint) range.LastColumn;
    this.RowFirstRelative = range.FirstRowRelative;
    this.RowLastRelative = range.LastRowRelative;
    this.ColumnFirstRelative = range.FirstColumnRelative;
    this.ColumnLastRelative = range.LastColumnRelative;
  }

  public override uint RowFirst
  {
    get
    {
      return this.rowFirst;
    }
    set
    {
      this.rowFirst = value;
      System.BitConverter.GetBytes((ushort) value).CopyTo(Data, Offset + 1);
    }
  }

  public override uint RowLast
  {
    get
    {
      return this.rowLast;
    }
    set
    {
      this.rowLast = value;
      System.BitConverter.GetBytes((ushort) value).CopyTo(Data, Offset + 3);
    }
  }

  public override uint ColumnFirst
  {
    get
    {
      return this.columnFirst;
    }
    set
    {
      this.columnFirst = value;
      // Keeps the flag byte and adds the column into the low byte; for example, a word of 32768
      // with column 5 becomes 32773.
      System.BitConverter.GetBytes((ushort) ((this.ReadUInt16(5) & 65280U) + value)).CopyTo(Data, Offset + 5);
    }
  }

  public override uint ColumnLast
  {
    get
    {
      return this.columnLast;
    }
    set
    {
      this.columnLast = value;
      System.BitConverter.GetBytes((ushort) ((this.ReadUInt16(7) & 65280U) + value)).CopyTo(Data, Offset + 7);
    }
  }

  public override bool RowFirstRelative
  {
    get
    {
      // Bit 15 (32768) of the first column word; the flags are not cached, so they always reflect
      // the current bytes.
      return ((int) this.ReadUInt16(5) & 32768) == 32768;
    }
    set
    {
      // Mask 32767 clears bit 15, which is then ORed back when value is true, leaving the column
      // and bit 14 untouched.
      System.BitConverter.GetBytes((ushort) ((int) this.ReadUInt16(5) & 32767 | (value ? 32768 : 0))).CopyTo(Data, Offset + 5);
    }
  }

  public override bool RowLastRelative
  {
    get
    {
      return ((int) this.ReadUInt16(7) & 32768) == 32768;
    }
    set
    {
      System.BitConverter.GetBytes((ushort) ((int) this.ReadUInt16(7) & 32767 | (value ? 32768 : 0))).CopyTo(Data, Offset + 7);
    }
  }

  public override bool ColumnFirstRelative
  {
    get
    {
      // Bit 14 (16384) of the same word; the setter's mask 49151 clears only that bit.
      return ((int) this.ReadUInt16(5) & 16384) == 16384;
    }
    set
    {
      System.BitConverter.GetBytes((ushort) ((int) this.ReadUInt16(5) & 49151 | (value ? 16384 : 0))).CopyTo(Data, Offset + 5);
    }
  }

  public override bool ColumnLastRelative
  {
    get
    {
      return ((int) this.ReadUInt16(7) & 16384) == 16384;
    }
    set
    {
      System.BitConverter.GetBytes((ushort) ((int) this.ReadUInt16(7) & 49151 | (value ? 16384 : 0))).CopyTo(Data, Offset + 7);
    }
  }

  public Worksheet SourceSheet
  {
    get
    {
      return this.sourceSheet;
    }
    set
    {
      this.sourceSheet = value;
    }
  }

  internal override object GetValue()
  {
    return null;
  }

  /// <summary>
  /// Copies the stored bytes, then overwrites rows and columns from the cached fields, keeping the
  /// flag bits from Data.
  /// </summary>
  public override byte[] ToBytes()
  {
    byte[] bytes = new byte[Size];
    Buffer.BlockCopy(Data, Offset, bytes, 0, Size);
    System.BitConverter.GetBytes((ushort) this.rowFirst).CopyTo(bytes, 1);
    System.BitConverter.GetBytes((ushort) this.rowLast).CopyTo(bytes, 3);
    System.BitConverter.GetBytes((ushort) ((this.ReadUInt16(5) & 65280U) + this.columnFirst)).CopyTo(bytes, 5);
    System.BitConverter.GetBytes((ushort) ((this.ReadUInt16(7) & 65280U) + this.columnLast)).CopyTo(bytes, 7);
    return bytes;
  }

  public override string ToString()
  {
    // Rows 0 to 65535 drop the row numbers and columns 0 to 255 drop the column names, so
    // full-width rows 2 to 4 with clear flags print as $3:$5.
    bool allRows = this.RowFirst == 0U && this.RowLast == ushort.MaxValue;
    bool allColumns = (int) this.ColumnFirst == 0 && (int) this.ColumnLast == byte.MaxValue;
    StringBuilder stringBuilder = new StringBuilder();
    if (!allColumns)
    {
      if (!this.ColumnFirstRelative)
        stringBuilder.Append("$");
      stringBuilder.Append(SpreadsheetConversions.ColumnIndexToName((int) this.ColumnFirst));
    }
    if (!allRows)
    {
      if (!this.RowFirstRelative)
        stringBuilder.Append("$");
      // Rows are zero-based in storage and one-based in text.
      stringBuilder.Append((this.RowFirst + 1U).ToString());
    }
    stringBuilder.Append(":");
    if (!allColumns)
    {
      if (!this.ColumnLastRelative)
        stringBuilder.Append("$");
      stringBuilder.Append(SpreadsheetConversions.ColumnIndexToName((int) this.ColumnLast));
    }
    if (!allRows)
    {
      if (!this.RowLastRelative)
        stringBuilder.Append("$");
      stringBuilder.Append((this.RowLast + 1U).ToString());
    }
    return stringBuilder.ToString();
  }
}

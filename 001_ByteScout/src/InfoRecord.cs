/*
 * Parses a record holding style bits, three single-byte settings and a length-prefixed Unicode
 * title, followed by a counted list of ColumnRange entries that the constructor builds once.
 */
using System.Collections.Generic;

internal class InfoRecord : BiffRecord
{
    private ColumnInfoRecord columnInfo;

    private List<ColumnRange> ranges;

    internal InfoRecord(byte[] buffer) : this(buffer, 0u)
    {
    }

    internal InfoRecord(byte[] buffer, uint position) : base(buffer, position)
    {
        columnInfo = new ColumnInfoRecord(buffer, (int)position);
        // Skips the title as 18 bytes plus two per character counted by the word at offset 16. A
        // 5-character title gives 28, so the range count is read at 30 and the first range starts
        // at base.End + 32.
        int num = 18 + this.ReadUInt16(16) * 2;
        int num2 = this.ReadUInt16(num + 2);
        this.ranges = new List<ColumnRange>(num2);
        num += 4;
        for (int num3 = 0; num3 < num2; num3++)
        {
            ColumnRange range = new ColumnRange(buffer, (uint)(base.End + num));
            // The next range's start advances by this range's LastRow value.
            num += range.LastRow;
            this.ranges.Add(range);
        }
    }

    /// <summary>
    /// Byte 12 holds the style bits: bit 0 for IsBold, bit 1 for IsItalic, bit 2 for IsUnderlined.
    /// </summary>
    public bool IsBold
    {
        get { return (ReadByte(12) & 1) == 1; }
    }

    public bool IsItalic
    {
        get { return (ReadByte(12) & 2) == 2; }
    }

    public bool IsUnderlined
    {
        get { return (ReadByte(12) & 4) == 4; }
    }

    public byte Weight
    {
        get { return ReadByte(13); }
    }

    public byte Spacing
    {
        get { return ReadByte(14); }
    }

    public byte Level
    {
        get { return ReadByte(15); }
    }

    public string Title
    {
        get { return StringCodec.ReadUnicodeString(data, offset + 16); }
    }
}

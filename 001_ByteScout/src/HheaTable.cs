/*
 * Reads the horizontal header's eighteen 16-bit fields (36 bytes) and writes them back in the same
 * order. Every field is written as read except the last, which ToBytes recomputes from the glyph
 * list it is given. GetMetricCount takes the last qualifying entry, so for an ascending list that
 * entry is the highest one. The result must agree with the number of long rows that
 * HorizontalMetricsTable.ToBytes writes for the same list, and that class uses identical counting
 * logic.
 */
using System.Drawing;
using System.IO;

class HheaTable : Section
{
    private Point version = Point.Empty;
    private int ascender;
    private int descender;
    private int lineGap;
    private int advanceWidthMax;
    private int minLeftSideBearing;
    private int minRightSideBearing;
    private int xMaxExtent;
    private short caretSlopeRise;
    private short caretSlopeRun;
    private int caretOffset;
    private short reserved1;
    private short reserved2;
    private short reserved3;
    private short reserved4;
    private short metricDataFormat;
    /// <summary>
    /// Count of long metric rows in the font as read; it is the cutoff that GetMetricCount uses.
    /// </summary>
    private ushort numberOfHMetrics;
    public ushort NumberOfHMetrics
    {
        get
        {
            return this.numberOfHMetrics;
        }
    }

    public int Ascender
    {
        get
        {
            return this.ascender;
        }
    }

    public int Descender
    {
        get
        {
            return this.descender;
        }
    }

    public override void Read(ByteScanner scanner, int offset, int length)
    {
        if (length < 0 || offset <= 0 || offset >= scanner.Length)
        {
            throw new FontFormatException();
        }
        scanner.Cursor = offset;
        this.version.X = scanner.ReadUInt16();
        this.version.Y = scanner.ReadUInt16();
        // Signed fields pass through short so that they are sign-extended; 0xFC18 is read as
        // -1000. ToBytes casts back to ushort and writes the same bits.
        this.ascender = (short)scanner.ReadUInt16();
        this.descender = (short)scanner.ReadUInt16();
        this.lineGap = (short)scanner.ReadUInt16();
        // advanceWidthMax is the only metric read without the short cast, so it stays in the range
        // 0..65535.
        this.advanceWidthMax = scanner.ReadUInt16();
        this.minLeftSideBearing = (short)scanner.ReadUInt16();
        this.minRightSideBearing = (short)scanner.ReadUInt16();
        this.xMaxExtent = (short)scanner.ReadUInt16();
        this.caretSlopeRise = (short)scanner.ReadUInt16();
        this.caretSlopeRun = (short)scanner.ReadUInt16();
        this.caretOffset = (short)scanner.ReadUInt16();
        this.reserved1 = (short)scanner.ReadUInt16();
        this.reserved2 = (short)scanner.ReadUInt16();
        this.reserved3 = (short)scanner.ReadUInt16();
        this.reserved4 = (short)scanner.ReadUInt16();
        this.metricDataFormat = (short)scanner.ReadUInt16();
        this.numberOfHMetrics = (ushort)scanner.ReadUInt16();
    }

    public override byte[] ToBytes(ushort[] glyphs)
    {
        MemoryStream memoryStream = new MemoryStream();
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.version.X), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.version.Y), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.ascender), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.descender), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.lineGap), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.advanceWidthMax), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.minLeftSideBearing), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.minRightSideBearing), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.xMaxExtent), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.caretSlopeRise), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.caretSlopeRun), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.caretOffset), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.reserved1), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.reserved2), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.reserved3), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.reserved4), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.metricDataFormat), 0, 2);
        // Replaces the stored count with one derived from the glyphs being written.
        ushort value = this.GetMetricCount(glyphs);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(value), 0, 2);
        memoryStream.Position = 0L;
        byte[] array = new byte[memoryStream.Length];
        memoryStream.Read(array, 0, array.Length);
        return array;
    }

    /// <summary>
    /// Scans from the end for the last glyph below numberOfHMetrics and returns that glyph plus
    /// one. With numberOfHMetrics 10 and glyphs [0,3,7,12], 12 is skipped and 7 gives 8. An empty
    /// list, or one where every glyph is at or above the limit, gives 0.
    /// </summary>
    private ushort GetMetricCount(ushort[] glyphs)
    {
        for (int i = glyphs.Length - 1; i >= 0; i--)
        {
            if (glyphs[i] < this.numberOfHMetrics)
            {
                return (ushort)(glyphs[i] + 1);
            }
        }
        return 0;
    }
}

/*
 * Parses a fixed-layout font header into fields and writes them back in the same order, so that
 * Read followed by ToBytes reproduces the 54 bytes that were read, sign bits included. Read must
 * run before the properties or ToBytes give meaningful values. ToBytes ignores its glyph argument.
 * Units per em, the index format for the offset table, a bold flag and the bounding values are
 * exposed to callers.
 */
using System.Drawing;
using System.IO;

class HeadTable : Section
{
    /// <summary>
    /// Version and revision are each kept as two 16-bit halves in X and Y rather than as one
    /// number.
    /// </summary>
    private Point version = Point.Empty;

    private Point fontRevision = Point.Empty;

    private uint checkSumAdjustment;

    private uint magicNumber;

    private ushort flags;

    private ushort unitsPerEm;

    private long created;

    private long modified;

    private int xMin;

    private int yMin;

    private int xMax;

    private int yMax;

    private ushort macStyle;

    private ushort lowestRecPpem;

    private short fontDirectionHint;

    private short indexToLocFormat;

    private short glyphDataFormat;

    public short IndexToLocFormat
    {
        get
        {
            return this.indexToLocFormat;
        }
    }

    public ushort UnitsPerEm
    {
        get
        {
            return this.unitsPerEm;
        }
    }

    public bool IsBold
    {
        get
        {
            // Bold comes from bit 0 of macStyle: the value is odd exactly when that bit is set.
            return this.macStyle % 2 != 0;
        }
    }

    public Rectangle GetBounds()
    {
        return new Rectangle(this.xMin, this.yMin, this.xMax, this.yMax);
    }

    public override void Read(ByteScanner scanner, int offset, int length)
    {
        // Throws if the offset is zero, negative or past the data, or if the length is negative;
        // beyond that check, length is not used.
        if (length < 0 || offset <= 0 || offset >= scanner.Length)
        {
            throw new FontFormatException();
        }
        scanner.Cursor = offset;
        this.version.X = scanner.ReadUInt16();
        this.version.Y = scanner.ReadUInt16();
        this.fontRevision.X = scanner.ReadUInt16();
        this.fontRevision.Y = scanner.ReadUInt16();
        this.checkSumAdjustment = (uint)scanner.ReadUInt32();
        this.magicNumber = (uint)scanner.ReadUInt32();
        // Rejects the header unless this field equals the fixed constant below, before any later
        // field is read.
        if (this.magicNumber != 1594834165u)
        {
            throw new FontFormatException();
        }
        this.flags = (ushort)scanner.ReadUInt16();
        this.unitsPerEm = (ushort)scanner.ReadUInt16();
        this.created = scanner.ReadUInt64();
        this.modified = scanner.ReadUInt64();
        // Casting through short sign-extends these coordinates, so 0xFFF6 becomes -10. ToBytes
        // casts back to ushort and writes the same bits.
        this.xMin = (short)scanner.ReadUInt16();
        this.yMin = (short)scanner.ReadUInt16();
        this.xMax = (short)scanner.ReadUInt16();
        this.yMax = (short)scanner.ReadUInt16();
        this.macStyle = (ushort)scanner.ReadUInt16();
        this.lowestRecPpem = (ushort)scanner.ReadUInt16();
        this.fontDirectionHint = (short)scanner.ReadUInt16();
        this.indexToLocFormat = (short)scanner.ReadUInt16();
        this.glyphDataFormat = (short)scanner.ReadUInt16();
    }

    /// <summary>
    /// Fifteen 16-bit, two 32-bit and two 64-bit fields give 30+8+16 = 54 bytes. checkSumAdjustment
    /// is written back as it was read.
    /// </summary>
    public override byte[] ToBytes(ushort[] glyphs)
    {
        MemoryStream memoryStream = new MemoryStream();
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.version.X), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.version.Y), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.fontRevision.X), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.fontRevision.Y), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt32Bytes(this.checkSumAdjustment), 0, 4);
        memoryStream.Write(ByteConverter.ToUInt32Bytes(this.magicNumber), 0, 4);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(this.flags), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(this.unitsPerEm), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt64Bytes((ulong)this.created), 0, 8);
        memoryStream.Write(ByteConverter.ToUInt64Bytes((ulong)this.modified), 0, 8);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.xMin), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.yMin), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.xMax), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.yMax), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(this.macStyle), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(this.lowestRecPpem), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.fontDirectionHint), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.indexToLocFormat), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.glyphDataFormat), 0, 2);
        // Rewinding is needed before copying out; without it Read would return nothing and the
        // array would stay zero-filled.
        memoryStream.Position = 0L;
        byte[] array = new byte[memoryStream.Length];
        memoryStream.Read(array, 0, array.Length);
        return array;
    }
}

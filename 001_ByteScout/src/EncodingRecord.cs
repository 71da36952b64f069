/// <summary>
/// Reads one 8-byte platform/encoding/offset entry, parses the subtable it points to by format, and
/// forwards glyph lookups to it, answering 0 when the subtable lies outside the data.
/// </summary>
class EncodingRecord
{
    public ushort PlatformId
    {
        get
        {
            return this.platformId;
        }
    }

    public ushort EncodingId
    {
        get
        {
            return this.encodingId;
        }
    }

    public void ReadSubtable(ByteScanner scanner, long tableOffset)
    {
        this.platformId = (ushort)scanner.ReadUInt16();
        this.encodingId = (ushort)scanner.ReadUInt16();
        this.subtableOffset = (uint)scanner.ReadUInt32();
        int position = scanner.Cursor;
        // The stored offset counts from the start of the map, so a map at 100 with offset 12 gives
        // 112. At least two bytes must remain there for the format field.
        long subtableStart = tableOffset + (long)((ulong)this.subtableOffset);
        if (subtableStart < 0L || subtableStart + 2L > scanner.Length)
        {
            this.subtable = null;
            return;
        }
        scanner.Cursor = (int)subtableStart;
        this.subtable = new CmapSubtableHeader();
        int format = (ushort)scanner.ReadUInt16();
        // Steps back over the format value just read, so that the chosen subtable's ReadHeader
        // starts at the format field. Unknown formats keep the plain header object created above.
        scanner.Cursor -= 2;
        switch (format)
        {
            case 0:
                this.subtable = new ByteEncodingSubtable();
                break;
            case 4:
                this.subtable = new SegmentMappingSubtable();
                break;
            default:
                if (format == 6)
                {
                    this.subtable = new TrimmedArraySubtable();
                }
                break;
        }
        if (this.subtable != null)
        {
            this.subtable.ReadHeader(scanner);
        }
        // Returns to the byte just after this entry so that the caller reads the next record in
        // sequence.
        scanner.Cursor = position;
    }

    public ushort GetGlyphIndex(ushort code)
    {
        if (this.subtable == null)
        {
            return 0;
        }
        return this.subtable.LookupGlyph(code);
    }

    private ushort platformId;

    private ushort encodingId;

    private uint subtableOffset;

    private CmapSubtableHeader subtable;
}

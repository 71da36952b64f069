/*
 * Holds the encoding records of a character map and answers character lookups through them. Read
 * parses a record count and then that many records; each record jumps to its own subtable and
 * comes back. GetGlyphIndex tries preferred records before falling back to every record in list
 * order. BuildTable ignores the records that were read and builds a new single-record map from the
 * font's character list.
 */
using System.Collections.Generic;
using System.IO;

class CmapTable : Section
{
    private readonly List<EncodingRecord> records = new List<EncodingRecord>();
    private ushort version;
    private ushort tableCount;
    /// <summary>
    /// Linear search that returns the first record whose platform and encoding both match, or null
    /// if none does; with duplicate pairs the earlier record wins.
    /// </summary>
    public EncodingRecord FindEncodingRecord(ushort platformId, ushort encodingId)
    {
        for (int i = 0; i < this.records.Count; i++)
        {
            ushort recordPlatform = this.records[i].PlatformId;
            ushort platform = platformId;
            if (recordPlatform == platform)
            {
                ushort recordEncoding = this.records[i].EncodingId;
                ushort encoding = encodingId;
                if (recordEncoding == encoding)
                {
                    return this.records[i];
                }
            }
        }
        return null;
    }

    public override void Read(ByteScanner scanner, int offset, int length)
    {
        if (length < 0 || offset <= 0 || offset >= scanner.Length)
        {
            throw new FontFormatException();
        }
        scanner.Cursor = offset;
        this.version = (ushort)scanner.ReadUInt16();
        this.tableCount = (ushort)scanner.ReadUInt16();
        // Records sit back to back, so this loop relies on ReadSubtable putting the cursor back
        // after it visits a subtable.
        for (int k = 0; k < tableCount; k++)
        {
            EncodingRecord record = new EncodingRecord();
            record.ReadSubtable(scanner, offset);
            this.records.Add(record);
        }
    }

    public override byte[] ToBytes(ushort[] glyphs)
    {
        return new byte[0];
    }

    public byte[] BuildTable(FontFile font)
    {
        MemoryStream memoryStream = new MemoryStream();
        byte[] array = SegmentMappingSubtable.Build(font);
        // Writes version 0, one record, platform 3 and encoding 1, then offset 12, which is
        // exactly the size of these five fields, so the subtable follows at once.
        memoryStream.Write(ByteConverter.ToUInt16Bytes(0), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(1), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(3), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(1), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt32Bytes(12u), 0, 4);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(4), 0, 2);
        // The length written here is the body length plus the 6 header bytes.
        memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)(array.Length + 6)), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(0), 0, 2);
        memoryStream.Write(array, 0, array.Length);
        byte[] array2 = new byte[memoryStream.Length];
        memoryStream.Position = 0L;
        memoryStream.Read(array2, 0, array2.Length);
        return array2;
    }

    public ushort GetGlyphIndex(char c)
    {
        // Control characters below 32 go to the platform 1 / encoding 0 record first, and its
        // answer is returned as is, even when it is 0.
        if (c < 32)
        {
            EncodingRecord macRecord = this.FindEncodingRecord(1, 0);
            if (macRecord != null)
            {
                return macRecord.GetGlyphIndex(c);
            }
        }
        EncodingRecord windowsRecord = this.FindEncodingRecord(3, 1);
        if (windowsRecord != null)
        {
            ushort result;
            if ((result = windowsRecord.GetGlyphIndex(c)) != 0)
            {
                return result;
            }
        }
        for (int j = 0; j < this.records.Count; j++)
        {
            ushort result;
            if ((result = this.records[j].GetGlyphIndex(c)) != 0)
            {
                return result;
            }
        }
        // As a last resort the code is shifted up by 61440 and looked up again, so 'A' (65) is
        // retried as 61505. Only codes up to 4095 qualify, and a shifted code never qualifies
        // again, so the recursion goes at most one level deep.
        if (c < 61440 && 61440 + c <= 65535)
        {
            return this.GetGlyphIndex((char)(61440 + c));
        }
        return 0;
    }
}

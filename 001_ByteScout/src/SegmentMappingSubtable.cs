/*
 * Reads and builds segment-based character maps, where each segment covers a code run [start, end]
 * and maps it either by adding a delta or through a shared glyph id array. Build groups a font's
 * sorted characters into runs whose glyph ids differ from their codes by one constant. It emits
 * everything that follows the fields CmapTable.BuildTable writes in front of it. ReadHeader loads
 * the same arrays from data, and LookupGlyph uses the first segment whose end reaches the code.
 */
using System;
using System.Collections.Generic;
using System.IO;

class SegmentMappingSubtable : CmapSubtableHeader
{
    private ushort segCountX2;
    private ushort searchRange;
    private ushort entrySelector;
    private ushort rangeShift;
    private ushort reservedPad;
    private List<ushort> endCodes = new List<ushort>();
    private List<ushort> startCodes = new List<ushort>();
    private List<ushort> idDeltas = new List<ushort>();
    private List<ushort> idRangeOffsets = new List<ushort>();
    private List<ushort> glyphIdArray = new List<ushort>();
    public static byte[] Build(FontFile font)
    {
        List<char> chars = font.CharacterList;
        chars.Sort();

        List<ushort> ends = new List<ushort>();
        List<ushort> starts = new List<ushort>();
        List<ushort> deltas = new List<ushort>();
        List<ushort> rangeOffsets = new List<ushort>();
        int start = 0;
        while (start < chars.Count)
        {
            // Delta is glyph minus code plus 65536, truncated to 16 bits, so adding it to a code
            // modulo 65536 gives the glyph. 'A' (65) on glyph 3 gives 65474; 'B' on glyph 4 gives
            // the same delta, so both share one segment.
            ushort delta = (ushort)(font.GetGlyphIndex(chars[start]) - chars[start] + 65536);
            starts.Add(chars[start]);
            deltas.Add(delta);
            rangeOffsets.Add(0);
            int i;
            for (i = start; i < chars.Count; i++)
            {
                if (i == chars.Count - 1 || chars[i] + 1 != chars[i + 1] || delta != font.GetGlyphIndex(chars[i + 1]) - chars[i + 1] + 65536)
                {
                    break;
                }
            }
            start = i;
            ends.Add(chars[start]);
            start++;
        }
        // Closing segment 65535..65535 with delta 1, which maps 65535 to glyph 0 modulo 65536. It
        // also guarantees at least one segment.
        ends.Add(65535);
        starts.Add(65535);
        deltas.Add(1);
        rangeOffsets.Add(0);
        ushort segmentsX2 = (ushort)(ends.Count * 2);
        ushort selector = 0;
        // For 3 segments, ComputeSearchParameters returns 2 with selector 1, giving searchRange 4,
        // entrySelector 1 and rangeShift 6-4 = 2.
        ushort power = ComputeSearchParameters((ushort)(segmentsX2 / 2), ref selector);
        ushort range = (ushort)(2 * power);
        ushort entry = selector;
        ushort shift = (ushort)(segmentsX2 - range);
        MemoryStream memoryStream = new MemoryStream();
        memoryStream.Write(ByteConverter.ToUInt16Bytes(segmentsX2), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(range), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(entry), 0, 2);
        memoryStream.Write(ByteConverter.ToUInt16Bytes(shift), 0, 2);
        for (int i = 0; i < ends.Count; i++)
        {
            memoryStream.Write(ByteConverter.ToUInt16Bytes(ends[i]), 0, 2);
        }
        // Reserved zero between the end and start arrays. Every range offset is 0, so no glyph id
        // array follows.
        memoryStream.Write(ByteConverter.ToUInt16Bytes(0), 0, 2);
        for (int i = 0; i < starts.Count; i++)
        {
            memoryStream.Write(ByteConverter.ToUInt16Bytes(starts[i]), 0, 2);
        }
        for (int i = 0; i < deltas.Count; i++)
        {
            memoryStream.Write(ByteConverter.ToUInt16Bytes(deltas[i]), 0, 2);
        }
        for (int i = 0; i < rangeOffsets.Count; i++)
        {
            memoryStream.Write(ByteConverter.ToUInt16Bytes(rangeOffsets[i]), 0, 2);
        }
        byte[] array = new byte[memoryStream.Length];
        memoryStream.Position = 0L;
        memoryStream.Read(array, 0, array.Length);
        return array;
    }

    public override void ReadHeader(ByteScanner scanner)
    {
        base.ReadHeader(scanner);
        this.segCountX2 = (ushort)scanner.ReadUInt16();
        this.searchRange = (ushort)scanner.ReadUInt16();
        this.entrySelector = (ushort)scanner.ReadUInt16();
        this.rangeShift = (ushort)scanner.ReadUInt16();
        int segCount = this.segCountX2 / 2;
        for (int i = 0; i < segCount; i++)
        {
            this.endCodes.Add((ushort)scanner.ReadUInt16());
        }
        this.reservedPad = (ushort)scanner.ReadUInt16();
        for (int i = 0; i < segCount; i++)
        {
            this.startCodes.Add((ushort)scanner.ReadUInt16());
        }
        for (int i = 0; i < segCount; i++)
        {
            this.idDeltas.Add((ushort)scanner.ReadUInt16());
        }
        for (int i = 0; i < segCount; i++)
        {
            this.idRangeOffsets.Add((ushort)scanner.ReadUInt16());
        }
        // The glyph id array holds one entry per code of each segment with a nonzero range offset,
        // excluding the last segment; segments with a zero offset use the delta instead.
        int glyphCount = 0;
        for (int i = 0; i < segCount - 1; i++)
        {
            if (this.idRangeOffsets[i] != 0)
            {
                glyphCount += this.endCodes[i] - this.startCodes[i] + 1;
            }
        }
        for (int i = 0; i < glyphCount; i++)
        {
            this.glyphIdArray.Add((ushort)scanner.ReadUInt16());
        }
    }

    public override ushort LookupGlyph(ushort code)
    {
        if (code == 65535)
        {
            return 0;
        }
        int segCount = this.segCountX2 / 2;
        ushort result;
        try
        {
            ushort segment = this.FindSegment(code);
            ushort startCode = this.startCodes[segment];
            ushort character = code;
            if (startCode <= character)
            {
                ushort glyph;
                if (this.idRangeOffsets[segment] == 0)
                {
                    glyph = (ushort)(code + this.idDeltas[segment]);
                }
                else
                {
                    // The offset counts bytes from this segment's own range-offset entry;
                    // subtracting the bytes left in that array, (segCount - segment)*2, makes it
                    // relative to the glyph id array. With 3 segments, segment 1, offset 4 and
                    // code start+1: 4+2 = 6, minus 4, halved gives index 1.
                    int rangeOffset = this.idRangeOffsets[segment] + (code - this.startCodes[segment]) * 2;
                    int remaining = (segCount - segment) * 2;
                    int index = (rangeOffset - remaining) / 2;
                    glyph = (ushort)(this.glyphIdArray[index] + this.idDeltas[segment]);
                }
                result = glyph;
            }
            else
            {
                result = 0;
            }
        }
        catch
        {
            result = 0;
        }
        return result;
    }

    /// <summary>
    /// Returns the largest power of two not above count and sets selector to its exponent, so count
    /// 5 gives 4 and 2. Build always passes at least 1 because of the closing segment.
    /// </summary>
    private static ushort ComputeSearchParameters(ushort count, ref ushort selector)
    {
        ushort power = 1;
        ushort exponent = 0;
        while (power <= count)
        {
            power = (ushort)(power * 2);
            exponent++;
        }
        selector = (ushort)(exponent - 1);
        return (ushort)(power / 2);
    }

    /// <summary>
    /// Linear scan for the first end code at or above the code; it relies on end codes being
    /// ascending and throws if none qualifies.
    /// </summary>
    private ushort FindSegment(ushort code)
    {
        int segCount = this.segCountX2 / 2;
        for (ushort segment = 0; segment < segCount; segment += 1)
        {
            if (this.endCodes[segment] >= code)
            {
                return segment;
            }
        }
        throw new Exception();
    }
}

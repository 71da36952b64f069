using System;
using System.Collections.Generic;

/// <summary>
/// JBIG2 decoder (ITU T.88) for the embedded streams of PDF files: the segments follow one another,
/// each header before its data. AddGlobals reads the segments of a /JBIG2Globals stream (symbol
/// dictionaries shared by several images), AddData the segments of the image itself, and
/// GetPageData gives a decoded page, one bit a pixel, rows padded to whole bytes, 1 meaning black
/// (inverted on request: PDF images take 0 for black).
/// Decoded: page information, end of stripe/page/file, generic regions (arithmetic with templates
/// 0-3 and typical prediction, or MMR), symbol dictionaries and text regions with arithmetic coding.
/// Huffman coded dictionaries and text regions, refinement and aggregation, pattern dictionaries
/// and halftone regions throw Jbig2Exception; tables, profiles and extensions are skipped.
/// </summary>
internal class Jbig2Decoder
{
    // SLTP contexts of typical prediction for templates 0-3 (T.88 6.2.5.7)
    private static readonly int[] TypicalPredictionContexts = new int[] { 0x9B25, 0x0795, 0x00E5, 0x0195 };

    // default adaptive template pixels of generic regions (T.88 7.4.6.3)
    private static readonly int[] DefaultAdaptivePixels = new int[] { 3, -1, -3, -1, 2, -2, -2, -2 };

    /// <summary>
    /// Segments kept by number for later references: symbol dictionaries and intermediate regions.
    /// A later segment with the same number replaces the earlier one.
    /// </summary>
    private Dictionary<uint, Segment5> results;
    private List<MonoBitmap> pages;
    /// <summary>
    /// Null before the first page information and after each end of page.
    /// </summary>
    private MonoBitmap page;
    /// <summary>
    /// Set for height 0xFFFFFFFF: the page starts with no rows and grows with stripes and regions.
    /// </summary>
    private bool pageHeightUnknown;
    private bool pageDefaultPixel;
    private int pageCombination;
    /// <summary>
    /// When set, each region's own combination operator replaces the page default.
    /// </summary>
    private bool pageCombinationOverride;

    public Jbig2Decoder()
    {
        results = new Dictionary<uint, Segment5>();
        pages = new List<MonoBitmap>();
    }

    public void AddGlobals(byte[] data)
    {
        // Globals are optional; null is skipped.
        if (data != null)
        {
            ReadSegments(data);
        }
    }

    public void AddData(byte[] data)
    {
        // Unlike AddGlobals, null is not skipped.
        ReadSegments(data);
    }

    public byte[] GetPageData(int index, bool invert)
    {
        // Pages are numbered from 0 in the order they ended; a page still being built is not
        // counted.
        if (index < 0 || index >= pages.Count)
        {
            throw new Jbig2Exception("no page " + index);
        }
        MonoBitmap bitmap = pages[index];
        // A copy, so inverting never changes the stored page.
        byte[] result = new byte[bitmap.GetByteCount()];
        // A page of unknown height that never grew has no rows and gives an empty array.
        if (result.Length > 0)
        {
            Array.Copy(bitmap.GetData(), result, result.Length);
        }
        if (invert)
        {
            for (int i = 0; i < result.Length; i++)
            {
                // Padding bits at row ends are flipped too.
                result[i] ^= 0xFF;
            }
        }
        return result;
    }

    // Segment headers (T.88 7.2)

    private void ReadSegments(byte[] data)
    {
        // Reads past the end of the data surface as IndexOutOfRangeException and are reported as a
        // damaged segment.
        try
        {
            ReadSegmentList(data);
        }
        catch (IndexOutOfRangeException)
        {
            throw new Jbig2Exception("damaged segment");
        }
        catch (CcittFaxException)
        {
            throw new Jbig2Exception("damaged MMR data");
        }
    }

    private void ReadSegmentList(byte[] data)
    {
        int position = 0;
        // 11 bytes is the shortest header: number 4, flags 1, referred count 1, page association
        // 1, length 4. A shorter tail is ignored.
        while (position + 11 <= data.Length)
        {
            uint number = ReadUInt32(data, position);
            int flags = data[position + 4];
            position += 5;
            int type = flags & 0x3F;
            bool longPageAssociation = (flags & 0x40) != 0;
            // The top three bits give the referred segment count; 7 selects the long form.
            int referredCount = data[position] >> 5;
            if (referredCount == 7)
            {
                // Long form: a 29-bit count in four bytes, then count + 1 retention bits rounded
                // up to bytes. For example, count 9 takes 4 + 17 / 8 = 6 bytes.
                referredCount = (int)(ReadUInt32(data, position) & 0x1FFFFFFF);
                position += 4 + (referredCount + 8) / 8;
            }
            else
            {
                position++;
            }
            // Referred numbers take 1, 2 or 4 bytes, chosen by this segment's own number: segment
            // 300 refers with 2 bytes.
            int referredSize = number <= 256 ? 1 : (number <= 65536 ? 2 : 4);
            uint[] referred = new uint[referredCount];
            for (int i = 0; i < referredCount; i++)
            {
                referred[i] = referredSize == 1 ? data[position] : (referredSize == 2 ? (uint)(data[position] << 8 | data[position + 1]) : ReadUInt32(data, position));
                position += referredSize;
            }
            // The page association is skipped: regions always go to the page being built.
            position += longPageAssociation ? 4 : 1;
            uint length = ReadUInt32(data, position);
            position += 4;
            if (length == 0xFFFFFFFF)
            {
                // only an immediate generic region may leave its length open
                if (type != 38 && type != 39)
                {
                    throw new Jbig2Exception("segment of unknown length");
                }
                // The returned position is already past the end marker and row count, so such a
                // segment never ends the list.
                position = ReadGenericRegionOfUnknownLength(number, data, position);
                continue;
            }
            // int + uint is computed as long, so a huge length cannot wrap round here.
            if (position + length > data.Length)
            {
                throw new Jbig2Exception("segment data past the end");
            }
            // True only after an end of file segment; bytes after it are never read.
            bool end = ReadSegment(number, type, referred, data, position, (int)length);
            position += (int)length;
            if (end)
            {
                break;
            }
        }
    }

    private bool ReadSegment(uint number, int type, uint[] referred, byte[] data, int start, int length)
    {
        switch (type)
        {
            // Kept for the text regions and later dictionaries that refer to it.
            case 0:
                results[number] = ReadSymbolDictionary(number, referred, data, start, length);
                break;
            // Type 4 is an intermediate text region kept by number; types 6 and 7 are placed on
            // the page.
            case 4:
            case 6:
            case 7:
                {
                    RegionInfo region = ReadRegionInfo(data, start);
                    // 17 bytes of region information come before the region's own header.
                    MonoBitmap bitmap = ReadTextRegion(number, region, referred, data, start + 17, length - 17);
                    if (type == 4)
                    {
                        results[number] = bitmap;
                    }
                    else
                    {
                        PlaceRegion(bitmap, region);
                    }
                }
                break;
            // Type 36 is kept by number; types 38 and 39 are placed on the page.
            case 36:
            case 38:
            case 39:
                {
                    RegionInfo region = ReadRegionInfo(data, start);
                    MonoBitmap bitmap = ReadGenericRegion(number, region, data, start + 17, length - 17);
                    if (type == 36)
                    {
                        results[number] = bitmap;
                    }
                    else
                    {
                        PlaceRegion(bitmap, region);
                    }
                }
                break;
            case 48:
                ReadPageInformation(data, start);
                break;
            case 49:
                EndPage();
                break;
            case 50:
                EndStripe((int)ReadUInt32(data, start));
                break;
            case 51:
                EndPage();
                return true;
            // Profiles, tables and extensions are skipped.
            case 52:
            case 53:
            case 62:
                break;
            default:
                throw new Jbig2Exception("segment type " + type + " is not supported");
        }
        return false;
    }

    // Pages (T.88 7.4.8 - 7.4.10)

    private void ReadPageInformation(byte[] data, int start)
    {
        // New page information also ends a page that had no end of page segment.
        EndPage();
        int width = (int)ReadUInt32(data, start);
        uint height = ReadUInt32(data, start + 4);
        // Bytes 8-15 hold the resolution and are not read.
        int flags = data[start + 16];
        // Bit 2 is the default pixel, bits 3-4 the default combination operator, and bit 6 allows
        // regions to override it.
        pageDefaultPixel = (flags & 4) != 0;
        pageCombination = (flags >> 3) & 3;
        pageCombinationOverride = (flags & 0x40) != 0;
        pageHeightUnknown = height == 0xFFFFFFFF;
        page = new MonoBitmap(0u, width, pageHeightUnknown ? 0 : (int)height);
        if (pageDefaultPixel)
        {
            page.Fill();
        }
        else
        {
            page.Clear();
        }
    }

    private void EndStripe(int lastRow)
    {
        // Rows 0..lastRow must exist, e.g. lastRow 99 needs 100 rows; the page never shrinks.
        if (page != null && pageHeightUnknown && lastRow + 1 > page.Height)
        {
            GrowPage(lastRow + 1);
        }
    }

    private void EndPage()
    {
        // Does nothing without a page, so repeated ends add the page only once.
        if (page != null)
        {
            pages.Add(page);
            page = null;
        }
    }

    private void GrowPage(int height)
    {
        if (page.Height == 0)
        {
            // a bitmap of no rows holds no data to grow: start again at the new height
            page = new MonoBitmap(0u, page.Width, height);
            if (pageDefaultPixel)
            {
                page.Fill();
            }
            else
            {
                page.Clear();
            }
            return;
        }
        // New rows take the page's default pixel.
        page.GrowHeight(height, pageDefaultPixel ? 1u : 0u);
    }

    private void PlaceRegion(MonoBitmap bitmap, RegionInfo region)
    {
        if (page == null)
        {
            throw new Jbig2Exception("region before page information");
        }
        // Only pages of unknown height grow to fit a region.
        if (pageHeightUnknown && region.Y + bitmap.Height > page.Height)
        {
            GrowPage(region.Y + bitmap.Height);
        }
        int combination = pageCombinationOverride ? region.Combination : pageCombination;
        page.Blit(bitmap, region.X, region.Y, (uint)combination);
    }

    // Region segment information field (T.88 7.4.1)

    private struct RegionInfo
    {
        public int Width;
        public int Height;
        public int X;
        public int Y;
        public int Combination;
    }

    private static RegionInfo ReadRegionInfo(byte[] data, int start)
    {
        RegionInfo region = new RegionInfo();
        region.Width = (int)ReadUInt32(data, start);
        region.Height = (int)ReadUInt32(data, start + 4);
        region.X = (int)ReadUInt32(data, start + 8);
        region.Y = (int)ReadUInt32(data, start + 12);
        // The low three bits of the flags byte are the combination operator.
        region.Combination = data[start + 16] & 7;
        return region;
    }

    // Generic regions (T.88 7.4.6, 6.2)

    private MonoBitmap ReadGenericRegion(uint number, RegionInfo region, byte[] data, int start, int length)
    {
        // Bit 0 selects MMR, bits 1-2 the template, bit 3 typical prediction.
        int flags = data[start];
        bool mmr = (flags & 1) != 0;
        int template = (flags >> 1) & 3;
        bool typicalPrediction = (flags & 8) != 0;
        int position = start + 1;
        int[] adaptive = new int[8];
        if (!mmr)
        {
            // Template 0 has four adaptive pixels (8 bytes), the others one (2 bytes); MMR has
            // none.
            int count = template == 0 ? 8 : 2;
            for (int i = 0; i < count; i++)
            {
                // Signed, because adaptive pixels lie left of or above the current pixel.
                adaptive[i] = (sbyte)data[position + i];
            }
            position += count;
        }
        int dataLength = start + length - position;
        if (mmr)
        {
            return DecodeMmr(number, region.Width, region.Height, data, position, dataLength);
        }
        ArithmeticDecoder decoder = new ArithmeticDecoder();
        decoder.Load(data, position, dataLength);
        decoder.Start();
        // A fresh table for each region; 2^16 entries hold the 16-bit contexts of template 0.
        ContextTable contexts = new ContextTable(1 << 16);
        return DecodeGeneric(number, region.Width, region.Height, template, typicalPrediction, adaptive, decoder, contexts);
    }

    // An immediate generic region whose length the header leaves open ends with 0x00 0x00 (MMR) or
    // 0xFF 0xAC (arithmetic coding), followed by its number of rows (T.88 7.2.7).
    private int ReadGenericRegionOfUnknownLength(uint number, byte[] data, int start)
    {
        // start + 17 is the flags byte after the region information.
        bool mmr = (data[start + 17] & 1) != 0;
        int end = start + 18;
        // Stops only while six bytes, marker plus row count, are still in reach.
        while (end + 5 < data.Length && !(mmr ? data[end] == 0 && data[end + 1] == 0 : data[end] == 0xFF && data[end + 1] == 0xAC))
        {
            end++;
        }
        if (end + 5 >= data.Length)
        {
            throw new Jbig2Exception("end of generic region not found");
        }
        RegionInfo region = ReadRegionInfo(data, start);
        // The row count after the marker replaces the height given in the region information.
        region.Height = (int)ReadUInt32(data, end + 2);
        // For MMR the 0x00 0x00 pair stays with the coded data; for arithmetic coding the marker
        // is cut off.
        int dataEnd = mmr ? end + 2 : end;
        MonoBitmap bitmap = ReadGenericRegion(number, region, data, start + 17, dataEnd - start - 17);
        PlaceRegion(bitmap, region);
        // The next segment starts after the marker (2 bytes) and the row count (4 bytes).
        return end + 6;
    }

    private static MonoBitmap DecodeMmr(uint number, int width, int height, byte[] data, int start, int length)
    {
        byte[] encoded = new byte[length];
        Array.Copy(data, start, encoded, 0, length);
        // Group 4 rows, 1 meaning black, as MMR coded JBIG2 bitmaps are
        byte[] rows = CcittFaxDecoder.Decode(encoded, -1, width, height, false);
        MonoBitmap bitmap = new MonoBitmap(number, width, height);
        bitmap.Clear();
        // Extra row bytes are dropped; a short result leaves the remaining rows cleared.
        Array.Copy(rows, bitmap.GetData(), Math.Min(rows.Length, bitmap.GetByteCount()));
        return bitmap;
    }

    private static MonoBitmap DecodeGeneric(uint number, int width, int height, int template, bool typicalPrediction, int[] adaptive, ArithmeticDecoder decoder, ContextTable contexts)
    {
        MonoBitmap bitmap = new MonoBitmap(number, width, height);
        bitmap.Clear();
        bool typicalRow = false;
        for (int y = 0; y < height; y++)
        {
            if (typicalPrediction)
            {
                // The decoded bit toggles the typical state instead of giving it, so it carries
                // from row to row.
                if (decoder.Decode((uint)TypicalPredictionContexts[template], contexts) != 0)
                {
                    typicalRow = !typicalRow;
                }
                if (typicalRow)
                {
                    // the row repeats the one above (the row above the first is white)
                    if (y > 0)
                    {
                        bitmap.CopyRow(y, y - 1);
                    }
                    continue;
                }
            }
            for (int x = 0; x < width; x++)
            {
                int context = GenericContext(bitmap, x, y, template, adaptive);
                if (decoder.Decode((uint)context, contexts) != 0)
                {
                    bitmap.SetPixel(x, y);
                }
            }
        }
        return bitmap;
    }

    // the context of a pixel from the pixels decoded before it (T.88 6.2.5.3, Figures 3-6)
    private static int GenericContext(MonoBitmap b, int x, int y, int template, int[] at)
    {
        // Contexts take 16, 13, 10 and 10 bits for templates 0-3, all within the 2^16 table.
        switch (template)
        {
            case 0:
                return b.GetPixel(x - 1, y) | b.GetPixel(x - 2, y) << 1 | b.GetPixel(x - 3, y) << 2 | b.GetPixel(x - 4, y) << 3
                    | b.GetPixel(x + at[0], y + at[1]) << 4
                    | b.GetPixel(x + 2, y - 1) << 5 | b.GetPixel(x + 1, y - 1) << 6 | b.GetPixel(x, y - 1) << 7
                    | b.GetPixel(x - 1, y - 1) << 8 | b.GetPixel(x - 2, y - 1) << 9
                    | b.GetPixel(x + at[2], y + at[3]) << 10 | b.GetPixel(x + at[4], y + at[5]) << 11
                    | b.GetPixel(x + 1, y - 2) << 12 | b.GetPixel(x, y - 2) << 13 | b.GetPixel(x - 1, y - 2) << 14
                    | b.GetPixel(x + at[6], y + at[7]) << 15;
            case 1:
                return b.GetPixel(x - 1, y) | b.GetPixel(x - 2, y) << 1 | b.GetPixel(x - 3, y) << 2
                    | b.GetPixel(x + at[0], y + at[1]) << 3
                    | b.GetPixel(x + 2, y - 1) << 4 | b.GetPixel(x + 1, y - 1) << 5 | b.GetPixel(x, y - 1) << 6
                    | b.GetPixel(x - 1, y - 1) << 7 | b.GetPixel(x - 2, y - 1) << 8
                    | b.GetPixel(x + 2, y - 2) << 9 | b.GetPixel(x + 1, y - 2) << 10 | b.GetPixel(x, y - 2) << 11
                    | b.GetPixel(x - 1, y - 2) << 12;
            case 2:
                return b.GetPixel(x - 1, y) | b.GetPixel(x - 2, y) << 1
                    | b.GetPixel(x + at[0], y + at[1]) << 2
                    | b.GetPixel(x + 1, y - 1) << 3 | b.GetPixel(x, y - 1) << 4 | b.GetPixel(x - 1, y - 1) << 5
                    | b.GetPixel(x - 2, y - 1) << 6
                    | b.GetPixel(x + 1, y - 2) << 7 | b.GetPixel(x, y - 2) << 8 | b.GetPixel(x - 1, y - 2) << 9;
            default:
                return b.GetPixel(x - 1, y) | b.GetPixel(x - 2, y) << 1 | b.GetPixel(x - 3, y) << 2 | b.GetPixel(x - 4, y) << 3
                    | b.GetPixel(x + at[0], y + at[1]) << 4
                    | b.GetPixel(x + 1, y - 1) << 5 | b.GetPixel(x, y - 1) << 6 | b.GetPixel(x - 1, y - 1) << 7
                    | b.GetPixel(x - 2, y - 1) << 8 | b.GetPixel(x - 3, y - 1) << 9;
        }
    }

    // Symbol dictionaries (T.88 7.4.3, 6.5)

    private SymbolDictionary ReadSymbolDictionary(uint number, uint[] referred, byte[] data, int start, int length)
    {
        // Bit 0 Huffman, bit 1 refinement/aggregation, bit 8 context used, bit 9 context retained,
        // bits 10-11 template.
        int flags = data[start] << 8 | data[start + 1];
        bool huffman = (flags & 1) != 0;
        bool refineAggregate = (flags & 2) != 0;
        bool contextUsed = (flags & 0x100) != 0;
        bool contextRetained = (flags & 0x200) != 0;
        int template = (flags >> 10) & 3;
        if (huffman || refineAggregate)
        {
            throw new Jbig2Exception("Huffman coded or refined symbol dictionaries are not supported");
        }
        int position = start + 2;
        int[] adaptive = new int[8];
        int count = template == 0 ? 8 : 2;
        for (int i = 0; i < count; i++)
        {
            adaptive[i] = (sbyte)data[position + i];
        }
        position += count;
        // 4-byte exported and new symbol counts.
        int exportedCount = (int)ReadUInt32(data, position);
        int newCount = (int)ReadUInt32(data, position + 4);
        position += 8;

        List<MonoBitmap> inputs = new List<MonoBitmap>();
        SymbolDictionary lastInput = null;
        // Inputs are the symbols of all referred dictionaries in reference order; other referred
        // segments are passed over.
        foreach (uint segment in referred)
        {
            Segment5 result;
            if (results.TryGetValue(segment, out result) && result.Kind == SegmentKind.SymbolDictionary)
            {
                lastInput = (SymbolDictionary)result;
                for (uint i = 0; i < lastInput.Count; i++)
                {
                    inputs.Add(lastInput.GetSymbol(i));
                }
            }
        }

        ArithmeticDecoder decoder = new ArithmeticDecoder();
        decoder.Load(data, position, start + length - position);
        decoder.Start();
        ContextTable generic = new ContextTable(1 << 16);
        // Generic contexts carry on from the last referred dictionary that retained them.
        if (contextUsed && lastInput != null && lastInput.GetFirstTable() != null)
        {
            CopyContexts(lastInput.GetFirstTable(), generic);
        }
        // 512 entries: the integer context of DecodeIntegerBit stays within 1..511.
        ContextTable heightContexts = new ContextTable(512);
        ContextTable widthContexts = new ContextTable(512);
        ContextTable exportContexts = new ContextTable(512);

        MonoBitmap[] symbols = new MonoBitmap[newCount];
        int decoded = 0;
        int classHeight = 0;
        bool oob;
        // Symbols come in height classes: a height delta, then width deltas until out of band
        // closes the class.
        while (decoded < newCount)
        {
            classHeight += DecodeInteger(decoder, heightContexts, out oob);
            int symbolWidth = 0;
            while (true)
            {
                int deltaWidth = DecodeInteger(decoder, widthContexts, out oob);
                if (oob)
                {
                    break;
                }
                if (decoded >= newCount)
                {
                    throw new Jbig2Exception("more symbols than the dictionary declares");
                }
                symbolWidth += deltaWidth;
                // Each symbol is decoded as its own generic region without typical prediction,
                // sharing one context table across the dictionary.
                symbols[decoded] = DecodeGeneric(0u, symbolWidth, classHeight, template, false, adaptive, decoder, generic);
                decoded++;
            }
        }

        // the export flags run over the input symbols and then the new ones (T.88 6.5.10)
        int total = inputs.Count + newCount;
        // Runs alternate starting with not exported; e.g. runs 2 and 3 over 5 symbols export the
        // last three.
        bool[] exported = new bool[total];
        bool flag = false;
        int index = 0;
        while (index < total)
        {
            int run = DecodeInteger(decoder, exportContexts, out oob);
            if (oob || run < 0 || index + run > total)
            {
                throw new Jbig2Exception("bad export flags");
            }
            for (int i = 0; i < run; i++)
            {
                exported[index + i] = flag;
            }
            index += run;
            flag = !flag;
        }
        SymbolDictionary dictionary = new SymbolDictionary(number, exportedCount);
        uint next = 0;
        // Stops after exportedCount symbols; fewer set flags leave later slots without a SetSymbol
        // call.
        for (int i = 0; i < total && next < exportedCount; i++)
        {
            if (exported[i])
            {
                dictionary.SetSymbol(next++, i < inputs.Count ? inputs[i] : symbols[i - inputs.Count]);
            }
        }
        // Kept only when retained, for a later dictionary that sets context used.
        if (contextRetained)
        {
            dictionary.SetFirstTable(generic);
        }
        return dictionary;
    }

    private static void CopyContexts(ContextTable source, ContextTable target)
    {
        // Copies only as many states as both tables hold.
        int count = Math.Min(source.Count, target.Count);
        for (int i = 0; i < count; i++)
        {
            target.SetState(i, source.GetState(i), source.GetMps(i));
        }
    }

    // Text regions (T.88 7.4.4, 6.4)

    private MonoBitmap ReadTextRegion(uint number, RegionInfo region, uint[] referred, byte[] data, int start, int length)
    {
        // Bit 0 Huffman, 1 refinement, 2-3 log2 strip size, 4-5 reference corner, 6 transposed,
        // 7-8 combination, 9 default pixel, 10-14 S offset, 15 refinement template.
        int flags = data[start] << 8 | data[start + 1];
        bool huffman = (flags & 1) != 0;
        bool refine = (flags & 2) != 0;
        // For example, bits 2-3 equal to 2 give strips of 4 rows.
        int strips = 1 << ((flags >> 2) & 3);
        int corner = (flags >> 4) & 3;
        bool transposed = (flags & 0x40) != 0;
        int combination = (flags >> 7) & 3;
        bool defaultPixel = (flags & 0x200) != 0;
        int offset = (flags >> 10) & 0x1F;
        // 5-bit two's complement: 16..31 stand for -16..-1.
        if (offset > 15)
        {
            offset -= 32;
        }
        bool refinementTemplate = (flags & 0x8000) != 0;
        if (huffman)
        {
            throw new Jbig2Exception("Huffman coded text regions are not supported");
        }
        int position = start + 2;
        if (refine && !refinementTemplate)
        {
            // Refinement template 0 brings four adaptive pixel bytes; they are skipped, as refined
            // instances throw below.
            position += 4;
        }
        int instances = (int)ReadUInt32(data, position);
        position += 4;

        List<MonoBitmap> symbols = new List<MonoBitmap>();
        foreach (uint segment in referred)
        {
            Segment5 result;
            if (results.TryGetValue(segment, out result) && result.Kind == SegmentKind.SymbolDictionary)
            {
                SymbolDictionary dictionary = (SymbolDictionary)result;
                for (uint i = 0; i < dictionary.Count; i++)
                {
                    symbols.Add(dictionary.GetSymbol(i));
                }
            }
        }
        int codeLength = 0;
        // IDs take the smallest n with 2^n >= symbol count: 5 symbols give 3 bits, one symbol
        // gives 0 bits and always ID 0.
        while (1 << codeLength < symbols.Count)
        {
            codeLength++;
        }

        ArithmeticDecoder decoder = new ArithmeticDecoder();
        decoder.Load(data, position, start + length - position);
        decoder.Start();
        ContextTable stripContexts = new ContextTable(512);
        ContextTable firstContexts = new ContextTable(512);
        ContextTable spacingContexts = new ContextTable(512);
        ContextTable rowContexts = new ContextTable(512);
        ContextTable refineContexts = new ContextTable(512);
        // ID contexts are prefixes of up to codeLength bits led by a 1, so 2^(codeLength+1)
        // entries.
        ContextTable idContexts = new ContextTable(1 << (codeLength + 1));

        MonoBitmap bitmap = new MonoBitmap(number, region.Width, region.Height);
        if (defaultPixel)
        {
            bitmap.Fill();
        }
        else
        {
            bitmap.Clear();
        }
        bool oob;
        // The initial value, negated and scaled by the strip size, starts T; each strip then adds
        // its own delta.
        int stripT = -DecodeInteger(decoder, stripContexts, out oob) * strips;
        int firstS = 0;
        int placed = 0;
        while (placed < instances)
        {
            stripT += DecodeInteger(decoder, stripContexts, out oob) * strips;
            // Relative to the first S of the previous strip.
            firstS += DecodeInteger(decoder, firstContexts, out oob);
            int currentS = firstS;
            while (true)
            {
                // Strips of one row code no T offset.
                int currentT = strips == 1 ? 0 : DecodeInteger(decoder, rowContexts, out oob);
                int t = stripT + currentT;
                int id = DecodeSymbolId(decoder, idContexts, codeLength);
                if (refine && DecodeInteger(decoder, refineContexts, out oob) != 0)
                {
                    throw new Jbig2Exception("refined symbol instances are not supported");
                }
                if (id < 0 || id >= symbols.Count)
                {
                    throw new Jbig2Exception("symbol id out of range");
                }
                MonoBitmap symbol = symbols[id];
                int symbolWidth = symbol.Width;
                int symbolHeight = symbol.Height;
                // REFCORNER: 0 bottom left, 1 top left, 2 bottom right, 3 top right
                if (!transposed && (corner == 2 || corner == 3))
                {
                    currentS += symbolWidth - 1;
                }
                else if (transposed && (corner == 0 || corner == 2))
                {
                    currentS += symbolHeight - 1;
                }
                int s = currentS;
                int x;
                int y;
                if (!transposed)
                {
                    // x, y is the top left corner: corner 0 with a 10-row symbol at t = 20 gives y
                    // = 11.
                    x = corner == 2 || corner == 3 ? s - symbolWidth + 1 : s;
                    y = corner == 0 || corner == 2 ? t - symbolHeight + 1 : t;
                }
                else
                {
                    x = corner == 2 || corner == 3 ? t - symbolWidth + 1 : t;
                    y = corner == 0 || corner == 2 ? s - symbolHeight + 1 : s;
                }
                bitmap.Blit(symbol, x, y, (uint)combination);
                // Left (top when transposed) corners move S after placing, so every case ends at
                // the far edge.
                if (!transposed && (corner == 0 || corner == 1))
                {
                    currentS += symbolWidth - 1;
                }
                else if (transposed && (corner == 1 || corner == 3))
                {
                    currentS += symbolHeight - 1;
                }
                placed++;
                int spacing = DecodeInteger(decoder, spacingContexts, out oob);
                // Out of band ends the strip; reaching the declared instance count ends the
                // region, even mid-strip.
                if (oob || placed >= instances)
                {
                    break;
                }
                // The next symbol starts spacing plus the region's S offset past the far edge.
                currentS += spacing + offset;
            }
        }
        return bitmap;
    }

    // Integer decoding (T.88 Annex A.2); oob is set for the out-of-band value
    private static int DecodeInteger(ArithmeticDecoder decoder, ContextTable contexts, out bool oob)
    {
        // The context starts at 1 and every decoded bit updates it.
        int previous = 1;
        int sign = DecodeIntegerBit(decoder, contexts, ref previous);
        int value;
        // Prefix bits choose the range: 0-3 (2 bits), 4-19 (4), 20-83 (6), 84-339 (8), 340-4435
        // (12), 4436 and up (32).
        if (DecodeIntegerBit(decoder, contexts, ref previous) == 0)
        {
            value = DecodeIntegerBits(decoder, contexts, ref previous, 2);
        }
        else if (DecodeIntegerBit(decoder, contexts, ref previous) == 0)
        {
            value = DecodeIntegerBits(decoder, contexts, ref previous, 4) + 4;
        }
        else if (DecodeIntegerBit(decoder, contexts, ref previous) == 0)
        {
            value = DecodeIntegerBits(decoder, contexts, ref previous, 6) + 20;
        }
        else if (DecodeIntegerBit(decoder, contexts, ref previous) == 0)
        {
            value = DecodeIntegerBits(decoder, contexts, ref previous, 8) + 84;
        }
        else if (DecodeIntegerBit(decoder, contexts, ref previous) == 0)
        {
            value = DecodeIntegerBits(decoder, contexts, ref previous, 12) + 340;
        }
        else
        {
            value = DecodeIntegerBits(decoder, contexts, ref previous, 32) + 4436;
        }
        // Negative zero is the out-of-band value: 0 is returned with oob set.
        oob = sign == 1 && value == 0;
        return sign == 1 ? -value : value;
    }

    private static int DecodeIntegerBits(ArithmeticDecoder decoder, ContextTable contexts, ref int previous, int count)
    {
        int value = 0;
        for (int i = 0; i < count; i++)
        {
            value = value << 1 | DecodeIntegerBit(decoder, contexts, ref previous);
        }
        return value;
    }

    private static int DecodeIntegerBit(ArithmeticDecoder decoder, ContextTable contexts, ref int previous)
    {
        int bit = decoder.Decode((uint)previous, contexts);
        // Past 255 only the last 8 bits are kept, with bit 8 set, so contexts stay within 1..511.
        previous = previous < 256 ? previous << 1 | bit : ((previous << 1 | bit) & 511) | 256;
        return bit;
    }

    // Symbol ID decoding (T.88 Annex A.3)
    private static int DecodeSymbolId(ArithmeticDecoder decoder, ContextTable contexts, int codeLength)
    {
        int previous = 1;
        for (int i = 0; i < codeLength; i++)
        {
            previous = previous << 1 | decoder.Decode((uint)previous, contexts);
        }
        // Drops the leading 1: codeLength 3 and bits 101 give 0b1101 = 13, ID 5.
        return previous - (1 << codeLength);
    }

    private static uint ReadUInt32(byte[] data, int position)
    {
        // Big endian; values of 2^31 and above keep their bits through the uint cast.
        return (uint)(data[position] << 24 | data[position + 1] << 16 | data[position + 2] << 8 | data[position + 3]);
    }
}

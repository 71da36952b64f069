/*
 * Samples a module grid from a bitmap for one BlockLayout2 and turns it into a DataSegment.
 * SampleGrid must run first: it fills mappingBitMatrix with the inner modules of every region,
 * then dispatches on layout.Kind. ComputeMatrix gathers bytes through a PatternGenerator board and
 * corrects them block by block with BchDecoder. ComputeMatrixTable places bits through a loaded
 * table, XORs them with a fixed mask and reads a header of mode, checksum and length. Each returns
 * null when the layout yields no valid segment.
 */
using System;
using System.Collections;

internal class QrSymbolReader
{
    private BlockLayout2 layout;
    private Curve[][] grid;
    /// <summary>
    /// Dark inner modules of all regions, InnerHeight by InnerWidth; rebuilt by every SampleGrid
    /// call and read by both compute methods.
    /// </summary>
    private bool[][] mappingBitMatrix;
    private int rowCount;
    private int columnCount;
    private BitmapAnalyzer analyzer;

    /// <summary>
    /// Offsets covering squares of growing size in order; the first 1, 4, 9, 16, 25 and 36 entries
    /// each form a full square, with each ring adding the new column and then the new row.
    /// </summary>
    public static readonly GridPoint[] GridOffsets = new GridPoint[]
    {
        new GridPoint(0, 0), new GridPoint(1, 0), new GridPoint(0, 1), new GridPoint(1, 1),
        new GridPoint(2, 0), new GridPoint(2, 1), new GridPoint(0, 2), new GridPoint(1, 2), new GridPoint(2, 2),
        new GridPoint(3, 0), new GridPoint(3, 1), new GridPoint(3, 2), new GridPoint(0, 3), new GridPoint(1, 3), new GridPoint(2, 3), new GridPoint(3, 3),
        new GridPoint(4, 0), new GridPoint(4, 1), new GridPoint(4, 2), new GridPoint(4, 3), new GridPoint(0, 4), new GridPoint(1, 4), new GridPoint(2, 4), new GridPoint(3, 4), new GridPoint(4, 4),
        new GridPoint(5, 0), new GridPoint(5, 1), new GridPoint(5, 2), new GridPoint(5, 3), new GridPoint(5, 4), new GridPoint(0, 5), new GridPoint(1, 5), new GridPoint(2, 5), new GridPoint(3, 5), new GridPoint(4, 5), new GridPoint(5, 5)
    };

    private static readonly byte[] dataMask = { 0x05, 0xFF, 0xC7, 0x31, 0x88, 0xA8, 0x83, 0x9C, 0x64, 0x87, 0x9F, 0x64, 0xB3, 0xE0, 0x4D, 0x9C, 0x80, 0x29, 0x3A, 0x90, 0xB3, 0x8B, 0x9E, 0x90, 0x45, 0xBF, 0xF5, 0x68, 0x4B, 0x08, 0xCF, 0x44, 0xB8, 0xD4, 0x4C, 0x5B, 0xA0, 0xAB, 0x72, 0x52, 0x1C, 0xE4, 0xD2, 0x74, 0xA4, 0xDA, 0x8A, 0x08, 0xFA, 0xA7, 0xC7, 0xDD, 0x00, 0x30, 0xA9, 0xE6, 0x64, 0xAB, 0xD5, 0x8B, 0xED, 0x9C, 0x79, 0xF8, 0x08, 0xD1, 0x8B, 0xC6, 0x22, 0x64, 0x0B, 0x33, 0x43, 0xD0, 0x80, 0xD4, 0x44, 0x95, 0x2E, 0x6F, 0x5E, 0x13, 0x8D, 0x47, 0x62, 0x06, 0xEB, 0x80, 0x82, 0xC9, 0x41, 0xD5, 0x73, 0x8A, 0x30, 0x23, 0x24, 0xE3, 0x7F, 0xB2, 0xA8, 0x0B, 0xED, 0x38, 0x42, 0x4C, 0xD7, 0xB0, 0xCE, 0x98, 0xBD, 0xE1, 0xD5, 0xE4, 0xC3, 0x1D, 0x15, 0x4A, 0xCF, 0xD1, 0x1F, 0x39, 0x26, 0x18, 0x93, 0xFC, 0x19, 0xB2, 0x2D, 0xAB, 0xF2, 0x6E, 0xA1, 0x9F, 0xAF, 0xD0, 0x8A, 0x2B, 0xA0, 0x56, 0xB0, 0x41, 0x6D, 0x43, 0xA4, 0x63, 0xF3, 0xAA, 0x7D, 0xAF, 0x35, 0x57, 0xC2, 0x94, 0x4A, 0x65, 0x0B, 0x41, 0xDE, 0xB8, 0xE2, 0x30, 0x12, 0x27, 0x9B, 0x66, 0x2B, 0x34, 0x5B, 0xB8, 0x99, 0xE8, 0x28, 0x71, 0xD0, 0x95, 0x6B, 0x07, 0x4D, 0x3C, 0x7A, 0xB3, 0xE5, 0x29, 0xB3, 0xBA, 0x8C, 0xCC, 0x2D, 0xE0, 0xC9, 0xC0, 0x22, 0xEC, 0x4C, 0xDE, 0xF8, 0x58, 0x07, 0xFC, 0x19, 0xF2, 0x64, 0xE2, 0xC3, 0xE2, 0xD8, 0xB9, 0xFD, 0x67, 0xA0, 0xBC, 0xF5, 0x2E, 0xC9, 0x49, 0x75, 0x62, 0x82, 0x27, 0x10, 0xF4, 0x19, 0x6F, 0x49, 0xF7, 0xB3, 0x84, 0x14, 0xEA, 0xEB, 0xE1, 0x2A, 0x31, 0xAB, 0x47, 0x7D, 0x08, 0x29, 0xAC, 0xBB, 0x72, 0xFA, 0xFA, 0x62, 0xB8, 0xC8, 0xD3, 0x86, 0x89, 0x95, 0xFD, 0xDF, 0xCC, 0x9C, 0xAD, 0xF1, 0xD4, 0x6C, 0x64, 0x23, 0x24, 0x2A, 0x56, 0x1F, 0x36, 0xEB, 0xB7, 0xD6, 0xFF, 0xDA, 0x57, 0xF4, 0x50, 0x79, 0x08, 0x00 };

    /// <summary>
    /// Built once at type initialisation; GetDataMask works on a copy, so Xor never changes this
    /// shared instance.
    /// </summary>
    private static readonly BitArray dataMaskBits = new BitArray(ArrayUtils.PackBits(dataMask));

    public QrSymbolReader(BitmapAnalyzer analyzer, BlockLayout2 layout, Curve[][] grid)
    {
        this.analyzer = analyzer;
        rowCount = analyzer.Height;
        columnCount = analyzer.Width;
        this.layout = layout;
        this.grid = grid;
    }

    /// <summary>
    /// Steps from 'from' toward 'to', skipping pixels until one overlaps, then cuts the walk at
    /// colour changes into up to 'dimension' intervals. Returns the start of each interval scaled
    /// to module units.
    /// </summary>
    private float[] GetDimensionsSamples(GridPoint from, GridPoint to, int dimension)
    {
        Offset delta = from - to;
        // Half a module in pixels, rounded; a run shorter than this does not close an interval, so
        // it merges with the runs around it.
        int moduleSize = (int)Math.Round((double)(delta.Length / dimension * 0.5f));

        LineStepper st = new LineStepper(from, to);
        while (!st.IsDone() && !analyzer.Overlaps(st.Current))
            st.Advance();

        bool mode = true;
        bool skipped = false;
        int m = 0;
        int n = 0;
        int all = 0;
        int[] intervals = new int[dimension];

        while (!st.IsDone() && n < dimension)
        {
            all++;
            if (analyzer.Overlaps(st.Current) ^ mode)
            {
                if (skipped)
                {
                    skipped = false;
                    m++;
                }
                else if (m >= moduleSize)
                {
                    intervals[n++] = m;
                    m = 1;
                }
                else
                {
                    skipped = true;
                    m++;
                }
                mode = !mode;
            }
            else
            {
                m++;
            }
            st.Advance();
        }

        if (n < dimension)
        {
            if (m > 0)
                intervals[n++] = m;
        }

        float sum = all;
        float sum1 = dimension;

        float[] samples = new float[dimension];
        // If the line ended before enough intervals were found, measured spacing is dropped and
        // each index i gets i / dimension.
        if (n < dimension)
        {
            for (var i = 0; i < dimension; i++)
            {
                samples[i] = i / (float)dimension;
            }
        }
        else
        {
            // Example: dimension 4, 40 pixels walked, intervals 8, 12, 10, 10 give starts 0, 0.8,
            // 2.0, 3.0.
            float j = 0f;
            for (int i = 0; i < dimension; i++)
            {
                samples[i] = sum1 * j / sum;
                j += intervals[i];
            }
        }
        return samples;
    }

    /// <summary>
    /// With noAABB false, each module is read at the Curve's PixelCenterAt. With true, positions
    /// come from intervals measured along lines half a module inside the bottom edge (for x) and
    /// the right edge (for y). The layout is read as XScale by YScale regions of Rows by Columns
    /// modules, and density below 0.5 is stored as true.
    /// </summary>
    public DataSegment SampleGrid(bool noAABB)
    {
        mappingBitMatrix = new bool[layout.InnerHeight][];

        float[] st = null, st1 = null;
        int k = 0;
        while (k < layout.InnerHeight)
        {
            mappingBitMatrix[k] = new bool[layout.InnerWidth];
            k++;
        }
        Curve point = grid[0][0];
        if (noAABB)
        {
            GridPoint from = (GridPoint)point.PointAt(0f, layout.Height - 0.5f),
                      to = (GridPoint)point.PointAt(layout.Width, layout.Height - 0.5f);
            st = GetDimensionsSamples(from, to, layout.Width);
            GridPoint p1 = (GridPoint)point.PointAt(layout.Width - 0.5f, 0f),
                      p2 = (GridPoint)point.PointAt(layout.Width - 0.5f, layout.Height);
            st1 = GetDimensionsSamples(p1, p2, layout.Height);
        }
        int i = 0;
        while (i < layout.XScale)
        {
            int j = 0;
            while (j < layout.YScale)
            {
                float[][] l = new float[layout.Rows][];
                for (int s = 0; s < layout.Rows; s++)
                {
                    GridPoint sample = new GridPoint(i * layout.Columns, j * layout.Rows);
                    l[s] = new float[layout.Columns];
                    for (int s1 = 0; s1 < layout.Columns; s1++)
                    {

                        FloatPoint c = (noAABB ? point.PointAt(st[sample.X + s1] + 0.5f, st1[sample.Y + s] + 0.5f) :
                                                 point.PixelCenterAt(sample.X + s1, sample.Y + s));

                        float v = analyzer.SampleDensity(c, 0.0f);
                        l[s][s1] = v;
                    }
                }

                // The outer ring of each region is dropped. Example: with Rows = Columns = 12,
                // interior module (s=1, s1=1) of region i=1, j=0 lands at row 0, column 10.
                for (int s = 1; s < layout.Rows - 1; s++)
                {
                    for (int s1 = 1; s1 < layout.Columns - 1; s1++)
                    {
                        mappingBitMatrix[j * (layout.Rows - 2) + s - 1][i * (layout.Columns - 2) + s1 - 1] = l[s][s1] < 0.5f;
                    }
                }
                j++;
            }
            i++;
        }

        // Kinds other than Square and Rectangular yield null.
        switch (layout.Kind)
        {
            case Toggle2.Square:
                return ComputeMatrix();
            case Toggle2.Rectangular:
                return ComputeMatrixTable();
        }
        return null;
    }

    /// <summary>
    /// Each true module sets bit Y of byte X at its board position, and invalid positions are
    /// skipped. Blocks of data and ECC bytes are then gathered through the layout's index tables
    /// and corrected; a second pass is tried only if the first fails.
    /// </summary>
    private DataSegment ComputeMatrix()
    {
        PatternGenerator generator = new PatternGenerator();
        GridPoint[][] mapping = generator.CreateBoard(layout.InnerHeight, layout.InnerWidth);
        if (mapping == null)
            return null;

        DataSegment res = new DataSegment(new int[layout.ByteCount]);
        for (int i = 0; i < layout.InnerHeight; i++)
        {
            for (int j = 0; j < layout.InnerWidth; j++)
            {
                if (mapping[i][j].IsInvalid)
                    continue;
                int index = mapping[i][j].X;
                int shift = mapping[i][j].Y;
                byte bit = (byte)(mappingBitMatrix[i][j] ? 1 : 0);
                res.Values[index] = res.Values[index] | bit << shift;
            }
        }

        int[][] rowIndices = layout.GetRowIndices();
        int[][] columnOffsets = layout.GetColumnOffsets();
        float score = 0f;
        int corrected = 0;
        for (int pass = 0; pass < 2; pass++)
        {
            // Second pass only: within each ECC block after the data bytes, the first two bytes
            // move to the end, so a b c d … becomes c d … a b. Layouts whose blocks are shorter
            // than 10 bytes give up instead.
            if (pass == 1)
            {
                int blockLength = layout.BlockLength;
                if (blockLength < 10)
                    return null;
                int dataLength = layout.DataByteCount;
                int blockCount = (layout.ByteCount - dataLength) / blockLength;
                for (int block = 0; block < blockCount; block++)
                {
                    int start = dataLength + block * blockLength;
                    int first = res.Values[start];
                    int second = res.Values[start + 1];
                    Array.Copy(res.Values, start + 2, res.Values, start, blockLength - 2);
                    res.Values[start + blockLength - 2] = first;
                    res.Values[start + blockLength - 1] = second;
                }
            }

            corrected = 0;
            for (int block = 0; block < rowIndices.Length; block++)
            {
                int[] data = GetEncodedArray(res.Values, rowIndices[block]);
                int[] ecc = GetEncodedArray(res.Values, columnOffsets[block]);
                int[] word = new int[data.Length + ecc.Length];
                Array.Copy(data, 0, word, 0, data.Length);
                Array.Copy(ecc, 0, word, data.Length, ecc.Length);

                // Each word is a block's data bytes followed by its ECC bytes, and the decoder's
                // confidence is added to the score even when decoding fails.
                BchDecoder decoder = new BchDecoder(word, ecc.Length, 8, 301, 1);
                float confidence;
                decoder.DecodeWithConfidence(out confidence);
                score += confidence;
                // One failing block discards the whole pass.
                if (!decoder.Succeeded)
                {
                    corrected = 0;
                    break;
                }
                corrected++;
                // Corrected bytes go to ArrayUtils.ScatterValues with the same index list used to
                // gather them.
                ArrayUtils.ScatterValues(decoder.CorrectedWord, res.Values, rowIndices[block]);
            }
            if (corrected > 0)
                break;
        }
        if (corrected == 0)
            return null;

        // The summed confidence is divided by the block count. Only the first DataByteCount bytes
        // are kept as payload, and an all-zero payload is rejected.
        score /= rowIndices.Length;
        res.Score = score;

        int[] payload = new int[layout.DataByteCount];
        Array.Copy(res.Values, 0, payload, 0, payload.Length);
        res.Values = payload;

        bool hasData = false;
        foreach (int value in res.Values)
        {
            if (value != 0)
                hasData = true;
        }
        if (!hasData)
            return null;

        return res;
    }

    /// <summary>
    /// Loads a named table and fetches the one for the inner size, then writes each inner module to
    /// the bit index the table gives. The bits are masked, parsed by FormatInfoDecoder and split
    /// into header and payload by GetDataBlockBit; on success the score is fixed at 1.
    /// </summary>
    private DataSegment ComputeMatrixTable()
    {
        string tableName = ResourceStrings.DecodeString("", 60033);
        TableLoader.Load(tableName);
        ushort[][] table = TableLoader.GetTable(layout.Height - 2, layout.Width - 2);
        if (table == null)
            return null;

        DataSegment res = new DataSegment();
        res.Bits = new BitArray((layout.Width - 2) * (layout.Height - 2));
        for (int i = 0; i < layout.Height - 2; i++)
        {
            for (int j = 0; j < layout.Width - 2; j++)
            {
                ushort index = table[i][j];
                res.Bits[index] = mappingBitMatrix[i][j];
            }
        }
        res.Bits = GetDataMask(res.Bits);

        var codeMatrix = new FormatInfoDecoder(res.Bits);
        codeMatrix.Decode();
        if (!codeMatrix.IsValid)
            return null;
        res.Score = 1f;
        res.Bits = GetDataBlockBit(codeMatrix.Data, out res.Mode, out res.Checksum, out res.Length);
        if (res.Bits == null)
            return null;
        return res;
    }

    /// <summary>
    /// Gathers row[cw[k]] into position k; e.g. row {5,6,7} with cw {2,0} gives {7,5}.
    /// </summary>
    public static int[] GetEncodedArray(int[] row, int[] cw)
    {
        var rights = new int[cw.Length];

        for (int k = 0; k < cw.Length; k++)
        {
            rights[k] = row[cw[k]];
        }
        return rights;
    }

    /// <summary>
    /// Copies the mask and resizes it to the input length, truncating it or padding with false,
    /// then XORs it into the input in place; the returned array is the input itself.
    /// </summary>
    public static BitArray GetDataMask(BitArray codeMatrix)
    {
        var a = new BitArray(dataMaskBits);
        a.Length = codeMatrix.Length;
        return codeMatrix.Xor(a);
    }

    /// <summary>
    /// Header: bits 0–4 form the mode with bit 0 most significant, bits 5–20 the checksum and bits
    /// 21–29 the length, both with their first bit least significant. Fewer than 30 bits, or a mode
    /// above 5, gives null. Example: leading bits 00011 give mode 3.
    /// </summary>
    public static BitArray GetDataBlockBit(BitArray inputBitArray,
out Tag mode,
out ushort checksum,
out int length)
    {
        mode = default(Tag);
        checksum = 0;
        length = 0;

        if (inputBitArray.Length < 30)
            return null;

        int modeValue = 0;
        for (int i = 0; i < 5; i++)
        {
            if (inputBitArray[i])
                modeValue |= 1 << (4 - i);
        }
        mode = (Tag)modeValue;
        if (modeValue < 0 || modeValue > 5)
            return null;

        for (int i = 0; i < 16; i++)
        {
            if (inputBitArray[i + 5])
                checksum = (ushort)(checksum | 1 << i);
        }

        for (int i = 0; i < 9; i++)
        {
            if (inputBitArray[i + 21])
                length |= 1 << i;
        }

        // The payload is everything after the 30-bit header.
        return ArrayUtils.CopySlice(inputBitArray, 30, inputBitArray.Length - 30);
    }
}

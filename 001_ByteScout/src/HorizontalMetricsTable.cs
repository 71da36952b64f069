/*
 * Holds per-glyph advance widths and left side bearings. The first numberOfHMetrics glyphs each
 * have a width/bearing pair, and the remaining glyphs up to numberOfGlyphs have only a bearing.
 * Both counts come from the constructor and fix how many values Read consumes. ToBytes writes a
 * reduced table for a glyph list, using the same long-row count rule as HheaTable.
 */
using System;
using System.IO;
using System.Collections.Generic;

class HorizontalMetricsTable : Section
{
    private struct LongHorMetric
    {
        public ushort advanceWidth;
        public short leftSideBearing;
    }

    private int numberOfHMetrics;
    private int numberOfGlyphs;
    private List<HorizontalMetricsTable.LongHorMetric> metrics = new List<HorizontalMetricsTable.LongHorMetric>();
    private List<short> leftSideBearings = new List<short>();
    public HorizontalMetricsTable(int numberOfHMetrics, int numberOfGlyphs)
    {
        this.numberOfHMetrics = numberOfHMetrics;
        this.numberOfGlyphs = numberOfGlyphs;
    }

    /// <summary>
    /// Returns 0 when there are no rows, and the first row's width for glyphs at or past
    /// numberOfGlyphs. A glyph with its own row gets that row's width; any other glyph shares the
    /// last row's width.
    /// </summary>
    public int GetAdvanceWidth(int glyph)
    {
        int count = this.metrics.Count;
        if (count == 0)
        {
            return 0;
        }
        if (glyph >= this.numberOfGlyphs)
        {
            return metrics[0].advanceWidth;
        }
        if (this.metrics.Count > glyph)
        {
            return metrics[glyph].advanceWidth;
        }
        return metrics[metrics.Count - 1].advanceWidth;
    }

    public override void Read(ByteScanner scanner, int offset, int length)
    {
        if (length < 0 || offset <= 0 || offset >= scanner.Length)
        {
            throw new FontFormatException();
        }
        scanner.Cursor = offset;
        for (int k = 0; k < this.numberOfHMetrics; k++)
        {
            HorizontalMetricsTable.LongHorMetric item = default(HorizontalMetricsTable.LongHorMetric);
            item.advanceWidth = (ushort)scanner.ReadUInt16();
            item.leftSideBearing = (short)scanner.ReadUInt16();
            this.metrics.Add(item);
        }
        // If the glyph count is below the long-row count, the difference is negative and no
        // bearings are read.
        int bearingCount = this.numberOfGlyphs - this.numberOfHMetrics;
        int l = 0;
        while (l < bearingCount)
        {
            this.leftSideBearings.Add((short)scanner.ReadUInt16());
            l++;
        }
    }

    public override byte[] ToBytes(ushort[] glyphs)
    {
        MemoryStream memoryStream = new MemoryStream();
        // Writes long rows 0..count-1, then bearings up to the last glyph in the list, which must
        // be non-empty because its last element is read. With numberOfHMetrics 10 and glyphs
        // [0,3,12,14]: 4 rows are written, then 14+1-4 = 11 bearings starting at bearing index
        // 12-10 = 2, stopping early if the bearing list runs out.
        ushort metricCount = this.GetMetricCount(glyphs);
        int count = metricCount;
        for (int j = 0; j < count; j++)
        {
            if (j >= this.metrics.Count)
            {
                break;
            }
            HorizontalMetricsTable.LongHorMetric metric = this.metrics[j];
            memoryStream.Write(ByteConverter.ToUInt16Bytes(metric.advanceWidth), 0, 2);
            memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)metric.leftSideBearing), 0, 2);
        }
        int bearingCount = glyphs[glyphs.Length - 1] + 1 - (ushort)count;
        if (bearingCount > 0 && this.leftSideBearings.Count > 0)
        {
            int firstBearing = this.GetFirstBearingIndex(glyphs);
            for (int k = 0; k < bearingCount; k++)
            {
                if (k + firstBearing >= this.leftSideBearings.Count)
                {
                    break;
                }
                memoryStream.Write(ByteConverter.ToUInt16Bytes((ushort)this.leftSideBearings[firstBearing + k]), 0, 2);
            }
        }
        byte[] array = new byte[memoryStream.Length];
        memoryStream.Position = 0L;
        memoryStream.Read(array, 0, array.Length);
        return array;
    }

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

    /// <summary>
    /// Returns the bearing index of the first glyph, in array order, that has no long row, or 0
    /// when every glyph has one.
    /// </summary>
    private int GetFirstBearingIndex(ushort[] glyphs)
    {
        for (int i = 0; i < glyphs.Length; i++)
        {
            if (glyphs[i] >= this.numberOfHMetrics)
            {
                return glyphs[i] - (ushort)this.numberOfHMetrics;
            }
        }
        return 0;
    }
}

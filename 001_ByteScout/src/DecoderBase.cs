using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Base of the row readers: a subclass reads one pixel row in DecodeRow, and Decode runs it over
/// every row of the image, top to bottom, and joins the rows that read the same symbol.
/// </summary>
internal abstract class DecoderBase : IIteratorSource
{
    private IMatcher matcher;
    private bool allowInverted;
    private int minimumLength;
    private int maxResults;
    private long timeoutTicks;
    private int threadCount;

    protected DecoderBase(IMatcher matcher)
    {
        this.matcher = matcher;
    }

    public abstract Token GetIterator();

    /// <summary>
    /// Reads one row; null or an empty array when the row holds no symbol. Row results are one
    /// pixel high.
    /// </summary>
    public abstract DecodeResult[] DecodeRow(int row, BitRow bits);

    /// <summary>
    /// Prepares the reader for a new image; Decode calls it before the first row.
    /// </summary>
    public virtual void Reset()
    {
    }

    /// <summary>
    /// When set, a symbol needs clear quiet zones on both sides.
    /// </summary>
    public bool AllowInverted
    {
        get { return allowInverted; }
        set { allowInverted = value; }
    }

    /// <summary>
    /// Symbols with a shorter text are dropped.
    /// </summary>
    public int MinimumLength
    {
        get { return minimumLength; }
        set { minimumLength = value; }
    }

    /// <summary>
    /// A value of zero or less means no limit on the number of symbols.
    /// </summary>
    public int MaxResults
    {
        get { return maxResults; }
        set { maxResults = value; }
    }

    /// <summary>
    /// DateTime ticks after which the read is cancelled; zero means no timeout.
    /// </summary>
    public long TimeoutTicks
    {
        get { return timeoutTicks; }
        set { timeoutTicks = value; }
    }

    public int ThreadCount
    {
        get { return threadCount; }
        set { threadCount = value; }
    }

    /// <summary>
    /// Reads every row of the image in order, since stacked symbols keep state from one row to the
    /// next. A symbol read on several rows comes back once, with bounds over all of them.
    /// </summary>
    public DecodeResult[] Decode(BitGrid image, float angle)
    {
        Reset();
        List<DecodeResult> results = new List<DecodeResult>();
        for (int row = 0; row < image.Height; row++)
        {
            CheckTimeout();
            DecodeResult[] found = DecodeRow(row, image.GetColumn(row));
            if (found == null)
                continue;
            foreach (DecodeResult result in found)
            {
                if (result == null || result.Text == null || result.Text.Length < minimumLength)
                    continue;
                if (!Join(results, result))
                {
                    if (maxResults > 0 && results.Count >= maxResults)
                        continue;
                    results.Add(result);
                }
            }
        }
        List<DecodeResult> accepted = new List<DecodeResult>();
        foreach (DecodeResult result in results)
        {
            // The outline is the bounds, closed: the last point repeats the first.
            Rectangle bounds = result.Bounds;
            result.Points = new Point[] { new Point(bounds.Left, bounds.Top), new Point(bounds.Right, bounds.Top), new Point(bounds.Right, bounds.Bottom), new Point(bounds.Left, bounds.Bottom), new Point(bounds.Left, bounds.Top) };
            if (matcher != null && !matcher.Matches(new ScanResult(result)))
                continue;
            accepted.Add(result);
        }
        return accepted.ToArray();
    }

    /// <summary>
    /// Adds the row result to a symbol already found with the same kind and text whose bounds
    /// overlap it across and end at most one row above it.
    /// </summary>
    private static bool Join(List<DecodeResult> results, DecodeResult result)
    {
        Rectangle bounds = result.Bounds;
        foreach (DecodeResult known in results)
        {
            if (known.Kind != result.Kind || known.Text != result.Text)
                continue;
            Rectangle knownBounds = known.Bounds;
            if (knownBounds.Left > bounds.Right || bounds.Left > knownBounds.Right)
                continue;
            if (bounds.Top > knownBounds.Bottom)
                continue;
            known.Bounds = Rectangle.Union(knownBounds, bounds);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Throws DecodeCancelledException once TimeoutTicks has passed.
    /// </summary>
    protected void CheckTimeout()
    {
        if (timeoutTicks > 0L && DateTime.Now.Ticks > timeoutTicks)
            throw new DecodeCancelledException();
    }

    /// <summary>
    /// How far the run widths in counters are from pattern, scaled to the same total width: the
    /// average difference per module, or double.MaxValue when one width is off by more than
    /// maxIndividualVariance modules or the runs are narrower than the pattern.
    /// </summary>
    public static double PatternMatchVariance(int[] counters, int[] pattern, double maxIndividualVariance)
    {
        int total = 0;
        int patternLength = 0;
        for (int i = 0; i < counters.Length; i++)
        {
            total += counters[i];
            patternLength += pattern[i];
        }
        if (total < patternLength)
            return double.MaxValue;
        double unitBarWidth = (double)total / patternLength;
        maxIndividualVariance *= unitBarWidth;
        double totalVariance = 0.0;
        for (int i = 0; i < counters.Length; i++)
        {
            double scaledPattern = pattern[i] * unitBarWidth;
            double variance = Math.Abs(counters[i] - scaledPattern);
            if (variance > maxIndividualVariance)
                return double.MaxValue;
            totalVariance += variance;
        }
        return totalVariance / total;
    }

    /// <summary>
    /// Fills counters with the widths of the runs that start at start, the first run having the
    /// colour of that cell. False when the row ends before the last run is complete.
    /// </summary>
    protected static bool RecordPattern(BitRow row, int start, int[] counters)
    {
        int count = counters.Length;
        Array.Clear(counters, 0, count);
        int end = row.Length;
        if (start >= end)
            return false;
        bool isWhite = !row[start];
        int index = 0;
        int i = start;
        while (i < end)
        {
            if (row[i] ^ isWhite)
            {
                counters[index]++;
            }
            else
            {
                index++;
                if (index == count)
                    break;
                counters[index] = 1;
                isWhite = !isWhite;
            }
            i++;
        }
        // The last run may end at the row's end.
        return index == count || (index == count - 1 && i == end);
    }

    /// <summary>
    /// Drops the first bar-space pair of counters: position moves past it, the rest move left by
    /// two and the last two slots are zeroed.
    /// </summary>
    protected void ShiftCounters(ref int position, int[] counters)
    {
        position += counters[0] + counters[1];
        Array.Copy(counters, 2, counters, 0, counters.Length - 2);
        counters[counters.Length - 2] = 0;
        counters[counters.Length - 1] = 0;
    }

    /// <summary>
    /// True when the quiet zone before start, as wide as the distance from start to far, holds no
    /// set cell; the zone is cut at the row's start.
    /// </summary>
    protected static bool IsQuietBefore(BitRow row, int far, int start)
    {
        int from = Math.Max(0, start - Math.Abs(far - start));
        for (int i = from; i < start && i < row.Length; i++)
        {
            if (row[i])
                return false;
        }
        return true;
    }

    /// <summary>
    /// True when the quiet zone after end, as wide as the distance from near to end, holds no set
    /// cell and fits in the row.
    /// </summary>
    protected static bool IsQuietAfter(BitRow row, int near, int end)
    {
        int to = end + Math.Abs(end - near);
        if (to > row.Length)
            return false;
        for (int i = end; i < to; i++)
        {
            if (row[i])
                return false;
        }
        return true;
    }

    protected static int[] ToIntArray(ArrayList values)
    {
        int[] result = new int[values.Count];
        for (int i = 0; i < result.Length; i++)
            result[i] = (int)values[i];
        return result;
    }

    public virtual void Dispose()
    {
    }
}

using System;
using System.Collections.Generic;
using System.Drawing;

/// <summary>
/// Hands pixel rows on to the row readers of the ZXing.Net package (Apache-2.0) for the
/// symbologies whose own readers are not in this library, and gives their findings back as
/// DecodeResult. A set BitRow cell is a bar, as in ZXing's BitArray.
/// </summary>
internal static class ZXingRowBridge
{
    /// <summary>
    /// Copies the row into a ZXing BitArray of the same length.
    /// </summary>
    public static ZXing.Common.BitArray ToBitArray(BitRow bits)
    {
        ZXing.Common.BitArray array = new ZXing.Common.BitArray(bits.Length);
        for (int i = 0; i < bits.Length; i++)
        {
            if (bits[i])
                array[i] = true;
        }
        return array;
    }

    /// <summary>
    /// Reads one row with the given reader: a one pixel high result from the leftmost to the
    /// rightmost point the reader reports, or null when the row holds no symbol or accept turns
    /// the text down. accept may also rewrite the text (null keeps it as read).
    /// </summary>
    public static DecodeResult ReadRow(ZXing.OneD.OneDReader reader, int row, BitRow bits, Token kind, Func<string, string> accept)
    {
        ZXing.Result found = reader.decodeRow(row, ToBitArray(bits), null);
        reader.reset();
        if (found == null || found.Text == null)
            return null;
        string text = found.Text;
        if (accept != null)
        {
            text = accept(text);
            if (text == null)
                return null;
        }
        int left = bits.Length;
        int right = 0;
        if (found.ResultPoints != null)
        {
            foreach (ZXing.ResultPoint point in found.ResultPoints)
            {
                if (point == null)
                    continue;
                left = Math.Min(left, (int)point.X);
                right = Math.Max(right, (int)Math.Ceiling(point.X));
            }
        }
        if (right < left)
        {
            left = 0;
            right = bits.Length;
        }
        DecodeResult result = new DecodeResult();
        result.Kind = kind;
        result.Text = text;
        result.Bounds = new Rectangle(left, row, right - left, 1);
        result.Color = Color.Blue;
        return result;
    }

    /// <summary>
    /// Reads every step-th row of the grid and joins the rows that read the same text at the same
    /// place into one result, whose outline is its bounds, closed. Stops once maxResults symbols
    /// are found (zero or less: no limit) and throws CancelledException2 once timeoutTicks has
    /// passed (zero: no timeout).
    /// </summary>
    public static DecodeResult[] ReadRows(ZXing.OneD.OneDReader reader, BitGrid grid, int step, Token kind, int maxResults, long timeoutTicks, Func<string, string> accept)
    {
        List<DecodeResult> results = new List<DecodeResult>();
        if (step < 1)
            step = 1;
        for (int row = 0; row < grid.Height; row += step)
        {
            if (timeoutTicks != 0L && DateTime.Now.Ticks > timeoutTicks)
                throw new CancelledException2();
            DecodeResult found = ReadRow(reader, row, grid.GetColumn(row), kind, accept);
            if (found == null)
                continue;
            bool joined = false;
            foreach (DecodeResult known in results)
            {
                Rectangle bounds = known.Bounds;
                if (known.Text != found.Text || bounds.Left > found.Bounds.Right || found.Bounds.Left > bounds.Right)
                    continue;
                // Rows skipped by the step still belong to the symbol.
                if (found.Bounds.Top > bounds.Bottom + step)
                    continue;
                known.Bounds = Rectangle.Union(bounds, found.Bounds);
                joined = true;
                break;
            }
            if (joined)
                continue;
            if (maxResults > 0 && results.Count >= maxResults)
                continue;
            results.Add(found);
        }
        foreach (DecodeResult result in results)
        {
            Rectangle bounds = result.Bounds;
            result.Points = new Point[] { new Point(bounds.Left, bounds.Top), new Point(bounds.Right, bounds.Top), new Point(bounds.Right, bounds.Bottom), new Point(bounds.Left, bounds.Bottom), new Point(bounds.Left, bounds.Top) };
        }
        return results.ToArray();
    }
}

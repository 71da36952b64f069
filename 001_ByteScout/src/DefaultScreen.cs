using System;

/// <summary>
/// Binarizes each row on its own: a threshold is taken from the row's histogram and compared with
/// a sharpened value of every inner pixel. Rows and columns are built on first request and cached.
/// </summary>
internal class DefaultScreen : IPageSource
{
    /// <summary>
    /// 32 bins of 8 grey levels each: value &gt;&gt; 3 picks the bin, so 0..7 land in bin 0 and
    /// 248..255 in bin 31.
    /// </summary>
    private const int HistogramSize = 32;
    private readonly IBitmapSource source;
    private int[] histogram;
    private BitRow[] rows;
    private BitRow[] columns;

    public DefaultScreen(IBitmapSource source)
    {
        this.source = source;
        rows = new BitRow[source.Height];
        columns = new BitRow[source.Width];
    }

    public BitRow GetItem(int index)
    {
        lock (rows)
        {
            if (rows[index] == null)
            {
                BitRow row = new BitRow(source.Width);
                rows[index] = row;
                // The histogram is shared between rows and only touched under the rows lock.
                if (histogram == null)
                    histogram = new int[HistogramSize];
                else
                    Array.Clear(histogram, 0, histogram.Length);
                byte[] pixels = source.GetPixels(index);
                for (int x = 0; x < source.Width; x++)
                {
                    histogram[pixels[x] >> 3]++;
                }
                bool flat;
                int threshold = FindThreshold(histogram, out flat);
                // A row whose histogram has no second peak stays with no bit set.
                if (flat)
                    return row;
                // Each inner pixel is compared as (4 * centre - left - right) / 2. On flat grey 90
                // that is the pixel itself; a pixel darker than both neighbours drops lower. The
                // first and last columns are never set.
                int left = pixels[0];
                int centre = pixels[1];
                for (int x = 1; x < source.Width - 1; x++)
                {
                    int right = pixels[x + 1];
                    int sharpened = centre * 4 - left - right;
                    if (sharpened >> 1 < threshold)
                        row[x] = true;
                    left = centre;
                    centre = right;
                }
            }
            return rows[index];
        }
    }

    public void Reset()
    {
        lock (columns)
        {
            for (int i = 0; i < source.Width; i++)
            {
                columns[i] = null;
            }
        }
    }

    public BitRow GetPage(int index)
    {
        lock (columns)
        {
            if (columns[index] == null)
            {
                BitRow column = new BitRow(source.Height);
                for (int y = 0; y < column.Length; y++)
                {
                    column[y] = GetItem(y)[index];
                }
                columns[index] = column;
            }
            return columns[index];
        }
    }

    /// <summary>
    /// Returns a threshold in grey levels between the peak bin and a second, distance-weighted
    /// peak, or flags the histogram as unusable when the two lie too close together.
    /// </summary>
    private static int FindThreshold(int[] bins, out bool flat)
    {
        int peak = 0;
        int peakCount = 0;
        // Strict > keeps the lowest bin among equal maxima.
        for (int i = 0; i < bins.Length; i++)
        {
            if (bins[i] > peakCount)
            {
                peak = i;
                peakCount = bins[i];
            }
        }
        // bins[i] * (i - peak)^2 favours populated bins far from the peak; the peak scores 0.
        int second = 0;
        int secondScore = 0;
        for (int i = 0; i < bins.Length; i++)
        {
            int distance = i - peak;
            int score = bins[i] * distance * distance;
            if (score > secondScore)
            {
                second = i;
                secondScore = score;
            }
        }
        if (peak > second)
        {
            int swap = peak;
            peak = second;
            second = swap;
        }
        // With 32 bins the two peaks must be more than 2 bins apart.
        if (second - peak <= bins.Length >> 4)
        {
            flat = true;
            return 0;
        }
        int best = second - 1;
        int bestScore = -1;
        // The split scores by its squared distance from the low peak, its distance to the high
        // peak, and how far its bin falls below the peak count.
        for (int i = second - 1; i > peak; i--)
        {
            int fromLow = i - peak;
            int toHigh = second - i;
            int score = fromLow * fromLow * toHigh * (peakCount - bins[i]);
            if (score > bestScore)
            {
                best = i;
                bestScore = score;
            }
        }
        flat = false;
        // Converts the bin back to grey levels: bin 12 gives 96.
        return best << 3;
    }
}

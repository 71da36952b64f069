using System;

/// <summary>
/// Turns a grayscale bitmap into bits, one per pixel: true where the pixel is darker than a
/// threshold taken from its surrounding 8x8 blocks. All rows are computed together on the first
/// GetItem call, and GetPage builds columns from those rows when asked.
/// </summary>
class AdaptiveBinarizer : IPageSource
{
    private const int BlockSize = 8;
    private const int GroupSize = 6;
    private IBitmapSource source;
    /// <summary>
    /// One bit row per pixel row, indexed by y. It is allocated and filled on the first GetItem
    /// call.
    /// </summary>
    private BitRow[] rows;
    /// <summary>
    /// Cache of column bit rows, indexed by x. Each entry is built on first request and cleared by
    /// Reset.
    /// </summary>
    private BitRow[] columns;
    public AdaptiveBinarizer(IBitmapSource bitmap, int mode)
    {
        source = bitmap;
    }
    /// <summary>
    /// The rows must be allocated before CalculateThresholds runs, because ThresholdBlock writes
    /// straight into them.
    /// </summary>
    public BitRow GetItem(int index)
    {
        if (rows == null)
        {
            rows = new BitRow[source.Height];
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = new BitRow(source.Width);
            }
            CalculateThresholds();
        }
        return rows[index];
    }
    /// <summary>
    /// Builds column index by reading bit index from every row. The GetItem call computes all rows
    /// first if they do not exist yet.
    /// </summary>
    public BitRow GetPage(int index)
    {
        if (columns == null)
        {
            columns = new BitRow[source.Width];
        }
        if (columns[index] == null)
        {
            columns[index] = new BitRow(source.Height);
            for (int i = 0; i < columns[index].Length; i++)
            {
                columns[index][i] = GetItem(i)[index];
            }
        }
        return columns[index];
    }
    /// <summary>
    /// Only the cached columns are dropped, so the next GetPage rebuilds them. The rows keep their
    /// computed bits.
    /// </summary>
    public void Reset()
    {
        if (columns == null)
        {
            return;
        }
        lock (columns)
        {
            for (int i = 0; i < source.Width; i++)
            {
                columns[i] = null;
            }
        }
    }
    private void CalculateThresholds()
    {
        // The block count rounds up. A width of 20 gives 2 full blocks with remainder 4, so 3
        // blocks.
        int blocksX = source.Width / 8;
        int remainderX = source.Width % 8;
        if (remainderX != 0)
        {
            blocksX++;
        }
        int blocksY = source.Height / 8;
        if (source.Height % 8 != 0)
        {
            blocksY++;
        }
        int[][] thresholds = ComputeBlockThresholds(blocksX, blocksY);
        ApplyThresholds(blocksX, blocksY, thresholds);
    }
    private int[][] ComputeBlockThresholds(int blocksX, int blocksY)
    {
        int width = source.Width;
        int height = source.Height;
        int[][] thresholds = new int[blocksY][];
        for (int i = 0; i < thresholds.Length; i++)
        {
            thresholds[i] = new int[blocksX];
        }
        for (int y = 0; y < blocksY; y++)
        {
            int top = y * 8;
            // The last block is shifted back so it ends at the image edge, overlapping its
            // neighbour. With height 20 and y=2, top becomes 16, and since 16+8 >= 20 it is set to
            // 12.
            if (top + 8 >= height)
            {
                top = height - 8;
            }
            for (int x = 0; x < blocksX; x++)
            {
                int left = x * 8;
                if (left + 8 >= width)
                {
                    left = width - 8;
                }
                int sum = 0;
                int min = 255;
                int max = 0;
                for (int dy = 0; dy < 8; dy++)
                {
                    byte[] pixels = source.GetPixels(top + dy);
                    for (int dx = 0; dx < 8; dx++)
                    {
                        int value = pixels[left + dx] & 0xFF;
                        sum += value;
                        if (value < min)
                        {
                            min = value;
                        }
                        if (value > max)
                        {
                            max = value;
                        }
                    }
                }
                int threshold;
                // A block with enough contrast uses its mean, because 8x8 is 64 pixels and >>6
                // divides by 64. For example, a sum of 6400 gives 100.
                if (max - min > 24)
                {
                    threshold = sum >> 6;
                }
                else if (max < 50)
                {
                    // A flat dark block gets a threshold above every pixel in it, so the whole
                    // block turns black. For example, max 40 gives 81.
                    threshold = (max << 1) + 1;
                }
                else if (min > 200)
                {
                    // A flat bright block gets a threshold below every pixel in it, so the whole
                    // block stays white. For example, min 220 gives 109.
                    threshold = (min >> 1) - 1;
                }
                else
                {
                    // Any other flat block uses half its minimum, so all of it stays white. For
                    // example, min 100 gives 50.
                    threshold = min >> 1;
                }
                thresholds[y][x] = threshold;
            }
        }
        return thresholds;
    }
    /// <summary>
    /// Each block threshold is replaced by the mean of a 5x5 block neighbourhood. On large images
    /// that mean is also blended with a 6x6-block group mean, and then the block's pixels are
    /// written.
    /// </summary>
    private void ApplyThresholds(int blocksX, int blocksY, int[][] blockThresholds)
    {
        int height = source.Height;
        int width = source.Width;
        int[,] averages = new int[blocksY, blocksX];
        // Each dimension gets one extra slot to hold a partial trailing group.
        int[,] groupAverages = new int[blocksY / 6 + 1, blocksX / 6 + 1];
        for (int y = 0; y < blocksY; y++)
        {
            for (int x = 0; x < blocksX; x++)
            {
                // The window centre is clamped so all 5x5 blocks stay inside the grid. With
                // blocksX=10, x=0 uses centre 2 and x=9 uses centre 7, covering blocks 5..9.
                int centerX = ((x <= 1) ? 2 : x);
                centerX = ((centerX >= blocksX - 2) ? (blocksX - 3) : centerX);
                int centerY = ((y <= 1) ? 2 : y);
                centerY = ((centerY >= blocksY - 2) ? (blocksY - 3) : centerY);
                int sum = 0;
                for (int offset = -2; offset <= 2; offset++)
                {
                    if (centerY + offset >= 0 && centerX - 2 >= 0)
                    {
                        int[] blockRow = blockThresholds[centerY + offset];
                        sum += blockRow[centerX - 2];
                        sum += blockRow[centerX - 1];
                        sum += blockRow[centerX];
                        sum += blockRow[centerX + 1];
                        sum += blockRow[centerX + 2];
                    }
                }
                // The divisor is always 25, even if some rows were skipped, and integer division
                // truncates.
                int average = sum / 25;
                averages[y, x] = average;
            }
        }
        int groupsY = blocksY / 6;
        int groupsX = blocksX / 6;
        // Group blending applies only with more than two groups each way, which needs at least 18
        // blocks (144 pixels) per side.
        bool useGroups = groupsY > 2 && groupsX > 2;
        if (useGroups)
        {
            for (int y = 0; y < blocksY; y++)
            {
                for (int x = 0; x < blocksX; x++)
                {
                    int value = averages[y, x];
                    int groupX = x / 6;
                    int groupY = y / 6;
                    groupAverages[groupY, groupX] += value;
                }
            }
            for (int gy = 0; gy < blocksY / 6 + 1; gy++)
            {
                for (int gx = 0; gx < blocksX / 6 + 1; gx++)
                {
                    // Each group sum is divided by the number of blocks the group really holds.
                    // With blocksX=20, gx=3 counts 2 blocks. With blocksX=18, gx=3 counts 0 and is
                    // skipped.
                    int countY = Math.Min(6, blocksY - gy * 6);
                    int countX = Math.Min(6, blocksX - gx * 6);
                    if (countY > 0 && countX > 0)
                    {
                        groupAverages[gy, gx] = groupAverages[gy, gx] / countY / countX;
                    }
                }
            }
        }
        for (int y = 0; y < blocksY; y++)
        {
            // The same edge clamping as in ComputeBlockThresholds applies. Overlapping edge blocks
            // are written later and overwrite bits set by the block before them.
            int top = y * 8;
            if (top + 8 >= height)
            {
                top = height - 8;
            }
            for (int x = 0; x < blocksX; x++)
            {
                int left = x * 8;
                if (left + 8 >= width)
                {
                    left = width - 8;
                }
                int threshold = averages[y, x];
                if (useGroups)
                {
                    int groupX = x / 6;
                    int groupY = y / 6;
                    float groupAverage = groupAverages[groupY, groupX];
                    // The local and group values are averaged, with halves rounded away from zero.
                    // For example, 100 and 101 give 101.
                    threshold = (int)Math.Round((double)(threshold + groupAverage) / 2.0, 0, MidpointRounding.AwayFromZero);
                }
                ThresholdBlock(top, left, threshold);
            }
        }
    }
    /// <summary>
    /// A pixel is set to true only when it is strictly below the threshold. A pixel equal to the
    /// threshold stays false.
    /// </summary>
    private void ThresholdBlock(int top, int left, int threshold)
    {
        for (int i = 0; i < 8; i++)
        {
            byte[] pixels = source.GetPixels(top + i);
            BitRow row = rows[top + i];
            for (int j = 0; j < 8; j++)
            {
                int value = pixels[left + j] & 0xFF;
                row[left + j] = value < threshold;
            }
        }
    }
}

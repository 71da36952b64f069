/*
 * Holds three binarizers. ClusterDitherSampler runs the base ThresholdSampler setup and then,
 * using an integral image, marks small disks in OutputRows around points whose four surrounding
 * windows sum past a threshold. PassthroughSampler and DefaultSampler expose the image as lazily
 * built, cached bit rows (returned by ReadColumn) and bit columns (GetCachedColumn), each column
 * being assembled bit by bit from those rows. The first marks bytes equal to zero; the second
 * applies a per-row histogram threshold to an edge-sharpened value. Row caches persist for the
 * object's lifetime, while ClearCache drops only the column caches.
 */
using System;

internal class ClusterDitherSampler : ThresholdSampler
{
    /// <summary>
    /// Image size, captured by Binarization and used by FillPixel for clipping; both stay zero
    /// until Binarization runs.
    /// </summary>
    private int cols;
    private int rows;
    public int WindowSize { get; set; }
    public float Threshold { get; set; }
    public ClusterDitherSampler(ISampleSource source, int blockSize) : base(source, blockSize)
    {
        // With these defaults a point needs its windows to total at least 1.1 * 36 = 39.6, and
        // each mark is a disk of radius 6 / 4 = 1.
        WindowSize = 6;
        Threshold = 1.1f;
    }

    protected override void InitializeBlocks()
    {
        base.InitializeBlocks();
        Binarization();
    }

    private void Binarization()
    {
        cols = Source.Width;
        rows = Source.Height;
        int[][] integralImage = IntegralImage.BuildIntegralImage(this, cols, rows);
        int r = WindowSize;
        float picked_k = Threshold * r * r;
        // t walks columns and s rows, keeping r pixels from every edge so the four windows stay
        // inside the image.
        for (int t = r; t < cols - r; t++)
        {
            for (int s = r; s < rows - r; s++)
            {
                // Only points whose own 1-by-1 box sums to zero or less are candidates.
                if (IntegralImage.BoxSum(integralImage, t, s, 1, 1) <= 0)
                {
                    // Four r-sized boxes whose origins sit r to the left, r above, both, or at the
                    // point itself, covering the area around (t, s).
                    int pixelSum00 = IntegralImage.BoxSum(integralImage, t - r, s - r, r, r);
                    int pixelSum01 = IntegralImage.BoxSum(integralImage, t, s - r, r, r);
                    int pixelSum10 = IntegralImage.BoxSum(integralImage, t - r, s, r, r);
                    int pixelSum11 = IntegralImage.BoxSum(integralImage, t, s, r, r);
                    // The int sum is compared with a float, so with defaults it must reach 40 or
                    // more.
                    if (pixelSum00 + pixelSum01 + pixelSum10 + pixelSum11 >= picked_k)
                        FillArea(t, s, r / 4);
                }
            }
        }
    }

    private void FillArea(int x, int y, int radius)
    {
        // Disk test: with radius 1, only the centre and its four direct neighbours satisfy dx*dx +
        // dy*dy <= 1, so five pixels are set; radius 0 (WindowSize below 4) sets just the centre.
        int squaredRadius = radius * radius;

        for (int deltaY = -radius; deltaY <= radius; deltaY++)
        {
            for (int deltaX = -radius; deltaX <= radius; deltaX++)
            {
                if (deltaX * deltaX + deltaY * deltaY <= squaredRadius)
                {
                    FillPixel(x + deltaX, y + deltaY);
                }
            }
        }
    }
    private void FillPixel(int x, int y)
    {
        // Disks near the edge are clipped rather than written outside OutputRows.
        if (x < 0 || y < 0 || x >= cols || y >= rows) return;
        OutputRows[y][x] = true;
    }
}

internal class PassthroughSampler : ColumnSource
{
    private readonly ISampleSource image;
    private BitSet[] rows;
    private BitSet[] cols;

    public PassthroughSampler(ISampleSource image)
    {
        this.image = image;
        rows = new BitSet[image.Height];
        cols = new BitSet[image.Width];
    }

    /// <summary>
    /// Returns row number row as bits, true where the source byte is 0; the row is built once under
    /// the rows lock and then reused.
    /// </summary>
    public BitSet ReadColumn(int row)
    {
        int rowsIndex;
        lock (rows)
        {
            rowsIndex = row;

            if (rows[rowsIndex] == null)
            {
                rows[rowsIndex] = new BitSet(image.Width);
                var rowArray = image.GetRow(row);
                for (int j = 0; j < image.Width; j++)
                {
                    rows[rowsIndex][j] = rowArray[j] == 0;
                }
            }

            return rows[rowsIndex];
        }
    }
    
    /// <summary>
    /// Drops only the per-column bit sets; the per-row bits built by ReadColumn stay cached.
    /// </summary>
    public void ClearCache()
    {
        lock (cols)
        {
            for (int i = 0; i < image.Width; i++)
            {
                cols[i] = null;
            }
        }
    }

    public BitSet GetCachedColumn(int column)
    {
        int colsIndex;
        // Locks are always taken cols then rows here, and ReadColumn never takes the cols lock.
        lock (cols)
        {
            colsIndex = column;

            if (cols[colsIndex] == null)
            {
                cols[colsIndex] = new BitSet(image.Height);
                for (int j = 0; j < cols[colsIndex].Length; j++)
                {
                    // Each bit comes from a full row built by ReadColumn, so the first column
                    // requested can build every row.
                    cols[colsIndex][j] = ReadColumn(j)[column];
                }
            }

            return cols[colsIndex];
        }
    }
}

internal class DefaultSampler : ColumnSource
{
    private const int localHistSize = 32;
    private ISampleSource image;
    /// <summary>
    /// Scratch histogram shared by all rows; it is touched only inside the rowsArray lock, so
    /// concurrent row builds cannot mix counts.
    /// </summary>
    private int[] localHist;
    private BitSet[] rowsArray;
    private BitSet[] colsArray;

    public DefaultSampler(ISampleSource image)
    {
        this.image = image;
        rowsArray = new BitSet[image.Height];
        colsArray = new BitSet[image.Width];
    }

    public BitSet ReadColumn(int r)
    {
        lock (rowsArray)
        {
            int rowsIndex = r;

            if (rowsArray[rowsIndex] == null)
            {
                rowsArray[rowsIndex] = new BitSet(image.Width);
                if(localHist == null){
                    localHist = new int[localHistSize];
                }else{
                    Array.Clear(localHist, 0, localHist.Length);//明示的に0クリア。初期化処理のコストは誤差範囲
                }
                byte[] arraysRow = image.GetRow(r);
                for (int i = 0; i < image.Width; i++)
                {
                    byte value = arraysRow[i];
                    // Eight grey levels per bin, so 0..255 maps to bins 0..31.
                    localHist[value >> 3]++;
                }
                bool binarizeWarn;
                int binarizeResult = CalcMaxPointOfSigmaClasses(localHist, out binarizeWarn);
                if (binarizeWarn)
                {
                    // The empty row is already stored in the cache, so this row stays all false on
                    // later calls too.
                    return rowsArray[rowsIndex];
                }//ヒストグラムの分散が小さすぎる場合

                byte[] c = arraysRow;
                int b = c[0];
                int p = c[1];
                int diff;
                // Columns 0 and Width - 1 lack two neighbours and are never set.
                for (int i = 1; i < image.Width - 1; i++)
                {
                    int n = c[i + 1]; //right value

                    // For a flat run where all three equal v, diff = 2v and diff >> 1 = v, so the
                    // test reduces to comparing the pixel with the threshold; e.g. 20 between two
                    // 100s gives -120, shifted -60, set for any threshold of 0 or more, while 100
                    // amid 100s with threshold 96 stays clear.
                    diff = p * 4 - b - n; //center value * 4 - left value - right value
                    if (diff >> 1 < binarizeResult)
                    {
                        rowsArray[rowsIndex][i] = true;
                    }

                    b = p;
                    p = n;
                }
            }
            return rowsArray[rowsIndex];
        }
    }

    public void ClearCache()
    {
        lock(colsArray){
            for(int i = 0; i < image.Width; i++){
                colsArray[i] = null;
            }
        }
    }

    public BitSet GetCachedColumn(int column)
    {
        // Takes the colsArray lock and then, through ReadColumn, the rowsArray lock, the same
        // order PassthroughSampler uses.
        lock (colsArray)
        {
            int colsIndex = column;

            if (colsArray[colsIndex] == null)
            {
                colsArray[colsIndex] = new BitSet(image.Height);
                for (int j = 0; j < colsArray[colsIndex].Length; j++)
                {
                    colsArray[colsIndex][j] = ReadColumn(j)[column];
                }
            }

            return colsArray[colsIndex];
        }
    }

    /// <summary>
    /// Finds two histogram peaks and a valley between them, returning the valley's bin scaled back
    /// to grey levels.
    /// </summary>
    private static int CalcMaxPointOfSigmaClasses(int[] hist, out bool invalid)// not byte[]
    {
        int c = 0;
        int max = 0;
        for (int t = 0; t < hist.Length; t++)
        {
            if (hist[t] > max)
            {
                c = t;
                max = hist[t];
            }
        }

        // Holds the count of the tallest bin, used below as the reference height for valley depth.
        int weighted_sum = max;
        int max_class_position = 0;
        int max_class_value = 0;

        for (int i = 0; i < hist.Length; i++)
        {
            int weight = i - c;
            // Squared distance from the first peak weighs far bins up; e.g. with the peak at bin
            // 4, bin 20 holding 50 pixels scores 50 * 256 = 12800.
            int val = hist[i] * weight * weight;
            if (val > max_class_value)
            {
                max_class_position = i;
                max_class_value = val;
            }
        }
        if (c > max_class_position)
        {
            int tmp = c; c = max_class_position; max_class_position = tmp;
        }
        // hist.Length >> 4 is 2 for 32 bins, so peaks two or fewer bins apart mark the row
        // invalid.
        if ((max_class_position - c) <= (hist.Length >> 4))
        {// 偏ったhistogram
            invalid = true;
            return 0;
        }
        int result = max_class_position - 1;
        int target_max = -1;
        //割れ目の最大位置探し。
        for (int pos = max_class_position - 1; pos > c; pos--)
        {
            int wd = pos - c;
            int wk = max_class_position - pos;
            // Favours bins far from the lower peak (squared), away from the upper one, and much
            // lower than the tallest bin; hist[pos] never exceeds weighted_sum, so target is at
            // least 0 and the first pos tried always replaces the -1 start.
            int target = wd * wd * wk * (weighted_sum - hist[pos]);
            if (target > target_max)
            {
                result = pos;
                target_max = target;
            }
        }

        invalid = false;
        // Shifting by 3 gives the bin's lowest grey level, e.g. bin 12 becomes 96.
        return (result) << 3;
    }
}

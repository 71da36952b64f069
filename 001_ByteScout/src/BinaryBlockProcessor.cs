/*
 * Turns a grayscale bitmap into one bit row per scan line, where a set bit marks a pixel darker
 * than its local threshold. Construction runs Initialize, which takes a direct path for images
 * holding only 0 and 255. Otherwise it computes a threshold per 8×8 block, smooths them over 5×5
 * blocks, optionally blends in the mean of larger block groups, and binarizes each block. Each
 * stage finishes over all block rows before the next starts, since smoothing reads neighbouring
 * rows.
 */
using System;

internal class BinaryBlockProcessor : IPageSource, IReadyState {
    private const int BlockSize = 8;
    protected int threshold;
    protected IBitmapSource source;
    protected BitRow[] rows;
    /// <summary>
    /// Columns built on demand by GetPage, null until first asked for; the array also serves as the
    /// lock.
    /// </summary>
    private BitRow[] columns;
    /// <summary>
    /// Blocks per side of a group whose mean is blended into each block's threshold; 1 turns the
    /// blend off.
    /// </summary>
    protected int groupSize = 6;

    public BinaryBlockProcessor(IBitmapSource source, int threshold) {
        this.source = source;
        this.threshold = threshold;
        rows = new BitRow[this.source.Height];
        columns = new BitRow[this.source.Width];
        for (int i = 0; i < rows.Length; i++) {
            rows[i] = new BitRow(this.source.Width);
        }
        // Virtual call: a subclass override runs here, before the subclass constructor body.
        Initialize();
    }

    public BitRow GetItem(int index) {
        return rows[index];
    }

    /// <summary>
    /// Drops every cached column so the next GetPage rebuilds it from the current rows.
    /// </summary>
    public void Reset() {
        lock (columns) {
            for (int i = 0; i < source.Width; i++) {
                columns[i] = null;
            }
        }
    }

    /// <summary>
    /// The first request copies bit index from every row into a new column and caches it; the lock
    /// keeps two callers from building it at once.
    /// </summary>
    public BitRow GetPage(int index) {
        lock (columns) {
            if (columns[index] == null) {
                BitRow column = new BitRow(source.Height);
                for (int y = 0; y < column.Length; y++) {
                    column[y] = GetItem(y)[index];
                }
                columns[index] = column;
            }
            return columns[index];
        }
    }

    protected virtual void Initialize() {
        if (IsAllBinary()) {
            return;
        }
        int width = source.Width;
        int height = source.Height;
        // Rounds up so a partial edge block still gets a threshold, e.g. width 20 gives 3 block
        // columns.
        int blockColumns = width / BlockSize;
        if (width % BlockSize != 0) {
            blockColumns++;
        }
        int blockRows = height / BlockSize;
        if (height % BlockSize != 0) {
            blockRows++;
        }
        int[][] thresholds = ComputeThresholds(blockColumns, blockRows);
        SmoothAndApply(blockColumns, blockRows, thresholds);
    }

    private bool IsAllBinary() {
        BinaryChecker checker = new BinaryChecker();
        checker.owner = this;
        checker.allBinary = true;
        // Row ranges run in parallel and only ever write false to the shared flag, so one range
        // finding gray makes the whole check fail.
        ParallelRunner.ForRanges(0, source.Height, -1, 100, new Action<ParallelRunner.IndexRange>(checker.CheckRange));
        return checker.allBinary;
    }

    private int[][] ComputeThresholds(int blockColumns, int blockRows) {
        ThresholdCalculator calculator = new ThresholdCalculator();
        calculator.owner = this;
        calculator.blockCount = blockColumns;
        calculator.width = source.Width;
        calculator.height = source.Height;
        calculator.thresholds = new int[blockRows][];
        for (int i = 0; i < calculator.thresholds.Length; i++) {
            calculator.thresholds[i] = new int[calculator.blockCount];
        }
        ParallelRunner.For(0, blockRows, new Action<int>(calculator.ComputeThreshold));
        return calculator.thresholds;
    }

    private void SmoothAndApply(int blockColumns, int blockRows, int[][] thresholds) {
        Smoother smoother = new Smoother();
        smoother.blockColumns = blockColumns;
        smoother.blockRows = blockRows;
        smoother.integralSums = thresholds;
        smoother.owner = this;
        smoother.width = source.Width;
        smoother.height = source.Height;
        smoother.smoothed = new double[smoother.blockRows, smoother.blockColumns];
        smoother.groupAverages = null;
        if (groupSize > 1) {
            // One extra slot per direction holds leftover blocks, e.g. 20 block rows with
            // groupSize 6 give groups 0 to 3, the last with 2 rows.
            smoother.groupAverages = new double[smoother.blockRows / groupSize + 1, smoother.blockColumns / groupSize + 1];
        }
        ParallelRunner.For(0, smoother.blockRows, new Action<int>(smoother.FilterRow));
        int groupRows = smoother.blockRows / groupSize;
        int groupColumns = smoother.blockColumns / groupSize;
        // Blending needs more than two full groups in each direction; otherwise smoothed
        // thresholds are applied unchanged.
        smoother.useAverages = groupSize > 1 && groupRows > 2 && groupColumns > 2;
        if (smoother.useAverages) {
            for (int row = 0; row < smoother.blockRows; row++) {
                for (int column = 0; column < smoother.blockColumns; column++) {
                    double value = smoother.smoothed[row, column];
                    smoother.groupAverages[row / groupSize, column / groupSize] += value;
                }
            }
            // A slot holding no blocks, as when the block count divides evenly by groupSize, stays
            // zero and is never read.
            for (int row = 0; row < smoother.blockRows / groupSize + 1; row++) {
                for (int column = 0; column < smoother.blockColumns / groupSize + 1; column++) {
                    // Each group is divided by the blocks it holds, so a partial group at the right
                    // or bottom edge is averaged over its own blocks.
                    int groupRowCount = Math.Min(groupSize, smoother.blockRows - row * groupSize);
                    int groupColumnCount = Math.Min(groupSize, smoother.blockColumns - column * groupSize);
                    if (groupRowCount > 0 && groupColumnCount > 0) {
                        smoother.groupAverages[row, column] = smoother.groupAverages[row, column] / groupRowCount / groupColumnCount;
                    }
                }
            }
        }
        // Runs only after every group mean is final, because each block reads its group's mean.
        ParallelRunner.For(0, smoother.blockRows, new Action<int>(smoother.ApplyRow));
    }

    /// <summary>
    /// A negative top or left, from an image smaller than a block, skips the rows or columns before
    /// zero.
    /// </summary>
    private void BinarizeBlock(int top, int left, double blockThreshold) {
        int startY = top < 0 ? -top : 0;
        int startX = left < 0 ? -left : 0;
        for (int y = startY; y < BlockSize; y++) {
            byte[] pixels = source.GetPixels(top + y);
            BitRow row = rows[top + y];
            for (int x = startX; x < BlockSize; x++) {
                int value = pixels[left + x] & 255;
                // A bit is set only when the threshold exceeds the pixel, e.g. threshold 101 sets
                // 100 but not 101; an unrounded 100.4 also sets 100.
                row[left + x] = blockThreshold - value * 1d > double.Epsilon;
            }
        }
    }

    public bool IsReady {
        get {
            return true;
        }
    }

    private sealed class BinaryChecker {
        public BinaryBlockProcessor owner;
        public bool allBinary;

        internal void CheckRange(ParallelRunner.IndexRange range) {
            for (int y = range.Start; y < range.End; y++) {
                byte[] pixels = owner.source.GetPixels(y);
                BitRow row = owner.rows[y];
                for (int x = 0; x < pixels.Length; x++) {
                    byte value = pixels[x];
                    // The first gray value ends this row and marks the image non-binary; the bits
                    // written so far are later overwritten by block binarization.
                    if (value > 0 && value < 255) {
                        allBinary = false;
                        break;
                    }
                    // Black (0) becomes a set bit, matching the dark-is-set rule of the block
                    // path.
                    row[x] = value == 0;
                }
            }
        }
    }

    private sealed class ThresholdCalculator {
        public int height;
        public int width;
        public BinaryBlockProcessor owner;
        public int[][] thresholds;
        public int blockCount;

        internal void ComputeThreshold(int blockRow) {
            int top = blockRow * BlockSize;
            // The last block is moved back to end at the image edge, e.g. height 20 puts block row
            // 2 at top 12, overlapping row 1; an image shorter than 8 gives a negative top.
            if (top + BlockSize >= height) {
                top = height - BlockSize;
            }
            int startY = top < 0 ? -top : 0;
            for (int blockColumn = 0; blockColumn < blockCount; blockColumn++) {
                int left = blockColumn * BlockSize;
                if (left + BlockSize >= width) {
                    left = width - BlockSize;
                }
                int startX = left < 0 ? -left : 0;
                int sum = 0;
                int min = 255;
                int max = 0;
                for (int y = startY; y < BlockSize; y++) {
                    byte[] pixels = owner.source.GetPixels(top + y);
                    for (int x = startX; x < BlockSize; x++) {
                        int value = pixels[left + x] & 255;
                        sum += value;
                        if (value < min) {
                            min = value;
                        }
                        if (value > max) {
                            max = value;
                        }
                    }
                }
                // Counts only visited pixels, e.g. height 5 gives startY 3 and 8 × 5 = 40 pixels.
                int count = (BlockSize - startX) * (BlockSize - startY);
                int result;
                // With enough contrast the block mean splits dark from light; the branches below
                // handle flat blocks.
                if (max - min > owner.threshold) {
                    result = sum / count;
                }
                else if (max < 50) {
                    result = max * 2 + 1;
                }
                else if (min > 200) {
                    result = min / 2 - 1;
                }
                else {
                    result = min / 2;
                }
                thresholds[blockRow][blockColumn] = result;
            }
        }
    }

    private sealed class Smoother {
        public int height;
        public int width;
        public int blockColumns;
        public int blockRows;
        /// <summary>
        /// Holds the per-block thresholds from ComputeThresholds.
        /// </summary>
        public int[][] integralSums;
        public BinaryBlockProcessor owner;
        public double[,] smoothed;
        public bool useAverages;
        public double[,] groupAverages;

        internal void FilterRow(int blockRow) {
            for (int blockColumn = 0; blockColumn < blockColumns; blockColumn++) {
                // The window centre is pulled at least two blocks inside the grid, so edge blocks
                // share a window and no index passes the far edge.
                int centerColumn = blockColumn > 1 ? blockColumn : 2;
                centerColumn = centerColumn < blockColumns - 2 ? centerColumn : blockColumns - 3;
                int centerRow = blockRow > 1 ? blockRow : 2;
                centerRow = centerRow < blockRows - 2 ? centerRow : blockRows - 3;
                int sum = 0;
                int count = 0;
                for (int offset = -2; offset <= 2; offset++) {
                    if (centerRow + offset >= 0 && centerColumn - 2 >= 0) {
                        int[] row = integralSums[centerRow + offset];
                        sum += row[centerColumn - 2];
                        sum += row[centerColumn - 1];
                        sum += row[centerColumn];
                        sum += row[centerColumn + 1];
                        sum += row[centerColumn + 2];
                        count += 5;
                    }
                }
                double divisor = 25d;
                if (owner.groupSize == 1) {
                    divisor = count * 1d;
                }
                double average = sum / divisor;
                // With fewer than five block columns no window fits, and the block keeps its own
                // threshold.
                if (count == 0) {
                    smoothed[blockRow, blockColumn] = integralSums[blockRow][blockColumn];
                }
                else {
                    smoothed[blockRow, blockColumn] = average;
                }
            }
        }

        internal void ApplyRow(int blockRow) {
            // Uses the same clamped origins as ComputeThreshold, so each threshold is applied to
            // the pixels it was measured on.
            int top = blockRow * BlockSize;
            if (top + BlockSize >= height) {
                top = height - BlockSize;
            }
            for (int blockColumn = 0; blockColumn < blockColumns; blockColumn++) {
                int left = blockColumn * BlockSize;
                if (left + BlockSize >= width) {
                    left = width - BlockSize;
                }
                double value = smoothed[blockRow, blockColumn];
                if (useAverages) {
                    double groupAverage = groupAverages[blockRow / owner.groupSize, blockColumn / owner.groupSize];
                    // Blends with the group mean, rounding half away from zero, e.g. 100.4 and 101
                    // give 100.7, then 101.
                    value = (int)Math.Round((value + groupAverage) / 2d, 0, MidpointRounding.AwayFromZero);
                }
                owner.BinarizeBlock(top, left, value);
            }
        }
    }
}

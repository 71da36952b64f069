/*
 * Binarizes every row of a pixel source against a threshold once, in the constructor. It serves
 * those rows directly and builds columns from them lazily. Rows are computed in ranges through
 * ParallelRunner, and the column cache is guarded by a lock on the columns array.
 */
using System;

internal class ThresholdScreen : IPageSource, IReadyState
{
    protected IBitmapSource source;
    protected BitRow[] cells;
    private BitRow[] columns;
    protected readonly int threshold = 127;

    public ThresholdScreen(IBitmapSource source, int threshold = 127)
    {
        this.source = source;
        this.threshold = threshold;


        this.cells = new BitRow[this.source.Height];
        this.columns = new BitRow[this.source.Width];
        int index = 0;
        while (index < this.cells.Length)
        {
            this.cells[index] = new BitRow(this.source.Width);
            ++index;
        }

        // Rows must be allocated before this call, because ProcessRange writes into them.
        this.ComputeParallel();
    }

    public BitRow GetItem(int index)
    {
        return this.cells[index];
    }

    public void Reset()
    {
        lock (this.columns)
        {
            for (int index = 0; index < this.source.Width; ++index)
                this.columns[index] = null;
        }
    }

    public BitRow GetPage(int index)
    {
        lock (this.columns)
        {
            // A column is built once from all rows and kept until Reset.
            if (this.columns[index] == null)
            {
                BitRow column = new BitRow(this.source.Height);
                for (int row = 0; row < column.Length; ++row)
                    column[row] = this.GetItem(row)[index];
                this.columns[index] = column;
            }
            return this.columns[index];
        }
    }

    protected virtual void ComputeParallel()
    {
        ParallelRunner.ForRanges(0, this.source.Height, -1, 100, new Action<ParallelRunner.IndexRange>(ProcessRange));
    }

    public bool SupportsParallel
    {
        get
        {
            return true;
        }
    }

    bool IReadyState.IsReady
    {
        get
        {
            // Always true, since SupportsParallel is constant.
            return SupportsParallel;
        }
    }

    private void ProcessRange(ParallelRunner.IndexRange range)
    {
        for (int row = range.Start; row < range.End; ++row)
        {
            byte[] pixels = this.source.GetPixels(row);
            BitRow cellRow = this.cells[row];
            for (int x = 0; x < pixels.Length; ++x)
            {
                // Only pixels strictly below the threshold are marked: with 127, a value of 127
                // stays unmarked, and no cell is ever cleared here.
                if (pixels[x] < this.threshold)
                    cellRow[x] = true;
            }
        }
    }
}

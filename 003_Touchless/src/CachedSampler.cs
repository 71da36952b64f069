/*
 * Thresholds a grayscale sample source into bit rows once, during construction, by passing row
 * ranges to a parallel loop that runs BuildRows. After that it returns those rows directly. It
 * also builds vertical bit columns on request, caching them under a lock until ClearCache empties
 * the cache.
 */
using System;


internal class CachedSampler : ColumnSource, IBitmapSampler
{

    protected ISampleSource source;

    /// <summary>
    /// Indexed by row despite the name: entry y holds Width bits for image row y, filled only by
    /// BuildRows.
    /// </summary>
    protected BitSet[] Columns;

    private BitSet[] columnCache;

    protected readonly int threshold = 127;


    public CachedSampler(ISampleSource source, int threshold = 127)
    {
        this.source = source;
        this.threshold = threshold;
        this.Columns = new BitSet[this.source.Height];
        this.columnCache = new BitSet[this.source.Width];
        for (int i = 0; i < this.Columns.Length; i++)
        {
            this.Columns[i] = new BitSet(this.source.Width);
        }

        this.StartParallelBuild();
    }


    public BitSet ReadColumn(int index)
    {
        return this.Columns[index];
    }


    public void ClearCache()
    {
        lock (this.columnCache)
        {
            for (int i = 0; i < this.source.Width; i++)
            {
                this.columnCache[i] = null;
            }
        }
    }


    /// <summary>
    /// Bit y of the result is taken from row y, so the first request for a column costs Height
    /// reads. Later requests return the same cached BitSet until ClearCache runs.
    /// </summary>
    public BitSet GetCachedColumn(int index)
    {
        lock (this.columnCache)
        {
            if (this.columnCache[index] == null)
            {
                BitSet bits = new BitSet(this.source.Height);
                for (int i = 0; i < bits.Length; i++)
                {
                    bits[i] = this.ReadColumn(i)[index];
                }

                this.columnCache[index] = bits;
            }

            return this.columnCache[index];
        }
    }


    protected virtual void StartParallelBuild()
    {
        Parallel.ParallelForRanges(0, this.source.Height, -1, 100, new Action<Parallel.IndexRange>(this.BuildRows));
    }


    public bool IsThreadSafe
    {
        get
        {
            return true;
        }
    }


    private void BuildRows(Parallel.IndexRange range)
    {
        for (int i = range.Start; i < range.End; i++)
        {
            byte[] values = this.source.GetRow(i);
            BitSet bits = this.Columns[i];
            for (int j = 0; j < values.Length; j++)
            {
                int value = values[j];
                // Only pixels strictly darker than the threshold are set: with 127, a value of 100
                // sets the bit and 127 leaves it clear.
                if (value < this.threshold)
                {
                    bits[j] = true;
                }
            }
        }
    }
}

/*
 * Smooths a thresholded image in one of two ways, chosen by two flags. With UseMedian set, a
 * median filter (a 5-pixel cross, or 3x3 with UseMorphology) rewrites the grayscale source rows
 * before the base InitializeBlocks runs. Otherwise, after the base call, a majority vote (four
 * pixels down a column, or 3x3 with UseMorphology) flips bits in OutputRows. Exactly one of the
 * two stages runs per call, and each filter records its changes and writes them only after the
 * full scan, so every decision reads unfiltered neighbours.
 */
using System;
using System.Collections.Generic;

    #region ThresholdingFilter

internal class DiffusionSampler : ThresholdSampler
{
    /// <summary>
    /// One deferred write to the source: the median value for pixel (X, Y).
    /// </summary>
    struct PixelChange {
        public int X;
        public int Y;
        public byte Value;
    }

    public bool UseMedian;
    public bool UseMorphology;

    public DiffusionSampler(ISampleSource source, int blockSize) : base(source, blockSize)
    {
    }

    protected override void InitializeBlocks()
    {
        if (UseMedian)
        {
            if (UseMorphology)
                FairBinarization2();
            else
                FairBinarization();
        }
        // The median filters change Source and so run before this call; the votes change
        // OutputRows and so run after it.
        base.InitializeBlocks();
        if (!UseMedian)
        {
            if (UseMorphology)
                NeighborhoodVote();
            else
                VerticalVote();
        }
    }

    private void FairBinarization()
    {
        // Changes are collected instead of written at once, so later windows in the scan still see
        // original values rather than already-filtered ones.
        var changes = new LinkedList<PixelChange>();
        var dString = new byte[5];
        // Row 0, the last row and both edge columns are never changed, since their windows would
        // reach outside the image.
        for (int i = 1; i < Source.Height - 1; i++)
        {
            var d = dString;
            var f = Source.GetRow(i - 1);
            var g = Source.GetRow(i);
            var v = Source.GetRow(i + 1);

            for (int k = 1; k < Source.Width - 1; k++)
            {
                d[0] = f[k];
                d[1] = g[k - 1];
                d[2] = g[k];
                d[3] = g[k + 1];
                d[4] = v[k];
                // Sorting the reused five-byte buffer in place puts the median at index 2; e.g.
                // 10, 200, 30, 40, 50 sort to 10, 30, 40, 50, 200, giving 40.
                Array.Sort(d);
                var med = d[2];
                if (med != g[k]) { changes.AddLast(new PixelChange() { X = k, Y = i, Value = med }); };
            }
        }
        foreach (var bf in changes)
        {
            // Writes into the array GetRow returns for that row.
            Source.GetRow(bf.Y)[bf.X] = bf.Value;
        }
    }
    
    private void FairBinarization2()
    {
        var changes = new LinkedList<PixelChange>();
        var dString = new byte[9];
        for (int i = 1; i < Source.Height - 1; i++)
        {
            var d = dString;
            var f = Source.GetRow(i - 1);
            var g = Source.GetRow(i);
            var v = Source.GetRow(i + 1);

            for (int k = 1; k < Source.Width - 1; k++)
            {
                d[0] = f[k - 1];
                d[1] = f[k];
                d[2] = f[k + 1];
                
                d[3] = g[k - 1];
                d[4] = g[k];
                d[5] = g[k + 1];
                
                d[6] = v[k - 1];
                d[7] = v[k];
                d[8] = v[k + 1];

                Array.Sort(d);
                // Middle of nine sorted values: a lone bright pixel among eight dark ones is
                // replaced by a dark value.
                var med = d[4];
                if (med != g[k]) { changes.AddLast(new PixelChange() { X = k, Y = i, Value = med }); };
            }
        }
        foreach (var bf in changes)
        {
            Source.GetRow(bf.Y)[bf.X] = bf.Value;
        }
    }

    private void VerticalVote()
    {
        int cols = Source.Width;
        int rows = Source.Height;
        var clears = new LinkedList<OptionalPoint>();
        var sets = new LinkedList<OptionalPoint>();
        // Stops at rows - 3 because each window reads two rows below y.
        for (int y = 1; y < rows - 2; y++)
        {
            BitSet above = OutputRows[y - 1];
            BitSet current = OutputRows[y];
            BitSet below = OutputRows[y + 1];
            BitSet below2 = OutputRows[y + 2];
            for (int x = 1; x < cols - 1; x++)
            {
                int count = 0;
                if (above[x]) count++;
                if (current[x]) count++;
                if (below[x]) count++;
                if (below2[x]) count++;
                // At least two of the four bits, the pixel itself included: a set pixel with no
                // other set bit in the window is cleared, and an unset pixel with set bits above
                // and below (count 2) is set, so ties favour set.
                bool majority = count > 1;
                if (current[x])
                {
                    if (!majority)
                        clears.AddLast(new OptionalPoint(x, y));
                }
                else if (majority)
                {
                    sets.AddLast(new OptionalPoint(x, y));
                }
            }
        }
        // A point lands in at most one list, since set and unset pixels take separate branches, so
        // the order of these two loops does not change the result.
        foreach (var point in sets)
        {
            OutputRows[point.Y][point.X] = true;
        }
        foreach (var point in clears)
        {
            OutputRows[point.Y][point.X] = false;
        }
    }

    private void NeighborhoodVote()
    {
        int cols = Source.Width;
        int rows = Source.Height;
        var clears = new LinkedList<OptionalPoint>();
        var sets = new LinkedList<OptionalPoint>();
        for (int y = 1; y < rows - 1; y++)
        {
            BitSet above = OutputRows[y - 1];
            BitSet current = OutputRows[y];
            BitSet below = OutputRows[y + 1];
            for (int x = 1; x < cols - 1; x++)
            {
                int count = 0;
                if (above[x - 1]) count++;
                if (above[x]) count++;
                if (above[x + 1]) count++;
                if (current[x - 1]) count++;
                if (current[x]) count++;
                if (current[x + 1]) count++;
                if (below[x - 1]) count++;
                if (below[x]) count++;
                if (below[x + 1]) count++;
                // Five or more of the nine bits; with an odd count no tie is possible.
                bool majority = count > 4;
                if (current[x])
                {
                    if (!majority)
                        clears.AddLast(new OptionalPoint(x, y));
                }
                else if (majority)
                {
                    sets.AddLast(new OptionalPoint(x, y));
                }
            }
        }
        foreach (var point in sets)
        {
            OutputRows[point.Y][point.X] = true;
        }
        foreach (var point in clears)
        {
            OutputRows[point.Y][point.X] = false;
        }
    }
}

    #endregion

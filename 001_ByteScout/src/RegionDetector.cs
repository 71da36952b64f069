/*
 * Finds candidate regions in a bit matrix by scanning pixel rows with a sliding window of
 * alternating run lengths. BuildShapes checks for cancellation once per scanned row and fills the
 * runs array. Each time the array holds GetRunCount runs, it asks the subclass hooks
 * TryComputeScore, IsValidRange and CreateRegion, in that order, whether a region starts there.
 * Windows that end inside an already found region are skipped. The collected regions are then
 * turned into DecodeResult objects with a closed outline, bounds, text and confidence.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Runs over every ScanStep-th pixel row, collects a fixed number of alternating runs and lets
/// subclasses score them and build regions; a region's label comes from the type of the subclass.
/// </summary>
internal abstract class RegionDetector : ShapeProvider
{
	public bool InvertFirst
    {
        get
        {
            return this.invertFirst;
        }
        set
        {
            this.invertFirst = value;
        }
    }
    protected override DecodeResult[] BuildShapes()
    {
        // The region list is cleared on each call, so regions from an earlier BuildShapes are
        // never returned again.
        context = new BitmapAnalyzer(BitMatrix);
        regions.Clear();
        for (int y = 0; y < BitMatrix.Height; y += ScanStep)
        {
            if (IsCancelled())
            {
                throw new CancelledException2();
            }
            BitRow row = BitMatrix.GetColumn(y);
            int x = 0;
            // The last ten columns are never scanned, and a run still open when the scan reaches
            // limit is never stored.
            int limit = BitMatrix.Width - 10;
            // Skips leading pixels until the first one equal to invertFirst; that pixel opens the
            // first counted run.
            for (; x < limit && row[x] ^ invertFirst; x++)
            {
            }
            int runCount = 0;
            int runLength = 0;
            // GetRunCount must return the same value throughout a scan, since it sizes this array
            // and also decides when the window is full.
            int[] runs = new int[GetRunCount()];
            int start = x;
            float score;
            // color is the value that ends the current run; storing a run resets runLength to 1
            // for the pixel that ended it and flips color, so stored runs alternate.
            bool color = !invertFirst;
            for (int q = x; q < limit; q++)
            {
                if (row[q] ^ color)
                {
                    runLength++;
                    continue;
                }
                runs[runCount++] = runLength;
                // Example with GetRunCount 5: the fifth stored run fills the window and it is
                // tested; two runs are then dropped, leaving three, so the next test comes two
                // runs later.
                if (runCount == GetRunCount())
                {
                    bool covered = false;
                    GridPoint point = new GridPoint(q, y);
                    foreach (Quad region in regions)
                    {
                        if (region.Contains(point))
                        {
                            covered = true;
                            break;
                        }
                    }
                    // Short-circuit order matters here: score is only assigned by TryComputeScore,
                    // so IsValidRange must not run before it.
                    if (!covered && TryComputeScore(runs, out score) && IsValidRange(start, y, score))
                    {
                        Quad created = CreateRegion(start, y, score);
                        if (created != null)
                        {
                            regions.AddLast(created);
                        }
                    }
                    // The window moves on by two runs, which keeps the colour of the first run;
                    // ShiftCounts is given start by reference to move it.
                    ShiftCounts(ref start, runs);
                    runCount -= 2;
                }
                runLength = 1;
                color = !color;
            }
        }
        DecodeResult[] results = new DecodeResult[regions.Count];
        int index = 0;
        foreach (Quad quad in regions)
        {
            DecodeResult result = new DecodeResult();
            if (this is LineScanner)
            {
                result.Kind = Token.AustralianPostCode;
            }
            else
            {
                if (this is CornerScanner)
                {
                    result.Kind = Token.RoyalMailKIX;
                }
                else
                {
                    if (this is ArcScanner)
                    {
                        result.Kind = Token.RoyalMail;
                    }
                    else
                    {
                        if (this is FourStateSymbology)
                        {
                            result.Kind = Token.IntelligentMail;
                        }
                        else
                        {
                            if (this is CodeFormatProfile)
                            {
                                result.Kind = Token.Postnet;
                            }
                        }
                    }
                }
            }
            // The first corner is repeated to close the outline; with point types 0 (start) and 1
            // (line), GraphicsPath treats it as one polygon, and its bounds, rounded, become
            // Bounds.
            result.Points = new Point[] {(Point)quad.TopLeft, (Point)quad.TopRight, (Point)quad.BottomRight, (Point)quad.BottomLeft, (Point)quad.TopLeft};
            result.Color = Color.Blue;
            byte[] pointTypes = new byte[] {0, 1, 1, 1, 1};
            GraphicsPath path = new GraphicsPath(result.Points, pointTypes);
            result.Bounds = Rectangle.Round(path.GetBounds());
            // "-" is used when the region has no Values entries.
            result.Text = quad.Values != null ? quad.Values[0].ToString() : "-";
            result.Confidence = quad.Score;
            results[index++] = result;
        }
        return results;
    }
    protected bool invertFirst = true;
    protected LinkedList<Quad> regions = new LinkedList<Quad>();
    protected BitmapAnalyzer context;
    protected abstract int GetRunCount();
    protected abstract bool TryComputeScore(int[] runs, out float score);
    protected abstract bool IsValidRange(int x, int y, float score);
    protected abstract Quad CreateRegion(int x, int y, float score);
}

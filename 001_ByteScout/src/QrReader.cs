/*
 * Reader that wraps the bitmap in an AlignmentLocator and runs an OutlineTracer over it,
 * configured from this reader's limits and tolerances, to collect decode results. BuildShapes
 * checks for cancellation before tracing and then merges the traced results into its result list.
 */
using System.Collections.Generic;

internal class QrReader : ShapeProvider
{
    private bool tryHarder;
    private int maxResults;

    public int MaxResults
    {
        get { return maxResults; }
        set { maxResults = value; }
    }

    public override Token GetIterator()
    {
        return Token.DataMatrix;
    }

    /// <summary>
    /// Throws CancelledException2 if cancellation was requested before any tracing starts.
    /// </summary>
    protected override DecodeResult[] BuildShapes()
    {
        AlignmentLocator locator = new AlignmentLocator(new BitmapAnalyzer(BitMatrix), TextEncoding, tryHarder);
        DecodeResult[] results = new DecodeResult[0];
        if (IsCancelled())
            throw new CancelledException2();

        // MaxIterations comes from this class's MaxResults and MaxPathCount from the base class's;
        // MinSampleCount receives maxSize, which defaults to int.MaxValue.
        DecodeResult[] found = new OutlineTracer
        {
            MaxIterations = MaxResults,
            Tolerance = minAspectScale,
            ToleranceScale = toleranceScale,
            MaxPathCount = base.MaxResults,
            MinSampleCount = maxSize,
            Deadline = TimeoutTicks
        }.Trace(BitMatrix, locator, MinSize, base.MaxSize);
        results = Merge(results, found);
        return results;
    }

    /// <summary>
    /// Keeps every existing result and appends each added one whose bounds intersect none of the
    /// existing results; added results are not compared with each other.
    /// </summary>
    private DecodeResult[] Merge(DecodeResult[] existing, DecodeResult[] added)
    {
        List<DecodeResult> merged = new List<DecodeResult>(existing);
        foreach (DecodeResult candidate in added)
        {
            bool overlaps = false;
            foreach (DecodeResult result in existing)
            {
                if (result.Bounds.IntersectsWith(candidate.Bounds))
                {
                    overlaps = true;
                    break;
                }
            }
            if (!overlaps)
                merged.Add(candidate);
        }
        return merged.ToArray();
    }

    public int MaxSize
    {
        get { return maxSize; }
        set { maxSize = value; }
    }

    /// <summary>
    /// Passed to AlignmentLocator as its switch for the transposed second attempt.
    /// </summary>
    public bool TryHarder
    {
        get { return tryHarder; }
        set { tryHarder = value; }
    }

    private int maxSize = int.MaxValue;
    internal double minAspectScale = 11d;
    internal double toleranceScale = 0.15;

    public QrReader()
    {
    }
}

/*
 * Finds pairs of straight edges in a bit grid and turns each matching pair into a decoded result.
 * For each scanned row, ScanLine encodes the row as alternating runs. Two SegmentFinder objects
 * then pick start-edge and end-edge candidates from those runs, and AddToChain links candidates on
 * nearby rows and columns into PointChain objects. Chains that are long enough are finished,
 * paired left to right, filtered by CheckPair and decoded in BuildMatch through Model and the
 * subclass's TryAccept. Prepare must run before BuildShapes, because it creates the BitmapAnalyzer
 * that scanning and tracing read.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using System.Drawing;
/// <summary>
/// Holds one row as run starts and run lengths, so FillRuns must run before the arrays are read.
/// The arrays are sized end + 4 so that a row flipping on every pixel still fits its closing run
/// and its sentinel entry.
/// </summary>
internal class ScanLine {
    public int[] Lengths;
    public int[] Starts;
    public int Count;
    public int Row;
    public bool Marked;
    private int start;
    private int end;
    public ScanLine(int start, int end) {
        Starts = new int[end + 4];
        Lengths = new int[end + 4];
        this.start = start;
        this.end = end;
    }
    /// <summary>
    /// Entry 0 is always a false run starting at -10000, even indices hold false runs and odd
    /// indices true runs, and a final false run of length 20000 closes the row. Example with start
    /// 0, end 5 and bits 0 1 1 0 1: lengths are 10001, 2, 1, 1, 20000, starts are -10000, 1, 3, 4,
    /// 5, and Count is 5.
    /// </summary>
    public void FillRuns(BitRow row, int y) {
        int index = -1;
        int runStart = -10000;
        bool value = false;
        for (int x = start; x < end; x++) {
            if (row[x] ^ value) {
                index++;
                Lengths[index] = x - runStart;
                Starts[index] = runStart;
                runStart = x;
                value = !value;
            }
        }
        // A row that ends inside a true run has that run closed at end here, so the sentinel that
        // follows is still a false run.
        if (value) {
            index++;
            Lengths[index] = end - runStart;
            Starts[index] = runStart;
            runStart = end;
        }
        index++;
        Lengths[index] = 20000;
        Starts[index] = runStart;
        Row = y;
        Count = index + 1;
    }
}
internal abstract class LineDetector : ShapeProvider {
    internal float ScaleFactor;
    /// <summary>
    /// GetScanData fills MinModules and MaxModules in BuildShapes, and CheckPair uses them to bound
    /// a pair's distance-to-width ratio.
    /// </summary>
    protected int MinModules;
    protected int MaxModules;
    /// <summary>
    /// True when the secondary pattern equals the primary one reversed. In that case BuildShapes
    /// skips the reversed scan, and ScanPairs instead retries weak matches in the other direction.
    /// </summary>
    protected bool IsSymmetric;
    private BitmapAnalyzer context;
    private bool allowReversed;
    private Rectangle region = Rectangle.Empty;
    private float tolerance = 5f;
    private int maxFrameGap = 8;
    private int maxColumnGap = 5;
    private int maxLength = 13;
    private bool refineEachCandidate = true;
    /// <summary>
    /// Positions along each chain, as fractions of its point count, tried in this order by
    /// BuildMatch. Each must be at least 0 and below 1, because the index is the count times the
    /// fraction, truncated.
    /// </summary>
    private float[] sampleFractions = new float[]{0.5f, 0.3f, 0.7f, 0.4f, 0.6f, 0.1f, 0.9f, 0.97f};
    private float[] weights = new float[]{1f};
    private float minCorrelation = 0.83f;
    private float secondaryThreshold = 0.55f;
    /// <summary>
    /// In radians, about 60 degrees: the largest magnitude CheckPair allows for the angle of the
    /// offset between the two chain centres.
    /// </summary>
    private float maxAngle = 1.0471976f;
    /// <summary>
    /// In radians, about 20 degrees. CheckAlignment raises it 1.2 times for chains no longer than
    /// 15 pixels.
    /// </summary>
    public float AngleTolerance = 0.34906587f;
    public float OffsetTolerance = 5f;
    private bool keepBothDirections;
    public float MaxDeviation = 1f;
    private float minConfidence = 0.6f;
    /// <summary>
    /// ScanPairs compares a result's confidence with this value; above it, the two chains become
    /// partners and the end chain is not offered again.
    /// </summary>
    private float maxOverlap = 0.8f;
    public float MaxLengthRatio = 1.5f;
    public float SearchRadius = 5f;
    private PatternMatcher model;
    public LineDetector() {
        // CheckPair compares these against the pixel distance between the two chain centres.
        MinSize = 20;
        MaxSize = 6000;
    }
    /// <summary>
    /// Supplies the start-edge and end-edge run patterns and the module range. An empty pattern
    /// makes ScanPairs fall back to PatternScanner or FixedWindowFinder.
    /// </summary>
    internal abstract void GetScanData(out int[] primary, out int[] secondary, out int minModules, out int maxModules);
    /// <summary>
    /// ValidateCandidate calls this with the model data; returning true accepts the sample and
    /// records its score on the outline.
    /// </summary>
    internal abstract bool TryAccept(Quad outline, int[] data);
    protected BitmapAnalyzer Context {
        get {
            return context;
        }
        private set {
            context = value;
        }
    }
    public bool AllowReversed {
        get {
            return allowReversed;
        }
        set {
            allowReversed = value;
        }
    }
    public Rectangle Region {
        get {
            return region;
        }
        set {
            region = value;
        }
    }
    public float Tolerance {
        get {
            return tolerance;
        }
        set {
            tolerance = value;
        }
    }
    public int MaxFrameGap {
        get {
            return maxFrameGap;
        }
        set {
            maxFrameGap = value;
        }
    }
    public int MaxColumnGap {
        get {
            return maxColumnGap;
        }
        set {
            maxColumnGap = value;
        }
    }
    public int MaxLength {
        get {
            return maxLength;
        }
        set {
            maxLength = value;
        }
    }
    public bool RefineEachCandidate {
        get {
            return refineEachCandidate;
        }
        set {
            refineEachCandidate = value;
        }
    }
    public float[] SampleFractions {
        get {
            return sampleFractions;
        }
        set {
            sampleFractions = value;
        }
    }
    public float[] Weights {
        get {
            return weights;
        }
        set {
            weights = value;
        }
    }
    public float MinCorrelation {
        get {
            return minCorrelation;
        }
        set {
            minCorrelation = value;
        }
    }
    public float SecondaryThreshold {
        get {
            return secondaryThreshold;
        }
        set {
            secondaryThreshold = value;
        }
    }
    public float MaxAngle {
        get {
            return maxAngle;
        }
        set {
            maxAngle = value;
        }
    }
    public bool KeepBothDirections {
        get {
            return keepBothDirections;
        }
        set {
            keepBothDirections = value;
        }
    }
    public float MinConfidence {
        get {
            return minConfidence;
        }
        set {
            minConfidence = value;
        }
    }
    public float MaxOverlap {
        get {
            return maxOverlap;
        }
        set {
            maxOverlap = value;
        }
    }
    internal PatternMatcher Model {
        get {
            return model;
        }
        set {
            model = value;
        }
    }
    /// <summary>
    /// Fields not assigned here, such as MinConfidence, Model and the public tolerance fields, keep
    /// the target's own values. The array and the Context are shared with the target rather than
    /// duplicated.
    /// </summary>
    public void CopyTo(LineDetector target) {
        target.AllowReversed = AllowReversed;
        target.Region = Region;
        target.Tolerance = Tolerance;
        target.MaxFrameGap = MaxFrameGap;
        target.MaxColumnGap = MaxColumnGap;
        target.MaxLength = MaxLength;
        target.RefineEachCandidate = RefineEachCandidate;
        target.SampleFractions = SampleFractions;
        target.MinCorrelation = MinCorrelation;
        target.SecondaryThreshold = SecondaryThreshold;
        target.MaxAngle = MaxAngle;
        target.KeepBothDirections = KeepBothDirections;
        target.Mode = Mode;
        target.ScanStep = ScanStep;
        target.MinSize = MinSize;
        target.MaxSize = MaxSize;
        target.MaxResults = MaxResults;
        target.Enabled = Enabled;
        target.TimeoutTicks = TimeoutTicks;
        target.TextEncoding = TextEncoding;
        target.Context = Context;
    }
    /// <summary>
    /// Context is set before the base call, since ScanPairs, ExtendEdge and ComputeModel all read
    /// it.
    /// </summary>
    public override DecodeResult[] Prepare(BitGrid grid) {
        Context = new BitmapAnalyzer(grid);
        return base.Prepare(grid);
    }
    protected override DecodeResult[] BuildShapes() {
        List<DecodeResult> results = new List<DecodeResult>();
        int[] primary, secondary;
        // The reversed pass swaps the patterns and reverses each one, so an end edge read right to
        // left can match as a start edge.
        GetScanData(out primary, out secondary, out MinModules, out MaxModules);
        IsSymmetric = ArrayUtils.MatchesReversed(primary, secondary);
        ScanPairs(results, primary, secondary, false);
        if (AllowReversed) {
            if (!IsSymmetric) {
                ScanPairs(results, ArrayUtils.ReverseCopy(secondary), ArrayUtils.ReverseCopy(primary), true);
            }
        }
        // Results whose tops differ by less than 50 pixels count as one row and are ordered left
        // to right; otherwise the higher one comes first.
        results.Sort((first, second) => {
            int delta = first.Bounds.Top - second.Bounds.Top;
            if (System.Math.Abs(delta) < 50) {
                delta = first.Bounds.Left - second.Bounds.Left;
            }
            return delta;
        });
        return results.ToArray();
    }
    /// <summary>
    /// Runs in three steps: collecting edge candidates row by row, linking them into chains, then
    /// trying every start chain against each unpaired end chain to its right. Results go into the
    /// shared list through AddResult, so a later pass can replace earlier entries.
    /// </summary>
    protected virtual void ScanPairs(List<DecodeResult> results, int[] primary, int[] secondary, bool reversed) {
        int left = 0, top = 0, right, bottom;
        right = Context.Width;
        bottom = Context.Height;
        // The scan window is the Context size clipped to Region; an empty Region means the whole
        // grid.
        if (Region != Rectangle.Empty) {
            left = Math.Max(0, Region.Left);
            top = Math.Max(0, Region.Top);
            right = Math.Min(right, Region.Right);
            bottom = Math.Min(bottom, Region.Bottom);
        }
        ScanLine line = new ScanLine(left, right);
        int size = Math.Max(BitMatrix.Width, BitMatrix.Height);
        // Example: a 1000-pixel-wide grid with MinModules 20 gives a ScaleFactor of 1.4 * 1000 /
        // 20 = 70.
        ScaleFactor = 1.4f * size / MinModules;
        // Each slot array maps a column to the chain last stamped there. The extra 20 entries
        // leave headroom beyond the grid width for the stamping in AddToChain.
        PointChain[] startSlots = new PointChain[BitMatrix.Width + 20];
        LinkedList<PointChain> startChains = new LinkedList<PointChain>();
        PointChain[] endSlots = new PointChain[BitMatrix.Width + 20];
        LinkedList<PointChain> endChains = new LinkedList<PointChain>();
        SegmentFinder startFinder;
        if (primary.Length != 0) {
            startFinder = new StrictFinder(this, primary);
        } else {
            startFinder = new PatternScanner(this);
        }
        SegmentFinder endFinder;
        if (secondary.Length != 0) {
            endFinder = new ScaledFinder(this, secondary);
        } else {
            endFinder = new FixedWindowFinder(this);
        }
        // Only every ScanStep-th row is read, so chain lengths count scanned rows, not pixels.
        for (int y = top; y < bottom; y += ScanStep) {
            line.FillRuns(BitMatrix.GetColumn(y), y);
            foreach (var candidate in startFinder.Enumerate(line)) {
                AddToChain(startSlots, startChains, candidate);
            }
            foreach (var candidate in endFinder.Enumerate(line)) {
                AddToChain(endSlots, endChains, candidate);
            }
        }
        if (IsCancelled()) {
            throw new CancelledException2();
        }
        List<PointChain> chains;
        chains = new List<PointChain>();
        CollectChains(chains, startChains, false);
        CollectChains(chains, endChains, true);
        // Longest chains come first, so they claim partners before shorter ones.
        chains.Sort((first, second) => -first.Count.CompareTo(second.Count));
        for (int i = 0; i < chains.Count; i++) {
            if (chains[i].IsEndEdge) {
                continue;
            }
            PointChain start = chains[i];
            for (int j = 0; j < chains.Count; j++) {
                if (!chains[j].IsEndEdge || chains[j].Partner != null) {
                    continue;
                }
                PointChain end = chains[j];
                // The end chain must start at the same column as the start chain or to its right.
                if (start.StartPoint.X > end.StartPoint.X) {
                    continue;
                }
                var pair = new CandidatePair(start, end);
                if (!CheckPair(pair)) {
                    continue;
                }
                DecodeResult result = BuildMatch(pair, reversed);
                // A missing or weak result (below 0.7) of a symmetric pattern is decoded again in
                // the opposite direction, and the higher-confidence result is kept.
                if (result == null || result.Confidence < 0.7f) {
                    if (AllowReversed && IsSymmetric) {
                        var other = BuildMatch(pair, !reversed);
                        if (other != null && (result == null || result.Confidence < other.Confidence)) {
                            result = other;
                        }
                    }
                }
                if (result != null) {
                    AddResult(results, result);
                    // Only the end chain's Partner is checked in the inner loop, so a bound start
                    // chain has already finished its search through this break.
                    if (result.Confidence > MaxOverlap) {
                        chains[i].Partner = chains[j];
                        chains[j].Partner = chains[i];
                        break;
                    }
                }
            }
            // A MaxResults of zero or less means no limit; the limit is checked once per start
            // chain.
            if (MaxResults > 0) {
                if (results.Count >= MaxResults) {
                    return;
                }
            }
            if (IsCancelled()) {
                throw new CancelledException2();
            }
        }
    }
    /// <summary>
    /// Checks the new result against every existing result it overlaps. It is dropped as a
    /// duplicate on the same text, or when its confidence is below 90% of the existing one, or when
    /// the existing outline is longer along TopLeft to TopRight. Otherwise each such existing result
    /// is replaced.
    /// </summary>
    private void AddResult(List<DecodeResult> results, DecodeResult result) {
        // Overlapped results are only removed once no existing result rejects the new one.
        List<DecodeResult> replaced = new List<DecodeResult>();
        foreach (var existing in new List<DecodeResult>(results)) {
            if (existing.Shape.Overlaps(result.Shape, 5f)) {
                if (existing.Text == result.Text) {
                    return;
                }
                if (result.Confidence < existing.Confidence * 0.9f) {
                    return;
                }
                if ((existing.Shape.TopLeft - existing.Shape.TopRight).Length > (result.Shape.TopLeft - result.Shape.TopRight).Length) {
                    return;
                }
                replaced.Add(existing);
            }
        }
        foreach (var existing in replaced) {
            results.Remove(existing);
        }
        results.Add(result);
    }
    /// <summary>
    /// Tries sample rows along both chains until one validates, then widens the outline's left and
    /// right edges by tracing. Example: a chain of 20 points with fraction 0.3 uses index 6.
    /// </summary>
    protected virtual DecodeResult BuildMatch(CandidatePair pair, bool reversed) {
        PointChain start = pair.First;
        PointChain end = pair.Second;
        Quad outline = pair.Bounds;
        float width = pair.Score;
        int startIndex = start.Count / 2;
        int endIndex = end.Count / 2;
        bool first = true;
        bool accepted = false;
        foreach (var fraction in SampleFractions) {
            startIndex = (int)(start.Count * fraction);
            endIndex = (int)(end.Count * fraction);
            GridPoint startPoint = start.GetPointAt(startIndex);
            GridPoint endPoint = end.GetPointAt(endIndex);
            // Only the points are swapped; the candidates keep their own chains, so the model
            // reads the pattern from the other side.
            if (reversed) {
                ArrayUtils.Swap(ref startPoint, ref endPoint);
            }
            Candidate3 startCandidate = start[startIndex];
            Candidate3 endCandidate = end[endIndex];
            if (ValidateCandidate(outline, startCandidate, endCandidate, startPoint, endPoint, width, first)) {
                accepted = true;
                break;
            }
            // With RefineEachCandidate off, only the first fraction is tried.
            if (!RefineEachCandidate) {
                break;
            }
            first = false;
        }
        // The outline is shared across all samples and carries the best accepted score. Only a
        // sample accepted in this call yields a result.
        if (!accepted) {
            return null;
        }
        // The start chain feeds the left corners and the end chain the right corners, matching the
        // corner order CheckPair uses.
        ExtendEdge(start, width, ref outline.TopLeft, ref outline.BottomLeft);
        ExtendEdge(end, width, ref outline.TopRight, ref outline.BottomRight);
        outline.IsReversed = reversed;
        return new DecodeResult(GetIterator(), outline);
    }
    /// <summary>
    /// A sample is accepted only if its deviation is below MaxDeviation, its score reaches
    /// MinConfidence and beats the outline's current score, and TryAccept agrees. So a later sample
    /// must improve on the recorded score.
    /// </summary>
    internal virtual bool ValidateCandidate(Quad outline, Candidate3 start, Candidate3 end, GridPoint startPoint, GridPoint endPoint, float width, bool first) {
        float deviation, scale, score;
        int[] data = ComputeModel(start, end, (FloatPoint)startPoint, (FloatPoint)endPoint, width, out deviation, out scale, out score);
        if (deviation < MaxDeviation) {
            if (score >= MinConfidence) {
                if (score > outline.Score) {
                    if (TryAccept(outline, data)) {
                        outline.Score = score;
                        return true;
                    }
                }
            }
        }
        return false;
    }
    /// <summary>
    /// The default ignores the two candidates and decodes between the two points with Model;
    /// overrides receive the candidates as well.
    /// </summary>
    internal virtual int[] ComputeModel(Candidate3 start, Candidate3 end, FloatPoint startPoint, FloatPoint endPoint, float width, out float deviation, out float scale, out float score) {
        return Model.DecodeWithScale(Context, width, startPoint, endPoint, out deviation, out scale, out score);
    }
    /// <summary>
    /// The required length is max(4, MaxLength / ScanStep), halved for chains whose average weight
    /// is at most 1.5, and never below 5. Example: MaxLength 13 and ScanStep 1 give 13, or 6 for
    /// low-weight chains.
    /// </summary>
    private void CollectChains(List<PointChain> chains, LinkedList<PointChain> source, bool isEndEdge) {
        int minCount = System.Math.Max(4, MaxLength / ScanStep);
        foreach (var chain in source) {
            int required = chain.AverageWeight <= 1.5f ? minCount / 2 : minCount;
            if (required < 5) {
                required = 5;
            }
            if (chain.Count >= required) {
                chain.Finish(isEndEdge);
                chains.Add(chain);
            }
        }
    }
    /// <summary>
    /// Candidate.Score is used as the row. A candidate joins the chain found in its lookup slot if
    /// the row gap is under MaxFrameGap, the column gap is under MaxColumnGap and the weights pass
    /// VectorMath.IsWithin with tolerance 1. Otherwise it starts a new chain.
    /// </summary>
    private void AddToChain(PointChain[] slots, LinkedList<PointChain> chains, Candidate3 candidate) {
        int size = slots.Length;
        int y = candidate.Score;
        // Example with MaxColumnGap 5: a candidate at column 100 stamps slots 100 to 104, so a
        // candidate on a later row finds that chain only if its column lies from 98 to 102.
        int slot = System.Math.Min(candidate.X + MaxColumnGap / 2, size - 1);
        PointChain target = null;

        PointChain previous = slots[slot];
        if (previous != null)
        {
            Candidate3 last = previous.Last.Value;
            if (y - last.Score < MaxFrameGap && System.Math.Abs(candidate.X - last.X) < MaxColumnGap && VectorMath.IsWithin(candidate.Owner.ModuleAngle, last.Owner.ModuleAngle, 1f))
            {
                previous.AddLast(candidate);
                target = previous;
           }
        }

        if (target == null)
        {
            target = new PointChain();
            target.AddLast(candidate);
            chains.AddLast(target);
        }
        // WeightSum accumulates ModuleAngle, so AverageWeight is its mean over the chain.
        target.WeightSum += candidate.Owner.ModuleAngle;
        // Later stamps overwrite earlier ones, so each slot points to the chain most recently
        // extended near that column.
        int limit = System.Math.Min(size, candidate.X + MaxColumnGap);
        for (int x = candidate.X; x < limit; x++) {
            slots[x] = target;
        }
    }
    /// <summary>
    /// Traces the edge from the chain's middle candidate and replaces the given corner pair only
    /// when the traced segment is longer than the current one. Steps is the candidate's span
    /// divided by its ModuleAngle, rounded; for example, X 100, RightX 130 and ModuleAngle 3 give
    /// 10.
    /// </summary>
    private void ExtendEdge(PointChain chain, float width, ref FloatPoint first, ref FloatPoint second) {
        int index = chain.Count / 2;
        Candidate3 candidate = chain[index];
        int x = candidate.X;
        int end = candidate.RightX;
        int steps = 0;
        // A candidate with no span starts one pixel left of RightX and counts as one step.
        if (x >= end) {
            x = end - 1;
            steps = 1;
        } else {
            steps = (int)System.Math.Round((float)((end - x) / candidate.Owner.ModuleAngle));
        }
        PathTracer2 tracer = new PathTracer2(Context);
        tracer.TraceCurve(new GridPoint(x, candidate.Score), new Offset(-1, 0), width, true);
        FloatPoint forward = tracer.GetForwardSample();
        FloatPoint backward = tracer.GetBackwardSample();
        // For an end edge, both samples move perpendicular to the traced segment by width times
        // steps; the normal is the segment direction turned a quarter turn.
        if (chain.IsEndEdge) {
            Direction2 normal;
            var delta = forward - backward;
            normal = delta.Normalized;
            normal = new Direction2(-normal.Y, normal.X);
            forward += normal * width * steps;
            backward += normal * width * steps;
        }
        if ((forward - backward).LengthSquared > (first - second).LengthSquared) {
            first = forward;
            second = backward;
        }
    }
    /// <summary>
    /// Rejects pairs whose centre offset is too steep, whose weights differ too much, whose size is
    /// out of range or whose edges are misaligned. On success it stores the width in Score and the
    /// corner quad in Bounds.
    /// </summary>
    private bool CheckPair(CandidatePair pair) {
        PointChain start = pair.First;
        PointChain end = pair.Second;
        GridPoint center = start.GetCenterPoint();
        Offset offset = end.GetCenterPoint() - center;
        float angle = offset.Angle;
        if (angle > MaxAngle || angle < -MaxAngle) {
            return false;
        }
        float startWeight = start.AverageWeight;
        float endWeight = end.AverageWeight;
        // A chain with no weight borrows its partner's weight, so the ratio test only runs when at
        // least one chain has weight.
        if (endWeight <= float.Epsilon) {
            endWeight = startWeight;
        }
        if (startWeight <= float.Epsilon) {
            startWeight = endWeight;
        }
        // The +1 in each denominator softens the test for small weights. Example: weights 6 and 3
        // give 6 / 4 = 1.5, which passes; 7 and 3 give 1.75, which fails.
        if (startWeight > 0 & endWeight > 0) {
            if (startWeight / (endWeight + 1) > MaxLengthRatio || endWeight / (startWeight + 1) > MaxLengthRatio) {
                return false;
            }
        }
        // The mean weight is scaled by the cosine of the pair angle.
        float width = (startWeight + endWeight) / 2f;
        width *= (float)System.Math.Cos(angle);
        pair.Score = width;
        float distance = offset.Length;
        float ratio = distance / width;
        // Example with MinModules 20 and MaxModules 40: the allowed ratio is 14 to 68, so a
        // distance of 200 at width 4 (ratio 50) passes.
        if (ratio < MinModules * 0.7f || ratio > MaxModules * 1.7f) {
            return false;
        }
        if (distance < MinSize || distance > MaxSize) {
            return false;
        }
        if (!CheckAlignment(start, end, angle)) {
            return false;
        }
        if (!IsPairAllowed(pair)) {
            return false;
        }
        // Corners run start-chain start, end-chain start, end-chain end, start-chain end.
        pair.Bounds = new Quad((FloatPoint)pair.First.StartPoint, (FloatPoint)pair.Second.StartPoint, (FloatPoint)pair.Second.EndPoint, (FloatPoint)pair.First.EndPoint);
        return true;
    }
    /// <summary>
    /// The chain with more points serves as the reference. The closer endpoint of the other chain
    /// must lie within the distance limit of the reference centre, measured along the reference
    /// normal, and both normals must stay within the angle limit of the pair angle.
    /// </summary>
    private bool CheckAlignment(PointChain longer, PointChain shorter, float angle) {
        if (longer.Count < shorter.Count) {
            return CheckAlignment(shorter, longer, angle);
        }
        float angleLimit = AngleTolerance;
        // Example: 10 points with OffsetTolerance 5 give a limit of 25 pixels, or 62.5 pixels when
        // the chain is no longer than 15 pixels.
        float distanceLimit = longer.Count * OffsetTolerance / 2f;
        if (longer.Length <= 15f) {
            distanceLimit *= 2.5f;
            angleLimit *= 1.2f;
        }
        GridPoint center = longer.GetCenterPoint();
        Direction2 toStart = new Direction2(shorter.StartPoint.X - center.X, shorter.StartPoint.Y - center.Y);
        float startDistance = toStart.Project(longer.Normal).Length;
        Direction2 toEnd = new Direction2(shorter.EndPoint.X - center.X, shorter.EndPoint.Y - center.Y);
        float endDistance = toEnd.Project(longer.Normal).Length;
        if (System.Math.Min(startDistance, endDistance) > distanceLimit) {
            return false;
        }
        if (System.Math.Abs(longer.Normal.Angle - angle) > angleLimit) {
            return false;
        }
        if (System.Math.Abs(shorter.Normal.Angle - angle) > angleLimit) {
            return false;
        }
        return true;
    }
    private bool IsPairAllowed(CandidatePair pair) {
        return true;
    }
}
/// <summary>
/// A chain of edge candidates in row order. Finish must run before GetPointAt, GetCenterPoint or
/// the indexer, because they read the list snapshot Finish builds.
/// </summary>
internal class PointChain : LinkedList<Candidate3> {
    public GridPoint StartPoint;
    public GridPoint EndPoint;
    public bool IsEndEdge;
    public PointChain Partner;
    public float WeightSum;
    public Direction2 Normal;
    public Direction2 Direction;
    public int LowIndex;
    public int HighIndex;
    public GridPoint LowPoint;
    public GridPoint HighPoint;
    public float Length;
    private List<Candidate3> items;
    /// <summary>
    /// Returns 0 when WeightSum is zero or negative instead of dividing.
    /// </summary>
    public float AverageWeight {
        get {
            if (WeightSum <= float.Epsilon) {
                return 0f;
            }
            return WeightSum / Count;
        }
    }
    /// <summary>
    /// Start edges use each candidate's X and end edges use its RightX, with the row taken from
    /// Score.
    /// </summary>
    public GridPoint GetPointAt(int index) {
        Candidate3 candidate = items[index];
        int x;
        if (IsEndEdge) {
            x = candidate.RightX;
        } else {
            x = candidate.X;
        }
        return new GridPoint(x, candidate.Score);
    }
    public GridPoint GetCenterPoint() {
        Candidate3 candidate = items[Count / 2];
        int x;
        if (IsEndEdge) {
            x = candidate.RightX;
        } else {
            x = candidate.X;
        }
        return new GridPoint(x, candidate.Score);
    }
    /// <summary>
    /// Must be called after all candidates are added, since it fixes the endpoints, the index
    /// snapshot and the geometry from the chain's contents at that moment.
    /// </summary>
    public void Finish(bool isEndEdge) {
        IsEndEdge = isEndEdge;
        StartPoint = new GridPoint(isEndEdge ? First.Value.RightX : First.Value.X, First.Value.Score);
        EndPoint = new GridPoint(isEndEdge ? Last.Value.RightX : Last.Value.X, Last.Value.Score);
        items = new List<Candidate3>(this);
        int count = Count;
        int minCount = 8;
        // Chains of 8 or more points take their direction from the points at 30% and 70%, so stray
        // ends do not tilt it. Shorter chains use their endpoints.
        if (count >= minCount) {
            LowIndex = (int)(Count * 0.3f);
            HighIndex = (int)(Count * 0.7f);
            LowPoint = GetPointAt(LowIndex);
            HighPoint = GetPointAt(HighIndex);
        } else {
            LowIndex = 0;
            HighIndex = Count - 1;
            LowPoint = StartPoint;
            HighPoint = EndPoint;
        }
        // For a chain running straight down the rows, Normal is (1, 0), with angle 0, which
        // matches a purely horizontal offset between paired chains.
        Normal = new Direction2(HighPoint.Y - LowPoint.Y, LowPoint.X - HighPoint.X).Normalized;
        Direction = new Direction2(HighPoint.X - LowPoint.X, HighPoint.Y - LowPoint.Y).Normalized;
        Length = (StartPoint - EndPoint).Length;
    }
    public Candidate3 this[int index] {
        get {
            return items[index];
        }
    }
}

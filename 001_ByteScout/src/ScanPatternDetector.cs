/// <summary>
/// Finds rectangular symbol regions and reports them with Token.PDF417. Each row is scanned for a
/// run-length pattern, and matching runs are merged across rows into PathCandidate paths. Paths
/// that are long and tall enough go to VerifyCandidate. VerifyCandidate traces the start edge, then
/// searches across for a matching opposite edge and asks PatternRefiner to locate the region
/// between them. Found regions collect in Results, which later candidates use to skip areas already
/// covered. Results is then turned into DecodeResult outlines.
/// </summary>
internal class ScanPatternDetector : ShapeProvider
{
    public override Token GetIterator() {
        return Token.PDF417;
    }

    /// <summary>
    /// analyzer, scanner and tracker are rebuilt on every call, but Results is not cleared here.
    /// </summary>
    protected override DecodeResult[] BuildShapes() {
        analyzer = new BitmapAnalyzer(BitMatrix);
        scanner = new SplitSearcher(scanPatterns, true, true, 2, -1f, -1f);
        tracker = new PathTracker(BitMatrix, trackPattern, false, 2);
        System.Collections.Generic.LinkedList<Candidate3> candidates = new System.Collections.Generic.LinkedList<Candidate3>();
        for (int y = 0; y < BitMatrix.Height; y += ScanStep) {
            if (IsCancelled()) {
                throw new CancelledException2();
            }
            // ScanStep comes from the base class; rows between steps are not scanned.
            BitRow row = BitMatrix.GetColumn(y);
            scanner.Start(row);
            Candidate2 match;
            while ((match = scanner.GetCanvas()) != null) {
                if (IsCancelled()) {
                    throw new CancelledException2();
                }
                GridPoint left = new GridPoint(scanner.StartIndex, y);
                GridPoint right = new GridPoint(scanner.EndIndex, y);
                Candidate3 segment = new Candidate3(match, left.X, right.X, y);
                // Find matches by Candidate3 equality. A hit extends the existing path, except
                // when its Score already equals this row y, in which case the extension is
                // skipped.
                System.Collections.Generic.LinkedListNode<Candidate3> node = candidates.Find(segment);
                if (node != null) {
                    if (node.Value.Score != y) {
                        ((PathCandidate)node.Value).Extend(left.X, right.X, y);
                    }
                }
                else {
                    PathCandidate created = new PathCandidate(match, left.X, right.X, y);
                    candidates.AddLast(created);
                }
            }
            // Checks the paths that TakeRecent returns for this row. A path passes when Score
            // minus Slack exceeds MinRunLength and that height divided by its width exceeds
            // MinRatio. For example, a height of 60 over a width of 40 gives 1.5, which passes.
            foreach (PathCandidate path in Candidate3.TakeRecent(candidates, y)) {
                if (path.Score - path.Slack > MinRunLength && (path.Score - path.Slack) / (float)(path.EndX - path.StartX) > MinRatio) {
                    VerifyCandidate(path);
                }
                if (IsCancelled()) {
                    throw new CancelledException2();
                }
            }
        }

        // Paths still open after the last row get the same check.
        foreach (PathCandidate path in candidates) {
            if (path.Score - path.Slack > MinRunLength && (path.Score - path.Slack) / (float)(path.EndX - path.StartX) > MinRatio) {
                VerifyCandidate(path);
            }
            if (IsCancelled()) {
                throw new CancelledException2();
            }
        }

        DecodeResult[] results = new DecodeResult[Results.Count];
        int index = 0;
        foreach (Quad quad in Results) {
            DecodeResult result = new DecodeResult();
            result.Kind = Token.PDF417;
            // The outline closes back on TopLeft. Its path types mark one start point (0) followed
            // by four line points (1), and the bounds are the rounded box of that path.
            result.Points = new System.Drawing.Point[] {
                (System.Drawing.Point)quad.TopLeft, (System.Drawing.Point)quad.TopRight,
                (System.Drawing.Point)quad.BottomRight, (System.Drawing.Point)quad.BottomLeft,
                (System.Drawing.Point)quad.TopLeft
            };
            result.Color = System.Drawing.Color.Blue;
            byte[] pointTypes = new byte[] {0, 1, 1, 1, 1};
            System.Drawing.Drawing2D.GraphicsPath outline = new System.Drawing.Drawing2D.GraphicsPath(result.Points, pointTypes);
            result.Bounds = System.Drawing.Rectangle.Round(outline.GetBounds());
            // Only the first decoded value becomes the text; if there are no values, a resource
            // string is used.
            result.Text = quad.Values != null ? quad.Values[0].ToString() : ResourceStrings.DecodeString("", 57968);
            result.Confidence = quad.Score;
            results[index++] = result;
        }

        return results;
    }

    /// <summary>
    /// Skips the candidate if a point one average length to the right of its median start lies
    /// inside any region already found.
    /// </summary>
    private void VerifyCandidate(PathCandidate candidate) {
        candidate.GetMedianPair(out GridPoint start, out GridPoint finish);
        GridPoint probe = start;
        probe.X = start.X + (int)candidate.AverageLength();
        // The path's average length is divided into 11 modules; for example, 88 pixels gives a
        // module width of 8.
        float moduleWidth = candidate.AverageLength() / 11f;
        foreach (Quad quad in Results) {
            if (quad.Contains(probe)) {
                return;
            }
        }

        PathTracer2 tracer = new PathTracer2(analyzer);
        tracer.TraceCurve(start, new Offset(-1, 0), moduleWidth, true);
        FloatPoint forward = tracer.GetForwardSample();
        FloatPoint backward = tracer.GetBackwardSample();
        Direction2 along = forward - backward;
        along = along.Normalized;
        // across is along turned a quarter, (-y, x), which is the direction used to look for the
        // opposite edge.
        Direction2 across = new Direction2(-along.Y, along.X);
        // The module width times the squared cosine of the across angle is stored on the owner
        // before the search.
        float scale = moduleWidth * (float)System.Math.Cos((double)across.Angle) * (float)System.Math.Cos((double)across.Angle);
        candidate.Owner.ModuleAngle = scale;
        float[] ratios = Scales;
        for (int i = 0; i < ratios.Length; i++) {
            float ratio = ratios[i];
            // Each ratio starts the search line at a different point between backward and forward.
            // 0.5 is the midpoint, and 0.75 lies nearer the forward sample. The next ratio is
            // tried only when this line yields no region.
            LineStepper line = new LineStepper(forward * ratio + backward * (1f - ratio), across);
            tracker.BeginAt(line, false, -1);

            while (tracker.Next() != -1) {
                GridPoint trackedEnd = tracker.CurrentEnd;
                FloatPoint otherForward;
                FloatPoint otherBackward;
                try {
                    // A trace that throws ends the search on this line, and the next ratio is
                    // tried.
                    tracer.TraceCurve(trackedEnd, new Offset(-1, 0), moduleWidth, false);
                    otherForward = tracer.GetForwardSample();
                    otherBackward = tracer.GetBackwardSample();
                } catch (System.Exception ) {
                    break;
                }

                float otherLength;
                Direction2 span = forward - backward;
                float length = span.Length;
                span = otherForward - otherBackward;
                otherLength = span.Length;
                // The two edges must have similar lengths: their ratio is checked against 1 with
                // MaxLengthDeviation as the tolerance.
                if (!VectorMath.IsWithin(length / otherLength, 1f, MaxLengthDeviation)) {
                    continue;
                }

                Quad region = refiner.LocateSymbol(analyzer, forward, otherForward, otherBackward, backward, candidate.Owner);
                if (region == null) {
                    continue;
                }

                // The first region found is kept and the search stops for this candidate.
                Results.AddLast(region);
                return;
            }
        }
    }

    protected BitmapAnalyzer analyzer;

    private IDrawTarget scanner;

    private PathTracker tracker;

    /// <summary>
    /// Lower limit, not inclusive, on a path's height (Score minus Slack).
    /// </summary>
    protected int MinRunLength = 2;

    /// <summary>
    /// Lower limit, not inclusive, on height divided by width.
    /// </summary>
    protected float MinRatio = 1.0F;

    /// <summary>
    /// Fractions along the traced edge where the search for the opposite edge starts, in the order
    /// they are tried.
    /// </summary>
    protected float[] Scales = new float[] {0.5F, 0.75F, 0.25F};

    protected float MaxLengthDeviation = 0.2f;

    // All regions found in the picture are stored in this collection
    protected System.Collections.Generic.LinkedList<Quad> Results = new System.Collections.Generic.LinkedList<Quad>();

    /// <summary>
    /// Run-length ratios used to find start segments in each row.
    /// </summary>
    private int[][] scanPatterns = new int[][] {new int[] {2, 1, 1, 4, 1, 2}};

    /// <summary>
    /// Run-length ratios used by the tracker along the across line.
    /// </summary>
    private int[] trackPattern = new int[] {3, 3, 1, 1, 1, 2};

    private PatternRefiner refiner = new PatternRefiner();

    public ScanPatternDetector() {
    }
}

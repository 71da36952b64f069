/// <summary>
/// Finds and decodes PDF417 symbols in the bitmap supplied by the base class. FindSymbols sweeps
/// rows, and columns too when Enabled is true, with a start/stop pattern searcher, merges hits on
/// neighbouring lines into PathCandidate objects and passes them to ProcessCandidate.
/// ProcessCandidate traces the pattern edge, looks across the symbol for the opposite pattern and
/// calls TryDecodeSymbol with four corners. TryDecodeSymbol reads row indicator codewords to
/// estimate rows, columns and error correction level, then tries four grid readers in turn, each
/// ending in a Reed-Solomon decode, and parses the corrected codewords. Each decoded quad is stored
/// both for output and as a claimed area, so later candidates that fall inside it are skipped.
/// </summary>
internal class TraceRouter : ShapeProvider
{
    /// <summary>
    /// Image width in pixels, copied from BitMatrix in BuildShapes; it is the bound of the column
    /// sweep in FindSymbols.
    /// </summary>
    private int columnCount;

    /// <summary>
    /// Image height in pixels; it is the bound of the row sweep.
    /// </summary>
    private int rowCount;

    /// <summary>
    /// Pixel sampler shared by every tracer, scanner and profile method in this class; FindSymbols
    /// rebuilds it from BitMatrix on each call.
    /// </summary>
    private BitmapAnalyzer analyzer;

    /// <summary>
    /// Decoded symbols in the order they were found; FindSymbols turns each one into a DecodeResult
    /// and compares their count with MaxResults.
    /// </summary>
    private System.Collections.Generic.LinkedList<Quad> symbols;

    /// <summary>
    /// Every quad that decoded successfully. ProcessCandidate returns at once when its probe point
    /// lies inside one of them, so a symbol already read is not decoded again from another line of
    /// its start or stop pattern.
    /// </summary>
    private System.Collections.Generic.LinkedList<Quad> claimedAreas;

    /// <summary>
    /// Pattern hits gathered during the current sweep. The row pass and the column pass use the
    /// same list, which is cleared between them. Only PathCandidate instances are ever added, and
    /// the casts in the foreach loops depend on that.
    /// </summary>
    private System.Collections.Generic.LinkedList<Candidate3> candidates;

    /// <summary>
    /// Candidates returned by Candidate3.TakeRecent for the line just scanned; only these are
    /// checked against minLength for early decoding.
    /// </summary>
    private System.Collections.Generic.LinkedList<Candidate3> recentCandidates;

    /// <summary>
    /// Finds start and stop pattern segments along a single scan line; Start rebinds it to each new
    /// row or column.
    /// </summary>
    private IDrawTarget rowSearcher;

    /// <summary>
    /// Walks across the symbol for candidates whose OwnerId is 0.
    /// </summary>
    private PathTracker startTracker;

    /// <summary>
    /// Walks across the symbol for candidates with any other OwnerId.
    /// </summary>
    private PathTracker stopTracker;

    /// <summary>
    /// Maps eight measured run widths and a cluster number to a codeword; the row indicator reads
    /// and all four grid readers go through it.
    /// </summary>
    private ResourceCodebook codebook;

    /// <summary>
    /// Reports the symbology handled here; every result built in FindSymbols carries the same
    /// token.
    /// </summary>
    public override Token GetIterator()
    {
        return Token.PDF417;
    }

    protected override DecodeResult[] BuildShapes()
    {
        // The dimensions must be set before FindSymbols runs, because its two sweeps use them as
        // loop bounds.
        columnCount = BitMatrix.Width;
        rowCount = BitMatrix.Height;
        return FindSymbols();
    }

    /// <summary>
    /// Turns the column-wise second pass of FindSymbols on or off; when it is off, only candidates
    /// found by the row sweep are decoded.
    /// </summary>
    public bool Enabled
    {
        get
        {
            return enabled;
        }

        set
        {
            enabled = value;
        }
    }

    private DecodeResult[] FindSymbols()
    {
        // All working state is recreated here, so each call starts with no candidates, symbols or
        // claimed areas carried over from an earlier image.
        analyzer = new BitmapAnalyzer(BitMatrix);
        rowSearcher = new SplitSearcher(ScaleTables.StartStopPatterns, true, true, 2, -1f, -1f);
        startTracker = new PathTracker(BitMatrix, ScaleTables.StartPatternReversed, true, 2);
        stopTracker = new PathTracker(BitMatrix, ScaleTables.StopPatternReversed, false, 2);
        symbols = new System.Collections.Generic.LinkedList<Quad>();
        claimedAreas = new System.Collections.Generic.LinkedList<Quad>();
        candidates = new System.Collections.Generic.LinkedList<Candidate3>();
        recentCandidates = new System.Collections.Generic.LinkedList<Candidate3>();
        codebook = new ResourceCodebook(ResourceStrings.DecodeString("", 57496), 17);

        // Row pass: every stepSize-th row adds or extends candidates and may decode those that are
        // already long enough. The loop stops once MaxResults symbols are held; a MaxResults of
        // zero or less means no limit.
        for (int row = 0; row < rowCount; row += stepSize)
        {
            if (MaxResults > 0 && symbols.Count >= MaxResults)
            {
                break;
            }
            ScanRow(row, BitMatrix.GetColumn(row));
            // Cancellation is polled after every line, and the exception discards the symbols
            // found so far.
            if (IsCancelled())
            {
                throw new CancelledException2();
            }
        }

        // After the sweep every candidate is tried once more, including those that never exceeded
        // minLength; any candidate whose probe falls in a claimed area returns immediately.
        foreach (PathCandidate candidate in candidates)
        {
            ProcessCandidate(candidate, true);
            if (IsCancelled())
            {
                throw new CancelledException2();
            }
        }

        if (enabled)
        {
            // Row candidates hold row-based coordinates, so they are dropped before the column
            // pass builds its own list.
            candidates.Clear();
            // Column pass: the same steps as the row pass, run along columns so that symbols
            // rotated a quarter turn are found too.
            for (int column = 0; column < columnCount; column += stepSize)
            {
                if (MaxResults > 0 && symbols.Count >= MaxResults)
                {
                    break;
                }
                ScanColumn(column, BitMatrix.GetOutputColumn(column));
                if (IsCancelled())
                {
                    throw new CancelledException2();
                }
            }

            foreach (PathCandidate candidate in candidates)
            {
                ProcessCandidate(candidate, false);
                if (IsCancelled())
                {
                    throw new CancelledException2();
                }
            }
        }

        // Converts each quad into a result; the text joins the string forms of the parsed values
        // and is empty when Values is null.
        System.Collections.ArrayList results = new System.Collections.ArrayList();
        foreach (Quad quad in symbols)
        {
            DecodeResult result = new DecodeResult();
            result.Kind = Token.PDF417;
            string text = "";
            if (quad.Values != null)
            {
                foreach (DataValue value in quad.Values)
                {
                    text += value.ToString();
                }
            }
            result.Text = text;
            // Four corners with the first repeated at the end, giving a closed outline.
            result.Points = new System.Drawing.Point[]
            {
                (System.Drawing.Point)quad.BottomLeft,
                (System.Drawing.Point)quad.BottomRight,
                (System.Drawing.Point)quad.TopRight,
                (System.Drawing.Point)quad.TopLeft,
                (System.Drawing.Point)quad.BottomLeft
            };
            result.Color = System.Drawing.Color.Blue;
            // In GraphicsPath point types, 0 starts a figure and 1 draws a line, so the five
            // points form one outline; its rounded bounding box becomes Bounds.
            byte[] pointTypes = new byte[] { 0, 1, 1, 1, 1 };
            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(result.Points, pointTypes);
            result.Bounds = System.Drawing.Rectangle.Round(path.GetBounds());
            // The confidence comes from the Reed-Solomon step of whichever reader succeeded.
            result.Confidence = quad.Score;
            results.Add(result);
        }
        return (DecodeResult[])results.ToArray(typeof(DecodeResult));
    }

    /// <summary>
    /// Feeds one row to the searcher and merges each segment it finds into the candidate list. A
    /// segment equal to an existing candidate, under Candidate3 equality, extends that candidate
    /// with this row's span, unless the match's Score already equals this row, in which case the
    /// segment is ignored. Any other segment starts a new PathCandidate. Recent candidates whose
    /// Score minus Slack exceeds minLength are decoded at once, so a symbol can be found and
    /// claimed before the sweep ends.
    /// </summary>
    private void ScanRow(int row, BitRow line)
    {
        rowSearcher.Start(line);
        Candidate2 segment;
        while ((segment = rowSearcher.GetCanvas()) != null)
        {
            GridPoint start = new GridPoint(rowSearcher.StartIndex, row);
            GridPoint end = new GridPoint(rowSearcher.EndIndex, row);
            // The probe is used only for the lookup: LinkedList.Find compares with Equals and
            // returns the first node that matches.
            Candidate3 probe = new Candidate3(segment, start.X, end.X, row);
            System.Collections.Generic.LinkedListNode<Candidate3> node = candidates.Find(probe);
            if (node != null)
            {
                if (node.Value.Score == row)
                {
                    continue;
                }
                ((PathCandidate)node.Value).Extend(start.X, end.X, row);
                continue;
            }
            PathCandidate candidate = new PathCandidate(segment, start.X, end.X, row);
            candidates.AddLast(candidate);
        }
        recentCandidates = Candidate3.TakeRecent(candidates, row);
        foreach (PathCandidate candidate in recentCandidates)
        {
            if (candidate.Score - candidate.Slack > minLength)
            {
                ProcessCandidate(candidate, true);
            }
        }
    }

    /// <summary>
    /// Same steps as ScanRow with the axes exchanged. Positions along the line are Y values and the
    /// line index is the column, so candidates hold (Y, column) pairs, which ProcessCandidate swaps
    /// back.
    /// </summary>
    private void ScanColumn(int column, BitRow line)
    {
        rowSearcher.Start(line);
        Candidate2 segment;
        while ((segment = rowSearcher.GetCanvas()) != null)
        {
            GridPoint start = new GridPoint(column, rowSearcher.StartIndex);
            GridPoint end = new GridPoint(column, rowSearcher.EndIndex);
            Candidate3 probe = new Candidate3(segment, start.Y, end.Y, column);
            System.Collections.Generic.LinkedListNode<Candidate3> node = candidates.Find(probe);
            if (node != null)
            {
                if (node.Value.Score == column)
                {
                    continue;
                }
                ((PathCandidate)node.Value).Extend(start.Y, end.Y, column);
                continue;
            }
            PathCandidate candidate = new PathCandidate(segment, start.Y, end.Y, column);
            candidates.AddLast(candidate);
        }
        recentCandidates = Candidate3.TakeRecent(candidates, column);
        foreach (PathCandidate candidate in recentCandidates)
        {
            if (candidate.Score - candidate.Slack > minLength)
            {
                ProcessCandidate(candidate, false);
            }
        }
    }

    /// <summary>
    /// Turns one candidate into decode attempts. It traces the near pattern edge to get its top and
    /// bottom ends, then walks perpendicular to that edge and checks every hit of the opposite
    /// pattern twice: once by tracing the edge there and once by measuring borders from a point
    /// inside it. The first far edge whose height is close to the near one's and that decodes ends
    /// the work. A start-owned candidate with no usable far edge falls back to a decode with an
    /// extrapolated width.
    /// </summary>
    private void ProcessCandidate(PathCandidate candidate, bool horizontal)
    {
        GridPoint start;
        GridPoint end;
        candidate.GetMedianPair(out start, out end);
        // A column candidate stores its median point as (position along the column, column index),
        // so swapping gives image (x, y); only start is used after this.
        if (!horizontal)
        {
            start = new GridPoint(start.Y, start.X);
        }

        // Moving AverageLength along the scan direction puts the probe inside the pattern; if that
        // point lies in a claimed quad, the symbol has already been decoded.
        GridPoint probe = start;
        if (horizontal)
        {
            probe.X += (int)candidate.AverageLength();
        }
        else
        {
            probe.Y += (int)candidate.AverageLength();
        }
        bool covered = false;
        foreach (Quad area in claimedAreas)
        {
            if (area.Contains(probe))
            {
                covered = true;
                break;
            }
        }
        if (covered)
        {
            return;
        }

        // Module size is estimated from the average pattern length measured over the candidate's
        // lines.
        float moduleSize = ScaleTables.Normalize(candidate.AverageLength());
        PathTracer2 tracer = new PathTracer2(analyzer);
        // The tracer follows the pattern edge from start, and its forward and backward samples are
        // the two ends of that edge; if either is empty, the edge could not be followed and
        // nothing further is tried.
        tracer.TraceCurve(start, horizontal ? new Offset(-1, 0) : new Offset(0, -1), moduleSize, true);
        FloatPoint top = tracer.GetForwardSample();
        FloatPoint bottom = tracer.GetBackwardSample();
        if (top.IsEmpty || bottom.IsEmpty)
        {
            return;
        }
        Direction2 edge = top - bottom;
        edge = edge.Normalized;
        // across is the edge direction turned a quarter turn: an edge of (0, -1) gives across =
        // (1, 0).
        Direction2 across = new Direction2(-edge.Y, edge.X);
        // Only one origin, the midpoint of the traced edge, is used here, so the loop below runs
        // once.
        FloatPoint[] origins = new FloatPoint[] { top * 0.5f + bottom * 0.5f };

        for (int index = 0; index < origins.Length; index++)
        {
            LineStepper stepper = new LineStepper(origins[index], across);
            PathTracker tracker = null;
            if (candidate.OwnerId == 0)
            {
                tracker = startTracker;
            }
            else
            {
                tracker = stopTracker;
            }
            // The tracker steps along across from the origin, and each Next result other than -1
            // is one hit of the opposite pattern; each hit gets two measuring attempts.
            tracker.BeginAt(stepper, false, -1);
            while (tracker.Next() != -1)
            {
                for (int attempt = 0; attempt < 2; attempt++)
                {
                    FloatPoint farTop, farBottom;
                    if (attempt == 0)
                    {
                        // The traced point is the start of the hit for start-owned candidates and
                        // the end of the hit otherwise.
                        GridPoint found = candidate.OwnerId == 0 ? tracker.CurrentStart : tracker.CurrentEnd;
                        // Writes a diagnostic line to the console, made of a resource string
                        // followed by the hit position.
                        string prefix = ResourceStrings.DecodeString("", 60631);
                        System.Console.WriteLine(prefix + found.ToString());
                        tracer.TraceCurve(found, horizontal ? new Offset(-1, 0) : new Offset(0, -1), moduleSize, candidate.OwnerId == 0);
                        farTop = tracer.GetForwardSample();
                        farBottom = tracer.GetBackwardSample();
                        // For start-owned candidates the far corners are pushed outward by the
                        // hit's length, continuing away from the near corners. For example, a
                        // farTop 200 units from top with a 20-unit hit ends up 220 units away.
                        if (candidate.OwnerId == 0)
                        {
                            float patternLength = (tracker.CurrentEnd - tracker.CurrentStart).Length;
                            farTop += (farTop - top).Normalized * patternLength;
                            farBottom += (farBottom - bottom).Normalized * patternLength;
                        }
                    }
                    else
                    {
                        // Second attempt: samples a point inside the found pattern, 3.5 modules
                        // past its start or 4 modules before its end, and lets ComputeBorders find
                        // the edges from there.
                        FloatPoint inside = candidate.OwnerId == 0
                            ? (FloatPoint)tracker.CurrentStart + across * (moduleSize * 3.5f)
                            : (FloatPoint)tracker.CurrentEnd - across * (moduleSize * 4f);
                        FloatPoint startBorderTop, startBorderBottom, endBorderTop, endBorderBottom;
                        tracer.ComputeBorders(
                            (GridPoint)inside,
                            horizontal ? new Offset(-1, 0) : new Offset(0, -1),
                            moduleSize,
                            true,
                            out startBorderTop,
                            out startBorderBottom,
                            out endBorderTop,
                            out endBorderBottom);
                        if (candidate.OwnerId == 0)
                        {
                            float patternLength = (tracker.CurrentEnd - tracker.CurrentStart).Length;
                            farTop = startBorderTop + (startBorderTop - top).Normalized * patternLength;
                            farBottom = startBorderBottom + (startBorderBottom - bottom).Normalized * patternLength;
                        }
                        else
                        {
                            farTop = endBorderTop;
                            farBottom = endBorderBottom;
                        }
                    }

                    // The near and far edges must have similar heights. For example, heights of
                    // 100 and 110 give a ratio of about 0.91, which IsWithin compares with 1 using
                    // sizeTolerance, 0.2 by default.
                    float nearHeight = (top - bottom).Length;
                    float farHeight = (farTop - farBottom).Length;
                    if (VectorMath.IsWithin(nearHeight / farHeight, 1f, sizeTolerance))
                    {
                        if (candidate.OwnerId == 0)
                        {
                            System.Console.WriteLine(
                                ResourceStrings.DecodeString("", 60890),
                                new object[] { top, bottom, farTop, farBottom });
                            if (TryDecodeSymbol(top, bottom, farTop, farBottom, moduleSize, true))
                            {
                                return;
                            }
                        }
                        else
                        {
                            // For stop-owned candidates the near edge is moved one unit away from
                            // the far side. The corners are then passed in reverse, so the far
                            // edge becomes the start edge and the near edge becomes the end.
                            across = (farTop - top).Normalized;
                            top -= across;
                            bottom -= across;
                            System.Console.WriteLine(
                                ResourceStrings.DecodeString("", 60890),
                                new object[] { top, bottom, farTop, farBottom });
                            if (TryDecodeSymbol(farBottom, farTop, bottom, top, moduleSize, true))
                            {
                                return;
                            }
                        }
                    }
                }
            }
        }

        // Fallback for start-owned candidates: the end edge is placed 100 units along across and
        // hasEnd is false, so TryDecodeSymbol derives the width from the column count.
        if (candidate.OwnerId == 0)
        {
            TryDecodeSymbol(top, bottom, top + across * 100f, bottom + across * 100f, moduleSize, false);
        }
    }

    /// <summary>
    /// Decodes a symbol bounded by a start edge and an end edge. It scans lines parallel to the
    /// symbol rows, half a module apart and moving down the start edge. On each line it checks for
    /// the start pattern, takes a module size sample and reads the left row indicator codeword,
    /// then tallies that codeword by cluster. The tallies give rows, columns and level. Each of the
    /// two most frequent column counts is tried with four readers in turn, and a quad is stored
    /// only when its codewords also parse.
    /// </summary>
    private bool TryDecodeSymbol(FloatPoint startTop, FloatPoint startBottom, FloatPoint endTop, FloatPoint endBottom, float moduleSize, bool hasEnd)
    {
        Direction2 startEdge = startTop - startBottom;
        float startLength = startEdge.Length;
        startEdge = startEdge.Normalized;
        Direction2 across = new Direction2(-startEdge.Y, startEdge.X);
        Direction2 endEdge = (endTop - endBottom).Normalized;
        // Scanning starts half a module below the top and moves half a module each step, until the
        // tallies are enough or the offset reaches the edge length.
        float offset = moduleSize / 2f;
        bool enough = false;
        System.Collections.Hashtable rowGroups = new System.Collections.Hashtable();
        System.Collections.Hashtable rowRemainders = new System.Collections.Hashtable();
        System.Collections.Hashtable columnCounts = new System.Collections.Hashtable();
        System.Collections.Hashtable levels = new System.Collections.Hashtable();
        int clusterZeroCount = 0;
        int clusterThreeCount = 0;
        int clusterSixCount = 0;
        int levelCount = 0;
        System.Collections.Generic.SortedList<float, int> moduleSizes = new System.Collections.Generic.SortedList<float, int>();
        int sizeSamples = 0;
        int minimumSamples = 3;
        Direction2 startSpan = startBottom - startTop;
        // At least three reads per tally are wanted, more on tall symbols. For example, a 120-unit
        // edge with a 2-unit module gives 120 / 2 / 6 = 10, so the loop stops once every count
        // exceeds 10.
        int required = System.Math.Max(minimumSamples, (int)(startSpan.Length / moduleSize / 6f));

        for (; !enough && offset < startLength; offset += moduleSize / 2f)
        {
            FloatPoint lineStart = startTop - startEdge * offset;
            FloatPoint lineEnd = endTop - endEdge * offset;
            EdgeScanner scanner = new EdgeScanner(analyzer, lineStart, lineEnd, 8, true, hasEnd, moduleSize);
            GridPoint patternStart = scanner.Position;
            float[] patternRuns = scanner.ReadModuleRuns();
            // The first runs must match the widths in ScaleTables.ElementWidthsC, with a squared
            // error below 2, before the line is used at all.
            if (patternRuns != null && MatchesPattern(patternRuns, ScaleTables.ElementWidthsC))
            {
                Offset travelled = scanner.Position - patternStart;
                // The distance the scanner moved across the matched pattern, divided by 17, is one
                // module size sample; for example, 34 units gives 2.
                float size = travelled.Length / 17f;
                if (moduleSizes.ContainsKey(size))
                {
                    moduleSizes[size] = moduleSizes[size] + 1;
                }
                else
                {
                    moduleSizes.Add(size, 1);
                }
                sizeSamples++;
                // The runs after the start pattern are read as the left row indicator codeword.
                float[] runs = scanner.ReadModuleRuns();
                if (runs != null)
                {
                    // The cluster is bar widths 1 - 2 + 3 - 4 plus 9, taken mod 9, computed once
                    // from rounded widths and once from the rounded sum. For example, bars of 5,
                    // 1, 1 and 2 give (5 - 1 + 1 - 2 + 9) % 9 = 3.
                    int firstCluster = (int)(System.Math.Round(runs[0]) - System.Math.Round(runs[2]) + System.Math.Round(runs[4]) - System.Math.Round(runs[6]) + 9d) % 9;
                    int secondCluster = (int)System.Math.Round((double)(runs[0] - runs[2] + runs[4] - runs[6] + 9f)) % 9;
                    // Only 0, 3 and 6 are valid clusters, so the per-width result is used when it
                    // is a multiple of 3 and the sum-based result otherwise.
                    int cluster = firstCluster % 3 == 0 ? firstCluster : secondCluster;
                    int codeword = codebook.FindNearest(cluster, runs);
                    if (codeword != -1)
                    {
                        // Indicator tallies: cluster 0 gives the row group (codeword % 30),
                        // cluster 3 gives the row remainder and the level, and cluster 6 gives
                        // columns minus one. For example, codeword 37 in cluster 3 gives 7, which
                        // yields remainder 1 and level 2.
                        if (cluster == 0)
                        {
                            Increment(rowGroups, codeword % 30);
                            clusterZeroCount++;
                        }
                        else if (cluster == 3)
                        {
                            Increment(rowRemainders, codeword % 30 % 3);
                            Increment(levels, codeword % 30 / 3);
                            clusterThreeCount++;
                            levelCount++;
                        }
                        else if (cluster == 6)
                        {
                            Increment(columnCounts, codeword % 30);
                            clusterSixCount++;
                        }
                        enough = clusterZeroCount > required && clusterThreeCount > required && clusterSixCount > required && levelCount > required;
                    }
                }
            }
        }

        // Every tally must hold at least one read; otherwise the size of the symbol cannot be
        // estimated.
        if (clusterZeroCount <= 0 || clusterThreeCount <= 0 || clusterSixCount <= 0 || levelCount <= 0)
        {
            return false;
        }

        // Indicators hold columns minus one, hence the +1. When no second value exists,
        // SecondMostFrequent returns -1, which becomes 0 and is skipped below.
        int columns = MostFrequent(columnCounts);
        int alternativeColumns = SecondMostFrequent(columnCounts, columns);
        int[] columnCandidates = new int[] { columns + 1, alternativeColumns + 1 };
        // For example, a row group of 4 and a remainder of 2 give 4 * 3 + 2 + 1 = 15 rows.
        int rows = MostFrequent(rowGroups) * 3 + MostFrequent(rowRemainders) % 3 + 1;
        int level = MostFrequent(levels);
        // The median module size sample, so that a few bad lines do not skew it.
        float measuredSize = MedianKey(moduleSizes, sizeSamples);

        // The loop variable hides the field of the same name, so within the loop it means symbol
        // columns, not image width.
        foreach (int columnCount in columnCandidates)
        {
            if (columnCount > 0)
            {
                Quad quad;
                // With a known end edge the corners are used directly. Otherwise the width is
                // (columns + 4) * 17 modules along across; for example, 3 columns at module size 2
                // gives 238 units.
                if (hasEnd)
                {
                    quad = new Quad(startBottom, endBottom, startTop, endTop);
                }
                else
                {
                    Direction2 width = across * 17f * (4f + columnCount) * moduleSize;
                    quad = new Quad(startBottom, startBottom + width, startTop, startTop + width);
                }
                float confidence = 0f;
                int[] codewords = null;
                // The readers run from the most direct to the most tolerant, and each later one
                // runs only if the earlier ones returned null.
                if (codewords == null)
                {
                    codewords = ReadByRows(quad, measuredSize, rows, columnCount, level, hasEnd, out confidence);
                }
                if (codewords == null)
                {
                    codewords = ReadByProfileVoting(quad, measuredSize, rows, columnCount, level, out confidence);
                }
                if (codewords == null)
                {
                    codewords = ReadByShiftedVoting(quad, measuredSize, rows, columnCount, level, out confidence);
                }
                if (codewords == null)
                {
                    codewords = ReadByHistogram(quad, measuredSize, rows, columnCount, level, hasEnd, out confidence);
                }
                if (codewords != null)
                {
                    // A reader result counts only if its data also parses; if not, the alternative
                    // column count is tried.
                    DataValue[] values = ParseCodewords(codewords);
                    if (values != null)
                    {
                        quad.Values = values;
                        quad.Score = confidence;
                        symbols.AddLast(quad);
                        claimedAreas.AddLast(quad);
                        return true;
                    }
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Sums the squared differences between runs and pattern over pattern.Length elements. For
    /// example, one element off by 1 gives 1 and passes, while two elements off by 1 each give 2
    /// and fail.
    /// </summary>
    private bool MatchesPattern(float[] runs, int[] pattern)
    {
        float sum = 0f;
        for (int index = 0; index < pattern.Length; index++)
        {
            float difference = runs[index] - pattern[index];
            sum += difference * difference;
        }
        return sum < 2f;
    }

    /// <summary>
    /// Returns the first key in ascending order at which the running count passes half the total.
    /// For example, {3.0:1, 3.2:2, 3.5:1} with a total of 4 gives running counts 1 and 3, and 3
    /// &gt; 2 returns 3.2. The result is 0 when nothing passes.
    /// </summary>
    private float MedianKey(System.Collections.Generic.SortedList<float, int> counts, int total)
    {
        int running = 0;
        int half = total / 2;
        foreach (float key in counts.Keys)
        {
            running += counts[key];
            if (running > half)
            {
                return key;
            }
        }
        return 0f;
    }

    /// <summary>
    /// Adds one to the integer count stored under key, starting at 1 for a new key.
    /// </summary>
    private void Increment(System.Collections.Hashtable table, int key)
    {
        if (table.ContainsKey(key))
        {
            table[key] = (int)table[key] + 1;
            return;
        }
        table[key] = 1;
    }

    /// <summary>
    /// Returns the key with the highest count, or -1 for an empty table. The comparison is strict,
    /// so on a tie the key that Hashtable enumerates first wins, and that order is not defined.
    /// </summary>
    private int MostFrequent(System.Collections.Hashtable table)
    {
        if (table.Count == 0)
        {
            return -1;
        }
        int bestCount = 0;
        int bestKey = -1;
        foreach (int key in table.Keys)
        {
            if ((int)table[key] > bestCount)
            {
                bestCount = (int)table[key];
                bestKey = key;
            }
        }
        return bestKey;
    }

    /// <summary>
    /// Same as MostFrequent but ignores excluded; returns -1 when excluded is the only key.
    /// </summary>
    private int SecondMostFrequent(System.Collections.Hashtable table, int excluded)
    {
        if (table.Count == 0)
        {
            return -1;
        }
        int bestCount = 0;
        int bestKey = -1;
        foreach (int key in table.Keys)
        {
            if ((int)table[key] > bestCount && key != excluded)
            {
                bestCount = (int)table[key];
                bestKey = key;
            }
        }
        return bestKey;
    }

    /// <summary>
    /// Like MostFrequent, but returns -1 when another key has the same top count. The voting
    /// readers treat that result as an erasure.
    /// </summary>
    private int UniqueMostFrequent(System.Collections.Hashtable table)
    {
        int bestKey = MostFrequent(table);
        if (bestKey == -1)
        {
            return bestKey;
        }
        int bestCount = (int)table[bestKey];
        foreach (int key in table.Keys)
        {
            if (key != bestKey && (int)table[key] == bestCount)
            {
                return -1;
            }
        }
        return bestKey;
    }

    /// <summary>
    /// Reads codewords row by row. Each row is scanned along a line across the quad, snapping to
    /// edges at every codeword boundary, and the eight widths between boundaries are looked up in
    /// the cluster that row index mod 3 implies. Three scan tolerances times three positions within
    /// the row are tried, and each fully read grid goes to Reed-Solomon with unread cells as
    /// erasures. The first grid that decodes is returned.
    /// </summary>
    private int[] ReadByRows(Quad quad, float moduleSize, int rows, int columns, int level, bool followCurve, out float confidence)
    {
        confidence = 0f;
        // 2 << level gives 2, 4, 8 and so on; level 2, for example, gives 8 error correction
        // codewords.
        int correctionCount = 2 << level;
        // A grid cannot hold more correction codewords than it has cells.
        if (correctionCount > rows * columns)
        {
            return null;
        }
        ReedSolomonDecoder decoder = new ReedSolomonDecoder();
        float[] tolerances = new float[] { 0.6f, 0.4f, 0.5f };
        for (int tolerance = 0; tolerance < tolerances.Length; tolerance++)
        {
            int[] codewords = new int[rows * columns];
            // Maps a module column and a row number to an image point, so probes can follow a
            // curved or skewed symbol.
            Curve curve = new Curve((columns + 4) * 17 + 2, rows, quad.TopLeft, quad.BottomLeft, quad.TopRight, quad.BottomRight, true);
            Direction2 leftStep = (quad.BottomLeft - quad.TopLeft) / rows;
            Direction2 rightStep = (quad.BottomRight - quad.TopRight) / rows;
            // Each row is sampled at its middle first, then at 30% and 70% of its height.
            float[] rowOffsets = new float[] { 0.5f, 0.3f, 0.7f };
            for (int attempt = 0; attempt < rowOffsets.Length; attempt++)
            {
                // Each attempt starts with every cell erased, so reads from an earlier attempt
                // never mix in.
                for (int index = 0; index < codewords.Length; index++)
                {
                    codewords[index] = -1;
                }
                float rowOffset = rowOffsets[attempt];
                for (int row = 0; row < rows; row++)
                {
                    FloatPoint rowStart = quad.TopLeft + leftStep * (row + rowOffset);
                    FloatPoint rowEnd = quad.TopRight + rightStep * (row + rowOffset);
                    EdgeScanner scanner = new EdgeScanner(analyzer, rowStart, rowEnd, 8, true, false, moduleSize);
                    FloatPoint probe = rowStart;
                    // The line start is snapped to the nearest edge, keeping the raw point when
                    // none is found.
                    GridPoint previous = scanner.FindNextEdge(probe);
                    if (previous == GridPoint.Invalid)
                    {
                        previous = (GridPoint)probe;
                    }
                    Direction2 direction = (rowEnd - rowStart).Normalized;
                    float step = moduleSize * 17f;
                    // Probe c sits at (c + 1) * 17 + 0.5 modules: c = 0 ends the start pattern and
                    // c = 1 ends the left indicator. Decoding begins at c = 2, which fills data
                    // column 0, and the last probe fills data column columns - 1.
                    for (int column = 0; column < columns + 2; column++)
                    {
                        // Without the curve, the next probe is one step past the previous edge.
                        // The step starts at 17 modules and then takes the width of the last
                        // decoded codeword.
                        probe = followCurve
                            ? curve.PointAt((column + 1) * 17 + 0.5f, row + rowOffset)
                            : (FloatPoint)previous + direction * step;
                        GridPoint current = scanner.FindNextEdge(probe);
                        if (current == GridPoint.Invalid)
                        {
                            current = (GridPoint)probe;
                        }
                        if (column > 1)
                        {
                            System.Collections.Generic.LinkedList<int[]> widthSets = scanner.TraceScanLines(previous, current, tolerances[tolerance]);
                            int codeword = -1;
                            float bestDistance = float.MaxValue;
                            foreach (int[] widths in widthSets)
                            {
                                float[] runs = new float[8];
                                float distance;
                                int found;
                                for (int element = 0; element < 8; element++)
                                {
                                    runs[element] = widths[element];
                                }
                                // Rows cycle through clusters 0, 3 and 6; row 4, for example, uses
                                // cluster 4 % 3 * 3 = 3.
                                found = codebook.FindNearestWithDistance(row % 3 * 3, runs, out distance);
                                if (found != -1 && distance < bestDistance)
                                {
                                    bestDistance = distance;
                                    codeword = found;
                                    // The first width set with a match is taken; since
                                    // bestDistance starts at MaxValue, any finite distance is
                                    // accepted.
                                    break;
                                }
                            }
                            if (codeword != -1)
                            {
                                codewords[row * columns + column - 2] = codeword;
                                if (!followCurve)
                                {
                                    step = (current - previous).Length;
                                }
                            }
                        }
                        previous = current;
                    }
                }
                System.Collections.Generic.List<int> missing = new System.Collections.Generic.List<int>();
                for (int index = 0; index < codewords.Length; index++)
                {
                    if (codewords[index] == -1)
                    {
                        missing.Add(index);
                    }
                }
                int[] erasures = new int[missing.Count];
                missing.CopyTo(erasures, 0);
                // The decoder gets the cells marked -1 as erasures and, on success, gives the
                // corrected codewords and a confidence.
                if (decoder.TryDecode(codewords, erasures, correctionCount, out confidence))
                {
                    return decoder.CorrectedWord;
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Reads codewords along a grid built by BuildEdgeGrid. Each row is scanned three times, at its
    /// centre and shifted by 0.3 of a row either way. Each scan line keeps its own row assignment,
    /// set from the left indicator and moved by one when a codeword only matches the next cluster.
    /// Reads become votes per cell, and cells without a unique winner are erased.
    /// </summary>
    private int[] ReadByShiftedVoting(Quad quad, float moduleSize, int rows, int columns, int level, out float confidence)
    {
        confidence = 0f;
        int correctionCount = 2 << level;
        if (correctionCount > rows * columns)
        {
            return null;
        }
        ReedSolomonDecoder decoder = new ReedSolomonDecoder();
        GridPoint[][] grid = BuildEdgeGrid(quad, moduleSize, rows, columns);
        Direction2 rowStep = (quad.BottomLeft - quad.TopLeft) / rows;
        // The scanner is built with invalid endpoints and is used only through TraceScanLines
        // between grid points.
        EdgeScanner scanner = new EdgeScanner(analyzer, (FloatPoint)GridPoint.Invalid, (FloatPoint)GridPoint.Invalid, 8, true, false, moduleSize);
        // Votes are kept outside the tolerance loop, so each pass adds to the counts of the
        // earlier passes.
        System.Collections.Hashtable[] votes = new System.Collections.Hashtable[rows * columns];
        for (int index = 0; index < votes.Length; index++)
        {
            votes[index] = new System.Collections.Hashtable();
        }
        float[] tolerances = new float[] { 0.6f, 0.4f, 0.5f };
        for (int tolerance = 0; tolerance < tolerances.Length; tolerance++)
        {
            // Three scan lines per row; each starts assigned to row line / 3 and is corrected as
            // indicators and cluster matches are read.
            int[] lineRows = new int[rows * 3];
            for (int line = 0; line < lineRows.Length; line++)
            {
                lineRows[line] = line / 3;
            }
            // Column 1 is the span from grid[row][1] to grid[row][2], where the left indicator
            // sits; later columns are data.
            for (int column = 1; column < columns + 2; column++)
            {
                for (int row = 0; row < rows; row++)
                {
                    float[] shifts = new float[] { 0f, 0.3f, -0.3f };
                    for (int shift = 0; shift < shifts.Length; shift++)
                    {
                        float fraction = shifts[shift];
                        // ShiftPoint makes sure a non-zero shift actually moves the point after it
                        // is converted to grid coordinates.
                        GridPoint from = ShiftPoint(grid[row][column], rowStep, fraction);
                        GridPoint to = ShiftPoint(grid[row][column + 1], rowStep, fraction);
                        int line = row * 3 + shift;
                        System.Collections.Generic.LinkedList<int[]> widthSets = scanner.TraceScanLines(from, to, tolerances[tolerance]);
                        int codeword = -1;
                        int cluster = -1;
                        foreach (int[] widths in widthSets)
                        {
                            float[] runs = new float[8];
                            float distance;
                            int found;
                            for (int element = 0; element < 8; element++)
                            {
                                runs[element] = widths[element];
                            }
                            cluster = lineRows[line] % 3;
                            found = codebook.FindNearestWithDistance(cluster * 3, runs, out distance);
                            // When the expected cluster gives no match, the next cluster is tried,
                            // and a hit moves the line down a row. If that retry ran and failed,
                            // the cluster after it, which belongs to the row above, is tried next,
                            // and a hit moves the line up a row.
                            if (found == -1 && lineRows[line] < rows - 1)
                            {
                                cluster = (cluster + 1) % 3;
                                found = codebook.FindNearestWithDistance(cluster * 3, runs, out distance);
                                if (found != -1)
                                {
                                    lineRows[line]++;
                                }
                            }
                            if (found == -1 && lineRows[line] > 0)
                            {
                                cluster = (cluster + 1) % 3;
                                found = codebook.FindNearestWithDistance(cluster * 3, runs, out distance);
                                if (found != -1)
                                {
                                    lineRows[line]--;
                                }
                            }
                            if (found != -1)
                            {
                                codeword = found;
                                break;
                            }
                        }
                        if (codeword != -1)
                        {
                            // The left indicator pins the line's row: codeword / 30 row groups of
                            // three plus the cluster index. For example, codeword 62 in cluster 1
                            // gives 2 * 3 + 1 = 7.
                            if (column == 1)
                            {
                                lineRows[line] = codeword / 30 * 3 + cluster;
                            }
                            else if (lineRows[line] * columns + column - 2 < votes.Length)
                            {
                                // The cell index must lie inside the grid; lines whose row has
                                // drifted past the last row add no votes.
                                System.Collections.Hashtable cell = votes[lineRows[line] * columns + column - 2];
                                if (!cell.ContainsKey(codeword))
                                {
                                    cell.Add(codeword, 1);
                                }
                                else
                                {
                                    cell[codeword] = (int)cell[codeword] + 1;
                                }
                            }
                        }
                    }
                }
            }
            System.Collections.Generic.LinkedList<int> missing = new System.Collections.Generic.LinkedList<int>();
            int[] codewords = new int[votes.Length];
            for (int index = 0; index < votes.Length; index++)
            {
                // A cell whose vote has no unique winner becomes an erasure for the decoder.
                int winner = UniqueMostFrequent(votes[index]);
                if (winner == -1)
                {
                    missing.AddLast(index);
                    codewords[index] = -1;
                }
                codewords[index] = winner;
            }
            int[] erasures = new int[missing.Count];
            missing.CopyTo(erasures, 0);
            if (decoder.TryDecode(codewords, erasures, correctionCount, out confidence))
            {
                return decoder.CorrectedWord;
            }
        }
        return null;
    }

    /// <summary>
    /// Voting like ReadByShiftedVoting, but on a grid found by BuildProfileGrid from transition
    /// profiles, with one scan per row, a single tolerance of 0.5 and one pass. Each cell's
    /// endpoints are snapped to edges first.
    /// </summary>
    private int[] ReadByProfileVoting(Quad quad, float moduleSize, int rows, int columns, int level, out float confidence)
    {
        confidence = 0f;
        int correctionCount = 2 << level;
        if (correctionCount > rows * columns)
        {
            return null;
        }
        ReedSolomonDecoder decoder = new ReedSolomonDecoder();
        // BuildProfileGrid also refines moduleSize from the grid spacing before the scanner is
        // created, so the scanner uses the refined value.
        GridPoint[][] grid = BuildProfileGrid(quad, ref moduleSize, rows, columns);
        EdgeScanner scanner = new EdgeScanner(analyzer, (FloatPoint)GridPoint.Invalid, (FloatPoint)GridPoint.Invalid, 8, true, false, moduleSize);
        System.Collections.Hashtable[] votes = new System.Collections.Hashtable[rows * columns];
        for (int index = 0; index < votes.Length; index++)
        {
            votes[index] = new System.Collections.Hashtable();
        }
        int[] lineRows = new int[rows * 3];
        for (int line = 0; line < lineRows.Length; line++)
        {
            lineRows[line] = line / 3;
        }
        for (int column = 1; column < columns + 2; column++)
        {
            for (int row = 0; row < rows; row++)
            {
                GridPoint from = grid[row][column];
                GridPoint to = grid[row][column + 1];
                // Only the first of each row's three line slots is used here, since there are no
                // shifted scans.
                int line = row * 3;
                // Endpoints are snapped to the nearest edge when one is found, otherwise the
                // profile point is kept.
                GridPoint edge = scanner.FindNextEdge((FloatPoint)from);
                if (edge != GridPoint.Invalid)
                {
                    from = edge;
                }
                edge = scanner.FindNextEdge((FloatPoint)to);
                if (edge != GridPoint.Invalid)
                {
                    to = edge;
                }
                System.Collections.Generic.LinkedList<int[]> widthSets = scanner.TraceScanLines(from, to, 0.5f);
                int codeword = -1;
                int cluster = -1;
                foreach (int[] widths in widthSets)
                {
                    float[] runs = new float[8];
                    float distance;
                    int found;
                    for (int element = 0; element < 8; element++)
                    {
                        runs[element] = widths[element];
                    }
                    cluster = lineRows[line] % 3;
                    found = codebook.FindNearestWithDistance(cluster * 3, runs, out distance);
                    if (found == -1 && lineRows[line] < rows - 1)
                    {
                        cluster = (cluster + 1) % 3;
                        found = codebook.FindNearestWithDistance(cluster * 3, runs, out distance);
                        if (found != -1)
                        {
                            lineRows[line]++;
                        }
                    }
                    if (found == -1 && lineRows[line] > 0)
                    {
                        cluster = (cluster + 1) % 3;
                        found = codebook.FindNearestWithDistance(cluster * 3, runs, out distance);
                        if (found != -1)
                        {
                            lineRows[line]--;
                        }
                    }
                    if (found != -1)
                    {
                        codeword = found;
                        break;
                    }
                }
                if (codeword != -1)
                {
                    if (column == 1)
                    {
                        lineRows[line] = codeword / 30 * 3 + cluster;
                    }
                    else if (lineRows[line] * columns + column - 2 < votes.Length)
                    {
                        System.Collections.Hashtable cell = votes[lineRows[line] * columns + column - 2];
                        if (!cell.ContainsKey(codeword))
                        {
                            cell.Add(codeword, 1);
                        }
                        else
                        {
                            cell[codeword] = (int)cell[codeword] + 1;
                        }
                    }
                }
            }
        }
        System.Collections.Generic.LinkedList<int> missing = new System.Collections.Generic.LinkedList<int>();
        int[] codewords = new int[votes.Length];
        for (int index = 0; index < votes.Length; index++)
        {
            int winner = UniqueMostFrequent(votes[index]);
            if (winner == -1)
            {
                missing.AddLast(index);
                codewords[index] = -1;
            }
            codewords[index] = winner;
        }
        int[] erasures = new int[missing.Count];
        missing.CopyTo(erasures, 0);
        if (decoder.TryDecode(codewords, erasures, correctionCount, out confidence))
        {
            return decoder.CorrectedWord;
        }
        return null;
    }

    /// <summary>
    /// Last resort: the same row walk as ReadByRows at the row middle only, but the widths come
    /// from BuildRunHistogram instead of TraceScanLines, and only one decode attempt is made.
    /// </summary>
    private int[] ReadByHistogram(Quad quad, float moduleSize, int rows, int columns, int level, bool followCurve, out float confidence)
    {
        confidence = 0f;
        int correctionCount = 2 << level;
        if (correctionCount > rows * columns)
        {
            return null;
        }
        ReedSolomonDecoder decoder = new ReedSolomonDecoder();
        int[] codewords = new int[rows * columns];
        Curve curve = new Curve((columns + 4) * 17 + 2, rows, quad.TopLeft, quad.BottomLeft, quad.TopRight, quad.BottomRight, true);
        Direction2 leftStep = (quad.BottomLeft - quad.TopLeft) / rows;
        Direction2 rightStep = (quad.BottomRight - quad.TopRight) / rows;
        for (int index = 0; index < codewords.Length; index++)
        {
            codewords[index] = -1;
        }
        float rowOffset = 0.5f;
        for (int row = 0; row < rows; row++)
        {
            FloatPoint rowStart = quad.TopLeft + leftStep * (row + rowOffset);
            FloatPoint rowEnd = quad.TopRight + rightStep * (row + rowOffset);
            EdgeScanner scanner = new EdgeScanner(analyzer, rowStart, rowEnd, 8, true, false, moduleSize);
            FloatPoint probe = rowStart;
            GridPoint previous = scanner.FindNextEdge(probe);
            if (previous == GridPoint.Invalid)
            {
                previous = (GridPoint)probe;
            }
            Direction2 direction = (rowEnd - rowStart).Normalized;
            float step = moduleSize * 17f;
            for (int column = 0; column < columns + 2; column++)
            {
                probe = followCurve
                    ? curve.PointAt((column + 1) * 17 + 0.5f, row + rowOffset)
                    : (FloatPoint)previous + direction * step;
                GridPoint current = scanner.FindNextEdge(probe);
                if (current == GridPoint.Invalid)
                {
                    current = (GridPoint)probe;
                }
                if (column > 1)
                {
                    System.Collections.Generic.LinkedList<int[]> widthSets = scanner.BuildRunHistogram(previous, current);
                    int codeword = -1;
                    float bestDistance = float.MaxValue;
                    foreach (int[] widths in widthSets)
                    {
                        float[] runs = new float[8];
                        float distance;
                        int found;
                        for (int element = 0; element < 8; element++)
                        {
                            runs[element] = widths[element];
                        }
                        found = codebook.FindNearestWithDistance(row % 3 * 3, runs, out distance);
                        if (found != -1 && distance < bestDistance)
                        {
                            bestDistance = distance;
                            codeword = found;
                            break;
                        }
                    }
                    if (codeword != -1)
                    {
                        codewords[row * columns + column - 2] = codeword;
                        if (!followCurve)
                        {
                            step = (current - previous).Length;
                        }
                    }
                }
                previous = current;
            }
        }
        System.Collections.Generic.List<int> missing = new System.Collections.Generic.List<int>();
        for (int index = 0; index < codewords.Length; index++)
        {
            if (codewords[index] == -1)
            {
                missing.Add(index);
            }
        }
        int[] erasures = new int[missing.Count];
        missing.CopyTo(erasures, 0);
        if (decoder.TryDecode(codewords, erasures, correctionCount, out confidence))
        {
            return decoder.CorrectedWord;
        }
        return null;
    }

    /// <summary>
    /// Shifts origin by fraction of a row step. If the converted point equals origin, the shift is
    /// retried with two to nine times the fraction until it moves. A zero fraction, or a shift that
    /// never moves the point, returns origin unchanged.
    /// </summary>
    private GridPoint ShiftPoint(GridPoint origin, Direction2 step, float fraction)
    {
        GridPoint point = origin;
        if (fraction == 0f)
        {
            return point;
        }
        int factor = 1;
        while (point.Equals(origin) && factor < 10)
        {
            point = (GridPoint)((FloatPoint)origin + step * (fraction * factor));
            factor++;
        }
        return point;
    }

    /// <summary>
    /// Builds codeword boundaries per row by reading modules with one scanner per row. Each row's
    /// scanner Score is divided by module size and rounded, and the most common result across rows
    /// is taken for that boundary. Rows that agree keep their scanner position, and the others are
    /// placed that many modules from the row start along the scanner's Extent, so one bad row
    /// cannot bend the column.
    /// </summary>
    private GridPoint[][] BuildEdgeGrid(Quad quad, float moduleSize, int rows, int columns)
    {
        GridPoint[][] grid = new GridPoint[rows][];
        Direction2 leftStep = (quad.BottomLeft - quad.TopLeft) / rows;
        Direction2 rightStep = (quad.BottomRight - quad.TopRight) / rows;
        EdgeScanner[] scanners = new EdgeScanner[rows];
        float[][] runs = new float[rows][];
        for (int row = 0; row < rows; row++)
        {
            FloatPoint rowStart = quad.TopLeft + leftStep * (row + 0.5f);
            FloatPoint rowEnd = quad.TopRight + rightStep * (row + 0.5f);
            scanners[row] = new EdgeScanner(analyzer, rowStart, rowEnd, 8, true, false, moduleSize);
            // Each row holds columns + 5 points: index 0 is the row start, and 1 through columns +
            // 4 are boundaries.
            grid[row] = new GridPoint[columns + 1 + 4];
            grid[row][0] = (GridPoint)rowStart;
        }
        System.Collections.Hashtable widths = new System.Collections.Hashtable();
        float previousWidth = 0f;
        float size = moduleSize;
        for (int column = 0; column < columns + 4; column++)
        {
            widths.Clear();
            for (int row = 0; row < rows; row++)
            {
                runs[row] = scanners[row].ReadModuleRuns();
                int width = (int)System.Math.Round((double)(scanners[row].Score / size), System.MidpointRounding.AwayFromZero);
                // Values more than 24 above the previous boundary's are left out of the vote,
                // which keeps a missed edge from winning.
                if (width < previousWidth + 24f)
                {
                    if (!widths.ContainsKey(width))
                    {
                        widths.Add(width, 1);
                    }
                    else
                    {
                        widths[width] = (int)widths[width] + 1;
                    }
                }
            }
            int commonWidth = MostFrequent(widths);
            for (int row = 0; row < rows; row++)
            {
                if ((int)System.Math.Round((double)(scanners[row].Score / size), System.MidpointRounding.AwayFromZero) == commonWidth)
                {
                    grid[row][column + 1] = scanners[row].Position;
                }
                else
                {
                    grid[row][column + 1] = (GridPoint)((FloatPoint)grid[row][0] + scanners[row].Extent * (size * commonWidth));
                }
            }
            // The agreed value becomes the base for the next boundary's filter.
            previousWidth = commonWidth;
        }
        return grid;
    }

    /// <summary>
    /// Places grid points from transition profiles. FindColumnPositions gives boundary fractions
    /// across the quad, and for each column FindRowPositions gives row-centre fractions down its
    /// strip. Each point is interpolated between the left and right sides. The mean boundary
    /// spacing divided by 17 replaces moduleSize when any spacing was measured.
    /// </summary>
    private GridPoint[][] BuildProfileGrid(Quad quad, ref float moduleSize, int rows, int columns)
    {
        GridPoint[][] grid = new GridPoint[rows][];
        Direction2 leftSide = quad.BottomLeft - quad.TopLeft;
        Direction2 rightSide = quad.BottomRight - quad.TopRight;
        float[] columnPositions = FindColumnPositions(quad, columns);
        for (int row = 0; row < rows; row++)
        {
            grid[row] = new GridPoint[columns + 1 + 4];
        }
        float totalSize = 0f;
        int samples = 0;
        for (int column = 0; column < columnPositions.Length; column++)
        {
            float span = 0f;
            if (column < columnPositions.Length - 1)
            {
                span = columnPositions[column + 1] - columnPositions[column];
            }
            else
            {
                // The last column has no next position, so it reuses the previous span; with
                // columns + 5 positions, column - 1 is always valid here.
                span = columnPositions[column] - columnPositions[column - 1];
            }
            float[] rowPositions = FindRowPositions(quad, columnPositions[column], span, rows);
            for (int row = 0; row < rows; row++)
            {
                float position = rowPositions[row];
                FloatPoint left = quad.TopLeft + leftSide * position;
                FloatPoint right = quad.TopRight + rightSide * position;
                grid[row][column] = (GridPoint)FloatPoint.Lerp(left, right, columnPositions[column]);
                if (column > 1)
                {
                    // Spacing is sampled from column 2 on, so the boundaries before the data
                    // columns are left out of the average.
                    totalSize += (grid[row][column] - grid[row][column - 1]).Length / 17f;
                    samples++;
                }
            }
        }
        if (samples > 0)
        {
            moduleSize = totalSize / samples;
        }
        return grid;
    }

    /// <summary>
    /// Finds each row's centre as a fraction of the quad's height within one column strip. Vertical
    /// lines through the strip record every colour change in a profile, weighted 1, 2/3 and 1/3 at
    /// distances 0, 1 and 2. Row centres are where the fewest changes fall, so each nominal centre
    /// moves to the lowest profile cell within its window.
    /// </summary>
    private float[] FindRowPositions(Quad quad, float position, float span, int rows)
    {
        float[] positions = new float[rows];
        FloatPoint topStart = FloatPoint.Lerp(quad.TopLeft, quad.TopRight, position);
        FloatPoint topEnd = FloatPoint.Lerp(quad.TopLeft, quad.TopRight, position + span);
        FloatPoint bottomStart = FloatPoint.Lerp(quad.BottomLeft, quad.BottomRight, position);
        FloatPoint bottomEnd = FloatPoint.Lerp(quad.BottomLeft, quad.BottomRight, position + span);
        Direction2 height = bottomStart - topStart;
        Direction2 topSpan = topEnd - topStart;
        Direction2 bottomSpan = bottomEnd - bottomStart;
        int length = (int)System.Math.Round((double)height.Length);
        float[] profile = new float[length];
        int lines = (int)System.Math.Round((double)topSpan.Length);
        for (int line = 0; line < lines; line++)
        {
            // Lines sit at (line + 1) / (lines + 1) of the strip, which keeps them off its
            // borders.
            FloatPoint from = topStart + topSpan * (line + 1) / (lines + 1);
            FloatPoint to = bottomStart + bottomSpan * (line + 1) / (lines + 1);
            LineStepper stepper = new LineStepper((GridPoint)from, (GridPoint)to);
            int total = stepper.Remaining;
            bool previous = false;
            while (!stepper.IsDone())
            {
                bool current = analyzer.IsSet(stepper.Current.X, stepper.Current.Y);
                if (previous != current)
                {
                    // Maps progress along the line to a profile index. For example, a length of
                    // 100, a total of 50 and 20 steps taken give 100 * 20 / 50 = 40.
                    int center = length * (total - stepper.Remaining) / total;
                    for (int spread = -2; spread <= 2; spread++)
                    {
                        int cell = center + spread;
                        if (cell >= 0 && cell < length)
                        {
                            profile[cell] += 1f - System.Math.Abs(spread) / 3f;
                        }
                    }
                }
                previous = current;
                stepper.Advance();
            }
        }
        // The window is a sixth of a row; for example, a length of 90 with 10 rows gives 1.5,
        // which Math.Round turns into 2.
        int window = (int)System.Math.Round((double)(1f * length / rows / 6f));
        for (int row = 0; row < rows; row++)
        {
            float rowPosition = (row + 0.5f) / rows;
            float lowest = float.MaxValue;
            int center = (int)System.Math.Round((double)(length * rowPosition));
            // With a window of 0, the evenly spaced nominal centre is kept.
            if (window > 0)
            {
                for (int cell = center - window; cell <= center + window; cell++)
                {
                    if (cell >= 0 && cell < length && profile[cell] < lowest)
                    {
                        lowest = profile[cell];
                        rowPosition = 1f * cell / length;
                    }
                }
            }
            positions[row] = rowPosition;
        }
        return positions;
    }

    /// <summary>
    /// Finds columns + 5 boundary fractions across the quad. Every second line from the left side
    /// to the right side counts unset-to-set transitions into a profile with two cells per unit of
    /// top-edge length. Each boundary is then the strongest profile cell near its evenly spaced
    /// nominal position.
    /// </summary>
    private float[] FindColumnPositions(Quad quad, int columns)
    {
        Direction2 leftSide = quad.BottomLeft - quad.TopLeft;
        Direction2 rightSide = quad.BottomRight - quad.TopRight;
        Direction2 span = quad.BottomLeft - quad.TopLeft;
        int lineCount = (int)span.Length;
        span = quad.TopRight - quad.TopLeft;
        int[] profile = new int[(int)span.Length * 2];
        int length = profile.Length;
        for (int line = 0; line < lineCount; line += 2)
        {
            float position = line / (float)lineCount;
            FloatPoint from = quad.TopLeft + leftSide * position;
            FloatPoint to = quad.TopRight + rightSide * position;
            LineStepper stepper = new LineStepper((GridPoint)from, (GridPoint)to);
            int total = stepper.Remaining;
            bool previous = false;
            while (!stepper.IsDone())
            {
                bool current = analyzer.IsSet(stepper.Current.X, stepper.Current.Y);
                // Only changes from unset to set are counted, each spread over the cell and its
                // two neighbours.
                if (!previous)
                {
                    if (current)
                    {
                        int center = length * (total - stepper.Remaining) / total;
                        for (int cell = center - 1; cell <= center + 1; cell++)
                        {
                            if (cell >= 0 && cell < length)
                            {
                                profile[cell]++;
                            }
                        }
                    }
                }
                previous = current;
                stepper.Advance();
            }
        }
        float[] positions = new float[columns + 5];
        // The search window is a seventh of a boundary spacing; for example, a length of 400 with
        // 3 columns gives 400 / 7 / 7 = 8.
        int window = length / (columns + 4) / 7;
        for (int column = 0; column <= columns + 4; column++)
        {
            int center = length * column / (columns + 4);
            int bestCount = 0;
            float bestCell = 0f;
            for (int cell = center - window; cell <= center + window; cell++)
            {
                if (cell >= 0 && cell < length && profile[cell] > bestCount)
                {
                    bestCount = profile[cell];
                    bestCell = cell;
                }
            }
            // When no cell in the window has a count above 0, bestCell stays 0 and the boundary
            // falls at fraction 0.
            positions[column] = bestCell / length;
        }
        return positions;
    }

    /// <summary>
    /// The first codeword holds the count of data codewords including itself, so codewords[0] = 5
    /// gives the four codewords at indices 1 to 4. Counts below 1, or ones that reach past the
    /// array, make the read fail.
    /// </summary>
    private DataValue[] ParseCodewords(int[] codewords)
    {
        int length = codewords[0] - 1;
        if (length >= codewords.Length || length < 1)
        {
            return null;
        }
        int[] data = new int[length];
        System.Array.Copy(codewords, 1, data, 0, length);
        return SegmentParser.ParseSegments(data, TextEncoding, 900);
    }

    /// <summary>
    /// Spacing between scanned rows and columns; 1 scans every line.
    /// </summary>
    protected int stepSize = 1;

    /// <summary>
    /// A candidate's Score minus Slack must exceed this before ScanRow or ScanColumn decodes it
    /// early.
    /// </summary>
    protected int minLength = 2;

    /// <summary>
    /// Tolerance for the ratio of near to far edge height in ProcessCandidate.
    /// </summary>
    protected float sizeTolerance = 0.2f;

    /// <summary>
    /// Backing field for Enabled; it gates the column pass.
    /// </summary>
    private bool enabled = true;

    public TraceRouter()
    {
    }
}

/// <summary>
/// Finds and decodes two-dimensional matrix symbols in a bitmap, one scan row at a time.
/// RegisterSegments groups row runs that match the finder pattern into growing candidates. Each
/// candidate that is due on a row goes to TryDecode, which fits a corridor around it and looks for
/// mark regions. It then estimates a module grid in several ways (edge histograms, alignment
/// control points with curve or patch sampling, or a small-symbol probe) and keeps the first grid
/// that decodes. Decoding de-interleaves the codewords, corrects each block and parses mode
/// segments into DataValue objects. Each decoded quad goes into the caller's results list under a
/// lock, and that list also skips later candidates whose centre falls inside an earlier result.
/// </summary>
internal class CurveRouter
{
    /// <summary>
    /// The pixel source for every threshold, colour test, edge snap and sampling call in this
    /// class; TryDecode calls ComputeThreshold on it before fitting each quadrilateral.
    /// </summary>
    private BitmapAnalyzer analyzer;
    /// <summary>
    /// Every fitted corridor and every decoded quad, newest first; this class only ever adds to it.
    /// </summary>
    private System.Collections.Generic.LinkedList<Quad> visited;
    /// <summary>
    /// Scans one bit row for runs that match Corridor.FinderPattern; RegisterSegments restarts it
    /// for each row.
    /// </summary>
    private IDrawTarget rowSearcher;
    /// <summary>
    /// Set up like rowSearcher but a separate object, passed to GridCell.TryFindEdge with a fresh
    /// SearchState for each candidate, so the row scan and the edge search each keep their own
    /// searcher.
    /// </summary>
    private IDrawTarget edgeSearcher;
    /// <summary>
    /// trackerA and trackerB follow the first entry of Corridor.FinderPattern, and trackerC and
    /// trackerD follow the first entry of Corridor.CorePattern; all four go to
    /// Candidate.FindRegions together.
    /// </summary>
    private PathTracker trackerA;
    private PathTracker trackerB;
    private PathTracker trackerC;
    private PathTracker trackerD;
    /// <summary>
    /// Open row candidates; RegisterSegments adds or extends entries, and Candidate3.TakeRecent
    /// picks which ones to try on each row.
    /// </summary>
    private System.Collections.Generic.LinkedList<Candidate3> segments;
    /// <summary>
    /// Caller-owned list of decoded symbols; IsCovered reads it and TryDecode adds to it while
    /// holding a lock on the list itself.
    /// </summary>
    private System.Collections.Generic.LinkedList<Quad> results;
    /// <summary>
    /// Fallback text encoding, given to decoded text values that have none; when null, text values
    /// are left as decoded.
    /// </summary>
    private System.Text.Encoding encoding;

    /// <summary>
    /// Stores the shared analyzer, results list and encoding, then builds two searchers and four
    /// trackers; grid is used only by the trackers.
    /// </summary>
    public CurveRouter(BitmapAnalyzer analyzer, BitGrid grid, System.Collections.Generic.LinkedList<Quad> results, System.Text.Encoding encoding)
    {
        this.analyzer = analyzer;
        this.results = results;
        this.encoding = encoding;
        this.segments = new System.Collections.Generic.LinkedList<Candidate3>();
        this.rowSearcher = new SplitSearcher(Corridor.FinderPattern, true, true, 2, -1.0f, -1.0f);
        this.edgeSearcher = new SplitSearcher(Corridor.FinderPattern, true, true, 2, -1.0f, -1.0f);
        this.trackerA = new PathTracker(grid, Corridor.FinderPattern[0], true, 2);
        this.trackerB = new PathTracker(grid, Corridor.FinderPattern[0], true, 2);
        this.trackerC = new PathTracker(grid, Corridor.CorePattern[0], false, 2);
        this.trackerD = new PathTracker(grid, Corridor.CorePattern[0], false, 2);
        this.visited = new System.Collections.Generic.LinkedList<Quad>();
    }

    public void RegisterSegments(int row, BitRow bits)
    {
        // Restarts the row searcher over the whole row, with the end bound one past the last bit;
        // the loop runs while GetCanvas returns non-null and reads StartIndex and EndIndex for
        // each match.
        this.rowSearcher.Start(bits, 0, bits.Length + 1, 1, 0);
        while (this.rowSearcher.GetCanvas() != null)
        {
            GridPoint start = new GridPoint(this.rowSearcher.StartIndex, row);
            GridPoint end = new GridPoint(this.rowSearcher.EndIndex, row);
            Candidate3 probe = new Candidate3(null, start.X, end.X, row);
            // The probe has the same span and row that a new candidate would have; LinkedList.Find
            // relies on Candidate3 equality, so a match is an existing entry that compares equal
            // to this run.
            System.Collections.Generic.LinkedListNode<Candidate3> node = this.segments.Find(probe);
            // With no match, a new PathCandidate starts from this run; a match is extended only
            // when its Score differs from row, so an entry whose Score already equals row is left
            // unchanged.
            if (node == null)
            {
                PathCandidate created = new PathCandidate(null, start.X, end.X, row);
                this.segments.AddLast(created);
            }
            else if (node.Value.Score != row)
            {
                ((PathCandidate)node.Value).Extend(start.X, end.X, row);
            }
        }

        // Once the row is registered, Candidate3.TakeRecent chooses the candidates to try; each is
        // cast to PathCandidate and handed to TryDecode, and the return value is ignored.
        foreach (PathCandidate candidate in Candidate3.TakeRecent(this.segments, row))
        {
            this.TryDecode(candidate);
        }
    }

    /// <summary>
    /// Linear scan of the shared results list that returns true when any decoded quad contains
    /// point; TryDecode uses it to skip candidates inside symbols already read.
    /// </summary>
    private bool IsCovered(GridPoint point)
    {
        for (System.Collections.Generic.LinkedListNode<Quad> node = this.results.First; node != null; node = node.Next)
        {
            if (node.Value.Contains(point))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Set by Decode when a grid reports DecodeFailed; nothing in this class resets it, so once
    /// true it stays true.
    /// </summary>
    public bool Failed { get; private set; }

    /// <summary>
    /// Runs the whole pipeline for one candidate: edge search, corridor fit, region search, several
    /// sampling strategies, then decode. A decoded quad is added to results and visited. Every path
    /// returns false, so success is visible only through results.
    /// </summary>
    private bool TryDecode(PathCandidate candidate)
    {
        GridPoint first, second;
        candidate.GetMedianPairShifted(out first, out second);
        // The centre is the midpoint of the two median points; for example, (10,40) and (30,44)
        // give (20,42).
        GridPoint center = (first + second) / 2;
        // A candidate whose centre already lies inside a decoded result is dropped before any
        // further work.
        if (this.IsCovered(center))
        {
            return false;
        }

        GridPoint edgeStart, edgeEnd;
        SearchState state = new SearchState();
        // The edge search gets a fresh SearchState, and the same state object is then handed to
        // FitQuadrilateral.
        if (!GridCell.TryFindEdge(this.analyzer, first, second, center, this.edgeSearcher, state, out edgeStart, out edgeEnd))
        {
            return false;
        }

        // The threshold comes from the two median points and is set before FitQuadrilateral runs;
        // the same analyzer then serves every later pixel test in this call.
        this.analyzer.ComputeThreshold(first, second);
        // A null fit ends the attempt; the cast requires any returned shape to be a Corridor.
        Corridor corridor = (Corridor)GridCell.FitQuadrilateral(this.analyzer, first, second, edgeStart, edgeEnd, state);
        if (corridor == null)
        {
            return false;
        }

        // The corridor is recorded in visited before any decode is attempted.
        this.visited.AddFirst(corridor);
        // FindRegions searches the corridor for mark groupings using all four trackers; a null or
        // empty list sends control to the small-symbol branch below.
        System.Collections.ArrayList candidates = Candidate.FindRegions(this.analyzer, this.trackerA, this.trackerB, this.trackerC, this.trackerD, corridor);
        SymbolGrid grid = null;
        Quad best = null;
        if ((candidates != null) && (candidates.Count > 0))
        {
            foreach (Candidate found in candidates)
            {
                // Edge histograms across the columns, taking the module size as the mark size
                // divided by 7; the second call reorders the corners and swaps the two sizes to
                // measure the row edges.
                int[] columnEdges = this.FindModuleEdges(found.TopLeft, found.TopRight, found.BottomRight, found.BottomLeft, found.MarkWidth / 7f, found.MarkHeight / 7f);
                int[] rowEdges = this.FindModuleEdges(found.TopRight, found.BottomLeft, found.TopLeft, found.BottomRight, found.MarkHeight / 7f, found.MarkWidth / 7f);
                // The edge count minus one is the module count, and version = round((modules − 17)
                // / 4), clamped to 1..44; for example, 22 edges give 21 modules and version 1, and
                // 30 edges give 29 modules and version 3.
                int version = (int)System.Math.Round((double)((columnEdges.Length - 1 - 17) / 4f));
                if (version < 1)
                {
                    version = 1;
                }
                else if (version > 44)
                {
                    version = 44;
                }

                grid = new SymbolGrid(version);
                // Direct sampling runs only when both edge lists have the same length and that
                // length minus one equals the grid dimension; equal lengths with any other
                // dimension go straight to the alignment grid below.
                if (columnEdges.Length == rowEdges.Length)
                {
                    if (grid.Dimension == (columnEdges.Length - 1))
                    {
                        this.SampleModules(found, grid, columnEdges, rowEdges);
                        Quad direct = this.Decode(grid, found);
                        // Each assignment to best is followed by break, so best is still null at
                        // every check and the first grid that decodes is kept.
                        if ((direct != null) && ((best == null) || (best.Score < direct.Score)))
                        {
                            best = direct;
                            break;
                        }
                    }
                }
                else
                {
                    // When the edge counts disagree, both lists are rebuilt with exactly
                    // grid.Dimension + 1 evenly spaced edges snapped to histogram peaks, then
                    // sampled and decoded.
                    columnEdges = this.FindEvenEdges(found.TopLeft, found.TopRight, found.BottomRight, found.BottomLeft, found.MarkWidth / 7f, found.MarkHeight / 7f, grid.Dimension);
                    rowEdges = this.FindEvenEdges(found.TopRight, found.BottomLeft, found.TopLeft, found.BottomRight, found.MarkHeight / 7f, found.MarkWidth / 7f, grid.Dimension);
                    this.SampleModules(found, grid, columnEdges, rowEdges);
                    Quad resampled = this.Decode(grid, found);
                    if (resampled != null)
                    {
                        if ((best == null) || (best.Score < resampled.Score))
                        {
                            best = resampled;
                            break;
                        }
                    }
                }

                // The histogram grids did not decode, so alignment control points are built (from
                // their own version estimate) and curve sampling is tried, then patch sampling on
                // the same grid.
                grid = this.BuildAlignmentGrid(found);
                if (grid != null)
                {
                    this.SampleByCurves(grid, found);
                    Quad curved = this.Decode(grid, found);
                    if (curved != null)
                    {
                        if ((best == null) || (best.Score < curved.Score))
                        {
                            best = curved;
                            break;
                        }
                    }

                    // SampleByPatches clears the modules first and returns false when the grid has
                    // no alignment coordinates, so the second decode runs only when control points
                    // exist.
                    if (this.SampleByPatches(grid, found))
                    {
                        curved = this.Decode(grid, found);
                        if (curved != null)
                        {
                            if ((best == null) || (best.Score < curved.Score))
                            {
                                best = curved;
                                break;
                            }
                        }
                    }
                }
            }
        }
        else
        {
            // No region was found, so the corridor is read as a small symbol in up to four
            // orientations.
            for (int turn = 0; turn < 4; turn++)
            {
                // ReadMicroGrid returns null unless its two probe counts agree on a size from 2 to
                // 5.
                grid = this.ReadMicroGrid(this.analyzer, corridor);
                if (grid != null)
                {
                    // The first grid that is read ends the loop even when Decode returns null, and
                    // AlignCorners reshapes the corridor from the grid dimension either way.
                    best = this.Decode(grid, corridor);
                    this.AlignCorners(corridor, grid);
                    break;
                }

                // Both axes turn by 1.5707964 radians, a quarter turn, before the next try; four
                // failures bring them back round to about where they started.
                corridor.UnitX = corridor.UnitX.Rotate(1.5707964f);
                corridor.UnitY = corridor.UnitY.Rotate(1.5707964f);
            }
        }

        if (best == null)
        {
            return false;
        }

        // results is shared with the caller, so the add is made while holding a lock on that list.
        lock (this.results)
        {
            this.results.AddFirst(best);
        }

        this.visited.AddFirst(best);
        // The method returns false here too, even after adding a result.
        return false;
    }

    /// <summary>
    /// Rebuilds the corridor corners as a square grid.Dimension modules on a side, anchored at the
    /// existing corner that lies furthest along −(UnitX + UnitY).
    /// </summary>
    private void AlignCorners(Corridor corridor, SymbolGrid grid)
    {
        FloatPoint[] corners = new[] { corridor.TopLeft, corridor.TopRight, corridor.BottomRight, corridor.BottomLeft };
        Direction2 diagonal = corridor.UnitX + corridor.UnitY;
        // A point 100000 units out along the negative diagonal; for any corridor far smaller than
        // that, the corner nearest to it is the one furthest in that direction.
        FloatPoint far = new FloatPoint(-diagonal.X, -diagonal.Y) * 100000f;
        float nearest = float.MaxValue;
        FloatPoint origin = corridor.TopLeft;
        foreach (FloatPoint corner in corners)
        {
            Direction2 offset = corner - far;
            float distance = offset.Length;
            if (distance < nearest)
            {
                origin = corner;
                nearest = distance;
            }
        }

        // Each side is one module step times the dimension; for example, a step of 4 with
        // dimension 15 gives 60.
        float width = (corridor.StepVectorX.Length) * (grid.Dimension);
        float height = (corridor.StepVectorY.Length) * (grid.Dimension);
        FloatPoint across = new FloatPoint((corridor.UnitX.X) * width, (corridor.UnitX.Y) * width);
        FloatPoint down = new FloatPoint((corridor.UnitY.X) * height, (corridor.UnitY.Y) * height);
        // The anchor becomes the bottom-left corner; top-left is one height along UnitY from it,
        // and the right-hand corners are one width along UnitX.
        FloatPoint topLeft = origin + down, topRight = (origin + down) + across, bottomLeft = origin, bottomRight = origin + across;

        corridor.SetCorners(topLeft, topRight, bottomLeft, bottomRight);
    }

    /// <summary>
    /// Samples one pixel per module at the midpoints between consecutive edges, interpolating down
    /// the left and right sides and then across. Both edge lists need at least Dimension + 1
    /// entries and a non-zero span.
    /// </summary>
    private void SampleModules(Candidate candidate, SymbolGrid grid, int[] columnEdges, int[] rowEdges)
    {
        FloatPoint topLeft = candidate.TopLeft;
        FloatPoint topRight = candidate.TopRight;
        // bottomLeft is read from candidate.BottomRight and bottomRight from candidate.BottomLeft,
        // the same corner order that FindModuleEdges received for the columns.
        FloatPoint bottomLeft = candidate.BottomRight;
        FloatPoint bottomRight = candidate.BottomLeft;
        topRight.Y++;
        bottomLeft.X--;
        Direction2 leftEdge = bottomLeft - topLeft, rightEdge = bottomRight - topRight;

        int rowSpan = (rowEdges[rowEdges.Length - 1] - rowEdges[0]);
        int columnSpan = (columnEdges[columnEdges.Length - 1] - columnEdges[0]);
        int row = 0;
        while (row < grid.Dimension)
        {
            // This is the fraction of the way down the sides at the row midpoint; for example, row
            // edges 0, 5, … ending at 105 give 2.5 / 105 ≈ 0.024 for row 0.
            float down = (((rowEdges[row] + rowEdges[row + 1]) / 2f) - rowEdges[0]) / rowSpan;
            FloatPoint left = topLeft + leftEdge * down, right = topRight + rightEdge * down;
            int column = 0;
            while (column < grid.Dimension)
            {
                float across = (((columnEdges[column] + columnEdges[column + 1]) / 2f) - columnEdges[0]) / columnSpan;
                FloatPoint sample = (left * (1f - across)) + (right * across);
                bool dark = this.analyzer.IsBelowThreshold(sample, 0.0f);
                // Row order is reversed: scan row 0 is written to Modules[Dimension − 1].
                grid.Modules[grid.Dimension - 1 - row][column] = dark;
                column++;
            }

            row++;
        }
    }

    /// <summary>
    /// Estimates module boundary positions along one axis from colour transitions. One scan line
    /// per module runs between the two sides, and each line is widened by half a module at both
    /// ends. Every transition adds one count to a histogram bin proportional to its distance along
    /// the line. Peaks are then filtered and wide gaps split, giving sorted bin indices of the
    /// edges.
    /// </summary>
    private int[] FindModuleEdges(FloatPoint start, FloatPoint end, FloatPoint startBottom, FloatPoint endBottom, float moduleWidth, float moduleHeight)
    {
        Direction2 leftEdge = startBottom - start, rightEdge = endBottom - end, topEdge = end - start;

        // Scan lines sit at module centres, t = step/2, 3·step/2, …; for example, a 210 px side
        // with 10 px modules gives 21 lines and a step of 1/21.
        int lineCount = (int)System.Math.Round((double)(leftEdge.Length / moduleHeight));
        int moduleCount = (int)System.Math.Round((double)(topEdge.Length / moduleWidth));
        float step = 1f / (1f * lineCount);
        // Five bins per module, plus one extra module to cover the two half-module margins; for
        // example, 21 modules give 110 bins.
        int binsPerModule = 5, binCount = (moduleCount + 1) * binsPerModule;
        int[] histogram = new int[binCount];
        Direction2 across = end - start;
        Direction2 unit = across.Normalized;
        start -= unit * (moduleWidth / 2);
        end += unit * (moduleWidth / 2);
        for (float t = step / 2; t <= 1; t += step)
        {
            FloatPoint from = start + leftEdge * t, to = end + rightEdge * t;
            LineStepper stepper = new LineStepper((GridPoint)from, (GridPoint)to);
            Direction2 line = to - from;
            float lineLength = line.Length;
            // Holds the colour state at the current pixel; each change flips it and records one
            // transition.
            bool inside = this.analyzer.Overlaps(stepper.Current);
            while (!stepper.IsDone())
            {
                if (inside != this.analyzer.Overlaps(stepper.Current))
                {
                    Direction2 offset = stepper.SubpixelCenter - from;
                    // The bin is the relative distance along this line times binCount, clamped
                    // into range; for example, a transition halfway along with 110 bins falls in
                    // bin 55.
                    int bin = (int)System.Math.Round((double)((offset.Length / lineLength) * binCount));
                    if (bin < 0)
                    {
                        bin = 0;
                    }
                    else
                    {
                        if (bin >= binCount)
                        {
                            bin = binCount - 1;
                        }
                    }

                    histogram[bin]++;
                    inside = !inside;
                }

                stepper.Advance();
            }
        }

        // Candidate edges are the histogram peaks; a raised plateau yields one index per bin, and
        // the later passes thin these out.
        System.Collections.Generic.LinkedList<int> peaks = new System.Collections.Generic.LinkedList<int>();
        for (int index = 0; index < histogram.Length; index++)
        {
            if (this.IsPeak(histogram, index))
            {
                peaks.AddLast(index);
            }
        }

        int[] edges = new int[peaks.Count];
        peaks.CopyTo(edges, 0);
        // Filters run in this order: drop peaks at or below a quarter of the tallest, merge peaks
        // with no deep valley between them, then drop peaks within two bins of their predecessor.
        edges = this.DropWeakPeaks(histogram, edges);
        edges = this.MergeShallowPeaks(histogram, edges);
        edges = this.DropClosePeaks(histogram, edges, binsPerModule / 2);
        System.Collections.Generic.LinkedList<int> filled = new System.Collections.Generic.LinkedList<int>();
        // Gaps wider than 1.7 modules get evenly spaced extra edges; a gap of 15 bins (3 modules)
        // gains edges at +5 and +10, while 8 bins (1.6 modules) is left alone.
        for (int e = 0; e < edges.Length; e++)
        {
            if (e > 0)
            {
                int previous = edges[e - 1], gap = edges[e] - previous;
                float modules = ((float)gap / binsPerModule);
                if (modules > 1.7f)
                {
                    int parts = (int)System.Math.Round((double)modules);
                    float partSize = ((float)gap / parts);
                    for (int part = 1; part < parts; part++)
                    {
                        filled.AddLast(previous + (int)System.Math.Round((double)(part * partSize)));
                    }
                }
            }

            filled.AddLast(edges[e]);
        }

        int[] result = new int[filled.Count];
        filled.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Builds the same histogram as FindModuleEdges but returns exactly count + 1 edges: the
    /// outermost peaks near each end, plus interior edges spaced evenly between them and each
    /// snapped to a nearby peak.
    /// </summary>
    private int[] FindEvenEdges(FloatPoint start, FloatPoint end, FloatPoint startBottom, FloatPoint endBottom, float moduleWidth, float moduleHeight, int count)
    {
        Direction2 leftEdge = startBottom - start, rightEdge = endBottom - end, topEdge = end - start;

        int lineCount = (int)System.Math.Round((double)(leftEdge.Length / moduleHeight));
        int moduleCount = (int)System.Math.Round((double)(topEdge.Length / moduleWidth));
        float step = 1f / (1f * lineCount);
        int binsPerModule = 5, binCount = (moduleCount + 1) * binsPerModule;
        int[] histogram = new int[binCount];
        Direction2 across = end - start;
        Direction2 unit = across.Normalized;
        start -= unit * (moduleWidth / 2);
        end += unit * (moduleWidth / 2);
        for (float t = step / 2; t <= 1; t += step)
        {
            FloatPoint from = start + leftEdge * t, to = end + rightEdge * t;
            LineStepper stepper = new LineStepper((GridPoint)from, (GridPoint)to);
            Direction2 line = to - from;
            float lineLength = line.Length;
            bool inside = this.analyzer.Overlaps(stepper.Current);
            while (!stepper.IsDone())
            {
                if (inside != this.analyzer.Overlaps(stepper.Current))
                {
                    Direction2 offset = stepper.SubpixelCenter - from;
                    int bin = (int)System.Math.Round((double)((offset.Length / lineLength) * binCount));
                    if (bin < 0)
                    {
                        bin = 0;
                    }
                    else
                    {
                        if (bin >= binCount)
                        {
                            bin = binCount - 1;
                        }
                    }

                    histogram[bin]++;
                    inside = !inside;
                }

                stepper.Advance();
            }
        }

        int[] edges = new int[count + 1];
        // The outer edges are the first peak found searching forward from bin 0 and backward from
        // the last bin, each search limited to five bins.
        edges[0] = this.FindNearestPeak(histogram, 0, 1, binsPerModule);
        edges[count] = this.FindNearestPeak(histogram, histogram.Length - 1, -1, binsPerModule);
        // Edges are spread evenly between the two outer ones; for example, edges[0] = 3, edges[21]
        // = 108 and count 21 give a spacing of 5, so edge 1 is expected near bin 8.
        float spacing = ((float)(edges[count] - edges[0]) / count);
        float position = edges[0];
        for (int e = 1; e < count; e++)
        {
            position += spacing;
            int expected = (int)System.Math.Round((double)position);
            int before = this.FindNearestPeak(histogram, expected, -1, binsPerModule);
            int after = this.FindNearestPeak(histogram, expected, 1, binsPerModule);
            // If the peak before the expected bin is within two bins of the previous edge, it is
            // treated as that same edge and the peak after is used; otherwise the nearer peak
            // wins, and ties go to the one after.
            if ((before - edges[e - 1]) < (binsPerModule / 2))
            {
                edges[e] = after;
            }
            else
            {
                if ((expected - before) < (after - expected))
                {
                    edges[e] = before;
                }
                else
                {
                    edges[e] = after;
                }
            }
        }

        return edges;
    }

    /// <summary>
    /// Walks up to range bins from start in direction and returns the first peak. A backward search
    /// skips start itself. With no peak it returns where the walk stopped, which can be one past
    /// either end; for example, start 10, direction −1, range 5 checks 9, 8, 7 and 6, then returns
    /// 5.
    /// </summary>
    private int FindNearestPeak(int[] histogram, int start, int direction, int range)
    {
        int offset = direction < 0 ? 1 : 0;
        int index = start + offset * direction;
        for (; offset < range; offset++, index += direction)
        {
            if (index < 0)
            {
                break;
            }

            if (index >= histogram.Length)
            {
                break;
            }

            if (this.IsPeak(histogram, index))
            {
                break;
            }
        }

        return index;
    }

    /// <summary>
    /// A bin is a peak when it is strictly higher than the first differing value on each side,
    /// after skipping runs of equal values; an array end counts as lower. In [1, 3, 3, 2] both bin
    /// 1 and bin 2 are peaks, and in [2, 2] both bins are.
    /// </summary>
    private bool IsPeak(int[] histogram, int index)
    {
        int left = index - 1;
        while (left >= 0 && histogram[index] == histogram[left])
        {
            left--;
        }

        int right = index + 1;
        for (; right < histogram.Length && (histogram[index] == histogram[right]); right++)
        {
        }

        if (left >= 0 && histogram[index] <= histogram[left])
        {
            return false;
        }

        if (right != histogram.Length)
        {
            return histogram[index] > histogram[right];
        }

        return true;
    }

    /// <summary>
    /// Keeps peaks strictly above a quarter of the tallest peak's count, using integer division;
    /// with a tallest peak of 10 the threshold is 2, so a peak of 2 is dropped and a peak of 3 is
    /// kept.
    /// </summary>
    private int[] DropWeakPeaks(int[] histogram, int[] peaks)
    {
        int highest = -1;
        for (int i = 0; i < peaks.Length; i++)
        {
            if (highest == -1 || histogram[peaks[i]] > histogram[highest])
            {
                highest = peaks[i];
            }
        }

        int threshold = histogram[highest] / 4;
        System.Collections.Generic.LinkedList<int> kept = new System.Collections.Generic.LinkedList<int>();
        for (int j = 0; j < peaks.Length; j++)
        {
            if (histogram[peaks[j]] > threshold)
            {
                kept.AddLast(peaks[j]);
            }
        }

        int[] result = new int[kept.Count];
        kept.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Removes peaks that lack a deep valley between them. The valley for a pair is the lowest bin
    /// from the left peak up to, but not including, the right one. A pair is shallow when its
    /// valley exceeds a third of either peak. The lower peak of the first shallow pair is removed
    /// (the right one on a tie), and the scan repeats until no pair is shallow.
    /// </summary>
    private int[] MergeShallowPeaks(int[] histogram, int[] peaks)
    {
        System.Collections.ArrayList remaining = new System.Collections.ArrayList(peaks);
        System.Collections.ArrayList valleys = new System.Collections.ArrayList();
        for (int i = 0; i < peaks.Length - 1; i++)
        {
            int from = peaks[i], to = peaks[i + 1], lowest = from;
            for (int n = from + 1; n < to; n++)
            {
                if (histogram[n] < histogram[lowest])
                {
                    lowest = n;
                }
            }

            valleys.Add(histogram[lowest]);
        }

        bool done = false;
        while (!done)
        {
            int shallow = -1;
            for (int h = 0; h < valleys.Count && shallow == -1; h++)
            {
                int left = histogram[(int)remaining[h]], right = histogram[(int)remaining[h + 1]];
                int valley = (int)valleys[h];
                // For example, peaks of 9 and 6 with a valley of 3 give 3 > 6/3 = 2, so the pair
                // is shallow and the 6 is removed.
                if ((valley > (left / 3)) || (valley > (right / 3)))
                {
                    shallow = h;
                }
            }

            if (shallow != -1)
            {
                int left = histogram[(int)remaining[shallow]], right = histogram[(int)remaining[shallow + 1]];
                if (left < right)
                {
                    // Removing the left peak joins valleys shallow − 1 and shallow, and the
                    // smaller value survives at shallow − 1.
                    remaining.RemoveAt(shallow);
                    if ((shallow > 0) && (((int)valleys[shallow]) < ((int)valleys[shallow - 1])))
                    {
                        valleys[shallow - 1] = valleys[shallow];
                    }

                    valleys.RemoveAt(shallow);
                }
                else
                {
                    // Removing the right peak joins valleys shallow and shallow + 1, and the
                    // smaller value survives at shallow + 1.
                    remaining.RemoveAt(shallow + 1);
                    if ((shallow + 1) < valleys.Count && (((int)valleys[shallow]) < ((int)valleys[shallow + 1])))
                    {
                        valleys[shallow + 1] = valleys[shallow];
                    }

                    valleys.RemoveAt(shallow);
                }
            }
            else
            {
                done = true;
            }
        }

        int[] result = new int[remaining.Count];
        remaining.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Keeps the first peak, plus each later one that is more than minimumGap bins after the input
    /// peak just before it, whether or not that one was kept; with a gap of 2, peaks 10, 12, 14
    /// keep only 10.
    /// </summary>
    private int[] DropClosePeaks(int[] histogram, int[] peaks, int minimumGap)
    {
        System.Collections.ArrayList kept = new System.Collections.ArrayList();
        kept.Add(peaks[0]);
        for (int f = 1; f < peaks.Length; f++)
        {
            int gap = (peaks[f]) - (peaks[f - 1]);
            if (gap > minimumGap)
            {
                kept.Add(peaks[f]);
            }
        }

        int[] result = new int[kept.Count];
        kept.CopyTo(result, 0);
        return result;
    }

    /// <summary>
    /// Probes a small-symbol layout around the corridor centre, using module vectors a seventh of
    /// the corridor size. It counts matching module pairs along row −3 and along column −3, takes
    /// the smaller count as the size, and fills a grid of version 39 + size starting from module
    /// (−3, −3).
    /// </summary>
    private SymbolGrid ReadMicroGrid(BitmapAnalyzer analyzer, Corridor corridor)
    {
        bool[][] modules = new[]
        {
            new[] { false, false }
        };
        Curve curve = new Curve(corridor.GetCenter(), ((corridor.UnitX * corridor.AverageWidth) / 7f), (corridor.UnitY * corridor.AverageHeight) / 7f);
        int across = 0;
        // Each pass samples module (4 + 2·across, −3) and the one after it; counting continues
        // while the pair reads false then true, and a mismatch or an exception stops it, so across
        // ends at no more than 5.
        for (; across < 5; across++)
        {
            try
            {
                curve.FillSamples(analyzer, modules, new GridPoint(4 + 2 * across, -3), new GridPoint(0, 0), 2, 1);
                if ((modules[0][0]) || (!modules[0][1]))
                {
                    break;
                }
            }
            catch (System.Exception)
            {
                break;
            }
        }

        modules = new[]
        {
            new[] { false },
            new[] { false }
        };
        int down = 0;
        for (; down < 5; down++)
        {
            try
            {
                curve.FillSamples(analyzer, modules, new GridPoint(-3, 4 + 2 * down), new GridPoint(0, 0), 1, 2);
                if ((modules[0][0]) || (!modules[1][0]))
                {
                    break;
                }
            }
            catch (System.Exception)
            {
                break;
            }
        }

        // For example, across 3 and down 4 give size 3 and version 42; fewer than two matching
        // pairs in either direction gives null.
        int size = System.Math.Min(across, down);
        if (size < 2 || size > 5)
        {
            return null;
        }

        SymbolGrid grid = new SymbolGrid(39 + size);
        int rows = grid.Modules.Length;
        int columns = rows > 0 ? grid.Modules[0].Length : 0;
        // Fills the whole module array, whose first entry lies three modules before the centre on
        // each axis.
        curve.FillSamples(analyzer, grid.Modules, new GridPoint(-3, -3), new GridPoint(0, 0), columns, rows);
        return grid;
    }

    /// <summary>
    /// Builds a mesh of control points for curve and patch sampling. The mesh is seeded from the
    /// three marks, extrapolated row by row and refined by locating alignment features. Returns
    /// null when the estimate is below 1, the version read exceeds 40, or there is no alignment
    /// table. It also rewrites the candidate's module size and TopRight.
    /// </summary>
    private SymbolGrid BuildAlignmentGrid(Candidate candidate)
    {
        // The finder spacing gives about (dimension − 7) modules; that comes to version (FinderSpacing /
        // ModuleWidth − 10) / 4. From version 7 on, the version bits are read; on a read failure, an
        // estimate of 7 falls back to 6.
        int estimatedVersion = (int)System.Math.Round((double)(((candidate.FinderSpacing / candidate.ModuleWidth) - 10f) / 4f));
        if (estimatedVersion < 1)
        {
            return null;
        }

        SymbolGrid grid;
        if (estimatedVersion < 7)
        {
            grid = new SymbolGrid(estimatedVersion);
        }
        else
        {
            int version = BitReader.ReadVersion(this.analyzer, candidate);
            if (version < 0)
            {
                if (estimatedVersion == 7)
                {
                    version = 6;
                }
                else
                {
                    version = estimatedVersion;
                }
            }

            if (version > 40)
            {
                return null;
            }

            grid = new SymbolGrid(version);
        }

        Direction2 side = candidate.TopLeftCenter - candidate.TopRightCenter;
        // The module size is recomputed from the mark-centre spacing over Dimension − 7 modules;
        // for example, 180 px at dimension 25 gives 10 px. This replaces the value used for the
        // estimate above and is what TryLocateAlignment uses later.
        candidate.ModuleWidth = side.Length / ((grid.Dimension) - 7);
        side = candidate.TopLeftCenter - candidate.BottomLeftCenter;
        candidate.ModuleHeight = side.Length / ((grid.Dimension) - 7);
        if (grid.AlignmentCoords == null)
        {
            return null;
        }

        int count = grid.AlignmentCoords.Length;
        // Module vectors for each mark: the mark's axis scaled by a seventh of its average size.
        Direction2 topLeftAcross = candidate.TopLeftMark.UnitX * candidate.TopLeftMark.AverageWidth / 7f, topLeftDown = candidate.TopLeftMark.UnitY * candidate.TopLeftMark.AverageHeight / 7f, bottomLeftAcross = candidate.BottomLeftMark.UnitX * candidate.BottomLeftMark.AverageWidth / 7f, bottomLeftDown = candidate.BottomLeftMark.UnitY * candidate.BottomLeftMark.AverageHeight / 7f, topRightAcross = candidate.TopRightMark.UnitX * candidate.TopRightMark.AverageWidth / 7f, topRightDown = candidate.TopRightMark.UnitY * candidate.TopRightMark.AverageHeight / 7f;
        // With no alignment coordinates the grid is returned without building SamplePoints here,
        // and SampleByCurves then samples from the three marks alone.
        if (count == 0)
        {
            return grid;
        }

        // The control grid holds one entry per alignment coordinate plus two more, one for each
        // side's outer edge. Unknown points start as FloatPoint.Invalid and are filled in row by row.
        int size = count + 2;
        FloatPoint[][] points = grid.SamplePoints = new FloatPoint[size][];
        float[][] steps = grid.ModuleValues = new float[size][];
        float[][] weights = grid.ModuleWeights = new float[size][];
        for (int r = 0; r < size; r++)
        {
            points[r] = new FloatPoint[size];
            steps[r] = new float[size];
            weights[r] = new float[size];
            for (int c = 0; c < size; c++)
            {
                points[r][c] = FloatPoint.Invalid;
                steps[r][c] = 0;
                weights[r][c] = 0;
            }
        }

        // Corner points from the top-left mark lie 3.5 modules back from its centre on the outer
        // side and 2.5 modules forward on the inner side; its StepX and StepY seed the step and
        // weight values.
        points[0][0] = ((candidate.TopLeftCenter) - (topLeftAcross * 3.5f)) - (topLeftDown * 3.5f);
        points[0][1] = ((candidate.TopLeftCenter) + (topLeftAcross * 2.5f)) - (topLeftDown * 3.5f);
        points[1][0] = ((candidate.TopLeftCenter) - (topLeftAcross * 3.5f)) + (topLeftDown * 2.5f);
        points[1][1] = ((candidate.TopLeftCenter) + (topLeftAcross * 2.5f)) + (topLeftDown * 2.5f);
        steps[0][0] = steps[0][1] = steps[1][0] = steps[1][1] = (candidate.TopLeftMark.StepX);
        weights[0][0] = weights[0][1] = weights[1][0] = weights[1][1] = (candidate.TopLeftMark.StepY);
        // The top-right mark fills the last column and the bottom-left mark fills the last row in
        // the same way.
        points[0][size - 1] = ((candidate.TopRightCenter) + (topRightAcross * 3.5f)) - (topRightDown * 3.5f);
        points[1][size - 1] = ((candidate.TopRightCenter) + (topRightAcross * 3.5f)) + (topRightDown * 2.5f);
        steps[0][size - 1] = steps[1][size - 1] = (candidate.TopRightMark.StepX);
        weights[0][size - 1] = weights[1][size - 1] = (candidate.TopRightMark.StepY);
        points[size - 1][0] = ((candidate.BottomLeftCenter) - (bottomLeftAcross * 3.5f)) + (bottomLeftDown * 3.5f);
        points[size - 1][1] = ((candidate.BottomLeftCenter) + (bottomLeftAcross * 2.5f)) + (bottomLeftDown * 3.5f);
        steps[size - 1][0] = steps[size - 1][1] = (candidate.BottomLeftMark.StepX);
        weights[size - 1][0] = weights[size - 1][1] = (candidate.BottomLeftMark.StepY);
        int lastGap = (grid.Dimension) - (grid.AlignmentCoords[count - 1]);
        // When the last alignment coordinate is within 11 modules of the edge, the second-to-last
        // column and row also come from the marks, moved back by lastGap − 3.5 modules; for
        // example, dimension 25 with a last coordinate of 18 gives lastGap 7 and a shift of 3.5.
        if (lastGap <= 11)
        {
            float shift = lastGap - 3.5f;
            points[0][size - 2] = ((candidate.TopRightCenter) - (topRightAcross * shift)) - (topRightDown * 3.5f);
            points[1][size - 2] = ((candidate.TopRightCenter) - (topRightAcross * shift)) + (topRightDown * 2.5f);
            steps[0][size - 2] = steps[1][size - 2] = (candidate.TopRightMark.StepX);
            weights[0][size - 2] = weights[1][size - 2] = (candidate.TopRightMark.StepY);
            points[size - 2][0] = ((candidate.BottomLeftCenter) - (bottomLeftAcross * 3.5f)) - (bottomLeftDown * shift);
            points[size - 2][1] = ((candidate.BottomLeftCenter) + (bottomLeftAcross * 2.5f)) - (bottomLeftDown * shift);
            steps[size - 2][0] = steps[size - 2][1] = (candidate.BottomLeftMark.StepX);
            weights[size - 2][0] = weights[size - 2][1] = (candidate.BottomLeftMark.StepY);
        }

        // Top-row points for every coordinate except the first and last blend extrapolations from
        // the two top marks with squared weights; for coordinate 18 of 25, far = 0.75 and near =
        // 0.25, so the right-hand estimate carries 0.5625 / 0.625 = 0.9 of the weight.
        for (int t = 1; t < count - 1; t++)
        {
            FloatPoint fromStart = points[0][0] + (topLeftAcross * grid.AlignmentCoords[t]), fromEnd = points[0][size - 1] - (topRightAcross * ((grid.Dimension) - 1 - grid.AlignmentCoords[t]));
            float far = (((float)grid.AlignmentCoords[t]) / ((grid.Dimension) - 1)), near = 1.0f - far;
            far *= far;
            near *= near;
            FloatPoint blended = ((fromStart * near) + (fromEnd * far)) / (near + far);
            points[0][1 + t] = blended;
            steps[0][1 + t] = ((steps[0][0] * near) + (steps[0][size - 1] * far)) / (near + far);
            weights[0][1 + t] = ((weights[0][0] * near) + (weights[0][size - 1] * far)) / (near + far);
        }

        // The same blend runs down the left column, from the top-left and bottom-left marks.
        for (int t = 1; t < count - 1; t++)
        {
            FloatPoint fromStart = points[0][0] + (topLeftDown * grid.AlignmentCoords[t]), fromEnd = points[size - 1][0] - (bottomLeftDown * ((grid.Dimension) - 1 - grid.AlignmentCoords[t]));
            float far = (((float)grid.AlignmentCoords[t]) / ((grid.Dimension) - 1)), near = 1.0f - far;
            far *= far;
            near *= near;
            FloatPoint blended = ((fromStart * near) + (fromEnd * far)) / (near + far);
            points[1 + t][0] = blended;
            steps[1 + t][0] = ((steps[0][0] * near) + (steps[size - 1][0] * far)) / (far + near);
            weights[1 + t][0] = ((weights[0][0] * near) + (weights[size - 1][0] * far)) / (far + near);
        }

        // The remaining points are filled row by row, so each undefined point already has defined
        // neighbours to its left and above.
        for (int row = 1; row < size; row++)
        {
            for (int column = 1; column < size; column++)
            {
                if (points[row][column].IsUndefined)
                {
                    FloatPoint guess = (FloatPoint)GridPoint.Invalid;
                    if ((column > 1) && (row > 1))
                    {
                        Direction2 vertical = points[row - 1][column] - points[row - 2][column], horizontal = points[row][column - 1] - points[row][column - 2];
                        // Line extrapolation needs the previous step in each direction to exceed
                        // 15 px; otherwise the guess stays invalid and the parallelogram rule
                        // below is used.
                        if ((vertical.Length > 15f) && (horizontal.Length > 15f))
                        {
                            // An interior point is the intersection of the column line through the
                            // two points above and the row line through the two points to the
                            // left.
                            if ((column < size - 1) && (row < size - 1))
                            {
                                LineFit columnFit = new LineFit(points[row - 2][column]);
                                columnFit.AddFirstPoint(points[row - 2][column]);
                                columnFit.AddFirstPoint(points[row - 1][column]);
                                LineFit rowFit = new LineFit(points[row][column - 2]);
                                rowFit.AddFirstPoint(points[row][column - 2]);
                                rowFit.AddFirstPoint(points[row][column - 1]);
                                LineEquation columnLine = columnFit.FirstLine, rowLine = rowFit.FirstLine;
                                guess = columnLine.Intersect(rowLine);
                            }
                            else
                            {
                                // In the last row, the column step is continued, scaled by the
                                // ratio of the left column's last two steps (40 px then 44 px give
                                // 1.1); in the last column, the row step is scaled in the same way
                                // from the row above.
                                if (column < size - 1)
                                {
                                    Direction2 previousStep = points[row - 1][column - 1] - points[row - 2][column - 1];
                                    Direction2 nextStep = points[row][column - 1] - points[row - 1][column - 1];
                                    Direction2 columnStep = points[row - 1][column] - points[row - 2][column];
                                    float scale = (nextStep.Length / previousStep.Length);
                                    guess = points[row - 1][column] + (columnStep * scale);
                                }
                                else
                                {
                                    Direction2 previousStep = points[row - 1][column - 1] - points[row - 1][column - 2];
                                    Direction2 nextStep = points[row - 1][column] - points[row - 1][column - 1];
                                    Direction2 rowStep = points[row][column - 1] - points[row][column - 2];
                                    float scale = (nextStep.Length / previousStep.Length);
                                    guess = points[row][column - 1] + (rowStep * scale);
                                }
                            }
                        }
                    }

                    if (guess.IsUndefined)
                    {
                        // As a fallback, the parallelogram is completed from the left, upper and
                        // upper-left points.
                        guess = points[row][column - 1] + (points[row - 1][column] - points[row - 1][column - 1]);
                    }

                    points[row][column] = guess;
                    // Step and weight values are the mean of the left and upper entries.
                    steps[row][column] = ((steps[row][column - 1] + steps[row - 1][column]) / 2);
                    weights[row][column] = ((weights[row][column - 1] + weights[row - 1][column]) / 2);
                    // Interior points are refined by searching for an alignment feature at nine
                    // half-module offsets around the guess, centre first; the first hit wins.
                    if ((column != (size - 1)) && (row != (size - 1)))
                    {
                        FloatPoint expected = guess;
                        float searchSize = candidate.ModuleWidth * 3.0f;
                        foreach (GridPoint offset in new[] { new GridPoint(0, 0), new GridPoint(1, 0), new GridPoint(-1, 0), new GridPoint(0, 1), new GridPoint(0, -1), new GridPoint(2, 0), new GridPoint(-2, 0), new GridPoint(0, 2), new GridPoint(0, -2) })
                        {
                            float width, height;
                            if (this.TryLocateAlignment(candidate, expected, offset, searchSize, out guess, out width, out height))
                            {
                                // A correction found in the first row or first column is also
                                // applied to the border point above or to the left, so the outer
                                // edge follows the located feature.
                                if (row == 1)
                                {
                                    points[0][column] += guess - expected;
                                }

                                if (column == 1)
                                {
                                    points[row][0] += guess - expected;
                                }

                                points[row][column] = guess;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // The last mesh point is written into candidate.TopRight.
        candidate.TopRight = points[size - 1][size - 1];
        return grid;
    }

    /// <summary>
    /// Samples the grid cell by cell between consecutive alignment coordinates, using 0 and
    /// Dimension as the outer bounds, and maps each cell's four control points through a Curve.
    /// With no alignment coordinates, a GridSampler built from the three marks fills the whole grid
    /// instead. Returns true on both paths.
    /// </summary>
    private bool SampleByCurves(SymbolGrid grid, Candidate candidate)
    {
        int count = grid.AlignmentCoords.Length;
        if (count == 0)
        {
            GridSampler sampler = new GridSampler(grid.Dimension, grid.Dimension, 7, candidate.TopLeftMark, candidate.BottomLeftMark, candidate.TopRightMark);
            sampler.Fill(this.analyzer, grid.Modules);
            return true;
        }

        int size = count + 2;
        int top = 0;
        for (int row = 1; row < size; row++)
        {
            // For example, coordinates 6 and 18 at dimension 25 give bounds 0, 6, 18, 25, which is
            // a 3 × 3 set of cells.
            int bottom = row <= count ? grid.AlignmentCoords[row - 1] : grid.Dimension;
            int left = 0;
            for (int column = 1; column < size; column++)
            {
                int right = column <= count ? grid.AlignmentCoords[column - 1] : grid.Dimension;
                FloatPoint[][] points = grid.SamplePoints;
                Curve curve = new Curve(right - left, bottom - top, points[row - 1][column - 1], points[row][column - 1], points[row - 1][column], points[row][column], true);
                curve.FillSamplesCentered(this.analyzer, grid.Modules, new GridPoint(0, 0), new GridPoint(left, top), (right - left), (bottom - top));
                left = right;
            }

            top = bottom;
        }

        return true;
    }

    /// <summary>
    /// Alternative sampler that clears every module, then rasterizes each cell as a patch from its
    /// four control points and their step and weight values. Returns false when there are no
    /// alignment coordinates, because BuildAlignmentGrid builds no mesh in that case.
    /// </summary>
    private bool SampleByPatches(SymbolGrid grid, Candidate candidate)
    {
        int count = grid.AlignmentCoords.Length;
        if (count == 0)
        {
            return false;
        }

        for (int r = 0; r < grid.Modules.Length; r++)
        {
            for (int c = 0; c < grid.Modules[r].Length; c++)
            {
                grid.Modules[r][c] = false;
            }
        }

        int size = count + 2;
        int top = 0;
        for (int row = 1; row < size; row++)
        {
            int bottom = row <= count ? grid.AlignmentCoords[row - 1] : grid.Dimension;
            int left = 0;
            for (int column = 1; column < size; column++)
            {
                int right = column <= count ? grid.AlignmentCoords[column - 1] : grid.Dimension;
                FloatPoint[][] points = grid.SamplePoints;
                float[][] steps = grid.ModuleValues, weights = grid.ModuleWeights;
                PatchRasterizer patch = new PatchRasterizer(right - left, bottom - top, points[row - 1][column - 1], points[row][column - 1], points[row - 1][column], points[row][column], steps[row - 1][column - 1], steps[row][column - 1], steps[row - 1][column], steps[row][column], weights[row - 1][column - 1], weights[row][column - 1], weights[row - 1][column], weights[row][column]);
                patch.Rasterize(this.analyzer, grid.Modules, new GridPoint(left, top));
                left = right;
            }

            top = bottom;
        }

        return true;
    }

    /// <summary>
    /// Looks for a square feature near expected. It snaps to edges in four directions from a probe
    /// placed half a module in along both axes and shifted by offset half-modules. It checks that
    /// the extents are roughly square and roughly size, and on success returns the centre and a
    /// third of each extent.
    /// </summary>
    private bool TryLocateAlignment(Candidate candidate, FloatPoint expected, GridPoint offset, float size, out FloatPoint center, out float width, out float height)
    {
        FloatPoint probe = expected + (candidate.AxisX) * (candidate.ModuleWidth * (0.5f + ((offset.X) / 2f))) + (candidate.AxisY) * (candidate.ModuleHeight * (0.5f + ((offset.Y) / 2f)));
        GridPoint pixel = new GridPoint((int)System.Math.Truncate(probe.X), (int)System.Math.Truncate(probe.Y));
        // The snap reach is a sixth of size, rounded, minus one, and never negative; for example,
        // a size of 30 gives 4 pixels.
        int reach = (int)System.Math.Round((double)((size / 3f) / 2f)) - 1;
        if (reach < 0)
        {
            reach = 0;
        }

        FloatPoint top = this.analyzer.SnapToEdge((FloatPoint)pixel, -(candidate.AxisY), reach), bottom = this.analyzer.SnapToEdge((FloatPoint)pixel, candidate.AxisY, reach), left = this.analyzer.SnapToEdge((FloatPoint)pixel, -(candidate.AxisX), reach), right = this.analyzer.SnapToEdge((FloatPoint)pixel, candidate.AxisX, reach);
        float horizontal, vertical;
        Direction2 extent = left - right;
        horizontal = extent.Length;
        extent = top - bottom;
        vertical = extent.Length;

        // The first check uses VectorMath.IsWithin: width over height within 0.3 of 1, and width
        // over size within 0.2 of 1. On failure the probe moves one sixth of the way along the
        // longer extent and the other extent is measured again from there.
        if (!VectorMath.IsWithin((horizontal / vertical), 1f, 0.3f) || !VectorMath.IsWithin((horizontal / size), 1f, 0.2f))
        {
            if (horizontal > vertical)
            {
                probe = left * 0.8333333f + right * 0.16666667f;
                pixel = new GridPoint((int)System.Math.Truncate(probe.X), (int)System.Math.Truncate(probe.Y));
                top = this.analyzer.SnapToEdge((FloatPoint)pixel, -(candidate.AxisY), reach);
                bottom = this.analyzer.SnapToEdge((FloatPoint)pixel, candidate.AxisY, reach);
                extent = top - bottom;
                vertical = extent.Length;
            }
            else
            {
                probe = top * 0.8333333f + bottom * 0.16666667f;
                pixel = new GridPoint((int)System.Math.Truncate(probe.X), (int)System.Math.Truncate(probe.Y));
                left = this.analyzer.SnapToEdge((FloatPoint)pixel, -(candidate.AxisX), reach);
                right = this.analyzer.SnapToEdge((FloatPoint)pixel, candidate.AxisX, reach);
                extent = left - right;
                horizontal = extent.Length;
            }
        }

        height = width = 0;
        // A second, looser check uses tolerances 0.4 and 0.3; failing it returns false with an
        // invalid centre and zero size.
        if (!VectorMath.IsWithin((horizontal / vertical), 1f, 0.4f) || !VectorMath.IsWithin((horizontal / size), 1f, 0.3f))
        {
            center = FloatPoint.Invalid;
            return false;
        }

        Direction2 down = bottom - top;
        probe = new FloatPoint(0.5f + pixel.X, 0.5f + pixel.Y);
        Direction2 across = right - left;
        extent = probe - top;
        float toTop = extent.Length;
        extent = probe - bottom;
        float toBottom = extent.Length;
        // ratio is where the probe pixel's centre sits between top and bottom (toTop 4, toBottom 8
        // give 1/3). The corner is the left point moved back along down by that share, and the
        // centre lies a third across and a third down from it.
        float ratio = (toTop) / (toTop + toBottom);
        FloatPoint corner = left - down * ratio;
        center = corner + (down / 3f) + (across / 3f);
        width = horizontal / 3f;
        height = vertical / 3f;
        return true;
    }

    /// <summary>
    /// Turns a sampled grid into values on target: corrected bits, then segments, then the default
    /// encoding for text that has none. On success it writes Values and Score into target and
    /// returns that same object; otherwise it returns null and may set Failed.
    /// </summary>
    private Quad Decode(SymbolGrid grid, Quad target)
    {
        if (grid == null)
        {
            return null;
        }

        float confidence;
        System.Collections.BitArray bits = this.ReadCorrectedBits(grid, out confidence);
        if (bits != null)
        {
            DataValue[] values = this.ParseSegments(grid, bits);
            if (values != null)
            {
                // With a null encoding, text values keep whatever encoding the segment decoders
                // gave them.
                if (this.encoding != null)
                {
                    foreach (DataValue value in values)
                    {
                        EncodedTextValue text = value as EncodedTextValue;
                        if ((text != null) && (text.TextEncoding == null))
                        {
                            text.TextEncoding = this.encoding;
                        }
                    }
                }

                target.Values = values;
                target.Score = confidence;
                return target;
            }
        }

        if (grid.DecodeFailed)
        {
            this.Failed = true;
        }

        return null;
    }

    /// <summary>
    /// Reads format information and codewords from the grid, de-interleaves them into blocks,
    /// corrects each block and returns only the data bits. confidence is the mean of the per-block
    /// confidences, and it stays 1.0 when an early step returns null.
    /// </summary>
    private System.Collections.BitArray ReadCorrectedBits(SymbolGrid grid, out float confidence)
    {
        confidence = 1.0f;
        if (!grid.TryDecodeFormat())
        {
            return null;
        }

        grid.ReadCodewords();
        // Each entry holds a block's data word count at [0] and its check word count at [1], as
        // the code below uses them.
        int[][] blocks = grid.SplitBlocks();
        int blockCount = blocks.Length;
        int[][] words = new int[blockCount][];
        for (int n = 0; n < blockCount; n++)
        {
            words[n] = new int[blocks[n][0] + blocks[n][1]];
        }

        int[] filled = new int[blockCount];
        int block = 0, skipped = 0, index = 0;
        // Codewords are dealt round-robin across blocks. While index is below grid.DataCodewordCount, a block
        // that already holds its blocks[b][0] data words is passed over; once index reaches
        // grid.DataCodewordCount every block takes the next word. Passing over every block in turn without
        // placing one ends the loop.
        while ((index < grid.CodewordCount) && (skipped < blockCount))
        {
            if ((filled[block] < blocks[block][0]) || (index >= grid.DataCodewordCount))
            {
                if (filled[block] < words[block].Length)
                {
                    words[block][filled[block]] = grid.Codewords[index];
                }

                filled[block]++;
                index++;
            }
            else
            {
                skipped++;
            }

            block = (block + 1) % blockCount;
        }

        // skipped is never reset, so this check counts every skip made during the loop.
        if (skipped >= blockCount)
        {
            return null;
        }

        float total = 0.0f;
        for (int l = 0; l < blockCount; l++)
        {
            // Each block is corrected with blocks[l][1] check words and the fixed parameters given
            // here; if any block fails, the whole grid is rejected.
            BchDecoder decoder = new BchDecoder(words[l], blocks[l][1], 8, 285, 0);
            float blockConfidence;
            decoder.DecodeWithConfidence(out blockConfidence);
            if (!decoder.Succeeded)
            {
                return null;
            }

            total += blockConfidence;
            words[l] = decoder.CorrectedWord;
        }

        // For example, four blocks at 0.9, 0.8, 1.0 and 0.7 give a confidence of 0.85.
        confidence = total / blockCount;
        // Only data words are emitted: for each block in order, blocks[q][0] words of 8 bits each,
        // so the length is grid.DataCodewordCount * 8.
        System.Collections.BitArray bits = new System.Collections.BitArray(grid.DataCodewordCount * 8);
        int position = 0;
        for (int q = 0; q < blockCount; q++)
        {
            for (int r = 0; r < blocks[q][0]; r++)
            {
                // Bits are written most significant first within each word.
                for (int s = 7; s >= 0; s--)
                {
                    bits[position++] = (words[q][r] & (1 << s)) != 0;
                }
            }
        }

        // Versions 41 and 43 drop the last four bits of the stream.
        if ((grid.Version == 41) || (grid.Version == 43))
        {
            bits.Length -= 4;
        }

        return bits;
    }

    /// <summary>
    /// Parses the corrected bits into values, with the mode width and decoder table chosen by
    /// version; version 41 is read as one numeric value. Mode 7 output sets the charset passed to
    /// later decoders and is kept as a value only when no encoding is found for it.
    /// </summary>
    private DataValue[] ParseSegments(SymbolGrid grid, System.Collections.BitArray bits)
    {
        DataValue[] result = null;
        System.Collections.ArrayList values = new System.Collections.ArrayList();
        int position = 0;
        if (grid.Version == 41)
        {
            result = new[] { QrSegmentDecoders.DecodeNumeric(41, bits, null, ref position) };
            return result;
        }

        int modeBits;
        System.Collections.Hashtable decoders;
        switch (grid.Version)
        {
            case 42:
            {
                modeBits = 1;
                decoders = QrSegmentDecoders.ModeDecodersLow;
                break;
            }

            case 43:
            {
                modeBits = 2;
                decoders = QrSegmentDecoders.ModeDecodersMedium;
                break;
            }

            case 44:
            {
                modeBits = 3;
                decoders = QrSegmentDecoders.ModeDecodersHigh;
                break;
            }

            default:
            {
                modeBits = 4;
                decoders = QrSegmentDecoders.ModeDecodersByVersion;
                break;
            }
        }

        System.Text.Encoding charset = null;
        // Parsing stops at the end of the bits, at a terminator pattern recognised by
        // BitReader.IsTerminator, or at mode 0.
        while (position < bits.Length && !BitReader.IsTerminator(bits, position, grid.Version))
        {
            // Reads modeBits bits as the mode and dispatches through the table; a mode with no
            // entry, other than 0, is skipped and the next mode is read straight after it.
            int mode = BitReader.ReadBits(bits, ref position, modeBits);
            if (decoders.ContainsKey(mode))
            {
                DataValue value = ((RecognizeCallback)decoders[mode])(grid.Version, bits, charset, ref position);
                if (value != null)
                {
                    // Mode 7 output is looked up with BitReader.GetEciEncoding; a recognised
                    // encoding applies to the following segments instead of being returned as a
                    // value.
                    if (mode == 7)
                    {
                        charset = BitReader.GetEciEncoding(value.ToString());
                        if (charset == null)
                        {
                            values.Add(value);
                        }
                    }
                    else
                    {
                        values.Add(value);
                    }
                }
            }
            else if (mode == 0)
            {
                // Mode 0 stops parsing only when the table has no entry for it, because the table
                // is checked first.
                break;
            }
        }

        result = new DataValue[values.Count];
        values.CopyTo(result);
        return result;
    }
}

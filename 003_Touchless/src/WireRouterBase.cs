/*
 * Finds four-cornered regions in a layout scanned row by row and returns them as Annotation5
 * results. CreateSegments scans every Scale-th row and merges the ranges the scanner reports into
 * candidates that grow across rows. When a candidate goes stale, or after the last row, TryBuild
 * works out its edge, orientation and size and asks the CreateConnector overloads for a contour;
 * those overloads return null here and derived classes can override them. Accepted contours are
 * collected in a shared list, which later candidates check so an area already covered is not built
 * twice. When TrackSpans is set, FindBestWire first probes along the normal with a ChainMatcher to
 * find the opposite edge. Timeouts are checked throughout and raise EngineStateException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal abstract class WireRouterBase : CodecBase
{
    protected bool SnapEnabled = true;
    protected bool StraightPreferred;
    protected bool ClearanceRequired = true;
    protected int MinRowCount = 2;
    /// <summary>
    /// TryBuild rejects a candidate when the cosine of its normal's angle falls below this value;
    /// 0.7 allows tilts up to about 45 degrees.
    /// </summary>
    protected float MinCosine = 0.7f;
    /// <summary>
    /// Multiples of the width that IsClearPoint may walk. ForwardReach applies when direction.X is
    /// positive and BackwardReach otherwise.
    /// </summary>
    protected float BackwardReach = 4f;
    protected float ForwardReach = 7f;
    protected bool ZeroCostEnabled;
    /// <summary>
    /// Positions along the first–second edge where FindBestWire starts its probes: the middle
    /// first, then the quarters, then the eighths.
    /// </summary>
    protected float[] SearchFractions = new float[] { 0.5f, 0.25f, 0.75f, 0.12f, 0.37f, 0.62f, 0.87f };
    /// <summary>
    /// Rotation amounts applied to the normal, one full set of probes per value.
    /// </summary>
    protected float[] SideOffsets = new float[] { 0f, 0.2f, -0.2f };
    /// <summary>
    /// Used by FindBestWire: the product of the two edge directions must stay within AngleTolerance
    /// of 1, and the ratio of the two edge lengths is compared against LengthTolerance.
    /// </summary>
    protected float AngleTolerance = 0.2f;
    protected float LengthTolerance = 0.4f;
    protected EdgeSearcher ObstacleMap;
    private IEdgeScanner _scanner;
    private ChainMatcher _matcher;
    /// <summary>
    /// Accepted contours. TryBuild checks them to skip areas already covered, and HasEnough counts
    /// them.
    /// </summary>
    private LinkedList<Contour> _found = new LinkedList<Contour>();
    protected LinkedList<Contour> ObstacleWires = new LinkedList<Contour>();
    protected int[][] RowSpans;
    protected int[][] TrackSpans;
    private bool _reversed;
    private int _spacing = 2;
    /// <summary>
    /// Shapes FindBestWire has already passed to CreateConnector. The list is reset at the start of
    /// each CreateSegments call.
    /// </summary>
    private LinkedList<Contour> _tried;
    /// <summary>
    /// A probe starts LaneOffset·0.7 steps out along the normal. A negative LaneLimit leaves the
    /// walk unbounded; otherwise the walk ends at LaneLimit·1.3 steps.
    /// </summary>
    protected int LaneOffset;
    protected int LaneLimit = -1;
    /// <summary>
    /// Number of steps by which the far edge is pushed outward when the measured edge length
    /// matches the expected length.
    /// </summary>
    protected float ExtendFactor = 1.5f;

    protected WireRouterBase()
    {
    }

    protected virtual Contour CreateConnector(EdgeSearcher searcher, int index, OptionalPoint start, OptionalPoint end, SweepRange range)
    {
        return null;
    }

    protected virtual Contour CreateConnector(EdgeSearcher searcher, int index, Contour outline, SweepRange range)
    {
        return null;
    }

    protected virtual Contour CreateConnector(EdgeSearcher searcher, int index, OptionalPoint origin, FloatVector direction, SweepRange range)
    {
        return null;
    }

    public bool Snap
    {
        get { return SnapEnabled; }
        set { SnapEnabled = value; }
    }

    public bool PreferStraight
    {
        get { return StraightPreferred; }
        set { StraightPreferred = value; }
    }

    public bool Clearance
    {
        get { return ClearanceRequired; }
        set { ClearanceRequired = value; }
    }

    public bool ZeroCost
    {
        get { return ZeroCostEnabled; }
        set { ZeroCostEnabled = value; }
    }

    public bool IsReversed
    {
        get { return _reversed; }
        set { _reversed = value; }
    }

    public int Spacing
    {
        get { return _spacing; }
        set { _spacing = value; }
    }

    protected override Annotation5[] CreateSegments()
    {
        ObstacleWires.Clear();
        ObstacleMap = new EdgeSearcher(Layout);
        float threshold = 1.6f;

        // A reversed scan uses a RowScan built only from the first pattern in RowSpans.
        if (IsReversed)
            _scanner = new RowScan(RowSpans[0]);
        else
            _scanner = new EdgeScanner(RowSpans, StraightPreferred, SnapEnabled, Spacing, threshold, -1f);

        // The matcher exists only when TrackSpans is set. This matters because TryBuild calls
        // FindBestWire, which uses the matcher without a check, only in that case.
        if (TrackSpans != null)
            _matcher = new ChainMatcher(Layout, TrackSpans, SnapEnabled, Spacing);

        LinkedList<Candidate> candidates = new LinkedList<Candidate>();
        _tried = new LinkedList<Contour>();

        if (HasTimedOut())
            throw new EngineStateException();

        _found.Clear();

        for (int row = 0; row < Layout.Height; row += Scale)
        {
            BitSet line = Layout.GetRow(row);

            if (HasTimedOut())
                throw new EngineStateException();

            _scanner.Load(line);

            SweepRange range;
            while ((range = _scanner.NextRange()) != null)
            {
                // When clearance is required, only ranges the scanner reports as closed are kept.
                if (!ClearanceRequired || _scanner.IsClosed)
                {
                    OptionalPoint start = new OptionalPoint(_scanner.Start, row);
                    OptionalPoint end = new OptionalPoint(_scanner.End, row);

                    if (ZeroCostEnabled)
                        range.Index = 0;

                    Candidate candidate = new Candidate(range, start.X, end.X, row);
                    // Find relies on Candidate equality to locate an existing candidate for this
                    // range. The LastRow check extends a candidate at most once per row. The cast
                    // holds because only MergedCandidate objects are ever added to the list.
                    LinkedListNode<Candidate> node = candidates.Find(candidate);
                    if (node != null)
                    {
                        if (node.Value.LastRow != row)
                            ((MergedCandidate)node.Value).Extend(start.X, end.X, row);
                    }
                    else
                    {
                        MergedCandidate merged = new MergedCandidate(range, start.X, end.X, row);
                        candidates.AddLast(merged);
                    }

                    // When Enabled is set, scanning of this row stops after the first accepted
                    // range.
                    if (Enabled)
                        break;
                }
            }

            if (HasTimedOut())
                throw new EngineStateException();

            // Candidates that ExtractStale returns for this row are built immediately; candidates
            // still open after the last row are built in the loop that follows.
            foreach (Candidate stale in Candidate.ExtractStale(candidates, row))
            {
                if (HasTimedOut())
                    throw new EngineStateException();

                TryBuild((MergedCandidate)stale);

                if (HasEnough())
                    break;
            }

            if (HasEnough())
                break;
        }

        foreach (Candidate remaining in candidates)
        {
            TryBuild((MergedCandidate)remaining);

            if (HasTimedOut())
                throw new EngineStateException();
        }

        if (HasTimedOut())
            throw new EngineStateException();

        Annotation5[] results = new Annotation5[_found.Count];
        int count = 0;

        foreach (Contour contour in _found)
        {
            // Kind comes from the router's runtime type; a type not in this chain falls back to
            // GetVersionCode.
            Annotation5 annotation = new Annotation5 { Source = contour };

            if (this is BendRouter)
                annotation.Kind = ShapeKind.Bend;
            else if (this is SmoothRouter)
                annotation.Kind = ShapeKind.Smooth;
            else if (this is CurveRouter)
                annotation.Kind = ShapeKind.Curve;
            else if (this is LineRouter)
                annotation.Kind = ShapeKind.Line;
            else if (this is ZigzagRouter)
                annotation.Kind = ShapeKind.Zigzag;
            else if (this is RectRouter)
                annotation.Kind = ShapeKind.Rect;
            else if (this is StraightRouter)
                annotation.Kind = ShapeKind.Straight;
            else if (this is ThickRouter)
                annotation.Kind = ShapeKind.Thick;
            else if (this is TeeRouter)
                annotation.Kind = ShapeKind.Tee;
            else if (this is ChainRouter)
                annotation.Kind = ShapeKind.Chain;
            else
                annotation.Kind = GetVersionCode();

            // The outline repeats its first corner so the polygon closes. Point type 0 starts the
            // path and type 1 draws lines, and Bounds is the rounded bounding box of that path.
            annotation.Outline = new Point[]
            {
                (Point)contour.BottomLeft,
                (Point)contour.BottomRight,
                (Point)contour.TopRight,
                (Point)contour.TopLeft,
                (Point)contour.BottomLeft
            };
            annotation.Highlight = Color.Blue;

            byte[] types = new byte[] { 0, 1, 1, 1, 1 };
            GraphicsPath path = new GraphicsPath(annotation.Outline, types);
            annotation.Bounds = Rectangle.Round(path.GetBounds());
            annotation.Label = contour.Values != null ? contour.Values[0].ToString() : StringTable.Get(346733);
            annotation.Scale = contour.Score;

            results[count++] = annotation;
        }

        if (HasTimedOut())
            throw new EngineStateException();

        return KeepBest(results);
    }

    /// <summary>
    /// Annotations whose source matches no obstacle wire within 10 pass straight through. Among
    /// annotations matching the same wire, only the one with the highest Scale is kept, and on a
    /// tie the first one stays. Kept annotations are appended after the unmatched ones.
    /// </summary>
    private Annotation5[] KeepBest(Annotation5[] annotations)
    {
        Dictionary<Contour, Annotation5> best = new Dictionary<Contour, Annotation5>();
        List<Annotation5> output = new List<Annotation5>();

        foreach (Annotation5 annotation in annotations)
        {
            Contour match = null;
            foreach (Contour wire in ObstacleWires)
            {
                if (wire.Matches(annotation.Source, 10f))
                {
                    match = wire;
                    break;
                }
            }

            if (match == null)
            {
                output.Add(annotation);
                continue;
            }

            Annotation5 existing;
            if (!best.TryGetValue(match, out existing))
            {
                best.Add(match, annotation);
                continue;
            }

            if (existing.Scale < annotation.Scale)
                best[match] = annotation;
        }

        foreach (Annotation5 kept in best.Values)
            output.Add(kept);

        return output.ToArray();
    }

    private bool HasEnough()
    {
        if (HasTimedOut())
            throw new EngineStateException();

        // An Attempts value of zero or less means there is no limit.
        return Attempts > 0 && _found.Count >= Attempts;
    }

    /// <summary>
    /// Starts at the pixel centre and skips the black run it begins in. It then walks at most
    /// width·reach steps and reports the point clear if it meets fewer than round(width/2) black
    /// pixels (at least 1) before leaving the map or running out of steps. With width 3, up to one
    /// black pixel is allowed within 21 steps forward or 12 steps backward.
    /// </summary>
    protected bool IsClearPoint(OptionalPoint point, FloatVector direction, float width)
    {
        LineWalker walker = new LineWalker(new FloatPoint(0.5f, 0.5f) + (FloatPoint)point, direction);

        while (ObstacleMap.IsInside(walker.Current) && ObstacleMap.IsBlack(walker.Current))
            walker.Advance();

        int remaining = (int)Math.Round(width * 0.5f);
        if (remaining < 1)
            remaining = 1;

        int steps = (int)Math.Ceiling(width * (direction.X > 0f ? ForwardReach : BackwardReach));

        while (remaining > 0 && ObstacleMap.IsInside(walker.Current) && steps > 0)
        {
            if (ObstacleMap.IsBlack(walker.Current))
                remaining--;

            walker.Advance();
            steps--;
        }

        return remaining > 0;
    }

    /// <summary>
    /// Traces the edge leftward from start. This default does not read end.
    /// </summary>
    protected virtual void ComputeSegmentEnds(OptionalPoint start, OptionalPoint end, float width, out FloatPoint first, out FloatPoint second)
    {
        ContourWalker walker = new ContourWalker(ObstacleMap);
        walker.Trace(start, new GridVector(-1, 0), width, true);
        first = walker.GetFirst();
        second = walker.GetLast();
    }

    private bool TryBuild(MergedCandidate candidate)
    {
        int total = 0;
        foreach (int span in RowSpans[candidate.PatternIndex])
            total += span;

        // The module size: the average spread divided by the summed span units of the pattern, so
        // a spread of 44 over 11 units gives 4.
        float unit = candidate.AverageSpread() / total;

        if (candidate.LastRow - candidate.FirstRow <= MinRowCount)
            return false;

        OptionalPoint lower, middle;
        candidate.GetLowerMiddle(out lower, out middle);

        // If a point one spread to the right of the lower point already lies inside an accepted
        // contour, the candidate counts as handled.
        OptionalPoint probe = lower;
        probe.X += (int)candidate.AverageSpread();

        foreach (Contour found in _found)
        {
            if (found.Contains(probe))
                return true;
        }

        FloatPoint first, second;
        ComputeSegmentEnds(lower, middle, unit, out first, out second);

        FloatVector along = first - second;
        along = along.Normalized;
        FloatVector normal = new FloatVector(-along.Y, along.X);

        float cosine = (float)Math.Cos(normal.Angle);
        if (cosine < MinCosine)
            return false;

        // Step and height are scaled by cos², shrinking them as the region tilts.
        float step = unit * cosine * cosine;
        float height = candidate.AverageSpread() * cosine * cosine;

        if (ClearanceRequired && !IsClearPoint(lower, -normal, step))
            return false;

        // The step is stored on the range so that FindBestWire and the connectors use it.
        candidate.Range.Step = step;

        Contour contour = null;
        // Without TrackSpans, the first attempt is a rectangle from the traced edge pushed out by
        // height along the normal. With TrackSpans, a FindBestWire result is accepted here only if
        // it carries Values; otherwise it is kept as contour for the matcher pass below.
        if (TrackSpans == null)
        {
            Contour direct = CreateConnector(ObstacleMap,
                candidate.Range == null ? candidate.PatternIndex : candidate.Range.Index,
                new Contour(first, first + normal * height, second + normal * height, second),
                candidate.Range);
            if (direct != null)
            {
                _found.AddLast(direct);
                return true;
            }
        }
        else
        {
            contour = FindBestWire(candidate.Range == null ? candidate.PatternIndex : candidate.Range.Index,
                first, second, normal, along, candidate.Range);
            if (contour != null && contour.Values != null && contour.Values.Length != 0)
            {
                _found.AddLast(contour);
                return true;
            }
        }

        // Next, a connector is tried from the midpoint of the edge along the normal.
        Contour midConnector = CreateConnector(ObstacleMap,
            candidate.Range == null ? candidate.PatternIndex : candidate.Range.Index,
            (OptionalPoint)(first * 0.5f + second * 0.5f), normal, candidate.Range);
        if (midConnector != null)
        {
            _found.AddLast(midConnector);
            return true;
        }

        bool limited = LaneLimit >= 0;

        // Last attempt: probes from each point of LeftChain at three small rotations. A hit counts
        // only if points two units to either side of it are clear. If a FindBestWire contour was
        // kept, it takes the connector's Values instead of the connector itself being added.
        if (_matcher != null)
        {
            foreach (OptionalPoint origin in candidate.LeftChain)
            {
                float[] angles = new float[] { 0f, 0.1f, -0.1f };
                for (int i = 0; i < angles.Length; i++)
                {
                    float angle = angles[i];
                    FloatVector direction = normal.Rotate(angle);
                    FloatVector side = along.Rotate(angle);
                    FloatPoint from = (FloatPoint)origin + direction * candidate.Range.Step * (float)LaneOffset * 0.7f;

                    LineWalker walker;
                    if (LaneLimit < 0)
                    {
                        walker = new LineWalker(from, direction);
                    }
                    else
                    {
                        FloatPoint to = (FloatPoint)origin + direction * candidate.Range.Step * (float)LaneLimit * 1.3f;
                        walker = new LineWalker((OptionalPoint)from, (OptionalPoint)to);
                    }

                    _matcher.StartFrom(walker, limited, -1);
                    while (_matcher.Next() != -1)
                    {
                        int offset = 2;
                        if (IsClearPoint((OptionalPoint)((FloatPoint)_matcher.EndPoint + side * unit * (float)offset), direction, step)
                            && IsClearPoint((OptionalPoint)((FloatPoint)_matcher.EndPoint - side * unit * (float)offset), direction, step))
                        {
                            Contour connector = CreateConnector(ObstacleMap, candidate.Range.Index, origin, _matcher.EndPoint, candidate.Range);
                            if (connector != null)
                            {
                                if (contour != null)
                                {
                                    contour.Values = connector.Values;
                                    _found.AddLast(contour);
                                }
                                else
                                {
                                    _found.AddLast(connector);
                                }
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Each probe follows one rotation and one start fraction, and after the probe the result with
    /// the longest bottom edge becomes best. A clear hit whose shape yields a connector returns at
    /// once. A clear hit on a shape overlapping one already tried ends the whole search with best.
    /// </summary>
    protected Contour FindBestWire(int index, FloatPoint first, FloatPoint second, FloatVector normal, FloatVector along, SweepRange range)
    {
        bool limited = LaneLimit >= 0;
        Contour best = null;

        foreach (float sideOffset in SideOffsets)
        {
            FloatVector direction = normal.Rotate(sideOffset);

            foreach (float fraction in SearchFractions)
            {
                FloatPoint origin = first * fraction + second * (1f - fraction);
                OptionalPoint start = (OptionalPoint)(origin + direction * range.Step * (float)LaneOffset * 0.7f);

                LineWalker walker;
                if (LaneLimit < 0)
                {
                    walker = new LineWalker((FloatPoint)start, direction);
                }
                else
                {
                    FloatPoint end = origin + direction * range.Step * (float)LaneLimit * 1.3f;
                    walker = new LineWalker(start, (OptionalPoint)end);
                }

                Contour candidate = null;
                _matcher.StartFrom(walker, limited, -1);

                while (_matcher.Next() != -1)
                {
                    // Skips any match that starts at the probe's own start point.
                    if (_matcher.StartPoint == start)
                        continue;

                    OptionalPoint hit = _matcher.EndPoint;
                    // A hit counts as clear if the hit point, or a point one unit along the edge
                    // on either side, is clear.
                    bool clear = IsClearPoint(hit, direction, range.Step)
                        || IsClearPoint((OptionalPoint)((FloatPoint)hit + along), direction, range.Step)
                        || IsClearPoint((OptionalPoint)((FloatPoint)hit - along), direction, range.Step);

                    if (!clear && ClearanceRequired)
                        continue;

                    // An unclear hit survives only as a long, well-fitted chain: more than five
                    // segments with a fit error below 1.
                    if (!((_matcher.SegmentCount > 5 && _matcher.FitError < 1f) || clear))
                        continue;

                    FloatPoint near = FloatPoint.Empty;
                    FloatPoint far = FloatPoint.Empty;
                    ContourWalker tracer = new ContourWalker(ObstacleMap);
                    try
                    {
                        tracer.Trace(hit, new GridVector(-1, 0), range.Step, false);
                        near = tracer.GetFirst();
                        far = tracer.GetLast();
                    }
                    catch (Exception)
                    {
                        // A failed trace abandons the rest of this probe, but the next start
                        // fraction is still tried.
                        break;
                    }

                    if (near.IsUnset || far.IsUnset)
                        continue;

                    FloatVector expected = (first - second).Normalized;
                    FloatVector actual = (near - far).Normalized;
                    // The traced edge must run nearly parallel to the first–second edge.
                    if (!Tolerance.IsWithin(expected * actual, 1f, AngleTolerance))
                        continue;

                    float expectedLength = (first - second).Length;
                    float actualLength = (near - far).Length;

                    Contour shape;
                    // When the lengths agree, for example 40 against 32 giving a ratio of 1.25,
                    // the shape spans the full edge and its far side is pushed out by ExtendFactor
                    // steps. Otherwise each side is trimmed to the shorter of the two distances
                    // measured from the probe origin and from the hit.
                    if (Tolerance.IsWithin(expectedLength / actualLength, 1f, LengthTolerance))
                    {
                        shape = new Contour(first,
                            near + direction * range.Step * ExtendFactor,
                            far + direction * range.Step * ExtendFactor,
                            second);
                    }
                    else
                    {
                        float toFirst = (first - origin).Length;
                        float toSecond = (second - origin).Length;
                        float toNear = (near - (FloatPoint)hit).Length;
                        float toFar = (far - (FloatPoint)hit).Length;
                        float lead = toFirst > toNear ? toNear : toFirst;
                        float trail = toSecond > toFar ? toFar : toSecond;
                        FloatVector edge = (near - far).Normalized;
                        shape = new Contour(origin + along * lead,
                            (FloatPoint)hit + edge * lead,
                            (FloatPoint)hit - edge * trail,
                            origin - along * trail);
                    }

                    shape.PatternIndex = index;

                    // A shape overlapping any earlier attempt is not sent to CreateConnector
                    // again.
                    bool seen = false;
                    foreach (Contour tried in _tried)
                    {
                        if (tried.Overlaps(shape))
                            seen = true;
                    }

                    if (seen)
                    {
                        if (clear)
                            return best;
                    }
                    else
                    {
                        _tried.AddLast(shape);
                        Contour connector = CreateConnector(ObstacleMap, index, shape, range);
                        if (connector != null)
                        {
                            if (clear)
                                return connector;
                            candidate = connector;
                        }
                        else if (candidate == null || candidate.Values == null)
                        {
                            candidate = shape;
                        }
                    }
                }

                if (candidate != null)
                {
                    if (best == null)
                        best = candidate;
                    else if ((best.BottomRight - best.BottomLeft).Length < (candidate.BottomRight - candidate.BottomLeft).Length)
                        best = candidate;
                }
            }
        }

        return best;
    }
}

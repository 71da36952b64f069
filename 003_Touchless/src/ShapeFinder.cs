/*
 * Base rectangle finder. CreateSegments traces line segments over Layout, indexes their start
 * points in a coarse grid, and for each segment looks for a neighbour starting near one of its
 * ends at about a right angle. Subclasses decide through IsCompatibleSegment whether a pair fits
 * and through BuildPolygon how to complete the quad; the subclasses here use TryFindSampleEdge and
 * BuildQuad. Quads that overlap no earlier candidate are kept in Candidates and returned as
 * Annotation5 features. EdgeMap is created at the start of CreateSegments, so the probing helpers
 * depend on that call having run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Collections;
using System.Drawing.Drawing2D;
using System.Drawing;

abstract class ShapeFinder : CodecBase
{
    /// <summary>
    /// Grid of gridStep-pixel cells. Each segment is registered in the 3x3 block of cells around
    /// its start point, so looking up one cell finds segments starting up to about one cell away in
    /// any direction.
    /// </summary>
    private class SpatialGrid
    {
        int limit1;
        int limit2;
        int gridStep;
        public LinkedList<LineCandidate> Segments;
        ArrayList[][] items;
        public SpatialGrid(int maxWidth, int maxHeight, int gridStep)
        {
            limit1 = maxWidth;
            limit2 = maxHeight;
            this.gridStep = gridStep;
            // Sized maxWidth+1 by maxHeight+1 so that the cell index of a coordinate just below
            // the full image size still fits.
            items = new ArrayList[maxWidth + 1][];
            for (int i = 0; i <= maxWidth; i++)
            {
                items[i] = new ArrayList[maxHeight + 1];
                for (int j = 0; j <= maxHeight; j++)
                    items[i][j] = new ArrayList();
            }
            Segments = new LinkedList<LineCandidate>();
        }
        public void AddToCell(int x, int y, LineCandidate line)
        {
            // Neighbouring cells outside the grid are ignored, which happens for segments whose
            // start lies in a border cell.
            if (x < 0 || x > limit1)
                return;
            if (y < 0 || y > limit2)
                return;
            items[x][y].Add(line);
        }
        public ArrayList GetCell(Point p)
        {
            return items[p.X / gridStep][p.Y / gridStep];
        }
        private void AddSegment(LineCandidate seg)
        {
            OptionalPoint p = (OptionalPoint)seg.StartPoint;
            int i1 = p.X / gridStep;
            int j1 = p.Y / gridStep;
            for (int i = -1; i <= 1; i++)
                for (int j = -1; j <= 1; j++)
                {
                    int x = i1 + i;
                    int y = j1 + j;
                    AddToCell(x, y, seg);
                }
            Segments.AddLast(seg);
        }
        /// <summary>
        /// Registers the segment together with the one TrackBuilder.NextNode returns for it, and
        /// adds both to Segments.
        /// </summary>
        public void InsertPair(LineCandidate line, TrackBuilder points)
        {
            AddSegment(line);
            AddSegment(points.NextNode(line));
        }
    }
    protected LinkedList<CandidateShape> Candidates;
    protected EdgeSearcher EdgeMap;
    protected int ImageWidth;
    protected int ImageHeight;
    /// <summary>
    /// Cell side in pixels. A 640x480 edge map gives a grid of 65x49 cells.
    /// </summary>
    private const int lineGridStep = 10;
    protected virtual bool IsAcceptablePolygon(Point[] points)
    {
        return true;
    }
    /// <summary>
    /// Minimum traced segment length and cap on the number of segments, both passed to
    /// TrackBuilder.Trace.
    /// </summary>
    protected int MinSegmentLength = 5;
    protected int MaxCandidates = 5000;
    /// <summary>
    /// Largest distance from a segment end to a neighbour's start for the two to form a corner.
    /// </summary>
    protected int MaxEndpointDistance = 20;
    public bool ValidateCorners = true;
    public ShapeFinder()
    {
        Level = ErrorLevel.None;
    }

    protected override Annotation5[] CreateSegments()
    {
        EdgeMap = new EdgeSearcher(Layout);
        int w = EdgeMap.Width / lineGridStep;
        int h = EdgeMap.Height / lineGridStep;
        TrackBuilder edgeFinder = new TrackBuilder(Layout);
        edgeFinder.Tolerance = 0.001f;
        // The grid is filled in traced order, while the length-sorted copy in arr drives the
        // search.
        LinkedList<LineCandidate> edges = edgeFinder.Trace(MinSegmentLength, MaxCandidates, true, true);
        ArrayList arr = new ArrayList(edges);
        // Overlapping quads are dropped later, so this sort order decides which segments win a
        // contested region.
        arr.Sort(new LengthComparer());
        SpatialGrid horGrid = new SpatialGrid(w, h, lineGridStep);
        foreach (LineCandidate f in edges)
            horGrid.InsertPair(f, edgeFinder);
        Candidates = new LinkedList<CandidateShape>();
        // Each segment is tried at both ends: at its end point with itself, and at its start point
        // with its paired node.
        foreach (LineCandidate edge in arr)
        {
            SearchLine((OptionalPoint)edge.EndPoint, edge, horGrid);
            SearchLine((OptionalPoint)edge.StartPoint, edgeFinder.NextNode(edge), horGrid);
        }
        ArrayList features = new ArrayList();
        foreach (CandidateShape line in Candidates)
        {
            features.Add(line.Feature);
        }

        return (Annotation5[])features.ToArray(typeof(Annotation5));
    }
    /// <summary>
    /// Tries every segment registered in l1's cell as the second side of a corner with edge. A
    /// neighbour must have combined variance under 0.1, pass IsCompatibleSegment, start nearer to
    /// l1 than it ends, and start within MaxEndpointDistance.
    /// </summary>
    private void SearchLine(OptionalPoint l1, LineCandidate edge, SpatialGrid grid)
    {
        ArrayList lines = grid.GetCell((Point)l1);
        foreach (LineCandidate n in lines)
        {
            if (ReferenceEquals(edge, n))
                continue;
            if (edge.Variance + n.Variance >= 0.1f)
                continue;
            if (!IsCompatibleSegment(n, edge))
                continue;
            OptionalPoint f = (OptionalPoint)n.StartPoint;
            OptionalPoint e = (OptionalPoint)n.EndPoint;
            float d1 = (l1 - f).Length;
            float d2 = (l1 - e).Length;
            // The sine check keeps only angle differences whose sine is close to 1. With a
            // tolerance of 0.1 that is roughly 64 to 116 degrees, and in one turning direction
            // only.
            if (d1 >= d2 || d1 >= MaxEndpointDistance || !Tolerance.IsWithin((float)Math.Sin(edge.Span - n.Span), 1, 0.1f))
                continue;

            Point[] points = BuildPolygon(edge, n);
            if (points == null)
            {
                continue;
            }
            Annotation5 feature = new Annotation5();
            feature.Kind = ShapeKind.Rectangle;
            feature.Outline = points;
            // The point types start a figure and draw four lines, matching BuildQuad's closed
            // five-point outline. The path is used only for its bounding box.
            GraphicsPath path = new GraphicsPath(feature.Outline, new Byte[] { (byte)PathPointType.Start, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line, (byte)PathPointType.Line });
            feature.Bounds = Rectangle.Round(path.GetBounds());

            CandidateShape t = new CandidateShape(feature);
            // A quad overlapping any earlier candidate is discarded, so the first match in search
            // order wins.
            bool overlaps = false;
            foreach (CandidateShape t1 in Candidates)
            {
                if (t.Overlaps(t1))
                {
                    overlaps = true;
                    break;
                }
            }
            if (overlaps)
                continue;
            // The label is picked from two string table entries by whether HasFewTransitions
            // accepts the quad.
            feature.Label = HasFewTransitions(points) ? StringTable.GetString(345253) : StringTable.GetString(345259);

            Candidates.AddLast(t);
        }
    }

    /// <summary>
    /// Both defaults reject every pair, so a finder only produces quads through a subclass that
    /// overrides them.
    /// </summary>
    protected virtual bool IsCompatibleSegment(LineCandidate f1, LineCandidate f2)
    {
        return false;
    }

    protected virtual Point[] BuildPolygon(LineCandidate f1, LineCandidate f2)
    {
        return null;
    }

    /// <summary>
    /// Steps the offset i one pixel at a time from x1 to x2 along dir2 from start, and at each
    /// offset walks a line of length mag along dir1. The first line with fewer than mag/5 non-black
    /// pixels is returned in tmp1 and tmp2; for mag = 50 that means at most 9. Both outputs stay
    /// FloatPoint.Empty on failure.
    /// </summary>
    protected bool TryFindSampleEdge(OptionalPoint start, float mag, float x1, float x2, FloatVector dir1, FloatVector dir2, out FloatPoint tmp1, out FloatPoint tmp2)
    {
        tmp1 = tmp2 = FloatPoint.Empty;
        for (float i = x1; i <= x2; i++)
        {
            OptionalPoint p1 = (OptionalPoint)((FloatPoint)start + dir2 * i);
            OptionalPoint p2 = (OptionalPoint)((FloatPoint)p1 + dir1 * mag);
            int contCount = 0;
            LineWalker it = new LineWalker(p1, p2);
            while (!it.EOL())
            {
                if (!EdgeMap.IsBlack(it.Current))
                    contCount++;
                it.Next();
            }
            if (contCount < mag / 5)
            {
                tmp1 = (FloatPoint)p1;
                tmp2 = (FloatPoint)p2;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Walks from points[0] to points[3] and from each point casts a ray with the direction and
    /// length of the first side. A ray counts as an error when it crosses black runs beyond the
    /// ones it is allowed to skip. The quad passes when at most two rays err.
    /// </summary>
    protected bool HasFewTransitions(Point[] points)
    {
        OptionalPoint p0 = (OptionalPoint)points[0];
        OptionalPoint p2 = (OptionalPoint)points[3];
        GridVector dir1 = (OptionalPoint)points[1] - p0;
        // A tenth of the first side, rounded up. A 45-pixel side gives 5.
        int steps = Convert.ToInt32(Math.Ceiling(dir1.Length / 10f));
        int errCnt1 = 0;
        LineWalker l1 = new LineWalker(p0, p2), l2;
        for (; !l1.EOL(); l1.Next())
        {
            OptionalPoint d = l1.Current + dir1;
            l2 = new LineWalker(l1.Current, d);
            int o = 0;
            // cauta primu punct ce apartine muchiei
            for (; !l2.EOL() && !EdgeMap.IsBlack(l2.Current); l2.Next())
                o++;
            // A black run reached within steps pixels of the ray start is taken as the quad's own
            // side and skipped.
            if (o < steps)
            {
                // sare peste muchie
                for (; !l2.EOL() && EdgeMap.IsBlack(l2.Current); l2.Next()) ;
            }
            // Sums the lengths of black runs fully crossed on the rest of the ray. maxErrCnt holds
            // the length of the run most recently closed.
            bool isInEdge = false;
            int cntErr = 0, edgeLen = 0, maxErrCnt = 0;
            while (!l2.EOL())
            {
                if (EdgeMap.IsBlack(l2.Current) != isInEdge)
                {
                    if (isInEdge)
                    {
                        cntErr += edgeLen;
                        maxErrCnt = edgeLen;
                    }
                    edgeLen = 0;
                    isInEdge = !isInEdge;
                }
                else
                    edgeLen++;
                l2.Next();
            }
            // If the ray ends in fewer than steps non-black pixels after a black run, that last
            // run is treated as the far side and removed from the sum.
            if (!isInEdge && edgeLen < steps)
                cntErr -= maxErrCnt;

            if (cntErr > 0)
                errCnt1++;
        }
        return errCnt1 <= 2;
    }

    /// <summary>
    /// Intersects the line through a and b and the line through c and d with the two probe lines
    /// through p_5, p_6 and p_7, p_8 to get the four corners in order. When ValidateCorners is set,
    /// the quad is rejected unless IsQuadClear passes. The outline repeats the first corner to
    /// close it.
    /// </summary>
    protected Point[] BuildQuad(FloatPoint a, FloatPoint b, FloatPoint c, FloatPoint d, FloatPoint p_5, FloatPoint p_6, FloatPoint p_7, FloatPoint p_8)
    {
        Line param5 = new Line(a, b);
        Line param6 = new Line(c, d);
        Line par1 = new Line(p_5, p_6);
        Line par2 = new Line(p_7, p_8);
        FloatPoint f1 = param5.Intersect(par1);
        FloatPoint f2 = param5.Intersect(par2);
        FloatPoint f3 = param6.Intersect(par2);
        FloatPoint f4 = param6.Intersect(par1);
        if (ValidateCorners && !IsQuadClear(new FloatPoint[] { f1, f2, f3, f4 }))
            return null;
        return new Point[] { (Point)f1, (Point)f2, (Point)f3, (Point)f4, (Point)f1 };
    }

    /// <summary>
    /// Starts two walkers per side, one at each end heading outward past that corner, and advances
    /// all eight together. Returns true at the first of up to 10 steps where none of them is on a
    /// black pixel.
    /// </summary>
    protected bool IsQuadClear(FloatPoint[] pts)
    {
        LineWalker[] pars = new LineWalker[8];
        for (int j = 0; j < 4; j++)
        {
            FloatPoint start = pts[j];
            FloatPoint end = pts[(j + 1) % 4];
            pars[2 * j] = new LineWalker(start, start - end);
            pars[2 * j + 1] = new LineWalker(end, end - start);
        }
        for (int i = 0; i < 10; i++)
        {
            bool b = true;
            for (int j = 0; j < 8 && b; j++)
            {
                if (EdgeMap.IsBlack(pars[j].Current))
                    b = false;
            }
            if (b)
                return true;
            for (int j = 0; j < 8; j++)
                pars[j].Next();
        }
        return false;

    }

    /// <summary>
    /// Public accessors for the protected tuning fields used by CreateSegments and SearchLine.
    /// </summary>
    public int MinLength
    {
        get { return MinSegmentLength; }
        set { MinSegmentLength = value; }
    }
    public int MaxCandidateCount
    {
        get { return MaxCandidates; }
        set { MaxCandidates = value; }
    }
    public int EndpointDistanceLimit
    {
        get { return MaxEndpointDistance; }
        set { MaxEndpointDistance = value; }
    }
}

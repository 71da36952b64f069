/*
 * Builds rotated rectangles from pairs of linked, nearly perpendicular segments. BuildShapes
 * obtains links from PathSmoother, sorts them, and files each link and its next link into a grid
 * of 10-pixel cells. It then checks both ends of every sorted segment against the segments filed
 * near that point. Subclasses decide through AreCompatible and ComputeJoin which pairs match and
 * how their quadrilateral is formed, using the shared helpers TryExtendEdge, MakeQuad and
 * IsQuadClear. Each accepted quadrilateral is stored in Regions unless it overlaps one already
 * kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

abstract class PolygonBuilder: ShapeProvider {

    /// <summary>
    /// MinCount and MaxSteps are passed to BuildLinks. DistanceLimit is the largest allowed
    /// distance from the scanned point to the neighbour's start.
    /// </summary>
    protected int MinCount  = 5;
    protected int MaxSteps  = 5000;
    protected int DistanceLimit = 20;
    /// <summary>
    /// When false, MakeQuad returns the intersection corners without the IsQuadClear test.
    /// </summary>
    public bool ValidateQuads = true;
    /// <summary>
    /// Accepted quadrilaterals in the order found. It is refilled on each BuildShapes call, and
    /// every new quadrilateral is compared against it.
    /// </summary>
    protected LinkedList<BoundingBox3> Regions;
    protected virtual bool IsShapeValid(Point[] points)
    {
        return true;
    }
  
    protected BitmapAnalyzer Grid;
    protected int MinSize;
    protected int MaxSize;
    /// <summary>
    /// Cell edge in pixels, matching the 10 that BuildShapes passes to SpatialIndex.
    /// </summary>
    private const int CellSize = 10;
    public PolygonBuilder()
    {
        this.Mode = SubToken.Standard;
    }
    protected override DecodeResult[] BuildShapes()
    {
        this.Grid = new BitmapAnalyzer(this.BitMatrix);
        // Integer division drops the remainder. SpatialIndex allocates one extra column and row,
        // so width 105 gives 10 columns plus index 10 for x values 100 to 104.
        int cellsX = this.Grid.Width / 10;
        int cellsY = this.Grid.Height / 10;
        PathSmoother smoother = new PathSmoother(this.BitMatrix);
        smoother.Tolerance = 0.001f;
        LinkedList<Segment2> links = smoother.BuildLinks(this.MinCount, this.MaxSteps, true, true);
        ArrayList sorted = new ArrayList(links);
        // The sorted order decides which quadrilateral wins when two overlap, because the one
        // found first is kept.
        sorted.Sort(new SegmentComparer());
        SpatialIndex index = new SpatialIndex(cellsX, cellsY, 10);
        foreach (Segment2 link in links)
        {
            index.AddPair(link, smoother);
        }
        this.Regions = new LinkedList<BoundingBox3>();
        foreach (Segment2 segment in sorted)
        {
            // A segment's end is matched with the segment itself, and its start with the link that
            // NextLink returns.
            this.ScanNeighbors((GridPoint)segment.End, segment, index);
            this.ScanNeighbors((GridPoint)segment.Start, smoother.NextLink(segment), index);
        }
        ArrayList results = new ArrayList();
        foreach (BoundingBox3 region in this.Regions)
        {
            results.Add(region.Source);
        }
        return (DecodeResult[])results.ToArray(typeof(DecodeResult));
    }
    private void ScanNeighbors(GridPoint point, Segment2 segment, SpatialIndex index)
    {
        // The cell holds segments whose start lies in this cell or one of its eight neighbours.
        foreach (Segment2 other in index.CellAt((Point)point))
        {
            if (other == segment)
            {
                continue;
            }
            // Only pairs whose summed Variance is below 0.1 are considered.
            if (!(segment.Variance + other.Variance < 0.1f))
            {
                continue;
            }
            if (this.AreCompatible(other, segment))
            {
                GridPoint otherStart = (GridPoint)other.Start;
                GridPoint otherEnd = (GridPoint)other.End;
                float startDistance = (point - otherStart).Length;
                float endDistance = (point - otherEnd).Length;
                // The point must be nearer the neighbour's start than its end, and closer than
                // DistanceLimit. The sine test needs an angle difference near +90 degrees, because
                // −90 gives a sine near −1 and is rejected.
                if (startDistance < endDistance && startDistance < DistanceLimit && VectorMath.IsWithin((float)Math.Sin((double)(segment.Angle - other.Angle)), 1f, 0.1f))
                {
                    // Argument order here is segment then other, the reverse of the AreCompatible
                    // call.
                    Point[] quad = this.ComputeJoin(segment, other);
                    if (quad != null)
                    {
                        DecodeResult result = new DecodeResult();
                        result.Kind = Token.RectangleRotated;
                        result.Points = quad;
                        byte[] types = new byte[]
                        {
                        0,
                        1,
                        1,
                        1,
                        1
                        };
                        GraphicsPath path = new GraphicsPath(result.Points, types);
                        result.Bounds = Rectangle.Round(path.GetBounds());
                        BoundingBox3 box = new BoundingBox3(result);
                        // Any overlap with a quadrilateral already kept rejects this one.
                        bool overlaps = false;
                        foreach (BoundingBox3 existing in this.Regions)
                        {
                            if (box.Overlaps(existing))
                            {
                                overlaps = true;
                                break;
                            }
                        }
                        if (!overlaps)
                        {
                            // The text depends on whether HasFewGaps finds at most two crossings.
                            if (this.HasFewGaps(quad))
                            {
                                result.Text = ResourceStrings.DecodeString("", 61059);
                            }
                            else
                            {
                                result.Text = ResourceStrings.DecodeString("", 58581);
                            }
                            this.Regions.AddLast(box);
                        }
                    }
                }
            }
        }
    }
   
    protected virtual bool AreCompatible(Segment2 first, Segment2 second)
    {
        return false;
    }
    protected virtual Point[] ComputeJoin(Segment2 first, Segment2 second)
    {
        return null;
    }
    /// <summary>
    /// Tries offsets from minOffset to maxOffset in steps of 1 along the along direction. At each
    /// offset it draws a segment of length width in the across direction and counts the empty cells
    /// on it. The first segment with fewer than width / 5 empty cells is returned, so width 50
    /// allows at most 9. On failure the outputs stay zero and the method returns false.
    /// </summary>
    protected bool TryExtendEdge(GridPoint origin, float width, float minOffset, float maxOffset, Direction2 across, Direction2 along, out FloatPoint start, out FloatPoint end)
    {
        start = end = FloatPoint.Zero;
        for (float offset = minOffset; offset <= maxOffset; offset += 1f)
        {
            GridPoint first = (GridPoint)((FloatPoint)origin + along * offset);
            GridPoint second = (GridPoint)((FloatPoint)first + across * width);
            LineStepper stepper = new LineStepper(first, second);
            int gaps = 0;
            while (!stepper.IsDone())
            {
                if (!this.Grid.Overlaps(stepper.Current))
                {
                    gaps++;
                }
                stepper.Advance();
            }
            if (gaps < width / 5f)
            {
                start = (FloatPoint)first;
                end = (FloatPoint)second;
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Casts rays of length span from each point on the edge from corners[0] to corners[3]. span is
    /// corners[1] minus corners[0], and minRun is ceil(span / 10), so a span of 45 gives 5.
    /// </summary>
    protected bool HasFewGaps(Point[] corners)
    {
        GridPoint origin = (GridPoint)corners[0];
        GridPoint edgeEnd = (GridPoint)corners[3];
        Offset span = (GridPoint)corners[1] - origin;
        int minRun = Convert.ToInt32(Math.Ceiling((double)(span.Length / 10f)));
        int crossings = 0;
        LineStepper edge = new LineStepper(origin, edgeEnd);
        while (!edge.IsDone())
        {
            GridPoint current = edge.Current;
            GridPoint target = current + span;
            LineStepper ray = new LineStepper(current, target);
            int skipped = 0;
            // Skips leading empty cells. If that empty stretch was shorter than minRun, the ray
            // began at a border line, so the filled stretch that follows is skipped as well.
            while (!ray.IsDone() && !this.Grid.Overlaps(ray.Current))
            {
                ray.Advance();
                skipped++;
            }
            if (skipped < minRun)
            {
                while (!ray.IsDone() && this.Grid.Overlaps(ray.Current))
                {
                    ray.Advance();
                }
            }
            bool inside = false;
            int darkTotal = 0;
            int run = 0;
            int lastDark = 0;
            // Sums the lengths of filled runs, not counting the cell where the state changes.
            while (!ray.IsDone())
            {
                if (this.Grid.Overlaps(ray.Current) != inside)
                {
                    if (inside)
                    {
                        darkTotal += run;
                        lastDark = run;
                    }
                    run = 0;
                    inside = !inside;
                }
                else
                {
                    run++;
                }
                ray.Advance();
            }
            // A short empty tail means the last filled run is the far border, so that run is
            // removed from the total.
            if (!inside && run < minRun)
            {
                darkTotal -= lastDark;
            }
            if (darkTotal > 0)
            {
                crossings++;
            }
            edge.Advance();
        }
        // Counts rays that still cross filled pixels after the borders are removed.
        return crossings <= 2;
    }
    /// <summary>
    /// Line A is the first segment and line B its shifted copy; lines C and D are the second
    /// segment and its copy. Intersecting A with C, A with D, B with D, then B with C gives the
    /// corners in ring order. The first corner is repeated to close the outline.
    /// </summary>
    protected Point[] MakeQuad(FloatPoint a1, FloatPoint a2, FloatPoint b1, FloatPoint b2, FloatPoint c1, FloatPoint c2, FloatPoint d1, FloatPoint d2)
    {
        LineEquation lineA = new LineEquation(a1, a2);
        LineEquation lineB = new LineEquation(b1, b2);
        LineEquation lineC = new LineEquation(c1, c2);
        LineEquation lineD = new LineEquation(d1, d2);
        FloatPoint corner1 = lineA.Intersect(lineC);
        FloatPoint corner2 = lineA.Intersect(lineD);
        FloatPoint corner3 = lineB.Intersect(lineD);
        FloatPoint corner4 = lineB.Intersect(lineC);
        if (this.ValidateQuads)
        {
            if (this.IsQuadClear(new FloatPoint[]
            {
                corner1,
                corner2,
                corner3,
                corner4
            }))
            {
                return new Point[]
                {
                    (Point)corner1,
                    (Point)corner2,
                    (Point)corner3,
                    (Point)corner4,
                    (Point)corner1
                };
            }
            return null;
        }
        else
        {
            return new Point[]
            {
                (Point)corner1,
                (Point)corner2,
                (Point)corner3,
                (Point)corner4,
                (Point)corner1
            };
        }
    }
    /// <summary>
    /// Each side adds two rays that start at its corners and point outward along the side's
    /// extension, eight rays in all. The rays advance together for up to 10 steps. Returns true at
    /// the first step where none of the eight current cells is filled.
    /// </summary>
    protected bool IsQuadClear(FloatPoint[] corners)
    {
        LineStepper[] rays = new LineStepper[8];
        for (int j = 0; j < 4; j++)
        {
            FloatPoint first = corners[j];
            FloatPoint second = corners[(j + 1) % 4];
            rays[2 * j] = new LineStepper(first, first - second);
            rays[2 * j + 1] = new LineStepper(second, second - first);
        }
        for (int i = 0; i < 10; i++)
        {
            bool clear = true;
            for (int k = 0; k < 8 & clear; k++)
            {
                if (this.Grid.Overlaps(rays[k].Current))
                {
                    clear = false;
                }
            }
            if (clear)
            {
                return true;
            }
            for (int l = 0; l < 8; l++)
            {
                rays[l].Advance();
            }
        }
        return false;
    }

    /// <summary>
    /// MinPoints, MaxPoints and MaxDistance expose MinCount, MaxSteps and DistanceLimit.
    /// </summary>
    public int MinPoints
    {
        get
        {
            return this.MinCount;
        }
        set
        {
            this.MinCount = value;
        }
    }
    public int MaxPoints
    {
        get
        {
            return this.MaxSteps;
        }
        set
        {
            this.MaxSteps = value;
        }
    }
    public int MaxDistance
    {
        get
        {
            return this.DistanceLimit;
        }
        set
        {
            this.DistanceLimit = value;
        }
    }

    /// <summary>
    /// Grid of segment lists with (columns + 1) by (rows + 1) cells, each cell covering cellSize
    /// pixels.
    /// </summary>
    private class SpatialIndex {
        private int maxX;
        private int maxY;
        private int cellSize;
        private ArrayList[][] cells;
        public LinkedList<Segment2> Segments;
        public SpatialIndex(int columns, int rows, int size)
        {
            this.maxX = columns;
            this.maxY = rows;
            this.cellSize = size;
            this.cells = new ArrayList[columns + 1][];
            for (int i = 0; i <= columns; i++)
            {
                this.cells[i] = new ArrayList[rows + 1];
                for (int j = 0; j <= rows; j++)
                {
                    this.cells[i][j] = new ArrayList();
                }
            }
            this.Segments = new LinkedList<Segment2>();
        }
        public void AddToCell(int x, int y, Segment2 segment)
        {
            // Indices outside the grid are ignored, which handles the 3x3 spread at the image
            // edges.
            if (x < 0 || x > this.maxX)
            {
                return;
            }
            if (y < 0 || y > this.maxY)
            {
                return;
            }
            this.cells[x][y].Add(segment);
        }
        /// <summary>
        /// No bounds check is made, so the point must be non-negative and inside the bitmap.
        /// </summary>
        public ArrayList CellAt(Point point)
        {
            return this.cells[point.X / this.cellSize][point.Y / this.cellSize];
        }
        private void AddSegment(Segment2 segment)
        {
            GridPoint start = (GridPoint)segment.Start;
            int column = start.X / this.cellSize;
            int row = start.Y / this.cellSize;
            // Filing the segment into the 3x3 block around its start lets a lookup at one cell
            // find segments starting up to a full cell away.
            for (int i = -1; i <= 1; i++)
            {
                for (int j = -1; j <= 1; j++)
                {
                    this.AddToCell(column + i, row + j, segment);
                }
            }
            this.Segments.AddLast(segment);
        }
        /// <summary>
        /// The next link is filed too, because ScanNeighbors pairs a segment's start with NextLink.
        /// </summary>
        public void AddPair(Segment2 segment, PathSmoother smoother)
        {
            this.AddSegment(segment);
            this.AddSegment(smoother.NextLink(segment));
        }
    }
}

/// <summary>
/// A square finder mark of a matrix symbol (the QR corner mark, the Aztec bull's-eye): its four
/// corners, its two axes and its size in modules, plus the search that finds such a mark from one
/// run on a scan row.
/// The corner names follow the readers that use them: with X along UnitX and Y along UnitY,
/// BottomRight is the corner at −X −Y, BottomLeft at +X −Y, TopLeft at −X +Y and TopRight at +X +Y.
/// </summary>
internal class GridCell : Quad
{
    /// <summary>
    /// Unit axis along the mark's rows (X).
    /// </summary>
    public Direction2 UnitX;

    /// <summary>
    /// Unit axis along the mark's columns (Y).
    /// </summary>
    public Direction2 UnitY;

    /// <summary>
    /// Mean length of the two sides that run along X.
    /// </summary>
    public float AverageWidth;

    /// <summary>
    /// Mean length of the two sides that run along Y.
    /// </summary>
    public float AverageHeight;

    /// <summary>
    /// Width of the mark in modules.
    /// </summary>
    public int Size;

    public GridCell(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight, int size)
    {
        Size = size;
        SetCorners(topLeft, topRight, bottomRight, bottomLeft);
        Measure();
    }

    public GridCell(GridCell other) : base(other)
    {
        UnitX = other.UnitX;
        UnitY = other.UnitY;
        AverageWidth = other.AverageWidth;
        AverageHeight = other.AverageHeight;
        Size = other.Size;
    }

    /// <summary>
    /// Module width: the mean width over the module count.
    /// </summary>
    public float StepX
    {
        get { return AverageWidth / Size; }
    }

    /// <summary>
    /// Module height.
    /// </summary>
    public float StepY
    {
        get { return AverageHeight / Size; }
    }

    /// <summary>
    /// One module along X.
    /// </summary>
    public Direction2 StepVectorX
    {
        get { return UnitX * StepX; }
    }

    /// <summary>
    /// One module along Y.
    /// </summary>
    public Direction2 StepVectorY
    {
        get { return UnitY * StepY; }
    }

    public FloatPoint GetCenter()
    {
        return (TopLeft + TopRight + BottomRight + BottomLeft) / 4f;
    }

    /// <summary>
    /// Swaps the axes, so X runs where Y ran. The corners on the −X +Y and +X −Y diagonal trade
    /// names; the other two keep theirs.
    /// </summary>
    public void Transpose()
    {
        Direction2 axis = UnitX;
        UnitX = UnitY;
        UnitY = axis;
        float length = AverageWidth;
        AverageWidth = AverageHeight;
        AverageHeight = length;
        FloatPoint corner = TopLeft;
        TopLeft = BottomLeft;
        BottomLeft = corner;
    }

    /// <summary>
    /// Axes and side lengths from the corners; each axis is the mean direction of its two sides.
    /// </summary>
    private void Measure()
    {
        Direction2 upperX = TopRight - TopLeft;
        Direction2 lowerX = BottomLeft - BottomRight;
        Direction2 leftY = TopLeft - BottomRight;
        Direction2 rightY = TopRight - BottomLeft;
        UnitX = (upperX + lowerX).Normalized;
        UnitY = (leftY + rightY).Normalized;
        AverageWidth = (upperX.Length + lowerX.Length) / 2f;
        AverageHeight = (leftY.Length + rightY.Length) / 2f;
    }

    /// <summary>
    /// Looks for the mark's run along the column through center, within the row run's width of
    /// the centre either way. The column run must hold center in its middle element (the share
    /// factory.GetScaleY() of the mark), and its length may differ from the row run's by at most
    /// factory.GetScaleX() times that. On success top and bottom are the column run's ends.
    /// </summary>
    public static bool TryFindEdge(BitmapAnalyzer analyzer, GridPoint left, GridPoint right, GridPoint center, IDrawTarget searcher, IFactory factory, out GridPoint top, out GridPoint bottom)
    {
        top = center;
        bottom = center;
        if (!analyzer.IsValidColumn(center.X))
        {
            return false;
        }

        int width = right.X - left.X;
        int from = System.Math.Max(0, center.Y - width);
        int to = System.Math.Min(analyzer.Height, center.Y + width + 1);
        searcher.Start(analyzer.GetColumn(center.X), from, to, 1, 0);
        while (searcher.GetCanvas() != null)
        {
            int start = searcher.StartIndex;
            int end = searcher.EndIndex;
            if (start > center.Y || end < center.Y)
            {
                continue;
            }

            int length = end - start;
            // The middle element spans the share GetScaleY of the run; the centre row must fall
            // inside it.
            if (!VectorMath.IsWithin(searcher.MidIndex, center.Y, length * factory.GetScaleY() / 2f + 1f))
            {
                continue;
            }

            if (!VectorMath.IsWithin(length, width, width * factory.GetScaleX()))
            {
                continue;
            }

            top = new GridPoint(center.X, start);
            bottom = new GridPoint(center.X, end);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Measures the mark again with the trackers: the column through middle first, then the row
    /// through the centre of that column run, and fits the mark's outline to both runs. Returns
    /// null when the column holds no run of the pattern across middle.
    /// </summary>
    public static GridCell LocateQuadrilateral(BitmapAnalyzer analyzer, GridPoint left, GridPoint right, GridPoint middle, PathTracker verticalTracker, PathTracker horizontalTracker, IFactory factory)
    {
        int reach = System.Math.Max(right.X - left.X, 1);
        GridPoint top, bottom;
        GridPoint from = new GridPoint(middle.X, System.Math.Max(0, middle.Y - reach));
        GridPoint to = new GridPoint(middle.X, System.Math.Min(analyzer.Height - 1, middle.Y + reach));
        if (!FindRun(verticalTracker, from, to, middle, true, out top, out bottom))
        {
            return null;
        }

        // The row through the middle of the column run gives the mark's width again; when that
        // row holds no run across middle, the first row run stands.
        int row = (top.Y + bottom.Y) / 2;
        GridPoint start, end;
        from = new GridPoint(System.Math.Max(0, middle.X - reach), row);
        to = new GridPoint(System.Math.Min(analyzer.Width - 1, middle.X + reach), row);
        if (FindRun(horizontalTracker, from, to, new GridPoint(middle.X, row), false, out start, out end))
        {
            left = start;
            right = end;
        }

        return FitQuadrilateral(analyzer, left, right, top, bottom, factory);
    }

    private static bool FindRun(PathTracker tracker, GridPoint from, GridPoint to, GridPoint through, bool vertical, out GridPoint start, out GridPoint end)
    {
        start = end = through;
        tracker.BeginAt(new LineStepper(from, to), true, -1);
        while (tracker.Next() != -1)
        {
            GridPoint first = tracker.CurrentStart;
            GridPoint last = tracker.CurrentEnd;
            int low = vertical ? first.Y : first.X;
            int high = vertical ? last.Y : last.X;
            int at = vertical ? through.Y : through.X;
            if (low <= at && at <= high)
            {
                start = first;
                end = last;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Fits the mark's outline to the four points where a row and a column through it leave the
    /// mark. From each point the outer edge of the mark is followed both ways as far as it runs
    /// straight; the four edges, put on the pixel borders, are crossed to give the corners. The
    /// factory checks the mark and makes the cell; null when the edges do not close a quadrilateral.
    /// </summary>
    public static GridCell FitQuadrilateral(BitmapAnalyzer analyzer, GridPoint left, GridPoint right, GridPoint top, GridPoint bottom, IFactory factory)
    {
        // The runs begin and end on the mark's outer colour.
        bool color = analyzer.Overlaps(left);
        GridPoint leftUp, leftDown, rightUp, rightDown, topLeft, topRight, bottomLeft, bottomRight;
        analyzer.FindEdgeRowsY(left, out leftUp, color, new GridPoint(-1, -1));
        analyzer.FindEdgeRowsY(left, out leftDown, color, new GridPoint(-1, 1));
        analyzer.FindEdgeRowsY(right, out rightUp, color, new GridPoint(1, -1));
        analyzer.FindEdgeRowsY(right, out rightDown, color, new GridPoint(1, 1));
        analyzer.FindEdgeColumnsX(top, out topLeft, color, new GridPoint(-1, -1));
        analyzer.FindEdgeColumnsX(top, out topRight, color, new GridPoint(1, -1));
        analyzer.FindEdgeColumnsX(bottom, out bottomLeft, color, new GridPoint(-1, 1));
        analyzer.FindEdgeColumnsX(bottom, out bottomRight, color, new GridPoint(1, 1));

        // Edge pixels are moved onto the pixel border that faces out of the mark.
        FloatPoint leftA = new FloatPoint(leftUp.X, leftUp.Y + 0.5f), leftB = new FloatPoint(leftDown.X, leftDown.Y + 0.5f);
        FloatPoint rightA = new FloatPoint(rightUp.X + 1f, rightUp.Y + 0.5f), rightB = new FloatPoint(rightDown.X + 1f, rightDown.Y + 0.5f);
        FloatPoint topA = new FloatPoint(topLeft.X + 0.5f, topLeft.Y), topB = new FloatPoint(topRight.X + 0.5f, topRight.Y);
        FloatPoint bottomA = new FloatPoint(bottomLeft.X + 0.5f, bottomLeft.Y + 1f), bottomB = new FloatPoint(bottomRight.X + 0.5f, bottomRight.Y + 1f);

        // An edge traced over less than two pixels gives no direction; it is taken square to the
        // run that found it.
        if ((leftB - leftA).Length < 2f)
        {
            leftB = leftA + new Direction2(0f, 1f);
        }

        if ((rightB - rightA).Length < 2f)
        {
            rightB = rightA + new Direction2(0f, 1f);
        }

        if ((topB - topA).Length < 2f)
        {
            topB = topA + new Direction2(1f, 0f);
        }

        if ((bottomB - bottomA).Length < 2f)
        {
            bottomB = bottomA + new Direction2(1f, 0f);
        }

        FloatPoint upperLeft, upperRight, lowerLeft, lowerRight;
        if (!Intersect(topA, topB, leftA, leftB, out upperLeft) || !Intersect(topA, topB, rightA, rightB, out upperRight)
            || !Intersect(bottomA, bottomB, leftA, leftB, out lowerLeft) || !Intersect(bottomA, bottomB, rightA, rightB, out lowerRight))
        {
            return null;
        }

        // A corner farther from the centre than the two runs together went astray.
        FloatPoint center = (FloatPoint)((left + right + top + bottom) / 4);
        float limit = (right.X - left.X) + (bottom.Y - top.Y) + 2f;
        foreach (FloatPoint corner in new[] { upperLeft, upperRight, lowerLeft, lowerRight })
        {
            if ((corner - center).Length > limit || !analyzer.IsInside(corner))
            {
                return null;
            }
        }

        // Image rows grow downwards: the upper corners are the −Y ones.
        return factory.CreateRenderer(analyzer, lowerLeft, lowerRight, upperRight, upperLeft);
    }

    /// <summary>
    /// Crosses the line through a1 and a2 with the line through b1 and b2; false when they run
    /// parallel.
    /// </summary>
    private static bool Intersect(FloatPoint a1, FloatPoint a2, FloatPoint b1, FloatPoint b2, out FloatPoint point)
    {
        Direction2 a = a2 - a1;
        Direction2 b = b2 - b1;
        float denominator = Direction2.Cross(a, b);
        if (System.Math.Abs(denominator) < 1e-6f)
        {
            point = FloatPoint.Invalid;
            return false;
        }

        float t = Direction2.Cross(b1 - a1, b) / denominator;
        point = a1 + a * t;
        return true;
    }
}

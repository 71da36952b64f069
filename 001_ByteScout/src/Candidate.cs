using System.Collections;

/// <summary>
/// A QR symbol region spanned by three corner marks: TopLeftMark at the right-angle corner, TopRightMark along
/// the symbol's X axis from it and BottomLeftMark along its Y axis. After alignment every mark has its X
/// axis along AxisX and its Y axis along AxisY, so the corner names mean the same on all three.
/// </summary>
internal class Candidate : Quad
{
    #region Fields And Properties
    public Corridor TopLeftMark;
    public Corridor BottomLeftMark;
    public Corridor TopRightMark;

    /// <summary>
    /// Module width and height.
    /// </summary>
    public float ModuleWidth;
    public float ModuleHeight;

    /// <summary>
    /// Distance between the centres of TopLeftMark and TopRightMark.
    /// </summary>
    public float FinderSpacing;

    /// <summary>
    /// Centres of TopLeftMark, TopRightMark and BottomLeftMark.
    /// </summary>
    public FloatPoint TopLeftCenter;
    public FloatPoint TopRightCenter;
    public FloatPoint BottomLeftCenter;

    /// <summary>
    /// Unit directions from TopLeftMark's centre to TopRightMark's and to BottomLeftMark's.
    /// </summary>
    public Direction2 AxisX;
    public Direction2 AxisY;

    private const float AlignmentTolerance = 0.5f;

    public float MarkWidth { get { return BottomLeftMark.AverageWidth; } }
    public float MarkHeight { get { return BottomLeftMark.AverageHeight; } }

    private static readonly Offset Right = new Offset(1, 0);
    private static readonly Offset Left = new Offset(-1, 0);
    private static readonly Offset Up = new Offset(0, -1);
    private static readonly Offset Down = new Offset(0, 1);
    private static readonly Offset[] AllDirections = new Offset[] { Right, Left, Up, Down };
    #endregion

    /// <summary>
    /// The fourth corner completes a parallelogram: the outer corner of BottomLeftMark moved by the vector
    /// from the outer corner of TopLeftMark to that of TopRightMark.
    /// </summary>
    public Candidate(Corridor first, Corridor second, Corridor third)
    {
        Initialize(first, second, third);
        SetCorners(BottomLeftMark.TopLeft, BottomLeftMark.TopLeft + (TopRightMark.BottomLeft - TopLeftMark.BottomRight), TopLeftMark.BottomRight, TopRightMark.BottomLeft);
    }

    #region Neighbour Search
    /// <summary>
    /// Searches the neighbouring corner marks of the given mark and builds all regions they span.
    /// </summary>
    public static ArrayList FindRegions(BitmapAnalyzer analyzer, PathTracker wideScanner, PathTracker wideMatcher,
                                 PathTracker narrowScanner, PathTracker narrowMatcher, Corridor origin)
    {
        // The root holds the starting mark and has four children, in the order of AllDirections:
        // Right, Left, Up, Down. The pairing below relies on that order when it pairs index 0 or 1
        // with index 2 or 3.
        SearchNode root = new SearchNode(origin, new Offset(0, 0), 4);
        // Starting at depth 1, Expand builds children and grandchildren of the root and then one
        // more level below, which is never expanded.
        Expand(analyzer, wideScanner, wideMatcher, narrowScanner, narrowMatcher, root, 1);

        ArrayList regions = new ArrayList();

        // Each child pairs with its own children, which lie perpendicular to it. This gives
        // regions whose right-angle corner is the child mark.
        for (int childIndex = 0; childIndex < 4; childIndex++)
        {
            SearchNode child = root.Children[childIndex];
            if (child == null)
                continue;

            for (int grandChildIndex = 0; grandChildIndex < 2; grandChildIndex++)
            {
                if (child.Children[grandChildIndex] != null)
                {
                    TryAdd(regions, root, child, child.Children[grandChildIndex]);
                }
            }
        }

        // A horizontal and a vertical neighbour of the root give regions whose right-angle corner
        // is the root mark itself.
        if (root.Children[0] != null)
        {
            if (root.Children[2] != null)
                TryAdd(regions, root, root.Children[0], root.Children[2]);
            if (root.Children[3] != null)
                TryAdd(regions, root, root.Children[0], root.Children[3]);
        }

        if (root.Children[1] != null)
        {
            if (root.Children[2] != null)
                TryAdd(regions, root, root.Children[1], root.Children[2]);
            if (root.Children[3] != null)
                TryAdd(regions, root, root.Children[1], root.Children[3]);
        }

        return regions;
    }

    private static void Expand(BitmapAnalyzer analyzer, PathTracker wideScanner, PathTracker wideMatcher,
                               PathTracker narrowScanner, PathTracker narrowMatcher, SearchNode node, int depth)
    {
        int childIndex = 0;

        // Non-root nodes only search the two directions perpendicular to the one they were reached
        // by. So the walk turns corners and never comes back along the way it came.
        foreach (Offset direction in node.GetChildDirections())
        {
            Corridor found = FindNeighbor(analyzer, wideScanner, wideMatcher, narrowScanner, narrowMatcher, node.Mark, direction);

            if (found != null)
            {
                node.Children[childIndex] = new SearchNode(found, direction, 2);

                // Recursion stops at depth 3, which bounds the search to about 4 + 8 + 16
                // neighbour lookups per origin.
                if (depth < 3)
                {
                    Expand(analyzer, wideScanner, wideMatcher, narrowScanner, narrowMatcher, node.Children[childIndex], depth + 1);
                }
            }

            childIndex++;
        }
    }

    private static Corridor FindNeighbor(BitmapAnalyzer analyzer, PathTracker wideScanner, PathTracker wideMatcher,
                                         PathTracker narrowScanner, PathTracker narrowMatcher, Corridor origin, Offset direction)
    {
        Direction2 walk = new Direction2(0f, 0f);
        FloatPoint start = new FloatPoint(0f, 0f);
        FloatPoint end = new FloatPoint(0f, 0f);

        // The walk leaves the mark across the side that faces the direction; start and end are
        // that side's corners.
        if (direction == Right)
        {
            walk = origin.UnitX;
            start = origin.TopRight;
            end = origin.BottomLeft;
        }
        else if (direction == Left)
        {
            walk = -origin.UnitX;
            start = origin.TopLeft;
            end = origin.BottomRight;
        }
        else if (direction == Up)
        {
            walk = -origin.UnitY;
            start = origin.BottomRight;
            end = origin.BottomLeft;
        }
        else if (direction == Down)
        {
            walk = origin.UnitY;
            start = origin.TopLeft;
            end = origin.TopRight;
        }

        // The probes run across the facing edge at its middle, then at 5/14 and 9/14 of its
        // length. These are the centres of modules 3 and 5 on a seven-module edge, so a slightly
        // offset neighbour can still be crossed.
        float[] fractions = new float[] { 0.5f, 0.35714287f, 0.64285713f };
        Direction2 span = start - end;
        float spanSquared = span.LengthSquared;

        SearchState wideState = new SearchState();

        foreach (float fraction in fractions)
        {
            // The probe is the point at the given fraction between end and start, with fraction 1
            // at start.
            FloatPoint probe = start * fraction + end * (1f - fraction);
            wideScanner.BeginAt(new LineStepper(probe, walk), false, -1);

            while (wideScanner.Next() != -1)
            {
                GridPoint runStart = wideScanner.CurrentStart;
                GridPoint runEnd = wideScanner.CurrentEnd;

                span = start - (FloatPoint)runStart;

                // The values are squared lengths, so 0.8 here means about 89% of the edge length.
                // Runs that begin nearer than that to the edge's start point are skipped.
                if (!(span.LengthSquared < spanSquared * 0.8f))
                {
                    Corridor candidate = Locate(analyzer, runStart, runEnd, wideMatcher, wideState);

                    if (candidate != null && IsSimilarSize(origin, candidate))
                    {
                        return candidate;
                    }
                }
            }
        }

        // The narrow scanners run only after all three wide probes fail to find a mark of matching
        // size.
        NarrowSearchState narrowState = new NarrowSearchState();

        foreach (float fraction in fractions)
        {
            FloatPoint probe = start * fraction + end * (1f - fraction);
            narrowScanner.BeginAt(new LineStepper(probe, walk), false, -1);

            while (narrowScanner.Next() != -1)
            {
                GridPoint runStart = narrowScanner.CurrentStart;
                GridPoint runEnd = narrowScanner.CurrentEnd;

                Corridor candidate = Locate(analyzer, runStart, runEnd, narrowMatcher, narrowState);

                if (candidate != null && IsSimilarSize(origin, candidate))
                {
                    return candidate;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Measures the mark crossed by a run of the walk: a run that goes mostly along rows gives the
    /// mark's width, one that goes mostly along columns its height, and the tracker measures the
    /// other way through the run's middle.
    /// </summary>
    private static Corridor Locate(BitmapAnalyzer analyzer, GridPoint runStart, GridPoint runEnd, PathTracker matcher, IFactory state)
    {
        GridPoint middle = (runStart + runEnd) / 2;
        Offset run = runEnd - runStart;
        if (System.Math.Abs(run.X) >= System.Math.Abs(run.Y))
        {
            GridPoint left = runStart.X <= runEnd.X ? runStart : runEnd;
            GridPoint right = runStart.X <= runEnd.X ? runEnd : runStart;
            return (Corridor)GridCell.LocateQuadrilateral(analyzer, left, right, middle, matcher, matcher, state);
        }

        // A column run: its length stands in for the width until the row through its middle is
        // measured.
        int half = System.Math.Abs(run.Y) / 2;
        return (Corridor)GridCell.LocateQuadrilateral(analyzer, new GridPoint(middle.X - half, middle.Y), new GridPoint(middle.X + half, middle.Y), middle, matcher, matcher, state);
    }

    private static bool IsSimilarSize(Corridor reference, Corridor candidate)
    {
        // A match on any one pairing within 20% of the reference is enough. Since width may be
        // compared with height, a neighbour turned by 90 degrees still counts. For example, a
        // reference 70 wide accepts a candidate 60 high, which is within 14.
        return VectorMath.IsWithin(reference.AverageWidth, candidate.AverageWidth, reference.AverageWidth * 0.2f)
            || VectorMath.IsWithin(reference.AverageHeight, candidate.AverageHeight, reference.AverageHeight * 0.2f)
            || VectorMath.IsWithin(reference.AverageWidth, candidate.AverageHeight, reference.AverageWidth * 0.2f)
            || VectorMath.IsWithin(reference.AverageHeight, candidate.AverageWidth, reference.AverageHeight * 0.2f);
    }

    private static void TryAdd(ArrayList regions, SearchNode firstNode, SearchNode secondNode, SearchNode thirdNode)
    {
        Corridor first = new Corridor(firstNode.Mark);
        Corridor second = new Corridor(secondNode.Mark);
        Corridor third = new Corridor(thirdNode.Mark);

        FloatPoint a = first.GetCenter();
        FloatPoint b = second.GetCenter();
        FloatPoint c = third.GetCenter();

        Direction2 ab = a - b;
        Direction2 bc = b - c;
        Direction2 ca = c - a;

        float lengthAB = ab.Length;
        float lengthBC = bc.Length;
        float lengthCA = ca.Length;

        Candidate region = null;

        // The longest side between the three centres is taken as the diagonal. The mark opposite
        // it is the right-angle corner and goes first. The two shorter sides must agree within 50%.
        if (lengthAB > lengthBC && lengthAB > lengthCA)
        {
            if (VectorMath.IsWithin(lengthBC, lengthCA, lengthBC * 0.5f))
            {
                // The sign of the cross product gives the turn direction of the triangle. It
                // orders the other two marks so that the region is always built with the same
                // winding.
                if (ab.X * bc.Y - ab.Y * bc.X > 0f)
                    region = new Candidate(third, second, first);
                else
                    region = new Candidate(third, first, second);
            }
        }
        else if (lengthBC > lengthAB && lengthBC > lengthCA)
        {
            if (VectorMath.IsWithin(lengthAB, lengthCA, lengthCA * 0.5f))
            {
                if (bc.X * ca.Y - bc.Y * ca.X > 0f)
                    region = new Candidate(first, third, second);
                else
                    region = new Candidate(first, second, third);
            }
        }
        else if (VectorMath.IsWithin(lengthBC, lengthAB, lengthAB * 0.5f))
        {
            if (ca.X * ab.Y - ca.Y * ab.X > 0f)
                region = new Candidate(second, first, third);
            else
                region = new Candidate(second, third, first);
        }

        if (region != null)
        {
            regions.Add(region);
        }
    }
    #endregion

    #region Region Data Calculations
    private void Align(Corridor mark)
    {
        // A dot product with the unit direction AxisX of at most 0.5 in magnitude means the mark's X
        // axis lies closer to AxisY. It is transposed first, so the flips below work on the
        // matching axis.
        if (VectorMath.IsWithin(mark.UnitX * AxisX, 0f, AlignmentTolerance))
        {
            mark.Transpose();
        }

        // After alignment the mark's X axis points along AxisX and its Y axis along AxisY. This lets
        // the corner names mean the same thing on all three marks.
        if (mark.UnitX * AxisX < 0f)
        {
            FloatPoint corner = mark.TopLeft;
            mark.TopLeft = mark.TopRight;
            mark.TopRight = corner;
            corner = mark.BottomRight;
            mark.BottomRight = mark.BottomLeft;
            mark.BottomLeft = corner;
            mark.UnitX = -mark.UnitX;
        }

        if (mark.UnitY * AxisY < 0f)
        {
            FloatPoint corner = mark.TopLeft;
            mark.TopLeft = mark.BottomRight;
            mark.BottomRight = corner;
            corner = mark.TopRight;
            mark.TopRight = mark.BottomLeft;
            mark.BottomLeft = corner;
            mark.UnitY = -mark.UnitY;
        }
    }

    private void Initialize(Corridor first, Corridor second, Corridor third)
    {
        TopLeftMark = first;
        BottomLeftMark = second;
        TopRightMark = third;

        // TopLeftCenter is the right-angle corner. TopRightCenter comes from the third mark and BottomLeftCenter from the second,
        // so AxisX runs toward TopRightMark and AxisY toward BottomLeftMark.
        TopLeftCenter = first.GetCenter();
        TopRightCenter = third.GetCenter();
        BottomLeftCenter = second.GetCenter();

        AxisX = (TopRightCenter - TopLeftCenter).Normalized;
        AxisY = (BottomLeftCenter - TopLeftCenter).Normalized;

        // Alignment must happen before the scales are read, because they use the aligned widths
        // and heights.
        Align(TopLeftMark);
        Align(BottomLeftMark);
        Align(TopRightMark);

        // Two marks of seven modules each are added, so dividing by 14 gives the module size. For
        // example, widths of 70 and 70 give a module width of 10.
        ModuleWidth = (TopRightMark.AverageWidth + TopLeftMark.AverageWidth) / 14f;
        ModuleHeight = (TopLeftMark.AverageHeight + BottomLeftMark.AverageHeight) / 14f;

        FinderSpacing = (TopLeftCenter - TopRightCenter).Length;
    }
    #endregion

    private class SearchNode
    {
        public Corridor Mark;
        public Offset Direction;
        public SearchNode[] Children;

        public SearchNode(Corridor mark, Offset direction, int childCount)
        {
            Mark = mark;
            Direction = direction;
            Children = new SearchNode[childCount];
        }

        public Offset[] GetChildDirections()
        {
            if (Direction == new Offset(0, 0))
            {
                return AllDirections;
            }
            return new Offset[] { new Offset(-Direction.Y, Direction.X), new Offset(Direction.Y, -Direction.X) };
        }
    }
}

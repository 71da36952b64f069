/*
 * Finds groups of corner marks in a bit layout and turns each found region into a labelled,
 * outlined annotation. ShapeBuilder reads every stepSize-th row and feeds the rows to
 * ContourTracer instances over parallel row ranges. The tracers add to one shared contours list.
 * When a sweep reports found and RepeatUntilStable is set, the rows and the layout are mirrored, a
 * second sweep runs, and the contours it adds are mapped back. Separately, Patch.Triangulate grows
 * a small tree of neighbouring Arc marks around one mark by scanning outward, then keeps each
 * triple whose centers form a near-isosceles triangle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

/// <summary>
/// A corner mark of a symbol, seven modules wide.
/// </summary>
internal class Arc : Corner
{
    /// <summary>
    /// Run proportions 1:1:3:1:1, which add up to the 7 modules that the constructor passes to the
    /// base.
    /// </summary>
    public static readonly int[][] FivePartWeights = { new int[] { 1, 1, 3, 1, 1 } };
    /// <summary>
    /// Proportions 1:3:1, which add up to 5.
    /// </summary>
    public static readonly int[][] ThreePartWeights = { new int[] { 1, 3, 1 } };
    public static readonly int[] TwoPartWeights = { 1, 1 };

    /// <summary>
    /// Converts each OptionalPoint corner to a FloatPoint and fixes the module count at 7.
    /// </summary>
    public Arc(OptionalPoint topLeft, OptionalPoint topRight, OptionalPoint bottomLeft, OptionalPoint bottomRight)
        : base((FloatPoint)topLeft, (FloatPoint)topRight, (FloatPoint)bottomLeft, (FloatPoint)bottomRight, 7)
    { }

    /// <summary>
    /// TryAddPatch wraps each tree node's mark with this constructor before handing it to a Patch,
    /// whose Align then swaps corners and axes.
    /// </summary>
    public Arc(Arc other)
        : base(other)
    { }
}

/// <summary>
/// A symbol region spanned by three corner marks.
/// </summary>
internal class Patch : Contour
{
    #region Fields And Properties
    /// <summary>
    /// The mark passed as FirstArc is the one at the vertex joining the two shorter triangle sides.
    /// SecondArc and ThirdArc are the two ends of the longest side.
    /// </summary>
    public Arc FirstArc;
    public Arc SecondArc;
    public Arc ThirdArc;

    /// <summary>
    /// Module size along the first-to-third direction. It is the average width of those two marks
    /// divided by their 7 modules.
    /// </summary>
    public float ScaleX;
    public float ScaleY;
    /// <summary>
    /// Distance between the centers of the first and third marks.
    /// </summary>
    public float BaseLength;
    /// <summary>
    /// Three points, one per mark, computed in Initialize from the aligned mark corners and a
    /// half-module offset.
    /// </summary>
    public FloatPoint[] Anchors;
    public FloatPoint VertexA;
    public FloatPoint VertexB;
    public FloatPoint VertexC;
    public FloatVector DirectionAB;
    public FloatVector DirectionAC;
    public bool Flipped;

    /// <summary>
    /// A scalar product within this distance of zero counts as perpendicular in Align.
    /// </summary>
    private const float AlignmentTolerance = 0.5f;

    /// <summary>
    /// Widths and heights are read after Align, so they are measured along the patch's own axes.
    /// </summary>
    public float FirstX { get { return FirstArc.Width; } }
    public float FirstY { get { return FirstArc.Height; } }
    public float ThirdX { get { return ThirdArc.Width; } }
    public float ThirdY { get { return ThirdArc.Height; } }
    public float SecondX { get { return SecondArc.Width; } }
    public float SecondY { get { return SecondArc.Height; } }

    private static readonly GridVector Right = new GridVector(1, 0);
    private static readonly GridVector Left = new GridVector(-1, 0);
    /// <summary>
    /// Up decreases Y, so Y grows downward as in image coordinates.
    /// </summary>
    private static readonly GridVector Up = new GridVector(0, -1);
    private static readonly GridVector Down = new GridVector(0, 1);
    /// <summary>
    /// This order fixes the root's child slots as 0 Right, 1 Left, 2 Up, 3 Down. Triangulate pairs
    /// slots 0/1 with 2/3 on that basis.
    /// </summary>
    private static readonly GridVector[] AllDirections = new GridVector[] { Right, Left, Up, Down };
    #endregion

    public Patch(Arc first, Arc second, Arc third)
    {
        // Initialize must run first, because it stores and aligns the marks whose corners are read
        // next.
        Initialize(first, second, third);
        // The corner added to SecondArc.TopLeft is shifted by the vector from the first mark's
        // bottom-left to the third mark's bottom-right. This completes the parallelogram spanned
        // by the three marks.
        SetCorners(SecondArc.TopLeft, SecondArc.TopLeft + (ThirdArc.BottomRight - FirstArc.BottomLeft), FirstArc.BottomLeft, ThirdArc.BottomRight);
    }

    #region Neighbour Search
    /// <summary>
    /// Searches the neighbouring corner marks of the given mark and builds all regions they span.
    /// </summary>
    public static ArrayList Triangulate(EdgeSearcher searcher, ChainMatcher wideScanner, ChainMatcher wideMatcher,
                                        ChainMatcher narrowScanner, ChainMatcher narrowMatcher, Arc origin)
    {
        // The root carries a zero direction, so GetChildDirections gives it all four directions.
        // Every other node gets two slots.
        SubdivisionNode root = new SubdivisionNode(origin, new GridVector(0, 0), 4);
        // Starting at depth 1 builds children at depth 1, grandchildren at depth 2 and
        // great-grandchildren at depth 3. Expansion stops there because depth 3 fails the depth <
        // 3 test.
        Expand(searcher, wideScanner, wideMatcher, narrowScanner, narrowMatcher, root, 1);

        ArrayList patches = new ArrayList();

        // Each triple here is an L: the root, a neighbour in one direction, and that neighbour's
        // neighbour found perpendicular to it.
        for (int childIndex = 0; childIndex < 4; childIndex++)
        {
            SubdivisionNode child = root.Children[childIndex];
            if (child == null)
                continue;

            for (int grandChildIndex = 0; grandChildIndex < 2; grandChildIndex++)
            {
                if (child.Children[grandChildIndex] != null)
                {
                    TryAddPatch(searcher, patches, root, child, child.Children[grandChildIndex]);
                }
            }
        }

        // Each triple here has the root at the corner, with one horizontal neighbour (slot 0 or 1)
        // and one vertical neighbour (slot 2 or 3).
        if (root.Children[0] != null)
        {
            if (root.Children[2] != null)
                TryAddPatch(searcher, patches, root, root.Children[0], root.Children[2]);
            if (root.Children[3] != null)
                TryAddPatch(searcher, patches, root, root.Children[0], root.Children[3]);
        }

        if (root.Children[1] != null)
        {
            if (root.Children[2] != null)
                TryAddPatch(searcher, patches, root, root.Children[1], root.Children[2]);
            if (root.Children[3] != null)
                TryAddPatch(searcher, patches, root, root.Children[1], root.Children[3]);
        }

        return patches;
    }

    private static void Expand(EdgeSearcher searcher, ChainMatcher wideScanner, ChainMatcher wideMatcher,
                               ChainMatcher narrowScanner, ChainMatcher narrowMatcher, SubdivisionNode node, int depth)
    {
        int childIndex = 0;

        // childIndex advances even when no mark is found. Slot numbers therefore always match the
        // position in the direction list, and empty slots stay null.
        foreach (GridVector direction in node.GetChildDirections())
        {
            Arc found = FindNeighbor(searcher, wideScanner, wideMatcher, narrowScanner, narrowMatcher, node.Shape, direction);

            if (found != null)
            {
                if (direction == Up || direction == Down)
                {
                    // Marks found above or below are transposed. Align later corrects the
                    // orientation again against the triangle's directions.
                    found.Transpose();
                }

                node.Children[childIndex] = new SubdivisionNode(found, direction, 2);

                if (depth < 3)
                {
                    Expand(searcher, wideScanner, wideMatcher, narrowScanner, narrowMatcher, node.Children[childIndex], depth + 1);
                }
            }

            childIndex++;
        }
    }

    private static Arc FindNeighbor(EdgeSearcher searcher, ChainMatcher wideScanner, ChainMatcher wideMatcher,
                                    ChainMatcher narrowScanner, ChainMatcher narrowMatcher, Arc origin, GridVector direction)
    {
        LineWalker walker = null;
        FloatPoint start = new FloatPoint(0f, 0f);
        FloatPoint end = new FloatPoint(0f, 0f);

        // For each direction, the walker follows the origin's axis toward that side. start and end
        // bound the origin's edge on that side, where the probe points are placed.
        if (direction == Right)
        {
            walker = new LineWalker((OptionalPoint)origin.TopLeft, (OptionalPoint)origin.TopRight);
            start = origin.TopRight;
            end = origin.BottomRight;
        }
        else if (direction == Left)
        {
            walker = new LineWalker((OptionalPoint)origin.TopRight, (OptionalPoint)origin.TopLeft);
            start = origin.TopLeft;
            end = origin.BottomLeft;
        }
        else if (direction == Up)
        {
            walker = new LineWalker((OptionalPoint)origin.TopLeft, (OptionalPoint)origin.BottomLeft);
            start = origin.BottomLeft;
            end = origin.BottomRight;
        }
        else if (direction == Down)
        {
            walker = new LineWalker((OptionalPoint)origin.BottomLeft, (OptionalPoint)origin.TopLeft);
            start = origin.TopLeft;
            end = origin.TopRight;
        }

        // The midpoint is tried first. The other two fractions add up to 1, so they sit
        // symmetrically about the middle of the edge.
        float[] fractions = new float[] { 0.5f, 0.35714287f, 0.64285713f };
        FloatVector span = start - end;
        // The squared edge length sets the minimum distance for the wide pass.
        float spanSquared = span.LengthSquared;

        WideRingDetector wideDetector = new WideRingDetector();

        foreach (float fraction in fractions)
        {
            // A fraction of 0.5 gives the midpoint of start and end. Larger fractions move the
            // probe toward start.
            FloatPoint probe = start * fraction + end * (1f - fraction);
            walker.MoveThrough((OptionalPoint)probe);
            wideScanner.StartFrom(walker, false, -1);

            Arc candidate = null;

            while (candidate == null && wideScanner.Next() > -1)
            {
                OptionalPoint runStart = wideScanner.StartPoint;
                OptionalPoint runEnd = wideScanner.EndPoint;

                span = start - (FloatPoint)runStart;

                // A run is rejected when its squared distance from start is below 0.8 of the
                // squared edge length. For example, with an edge of 20 (squared 400), runs
                // starting closer than √320 ≈ 17.9 are skipped.
                if (!(span.LengthSquared < spanSquared * 0.8f))
                {
                    Corner corner = Corner.Locate(searcher, runStart, runEnd, wideMatcher, wideDetector);

                    if (corner != null)
                    {
                        // Corner.Locate's result is cast to Arc, so the located corner must be an
                        // Arc instance.
                        candidate = (Arc)corner;

                        if (candidate != null && !IsSimilarSize(origin, candidate))
                        {
                            candidate = null;
                        }

                        if (candidate != null)
                        {
                            // The first match that passes the size check ends the search. Later
                            // probes and the narrow pass are not tried.
                            return candidate;
                        }
                    }
                }
            }
        }

        // The narrow pass runs only when the wide pass found nothing at any of the three probes.
        // This pass has no distance filter.
        NarrowRingDetector narrowDetector = new NarrowRingDetector();

        foreach (float fraction in fractions)
        {
            FloatPoint probe = start * fraction + end * (1f - fraction);
            walker.MoveThrough((OptionalPoint)probe);
            narrowScanner.StartFrom(walker, false, -1);

            Arc candidate = null;

            while (candidate == null && narrowScanner.Next() > -1)
            {
                OptionalPoint runStart = narrowScanner.StartPoint;
                OptionalPoint runEnd = narrowScanner.EndPoint;

                Corner corner = Corner.Locate(searcher, runStart, runEnd, narrowMatcher, narrowDetector);

                if (corner != null)
                {
                    candidate = (Arc)corner;

                    if (candidate != null && !IsSimilarSize(origin, candidate))
                    {
                        candidate = null;
                    }

                    if (candidate != null)
                    {
                        return candidate;
                    }
                }
            }
        }

        return null;
    }

    private static bool IsSimilarSize(Arc reference, Arc candidate)
    {
        // Any one of four comparisons is enough, including width against height, so a rotated
        // candidate still matches. With a reference width of 20, the tolerance is 4, so a
        // candidate height of 23 passes.
        return Tolerance.IsWithin(reference.Width, candidate.Width, reference.Width * 0.2f)
            || Tolerance.IsWithin(reference.Height, candidate.Height, reference.Height * 0.2f)
            || Tolerance.IsWithin(reference.Width, candidate.Height, reference.Width * 0.2f)
            || Tolerance.IsWithin(reference.Height, candidate.Width, reference.Height * 0.2f);
    }

    private static void TryAddPatch(EdgeSearcher searcher, ArrayList patches, SubdivisionNode firstNode,
                                    SubdivisionNode secondNode, SubdivisionNode thirdNode)
    {
        // Wrapping each node's mark in a new Arc lets the Patch's Align act on these instances and
        // not on the tree's own Arc objects.
        Arc first = new Arc(firstNode.Shape);
        Arc second = new Arc(secondNode.Shape);
        Arc third = new Arc(thirdNode.Shape);

        FloatPoint a = first.GetCenter();
        FloatPoint b = second.GetCenter();
        FloatPoint c = third.GetCenter();

        FloatVector ab = a - b;
        FloatVector bc = b - c;
        FloatVector ca = c - a;

        float lengthAB = ab.Length;
        float lengthBC = bc.Length;
        float lengthCA = ca.Length;

        Patch patch = null;

        // The side with the greatest length is found first. The other two sides must then be
        // within 50% of each other, and the vertex opposite the longest side becomes the Patch's
        // first mark.
        if (lengthAB > lengthBC && lengthAB > lengthCA)
        {
            if (Tolerance.IsWithin(lengthBC, lengthCA, lengthBC * 0.5f))
            {
                // The sign of the 2D cross product of two sides picks the order of the other two
                // marks. That order sets which one becomes the patch's X direction (third) and
                // which its Y direction (second).
                if (ab.X * bc.Y - ab.Y * bc.X > 0f)
                    patch = new Patch(third, second, first);
                else
                    patch = new Patch(third, first, second);
            }
        }
        else if (lengthBC > lengthAB && lengthBC > lengthCA)
        {
            // Example: with centers a=(0,0), b=(10,0) and c=(0,10), BC ≈ 14.1 is longest and AB =
            // CA = 10. The cross product is 10·10 − (−10)·0 = 100 > 0, so Patch(a, c, b) is built,
            // with DirectionAB = (1,0) and DirectionAC = (0,1).
            if (Tolerance.IsWithin(lengthAB, lengthCA, lengthCA * 0.5f))
            {
                if (bc.X * ca.Y - bc.Y * ca.X > 0f)
                    patch = new Patch(first, third, second);
                else
                    patch = new Patch(first, second, third);
            }
        }
        else if (Tolerance.IsWithin(lengthBC, lengthAB, lengthAB * 0.5f))
        {
            if (ca.X * ab.Y - ca.Y * ab.X > 0f)
                patch = new Patch(second, first, third);
            else
                patch = new Patch(second, third, first);
        }

        if (patch != null)
        {
            patches.Add(patch);
        }
    }
    #endregion

    #region Region Data Calculations
    private void Align(Arc arc)
    {
        // When the mark's X axis is nearly perpendicular to the first-to-third direction, the mark
        // is transposed so that its X axis runs along that direction.
        bool perpendicular = Tolerance.IsWithin(arc.AxisX * DirectionAB, 0f, AlignmentTolerance);

        if (perpendicular)
        {
            arc.Transpose();
        }

        float projection = arc.AxisX * DirectionAB;

        // A negative projection means the X axis points backward. Swapping the left and right
        // corners and negating AxisX makes it point from the first mark toward the third.
        if (projection < 0f)
        {
            arc.TopLeft.Swap(ref arc.TopRight);
            arc.BottomLeft.Swap(ref arc.BottomRight);
            arc.AxisX *= -1f;
        }

        // In the same way, the Y axis is made to point from the first mark toward the second.
        if (arc.AxisY * DirectionAC < 0f)
        {
            arc.TopLeft.Swap(ref arc.BottomLeft);
            arc.TopRight.Swap(ref arc.BottomRight);
            arc.AxisY *= -1f;
        }
    }

    private void Initialize(Arc first, Arc second, Arc third)
    {
        FirstArc = first;
        SecondArc = second;
        ThirdArc = third;

        VertexA = first.GetCenter();
        // VertexB takes the third mark's center and VertexC the second's, so DirectionAB points
        // toward the third mark.
        VertexB = third.GetCenter();
        VertexC = second.GetCenter();

        DirectionAB = (VertexB - VertexA).Normalized;
        DirectionAC = (VertexC - VertexA).Normalized;

        // Alignment has to come before the scale computations, because ScaleX and ScaleY read
        // widths and heights along the patch axes.
        Align(FirstArc);
        Align(SecondArc);
        Align(ThirdArc);

        // Example: first and third widths of 21 each give (21+21)/14 = 3 per module.
        ScaleX = (ThirdX + FirstX) / 14f;
        ScaleY = (FirstY + SecondY) / 14f;

        // This offset is half a module along each patch axis.
        FloatVector offset = DirectionAB * (ScaleX / 2f) + DirectionAC * (ScaleY / 2f);

        Anchors = new FloatPoint[3];
        Anchors[0] = first.TopRight - offset;
        // (offset.Y, −offset.X) is the offset turned a quarter turn. The next line uses the
        // opposite quarter turn.
        Anchors[1] = third.TopLeft + new FloatVector(offset.Y, -offset.X);
        Anchors[2] = second.BottomRight + new FloatVector(-offset.Y, offset.X);

        BaseLength = (VertexA - VertexB).Length;
    }
    #endregion

    /// <summary>
    /// A node holds a found mark, the direction it was found in from its parent, and fixed child
    /// slots (4 at the root, 2 elsewhere).
    /// </summary>
    private class SubdivisionNode
    {
        public Arc Shape;
        public GridVector Direction;
        public SubdivisionNode[] Children;

        public SubdivisionNode(Arc shape, GridVector direction, int childCount)
        {
            Shape = shape;
            Direction = direction;
            Children = new SubdivisionNode[childCount];
        }

        public GridVector[] GetChildDirections()
        {
            if (Direction == new GridVector(0, 0))
            {
                return AllDirections;
            }
            // The two perpendicular directions: for Right (1,0) these are (0,1) Down and (0,-1)
            // Up.
            return new GridVector[] { new GridVector(-Direction.Y, Direction.X), new GridVector(Direction.Y, -Direction.X) };
        }
    }
}

/// <summary>
/// Finds symbol regions in the layout and turns them into annotations.
/// </summary>
internal class ShapeBuilder : CodecBase
{
    #region fields
    private int width;
    private int height;
    private bool mergeSplitGroups;
    /// <summary>
    /// The mirrored second sweep is enabled by default.
    /// </summary>
    private bool repeatUntilStable = true;
    /// <summary>
    /// Only rows that are multiples of this value are read and traced. A value of 1 reads every
    /// row.
    /// </summary>
    protected int stepSize = 1;
    private EdgeSearcher searcher;
    /// <summary>
    /// Shared by all tracers in SweepRows. It is also read in DetectShapes and IsNested.
    /// </summary>
    private LinkedList<Contour> contours;

    public bool MergeSplitGroups
    {
        get { return mergeSplitGroups; }
        set { mergeSplitGroups = value; }
    }

    public bool RepeatUntilStable
    {
        get { return repeatUntilStable; }
        set { repeatUntilStable = value; }
    }
    #endregion

    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.QrCode;
    }

    protected override Annotation5[] CreateSegments()
    {
        // The dimensions are cached here because DetectShapes and SweepRows size their work from
        // height.
        width = Layout.Width;
        height = Layout.Height;
        return DetectShapes();
    }

    private Annotation5[] DetectShapes()
    {
        searcher = new EdgeSearcher(Layout);
        contours = new LinkedList<Contour>();

        BitSet[] rows = new BitSet[height];

        for (int row = 0; row < height; row += stepSize)
        {
            rows[row] = Layout.GetRow(row);
        }

        bool found = false;
        SweepRows(rows, out found);

        // The second sweep runs only if the first one reported found.
        if (RepeatUntilStable & found)
        {
            // Reversing every row and mirroring the layout makes the second sweep see the
            // horizontally mirrored image.
            for (int row = 0; row < rows.Length; row++)
            {
                rows[row].Reverse();
            }

            Layout.Mirror();

            // Marking every existing contour means that, after the sweep, only contours added by
            // the mirrored pass remain unmarked.
            foreach (Contour existing in contours)
            {
                existing.Marked = true;
            }

            SweepRows(rows, out found);

            // Unmarked contours were found in mirrored coordinates, so their corners are mapped
            // back. Marked ones are only reset.
            foreach (Contour contour in contours)
            {
                if (!contour.Marked)
                {
                    contour.TopLeft = MirrorX(contour.TopLeft, searcher.Width);
                    contour.TopRight = MirrorX(contour.TopRight, searcher.Width);
                    contour.BottomLeft = MirrorX(contour.BottomLeft, searcher.Width);
                    contour.BottomRight = MirrorX(contour.BottomRight, searcher.Width);
                }
                else
                {
                    contour.Marked = false;
                }
            }
        }

        List<Annotation5> annotations = new List<Annotation5>();

        foreach (Contour contour in contours)
        {
            // A contour is skipped when its center lies inside a contour earlier in the list.
            if (IsNested(contour))
                continue;

            Annotation5 annotation = new Annotation5();
            annotation.Kind = ShapeKind.QrCode;

            StringBuilder text = new StringBuilder();

            if (contour.Values != null)
            {
                foreach (Value value in contour.Values)
                {
                    string part = value.ToString();
                    text.Append(part);

                    // A value starting with the table prefix carries Row and Column. Row is the
                    // text from offset 6 up to the first marker. Column is the text from four
                    // characters past that marker up to the second marker. Convert.ToInt32 throws
                    // if either slice is not a number.
                    if (part.StartsWith(StringTable.Get(310951)))
                    {
                        int rowEnd = part.IndexOf(StringTable.Get(310974));
                        int columnEnd = part.IndexOf(StringTable.Get(310971));

                        annotation.Row = Convert.ToInt32(part.Substring(6, rowEnd - 6));
                        annotation.Column = Convert.ToInt32(part.Substring(rowEnd + 4, columnEnd - (rowEnd + 4)));
                    }
                }
            }

            annotation.Label = text.ToString();
            annotation.Highlight = Color.Blue;
            // The first point is repeated so that the outline is a closed polygon.
            annotation.Outline = new Point[]
            {
                (Point)contour.TopLeft,
                (Point)contour.TopRight,
                (Point)contour.BottomRight,
                (Point)contour.BottomLeft,
                (Point)contour.TopLeft
            };

            // Point type 0 starts the figure and 1 adds line segments. Bounds is the rounded
            // bounding box of that path.
            byte[] pointTypes = new byte[] { 0, 1, 1, 1, 1 };
            GraphicsPath path = new GraphicsPath(annotation.Outline, pointTypes);
            annotation.Bounds = Rectangle.Round(path.GetBounds());
            annotation.Scale = contour.Score;

            annotations.Add(annotation);
        }

        // Sorting by the first outline point, Y before X, gives top-to-bottom, then left-to-right
        // order.
        annotations.Sort((first, second) =>
        {
            Point firstPoint = first.Outline[0];
            Point secondPoint = second.Outline[0];

            int result = firstPoint.Y.CompareTo(secondPoint.Y);
            if (result == 0)
            {
                result = firstPoint.X.CompareTo(secondPoint.X);
            }
            return result;
        });

        // Column acts as a group size and Row as a 1-based position in the group. For example,
        // three annotations with Column 3 and Rows 1, 2 and 3 fill one group and merge into one
        // annotation.
        if (mergeSplitGroups)
        {
            List<Annotation5> merged = new List<Annotation5>();
            SortedDictionary<int, Annotation5[]> groups = new SortedDictionary<int, Annotation5[]>();

            foreach (Annotation5 annotation in annotations)
            {
                // A Column of -1, or one outside 1..annotations.Count, keeps the annotation as it
                // is.
                if (annotation.Column != -1 && (annotation.Column < 1 || annotation.Column > annotations.Count))
                {
                    merged.Add(annotation);
                }
                else if (annotation.Column != -1)
                {
                    if (!groups.ContainsKey(annotation.Column))
                    {
                        groups.Add(annotation.Column, new Annotation5[annotation.Column]);
                    }

                    if (annotation.Row >= 1 && annotation.Row <= annotation.Column)
                    {
                        // When two annotations share a Row and Column, the later one in sorted
                        // order overwrites the slot.
                        groups[annotation.Column][annotation.Row - 1] = annotation;
                    }
                }
                else
                {
                    merged.Add(annotation);
                }
            }

            // SortedDictionary yields the groups in ascending Column order. Merged groups are
            // appended after all ungrouped annotations.
            foreach (Annotation5[] group in groups.Values)
            {
                bool complete = true;

                foreach (Annotation5 part in group)
                {
                    if (part == null)
                    {
                        complete = false;
                    }
                }

                if (complete)
                {
                    Annotation5 combined = new Annotation5();

                    int left = int.MaxValue;
                    int top = int.MaxValue;
                    int right = int.MinValue;
                    int bottom = int.MinValue;

                    combined.Label = "";
                    combined.Scale = 1f;

                    foreach (Annotation5 part in group)
                    {
                        int textStart = part.Label.IndexOf(StringTable.Get(310971));
                        // The text after the marker, skipping 9 characters from its start, is
                        // appended in Row order. Bounds become the union of all part outlines, and
                        // Scale becomes the product of the parts' scales.
                        combined.Label += part.Label.Substring(textStart + 9);
                        ExtendBounds(part.Outline, ref left, ref top, ref right, ref bottom);
                        combined.Scale *= part.Scale;
                    }

                    combined.Outline = new Point[]
                    {
                        new Point(left, top),
                        new Point(right, top),
                        new Point(right, bottom),
                        new Point(left, bottom),
                        new Point(left, top)
                    };
                    combined.Highlight = Color.Blue;

                    merged.Add(combined);
                }
                else
                {
                    // An incomplete group falls back to its filled parts, in Row order.
                    foreach (Annotation5 part in group)
                    {
                        if (part != null)
                        {
                            merged.Add(part);
                        }
                    }
                }
            }

            annotations = merged;
        }

        return annotations.ToArray();
    }

    private void SweepRows(BitSet[] rows, out bool found)
    {
        bool changed = false;

        bool useThreads = Layout.UseThreads;
        // Ranges count sampled rows, and each index is later multiplied by stepSize. Without
        // threads, a single thread takes everything as one chunk.
        int rangeCount = height / stepSize;
        int chunkSize = 30;
        int threadCount = -1;

        if (!useThreads)
        {
            threadCount = 1;
            chunkSize = int.MaxValue;
        }

        Parallel.ParallelForRanges(0, rangeCount, threadCount, chunkSize, range =>
        {
            // Each range gets its own tracer, which shares searcher, Layout and contours with the
            // others. Encoding is passed as null when it is the same instance as Latin1.
            ContourTracer tracer = new ContourTracer(searcher, Layout, contours, ReferenceEquals(Latin1, Encoding) ? null : Encoding);

            // Each tracer also re-reads up to five sampled rows before its range, so it sees the
            // rows just above its range.
            for (int index = Math.Max(0, range.Start - 5); index < range.End; index++)
            {
                // When Attempts is positive, rows stop being traced once contours holds that many
                // entries.
                if (Attempts <= 0 || contours.Count < Attempts)
                {
                    int row = index * stepSize;
                    tracer.AddSegments(row, rows[row]);
                }

                if (HasTimedOut())
                    break;
            }

            // If any tracer reports Failed, found is set for the caller.
            if (tracer.Failed)
            {
                changed = true;
            }
        });

        // The timeout is checked again after all ranges and turned into an exception, so partial
        // results are not returned.
        if (HasTimedOut())
        {
            throw new EngineStateException();
        }

        found = changed;
    }

    private FloatPoint MirrorX(FloatPoint point, int layoutWidth)
    {
        // Example: with a width of 100, X = 10 maps to 89, and applying this again gives 10.
        point.X = layoutWidth - point.X - 1f;
        return point;
    }

    /// <summary>
    /// Callers start from int.MaxValue and int.MinValue, so the first point sets all four bounds.
    /// </summary>
    private void ExtendBounds(Point[] points, ref int left, ref int top, ref int right, ref int bottom)
    {
        foreach (Point point in points)
        {
            if (left > point.X)
                left = point.X;
            if (top > point.Y)
                top = point.Y;
            if (right < point.X)
                right = point.X;
            if (bottom < point.Y)
                bottom = point.Y;
        }
    }

    private bool IsNested(Contour contour)
    {
        // Only contours before this one in list order are checked. The walk stops at the contour
        // itself, so the first contour is never nested.
        for (LinkedListNode<Contour> node = contours.First; node != null; node = node.Next)
        {
            if (ReferenceEquals(node.Value, contour))
                break;

            if (node.Value.Contains((OptionalPoint)((contour.TopLeft + contour.BottomRight) / 2f)))
                return true;
        }
        return false;
    }
}

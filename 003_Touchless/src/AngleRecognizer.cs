/*
 * Scans every Scale-th row of the layout for ranges that match the pattern table and merges ranges
 * that line up across rows into candidates. It then turns finished candidates into contours, and
 * each contour into a blue outlined annotation. After each row, candidates reported stale by
 * Candidate.ExtractStale are processed; those still open after the last row are processed at the
 * end. MakePattern checks a candidate's span and skips probes inside known contours. It then
 * measures edge alignment and needs a clear run past the stroke before the finder builds a
 * contour. Timeout checks throughout throw EngineStateException.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

internal class AngleRecognizer : CodecBase
{
    /// <summary>
    /// A candidate is kept only if LastRow minus FirstRow exceeds this, so rows 0 to 2 are rejected
    /// and rows 0 to 3 pass.
    /// </summary>
    protected int MinSpan = 2;
    /// <summary>
    /// Lower bound on the cosine computed in MakePattern; a value of 0.7 or less drops the
    /// candidate.
    /// </summary>
    protected float MinAlignment = 0.7F;
    protected float MaxStrokeWidthRatio = 10F;

    protected EdgeSearcher walker;
    /// <summary>
    /// Cleared at the start of each CreateSegments and used by MakePattern to skip probes that fall
    /// inside a contour already found.
    /// </summary>
    protected LinkedList<Contour> contours = new LinkedList<Contour>();

    #region Conditional patterns
    private int[][] patterns = new int[][]
    {
        new int[] {3, 2, 1, 1},
        new int[] {2, 2, 2, 1},
        new int[] {2, 1, 2, 2},
        new int[] {1, 4, 1, 1},
        new int[] {1, 1, 3, 2},
        new int[] {1, 2, 3, 1},
        new int[] {1, 1, 1, 4},
        new int[] {3, 1, 1, 2}
    };
    #endregion

    private IEdgeScanner scanner;
    private ContourFinder finder = new ContourFinder();

    public override ShapeKind GetVersionCode()
    {
        return ShapeKind.angle_search;
    }

    protected override Annotation5[] CreateSegments()
    {
        walker = new EdgeSearcher(Layout);
        contours.Clear();
        scanner = new EdgeScanner(patterns, true, true, 2, -1f, -1f);
        LinkedList<Candidate> lines = new LinkedList<Candidate>();
        for (int i = 0; i < Layout.Height; i += Scale)
        {
            if (HasTimedOut())
                throw new EngineStateException();
            BitSet row = Layout.GetRow(i);
            scanner.Scan(row);
            SweepRange range;
            while ((range = scanner.NextRange()) != null)
            {
                OptionalPoint start = new OptionalPoint(scanner.Start, i);
                OptionalPoint end = new OptionalPoint(scanner.End, i);
                // Finding relies on Candidate equality; a match is extended and a miss becomes a
                // new MergedCandidate.
                LinkedListNode<Candidate> node = lines.Find(new Candidate(range, start.X, end.X, i));
                if (node != null)
                {
                    // The row check stops a candidate from being extended twice when two ranges in
                    // the same row match it.
                    if (node.Value.LastRow != i)
                        ((MergedCandidate)node.Value).Extend(start.X, end.X, i);
                }
                else
                    lines.AddLast(new MergedCandidate(range, start.X, end.X, i));
            }

            foreach (Candidate line in Candidate.ExtractStale(lines, i))
            {
                MakePattern((MergedCandidate)line);
                if (HasTimedOut())
                    throw new EngineStateException();
            }
        }


        // Candidates never reported stale are processed once every row has been scanned.
        foreach (Candidate line in lines)
        {
            MakePattern((MergedCandidate)line);
            if (HasTimedOut())
                throw new EngineStateException();
        }

        Annotation5[] p = new Annotation5[contours.Count];
        int i2 = 0;
        foreach (Contour v in contours)
        {
            Annotation5 annotation = new Annotation5();
            annotation.Kind = ShapeKind.angle_search;
            // BottomLeft is repeated so the outline closes, giving the five points that the five
            // path types below describe.
            annotation.Outline = new Point[] { (Point)v.BottomLeft, (Point)v.BottomRight, (Point)v.TopRight, (Point)v.TopLeft, (Point)v.BottomLeft };
            annotation.Highlight = Color.Blue;
            byte[] types = new byte[] { (byte)PathPointType.Start,
                                        (byte)PathPointType.Line,
                                        (byte)PathPointType.Line,
                                        (byte)PathPointType.Line, (byte)PathPointType.Line};
            annotation.Bounds = Rectangle.Round(new GraphicsPath(annotation.Outline, types).GetBounds());
            // Falls back to a string table entry when the contour carries no values.
            annotation.Label = v.Values != null ? v.Values[0].ToString() : StringTable.Get(347685);
            annotation.Scale = v.Score;
            p[i2++] = annotation;
        }

        return p;
    }

    private void MakePattern(MergedCandidate candidate)
    {
        int diff = candidate.LastRow - candidate.FirstRow;
        if (diff <= MinSpan)
            return;

        #region point extraction
        OptionalPoint lower;
        OptionalPoint middle;
        candidate.GetLowerMiddle(out lower, out middle);

        OptionalPoint probe = lower;
        #endregion
        // The probe sits one average spread to the right of the lower point; singe is a seventh of
        // the spread, so a spread of 21 gives 3.
        probe.X += (int)candidate.AverageSpread();
        float singe = candidate.AverageSpread() / 7f;


        foreach (Contour contour in contours)
            if (contour.Contains(probe))
                return;

        ContourWalker contourWalker = new ContourWalker(walker);
        contourWalker.Start(lower, new GridVector(-1, 0), singe, true);
        FloatPoint first = contourWalker.StartPoint();
        FloatPoint second = contourWalker.EndPoint();

        FloatVector edge = first - second;
        edge = edge.Normalized;
        FloatVector direction = new FloatVector(-edge.Y, edge.X);
        // Cosine of the edge normal's angle: a normal at 0 radians gives 1 and passes, while one
        // at about 1.047 radians gives 0.5 and fails.
        float angle = (float)Math.Cos(direction.Angle);

        if (!(angle > MinAlignment))
            return;

        float singe2 = singe * angle;
        LineWalker ppq = new LineWalker((FloatPoint)lower, -direction);
        // Steps backward along the normal out of the black stroke before measuring the white run.
        while (walker.InBounds(ppq.Current) && walker.IsBlack(ppq.Current))
            ppq.Next();

        bool found = true;
        // The walk ends with found still true at the layout edge or once the distance reaches
        // MaxStrokeWidthRatio times singe2, e.g. 24 for singe2 of 2.4. Black met earlier clears
        // found and drops the candidate.
        while (found && walker.InBounds(ppq.Current))
        {
            GridVector diff2 = ppq.Current - lower;
            if (!(diff2.Length < MaxStrokeWidthRatio * singe2))
                break;

            if (walker.IsBlack(ppq.Current))
                found = false;
            else
                ppq.Next();
        }
        if (!found)
            return;

        // The scaled module size is stored on the range before the finder reads it.
        candidate.Range.Step = singe2;

        // Build can return null, and only non-null contours are kept.
        Contour v = finder.Build(walker, first, second, candidate.Range);
        if (v != null)
            contours.AddLast(v);
    }
}

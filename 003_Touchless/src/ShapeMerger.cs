/*
 * Builds merged strips on top of the positive-mode shapes. For every base shape, MergeRun walks
 * its first side and measures how far a perpendicular probe reaches at each step. Each stretch of
 * deep enough probes becomes a quad, which absorbs earlier strips whose ends lie close and whose
 * joining band is mostly non-black. Strips whose first side ends shorter than maxGap are removed,
 * and the shapes list is rebuilt on each BuildShapes call.
 */
using System;
using System.Linq;
using System.Text;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections;

class ShapeMerger : PositiveMode
{
    private ArrayList shapes;
    public int MinRunLength
    {
        get { return minRun; }
        set { minRun = value; }
    }
    public int MaxRunLength
    {
        get { return maxRun; }
        set { maxRun = value; }
    }

    /// <summary>
    /// A step belongs to a strip when its probe depth reaches minRun. maxRun caps both the probe
    /// and the strip width.
    /// </summary>
    private int minRun = 20, maxRun = 40;
    public override ShapeKind Kind()
    {
        return ShapeKind.Merged;
    }
    protected override Annotation5[] BuildShapes()
    {
        Annotation5[] result = base.BuildShapes();
        shapes = new ArrayList();
        foreach (Annotation5 feature in result)
        {
            OptionalPoint start = (OptionalPoint)feature.Outline[0];
            OptionalPoint end = (OptionalPoint)feature.Outline[1];
            MergeRun(start, end);
        }
        // Iterates backwards so RemoveAt does not shift entries not yet visited. A strip whose
        // first side rounds to fewer than maxGap pixels is dropped.
        for (int i = shapes.Count - 1; i >= 0; i--)
        {
            Annotation5 shape = (Annotation5)shapes[i];
            OptionalPoint p0 = (OptionalPoint)shape.Outline[0];
            OptionalPoint p1 = (OptionalPoint)shape.Outline[1];
            if ((int)Math.Round((p1 - p0).Length) < maxGap)
                shapes.RemoveAt(i);
        }
        return (Annotation5[])shapes.ToArray(typeof(Annotation5));
    }
    private void MergeRun(OptionalPoint a, OptionalPoint b)
    {
        FloatVector dir = (FloatVector)(b - a);
        dir = dir.Normalized;
        // across is the unit perpendicular along which each probe walks from points on the side.
        FloatVector across = dir.Perpendicular;
        LineWalker probe = new LineWalker((FloatPoint)a, across);
        LineWalker walker = new LineWalker(a, b);
        OptionalPoint[] starts = new OptionalPoint[walker.StepCount + 1];
        int[] depths = new int[walker.StepCount + 1];
        int n = 0;
        while (!walker.EOL())
        {
            int depth = 0;
            starts[n] = walker.Current;
            probe.MoveTo(walker.Current);
            probe.Next();
            // The probe first crosses up to maxGap black pixels, then continues through non-black
            // pixels until depth reaches maxRun or it leaves the image. For example, 3 black then
            // 30 clear pixels with maxRun 40 gives 33.
            while (searcher.IsInside(probe.Current) && searcher.IsBlack(probe.Current) && depth < maxGap)
            {
                probe.Next();
                depth++;
            }
            while (searcher.IsInside(probe.Current) && !searcher.IsBlack(probe.Current) && depth < maxRun)
            {
                probe.Next();
                depth++;
            }
            depths[n] = depth;
            walker.Next();
            n++;
        }
        int runStart = 0;
        // Runs one index past the end so that a run reaching the last step is closed. Any index
        // with depth below minRun ends the run from runStart up to n.
        for (n = 0; n <= depths.Length; n++)
        {
            if (n != depths.Length && depths[n] >= minRun)
                continue;
            if (n > runStart)
            {
                int width = maxRun;
                // Width is the smallest depth over the run with maxGap steps trimmed at each end,
                // starting from maxRun. A run no longer than 2*maxGap keeps width maxRun.
                for (int y = runStart + maxGap; y < n - maxGap; y++)
                {
                    if (width > depths[y])
                        width = depths[y];
                }
                GridVector offset = (GridVector)(across * (float)width);
                OptionalPoint[] corners = new OptionalPoint[] { starts[runStart], starts[n - 1], starts[n - 1] + offset, starts[runStart] + offset };
                // Scans earlier strips from the end so RemoveAt is safe. A strip joined at the new
                // start lends its start, one joined at the new end lends its end, and the width
                // shrinks to the smaller of the two.
                for (int z = shapes.Count - 1; z >= 0; z--)
                {
                    Annotation5 other = (Annotation5)shapes[z];
                    OptionalPoint otherStart = (OptionalPoint)other.Outline[0];
                    OptionalPoint otherEnd = (OptionalPoint)other.Outline[1];
                    OptionalPoint otherCorner = (OptionalPoint)other.Outline[2];
                    // Joins when the new start lies within maxGap of the other strip's end and the
                    // band between them passes IsRunClear.
                    if ((int)(corners[0] - otherEnd).Length < maxGap && IsRunClear(corners[0], otherEnd, across, width))
                    {
                        float side = (otherCorner - otherEnd).Length;
                        float limit = width > side ? side : width;
                        offset = (GridVector)(across * limit);
                        width = (int)limit;
                        corners[0] = otherStart;
                        corners[2] = corners[1] + offset;
                        corners[3] = corners[0] + offset;
                        shapes.RemoveAt(z);
                    }
                    else if ((int)(corners[1] - otherStart).Length < maxGap && IsRunClear(corners[1], otherStart, across, width))
                    {
                        // Symmetric case at the new strip's end, taking the other strip's end as
                        // the new end corner.
                        float side = (otherCorner - otherEnd).Length;
                        float limit = width > side ? side : width;
                        offset = (GridVector)(across * limit);
                        width = (int)limit;
                        corners[1] = otherEnd;
                        corners[2] = corners[1] + offset;
                        corners[3] = corners[0] + offset;
                        shapes.RemoveAt(z);
                    }
                }
                Annotation5 f = new Annotation5();
                f.Kind = ShapeKind.Merged;
                f.Label = StringTable.GetString(345255);
                f.Outline = new Point[] { (Point)corners[0], (Point)corners[1], (Point)corners[2], (Point)corners[3], (Point)corners[0] };
                f.Highlight = Color.Blue;
                // Types 0 and 1 are start and line, the same closed five-point layout SearchLine
                // uses.
                f.Bounds = Rectangle.Round(new GraphicsPath(f.Outline, new Byte[] { 0, 1, 1, 1, 1 }).GetBounds());
                shapes.Add(f);
            }
            runStart = n + 1;
        }
    }
    /// <summary>
    /// Walks from a to b and at each point probes depth pixels along across, counting black ones.
    /// The band is clear when the total is under half of depth; depth 30 allows at most 14 hits
    /// over the whole band.
    /// </summary>
    private bool IsRunClear(OptionalPoint a, OptionalPoint b, FloatVector across, int depth)
    {
        int hits = 0;
        LineWalker along = new LineWalker(a, b);
        LineWalker probe = new LineWalker((FloatPoint)along.Current, across);
        while (!along.EOL())
        {
            probe.MoveTo(along.Current);
            for (int i = 0; i < depth; i++)
            {
                if (searcher.IsBlack(probe.Current))
                    hits++;
                probe.Next();
            }
            along.Next();
        }
        return hits < depth / 2;
    }
}

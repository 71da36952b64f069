/*
 * Extends the horizontal line scan by looking for clear space beside each detected line. ScanAlong
 * walks every line and, at each position, probes along the perpendicular to measure how far the
 * empty area reaches. Consecutive positions with enough clear space become a rectangle whose depth
 * is the narrowest interior probe, and rectangles meeting end to end across a mostly empty gap are
 * merged. BuildShapes then drops rectangles shorter than MinRunLength. The bridges list is shared
 * by these steps and is rebuilt on each BuildShapes call.
 */
using System;
using System.Collections;
using System.Drawing;


class FillBridgeBuilder: FirstRingBuilder {
    

    /// <summary>
    /// A position joins a rectangle only when its probe run reaches at least this many steps.
    /// </summary>
    public int MinLength
    {
        get
        {
            return this.minLength;
        }
        set
        {
            this.minLength = value;
        }
    }

    /// <summary>
    /// Caps each probe run and is the starting depth of a rectangle before its interior runs lower
    /// it.
    /// </summary>
    public int MaxLength
    {
        get
        {
            return this.maxLength;
        }
        set
        {
            this.maxLength = value;
        }
    }

    public override Token GetIterator()
    {
        return Token.LineBreak;
    }
    protected override DecodeResult[] BuildShapes()
    {
        // The base call also creates Grid, which ScanAlong reads, so it must come first.
        DecodeResult[] lines = base.BuildShapes();
        this.bridges = new ArrayList();
        for (int j = 0; j < lines.Length; j++)
        {
            DecodeResult line = lines[j];
            GridPoint start = (GridPoint)line.Points[0];
            GridPoint end = (GridPoint)line.Points[1];
            this.ScanAlong(start, end);
        }
        // Walks backward so RemoveAt does not shift entries that are still to be checked. The
        // length used is the rounded distance between the first two corners.
        for (int i = this.bridges.Count - 1; i >= 0; i--)
        {
            DecodeResult bridge = (DecodeResult)this.bridges[i];
            GridPoint first = (GridPoint)bridge.Points[0];
            GridPoint second = (GridPoint)bridge.Points[1];
            if ((int)Math.Round((double)(second - first).Length) < this.MinRunLength)
            {
                this.bridges.RemoveAt(i);
            }
        }
        return (DecodeResult[])this.bridges.ToArray(typeof(DecodeResult));
    }
    private void ScanAlong(GridPoint start, GridPoint end)
    {
        Direction2 direction = (Direction2)(end - start);
        Direction2 unit = direction.Normalized;
        Direction2 normal = unit.Perpendicular;
        // The probe steps along the normal from each walker position, and the walker steps along
        // the line itself.
        LineStepper probe = new LineStepper((FloatPoint)start, normal);
        LineStepper walker = new LineStepper(start, end);
        
        GridPoint[] origins = new GridPoint[walker.Remaining + 1];
        int[] runs = new int[walker.Remaining + 1];
        int index = 0;
        while (!walker.IsDone())
        {
            int steps = 0;
            origins[index] = walker.Current;
            probe.Reset(walker.Current);
            probe.Advance();
            // First passes up to MinRunLength filled cells, which is the line itself, then
            // continues through empty cells until the total reaches MaxLength. A run therefore
            // measures the clear space beside the line, capped at MaxLength.
            while (this.Grid.Contains(probe.Current) && this.Grid.Overlaps(probe.Current) && steps < this.MinRunLength)
            {
                probe.Advance();
                steps++;
            }
            while (this.Grid.Contains(probe.Current) && !this.Grid.Overlaps(probe.Current) && steps < this.MaxLength)
            {
                probe.Advance();
                steps++;
            }
            runs[index] = steps;
            walker.Advance();
            index++;
        }
        int runStart = 0;
        int depth = this.MaxLength;
        index = 0;
        // Splits positions into stretches whose runs are all at least MinLength. The position that
        // ends a stretch is skipped by setting runStart to index + 1.
        while (index <= runs.Length)
        {
            while (index != runs.Length && runs[index] >= this.MinLength)
            {
                index++;
            }
            if (index > runStart)
            {
                depth = this.MaxLength;
                // Depth is the smallest run among positions more than MinRunLength from either
                // end. With MinRunLength 5 and a stretch 0..19 it checks 5..14, and a stretch of
                // ten or fewer positions keeps depth at MaxLength.
                for (int i = runStart + this.MinRunLength; i < index - this.MinRunLength; i++)
                {
                    if (depth > runs[i])
                    {
                        depth = runs[i];
                    }
                }
                Offset shift = (Offset)(normal * depth);
                GridPoint[] corners = new GridPoint[]
                {
                    origins[runStart],
                    origins[index - 1],
                    origins[index - 1] + shift,
                    origins[runStart] + shift
                };
                // If the new start lies within MinRunLength of an earlier rectangle's end, or the
                // new end lies near an earlier start, and the gap between them is mostly empty,
                // the two are joined. The merged rectangle takes the far corner of the earlier one
                // and the smaller of the two depths, and the earlier entry is removed.
                for (int k = this.bridges.Count - 1; k >= 0; k--)
                {
                    DecodeResult existing = (DecodeResult)this.bridges[k];
                    GridPoint existingStart = (GridPoint)existing.Points[0];
                    GridPoint existingEnd = (GridPoint)existing.Points[1];
                    GridPoint existingCorner = (GridPoint)existing.Points[2];
                    if ((int)(corners[0] - existingEnd).Length < this.MinRunLength && this.IsMostlyEmpty(corners[0], existingEnd, normal, depth))
                    {
                        float existingDepth = (existingCorner - existingEnd).Length;
                        float newDepth = depth > existingDepth ? existingDepth : depth;
                        shift = (Offset)(normal * newDepth);
                        depth = (int)newDepth;
                        corners[0] = (GridPoint)existing.Points[0];
                        corners[2] = corners[1] + shift;
                        corners[3] = corners[0] + shift;
                        this.bridges.RemoveAt(k);
                    }
                    else
                    {
                        if ((int)(corners[1] - existingStart).Length < this.MinRunLength && this.IsMostlyEmpty(corners[1], existingStart, normal, depth))
                        {
                            float existingDepth = (existingCorner - existingEnd).Length;
                            float newDepth = depth > existingDepth ? existingDepth : depth;
                            shift = (Offset)(normal * newDepth);
                            depth = (int)newDepth;
                            corners[1] = (GridPoint)existing.Points[1];
                            corners[2] = corners[1] + shift;
                            corners[3] = corners[0] + shift;
                            this.bridges.RemoveAt(k);
                        }
                    }
                }
                DecodeResult bridge = new DecodeResult();
                bridge.Kind = Token.LineBreak;
                bridge.Text = ResourceStrings.DecodeString("", 60034);
                // The first corner is repeated so that the types, one start and four lines,
                // describe a closed outline for the bounds.
                bridge.Points = new Point[]
                {
            (Point)corners[0],
            (Point)corners[1],
            (Point)corners[2],
            (Point)corners[3],
            (Point)corners[0]
                };
                bridge.Color = Color.Blue;
                byte[] types = new byte[]
                {
            0,
            1,
            1,
            1,
            1
                };
                System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(bridge.Points, types);
                bridge.Bounds = Rectangle.Round(path.GetBounds());
                this.bridges.Add(bridge);
            }
            runStart = index + 1;
            index++;
        }
    }
    /// <summary>
    /// Steps from start to end and probes depth cells along the normal at each position. The filled
    /// cells are summed over the whole gap. Returns true when that total is below depth / 2 using
    /// integer division, so depth 10 allows at most 4 filled cells in all.
    /// </summary>
    private bool IsMostlyEmpty(GridPoint start, GridPoint end, Direction2 normal, int depth)
    {
        int filled = 0;
        LineStepper walker = new LineStepper(start, end);
        LineStepper probe = new LineStepper((FloatPoint)walker.Current, normal);
        while (!walker.IsDone())
        {
            probe.Reset(walker.Current);
            for (int i = 0; i < depth; i++)
            {
                if (this.Grid.Overlaps(probe.Current))
                {
                    filled++;
                }
                probe.Advance();
            }
            walker.Advance();
        }
        return filled < depth / 2;
    }

    private int minLength = 20;
    private int maxLength = 40;
    /// <summary>
    /// Rectangles found so far, which ScanAlong both reads and edits while merging.
    /// </summary>
    private ArrayList bridges;
}

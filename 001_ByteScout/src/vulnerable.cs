/*
 * A per-row scanner hands matched runs to BuildShapes, which merges matches from successive rows
 * into PathCandidate objects. Each candidate is then tested for height, aspect ratio and clear
 * surroundings. Accepted ones become four-corner quads labelled through Labels, then closed
 * five-point outlines in DecodeResult entries. StitchPattern separately records up to eight
 * alternating run widths from a stream of samples, switching each time a sample crosses MinValue
 * or MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

/// <summary>
/// Run widths fill Buffer in order, and Index counts the widths stored so far.
/// </summary>
class StitchPattern
{
    public float MinValue;
    public float MaxValue;

    public int Index;
    public int[] Buffer = new int[8];
    public bool Toggle = true;
    public int Value = 1;

    public StitchPattern(float minValue, float maxValue)
    {
        MinValue = minValue;
        MaxValue = maxValue;
    }

    /// <summary>
    /// Buffer is assigned by reference, so both instances write to the same array.
    /// </summary>
    public StitchPattern(StitchPattern other)
    {
        Buffer = other.Buffer;
        Index = other.Index;
        Toggle = other.Toggle;
        Value = other.Value;
        MinValue = other.MinValue;
        MaxValue = other.MaxValue;
    }

    /// <summary>
    /// Example with MinValue 0.3, MaxValue 0.7 and Toggle true: sample 0.2 stores width 1 and flips
    /// Toggle; samples 0.5 and 0.5 raise Value to 3; sample 0.8 then stores 3.
    /// </summary>
    public void Advance(float sample)
    {
        if (Index >= 8)
            return;

        // determines whether to save the current 
        // pixel or add it to the "width" of pixel
        // whose color or luminance value is different
        // from that of previouss
        if ((sample < MinValue && Toggle) || (sample > MaxValue && !Toggle))
        {
            Buffer[Index++] = Value;

            Value = 1;
            Toggle = !Toggle;
        }
        else
            Value++;
    }

    /// <summary>
    /// A row is complete only when exactly seven widths were closed by threshold crossings, so the
    /// open run becomes the eighth.
    /// </summary>
    public bool FinishRow()
    {
        if (Index != 7)
            return false;

        Buffer[7] = Value;

        return true;
    }

    /// <summary>
    /// Index 7 wraps to 0, so result[7] is Buffer[7] + Buffer[0].
    /// </summary>
    public int[] SumAdjacent()
    {
        int[] result = new int[8];

        for (int i = 0; i < 8; ++i)
            result[i] = Buffer[i] + Buffer[(i + 1) % 8];

        return result;
    }
}

class PatternFillBuilder : ShapeProvider
{
    protected BitmapAnalyzer grid;
    protected int MinRunLength = 2;
    protected float MinRatio = 1.5f, Scale = 3;
    protected int MinCount = 5;
    protected float DensityFactor = 0.15f;

    protected LinkedList<Quad> ShapeOutlines = new LinkedList<Quad>();

    /// <summary>
    /// Each row of seven widths shares its index with the entry in Labels that is reported for a
    /// match.
    /// </summary>
    private int[][] Patterns = {
		new int[]{2, 1, 2, 1, 1, 1, 1},
		new int[]{2, 1, 1, 1, 1, 1, 2},
		new int[]{2, 1, 1, 1, 2, 1, 1},
		new int[]{1, 1, 2, 1, 2, 1, 1},
		new int[]{1, 1, 2, 1, 1, 1, 2},
		new int[]{1, 1, 1, 1, 2, 1, 2}
	};

    string[] Labels = new string[]
	{
		"6", "9", "B", "E", "G", "R"
	};

    public override Token GetIterator()
    {
        return Token.PatternFill;
    }

    protected override DecodeResult[] BuildShapes()
    {
        grid = new BitmapAnalyzer(BitMatrix);

        float threshold = 0.50f;

        IDrawTarget s = new SplitSearcher(Patterns, true, true, 2, -1, threshold);

        LinkedList<Candidate3> pp = new LinkedList<Candidate3>();
        LinkedList<Quad> ff = new LinkedList<Quad>();

        // Each pass scans one line, extends matching candidates, then judges candidates that
        // TakeRecent returns for that row.
        for (int sy = 0; sy < BitMatrix.Height; sy += ScanStep)
        {
            if (IsCancelled())
                throw new CancelledException2();

            BitRow cx = BitMatrix.GetColumn(sy);

            s.Start(cx);

            for (Candidate2 cp; (cp = s.GetCanvas()) != null; )
            {
                int lx = s.StartIndex, ty = sy;

                GridPoint b = new GridPoint(s.EndIndex, sy), t = new GridPoint(lx, ty);

                Candidate3 elp = new Candidate3(cp, t.X, b.X, ty);

                // Find compares with Equals, so an existing candidate that compares equal to elp
                // absorbs this match.
                var mtch = pp.Find(elp);
                if (mtch != null)
                {
                    // Score equal to ty means the candidate was already extended in this row, so
                    // it is not extended twice.
                    if (mtch.Value.Score != ty)
                        (mtch.Value as PathCandidate).Extend(t.X, b.X, ty);
                }
                else
                {
                    PathCandidate n = new PathCandidate(cp, t.X, b.X, ty);
                    pp.AddLast(n);
                }
            }

            foreach (PathCandidate l in Candidate3.TakeRecent(pp, sy))
            {
                // Score - Slack is the height in rows. Example: rows 10 to 40 give 30, and width
                // 15 gives ratio 2, which passes both checks.
                if (l.Score - l.Slack > MinRunLength)
                {
                    if ((float)(l.Score - l.Slack) / (l.EndX - l.StartX) > MinRatio)
                    {
                        if (IsValidCandidate(l))
                        {
                            Quad m = new Quad((FloatPoint)new GridPoint(l.StartX, l.Slack),
                                              (FloatPoint)new GridPoint(l.EndX, l.Slack),
                                              (FloatPoint)new GridPoint(l.RightX, l.Score),
                                              (FloatPoint)new GridPoint(l.X, l.Score));

                            m.Values = new DataValue[] { new TextValue(Labels[l.OwnerId]) };

                            ff.AddLast(m);
                        }
                    }
                }

                if (IsCancelled())
                    throw new CancelledException2();
            }
        }

        DecodeResult[] df = new DecodeResult[ff.Count];
        int dc = 0;

        foreach (Quad m in ff)
        {
            DecodeResult k = new DecodeResult();

            k.Kind = Token.PatternFill;

            // TopLeft is repeated to close the outline.
            k.Points = new Point[]
            {
				(Point)m.TopLeft,
				(Point)m.TopRight,
				(Point)m.BottomRight,
				(Point)m.BottomLeft,
				(Point)m.TopLeft
			};

            k.Color = Color.Blue;

            // Holds one point type for each of the five points in k.Points.
            byte[] bl = { 0, 1, 1, 1, 1 };

            GraphicsPath gp = new GraphicsPath(k.Points, bl);

            k.Bounds = Rectangle.Round(gp.GetBounds());

            k.Text = (m.Values != null ? m.Values[0].ToString() : "");
            k.Shape = m;

            df[dc++] = k;
        }

        return df;
    }

    /// <summary>
    /// The candidate is rejected once overlaps counted beside its start and end points exceed d.
    /// </summary>
    private bool IsValidCandidate(PathCandidate candidate)
    {
        GridPoint b, t;
        candidate.GetMedianPairShifted(out b, out t);

        float fk = Scale;

        Offset v = t - b;

        // Example: Scale 3 and length 45 give h = 15. Values below MinCount are raised to 5.
        int h = (int)(fk * v.Length / 9f);

        if (h < MinCount)
            h = MinCount;

        // With 10 start points and h = 15, d = (int)22.5 = 22.
        int d = (int)(DensityFactor * candidate.StartPoints.Count * h);

        int c = 0;

        foreach (GridPoint p in candidate.StartPoints)
            if ((c += CountGap(p, -1, h)) > d)
                return false;

        foreach (GridPoint p in candidate.EndPoints)
            if ((c += CountGap(p, 1, h)) > d)
                return false;

        return true;
    }

    /// <summary>
    /// The first step moves before the first test, so the point itself is never counted, and at
    /// most limit points are checked.
    /// </summary>
    private int CountGap(GridPoint point, int step, int limit)
    {
        int count = 0;

        for (point.X += step; grid.Contains(point) && limit > 0; point.X += step, limit--)
            if (grid.Overlaps(point))
                count++;

        return count;
    }

    /// <summary>
    /// Skips an overlapping stretch longer than limit as a failure, then needs limit following
    /// points without overlap. Running off the grid ends both loops early.
    /// </summary>
    private bool HasClearRun(GridPoint point, int step, int limit)
    {
        int skipped = 0;

        for (; grid.Contains(point) && grid.Overlaps(point); point.X += step)
            skipped++;

        if (skipped > limit)
            return false;

        for (int i = 0; grid.Contains(point) && i < limit; point.X += step, i++)
        {
            if (grid.Overlaps(point))
                return false;
        }

        return true;
    }
}

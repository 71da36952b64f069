/*
 * Answers geometric questions about a binary pixel grid held in a BitGrid: whether cells are set,
 * how much of a neighbourhood is unset, where a run of one colour ends along a row, a column or an
 * arbitrary line, and where the straight edges and corners of a shape lie. Point tests go through
 * IsSet and Overlaps, which treat every cell outside the grid as unset, and the line-walking
 * methods combine LineStepper with those tests. The three edge followers share the private
 * FindEdge scanner, and RefineCorner combines IsOnEdge with FindEdgeCenter. Apart from the grid,
 * the only mutable state is Threshold, which starts at 0 and must be set by ComputeThreshold or
 * SetThreshold before IsBelowThreshold, IsOnEdge or RefineCorner give useful answers.
 */
using System.Collections;
using System.Drawing;

internal class BitmapAnalyzer : IRegionSet
{
    public static readonly int MinX = -1;
    public static readonly int MaxX = 1;
    public static readonly int MinY = -1;
    public static readonly int MaxY = 1;
    public static readonly GridPoint CornerMinXMinY = new GridPoint(MinX, MinY);
    public static readonly GridPoint CornerMinXMaxY = new GridPoint(MinX, MaxY);
    public static readonly GridPoint CornerMaxXMinY = new GridPoint(MaxX, MinY);
    public static readonly GridPoint CornerMaxXMaxY = new GridPoint(MaxX, MaxY);
    /// <summary>
    /// The four diagonal neighbour offsets built from the ±1 bounds, in the order (-1,-1), (-1,1),
    /// (1,-1), (1,1).
    /// </summary>
    public static readonly GridPoint[] corners = new GridPoint[4] { CornerMinXMinY, CornerMinXMaxY, CornerMaxXMinY, CornerMaxXMaxY };

    /// <summary>
    /// Rows are read as grid.GetColumn(y) indexed by x, as IsSet and the row scans do; vertical
    /// scans read grid.GetOutputColumn(x) indexed by y.
    /// </summary>
    private BitGrid grid;

    /// <summary>
    /// Cut-off on the unset fraction returned by SampleDensity. That fraction is not negative for
    /// points at nonnegative coordinates, so while this stays at its initial 0, IsBelowThreshold
    /// answers false there.
    /// </summary>
    private float threshold;

    private static readonly float sampleRadius = 2f / 3f;

    private static readonly float diagonalSampleRadius = (float)System.Math.Sqrt(2.0) / 3f;

    /// <summary>
    /// Centre plus eight directions at equal distance: the axis entries are 2/3, and the diagonal
    /// entries have components √2/3, whose length is √(2/9 + 2/9) = 2/3. ComputeAverageSample
    /// scales them by size / 3, so size 9 puts the ring at radius 2.
    /// </summary>
    private static readonly FloatPoint[] sampleOffsets = new FloatPoint[9]
    {
        new FloatPoint(0f, 0f),
        new FloatPoint(sampleRadius, 0f),
        new FloatPoint(0f - sampleRadius, 0f),
        new FloatPoint(0f, sampleRadius),
        new FloatPoint(0f, 0f - sampleRadius),
        new FloatPoint(diagonalSampleRadius, diagonalSampleRadius),
        new FloatPoint(0f - diagonalSampleRadius, diagonalSampleRadius),
        new FloatPoint(diagonalSampleRadius, 0f - diagonalSampleRadius),
        new FloatPoint(0f - diagonalSampleRadius, 0f - diagonalSampleRadius)
    };

    private const int EdgeStep = 1;

    private const int MaxDeviation = 6;

    private const int MaxGap = 4;

    private const float EdgeRatio = 0.85f;

    public BitmapAnalyzer(BitGrid source)
    {
        grid = source;
    }

    public float Threshold
    {
        get
        {
            return threshold;
        }
        set
        {
            threshold = value;
        }
    }

    public int Width => grid.Width;

    public int Height => grid.Height;

    public bool IsValidColumn(int x)
    {
        if (x >= 0)
        {
            return x < grid.Width;
        }
        return false;
    }

    public bool IsValidRow(int y)
    {
        if (y >= 0)
        {
            return y < grid.Height;
        }
        return false;
    }

    /// <summary>
    /// Accepts fractional coordinates in [0, Width), so with Width 6 the value 5.99 is inside and
    /// 6.0 is not.
    /// </summary>
    public bool IsValidColumn(float x)
    {
        if ((double)x >= 0.0)
        {
            return (double)x < (double)((float)grid.Width);
        }
        return false;
    }

    public bool IsValidRow(float y)
    {
        if ((double)y >= 0.0)
        {
            return (double)y < (double)((float)grid.Height);
        }
        return false;
    }

    public bool Contains(GridPoint point)
    {
        if (IsValidColumn(point.X))
        {
            return IsValidRow(point.Y);
        }
        return false;
    }

    public bool IsInside(FloatPoint point)
    {
        if (IsValidColumn(point.X))
        {
            return IsValidRow(point.Y);
        }
        return false;
    }

    /// <summary>
    /// The extended range admits one cell of border on each side, from -1 through Width inclusive.
    /// </summary>
    public bool IsWithinExtendedColumn(int x)
    {
        if (x >= -1)
        {
            return x <= grid.Width;
        }
        return false;
    }

    public bool IsWithinExtendedRow(int y)
    {
        if (y >= -1)
        {
            return y <= grid.Height;
        }
        return false;
    }

    public bool IsWithinExtended(GridPoint point)
    {
        if (IsWithinExtendedColumn(point.X))
        {
            return IsWithinExtendedRow(point.Y);
        }
        return false;
    }

    /// <summary>
    /// GetColumn maps to the grid's GetOutputColumn and GetRow maps to the grid's GetColumn, which
    /// matches how IsSet reads rows.
    /// </summary>
    public BitRow GetColumn(int x)
    {
        return grid.GetOutputColumn(x);
    }

    public BitRow GetRow(int y)
    {
        return grid.GetColumn(y);
    }

    public bool Overlaps(GridPoint point)
    {
        return IsSet(point.X, point.Y);
    }

    /// <summary>
    /// The loop body runs at most once. Any coordinate outside the grid, including a negative y,
    /// falls through to false, and an in-range cell returns its bit from row y. Callers may
    /// therefore probe outside the image and read it as unset.
    /// </summary>
    public bool IsSet(int x, int y)
    {
        for (; y >= 0; y--)
        {
            if (y >= grid.Height)
            {
                break;
            }
            if (x < 0)
            {
                break;
            }
            if (x >= grid.Width)
            {
                break;
            }
            return grid.GetColumn(y)[x];
        }
        return false;
    }

    /// <summary>
    /// Cost is 0 for a set cell and 1 for an unset or out-of-grid cell, so a weighted sum of costs
    /// measures unset area.
    /// </summary>
    public float GetCost(GridPoint point)
    {
        if (!Overlaps(point))
        {
            return 1f;
        }
        return 0f;
    }

    public bool IsOn(GridPoint point)
    {
        return Overlaps(point);
    }

    public bool IsOff(GridPoint point)
    {
        return !Overlaps(point);
    }

    /// <summary>
    /// True when the sampled unset fraction is under the current Threshold, that is, when the
    /// neighbourhood is mostly set.
    /// </summary>
    public bool IsBelowThreshold(FloatPoint point, float size)
    {
        return SampleDensity(point, size) < threshold;
    }

    /// <summary>
    /// Estimates the unset fraction around a fractional point, from 0 (all set) to 1 (all unset)
    /// for points at nonnegative coordinates. Sizes under 5 use bilinear weighting of four cells,
    /// and larger sizes average five cells spread in an X pattern. Truncation moves negative
    /// coordinates toward zero, so the cell and offsets there differ from floor-based ones.
    /// </summary>
    public float SampleDensity(FloatPoint point, float size)
    {
        float result = 0f;
        GridPoint cell = new GridPoint((int)System.Math.Truncate(point.X), (int)System.Math.Truncate(point.Y));
        float dx = point.X - cell.X;
        float dy = point.Y - cell.Y;
        if ((double)size < 5.0)
        {
            GridPoint[] neighbours = new GridPoint[4];
            // Picks the 2×2 block of cells whose centres surround the point: its own cell plus the
            // neighbour on the side of the nearer half in each axis. After the flips, dx and dy
            // are distances from the cell edge shared with that neighbour, each at most 0.5.
            if ((double)dx < 0.5)
            {
                if ((double)dy < 0.5)
                {
                    neighbours[0] = new GridPoint(cell.X, cell.Y);
                    neighbours[1] = new GridPoint(cell.X - 1, cell.Y);
                    neighbours[2] = new GridPoint(cell.X, cell.Y - 1);
                    neighbours[3] = new GridPoint(cell.X - 1, cell.Y - 1);
                }
                else
                {
                    neighbours[0] = new GridPoint(cell.X, cell.Y);
                    neighbours[1] = new GridPoint(cell.X - 1, cell.Y);
                    neighbours[2] = new GridPoint(cell.X, cell.Y + 1);
                    neighbours[3] = new GridPoint(cell.X - 1, cell.Y + 1);
                    dy = 1f - dy;
                }
            }
            else if ((double)dy < 0.5)
            {
                neighbours[0] = new GridPoint(cell.X, cell.Y);
                neighbours[1] = new GridPoint(cell.X + 1, cell.Y);
                neighbours[2] = new GridPoint(cell.X, cell.Y - 1);
                neighbours[3] = new GridPoint(cell.X + 1, cell.Y - 1);
                dx = 1f - dx;
            }
            else
            {
                neighbours[0] = new GridPoint(cell.X, cell.Y);
                neighbours[1] = new GridPoint(cell.X + 1, cell.Y);
                neighbours[2] = new GridPoint(cell.X, cell.Y + 1);
                neighbours[3] = new GridPoint(cell.X + 1, cell.Y + 1);
                dx = 1f - dx;
                dy = 1f - dy;
            }
            float cost0 = GetCost(neighbours[0]);
            float cost1 = GetCost(neighbours[1]);
            float cost2 = GetCost(neighbours[2]);
            float cost3 = GetCost(neighbours[3]);
            // These are bilinear weights between cell centres, and they sum to 1. Example: point
            // (3.2, 4.7) gives cell (3,4), neighbours toward -X and +Y, dx 0.2 and dy 0.3. The
            // weights are then 0.56 for (3,4), 0.24 for (2,4), 0.14 for (3,5) and 0.06 for (2,5).
            result = cost0 * (0.5f + dx) * (0.5f + dy) + cost1 * (0.5f - dx) * (0.5f + dy) + cost2 * (0.5f + dx) * (0.5f - dy) + cost3 * (0.5f - dx) * (0.5f - dy);
        }
        else
        {
            GridPoint[] probes = new GridPoint[5];
            dy = (dx = 0f);
            // Probes sit at the cell and at the four diagonal corners spread cells away. Size 12
            // gives spread round(2.4) = 2, and the result is a multiple of 0.2. The fractional
            // part of the point is not used in this branch.
            int spread = (int)System.Math.Round((double)(size / 5f));
            probes[0] = new GridPoint(cell.X + spread, cell.Y + spread);
            probes[1] = new GridPoint(cell.X + spread, cell.Y - spread);
            probes[2] = new GridPoint(cell.X - spread, cell.Y - spread);
            probes[3] = new GridPoint(cell.X - spread, cell.Y + spread);
            probes[4] = new GridPoint(cell.X, cell.Y);
            result = 0f;
            for (int i = 0; i < probes.Length; i++)
            {
                result += GetCost(probes[i]);
            }
            result /= probes.Length;
        }
        return result;
    }

    /// <summary>
    /// Returns the set fraction (1 minus unset) averaged over the nine sampleOffsets points scaled
    /// by size / 3. Each point is read with size 0, so every sample takes the bilinear branch of
    /// SampleDensity, and the divisor is always 9.
    /// </summary>
    public float ComputeAverageSample(FloatPoint point, float size)
    {
        int count = 0;
        float sum = 0f;
        float scale = size / 3f;
        FloatPoint[] offsets = sampleOffsets;
        for (int i = 0; i < offsets.Length; i++)
        {
            FloatPoint sample = point + offsets[i] * scale;
            sum += 1f - SampleDensity(sample, 0f);
            count++;
        }
        return sum / count;
    }

    /// <summary>
    /// Follows a colour edge sideways from start: first walks columns to the left and last walks
    /// columns to the right, and FindEdge scans each column vertically from the previous edge row.
    /// A column is accepted while its edge stays within ±5 rows of a prediction from the drift so
    /// far. On a rejection, a missing edge or the grid border, the walker steps back one column, so
    /// first and last name the outermost accepted column (start.X itself if none) together with its
    /// edge row.
    /// </summary>
    public void FindEdgeColumns(GridPoint start, out GridPoint first, out GridPoint last, bool color, int direction)
    {
        bool stop = false;
        int drift = 0;
        int count = 1;
        first = new GridPoint(start.X - 1, start.Y);
        while (first.X >= 0 && !stop)
        {
            BitRow column = grid.GetOutputColumn(first.X);
            int edge = FindEdge(column, first.Y, color, direction);
            if (edge == -1)
            {
                stop = true;
                first.X++;
            }
            else
            {
                // drift telescopes to the latest accepted edge row minus start.Y, and the
                // prediction scales it by (count + 1) / count with integer division. Example:
                // start.Y 50 with one column accepted at row 52 (drift 2, count 2) predicts 50 +
                // 2·3/2 = 53.
                int deviation = start.Y + drift * (count + 1) / count - edge;
                if (deviation < 6 && deviation > -6)
                {
                    drift += edge - first.Y;
                    count++;
                    first.X--;
                    first.Y = edge;
                }
                else
                {
                    stop = true;
                    first.X++;
                }
            }
        }
        // Leaving through the border without a stop also overshoots by one column, so the same
        // correction applies and gives first.X = 0 at the left border.
        if (!stop)
        {
            first.X++;
        }
        stop = false;
        drift = 0;
        count = 1;
        last = new GridPoint(start.X + 1, start.Y);
        while (last.X < grid.Width && !stop)
        {
            BitRow column = grid.GetOutputColumn(last.X);
            int edge = FindEdge(column, last.Y, color, direction);
            if (edge == -1)
            {
                stop = true;
                last.X--;
                continue;
            }
            int deviation = start.Y + drift * (count + 1) / count - edge;
            if (deviation < 6 && deviation > -6)
            {
                drift += edge - last.Y;
                count++;
                last.X++;
                last.Y = edge;
                continue;
            }
            stop = true;
            last.X--;
        }
        // At the right border this brings last.X back to Width - 1.
        if (!stop)
        {
            last.X--;
        }
    }

    /// <summary>
    /// Walks rows from start.Y + step.Y in the direction of step.Y, and in each row FindEdge scans
    /// in direction step.X from the previous edge column. Rows are accepted while their edge is
    /// within ±5 of a prediction. The returned end is the last accepted row whose edge was within
    /// ±1 of the prediction, or the first row probed if none was, pulled back by one row if it lies
    /// just outside the grid.
    /// </summary>
    public void FindEdgeRowsY(GridPoint start, out GridPoint end, bool color, GridPoint step)
    {
        bool stop = false;
        GridPoint first = new GridPoint(start.X, start.Y + step.Y);
        end = first;
        GridPoint best = first;
        int drift = 0;
        int count = 1;
        while (end.Y >= 0 && end.Y < grid.Height && !stop)
        {
            BitRow row = grid.GetColumn(end.Y);
            int edge = FindEdge(row, end.X, color, step.X);
            if (edge == -1)
            {
                stop = true;
                end.Y -= step.Y;
            }
            else
            {
                // Here drift sums each accepted edge's offset from start.X instead of telescoping,
                // and the prediction is start.X plus twice that total divided by count, rounded.
                // Example: start.X 20 with offsets 1 and 1 gives drift 2 and count 3, so the
                // prediction is round(20 + 4/3) = 21.
                int deviation = (int)System.Math.Round((double)(start.X + 2 * drift / (float)count)) - edge;
                if (deviation < 6 && deviation > -6)
                {
                    if (deviation <= 1 && deviation >= -1)
                    {
                        best = new GridPoint(edge, end.Y);
                    }
                    drift += edge - start.X;
                    count++;
                    end.Y += step.Y;
                    end.X = edge;
                }
                else
                {
                    stop = true;
                    end.Y -= step.Y;
                }
            }
        }
        // Only best is returned; the stepping of end serves to drive the loop.
        end = best;
        if (end.Y == grid.Height)
        {
            end.Y--;
        }
        else if (end.Y == -1)
        {
            end.Y++;
        }
    }

    /// <summary>
    /// Column-wise twin of FindEdgeRowsY: it walks columns in step.X and scans each column with
    /// FindEdge in direction step.Y. It returns the last column whose edge row was within ±1 of the
    /// prediction, pulled back inside if it lies one column past either border.
    /// </summary>
    public void FindEdgeColumnsX(GridPoint start, out GridPoint end, bool color, GridPoint step)
    {
        bool stop = false;
        GridPoint first = new GridPoint(start.X + step.X, start.Y);
        end = first;
        GridPoint best = first;
        int drift = 0;
        int count = 1;
        while (end.X >= 0 && end.X < grid.Width && !stop)
        {
            BitRow column = grid.GetOutputColumn(end.X);
            int edge = FindEdge(column, end.Y, color, step.Y);
            if (edge == -1)
            {
                stop = true;
                end.X -= step.X;
            }
            else
            {
                int deviation = (int)System.Math.Round((double)(start.Y + 2 * drift / (float)count)) - edge;
                if (deviation < 6 && deviation > -6)
                {
                    if (deviation <= 1 && deviation >= -1)
                    {
                        best = new GridPoint(end.X, edge);
                    }
                    drift += edge - start.Y;
                    count++;
                    end.X += step.X;
                    end.Y = edge;
                }
                else
                {
                    stop = true;
                    end.X -= step.X;
                }
            }
        }
        end = best;
        if (end.X == grid.Width)
        {
            end.X--;
        }
        else if (end.X == -1)
        {
            end.X++;
        }
    }

    /// <summary>
    /// Returns the index of the last pixel of colour color before a change to the other colour when
    /// moving in direction step, searching at most four pixels from start, or -1. A start on colour
    /// with a change right after it is returned as is. An off-colour start searches backward for
    /// colour, and otherwise the scan runs forward through colour. Example with step 1: colour at
    /// 10..12 but not at 13, with start 10, yields 12.
    /// </summary>
    private int FindEdge(BitRow line, int start, bool color, int step)
    {
        int position = start;
        if (position + step < 0 || position + step >= line.Length)
        {
            return -1;
        }
        if (line[position] == color && line[position + step] == !color)
        {
            return position;
        }
        int gap;
        // The backward search checks start - step through start - 4·step and returns the first
        // coloured pixel found. Four non-coloured pixels, or leaving the line, give -1.
        if (line[position] == !color)
        {
            position -= step;
            for (gap = 0; gap < 4 && position >= 0 && position < line.Length && line[position] != color; position -= step, gap++)
            {
            }
            if (position < 0 || position >= line.Length || gap >= 4)
            {
                return -1;
            }
            return position;
        }
        // The forward search checks start + step through start + 4·step, and the first
        // non-coloured pixel ends the run, so the pixel before it is returned. Four coloured
        // pixels in a row, or reaching index 0 or the line's end, give -1.
        position += step;
        for (gap = 0; gap < 4 && position > 0 && position < line.Length && line[position] == color; position += step, gap++)
        {
        }
        if (position <= 0 || position >= line.Length || gap >= 4)
        {
            return -1;
        }
        return position - step;
    }

    /// <summary>
    /// Fraction of the stepped cells from from to to whose set state equals color, with out-of-grid
    /// cells counted as unset. If the stepper yields no cells, total stays 0 and the float division
    /// gives NaN.
    /// </summary>
    public float MeasureFillRatio(bool color, System.Drawing.Point from, System.Drawing.Point to)
    {
        int total = 0;
        int matches = 0;
        LineStepper stepper = new LineStepper((GridPoint)from, (GridPoint)to);
        while (!stepper.IsDone())
        {
            bool set = IsSet(stepper.Current.X, stepper.Current.Y);
            if (!set && !color || set && color)
            {
                matches++;
            }
            total++;
            stepper.Advance();
        }
        return matches / (float)total;
    }

    /// <summary>
    /// Walks the line and returns the fraction of cells matching color, while also collecting the
    /// lengths of repeating periods. A period is a run of the first cell's state plus the run of
    /// the opposite state after it. runCount counts the recorded periods, dominantRun is the most
    /// frequent length (-1 if none), and runScore is the weighted share of periods near that
    /// length.
    /// </summary>
    public float MeasureRunStatistics(bool color, bool skipLeading, GridPoint from, GridPoint to, out int runCount, out int dominantRun, out float runScore)
    {
        int total = 0;
        int matches = 0;
        System.Collections.Generic.SortedDictionary<int, int> runLengths = new System.Collections.Generic.SortedDictionary<int, int>();
        int runLength = 0;
        runCount = 0;
        bool previous = false;
        bool first = false;
        bool current = false;
        LineStepper stepper = new LineStepper(from, to);
        // Cells skipped here add to total but never to matches, which lowers the returned
        // fraction.
        if (skipLeading)
        {
            while (!stepper.IsDone() && Overlaps(stepper.Current) != color)
            {
                stepper.Advance();
                total++;
            }
        }
        if (!stepper.IsDone())
        {
            previous = (first = IsSet(stepper.Current.X, stepper.Current.Y));
            while (!stepper.IsDone())
            {
                current = IsSet(stepper.Current.X, stepper.Current.Y);
                if (current != previous)
                {
                    // A period closes only when the state returns to first, so the recorded
                    // runLength covers both runs. Example: states 1,1,0,0,0,1,1,0 close a period
                    // of 5 at the sixth cell.
                    if (current == first)
                    {
                        if (runLengths.ContainsKey(runLength))
                        {
                            runLengths[runLength] = runLengths[runLength] + 1;
                        }
                        else
                        {
                            runLengths.Add(runLength, 1);
                        }
                        runCount++;
                        runLength = 0;
                    }
                    previous = current;
                }
                if (!current && !color || current && color)
                {
                    matches++;
                }
                runLength++;
                total++;
                stepper.Advance();
            }
        }
        // A trailing period that ends in the opposite state is recorded, and one that ends still
        // in the first state is dropped. In the example above, the final 1,1,0 adds a period of 3,
        // so runCount is 2.
        if (runLength > 0 && current != first)
        {
            if (runLengths.ContainsKey(runLength))
            {
                runLengths[runLength] = runLengths[runLength] + 1;
            }
            else
            {
                runLengths.Add(runLength, 1);
            }
            runCount++;
        }
        dominantRun = -1;
        System.Collections.ArrayList candidates = new System.Collections.ArrayList();
        foreach (int length in runLengths.Keys)
        {
            if (dominantRun == -1 || runLengths[length] > runLengths[dominantRun])
            {
                dominantRun = length;
                candidates.Clear();
                candidates.Add(length);
            }
            else if (runLengths[length] == runLengths[dominantRun])
            {
                candidates.Add(length);
            }
        }
        if (dominantRun != -1)
        {
            // Keys come in ascending order, so among equally frequent lengths the middle one is
            // taken, and with an even tie the upper of the two middle ones. The tolerance is 10%
            // of that length plus 1 with integer division, so 20 gives 3.
            dominantRun = (int)candidates[candidates.Count / 2];
            int tolerance = dominantRun * 10 / 100 + 1;
            float weighted = 0f;
            for (int i = dominantRun - tolerance; i <= dominantRun + tolerance; i++)
            {
                if (runLengths.ContainsKey(i))
                {
                    float weight = 1f / (System.Math.Abs(i - dominantRun) + 1);
                    weighted += runLengths[i] * weight;
                }
            }
            // Counts within the tolerance are weighted 1/(distance + 1). Example: counts {9:1,
            // 10:3, 11:1} with runCount 5 give dominant 10, tolerance 2, weighted 0.5 + 3 + 0.5 =
            // 4, and runScore 0.8.
            runScore = weighted / runCount;
        }
        else
        {
            runScore = 0f;
        }
        return matches / (float)total;
    }

    /// <summary>
    /// Advances from target along the origin-to-target direction, shifting away from side whenever
    /// the walk lands on a set cell. It stops once a probe toward side finds no set cell within 2.5
    /// times the side distance; if the walk leaves the grid first, end becomes origin. It then
    /// slides end toward side one unit step at a time, up to the side distance, until retreating
    /// from end along the main line meets a set cell within the forward length.
    /// </summary>
    public void FindRayEndpoint(GridPoint origin, GridPoint target, GridPoint side, out GridPoint end)
    {
        Offset forward = target - origin;
        Offset sideways = side - origin;
        int forwardLength = (int)forward.Length;
        int sideLength = (int)sideways.Length;
        int searchLength = (int)(sideways.Length * 2.5f);
        Offset sideStep = sideways.UnitStep;
        LineStepper stepper = new LineStepper(origin, target);
        LineStepper probe = new LineStepper(origin, side);
        stepper.Reset(target);
        end = origin;
        bool clear = false;
        while (!clear && Contains(stepper.Current))
        {
            end = stepper.Current;
            stepper.Advance();
            while (Overlaps(stepper.Current))
            {
                stepper.Reset(stepper.Current - sideStep);
            }
            probe.Reset(stepper.Current);
            int remaining = searchLength;
            for (; remaining > 0 && !Overlaps(probe.Current); remaining--)
            {
                probe.Advance();
            }
            // clear is set only when the probe used its whole budget without touching a set cell.
            clear = remaining == 0;
        }
        if (!clear)
        {
            end = origin;
            return;
        }
        // If no retreat ever meets a set cell, end finishes sideLength unit steps toward side from
        // where the first phase stopped.
        int steps = sideLength;
        bool hit = false;
        while (steps > 0 && !hit)
        {
            stepper.Reset(end);
            int budget = forwardLength;
            for (; budget > 0 && !Overlaps(stepper.Current); budget--)
            {
                stepper.Retreat();
            }
            if (budget != 0)
            {
                hit = true;
            }
            else
            {
                end = end + sideStep;
                steps--;
            }
        }
    }

    /// <summary>
    /// Moves point one unit step away from target for as long as retreating from point along the
    /// origin-to-point line meets at least requiredHits set cells within maxSteps cells. It stops
    /// at the first position where that fails, and requiredHits also caps the number of moves.
    /// </summary>
    public void StepBackward(GridPoint origin, ref GridPoint point, GridPoint target, int maxSteps, int requiredHits)
    {
        Offset delta = target - point;
        Offset step = delta.UnitStep;
        LineStepper stepper = new LineStepper(origin, point);
        int remaining = requiredHits;
        bool done = false;
        while (remaining > 0 && !done)
        {
            stepper.Reset(point);
            int budget = maxSteps;
            // If the last needed hit comes on the final budget cell, budget still reaches 0 and
            // that position counts as failed.
            for (int hits = 0; budget > 0 && hits < requiredHits; budget--)
            {
                if (Overlaps(stepper.Current))
                {
                    hits++;
                }
                stepper.Retreat();
            }
            if (budget == 0)
            {
                done = true;
            }
            else
            {
                point = point - step;
                remaining--;
            }
        }
    }

    /// <summary>
    /// Moves point one unit step toward target, at most maxSteps times, while retreating from point
    /// along the origin-to-point line meets no set cell within maxSteps cells. It stops at the
    /// first position where a set cell is found.
    /// </summary>
    public void StepForward(GridPoint origin, ref GridPoint point, GridPoint target, int maxSteps)
    {
        Offset delta = target - point;
        Offset step = delta.UnitStep;
        LineStepper stepper = new LineStepper(origin, point);
        int remaining = maxSteps;
        bool done = false;
        while (remaining > 0 && !done)
        {
            stepper.Reset(point);
            int budget = maxSteps;
            for (; budget > 0 && !Overlaps(stepper.Current); budget--)
            {
                stepper.Retreat();
            }
            if (budget != 0)
            {
                done = true;
            }
            else
            {
                point = point + step;
                remaining--;
            }
        }
    }

    /// <summary>
    /// Fits a straight edge beside the segment from start to end. At each stepped cell of colour
    /// color, it counts the further cells of that colour in direction across the segment (along
    /// columns when vertical, rows otherwise). It fits those widths linearly and shifts both
    /// endpoints across by the fitted offset. The endpoints change only when the slope is within
    /// 0.5 of zero, and their original order is kept.
    /// </summary>
    public void FitEdgeLine(ref FloatPoint start, ref FloatPoint end, bool color, bool vertical, int direction)
    {
        bool swapped = false;
        FloatPoint from = start;
        FloatPoint to = end;
        // Orders the endpoints so the walk runs toward larger X when vertical, or toward larger Y
        // otherwise.
        if ((vertical && end.X < start.X) || (!vertical && end.Y < start.Y))
        {
            swapped = true;
            from = end;
            to = start;
        }
        GridPoint fromCell = (GridPoint)from;
        GridPoint toCell = (GridPoint)to;
        int dx = ((toCell.X > fromCell.X) ? (toCell.X - fromCell.X) : (fromCell.X - toCell.X));
        int dy = ((toCell.Y > fromCell.Y) ? (toCell.Y - fromCell.Y) : (fromCell.Y - toCell.Y));
        int length = ((dy >= dx) ? dy : dx) + 1;
        int[] widths = new int[length];
        int index = 0;
        LineStepper stepper = new LineStepper(fromCell, toCell);
        while (!stepper.IsDone())
        {
            BitRow line = ((!vertical) ? (IsValidRow(stepper.Current.Y) ? grid.GetColumn(stepper.Current.Y) : null) : (IsValidColumn(stepper.Current.X) ? grid.GetOutputColumn(stepper.Current.X) : null));
            int position = (vertical ? stepper.Current.Y : stepper.Current.X);
            int lineLength = ((line == null) ? 0 : line.Length);
            // A cell gives no sample if its own pixel is not color or its row or column lies
            // outside the grid. Widths of 5 or more are also skipped, so each sample is 0 to 4.
            if (line != null && position >= 0 && position < lineLength && line[position] == color)
            {
                position += direction;
                int scan = position;
                for (; scan >= 0 && scan < line.Length && line[scan] == color; scan += direction)
                {
                }
                if (scan - position < 5)
                {
                    widths[index++] = scan - position;
                }
            }
            stepper.Advance();
        }
        length = index;
        // Least-squares line through (sample index, width), where the index is the sample's rank
        // among accepted cells, not its distance along the segment. Example: widths 1,1,2,2 give
        // means 1.5 and 1.5, mean xy 2.75, mean xx 3.5, and slope 0.5 / 1.25 = 0.4.
        int sumXX = 0;
        int sumY = 0;
        int sumX = 0;
        int sumXY = 0;
        index = 0;
        while (index < length)
        {
            sumX += index;
            sumY += widths[index];
            sumXY += index * widths[index];
            sumXX += index * index;
            index++;
        }
        float meanX = sumX / (float)length;
        float meanY = sumY / (float)length;
        float meanXY = sumXY / (float)length;
        float meanXX = sumXX / (float)length;
        float slope = (meanXY - meanX * meanY) / (meanXX - meanX * meanX);
        // The offset is the intercept plus half a cell in direction. Continuing the example with
        // direction 1, this is 1.5 - 0.6 + 0.5 = 1.4, so from moves by 1.4 and to by 1.4 + 0.4·4 =
        // 3.0.
        float offset = meanY - slope * meanX + 0.5f * direction;
        if (VectorMath.IsWithin(slope, 0f, 0.5f))
        {
            if (vertical)
            {
                from.Y += offset;
                to.Y += offset + slope * length;
            }
            else
            {
                from.X += offset;
                to.X += offset + slope * length;
            }
            if (swapped)
            {
                start = to;
                end = from;
            }
            else
            {
                start = from;
                end = to;
            }
        }
    }

    /// <summary>
    /// Walks from the cell at point along direction inside the grid and tracks the last accepted
    /// cell. Set cells are accepted freely until an unset cell is met; after that, set runs up to
    /// tolerance long are skipped over. The walk stops at the first set run longer than tolerance.
    /// Example with tolerance 1: unset, unset, set, unset, set, set stops on the last cell and
    /// returns a point on the fourth cell.
    /// </summary>
    public FloatPoint SnapToEdge(FloatPoint point, Direction2 direction, int tolerance)
    {
        LineStepper stepper = new LineStepper((GridPoint)point, (GridPoint)(point + direction * 20f));
        GridPoint last = stepper.Current;
        int misses = 0;
        bool state = Overlaps(stepper.Current);
        while (Contains(stepper.Current))
        {
            bool current = Overlaps(stepper.Current);
            if (state == current)
            {
                misses = 0;
            }
            else if (!state && current)
            {
                misses++;
            }
            if (misses > tolerance)
            {
                break;
            }
            if (misses == 0)
            {
                state = current;
                last = stepper.Current;
            }
            stepper.Advance();
        }
        // delta points back against the walk. A negative component means the walk moved toward +X
        // or +Y, so the far cell side (+1) is used; zero uses the middle (+0.5), and a positive
        // component keeps the near side. If the start cell is outside the grid, the loop never
        // runs, delta is zero, and the cell centre is returned.
        FloatPoint result = (FloatPoint)last;
        Offset delta = last - stepper.Current;
        if (delta.X < 0)
        {
            result.X += 1f;
        }
        else if (delta.X == 0)
        {
            result.X += 0.5f;
        }
        if (delta.Y < 0)
        {
            result.Y += 1f;
        }
        else if (delta.Y == 0)
        {
            result.Y += 0.5f;
        }
        return result;
    }

    /// <summary>
    /// Finds the far boundary of the first color run met when walking from point along direction.
    /// Non-matching cells are skipped first and then the run is crossed. The result is the midpoint
    /// of the subpixel centres of the run's last cell and the cell after it, which may lie outside
    /// the grid.
    /// </summary>
    public FloatPoint FindEdgeCenter(FloatPoint point, Direction2 direction, float size, bool color)
    {
        LineStepper stepper = new LineStepper(point, direction);
        if (IsOn(stepper.Current) != color)
        {
            do
            {
                stepper.Advance();
            }
            while (Contains(stepper.Current) && IsOn(stepper.Current) != color);
        }
        FloatPoint lastInside = stepper.SubpixelCenter;
        stepper.Advance();
        while (Contains(stepper.Current) && IsOn(stepper.Current) == color)
        {
            lastInside = stepper.SubpixelCenter;
            stepper.Advance();
        }
        return (stepper.SubpixelCenter + lastInside) / 2f;
    }

    /// <summary>
    /// Walks from start toward start + direction and returns a boundary cell of a color run, with
    /// edge set to the midpoint of that cell's side facing direction. A start outside the grid gets
    /// up to 10 steps to enter, otherwise GridPoint.Invalid is returned. If the entry cell is not
    /// color, the last outside cell is returned. A color cell is followed forward to the run's last
    /// cell, and an in-grid non-color start retreats to the nearest color cell behind it.
    /// </summary>
    public GridPoint FindNextTransition(GridPoint start, Offset direction, bool color, out FloatPoint edge)
    {
        edge = FloatPoint.Invalid;
        LineStepper stepper = new LineStepper(start, start + direction);
        GridPoint last = GridPoint.Invalid;
        if (!Contains(start))
        {
            int steps = 10;
            for (; !Contains(stepper.Current) && steps > 0; steps--)
            {
                last = stepper.Current;
                stepper.Advance();
            }
            if (steps == 0)
            {
                return GridPoint.Invalid;
            }
            if (IsOn(stepper.Current) != color)
            {
                edge = GetEdgePoint(last, direction);
                return last;
            }
        }
        if (IsOn(stepper.Current) == color)
        {
            while (Contains(stepper.Current) && IsOn(stepper.Current) == color)
            {
                last = stepper.Current;
                stepper.Advance();
            }
            if (!Contains(last))
            {
                return GridPoint.Invalid;
            }
            edge = GetEdgePoint(last, direction);
            return last;
        }
        while (Contains(stepper.Current) && IsOn(stepper.Current) != color)
        {
            stepper.Retreat();
        }
        if (!Contains(stepper.Current))
        {
            return GridPoint.Invalid;
        }
        edge = GetEdgePoint(stepper.Current, direction);
        return stepper.Current;
    }

    /// <summary>
    /// Midpoint of the cell side facing an axis direction. X -1 gives (x, y + 0.5) and X 1 gives (x
    /// + 1, y + 0.5). Otherwise Y 1 gives (x + 0.5, y + 1), and any other offset gives (x + 0.5,
    /// y).
    /// </summary>
    private FloatPoint GetEdgePoint(GridPoint point, Offset direction)
    {
        FloatPoint result = (FloatPoint)point;
        int dx = direction.X;
        if (dx == -1)
        {
            result.Y += 0.5f;
        }
        else if (direction.X == 1)
        {
            result += new Direction2(1f, 0.5f);
        }
        else if (direction.Y == 1)
        {
            result += new Direction2(0.5f, 1f);
        }
        else
        {
            result.X += 0.5f;
        }
        return result;
    }

    /// <summary>
    /// Per axis, a positive component moves to the far side (+1), zero to the middle (+0.5), and a
    /// negative one keeps the near side. The result is therefore a corner or side midpoint of the
    /// cell.
    /// </summary>
    private FloatPoint GetEdgePoint(GridPoint point, Direction2 direction)
    {
        FloatPoint result = (FloatPoint)point;
        if (direction.X >= 0f)
        {
            if (direction.X != 0f)
            {
                result.X += 1f;
            }
            else
            {
                result.X += 0.5f;
            }
        }
        if (direction.Y >= 0f)
        {
            if (direction.Y == 0f)
            {
                result.Y += 0.5f;
            }
            else
            {
                result.Y += 1f;
            }
        }
        return result;
    }

    /// <summary>
    /// The result depends only on point: it is true when the bilinear unset fraction there is below
    /// Threshold.
    /// </summary>
    public bool IsOnEdge(FloatPoint point, float width, float height, Direction2 horizontal, Direction2 vertical)
    {
        return IsBelowThreshold(point, 0f);
    }

    /// <summary>
    /// Centres point on color boundaries along each axis, first horizontally and then vertically
    /// from the updated point. Where both neighbours one step away are classified against color,
    /// point moves to the midpoint of the two boundaries that FindEdgeCenter finds. Where only one
    /// is, point moves half a step inside that boundary. A boundary counts only when it is closer
    /// than 0.85 times width (or height), so under 8.5 for width 10.
    /// </summary>
    public FloatPoint RefineCorner(FloatPoint point, bool color, float width, float height, Direction2 horizontal, Direction2 vertical)
    {
        bool before = IsOnEdge(point - horizontal, width, height, horizontal, vertical);
        bool after = IsOnEdge(point + horizontal, width, height, horizontal, vertical);
        if (before != color && after != color)
        {
            FloatPoint left = FindEdgeCenter(point, -horizontal, width, color);
            FloatPoint right = FindEdgeCenter(point, horizontal, width, color);
            Direction2 distance = left - point;
            if (distance.Length < width * 0.85f)
            {
                distance = right - point;
                if (distance.Length < width * 0.85f)
                {
                    point = (left + right) / 2f;
                }
            }
        }
        else if (before != color)
        {
            FloatPoint left = FindEdgeCenter(point, -horizontal, width, color);
            Direction2 distance = left - point;
            if (distance.Length < width * 0.85f)
            {
                point = left + horizontal / 2f;
            }
        }
        else if (after != color)
        {
            FloatPoint right = FindEdgeCenter(point, horizontal, width, color);
            Direction2 distance = right - point;
            if (distance.Length < width * 0.85f)
            {
                point = right - horizontal / 2f;
            }
        }
        bool above = IsOnEdge(point - vertical, width, height, horizontal, vertical);
        bool below = IsOnEdge(point + vertical, width, height, horizontal, vertical);
        if (above != color && below != color)
        {
            FloatPoint top = FindEdgeCenter(point, -vertical, height, color);
            FloatPoint bottom = FindEdgeCenter(point, vertical, height, color);
            Direction2 distance = top - point;
            if (distance.Length < height * 0.85f)
            {
                distance = bottom - point;
                if (distance.Length < height * 0.85f)
                {
                    point = (top + bottom) / 2f;
                }
            }
        }
        else if (above != color)
        {
            FloatPoint top = FindEdgeCenter(point, -vertical, height, color);
            Direction2 distance = top - point;
            if (distance.Length < height * 0.85f)
            {
                point = top + vertical / 2f;
            }
        }
        else if (below != color)
        {
            FloatPoint bottom = FindEdgeCenter(point, vertical, height, color);
            Direction2 distance = bottom - point;
            if (distance.Length < height * 0.85f)
            {
                point = bottom - vertical / 2f;
            }
        }
        return point;
    }

    /// <summary>
    /// Sets Threshold to the midpoint of the lowest and highest cell cost on the line. With costs
    /// of 0 and 1, this gives 0.5 when both states occur, 0 when every cell is set, and 1 when all
    /// are unset. It also gives 0.5 when the line yields no cells, because the start values stay 0
    /// and 1.
    /// </summary>
    public void ComputeThreshold(GridPoint from, GridPoint to)
    {
        LineStepper stepper = new LineStepper(from, to);
        float max = 0f;
        float min = 1f;
        while (!stepper.IsDone())
        {
            float cost = GetCost(stepper.Current);
            if (cost < min)
            {
                min = cost;
            }
            if (cost > max)
            {
                max = cost;
            }
            stepper.Advance();
        }
        Threshold = (max + min) / 2f;
    }

    public void SetThreshold(float value)
    {
        Threshold = value;
    }

    /// <summary>
    /// Walks from start both ways along direction while cells are in the grid and match color.
    /// forward and backward stop on the first non-matching or outside cell, so the run lies
    /// strictly between them, and length is measured between those ends. A non-matching start
    /// leaves both at start, and a zero direction with a matching start never leaves the loop.
    /// </summary>
    public void FindSegmentBounds(GridPoint start, Offset direction, bool color, out GridPoint forward, out GridPoint backward, out GridPoint center, out float length)
    {
        forward = start;
        backward = start;
        while (Contains(forward) && IsOn(forward) == color)
        {
            forward = forward + direction;
        }
        while (Contains(backward) && IsOn(backward) == color)
        {
            backward = backward - direction;
        }
        center = (forward + backward) / 2;
        length = (forward - backward).Length;
    }

    /// <summary>
    /// Maps each stepped cell to -1 when set and 1 when unset. Cells are read straight from the
    /// grid with no bounds test, so the whole line must lie inside the grid.
    /// </summary>
    public float[] Intersect(GridPoint from, GridPoint to)
    {
        LineStepper stepper = new LineStepper(from, to);
        float[] values = new float[stepper.Remaining];
        int index = 0;
        while (stepper.Remaining > 0)
        {
            GridPoint current = stepper.Current;
            values[index++] = (grid.GetColumn(current.Y)[current.X] ? (-1) : 1);
            stepper.Advance();
        }
        return values;
    }

    /// <summary>
    /// Samples the grid bilinearly at length·density evenly spaced points starting at from, and the
    /// last sample falls one step short of to. Example: from (0,0) to (10,0) at density 2 gives 20
    /// samples at x = 0, 0.5, …, 9.5. A count of 0 returns an empty array.
    /// </summary>
    public float[] SampleLineValues(GridPoint from, GridPoint to, float density)
    {
        Offset delta = to - from;
        int count = (int)(delta.Length * density);
        float[] values = new float[count];
        float x = from.X;
        float y = from.Y;
        float stepX = delta.X / (float)count;
        float stepY = delta.Y / (float)count;
        int i = 0;
        while (i < values.Length)
        {
            values[i] = grid.SampleBilinear(x, y);
            x += stepX;
            y += stepY;
            i++;
        }
        return values;
    }

    /// <summary>
    /// Works like SampleLineValues, but each entry sums three bilinear samples: one on the line and
    /// one at spread units to either side along the perpendicular.
    /// </summary>
    public float[] SampleBandValues(GridPoint from, GridPoint to, float density, float spread = 1f)
    {
        Offset delta = to - from;
        float length = delta.Length;
        int count = (int)(length * density);
        float[] values = new float[count];
        float x = from.X;
        float y = from.Y;
        float stepX = delta.X / (float)count;
        float stepY = delta.Y / (float)count;
        Direction2 unit = delta / length;
        Direction2 side = unit.Perpendicular * spread;
        int i = 0;
        while (i < values.Length)
        {
            float plus = grid.SampleBilinear(x + side.X, y + side.Y);
            float middle = grid.SampleBilinear(x, y);
            float minus = grid.SampleBilinear(x - side.X, y - side.Y);
            values[i] = plus + middle + minus;
            x += stepX;
            y += stepY;
            i++;
        }
        return values;
    }
}

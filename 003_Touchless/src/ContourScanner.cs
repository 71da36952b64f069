/*
 * Finds a row of evenly spaced foreground runs in a bit grid, measures each run's height above and
 * below the scan line, and passes the resulting flags to a decoder. TryComputeScale estimates a
 * module size from ten segment widths, and IsValidPath requires a background gap to the left.
 * TraceContour then sweeps the scan angle until the subclass accepts the module count, extends the
 * line up and down to the pattern's edges, and checks the aspect ratio. CreateOutline has
 * ComputeSegments turn bar heights into flag pairs and decodes them. Subclasses supply the
 * precision mode, the count and ratio rules, and the decoder.
 */
using System;
using System.Collections;

internal abstract class ContourScanner : ScannerBase
{
    /// <summary>
    /// Relative tolerance for comparing each paired segment width with the reference width in
    /// TryComputeScale.
    /// </summary>
    protected float MatchTolerance = 0.3f;
    /// <summary>
    /// Length of background, in module sizes, that IsValidPath requires to the left of the start
    /// point.
    /// </summary>
    protected float ScaleFactor = 2f;
    /// <summary>
    /// Limit of the angle sweep in TraceContour: π/4 radians on either side of horizontal.
    /// </summary>
    private float maxAngle = 0.7853982f;
    /// <summary>
    /// CountModules allows a run length within moduleSize times this factor, but never less than
    /// minStep pixels; a 5-pixel module gives 1, which is raised to 2.
    /// </summary>
    private float stepFactor = 0.2f;
    private float minStep = 2f;
    /// <summary>
    /// HasBoundaryHit tolerates this many matching pixels on one line before it reports no
    /// boundary.
    /// </summary>
    private int boundaryHitLimit = 5;
    private float moduleTolerance = 0.1f;
    /// <summary>
    /// ComputeSegments rejects a candidate when the tallest bar covers less than this share of the
    /// contour's diagonal.
    /// </summary>
    private float minCoverage = 0.75f;
    /// <summary>
    /// narrowFactor and wideFactor give the height unit as a share of the tallest bar, in
    /// high-precision and normal mode.
    /// </summary>
    private float narrowFactor = 0.33f;
    private float wideFactor = 0.5f;
    /// <summary>
    /// In normal mode, a bar whose lower half falls short of the longest lower half by more than
    /// this share of maxHeight rejects the candidate.
    /// </summary>
    private float maxOffsetFactor = 0.25f;
    /// <summary>
    /// Every TryComputeScale call reuses both buffers. The buffer holds SampleCount / 2 = 5 pair
    /// sums; the static SampleCount is set before any instance initializer runs.
    /// </summary>
    private Hashtable decodeRowResult = new Hashtable();
    private int[] decodeRowStringBuffer = new int[SampleCount / 2];
    protected static readonly int SampleCount = 10;

    protected ContourScanner()
    {
    }

    protected abstract bool IsHighPrecision();

    protected abstract bool IsAcceptableCount(int count);

    protected abstract bool IsWithinTolerance(float ratio);

    protected abstract Decoder GetSerializer();

    protected override int SampleSize()
    {
        return SampleCount;
    }

    /// <summary>
    /// Pairs segments 0+1, 2+3 and so on into five widths and counts how often each width occurs.
    /// It walks that table in Hashtable order, which is not sorted, and takes as reference the
    /// first width at which the running count reaches SampleCount / 4 = 2. The counts add up to 5,
    /// so a reference is always found. Every pair must be within MatchTolerance of it, and
    /// moduleSize is their mean; pairs 10, 10, 11, 9, 10 give 10.
    /// </summary>
    protected override bool TryComputeScale(int[] segments, out float moduleSize)
    {
        for (int i = 0, j = 0; j < SampleCount; i++, j += 2)
        {
            this.decodeRowStringBuffer[i] = segments[j] + segments[j + 1];
        }
        this.decodeRowResult.Clear();
        for (int k = 0; k < SampleCount / 2; k++)
        {
            int width = this.decodeRowStringBuffer[k];
            if (this.decodeRowResult.ContainsKey(width))
            {
                int count = (int) this.decodeRowResult[width];
                this.decodeRowResult[width] = count + 1;
            }
            else
            {
                this.decodeRowResult[width] = 1;
            }
        }
        int seen = 0;
        int limit = SampleCount / 4;
        float reference = -1f;
        foreach (int width in this.decodeRowResult.Keys)
        {
            seen += (int) this.decodeRowResult[width];
            if (seen >= limit)
            {
                reference = width;
                break;
            }
        }
        int used = 0;
        moduleSize = 0f;
        for (int s = 0; s < SampleCount / 2; s++)
        {
            moduleSize += this.decodeRowStringBuffer[s];
            // The first pair out of tolerance returns false, and moduleSize is left holding a
            // partial sum.
            if (!Tolerance.IsWithin((float) ((double) this.decodeRowStringBuffer[s] / (double) reference), 1f, this.MatchTolerance))
            {
                return false;
            }
            used++;
        }
        moduleSize = moduleSize / used;
        return true;
    }

    /// <summary>
    /// Checks up to moduleSize * ScaleFactor pixels directly left of x, stopping at column 0, and
    /// any ForegroundColor pixel fails the check. With moduleSize 4, pixels x-8 to x-1 must all be
    /// background.
    /// </summary>
    protected override bool IsValidPath(int x, int y, float moduleSize)
    {
        BitSet row = this.Grid.GetRow(y);
        int quietZone = (int) (moduleSize * this.ScaleFactor);
        int position = x - 1;
        for (int i = 0; i < quietZone && position >= 0; i++, position--)
        {
            if (!(row[position] ^ this.ForegroundColor))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Pixels outside the grid read as 0, so the gradient at the image border needs no special
    /// case.
    /// </summary>
    private int PixelAt(BitSet row, int x)
    {
        if (row == null)
        {
            return 0;
        }
        if (x < 0 || x >= row.Size)
        {
            return 0;
        }
        return row[x] ? 1 : 0;
    }

    protected override Contour TraceContour(int x, int y, float moduleSize)
    {
        BitSet above = y == 0 ? null : this.Grid.GetRow(y - 1);
        BitSet below = y == this.Grid.Height - 1 ? null : this.Grid.GetRow(y + 1);
        // A 1-2-1 weighted difference between the row above and the row below. A fully set row
        // above a clear row gives 4 and is rejected, so only starts with nearly balanced rows
        // pass.
        int gradient = this.PixelAt(above, x - 1) + 2 * this.PixelAt(above, x) + this.PixelAt(above, x + 1)
            - this.PixelAt(below, x - 1) - 2 * this.PixelAt(below, x) - this.PixelAt(below, x + 1);
        if (gradient < -1 || gradient > 1)
        {
            return null;
        }
        // Half a degree (π/360 radians) per step of the sweep.
        float angleStep = 0.008726646f;
        OptionalPoint start = new OptionalPoint(x, y);
        OptionalPoint end;
        float angle = 0f;
        int count = this.CountModules(start, moduleSize, this.ForegroundColor, angle, out end);
        int initialCount = count;
        // Tilts the scan one way until the count is acceptable. The sweep stops early once the
        // count drops below the count at angle 0, or when it reaches maxAngle.
        while (!this.IsAcceptableCount(count) && count >= initialCount && angle < this.maxAngle)
        {
            angle += angleStep;
            count = this.CountModules(start, moduleSize, this.ForegroundColor, angle, out end);
        }
        if (!this.IsAcceptableCount(count))
        {
            if (this.IsCancelled())
            {
                throw new EngineStateException();
            }
            // The first sweep failed, so it restarts from 0 and sweeps the other way under the
            // same limits.
            angle = 0f;
            count = this.CountModules(start, moduleSize, this.ForegroundColor, angle, out end);
            while (!this.IsAcceptableCount(count) && count >= initialCount && angle > -this.maxAngle)
            {
                angle -= angleStep;
                count = this.CountModules(start, moduleSize, this.ForegroundColor, angle, out end);
                if (this.IsCancelled())
                {
                    throw new EngineStateException();
                }
            }
        }
        if (!this.IsAcceptableCount(count))
        {
            return null;
        }
        GridVector span = end - start;
        // The normal is perpendicular to the scan direction (cos a, -sin a) and points up the
        // image at angle 0.
        FloatVector normal = new FloatVector(-(float) Math.Sin((double) angle), -(float) Math.Cos((double) angle));
        LineWalker upWalker = new LineWalker((FloatPoint) start, normal);
        // Steps the line's start upward until a span-long line parallel to the scan finds a
        // boundary, or the walker leaves the grid; the loop below does the same downward.
        while (this.Grid.Contains(upWalker.Current))
        {
            if (this.HasBoundaryHit(upWalker.Current, span))
            {
                break;
            }
            upWalker.MoveNext();
        }
        LineWalker downWalker = new LineWalker((FloatPoint) start, -normal);
        while (this.Grid.Contains(downWalker.Current))
        {
            if (this.HasBoundaryHit(downWalker.Current, span))
            {
                break;
            }
            downWalker.MoveNext();
        }
        OptionalPoint top = upWalker.Current;
        OptionalPoint bottom = downWalker.Current;
        GridVector extent = end - start;
        float length = extent.Length;
        extent = top - bottom;
        // Scan length divided by the measured height; the subclass decides which ratios pass.
        float ratio = length / extent.Length;
        if (!this.IsWithinTolerance(ratio))
        {
            return null;
        }
        // Corners run top-left, top-right, bottom-right, bottom-left, with the right side offset
        // from the left by span.
        Contour contour = new Contour((FloatPoint) top, (FloatPoint) (top + span), (FloatPoint) (bottom + span), (FloatPoint) bottom);
        return this.CreateOutline(start, end, contour, count);
    }

    /// <summary>
    /// Walks from start at the given angle. A module is counted, and end moved to that pixel, each
    /// time a run of color ends. run counts pixels since its last reset, covering a color run and
    /// the gap after it. When the next color run begins, run is compared with moduleSize: within
    /// tolerance it resets to 1, above moduleSize the scan stops, and below it keeps adding up.
    /// </summary>
    private int CountModules(OptionalPoint start, float moduleSize, bool color, float angle, out OptionalPoint end)
    {
        int modules = 0;
        int run = 0;
        bool current = !color;
        float tolerance = moduleSize * this.stepFactor;
        if (tolerance < this.minStep)
        {
            tolerance = this.minStep;
        }
        FloatVector direction = new FloatVector((float) Math.Cos((double) angle), -(float) Math.Sin((double) angle));
        end = start;
        LineWalker walker = new LineWalker((FloatPoint) start, direction);
        while (this.Grid.Contains(walker.Current))
        {
            if (this.Grid.GetRow(walker.Current.Y)[walker.Current.X] ^ current)
            {
                run++;
            }
            else
            {
                if (current == color)
                {
                    if (Tolerance.IsWithin(moduleSize, run, tolerance))
                    {
                        run = 1;
                    }
                    else if (run > moduleSize)
                    {
                        break;
                    }
                }
                else
                {
                    run++;
                    end = walker.Current;
                    modules++;
                }
                current = !current;
            }
            walker.MoveNext();
            if (this.IsCancelled())
            {
                throw new EngineStateException();
            }
        }
        // Leaving the grid inside a color run still counts that run, and end is set to the first
        // point outside the grid.
        if (!this.Grid.Contains(walker.Current) && current != color)
        {
            end = walker.Current;
            modules++;
        }
        return modules;
    }

    /// <summary>
    /// Returns false as soon as the sixth pixel matching PixelTest2 appears on the line from start
    /// to start+span, and true otherwise. TraceContour takes true as the edge of the pattern.
    /// </summary>
    protected bool HasBoundaryHit(OptionalPoint start, GridVector span)
    {
        LineWalker walker = new LineWalker(start, start + span);
        int remaining = this.boundaryHitLimit;
        while (!walker.AtEnd())
        {
            if (this.PixelTest2.IsMatch(walker.Current))
            {
                if (remaining-- == 0)
                {
                    return false;
                }
            }
            walker.MoveNext();
        }
        return true;
    }

    /// <summary>
    /// Returns null when the bar heights cannot be measured or the decoder returns no text;
    /// otherwise the contour gets one text value and the decoder's score.
    /// </summary>
    protected Contour CreateOutline(OptionalPoint start, OptionalPoint end, Contour contour, int count)
    {
        bool[][] modules = this.ComputeSegments(start, end, contour, count);
        if (modules == null)
        {
            return null;
        }
        float score;
        string text = this.GetSerializer().Decode(modules, out score);
        if (text != null)
        {
            contour.Values = new Value[] { new TextValue(text) };
            contour.Score = score;
        }
        else
        {
            contour = null;
        }
        return contour;
    }

    /// <summary>
    /// pitch = 2*length/(2*count-1), so count bars and count-1 gaps of equal width fill the length.
    /// Length 50 and count 3 give pitch 20 and searchLimit round(50/5) = 10. A bar is measured at
    /// each pixel where a run of startColor begins, including the start point at distance 0.
    /// </summary>
    protected bool[][] ComputeSegments(OptionalPoint start, OptionalPoint end, Contour contour, int count)
    {
        int index = 0;
        GridVector up = new GridVector(0, -1);
        GridVector down = new GridVector(0, 1);
        float[][] heights = new float[count][];
        bool[][] result = new bool[count][];
        float maxHeight = 0f;
        float maxLower = 0f;
        GridVector offset = start - end;
        float length = offset.Length;
        int searchLimit = (int) Math.Round((double) (length / (2 * count - 1)));
        if (searchLimit < 1)
        {
            searchLimit = 1;
        }
        float pitch = 2f * length / (2 * count - 1);
        bool startColor = this.Grid.GetRow(start.Y)[start.X];
        bool current = !startColor;
        float lastDistance = 0f;
        LineWalker walker = new LineWalker(start, end);
        while (!walker.AtEnd())
        {
            if (this.Grid.GetRow(walker.Current.Y)[walker.Current.X] ^ current)
            {
                if (current != startColor)
                {
                    offset = walker.Current - start;
                    float distance = offset.Length;
                    float position = distance / pitch;
                    // Accepts a bar lying within 0.4 of a whole multiple of pitch, or one pitch
                    // (within 10%) after the previous stored bar. Distance 41 with pitch 20 gives
                    // position 2.05.
                    bool isNextPitch = Tolerance.IsWithin(distance - lastDistance, pitch, pitch * this.moduleTolerance);
                    if (Tolerance.IsWithin(position, (float) Math.Round((double) position), 0.4f) || isNextPitch)
                    {
                        OptionalPoint upper = this.FindEdge(walker.Current, startColor, up, searchLimit);
                        OptionalPoint lower = this.FindEdge(walker.Current, startColor, down, searchLimit);
                        offset = upper - walker.Current;
                        float upperHeight = offset.Length;
                        offset = lower - walker.Current;
                        float lowerHeight = offset.Length;
                        if (lowerHeight > maxLower)
                        {
                            maxLower = lowerHeight;
                        }
                        float height = upperHeight + lowerHeight;
                        if (height > maxHeight)
                        {
                            maxHeight = height;
                        }
                        // A bar whose position does not round to the next expected index rejects
                        // the whole candidate. Bars beyond count still advance index but are not
                        // stored.
                        if ((int) Math.Round((double) position) == index || isNextPitch)
                        {
                            if (index < heights.Length)
                            {
                                heights[index] = new float[2];
                                heights[index][0] = upperHeight;
                                heights[index][1] = lowerHeight;
                            }
                            lastDistance = distance;
                            index++;
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                current = !current;
            }
            walker.MoveNext();
        }
        // The tallest bar is capped at, and compared with, the contour's diagonal from top-right
        // to bottom-left.
        FloatVector side = contour.BottomLeft - contour.TopRight;
        float sideLength = side.Length;
        if (maxHeight > sideLength)
        {
            maxHeight = sideLength;
        }
        if (maxHeight < sideLength * this.minCoverage)
        {
            return null;
        }
        // In high-precision mode with maxHeight 30, the unit is 9.9. A 12+3 bar gives 1.52 units,
        // so level 1 with the upper half taller becomes [true, false]; a 30-pixel bar gives 3.03
        // units, so level 2. In normal mode the unit is 15, and only bars taller than 22.5 set the
        // first flag.
        float unit = this.IsHighPrecision() ? maxHeight * this.narrowFactor : maxHeight * this.wideFactor;
        for (int i = 0; i < count; i++)
        {
            if (heights[i] != null)
            {
                if (!this.IsHighPrecision() && maxLower - heights[i][1] > maxHeight * this.maxOffsetFactor)
                {
                    return null;
                }
                float units = (heights[i][0] + heights[i][1]) / unit;
                int level = this.IsHighPrecision()
                    ? (units < 1.5f ? 0 : (units < 2.5f ? 1 : 2))
                    : (units > 1.5f ? 1 : 0);
                result[i] = new bool[2];
                if (this.IsHighPrecision())
                {
                    if (level == 2)
                    {
                        result[i][0] = result[i][1] = true;
                    }
                    else if (level == 0)
                    {
                        result[i][0] = result[i][1] = false;
                    }
                    else if (heights[i][0] > heights[i][1])
                    {
                        result[i][0] = true;
                        result[i][1] = false;
                    }
                    else
                    {
                        result[i][0] = false;
                        result[i][1] = true;
                    }
                }
                else
                {
                    result[i][0] = level == 1;
                }
            }
            else
            {
                // Positions with no measured bar decode as two false flags.
                result[i] = new bool[2];
            }
        }
        return result;
    }

    /// <summary>
    /// Snaps point.X to the left edge of the color run at or near it. It scans left over color
    /// pixels for at most range, then right past non-color pixels to the first color pixel. It
    /// fails if the run reaches past range on the left, if a true color finds no pixel before the
    /// right edge, or if the shift is not strictly inside ±range, so range 1 accepts only a shift
    /// of 0.
    /// </summary>
    private bool AlignToEdge(ref OptionalPoint point, bool color, int range)
    {
        BitSet row = this.Grid.GetRow(point.Y);
        int position = point.X;
        int lowest = position - range;
        int highest = position + range;
        for (; position >= 0 && row[position] == color && position >= lowest; position--)
        {
        }
        if (position >= 0 && row[position] == color)
        {
            return false;
        }
        while (position < 0 || (position < this.Grid.Width && row[position] != color && position <= highest))
        {
            position++;
        }
        if (color && position >= this.Grid.Width)
        {
            return false;
        }
        int shift = point.X - position;
        if (shift < range && shift > -range)
        {
            point.X = position;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Steps up or down one row at a time while AlignToEdge keeps finding the edge. After a failed
    /// row, each retry widens the allowed shift by one, and the search gives up past searchLimit.
    /// It returns the last aligned point, so if the first row fails, the input point comes back.
    /// </summary>
    private OptionalPoint FindEdge(OptionalPoint point, bool color, GridVector step, int searchLimit)
    {
        bool finished = false;
        OptionalPoint last = point;
        int range = 1;
        while (point.Y >= 0 && point.Y < this.Grid.Height && !finished)
        {
            if (this.AlignToEdge(ref point, color, range))
            {
                last = point;
                point.Y += step.Y;
                range = 1;
            }
            else if (range++ > searchLimit)
            {
                finished = true;
            }
        }
        return last;
    }
}

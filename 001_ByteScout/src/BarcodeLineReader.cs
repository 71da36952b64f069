/*
 * Finds and reads a row of bars in a binary image, starting from a candidate point supplied by the
 * RegionDetector base. TryComputeScore checks that consecutive run lengths pair into even widths
 * and yields a module size, and IsValidRange requires a quiet zone to the left. CreateRegion
 * searches for a scan angle at which CountRuns sees an accepted number of bars, bounds a
 * quadrilateral on both sides, and passes it to BuildResult. SampleSegments measures each bar
 * above and below the scan line, and the subclass's decoder turns the per-bar flag pairs into
 * text. Subclasses set the bar count, the length-to-height limit and whether bars have three
 * height levels or two.
 */
using System;
using System.Collections;

internal abstract class BarcodeLineReader : RegionDetector
{
    /// <summary>
    /// When true, SampleSegments grades each bar into three height levels (full, upper-only or
    /// lower-only, short); when false it only separates tall from short bars and requires a shared
    /// baseline.
    /// </summary>
    protected abstract bool UsesWideUnits();

    /// <summary>
    /// Decides whether the bar count CountRuns finds along a scan direction is acceptable;
    /// CreateRegion keeps rotating the scan until this holds or the angle range is used up.
    /// </summary>
    protected abstract bool IsValidCount(int count);

    /// <summary>
    /// Receives the scanned length divided by the found height of the region; returning false
    /// rejects the region.
    /// </summary>
    protected abstract bool IsWithinLimit(float ratio);

    protected abstract ITextWriter CreateDecoder();

    protected override int GetRunCount()
    {
        return RunCount;
    }

    /// <summary>
    /// Sums each adjacent pair of the RunCount run lengths (bar plus following gap), so 10 runs
    /// give 5 sums. A reference sum is taken by walking the histogram keys in the Hashtable's
    /// enumeration order until at least RunCount / 4 = 2 pairs are covered. Each pair's ratio to
    /// that reference must pass VectorMath.IsWithin around 1 with RunTolerance. For sums 6, 7, 6,
    /// 6, 6 with reference 6 the ratios are 1.0 and about 1.17, and if all pass the out value is 31
    /// / 5 = 6.2.
    /// </summary>
    protected override bool TryComputeScore(int[] moduleOrder, out float avgModuleSize)
    {
        for (int i = 0, j = 0; i < RunCount; i += 2, j++)
        {
            pairSums[j] = moduleOrder[i] + moduleOrder[i + 1];
        }

        // The table and pairSums are instance fields reused on every call, so earlier counts must
        // be cleared first.
        histogram.Clear();
        for (int i = 0; i < RunCount / 2; i++)
        {
            if (histogram.ContainsKey(pairSums[i]))
            {
                int count = (int)histogram[pairSums[i]];
                histogram[pairSums[i]] = count + 1;
            }
            else
            {
                histogram[pairSums[i]] = 1;
            }
        }

        int total = 0;
        int thresh = RunCount / 4;
        float max = -1f;
        foreach (int key in histogram.Keys)
        {
            total += (int)histogram[key];
            if (total >= thresh)
            {
                max = key;
                break;
            }
        }

        int sum = 0;
        avgModuleSize = 0f;
        for (int i = 0; i < RunCount / 2; i++)
        {
            avgModuleSize += pairSums[i];
            if (!VectorMath.IsWithin((float)(pairSums[i] / (double)max), 1f, RunTolerance))
                return false;
            sum++;
        }
        // sum always equals RunCount / 2 here, because any failing pair has already returned.
        avgModuleSize /= sum;
        return true;
    }

    /// <summary>
    /// Checks up to totalMs * QuietZoneFactor pixels to the left of startX in row startY, and each
    /// must differ from invertFirst. With totalMs 10 that means 20 pixels. Reaching the left image
    /// border before that counts as a pass.
    /// </summary>
    protected override bool IsValidRange(int startX, int startY, float totalMs)
    {
        BitRow row = BitMatrix.GetColumn(startY);
        int radmin = (int)(totalMs * QuietZoneFactor);
        int shift = startX - 1;
        for (int count = 0; count < radmin && shift >= 0; count++, shift--)
        {
            if (!(row[shift] ^ invertFirst))
                return false;
        }
        return true;
    }

    /// <summary>
    /// A missing neighbouring row or an out-of-range x reads as 0, so the gradient in CreateRegion
    /// also works at image borders.
    /// </summary>
    private int GetBit(BitRow row, int x)
    {
        if (row == null)
            return 0;
        if (x < 0 || x >= row.Length)
            return 0;
        return row[x] ? 1 : 0;
    }

    protected override Quad CreateRegion(int startX, int startY, float modulesize)
    {
        BitRow above = startY == 0 ? null : BitMatrix.GetColumn(startY - 1);
        BitRow below = startY == BitMatrix.Height - 1 ? null : BitMatrix.GetColumn(startY + 1);
        // Vertical gradient with 1-2-1 weights: the row above minus the row below around startX. A
        // value beyond ±1 means those rows differ strongly, i.e. the start sits on a horizontal
        // edge, and no region is built from it.
        int shiftX = GetBit(above, startX - 1) + 2 * GetBit(above, startX) + GetBit(above, startX + 1)
            - GetBit(below, startX - 1) - 2 * GetBit(below, startX) - GetBit(below, startX + 1);
        if (shiftX < -1 || shiftX > 1)
            return null;

        // π/360 radians (half a degree), the increment used in each direction while searching the
        // scan angle up to MaxAngle (π/4).
        float angleStep = 0.008726646f;
        GridPoint P = new GridPoint(startX, startY);
        GridPoint endPoint;
        float psize = 0f;
        int step = CountRuns(P, modulesize, invertFirst, psize, out endPoint);
        int prevVal = step;
        // Rotates one way while the count is not accepted and has not fallen below the count at
        // angle zero.
        while (!IsValidCount(step) && step >= prevVal && psize < MaxAngle)
        {
            psize += angleStep;
            step = CountRuns(P, modulesize, invertFirst, psize, out endPoint);
        }
        // Failing that, the search restarts from angle zero and rotates the other way under the
        // same conditions.
        if (!IsValidCount(step))
        {
            if (IsCancelled())
                throw new CancelledException2();
            psize = 0f;
            step = CountRuns(P, modulesize, invertFirst, psize, out endPoint);
            while (!IsValidCount(step) && step >= prevVal && psize > -MaxAngle)
            {
                psize -= angleStep;
                step = CountRuns(P, modulesize, invertFirst, psize, out endPoint);
                if (IsCancelled())
                    throw new CancelledException2();
            }
        }
        if (!IsValidCount(step))
            return null;

        // diff runs from the start to the point after the last counted bar and becomes the long
        // side of the quad.
        Offset diff = endPoint - P;
        // This unit vector is perpendicular to the scan direction (cos, -sin) used in CountRuns.
        // Stepping along it and its negation finds, on each side, the first line parallel to the
        // scan that IsLineValid accepts, and these two lines bound the region's height.
        Direction2 unitNormal = new Direction2(-(float)Math.Sin(psize), -(float)Math.Cos(psize));
        LineStepper leftParam = new LineStepper((FloatPoint)P, unitNormal);
        while (BitMatrix.Contains(leftParam.Current))
        {
            if (IsLineValid(leftParam.Current, diff))
                break;
            leftParam.Advance();
        }
        LineStepper rightParam = new LineStepper((FloatPoint)P, -unitNormal);
        while (BitMatrix.Contains(rightParam.Current))
        {
            if (IsLineValid(rightParam.Current, diff))
                break;
            rightParam.Advance();
        }
        GridPoint a = leftParam.Current;
        GridPoint b = rightParam.Current;
        float scala = (endPoint - P).Length / (a - b).Length;
        if (!IsWithinLimit(scala))
            return null;

        Quad result = new Quad((FloatPoint)a, (FloatPoint)(a + diff), (FloatPoint)(b + diff), (FloatPoint)b);
        return BuildResult(P, endPoint, result, step);
    }

    /// <summary>
    /// Walks from P along angle shift and counts completed runs of colour black, setting result to
    /// the pixel just after the last one. runLength measures from one bar's first pixel to the next
    /// bar's first pixel, which is comparable to modsize (a bar-plus-gap sum). If that pitch is
    /// within tolerance, the new bar restarts the count at 1. If it is longer than modsize, the
    /// walk ends; if shorter, accumulation continues. A bar still open when the walk leaves the
    /// image is also counted, with result outside the image.
    /// </summary>
    private int CountRuns(GridPoint P, float modsize, bool black, float shift, out GridPoint result)
    {
        int count = 0;
        int runLength = 0;
        bool current = !black;
        // 20% of modsize but never below 2 pixels: modsize 6 gives 1.2, which is raised to 2.
        float tolerance = modsize * RunToleranceFactor;
        if (tolerance < MinRunTolerance)
            tolerance = MinRunTolerance;
        Direction2 up = new Direction2((float)Math.Cos(shift), -(float)Math.Sin(shift));
        result = P;
        LineStepper stepper = new LineStepper((FloatPoint)P, up);
        while (BitMatrix.Contains(stepper.Current))
        {
            if (BitMatrix.GetColumn(stepper.Current.Y)[stepper.Current.X] ^ current)
            {
                runLength++;
            }
            else
            {
                if (current == black)
                {
                    if (VectorMath.IsWithin(modsize, runLength, tolerance))
                    {
                        runLength = 1;
                    }
                    else if (runLength > modsize)
                    {
                        break;
                    }
                }
                else
                {
                    runLength++;
                    result = stepper.Current;
                    count++;
                }
                current = !current;
            }
            stepper.Advance();
            if (IsCancelled())
                throw new CancelledException2();
        }
        if (!BitMatrix.Contains(stepper.Current) && current != black)
        {
            result = stepper.Current;
            count++;
        }
        return count;
    }

    /// <summary>
    /// Walks from p to p + diff and rejects the line on the sixth pixel for which context.IsOn
    /// equals invertFirst, so up to MaxMismatches (5) such pixels are tolerated.
    /// </summary>
    protected bool IsLineValid(GridPoint p, Offset diff)
    {
        LineStepper stepper = new LineStepper(p, p + diff);
        int allowed = MaxMismatches;
        while (!stepper.IsDone())
        {
            if (context.IsOn(stepper.Current) == invertFirst)
            {
                if (allowed-- == 0)
                    return false;
            }
            stepper.Advance();
        }
        return true;
    }

    /// <summary>
    /// Returns the quad carrying the decoded text, with the decoder's confidence as Score, or null
    /// when sampling or decoding fails.
    /// </summary>
    protected Quad BuildResult(GridPoint start, GridPoint end, Quad quad, int count)
    {
        bool[][] segments = SampleSegments(start, end, quad, count);
        if (segments == null)
            return null;
        float confidence;
        string text = CreateDecoder().Serialize(segments, out confidence);
        if (text != null)
        {
            quad.Values = new DataValue[] { new TextValue(text) };
            quad.Score = confidence;
        }
        else
        {
            quad = null;
        }
        return quad;
    }

    /// <summary>
    /// Walks from start to end and, at each leading edge of a start-coloured bar (including the bar
    /// at start), measures how far the bar reaches up and down. Bars are expected at multiples of
    /// unit = 2·length/(2·count−1), since count bars and count−1 gaps span 2·count−1 equal modules.
    /// For example, length 95 and count 10 give unit 10 and searchRange 5. A bar is taken if its
    /// position is within 0.4 of a whole number or it follows the last stored bar by about one
    /// unit. A taken bar whose rounded position is not the next index fails the whole sample.
    /// </summary>
    protected bool[][] SampleSegments(GridPoint start, GridPoint end, Quad quad, int count)
    {
        int index = 0;
        Offset up = new Offset(0, -1);
        Offset down = new Offset(0, 1);
        float[][] heights = new float[count][];
        bool[][] result = new bool[count][];
        float maxHeight = 0f;
        float maxDown = 0f;
        float length = (start - end).Length;
        int searchRange = (int)Math.Round((double)(length / (2 * count - 1)));
        if (searchRange < 1)
            searchRange = 1;
        float unit = 2f * length / (2 * count - 1);
        bool startColor = BitMatrix.GetColumn(start.Y)[start.X];
        bool current = !startColor;
        float lastPosition = 0f;
        LineStepper stepper = new LineStepper(start, end);
        while (!stepper.IsDone())
        {
            if (BitMatrix.GetColumn(stepper.Current.Y)[stepper.Current.X] ^ current)
            {
                if (current != startColor)
                {
                    float distance = (stepper.Current - start).Length;
                    float position = distance / unit;
                    // isStep uses the distance since the last stored bar, so bars may drift from
                    // the ideal grid as long as each is within 10% of one unit from its
                    // predecessor.
                    bool isStep = VectorMath.IsWithin(distance - lastPosition, unit, unit * StepTolerance);
                    if (VectorMath.IsWithin(position, (float)Math.Round((double)position), 0.4f) | isStep)
                    {
                        GridPoint top = FindEdge(stepper.Current, startColor, up, searchRange);
                        GridPoint bottom = FindEdge(stepper.Current, startColor, down, searchRange);
                        float upHeight = (top - stepper.Current).Length;
                        float downHeight = (bottom - stepper.Current).Length;
                        if (downHeight > maxDown)
                            maxDown = downHeight;
                        float total = upHeight + downHeight;
                        if (total > maxHeight)
                            maxHeight = total;
                        if ((int)Math.Round((double)position) == index | isStep)
                        {
                            // Bars found beyond count still advance index but are not stored.
                            if (index < heights.Length)
                            {
                                heights[index] = new float[2];
                                heights[index][0] = upHeight;
                                heights[index][1] = downHeight;
                            }
                            lastPosition = distance;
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
            stepper.Advance();
        }

        // The quad's side is the region height found in CreateRegion. The tallest bar is capped to
        // it and must reach at least MinHeightRatio (75%) of it.
        Direction2 side = quad.TopLeft - quad.BottomLeft;
        float sideLength = side.Length;
        if (maxHeight > sideLength)
            maxHeight = sideLength;
        if (maxHeight < sideLength * MinHeightRatio)
            return null;
        // One step of bar height: a third of the tallest bar for three-level bars, half of it for
        // two-level bars.
        float threshold = UsesWideUnits() ? maxHeight * WideUnitFactor : maxHeight * NarrowUnitFactor;

        for (int i = 0; i < count; i++)
        {
            result[i] = new bool[2];
            // Bars that were never stored keep both flags false.
            if (heights[i] == null)
                continue;
            // Two-level bars must share a baseline: a bar whose downward extent falls short of the
            // deepest by more than a quarter of maxHeight rejects the sample.
            if (!UsesWideUnits() && maxDown - heights[i][1] > maxHeight * MaxHeightDifference)
                return null;
            float units = (heights[i][0] + heights[i][1]) / threshold;
            if (UsesWideUnits())
            {
                // Below 1.5 steps (about 0.5 of maxHeight) gives level 0, below 2.5 steps (about
                // 0.83) gives level 1, and anything taller gives level 2. At level 1 the longer
                // half decides which flag is set. For example, with maxHeight 30 the threshold is
                // 9.9, and a bar 18 tall gives 1.82, which is level 1.
                int level = units < 1.5f ? 0 : units < 2.5f ? 1 : 2;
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
                // Tall means more than 1.5 half-heights, i.e. over three quarters of maxHeight.
                result[i][0] = units > 1.5f;
            }
        }
        return result;
    }

    /// <summary>
    /// On row p.Y, walks left from p.X over pixels of colour black for at most range steps, and
    /// fails if the run goes further. It then walks right to the first matching pixel, which is the
    /// run's left edge, or the next run to the right if p.X did not match. p moves there only if
    /// that is fewer than range pixels from the old x.
    /// </summary>
    private bool TrySnap(ref GridPoint p, bool black, int range)
    {
        BitRow row = BitMatrix.GetColumn(p.Y);
        int x = p.X;
        int min = x - range;
        int max = x + range;
        for (; x >= 0 && row[x] == black && x >= min; x--)
        {
        }
        if (x >= 0 && row[x] == black)
            return false;
        while (x < 0 || (x < BitMatrix.Width && row[x] != black && x <= max))
        {
            x++;
        }
        if (x >= BitMatrix.Width)
            return false;
        int shift = p.X - x;
        if (shift < range && shift > -range)
        {
            p.X = x;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Follows a bar from p one row at a time in direction.Y, re-snapping x on each row. A failed
    /// snap is retried on the same row with a range one wider, and once the widest try (range + 1)
    /// fails, the search stops. The last row that snapped is returned as the bar's end in that
    /// direction.
    /// </summary>
    private GridPoint FindEdge(GridPoint p, bool black, Offset direction, int range)
    {
        bool done = false;
        GridPoint last = p;
        int tries = 1;
        while (p.Y >= 0 && p.Y < BitMatrix.Height && !done)
        {
            if (TrySnap(ref p, black, tries))
            {
                last = p;
                p.Y += direction.Y;
                tries = 1;
            }
            else if (tries++ > range)
            {
                done = true;
            }
        }
        return last;
    }

    /// <summary>
    /// Allowed deviation of each pair sum's ratio to the reference in TryComputeScore.
    /// </summary>
    protected float RunTolerance = 0.3f;
    /// <summary>
    /// Quiet-zone width in multiples of the totalMs passed to IsValidRange.
    /// </summary>
    protected float QuietZoneFactor = 2f;
    private float MaxAngle = 0.7853982f;
    private float RunToleranceFactor = 0.2f;
    private float MinRunTolerance = 2f;
    private int MaxMismatches = 5;
    private float StepTolerance = 0.1f;
    private float MinHeightRatio = 0.75f;
    private float WideUnitFactor = 0.33f;
    private float NarrowUnitFactor = 0.5f;
    private float MaxHeightDifference = 0.25f;
    /// <summary>
    /// Scratch state for TryComputeScore, shared across calls on one instance.
    /// </summary>
    private Hashtable histogram = new Hashtable();
    private int[] pairSums = new int[RunCount / 2];

    protected BarcodeLineReader()
    {
    }

    /// <summary>
    /// Number of alternating runs TryComputeScore reads from moduleOrder; pairSums holds half as
    /// many sums.
    /// </summary>
    protected static readonly int RunCount = 10;
}

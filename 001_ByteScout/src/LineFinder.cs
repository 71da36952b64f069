/*
 * Finds long, thin, dark lines on a light image and can paint over them. Each row, or each column
 * when transposed, becomes a prefix-sum profile of pixels at or above a brightness threshold.
 * SegmentSearch.ScanRow runs over these profiles through ParallelLoop.ParallelFor and looks for
 * windows that are almost all dark while a row Step away is mostly light. It grows each hit into a
 * run, gets its thickness and centre from MeasureWidth, and filters it. DetectAndDraw paints the
 * accepted segments white through EraseHorizontal or EraseVertical, while CollectLines only
 * returns them. MergeSegments joins fragments that lie on the same or adjacent rows.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;

internal class LineFinder
{
    /// <summary>
    /// Sets only the default row step, Step = 1 + longest side / 180, so a 1000x800 image gets Step
    /// 6.
    /// </summary>
    private const float HeadLength = 180f;
    /// <summary>
    /// Sets the scan window, 5 + longest side / 45, with a floor of 25; a 1000-pixel side gives
    /// (int)27.2 = 27.
    /// </summary>
    private const float MinHeadLength = 45f;
    private const float MinSimilarity = 50f;
    /// <summary>
    /// The bright-pixel limit inside a dark window is 10% of the window, 2.7 for a window of 27.
    /// </summary>
    private const float MinSimilarityRatio = 0.1f;
    /// <summary>
    /// A neighbouring row needs at least 60% bright pixels in the window, 16.2 for a window of 27.
    /// </summary>
    private const float MaxDistortionRatio = 0.6f;
    /// <summary>
    /// MeasureWidth treats a rise of this much in the normalized bright count as the edge of the
    /// line.
    /// </summary>
    private const float MinSlopeToImproveThickness = 0.7f;
    /// <summary>
    /// Bright counts across the neighbouring rows must differ by at least this fraction of the run
    /// length, or no width is measured.
    /// </summary>
    private const float ThicknessCorrectionThresholdRatio = 0.6f;
    /// <summary>
    /// A thick candidate is kept only if its bright fraction stays at or below this base plus
    /// length / 15000.
    /// </summary>
    private const float MaxNormalizedDistortionToImproveThickness = 0.02f;

    #region Simplified interface

    /// <summary>
    /// Locks the bitmap for writing, finds segments in one orientation and paints them white in
    /// place, but only where the pixels around each segment confirm it.
    /// </summary>
    public static void DetectAndDraw(ref Bitmap image, bool vertical)
    {
        using (var bitmap = new LockedBitmap2(image, ImageLockMode.ReadWrite))
        {
            int threshold = ComputeThreshold(bitmap, false, 0.7f);

            var lines = FindSegments(bitmap, threshold, vertical, -1);

            // Segments from a horizontal scan have equal start and end Y, so they reach
            // EraseHorizontal; transposed ones reach EraseVertical.
            EraseLines(bitmap, lines, null, true, true);
        }
    }

    /// <summary>
    /// Found segments are appended to the given lists. A null list skips the scan for that
    /// direction.
    /// </summary>
    public static void CollectLines(ref Bitmap image, ref List<Segment> linesHorizontal, ref List<Segment> linesVertical)
    {
        using (var bitmap = new LockedBitmap2(image, ImageLockMode.ReadOnly))
        {
            int threshold = ComputeThreshold(bitmap, false, 0.7f);

            if (linesHorizontal != null)
            {
                linesHorizontal.AddRange(FindSegments(bitmap, threshold, false, -1));
            }

            if (linesVertical != null)
            {
                linesVertical.AddRange(FindSegments(bitmap, threshold, true, -1));
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns a blend of the mean and the maximum of the first byte of each pixel, weighted by
    /// correctionRatio. With a dark background it uses a fixed mean of 127 and a fixed maximum of
    /// 255.
    /// </summary>
    private static unsafe int ComputeThreshold(LockedBitmap2 bitmap, bool darkBackground, float correctionRatio = 0.7f)
    {
        long max = 0;
        long sum = 0;

        if (!darkBackground)
        {
            int width = bitmap.Width;
            int height = bitmap.Height;
            int pixelSize = bitmap.PixelSize;

            for (int y = 0; y < height; y++)
            {
                byte* row = bitmap.Scan0 + y * bitmap.Stride;

                for (int x = 0; x < width; x++)
                {
                    // Reads only the first byte of each pixel, which is the blue byte in the BGR
                    // layouts that FillPoints writes.
                    byte value = row[x * pixelSize];

                    if (value > max)
                    {
                        max = value;
                    }

                    sum += value;
                }
            }

            // This is integer division, so the mean is truncated.
            sum /= width * height;
        }
        else
        {
            max = 255;
            sum = 127;
        }

        // For example, a mean of 200 and a maximum of 255 with a ratio of 0.7 give (200 + 178.5) /
        // 1.7 = 222.6, which becomes 222.
        int threshold = (int)((sum + max * correctionRatio) / (1f + correctionRatio));
        return threshold;
    }

    /// <summary>
    /// Builds the profiles and sizes the window and thresholds, then scans every row that has a
    /// profile row Step above and below it. A negative step selects the default from HeadLength.
    /// </summary>
    private static List<Segment> FindSegments(LockedBitmap2 bitmap, int threshold, bool transposed, int step = -1)
    {
        var search = new SegmentSearch();

        search.Step = step;
        search.Transposed = transposed;

        if (search.Step < 0)
        {
            search.Step = (int)(1f + Math.Max(bitmap.Width, bitmap.Height) / HeadLength);
        }

        search.Result = new List<Segment>();
        search.RowLength = bitmap.Width;

        int height = bitmap.Height;

        if (search.Transposed)
        {
            // When transposed, columns are scanned as rows, so the row length becomes the image
            // height.
            search.RowLength = bitmap.Height;
            height = bitmap.Width;
        }

        if (search.Transposed)
        {
            search.Rows = BuildColumnProfiles(bitmap, threshold);
        }
        else
        {
            search.Rows = BuildRowProfiles(bitmap, threshold);
        }

        search.Window = (int)(5f + Math.Max(search.RowLength, height) / MinHeadLength);

        // The floor keeps the window at 25 or more; with a small window the 10% limit would allow
        // almost no bright pixels.
        if (search.Window < 25)
        {
            search.Window = 25;
        }

        search.LowThreshold = MinSimilarityRatio * search.Window;
        search.HighThreshold = MaxDistortionRatio * search.Window;

        // Rows start at Step and the upper bound is pulled in by Step, because ScanRow reads the
        // profiles at y - Step and y + Step.
        ParallelLoop.ParallelFor(search.Step, height - search.Step, search.ScanRow);

        return search.Result;
    }

    /// <summary>
    /// Counts the bright pixels from Start.X through End.X inclusive, since profile index End.X + 1
    /// covers End.X, and divides by Length to get the bright fraction of the run.
    /// </summary>
    private static double AverageFill(int[][] rows, Segment line)
    {
        return (rows[line.End.Y][line.End.X + 1] - rows[line.Start.Y][line.Start.X]) / line.Length;
    }

    private static void EraseLines(LockedBitmap2 bitmap, List<Segment> lines, Color? color = null, bool horizontal = true, bool vertical = true)
    {
        // A null color means white.
        Color fillColor = !color.HasValue ? Color.White : color.Value;

        // One point buffer is reused for every segment; each eraser clears it first.
        List<Point> points = new List<Point>();

        foreach (var line in lines)
        {
            if (line == null)
            {
                continue;
            }

            float half = line.Width / 2f;

            float lineHeight = Math.Abs(line.ExactEnd.Y - line.ExactStart.Y);

            // Orientation comes from the exact endpoints. A tie counts as vertical.
            if (Math.Abs(line.ExactEnd.X - line.ExactStart.X) > lineHeight)
            {
                if (horizontal)
                {
                    EraseHorizontal(bitmap, line, points, fillColor, half);
                }
            }
            else
            {
                if (vertical)
                {
                    EraseVertical(bitmap, line, points, fillColor, half);
                }
            }
        }
    }

    /// <summary>
    /// Writes the color at each point's byte offset X * pixelSize + Y * stride. An 8-bit pixel gets
    /// the green component, 3- and 4-byte pixels get BGR or BGRA, and other sizes are left
    /// unchanged.
    /// </summary>
    private static unsafe void FillPoints(LockedBitmap2 bitmap, List<Point> points, Color color)
    {
        int pixelSize = bitmap.PixelSize;

        int stride = bitmap.Stride;

        foreach (var point in points)
        {
            byte* pixel = bitmap.Scan0 + point.X * pixelSize + point.Y * stride;

            switch (pixelSize)
            {
                case 1:
                    *pixel = color.G;
                    break;
                case 3:
                    pixel[0] = color.B;
                    pixel[1] = color.G;
                    pixel[2] = color.R;
                    break;
                case 4:
                    pixel[0] = color.B;
                    pixel[1] = color.G;
                    pixel[2] = color.R;
                    pixel[3] = color.A;
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Walks the segment one pixel at a time along x and checks that the band around the
    /// interpolated y is darker than the rows just outside it. The whole band is painted only if
    /// enough columns pass.
    /// </summary>
    private static unsafe void EraseHorizontal(LockedBitmap2 bitmap, Segment line, List<Point> points, Color color, float half)
    {
        points.Clear();

        float x1 = line.ExactStart.X;
        float x2 = line.ExactEnd.X;
        float dx = x2 - x1;

        int matches = 0;

        int pixelSize = bitmap.PixelSize;
        int stride = bitmap.Stride;

        // A segment less than one pixel wide has nothing to walk.
        if (dx < 1)
        {
            return;
        }

        for (float x = x1; x <= x2; x++)
        {
            float y = Lerp(line.ExactStart.Y, line.ExactEnd.Y, (x - x1) / dx);

            int above = 0;
            int inside = 0;
            int below = 0;
            // Points to the first byte of column x, so column[ty * stride] is the pixel at row ty.
            byte* column = bitmap.Scan0 + (int)(x * pixelSize);

            var ty = (int)(y - half);

            // Averages the two pixels just above the band; the next step does the same for the two
            // pixels just below it.
            above = (column[(ty - 1) * stride] + column[(ty - 2) * stride]) / 2;

            ty = (int)(y + half);

            below = (column[(ty + 1) * stride] + column[(ty + 2) * stride]) / 2;

            int count = 0;

            for (ty = (int)(y - half); ty <= y + half; ++ty)
            {
                byte value = column[ty * stride];

                inside += value;

                count++;
            }

            inside /= count;

            // A column matches when both sides are brighter than 90% of the band mean and both are
            // at least 127. For example, a band mean of 40 with sides of 200 and 210 matches.
            if (!(above <= inside * 0.9f) && !(below <= inside * 0.9f) && above >= 127 && below >= 127)
            {
                // Two extra pixels on each side are painted, which also covers antialiased edges.
                float tyFrom = y - half - 2;
                float tyTo = y + half + 2;

                for (float t = tyFrom; t <= tyTo; t++)
                {
                    points.Add(new Point((int)x, (int)t));
                }

                matches++;
            }
        }

        // At least 85% of the columns must match, or nothing is painted; a segment 100 pixels long
        // needs 85 matches.
        if (matches < (x2 - x1) * 0.85f)
        {
            points.Clear();
        }

        FillPoints(bitmap, points, color);
    }

    /// <summary>
    /// The same test as EraseHorizontal with the axes exchanged. Here a segment shorter than two
    /// rows is skipped.
    /// </summary>
    private static unsafe void EraseVertical(LockedBitmap2 bitmap, Segment line, List<Point> points, Color color, float half)
    {
        points.Clear();

        float y1 = line.ExactStart.Y;
        float y2 = line.ExactEnd.Y;
        float dy = y2 - y1;

        int matches = 0;

        int pixelSize = bitmap.PixelSize;
        int stride = bitmap.Stride;

        if (dy < 2)
        {
            return;
        }

        for (float y = y1; y <= y2; ++y)
        {
            float x = Lerp(line.ExactStart.X, line.ExactEnd.X, (y - y1) / dy);

            int left = 0;
            int inside = 0;
            int right = 0;
            byte* row = bitmap.Scan0 + (int)(y * stride);

            var tx = (int)(x - half);

            left = (row[(tx - 1) * pixelSize] + row[(tx - 2) * pixelSize]) / 2;

            tx = (int)(x + half);

            right = (row[(tx + 1) * pixelSize] + row[(tx + 2) * pixelSize]) / 2;

            int count = 0;

            for (tx = (int)(x - half); tx <= x + half; ++tx)
            {
                byte value = row[tx * pixelSize];

                inside += value;

                count++;
            }

            inside /= count;

            if (!(left <= inside * 0.9f) && !(right <= inside * 0.9f) && left >= 127 && right >= 127)
            {
                float txFrom = x - half - 2;
                float txTo = x + half + 2;

                for (float t = txFrom; t <= txTo; t++)
                {
                    points.Add(new Point((int)t, (int)y));
                }

                matches++;
            }
        }

        if (matches < (y2 - y1) * 0.85f)
        {
            points.Clear();
        }

        FillPoints(bitmap, points, color);
    }

    /// <summary>
    /// Linear interpolation: p = 0 gives v1, p = 1 gives v2, and p = 0.25 between 10 and 20 gives
    /// 12.5.
    /// </summary>
    private static float Lerp(float v1, float v2, float p)
    {
        return v1 * (1 - p) + v2 * p;
    }

    /// <summary>
    /// Compares bright counts over the run's x span on the rows from y - range to y + range,
    /// normalizes them to 0..1, and looks outward from the run row for the first row brighter by
    /// more than 0.7. The rows between the two edges give Width, and their midpoint gives the exact
    /// y. Width is -1 when no edge is found.
    /// </summary>
    private static void MeasureWidth(int[][] rows, Segment line, int range)
    {
        int y = line.Start.Y;

        float minSpread = ThicknessCorrectionThresholdRatio * (line.End.X - line.Start.X);

        float edgeThreshold = MinSlopeToImproveThickness;

        float[] sums = new float[range * 2 + 1];

        for (int offset = -range; offset <= range; ++offset)
        {
            // The difference of two prefix sums gives the bright pixels from Start.X through End.X
            // on row y + offset. ScanRow's row bounds keep y + offset inside the profile array.
            sums[range + offset] = rows[y + offset][line.End.X + 1] - rows[y + offset][line.Start.X];
        }

        float min = float.MaxValue;
        float max = float.MinValue;

        for (var i = 0; i < sums.Length; ++i)
        {
            if (sums[i] < min)
            {
                min = sums[i];
            }

            if (sums[i] > max)
            {
                max = sums[i];
            }
        }

        // Bright counts that barely change across the rows mean there is no line edge here, so the
        // width is marked invalid.
        if ((max - min) < minSpread)
        {
            line.Width = -1;
            return;
        }

        for (var i = 0; i < sums.Length; ++i)
        {
            sums[i] = (sums[i] - min) / (max - min);
        }

        // This is the normalized count of the run row itself. The row is dark, so the value is
        // usually near 0.
        float center = sums[range];

        int top = 0;

        for (int offset = -1; offset >= -range; --offset)
        {
            if (sums[range + offset] - center > edgeThreshold)
            {
                top = offset;
                break;
            }
        }

        int bottom = 0;

        for (int offset = 1; offset <= range; ++offset)
        {
            if (sums[range + offset] - center > edgeThreshold)
            {
                bottom = offset;
                break;
            }
        }

        // Both edges must lie within range rows, or the width is invalid; ScanRow then drops the
        // segment.
        if (top == 0 || bottom == 0)
        {
            line.Width = -1;
            return;
        }

        // For example, top = -2 and bottom = 3 give width 4 and a centre of y + 0.5.
        line.Width = bottom - top - 1;

        var middle = line.Start.Y + (bottom + top) / 2f;

        line.ExactStart = new PointF(line.Start.X, middle);
        line.ExactEnd = new PointF(line.End.X, middle);
    }

    /// <summary>
    /// row[i] - row[i - 1] is the bright bit of pixel i - 1, so a zero marks a dark pixel. Returns
    /// the first dark pixel at or after max(start, 1) - 1, or -1 if there is none. The clamp keeps
    /// i - 1 at zero or above.
    /// </summary>
    private static int FindRunStart(int[] row, int start)
    {
        if (start <= 0)
        {
            start = 1;
        }

        for (int i = start; i < row.Length; ++i)
        {
            if (row[i] - row[i - 1] == 0)
            {
                return i - 1;
            }
        }

        return -1;
    }

    /// <summary>
    /// Each profile has Width + 1 entries, with profile[0] = 0 and profile[x + 1] = the number of
    /// bright pixels in 0..x, so the bright count in [a, b) is p[b] - p[a]. Every row gets its own
    /// array, so rows can be filled independently.
    /// </summary>
    private static int[][] BuildRowProfiles(LockedBitmap2 bitmap, int threshold)
    {
        var builder = new RowProfileBuilder();
        builder.Source = bitmap;
        builder.Threshold = threshold;
        builder.Length = builder.Source.Width;
        int height = builder.Source.Height;
        builder.PixelSize = builder.Source.PixelSize;
        builder.Profile = new int[builder.Source.Height][];

        ParallelLoop.ParallelFor(0, height, builder.FillRow);

        return builder.Profile;
    }

    /// <summary>
    /// The same prefix sums as BuildRowProfiles, taken down each column and indexed by x.
    /// </summary>
    private static int[][] BuildColumnProfiles(LockedBitmap2 bitmap, int threshold)
    {
        var builder = new ColumnProfileBuilder();
        builder.Source = bitmap;
        builder.Threshold = threshold;
        int width = builder.Source.Width;
        builder.Length = builder.Source.Height;
        builder.PixelSize = builder.Source.PixelSize;
        builder.Stride = builder.Source.Stride;
        builder.Profile = new int[builder.Source.Width][];

        ParallelLoop.ParallelFor(0, width, builder.FillColumn);

        return builder.Profile;
    }

    /// <summary>
    /// Horizontal and vertical segments are merged separately. Vertical ones are swapped into row
    /// form so that MergeRows can handle them, then swapped back. The segment objects passed in are
    /// modified in place and appear again in the result.
    /// </summary>
    internal static List<Segment> MergeSegments(List<Segment> lines)
    {
        List<Segment> filteredLines = new List<Segment>();

        foreach (var line in lines)
        {
            if (line == null)
            {
                continue;
            }

            if (!line.IsVertical)
            {
                filteredLines.Add(line);
            }
        }

        List<Segment> result = MergeRows(filteredLines);

        filteredLines.Clear();

        foreach (var line in lines)
        {
            if (line != null && line.IsVertical)
            {
                line.SwapAxes();
                filteredLines.Add(line);
            }
        }

        filteredLines = MergeRows(filteredLines);

        foreach (var line in filteredLines)
        {
            line.SwapAxes();
        }

        result.AddRange(filteredLines);

        return result;
    }

    /// <summary>
    /// Buckets segments by rounded ExactStart.Y and joins close neighbours within each row. It then
    /// unites segments whose x ranges overlap on adjacent rows and joins each group into one
    /// segment. The segments in a group are joined into a single object.
    /// </summary>
    private static List<Segment> MergeRows(List<Segment> lines)
    {
        var rows = new List<List<Segment>>();

        foreach (var line in lines)
        {
            int y = (int)Math.Round((double)line.ExactStart.Y);

            // The row list is padded with null entries up to the bucket index, so rows without
            // segments stay null.
            while (rows.Count < y + 1)
            {
                rows.Add(null);
            }

            if (rows[y] == null)
            {
                rows[y] = new List<Segment>();
            }

            rows[y].Add(line);
        }

        foreach (var row in rows)
        {
            if (row != null)
            {
                // The comparison delegate is created on first use and cached for later calls.
                row.Sort(SegmentComparer.CachedComparison ?? (SegmentComparer.CachedComparison = new Comparison<Segment>(SegmentComparer.Instance.CompareByStartX)));
            }
        }

        int maxGap = 10;

        foreach (var row in rows)
        {
            if (row != null && row.Count > 1)
            {
                for (int i = 1; i < row.Count; i++)
                {
                    Segment previous = row[i - 1];
                    Segment current = row[i];

                    // The gap may be negative, which means the segments overlap. For example, one
                    // ending at 100 and the next starting at 108 are joined; the decrement then
                    // compares the grown segment with the following one.
                    if (current.Start.X - previous.End.X <= maxGap)
                    {
                        Join(previous, current);
                        row.RemoveAt(i);
                        i--;
                    }
                }
            }
        }

        var groups = new Dictionary<Segment, int>();

        foreach (var row in rows)
        {
            if (row != null)
            {
                foreach (var line in row)
                {
                    // Group ids start as each segment's hash code. Segment does not override
                    // GetHashCode, so this is the default object hash.
                    groups[line] = line.GetHashCode();
                }
            }
        }

        for (int i = 1; i < rows.Count; i++)
        {
            List<Segment> previousRow = rows[i - 1];
            List<Segment> currentRow = rows[i];

            if (previousRow != null && currentRow != null)
            {
                foreach (var lineA in currentRow)
                {
                    foreach (var lineB in previousRow)
                    {
                        if (Overlaps(lineA, lineB))
                        {
                            int groupA = groups[lineA];
                            int groupB = groups[lineB];

                            // The larger id is relabelled to the smaller one wherever it occurs,
                            // so whole chains of overlapping segments end up with one id.
                            if (groupA < groupB)
                            {
                                ReplaceGroup(groups, groupB, groupA);
                            }
                            else
                            {
                                ReplaceGroup(groups, groupA, groupB);
                            }
                        }
                    }
                }
            }
        }

        // The first segment seen for each id becomes the representative, and the others are joined
        // into it.
        var merged = new Dictionary<int, Segment>();

        foreach (var pair in groups)
        {
            Segment existing = null;

            if (!merged.TryGetValue(pair.Value, out existing))
            {
                merged[pair.Value] = pair.Key;
            }
            else
            {
                Join(existing, pair.Key);
            }
        }

        return new List<Segment>(merged.Values);
    }

    /// <summary>
    /// Matching entries are collected first and written afterwards, because the dictionary cannot
    /// be changed while it is being enumerated.
    /// </summary>
    private static void ReplaceGroup(Dictionary<Segment, int> groups, int oldGroup, int newGroup)
    {
        var matching = new List<KeyValuePair<Segment, int>>();

        foreach (var pair in groups)
        {
            if (pair.Value != oldGroup)
            {
                continue;
            }

            matching.Add(pair);
        }

        foreach (var pair in matching)
        {
            groups[pair.Key] = newGroup;
        }
    }

    /// <summary>
    /// Tests whether closed x intervals intersect; segments that only touch at an end count as
    /// overlapping.
    /// </summary>
    private static bool Overlaps(Segment lineA, Segment lineB)
    {
        if (lineA.End.X < lineB.Start.X)
        {
            return false;
        }

        if (lineA.Start.X > lineB.End.X)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Stretches lineA to cover lineB's x extent, taking lineB's endpoints along with it, and
    /// length-weights the widths.
    /// </summary>
    private static void Join(Segment lineA, Segment lineB)
    {
        if (lineA.Start.X > lineB.Start.X)
        {
            lineA.Start = lineB.Start;

            lineA.ExactStart = lineB.ExactStart;
        }

        if (lineA.End.X < lineB.End.X)
        {
            lineA.End = lineB.End;

            lineA.ExactEnd = lineB.ExactEnd;
        }

        // lineA.Length here is already the stretched length. For example, widths 2 (new length
        // 100) and 4 (length 50) give (200 + 200) / 150 = 2.67.
        lineA.Width = (lineA.Width * lineA.Length + lineB.Width * lineB.Length) / (lineA.Length + lineB.Length);
    }

    internal class Segment
    {
        private Point start;

        private Point end;

        private PointF exactStart;

        private PointF exactEnd;

        private float width;

        public Point Start { get => start; internal set => start = value; }

        public Point End { get => end; internal set => end = value; }

        public PointF ExactStart { get => exactStart; internal set => exactStart = value; }

        public PointF ExactEnd { get => exactEnd; internal set => exactEnd = value; }

        public float Width { get => width; internal set => width = value; }

        /// <summary>
        /// Vertical only when the exact y extent is strictly larger than the x extent.
        /// </summary>
        public bool IsVertical => Math.Abs(ExactEnd.X - ExactStart.X) < Math.Abs(ExactEnd.Y - ExactStart.Y);

        /// <summary>
        /// Measured between the integer endpoints, not the exact ones.
        /// </summary>
        public float Length
        {
            get
            {
                var difx = Start.X - End.X;
                var dify = Start.Y - End.Y;
                return (float)Math.Sqrt(difx * difx + dify * dify);
            }
        }

        /// <summary>
        /// Transposes both point pairs. ScanRow uses this to map segments found in column profiles
        /// back to image coordinates, and MergeSegments uses it to process verticals as rows.
        /// </summary>
        internal void SwapAxes()
        {
            this.Start = new Point(this.Start.Y, this.Start.X);
            this.End = new Point(this.End.Y, this.End.X);
            this.ExactStart = new PointF(this.ExactStart.Y, this.ExactStart.X);
            this.ExactEnd = new PointF(this.ExactEnd.Y, this.ExactEnd.X);
        }
    }

    /// <summary>
    /// Holds the profiles and the limits that FindSegments prepares, and collects the accepted
    /// segments into a shared list.
    /// </summary>
    private sealed class SegmentSearch
    {
        public int[][] Rows;
        public int Step;
        public int Window;
        public float LowThreshold;
        public float HighThreshold;
        public int RowLength;
        public bool Transposed;
        public List<LineFinder.Segment> Result;

        /// <summary>
        /// Slides the window along row y. Each hit is grown into a maximal dark run, measured and
        /// filtered before it is added to Result.
        /// </summary>
        internal void ScanRow(int y)
        {
            int[] above = Rows[y - Step];
            int[] current = Rows[y];
            int[] below = Rows[y + Step];

            for (int x = 0; x < RowLength - Window; ++x)
            {
                int aboveSum = above[x + Window] - above[x];
                int currentSum = current[x + Window] - current[x];
                int belowSum = below[x + Window] - below[x];

                // Skips unless the current window has at most LowThreshold bright pixels and at
                // least one of the rows Step away has HighThreshold or more.
                if (!(currentSum <= LowThreshold) || !(aboveSum >= HighThreshold) && !(belowSum >= HighThreshold))
                    continue;

                int start = LineFinder.FindRunStart(current, x);

                int end = -1;

                if (start == -1)
                {
                    continue;
                }

                // Continues from the run start. When the inner loop stops, the outer loop resumes
                // past the run and does not rescan it.
                x = start;

                for (; x < RowLength - Window; ++x)
                {
                    if (current[x + Window] - current[x] > LowThreshold)
                        break;

                    // Records the last dark pixel at the leading edge of the window while the
                    // window stays dark, so End is the rightmost dark pixel reached.
                    if (current[x + Window + 1] - current[x + Window] == 0)
                    {
                        end = x + Window;
                    }
                }

                if (end < 0)
                {
                    continue;
                }

                var line = new LineFinder.Segment()
                {
                    Start = new Point(start, y),
                    End = new Point(end, y)
                };

                LineFinder.MeasureWidth(Rows, line, Step);

                // Rejects runs with no measured width, runs thicker than Step, and runs less than
                // 8 times as long as they are thick. For example, width 3 needs length 24.
                if (line.Width <= 0 || line.Width > Step || line.Length / line.Width < 8)
                {
                    continue;
                }

                // A line thicker than a third of Step (integer division) is dropped if its run row
                // has too many bright pixels. At length 300 the allowed fraction is 0.02 + 0.02 =
                // 0.04.
                if (line.Width > Step / 3 && LineFinder.AverageFill(Rows, line) > LineFinder.MaxNormalizedDistortionToImproveThickness + line.Length / 15000f)
                {
                    continue;
                }

                if (Transposed)
                {
                    line.SwapAxes();
                }

                // Rows may be scanned concurrently, so adding to the shared result list is
                // serialized.
                lock (Result)
                {
                    Result.Add(line);
                }
            }
        }
    }

    private sealed class RowProfileBuilder
    {
        public int[][] Profile;
        public int Length;
        public LockedBitmap2 Source;
        public int PixelSize;
        public int Threshold;

        internal unsafe void FillRow(int y)
        {
            var profile = Profile[y] = new int[Length + 1];

            int sum = 0;

            byte* row = Source.Scan0 + y * Source.Stride;

            for (var x = 0; x < Length; ++x)
            {
                // Pixels at or above the threshold count as 1, which means bright.
                int value = row[x * PixelSize] < Threshold ? 0 : 1;
                sum += value;

                profile[x + 1] = sum;
            }
        }
    }

    private sealed class ColumnProfileBuilder
    {
        public int[][] Profile;
        public int Length;
        public LockedBitmap2 Source;
        public int PixelSize;
        public int Stride;
        public int Threshold;

        internal unsafe void FillColumn(int x)
        {
            var profile = Profile[x] = new int[Length + 1];

            int sum = 0;

            // Points to the first byte of pixel x in row 0; stepping by Stride moves down the
            // column.
            byte* column = Source.Scan0 + x * PixelSize;

            for (var y = 0; y < Length; ++y)
            {
                int value = column[y * Stride] < Threshold ? 0 : 1;
                sum += value;

                profile[y + 1] = sum;
            }
        }
    }

    [Serializable]
    private sealed class SegmentComparer
    {
        /// <summary>
        /// Holds a lazily created delegate for CompareByStartX, so sorting reuses one instance.
        /// </summary>
        public static Comparison<LineFinder.Segment> CachedComparison;

        public static readonly LineFinder.SegmentComparer Instance = new LineFinder.SegmentComparer();

        /// <summary>
        /// Orders segments by exact start x, ascending.
        /// </summary>
        internal int CompareByStartX(LineFinder.Segment a, LineFinder.Segment b)
        {
            return a.ExactStart.X.CompareTo(b.ExactStart.X);
        }
    }
}

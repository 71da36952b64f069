/*
 * Given four rough corner points of a symbol in a binarized bitmap, grows the bottom-right corner
 * outward, estimates module counts along two edges from run-length histograms, and then samples
 * and decodes a grid with candidate block layouts. detect is the entry point: it moves the corner,
 * calls EstimateModuleCounts (which relies on MeasureModuleCount and CountModules), and passes the
 * counts to RefineAndDecode. RefineAndDecode calls TryDecode on the corners as given, then again
 * after adjusting them. Every pixel query goes through the shared BitmapAnalyzer, and a null
 * result means no layout decoded.
 */
using System;
using System.Collections.Generic;
using System.Text;

internal class AlignmentLocator
{
    /// <summary>
    /// Bitmap source queried by every measurement and sampling step in this class.
    /// </summary>
    private BitmapAnalyzer _datamatrixBarcodeDetector { get; set; }

    private Encoding _encoding { get; set; }
    /// <summary>
    /// When true, detect makes a second decode attempt with the roles of the two edges swapped.
    /// </summary>
    private bool _findPureBarcode { get; set; }
    private const int INIT_SIZE = 8;
    public AlignmentLocator(BitmapAnalyzer datamatrixBarcodeDetector, Encoding encoding, bool findPureBarcode)
    {
        _datamatrixBarcodeDetector = datamatrixBarcodeDetector;
        _encoding = encoding;
        _findPureBarcode = findPureBarcode;
    }

    /// <summary>
    /// Returns a Quad carrying decoded values and a score. Returns null when two corners coincide,
    /// the top edge is longer than both bitmap dimensions, a module count can't be measured, or no
    /// layout decodes.
    /// </summary>
    public Quad detect(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight)
    {
        FloatPoint initialBottomRight = bottomRight;
        // Unit vectors along the top and left edges; a zero vector means two corners coincide, so
        // there is no direction to step in.
        Direction2 right = (topRight - topLeft).Normalized;
        Direction2 down = (bottomLeft - topLeft).Normalized;
        if (right.IsZero() || down.IsZero())
            return null;

        // Top edge length in pixels; the check rejects only when it exceeds both the width and the
        // height.
        int size = (int)(topRight - topLeft).Length;
        if (size > _datamatrixBarcodeDetector.Width && size > _datamatrixBarcodeDetector.Height)
            return null;

        // Corner search is limited to 15% of the top edge length, with a floor of 5 steps; e.g. a
        // 100-pixel edge allows 15 steps, a 20-pixel edge gives 3, raised to 5.
        int maxSteps = (int)((topRight - topLeft).Length * 0.15f);
        if (maxSteps < 5)
            maxSteps = 5;

        bool done = false;
        int steps = maxSteps;
        int transitions;
        // Each pass makes two run-statistic measurements from the rounded corner, using topRight
        // and then bottomLeft combined with the corner through VectorMath.Add. When a statistic
        // exceeds 0.2 and the next point is inside the bitmap, the corner moves one unit right or
        // down. Looping stops after a pass that moves nothing or when the step budget is used up.
        for (; !done && steps > 0; steps--)
        {
            done = true;
            int runs;
            float ratio;
            if (_datamatrixBarcodeDetector.MeasureRunStatistics(true, false, bottomRight.Round(), VectorMath.Add((GridPoint)bottomRight, (GridPoint)topRight), out transitions, out runs, out ratio) > 0.2f
                && _datamatrixBarcodeDetector.IsInside(bottomRight + right))
            {
                bottomRight += right;
                done = false;
            }
            if (_datamatrixBarcodeDetector.MeasureRunStatistics(true, false, bottomRight.Round(), VectorMath.Add((GridPoint)bottomRight, (GridPoint)bottomLeft), out transitions, out runs, out ratio) > 0.2f
                && _datamatrixBarcodeDetector.IsInside(bottomRight + down))
            {
                bottomRight += down;
                done = false;
            }
        }
        // steps reaches zero when the budget runs out, including when the last allowed pass is the
        // first to move nothing; in either case the corner returns to its input value.
        if (steps == 0)
            bottomRight = initialBottomRight;

        Quad result = null;
        float rows = 0f;
        float columns = 0f;
        if (!EstimateModuleCounts(topLeft, topRight, bottomLeft, bottomRight, right, down, ref columns, ref rows))
            return result;

        // The second attempt, made only with _findPureBarcode, swaps top-right with bottom-left,
        // right with down and rows with columns, so the symbol is read transposed.
        result = RefineAndDecode(topLeft, topRight, bottomLeft, bottomRight, right, down, columns, rows, maxSteps);
        if (result == null && _findPureBarcode)
            result = RefineAndDecode(topLeft, bottomLeft, topRight, bottomRight, down, right, rows, columns, maxSteps);

        return result;
    }

    /// <summary>
    /// Tries the corners as given. If that fails, it either pulls the bottom-right corner back by
    /// one diagonal step when modules are small, or walks the top-right and bottom-left corners
    /// inward, and then tries once more.
    /// </summary>
    private Quad RefineAndDecode(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight, Direction2 right, Direction2 down, float columns, float rows, int maxSteps)
    {
        Quad quad = TryDecode(topLeft, topRight, bottomLeft, bottomRight, right, down, columns, rows);
        if (quad != null)
            return quad;

        Direction2 side = topRight - topLeft;
        // Below 5 pixels per module, e.g. a 40-pixel edge with 10 columns, corner walking is
        // skipped and only the bottom-right corner is moved back one unit in each direction.
        if (side.Length / columns < 5f)
        {
            return TryDecode(topLeft, topRight, bottomLeft, bottomRight - right - down, right, down, columns, rows);
        }

        int transitions, runs;
        float ratio;
        bool done = false;
        int steps = maxSteps;
        // While the statistic measured from top-right toward top-left (via VectorMath.Add) exceeds
        // 0.8, top-right steps against down, at most maxSteps times; the loop below does the same
        // for bottom-left against right.
        for (; !done && steps > 0; steps--)
        {
            done = true;
            if (_datamatrixBarcodeDetector.MeasureRunStatistics(true, false, topRight.Round(), VectorMath.Add((GridPoint)topRight, (GridPoint)topLeft), out transitions, out runs, out ratio) > 0.8f
                && _datamatrixBarcodeDetector.IsInside(topRight + down))
            {
                topRight -= down;
                done = false;
            }
        }

        steps = maxSteps;
        done = false;
        for (; !done && steps > 0; steps--)
        {
            done = true;
            if (_datamatrixBarcodeDetector.MeasureRunStatistics(true, false, bottomLeft.Round(), VectorMath.Add((GridPoint)bottomLeft, (GridPoint)topLeft), out transitions, out runs, out ratio) > 0.8f
                && _datamatrixBarcodeDetector.IsInside(bottomLeft + right))
            {
                bottomLeft -= right;
                done = false;
            }
        }

        return TryDecode(topLeft, topRight, bottomLeft, bottomRight, right, down, columns, rows);
    }

    /// <summary>
    /// Columns are measured on lines parallel to the bottom edge and rows on lines parallel to the
    /// right edge; a zero count fails the estimate. When VectorMath.NearlyEqual judges the ratio
    /// equal to 1, both counts become their mean; e.g. 13.8 and 14.2 would both become 14.
    /// </summary>
    private bool EstimateModuleCounts(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight, Direction2 right, Direction2 down, ref float columns, ref float rows)
    {
        columns = MeasureModuleCount(bottomLeft, bottomRight, down);
        if (columns == 0f)
            return false;

        rows = MeasureModuleCount(topRight, bottomRight, right);
        if (rows == 0f)
            return false;

        if (VectorMath.NearlyEqual(rows / columns, 1f))
        {
            float average = (columns + rows) / 2f;
            columns = rows = average;
        }
        return true;
    }

    /// <summary>
    /// Builds a Curve over the rounded counts and tests the pixel at the centre of the last module.
    /// Unset selects the standard path, which decodes byte values with DecodeSegments; set selects
    /// the bit path through DecodeBlocks. Each neighbouring layout from BlockLayout2.FindNeighbors
    /// is sampled, and the first one whose values decode is returned.
    /// </summary>
    private Quad TryDecode(FloatPoint topLeft, FloatPoint topRight, FloatPoint bottomLeft, FloatPoint bottomRight, Direction2 right, Direction2 down, float columns, float rows)
    {
        int columnCount = (int)Math.Round((double)columns);
        int rowCount = (int)Math.Round((double)rows);
        Curve curve = new Curve(columnCount, rowCount, topLeft, bottomLeft, topRight, bottomRight, true);
        GridPoint corner = (GridPoint)curve.PixelCenterAt(columnCount - 1, rowCount - 1);
        bool standard = !_datamatrixBarcodeDetector.IsSet(corner.X, corner.Y);

        foreach (BlockLayout2 layout in BlockLayout2.FindNeighbors(columns, rows, standard))
        {
            Curve[][] grid = new Curve[][] { new Curve[] { new Curve(layout.Width, layout.Height, topLeft, bottomLeft, topRight, bottomRight, true) } };
            QrSymbolReader reader = new QrSymbolReader(_datamatrixBarcodeDetector, layout, grid);
            DataSegment segment = reader.SampleGrid(false);
            // A null segment from plain module-centre sampling triggers a retry that measures
            // module spacing along the far edges.
            if (segment == null)
                segment = reader.SampleGrid(true);
            // On the standard path a segment without byte values can't be decoded, so the layout
            // is skipped.
            if (segment == null || standard && segment.Values == null)
                continue;

            DataValue[] values;
            if (standard)
                values = QrDecoder.DecodeSegments(segment.Values, _encoding);
            else
                values = QrDecoder.DecodeBlocks(segment.Bits, segment.Length, segment.Mode, segment.Checksum, _encoding);

            if (values != null)
                return new Quad(topLeft, topRight, bottomLeft, bottomRight) { Values = values, Score = segment.Score };
        }
        return null;
    }

    /// <summary>
    /// Tests up to 10 parallel lines, shifting both ends by -step each time. Among lines with more
    /// than 3 transitions and more than 8 pixels per pair of runs, it keeps the one with the
    /// highest ratio, with ties broken by score. Returns 0 when no line qualifies, otherwise the
    /// module count of the best line.
    /// </summary>
    private float MeasureModuleCount(FloatPoint from, FloatPoint to, Direction2 step)
    {
        int attempts = 10;
        float ratio = 0f;
        float score = 0f;
        int transitions, runs;
        FloatPoint bestFrom = from;
        FloatPoint bestTo = to;
        float length = (to - from).Length;
        int found = 0;
        float bestRatio = 0f;
        float bestScore = 0f;

        while (attempts > 0 && found < 20)
        {
            score = _datamatrixBarcodeDetector.MeasureRunStatistics(true, true, (GridPoint)from, (GridPoint)to, out transitions, out runs, out ratio);
            // Example: a 100-pixel line with 20 runs gives 10, which passes the threshold of 8;
            // with 30 runs it gives about 6.7 and fails.
            float runLength = length * 2f / runs;
            if (transitions > 3 && runLength > 8f)
            {
                if (ratio > bestRatio || ratio == bestRatio && score > bestScore)
                {
                    bestRatio = ratio;
                    bestScore = score;
                    bestFrom = from;
                    bestTo = to;
                    found++;
                }
            }
            attempts--;
            from -= step;
            to -= step;
        }

        if (found != 0)
            return CountModules((GridPoint)bestFrom, (GridPoint)bestTo);
        return 0f;
    }

    /// <summary>
    /// Walks the pixel line after skipping its first two pixels and builds a histogram of pair
    /// lengths. Each counted length runs from one return to the starting colour to the next, so it
    /// spans one stretch of each colour. The most frequent length is refined by a weighted mean
    /// over neighbouring lengths and halved to give one module's length. The number of pixels
    /// walked is then divided by that length.
    /// </summary>
    private float CountModules(GridPoint from, GridPoint to)
    {
        SortedDictionary<int, int> histogram = new SortedDictionary<int, int>();
        int total = 0;
        int run = 0;

        LineStepper stepper = new LineStepper(from, to);
        if (!stepper.IsDone())
            stepper.Advance();
        if (!stepper.IsDone())
            stepper.Advance();

        if (!stepper.IsDone())
        {
            bool first = _datamatrixBarcodeDetector.IsSet(stepper.Current.X, stepper.Current.Y);
            bool current = first;
            while (!stepper.IsDone())
            {
                bool value = _datamatrixBarcodeDetector.IsSet(stepper.Current.X, stepper.Current.Y);
                if (value != current)
                {
                    if (value == first)
                    {
                        if (histogram.ContainsKey(run))
                            histogram[run] = histogram[run] + 1;
                        else
                            histogram.Add(run, 1);
                        run = 0;
                    }
                    current = value;
                }
                run++;
                stepper.Advance();
                total++;
            }
        }

        // The unfinished pair at the end of the line is counted as well.
        if (run > 0)
        {
            if (histogram.ContainsKey(run))
                histogram[run] = histogram[run] + 1;
            else
                histogram.Add(run, 1);
        }

        // SortedDictionary yields keys in ascending order, so with strict > the first pick is the
        // smallest length with the top count.
        int mode = -1;
        foreach (int key in histogram.Keys)
        {
            if (mode == -1 || histogram[key] > histogram[mode])
                mode = key;
        }

        List<int> candidates = new List<int>(10);
        int peak = histogram[mode];
        foreach (int key in histogram.Keys)
        {
            if (histogram[key] == peak)
                candidates.Add(key);
        }

        // When several lengths share the top count, the middle one is taken, or the integer mean
        // of the two middle ones for an even number; e.g. tied lengths 6, 8, 10, 12 give (8+10)/2
        // = 9, which need not be a key.
        if (candidates.Count % 2 != 0)
            mode = candidates[candidates.Count / 2];
        else
            mode = (candidates[candidates.Count / 2] + candidates[candidates.Count / 2 - 1]) / 2;

        float outerBefore = 0f;
        float before = 0f;
        float center = peak;
        float after = 0f;
        float outerAfter = 0f;
        // Neighbours at ±1 join the mean only for lengths above 2, and those at ±2 only for
        // lengths above 10.
        if (mode > 2)
        {
            before = histogram.ContainsKey(mode - 1) ? histogram[mode - 1] : 0;
            after = histogram.ContainsKey(mode + 1) ? histogram[mode + 1] : 0;
            if (mode > 10)
            {
                outerBefore = histogram.ContainsKey(mode - 2) ? histogram[mode - 2] : 0;
                outerAfter = histogram.ContainsKey(mode + 2) ? histogram[mode + 2] : 0;
            }
        }

        // Example: counts 2, 10, 4 at lengths 9, 10, 11 give (18+100+44)/16 = 10.125; halved, that
        // is 5.06, so a 202-pixel walk yields about 40 modules.
        float moduleLength = ((mode - 2) * outerBefore + (mode - 1) * before + mode * center + (mode + 1) * after + (mode + 2) * outerAfter)
                             / (outerBefore + before + center + after + outerAfter);
        moduleLength /= 2f;
        return total / moduleLength;
    }
}

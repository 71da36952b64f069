/// <summary>
/// Scans the bitmap row by row for 7-module finder runs and decodes a symbol around each new one.
/// It reports the results with Token.Aztec. ScanRow filters the runs, uses SevenModuleSpec to build
/// a core pattern, and uses BuildSymbol to read a compact or full symbol. For large symbols,
/// BuildSymbol samples through a traced grid of reference points. ReadBits walks the module spiral
/// into codewords and error-corrects them, and DecodeData turns the corrected bits into values. The
/// located and segments lists keep the same finder from being handled again on later rows.
/// </summary>
internal class SymbolBuilder : ShapeProvider
{
    public override Token GetIterator() {
        return Token.Aztec;
    }

    protected override DecodeResult[] BuildShapes() {
        width = BitMatrix.Width;
        height = BitMatrix.Height;
        return FindSymbols();
    }

    private DecodeResult[] FindSymbols() {
        // All scanners, trackers and lists are rebuilt on each call, so results from earlier
        // bitmaps do not carry over.
        analyzer = new BitmapAnalyzer(BitMatrix);
        rowScanner = new SplitSearcher(ModulePattern.FinderPattern, true, false, 2, -1f, -1f);
        edgeScanner = new SplitSearcher(ModulePattern.FinderPattern, true, false, 2, -1f, -1f);
        verticalTracker = new PathTracker(BitMatrix, ModulePattern.FinderPattern[0], false, 2);
        horizontalTracker = new PathTracker(BitMatrix, ModulePattern.FinderPattern[0], false, 2);
        found = new System.Collections.Generic.LinkedList<Quad>();
        located = new System.Collections.Generic.LinkedList<Quad>();
        segments = new System.Collections.Generic.LinkedList<Candidate3>();
        for (int y = 0; y < height; y += RowStep) {
            if (IsCancelled()) {
                throw new CancelledException2();
            }

            BitRow row = BitMatrix.GetColumn(y);
            ScanRow(y, row);
            // A MaxResults of zero or less means there is no limit. The limit is checked only
            // after a whole row, so one row can push the count past it.
            if (MaxResults <= 0) {
                continue;
            }

            if (found.Count >= MaxResults) {
                break;
            }
        }

        System.Collections.ArrayList results = new System.Collections.ArrayList();
        foreach (Quad quad in found) {
            DecodeResult result = new DecodeResult();
            string text = "";
            if (quad.Values != null) {
                // All decoded values are joined into one text string, which is empty if there are
                // none.
                foreach (DataValue value in quad.Values) {
                    text += value.ToString();
                }
            }

            result.Kind = Token.Aztec;
            result.Text = text;
            // The outline closes back on TopLeft. Its bounds are the rounded box around the listed
            // corners.
            result.Points = new System.Drawing.Point[] {
                (System.Drawing.Point)quad.TopLeft, (System.Drawing.Point)quad.TopRight,
                (System.Drawing.Point)quad.BottomLeft, (System.Drawing.Point)quad.BottomRight,
                (System.Drawing.Point)quad.TopLeft
            };
            result.Color = System.Drawing.Color.Blue;
            byte[] pointTypes = new byte[] {0, 1, 1, 1, 1};
            System.Drawing.Drawing2D.GraphicsPath outline = new System.Drawing.Drawing2D.GraphicsPath(result.Points, pointTypes);
            result.Bounds = System.Drawing.Rectangle.Round(outline.GetBounds());
            result.Confidence = quad.Score;
            results.Add(result);
        }

        return (DecodeResult[])results.ToArray(typeof (DecodeResult));
    }

    private void ScanRow(int y, BitRow row) {
        rowScanner.Start(row);
        while (rowScanner.GetCanvas() != null) {
            GridPoint left = new GridPoint(rowScanner.StartIndex, y);
            GridPoint right = new GridPoint(rowScanner.EndIndex, y);
            GridPoint middle = new GridPoint(rowScanner.MidIndex, left.Y);
            // offset is the distance between the middle of the run and the scanner's MidIndex.
            int offset = (left.X + right.X) / 2 - middle.X;
            if (offset < 0) {
                offset = -offset;
            }

            // A run is dropped only when its offset is both outside 10% of the run width and at
            // least MaxCenterOffset. For example, a 70-pixel run with an offset of 5 is kept.
            if (!VectorMath.IsWithin(offset, 0f, (right.X - left.X) * CenterTolerance) && offset >= MaxCenterOffset) {
                continue;
            }

            Candidate3 segment = new Candidate3(null, left.X, right.X, left.Y);
            // A run equal to one already seen replaces the stored segment and is not processed
            // again, so each finder is handled once.
            System.Collections.Generic.LinkedListNode<Candidate3> node = segments.Find(segment);
            if (node != null) {
                node.Value = segment;
                continue;
            }

            segments.AddLast(segment);

            bool known = false;
            // Runs whose middle falls inside an already located pattern are skipped.
            foreach (Quad quad in located) {
                if (quad.Contains(middle)) {
                    known = true;
                    break;
                }
            }

            if (known) {
                continue;
            }

            SevenModuleSpec spec = new SevenModuleSpec();
            ModulePattern pattern = null;
            if (!GridCell.TryFindEdge(analyzer, left, right, middle, edgeScanner, spec, out GridPoint edgeStart, out GridPoint edgeEnd)) {
                continue;
            }

            // The threshold is computed from this run before the quadrilateral is located.
            analyzer.ComputeThreshold(left, right);
            pattern = (ModulePattern)GridCell.LocateQuadrilateral(analyzer, left, right, middle, verticalTracker, horizontalTracker, spec);
            if (pattern == null) {
                continue;
            }

            // The pattern is recorded as located before decoding, so a finder that fails to decode
            // is still not tried again.
            located.AddFirst(pattern);
            // BuildSymbol may replace the pattern by ref with the fitted 11-module pattern, which
            // is the one stored in found.
            EncodedSymbol symbol = BuildSymbol(analyzer, ref pattern);
            if (symbol == null) {
                continue;
            }

            System.Collections.BitArray bits = null;
            float confidence = 1f;
            // Symbols of kind Rune carry no data bits, so the confidence stays 1.
            if (symbol.Kind != Engine.Rune) {
                bits = ReadBits(symbol, out confidence);
            }

            DataValue[] values = DecodeData(symbol, bits);
            if (values == null) {
                continue;
            }

            pattern.Values = values;
            pattern.Score = confidence;
            found.AddFirst(pattern);
            located.AddFirst(pattern);
        }

        // Updates the segment list for this row; the returned paths are not used.
        Candidate3.TakeRecent(segments, y);
    }

    private EncodedSymbol BuildSymbol(BitmapAnalyzer image, ref ModulePattern pattern) {
        // The 15x15 buffer is large enough for both the 11x11 compact sampling and the 15x15 full
        // resampling.
        bool[][] samples = ArrayUtils.CreateBoolMatrix(15, 15);
        Curve grid = new Curve(7, 7, pattern.BottomRight, pattern.TopLeft, pattern.BottomLeft, pattern.TopRight, true);
        grid.FillSamplesCentered(image, samples, new GridPoint(-2, -2), new GridPoint(0, 0), 11, 11);
        int darkCount = 0;
        // Counts set cells around the border of the 11x11 sample, 40 distinct cells, with each
        // corner counted once. More than three set cells leads to trying the compact reading
        // first.
        for (int i = 0; i < 10; i++) {
            if (samples[0][i]) {
                darkCount++;
            }

            if (samples[i][10]) {
                darkCount++;
            }

            if (samples[10][10 - i]) {
                darkCount++;
            }

            if (samples[10 - i][0]) {
                darkCount++;
            }
        }

        EncodedSymbol symbol = null;
        if (darkCount > 3) {
            symbol = EncodedSymbol.ReadCompact(samples, pattern);
        }

        if (symbol == null) {
            // These probes sit two modules outside the 7-module core on its middle row and column.
            // Each is pushed outward to the nearest edge center, and the results are fitted as an
            // 11-module pattern.
            GridPoint left = (GridPoint)grid.PixelCenterAt(-2, 3);
            GridPoint right = (GridPoint)grid.PixelCenterAt(8, 3);
            GridPoint top = (GridPoint)grid.PixelCenterAt(3, -2);
            GridPoint bottom = (GridPoint)grid.PixelCenterAt(3, 8);
            left = (GridPoint)image.FindEdgeCenter((FloatPoint)left, new Direction2(-1, 0), pattern.StepX, false);
            right = (GridPoint)image.FindEdgeCenter((FloatPoint)right, new Direction2(1, 0), pattern.StepX, false);
            top = (GridPoint)image.FindEdgeCenter((FloatPoint)top, new Direction2(0, -1), pattern.StepY, false);
            bottom = (GridPoint)image.FindEdgeCenter((FloatPoint)bottom, new Direction2(0, 1), pattern.StepY, false);
            ElevenModuleSpec spec = new ElevenModuleSpec();
            // If the fit fails, pattern becomes null for the caller and the method returns null.
            pattern = (ModulePattern)GridCell.FitQuadrilateral(image, left, right, top, bottom, spec);
            if (pattern != null) {
                grid = new Curve(11, 11, pattern.BottomRight, pattern.TopLeft, pattern.BottomLeft, pattern.TopRight, true);
                grid.FillSamplesCentered(image, samples, new GridPoint(-2, -2), new GridPoint(0, 0), 15, 15);
                symbol = EncodedSymbol.ReadFull(samples, pattern);
            }
        }

        if (symbol == null) {
            return null;
        }

        // Rune symbols return without sampling their module grid.
        if (symbol.Kind == Engine.Rune) {
            return symbol;
        }

        // A single block is sampled directly around the pattern center. Its corners are set half
        // the symbol size away on each axis.
        if (symbol.Blocks.Length == 1) {
            Curve sampler = new Curve(pattern.GetCenter(), pattern.StepVectorX, pattern.StepVectorY);
            int size = symbol.Size;
            sampler.FillSamples(image, symbol.Modules, new GridPoint(-size / 2, -size / 2), new GridPoint(0, 0), size, size);
            pattern.TopLeft = sampler.PointAt(-(float)size / 2f, size / 2f);
            pattern.TopRight = sampler.PointAt(size / 2f, size / 2f);
            pattern.BottomRight = sampler.PointAt(-(float)size / 2f, -(float)size / 2f);
            pattern.BottomLeft = sampler.PointAt(size / 2f, -(float)size / 2f);
        }
        else {
            int size = symbol.Size;
            // Reference lines every 16 modules split the symbol into patches. For example, size 37
            // gives half 18 and radius 2, so 5 anchors. margin is then (36 - 2*16)/2 = 2, which
            // gives offsets 0, 2, 18, 34, 36.
            int half = (size - 1) / 2;
            Direction2 stepX = pattern.StepVectorX;
            Direction2 stepY = pattern.StepVectorY;
            int blocks = half / 16;
            int extra;
            if (half % 16 == 0) {
                extra = 0;
            }
            else {
                extra = 1;
            }

            int radius = blocks + extra;
            int count = radius * 2 + 1;
            int[] offsets = new int[count];
            FloatPoint[][] centers = new FloatPoint[count][];
            offsets[0] = 0;
            int margin = (size - 1 - (count - 3) * 16) / 2;
            for (int row = 0; row < count; row++) {
                if (row == 1) {
                    offsets[row] = margin;
                } else if (row > 1) {
                    offsets[row] = offsets[row - 1] + 16;
                }

                centers[row] = new FloatPoint[count];
                for (int column = 0; column < count; column++) {
                    centers[row][column] = FloatPoint.Invalid;
                }
            }

            // The last offset is the second-to-last offset plus margin, which ends at size-1. For
            // example, size 33 gives offsets 0, 16, 32.
            offsets[count - 1] = offsets[count - 2] + margin;
            GridPoint centerCell = new GridPoint(radius, radius);
            FloatPoint center = centers[radius][radius] = pattern.GetCenter();
            float lengthX = pattern.StepX;
            float lengthY = pattern.StepY;
            Curve core = new Curve(11, 11, pattern.BottomRight, pattern.TopLeft, pattern.BottomLeft, pattern.TopRight, true);
            // The four arms start one module outside the 11-module core, at its middle row or
            // column. They fill the center row and center column of the anchor grid, which
            // FillQuadrant needs.
            TraceArm(center, core.PixelCenterAt(11, 5), stepX, stepY, lengthX, lengthY, half, centers, centerCell, new Offset(1, 0));
            TraceArm(center, core.PixelCenterAt(5, 11), stepY, stepX, lengthY, lengthX, half, centers, centerCell, new Offset(0, 1));
            TraceArm(center, core.PixelCenterAt(-1, 5), -stepX, stepY, lengthX, lengthY, half, centers, centerCell, new Offset(-1, 0));
            TraceArm(center, core.PixelCenterAt(5, -1), -stepY, stepX, lengthY, lengthX, half, centers, centerCell, new Offset(0, -1));
            // Each quadrant is filled from the center outward using the arm cells next to it.
            FillQuadrant(center, -stepX, -stepY, lengthX, lengthY, radius, centers, centerCell, new Offset(-1, -1));
            FillQuadrant(center, -stepX, stepY, lengthX, lengthY, radius, centers, centerCell, new Offset(-1, 1));
            FillQuadrant(center, stepX, -stepY, lengthX, lengthY, radius, centers, centerCell, new Offset(1, -1));
            FillQuadrant(center, stepX, stepY, lengthX, lengthY, radius, centers, centerCell, new Offset(1, 1));
            // The symbol corners lie half a module outward from the outermost anchor centers.
            pattern.BottomRight = centers[0][0] - stepX * 0.5f - stepY * 0.5f;
            pattern.BottomLeft = centers[0][count - 1] + stepX * 0.5f - stepY * 0.5f;
            pattern.TopLeft = centers[count - 1][0] - stepX * 0.5f + stepY * 0.5f;
            pattern.TopRight = centers[count - 1][count - 1] + stepX * 0.5f + stepY * 0.5f;
            // Each patch maps the four anchors around it and samples (columns+1) by (rows+1)
            // modules. As a result, neighbouring patches both sample their shared edge line.
            for (int row = 1; row < count; row++) {
                for (int column = 1; column < count; column++) {
                    int columns = offsets[column] - offsets[column - 1];
                    int rows = offsets[row] - offsets[row - 1];
                    Curve patch = new Curve(columns, rows, centers[row - 1][column - 1], centers[row][column - 1],
                        centers[row - 1][column], centers[row][column], false);
                    patch.FillSamplesCentered(image, symbol.Modules, new GridPoint(0, 0), new GridPoint(offsets[column - 1], offsets[row - 1]), columns + 1,
                        rows + 1);
                }
            }
        }

        return symbol;
    }

    /// <summary>
    /// Walks outward module by module from the core, refining each point with RefineCorner, with
    /// the flag alternating on odd steps. Every 16th module is stored in the next anchor cell, and
    /// the last refined point goes into the outermost cell. For example, half 18 stores module 16
    /// and module 18.
    /// </summary>
    private void TraceArm(FloatPoint center, FloatPoint point, Direction2 step, Direction2 cross, float stepLength, float crossLength, int count, FloatPoint[][] grid, GridPoint cell, Offset direction) {
        cell = cell + direction;
        point = point + step;
        FloatPoint refined = point;
        for (int i = 6; i < count; i++) {
            refined = analyzer.RefineCorner(point, i % 2 != 0, stepLength, crossLength, step, cross);
            if ((i + 1) % 16 == 0) {
                grid[cell.Y][cell.X] = refined;
                cell += direction;
            }

            // The step length is re-estimated as the distance from center divided by the module
            // count (i+1), so small errors do not add up along the arm.
            step = step.Normalized * (refined - center).Length / (i + 1);
            point = refined + step;
        }

        grid[cell.Y][cell.X] = refined;
    }

    /// <summary>
    /// Estimates each diagonal anchor from its three known neighbours as a parallelogram: side +
    /// (other side - shared corner). Each estimate is refined, except in the outermost row and
    /// column.
    /// </summary>
    private void FillQuadrant(FloatPoint center, Direction2 stepX, Direction2 stepY, float lengthX, float lengthY, int count, FloatPoint[][] grid, GridPoint centerCell, Offset direction) {
        for (int row = 0; row < count; row++) {
            for (int column = 0; column < count; column++) {
                int x = count + column * direction.X;
                int y = count + row * direction.Y;
                FloatPoint estimate = grid[y][x + direction.X] + (grid[y + direction.Y][x] - grid[y][x]);
                grid[y + direction.Y][x + direction.X] = estimate;
                if (column != count - 1 && row != count - 1) {
                    grid[y + direction.Y][x + direction.X] = analyzer.RefineCorner(estimate, true, lengthX, lengthY, stepX, stepY);
                }
            }
        }
    }

    /// <summary>
    /// Reads module pairs in a spiral from the outermost layer inward. Each side holds layer*4 +
    /// baseLength pairs, and steps that land on reference-grid lines are skipped. For example, a
    /// compact layer 1 side reads 13 pairs. Reading stops once DataBits bits have been filled.
    /// </summary>
    private System.Collections.BitArray ReadBits(EncodedSymbol symbol, out float confidence) {
        confidence = 1;
        if (symbol.Kind == Engine.Rune) {
            return null;
        }

        System.Collections.BitArray bits = new System.Collections.BitArray(symbol.DataBits);
        int index = 0;
        GridPoint position = new GridPoint(0, 0);
        Offset step = new Offset(1, 0);
        Offset advance = new Offset(0, 1);
        int baseLength = symbol.Kind == Engine.Full ? 12 : 9;
        for (int layer = symbol.Layers; layer > 0; layer--) {
            for (int side = 0; side < 4; side++) {
                for (int i = 0; i < layer * 4 + baseLength; i++) {
                    if (index < bits.Count) {
                        bits[index++] = symbol.Modules[position.Y][position.X];
                        GridPoint pair = position + step;
                        if (symbol.IsOnReferenceGrid(pair)) {
                            pair += step;
                        }

                        bits[index++] = symbol.Modules[pair.Y][pair.X];
                        position += advance;
                        if (symbol.IsOnReferenceGrid(position)) {
                            position += advance;
                        }
                    }
                }

                position += advance;
                if (symbol.IsOnReferenceGrid(position)) {
                    position += advance;
                }

                // After each side, step and advance are turned a quarter so the next side is
                // walked.
                step = BitMath.RotateStep(step);
                advance = BitMath.RotateStep(advance);
            }

            // Moves two diagonal steps inward to the next layer. A diagonal step that lands on a
            // reference line does not count toward the two.
            for (int i = 0; i < 2; i++) {
                position += new Offset(1, 1);
                if (symbol.IsOnReferenceGrid(position)) {
                    i--;
                }
            }
        }

        // The bits are grouped into words of WordSize, with DataBits % WordSize bits treated as a
        // leading remainder. All words beyond DataWords are passed to BchDecoder as check words,
        // using the field polynomial for that word size.
        int[] codewords = BitMath.ToWords(bits, symbol.WordSize, symbol.DataBits % symbol.WordSize);
        BchDecoder decoder =
            new BchDecoder(codewords, codewords.Length - symbol.DataWords, symbol.WordSize, BitMath.FieldPolynomials[symbol.WordSize], 1);
        decoder.DecodeWithConfidence(out confidence);
        if (!decoder.Succeeded) {
            return null;
        }

        // Only the first DataWords corrected words are turned back into data bits.
        int[] data = new int[symbol.DataWords];
        System.Array.Copy(decoder.CorrectedWord, data, symbol.DataWords);
        bits = BitMath.ToDataBits(data, symbol.WordSize);
        return bits;
    }

    private DataValue[] DecodeData(EncodedSymbol symbol, System.Collections.BitArray bits) {
        Engine mode = symbol.Kind;
        if (mode == Engine.Rune) {
            // A Rune symbol decodes to a single byte taken from its ModeValue.
            return new DataValue[] {new EncodedTextValue(new byte[] {(byte)symbol.ModeValue}, TextEncoding)};
        }

        if (bits == null) {
            return null;
        }

        return SegmentBuilder2.Decode(bits, TextEncoding);
    }

    /// <summary>
    /// Row spacing for the scan; 1 means every row is scanned.
    /// </summary>
    protected int RowStep = 1;

    /// <summary>
    /// Fraction of the run width allowed as center offset.
    /// </summary>
    protected float CenterTolerance = 1.0F / 10f;

    /// <summary>
    /// Offsets below this are kept even when they are outside the width tolerance.
    /// </summary>
    protected int MaxCenterOffset = 2;

    private int width;

    private int height;

    private BitmapAnalyzer analyzer;

    // All the regions that were decoded are stored in this collection
    private System.Collections.Generic.LinkedList<Quad> found;

    // Regions that were located are stored in this collection to skip duplicates
    private System.Collections.Generic.LinkedList<Quad> located;

    private IDrawTarget rowScanner;

    private IDrawTarget edgeScanner;

    private PathTracker verticalTracker;

    private PathTracker horizontalTracker;

    /// <summary>
    /// Finder runs seen on recent rows, used to ignore the same finder when it appears on the next
    /// rows.
    /// </summary>
    private System.Collections.Generic.LinkedList<Candidate3> segments;
}

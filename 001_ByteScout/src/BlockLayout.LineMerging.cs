/*
 * Splits text pieces at column breaks or dark drawn gaps, merges neighbouring pieces into lines,
 * marks underline and strike-out rules, and turns pieces into positioned render items with
 * optional font markup. SplitLine walks a piece glyph by glyph with a moving matrix and cuts it
 * where a break position or gap edge falls inside a glyph. MergeLines then walks pieces in order,
 * drops hidden or covered ones, and either joins each survivor onto the previous piece (inserting
 * a space or overwriting overlapped glyphs) or closes the previous one as a line. Boxes come from
 * GetBounds2 and ComputeBounds, which shift coordinates by BoxLeft, RotatedHeight and BoxHeight.
 * EnsureRuns fills LayoutRuns on first use and ClearRuns forces the next call to rebuild it, while
 * several steps change the text, advances and matrices of the pieces they receive.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

partial class BlockLayout : IDisposable
{
    /// <summary>
    /// Returns null when there is nothing to split; otherwise it returns new parts followed by the
    /// input segment itself, sliced down to the remainder. Example: for "ab cd", a break position
    /// inside the space at index 2 gives skip 1, so the part is "ab " and the segment becomes "cd".
    /// </summary>
    List<TextSegment> SplitLine(TextSegment segment)
    {
        // A piece with zero or one glyph has no interior point to cut at.
        if (segment.Length <= 1)
            return null;

        if (segment.Text.Trim().Length == 0)
            return null;

        string text = segment.Text;
        // first and last bound the non-space run, and only indices from first up to last-2 are
        // tested. So leading spaces and the last non-space glyph never start a cut; for "  ab "
        // first is 2, last is 4, and only index 2 is tested.
        int first = PdfUtil.CountLeadingSpaces(text);
        int last = text.Length - PdfUtil.CountTrailingSpaces(text);

        List<TextSegment> parts = new List<TextSegment>();

        // The piece's box supplies the vertical range that each gap must overlap.
        BoundingBox box = GetBounds2(segment, false);

        // start is the origin of the part being built and cursor moves by one advance per glyph; a
        // part spans from start to cursor.
        Matrix2 start = segment.StartMatrix.Clone();
        Matrix2 cursor = start.Clone();
        // For OCR text (ImageText) pieces the cursor takes the end Y so that the part matrices share the
        // line's end baseline.
        if (segment.ControlKind == Step.ImageText)
            cursor.Y = segment.EndMatrix.Y;

        // The start matrix width converts advances into page units for the hit tests.
        double scale = segment.StartMatrix.Width;
        int partStart = 0;
        for (int index = 0; index < segment.Length; index++)
        {
            bool split = false;
            bool hit = false;

            double left = cursor.X;

            // For this one base font, zero advances are replaced by the default width scaled by
            // ZoomX and the font transform. The value is written back into both Advances and
            // Offsets, so the segment keeps the change after the call.
            if (segment.Font.BaseFontName == "/HYGoThic-Medium" && segment.Advances[index] == 0)
            {
                segment.Advances[index] = segment.Font.DefaultWidth * segment.Style.ZoomX * segment.Font.Transform[0, 0];
                segment.Offsets[index] = segment.Advances[index];
            }

            // advance spans the whole glyph cell while width spans only its ink, so the gap
            // between glyphRight and right is the empty space after the glyph.
            double advance = segment.Advances[index] * scale;
            double width = segment.Offsets[index] * scale;
            double right = left + advance;
            double glyphRight = left + width;

            int skip = 0;
            // Only glyphs inside the non-space run are tested, so a cut never leaves a part that
            // holds only edge spaces.
            if (index >= first && index < last - 1)
            {
                // Break positions take precedence: gaps are consulted only when the list of break
                // positions is empty.
                if (BreakPositions.Count > 0)
                {
                    foreach (double position in BreakPositions)
                    {
                        // Break positions are stored relative to BoxLeft and are shifted to page X
                        // before being compared with the glyph span.
                        double breakX = position + BoxLeft;
                        hit = left < breakX && breakX < right;

                        if (hit)
                        {
                            // If the break falls in the empty space after the ink, or the glyph is
                            // a space, the glyph stays with the left part (skip 1). Otherwise the
                            // break cuts through ink and the glyph opens the next part (skip 0).
                            if (glyphRight < breakX && breakX < right || text[index] == ' ')
                            {
                                skip = 1;

                                break;
                            }
                            else
                                skip = 0;
                            // The first position that lands inside this glyph decides the outcome,
                            // and the scan stops.
                            break;
                        }
                        else if (breakX > segment.EndMatrix.X)
                            break;
                    }
                }
                else
                    if (Gaps?.Count > 0)
                {
                    foreach (BoundingBox gap in Gaps)
                    {
                        // Tag is an object array holding the gap colour at index 1; an untagged
                        // gap counts as white and therefore can never hit, because every channel
                        // must be below 255.
                        Color color = gap.Tag != null ? (Color)((object[])gap.Tag)[1] : Color.White;
                        double gapLeft = gap.Left + BoxLeft;
                        double gapRight = gap.Right + BoxLeft;
                        // A hit needs a non-white colour, a vertical overlap with the piece above
                        // 99, and a left or right gap edge strictly inside the glyph's advance
                        // span.
                        hit = color.R < 255 && color.G < 255 && color.B < 255 && PdfUtil.RangeOverlap(box.Top, box.Bottom, gap.Top, gap.Bottom, false) > 99 && (left < gapLeft && gapLeft < right || left < gapRight && gapRight < right);

                        if (hit)
                        {
                            object[] info = gap.Tag as object[];
                            if (info != null)
                            {
                                TextSegment owner = info[2] as TextSegment;

                                // When the gap's owner piece carries clip paths, a path whose
                                // CoveredPercent against the gap area is below 1 marks the gap as
                                // clipped, and the hit is cancelled.
                                if (owner?.Scheme.Paths.Count > 0)
                                {
                                    bool clipped = false;
                                    RectangleF area = new RectangleF((float) gapLeft, (float) box.Top, (float) (gapRight - gapLeft), (float) (box.Bottom - box.Top));
                                    foreach (GraphicsPath path in owner.Scheme.Paths)
                                    {
                                        RectangleF pathBounds = path.GetBounds();

                                        if (PdfUtil.CoveredPercent(area, pathBounds) < 1)
                                        {
                                            clipped = true;
                                            break;
                                        }
                                    }

                                    if (clipped)
                                        hit = false;
                                }
                            }
                        }

                        if (hit)
                        {
                            if (text[index] == ' ')
                            {
                                skip = 1;
                            }
                            else
                            {
                                // For a non-space glyph the cut follows the glyph only when a gap
                                // edge lies beyond the first quarter of its advance. Example: left
                                // 100 and advance 8 give a limit of 102, so an edge at 101 gives
                                // skip 0 and an edge at 105 gives skip 1.
                                if ((left + advance / 4 < gapLeft && gapLeft < right || left + advance / 4 < gapRight && gapRight < right))
                                {
                                    skip = 1;
                                }
                                else
                                {
                                    skip = 0;
                                }
                            }
                        }

                        // Scanning stops at the first hit, or once a gap starts past the piece's
                        // end X.
                        if (hit)
                            break;
                        else if (gapLeft > segment.EndMatrix.X)
                            break;
                    }
                }
            }

            // A cut is made only when the pending text is not all blank. Otherwise partStart stays
            // put and the blanks carry over into the next part.
            if (hit && !PdfUtil.IsBlankRange(text, partStart, index - partStart + skip))
            {
                TextSegment part = segment.Duplicate();
                part.Slice(partStart, index - partStart + skip);
                // The part ends at the cursor before this glyph's advance is applied, that is, at
                // the glyph's left edge.
                part.StartMatrix = start.Clone();
                part.EndMatrix = cursor.Clone();
                parts.Add(part);

                split = true;
                partStart = index + skip;
                // With skip 0 the next part begins at the current glyph's left edge. With skip 1
                // it begins after the advance below.
                if (skip == 0)
                    start = cursor.Clone();
            }

            // In raw mode the cursor moves by advance minus offset, but only while Offsets has an
            // entry for this index; otherwise the full advance is used.
            if (UseRawValues && index < segment.Offsets.Count)
            {
                cursor = cursor.Advance(segment.Advances[index] - segment.Offsets[index]);
            }
            else
            {
                cursor = cursor.Advance(segment.Advances[index]);
            }

            // When skip is 1 the new part starts after the cursor has moved past the current
            // glyph, matching partStart.
            if (split && skip == 1)
                start = cursor.Clone();
        }

        // The input segment keeps whatever follows the last cut and is returned as the final
        // element, so callers get it changed in place.
        segment.Slice(partStart, segment.Length - partStart);

        segment.StartMatrix = start;
        segment.EndMatrix = cursor.Clone();

        parts.Add(segment);

        return parts;
    }

    /// <summary>
    /// Whitespace and symbols are trimmed before the SymbolPrefix pattern is tested. MatchesSuffix
    /// does the same against SymbolSuffix, and MergeLines uses both to flag symbol breaks.
    /// </summary>
    bool MatchesPrefix(string text)
    {
        string trimmed = text.Trim();
        text = trimmed;
        text = PdfUtil.TrimSymbols(text);

        return PdfUtil.MatchesPattern(text, SymbolPrefix);
    }

    bool MatchesSuffix(string text)
    {
        string trimmed = text.Trim();
        text = trimmed;
        text = PdfUtil.TrimSymbols(text);

        return PdfUtil.MatchesPattern(text, SymbolSuffix);
    }

    /// <summary>
    /// Output goes back into the caller's lines list, which is cleared and refilled, and the same
    /// list is returned. lineOrders must line up with lines, and elementOrders must be sorted for
    /// BinarySearch. previous is the line being grown, and lastEnd is the end point used to measure
    /// the next gap.
    /// </summary>
    List<TextSegment> MergeLines(List<TextSegment> lines, List<TextSegment> elements, List<int> lineOrders, List<int> elementOrders, bool strict)
    {
        List<TextSegment> work = new List<TextSegment>();
        work.AddRange(lines);
        lines.Clear();

        TextSegment current = null;
        TextSegment previous = null;
        bool skipped = false;
        Matrix2 lastEnd = null;
        for (int index = 0; index < work.Count; index++)
        {
            // previous moves forward only when the last iteration neither skipped an empty piece
            // nor consumed current. After a merge current is null, so previous stays the growing
            // line.
            if (!skipped && current != null)
            {
                lastEnd = current.EndMatrix.Clone();
                previous = current;
            }

            skipped = false;
            current = work[index];

            // This sets a flag on the shared font object, so other pieces using the same font see
            // it too.
            current.Font.UseRawWidths = UseRawValues;
            if (RemoveOverlaps)
            {
                // Pieces whose ScaleX is exactly 3 are dropped before any further test.
                if (current.Style.ScaleX == 3)
                {
                    current = null;
                    continue;
                }
                else if (current.Scheme.Paths.Count > 0)
                {
                    bool visible = true;
                    BoundingBox bounds = GetBounds2(current, false);
                    foreach (GraphicsPath path in current.Scheme.Paths)
                    {
                        RectangleF clip = path.GetBounds();

                        // A piece counts as hidden when any of its clip paths gives a
                        // CoveredPercent below 20 against the piece's box.
                        if (PdfUtil.CoveredPercent(bounds.AsRectangleF, clip) < 20)
                        {
                            visible = false;
                            break;
                        }
                    }

                    if (!visible)
                    {
                        current = null;
                        continue;
                    }
                }

                if (elements != null && elementOrders != null && lineOrders != null)
                {
                    // pendingWidth is zeroed while elements are rendered for hit testing and
                    // restored afterwards, so the rendering sees zero and the outer value is not
                    // lost.
                    double savedWidth = pendingWidth;
                    pendingWidth = 0;
                    int order = lineOrders[index];
                    // A negative result is the complement of the insertion index, so from is the
                    // first element whose order is at least the line's order. Example: orders
                    // [2,5,9] and line order 6 give ~2, so the scan starts at the element with
                    // order 9.
                    int from = elementOrders.BinarySearch(order);

                    if (from < 0)
                        from = ~from;

                    // Only X and Y of this rectangle are read below: the line's start point with Y
                    // flipped through RotatedHeight.
                    RectangleF origin = new RectangleF((float) current.StartMatrix.X, (float) (RotatedHeight - current.StartMatrix.Y), (float) (current.EndMatrix.X - current.StartMatrix.X), (float) current.Style.Rotation);

                    for (int elementIndex = from; elementIndex < elements.Count; elementIndex++)
                    {
                        if (current == null)
                            break;

                        TextSegment element = elements[elementIndex];

                        if (element.IsFloating)
                        {
                            Graphics graphics = null;
                            RectangleF[] areas = RenderElementCore(ref element, ref graphics, true, null);

                            if (areas != null && areas.Length > 0)
                            {
                                foreach (RectangleF area in areas)
                                {
                                    // The line is dropped when its start point lies inside a
                                    // filled or stroked area of a floating element at or after its
                                    // order. The exception is an element drawn as an opaque white
                                    // fill with an opaque black stroke and no dash pattern.
                                    if (!area.IsEmpty && area.Contains(origin.X, origin.Y) && ((element.Orientation & PdfUtil.ItemFlags.Fill) == PdfUtil.ItemFlags.Fill || (element.Orientation & PdfUtil.ItemFlags.Draw) == PdfUtil.ItemFlags.Draw) && !(element.Scheme.FillColor.Name == "ffffffff" && element.Scheme.IsFilled && element.Scheme.StrokeColor.Name == "ff000000" && element.Scheme.FillAlpha == 1 && element.Scheme.StrokeAlpha == 1 && (element.Scheme.DashPattern == null || element.Scheme.DashPattern.Length <= 1)))
                                    {
                                        current = null;
                                        break;
                                    }
                                }
                            }
                        }
                    }

                    pendingWidth = savedWidth;
                }
                if (current == null)
                    continue;
            }

            // An empty non-control piece only moves lastEnd to its own end. skipped keeps it from
            // ever becoming previous.
            if (current.Length == 0 && !current.IsControl)
            {
                lastEnd = current.EndMatrix.Clone();
                current = null;
                skipped = true;
                continue;
            }

            bool overlaps = current.OverlapsWith(previous);
            bool mergeable = CanMerge(previous, current);
            bool startsWithSymbol = MatchesPrefix(current.Text);
            bool endsWithSymbol = previous != null && MatchesSuffix(previous.Text);
            // A symbol break applies only to pieces that could merge, when KeepNumeric is off and
            // either the new piece starts with a prefix symbol or the previous one ends with a
            // suffix symbol.
            bool symbolBreak = mergeable && !KeepNumeric && (startsWithSymbol || endsWithSymbol);

            // Pieces that do not overlap by OverlapsWith never merge. The previous piece is
            // emitted, and current becomes previous on the next pass.
            if (overlaps)
            {
                if (!SkipAnalysis & mergeable)
                {
                    double width = current.GetScaledWidth();
                    double averageAdvance = current.GetAverageAdvance();
                    double previousWidth = previous.GetScaledWidth();
                    double previousAverage = previous.GetAverageAdvance();
                    // Both limits average the two pieces. Example: average advances 4 and 6 with
                    // HeightFactor 0.5 give 2.5, and widths 10 and 20 with SpaceFactor 0.1 give
                    // 1.5, so limit is 1.5. A zero or non-positive limit means no bound from that
                    // side, and a negative height limit is made positive.
                    double heightLimit = (averageAdvance + previousAverage) / 2 * HeightFactor;
                    double spaceLimit = (width + previousWidth) / 2 * SpaceFactor;

                    if (heightLimit == 0)
                        heightLimit = Double.MaxValue;

                    if (heightLimit < 0)
                        heightLimit = -1 * heightLimit;

                    if (spaceLimit <= 0)
                        spaceLimit = Double.MaxValue;

                    double limit = Math.Min(heightLimit, spaceLimit);
                    // gap is measured from the end of everything merged so far, while endGap is
                    // measured from the previous piece's own end matrix.
                    double gap = current.StartMatrix.DistanceTo(lastEnd);

                    // When both pieces share a descent, it is removed from each distance.
                    if (current.ScaledDescent == previous.ScaledDescent)
                        gap -= current.ScaledDescent;

                    double endGap = current.StartMatrix.DistanceTo(previous.EndMatrix);

                    if (current.ScaledDescent == previous.ScaledDescent)
                        endGap -= current.ScaledDescent;

                    double threshold = Math.Abs(width * GapFactor);
                    // The condition reduces to a Zero comparison, unless strict mode is on and a
                    // symbol break applies. On that path previous is closed as a line and current
                    // takes its place.
                    Sign2 comparison = PdfUtil.CompareWithTolerance(gap, threshold, Tolerance * 0.01);

                    if ((!strict || (strict && !symbolBreak)) && ((!PdfUtil.IsBlank(current.Text) && comparison == Sign2.Zero) || comparison == Sign2.Zero))
                    {
                        lines.Add(previous);
                        previous = current;
                        continue;
                    }

                    // A forward gap, or a positive gap to the previous end, means current
                    // continues the line to the right.
                    if (gap >= 0 || endGap > 0)
                    {
                        if (!PdfUtil.EndsWith(previous.Builder, ' '))
                        {
                            double spaceWidth = limit;
                            int spaceCount = 0;
                            // At most one space is inserted: 1.05 times the larger gap, rounded to
                            // two places, must reach the rounded limit. Example: gap 1.44, endGap
                            // 1.40 and limit 1.5 give 1.512, so one space is added.
                            if (1.05f * Math.Round(Math.Max(gap, endGap), 2, MidpointRounding.AwayFromZero) >= Math.Round(spaceWidth, 2, MidpointRounding.AwayFromZero))
                                spaceCount = 1;

                            if (spaceCount > 0)
                            {
                                int added = 0;
                                List<double> spaceAdvances = new List<double>();
                                double used = 0;

                                // With one space the first branch always runs, so the single
                                // space's advance is the whole gap divided by the start matrix
                                // width. The space therefore fills the gap in glyph units.
                                for (int step = 0; step < spaceCount; step++)
                                {
                                    if (step - 1 == spaceCount || (spaceCount == 1 && step == 0))
                                    {
                                        added++;
                                        spaceAdvances.Add((gap - used) / current.StartMatrix.Width);
                                    }
                                    else
                                    {
                                        used += spaceWidth;
                                        added++;
                                        spaceAdvances.Add(spaceWidth / current.StartMatrix.Width);
                                    }
                                }

                                // Spaces are appended to both the text and the advances so the two
                                // stay aligned one to one.
                                previous.AppendText(new string(' ', added));
                                previous.Advances.AddRange(spaceAdvances);
                            }
                        }

                        previous.AppendText(current.Text);
                        previous.Advances.AddRange(current.Advances);
                        // Segment lists are joined only outside raw mode, and never when both
                        // pieces already share the same list.
                        if (!UseRawValues && previous.Segments != current.Segments)
                            previous.Segments.AddRange(current.Segments);

                        // The merged line takes current's end X but keeps its own end Y, so the
                        // baseline of the first piece wins.
                        double endY = previous.EndMatrix.Y;
                        previous.EndMatrix = current.EndMatrix.Clone();
                        previous.EndMatrix.Y = endY;
                        lastEnd = previous.EndMatrix.Clone();
                        current = null;
                    }
                    else
                        if (gap < 0)
                    {
                        // A trailing piece closes the previous line, and current becomes previous
                        // on the next pass.
                        if (current.IsTrailingOf(previous))
                        {
                            lines.Add(previous);
                        }
                        else if (current.Length == 0)
                        {
                            skipped = true;
                            current = null;
                        }
                        else if (AllowSplit || (previous.Advances.Count > 0 && -1 * gap < Math.Abs(previous.Advances[previous.Advances.Count - 1]) * previous.Style.ZoomX * previous.StartMatrix.Width))
                        {
                            // A non-blank previous with current above it emits both as separate
                            // lines, current first. Both references are cleared so the next piece
                            // starts afresh.
                            if (current.IsAboveOf(previous) && !PdfUtil.IsBlank(previous.Text))
                            {
                                lines.Add(current);
                                lines.Add(previous);
                                current = null;
                                previous = null;
                            }
                            else
                            {
                                previous.Advances.AddRange(current.Advances);
                                previous.AppendText(current.Text);
                                previous.Segments.AddRange(current.Segments);

                                double keptY = previous.EndMatrix.Y;
                                previous.EndMatrix = current.EndMatrix.Clone();
                                previous.EndMatrix.Y = keptY;
                                lastEnd = previous.EndMatrix.Clone();
                                current = null;
                            }
                        }
                        else
                        {
                            // Otherwise current is written over previous: probe walks previous
                            // glyph by glyph until current's start lies within half a glyph, and
                            // position is the glyph where current lands.
                            Matrix2 probe = previous.StartMatrix.Clone();
                            int position = 0;
                            double offset = current.StartMatrix.DistanceTo(previous.StartMatrix) + previous.GetScaledLeadingWidth() - current.GetScaledLeadingWidth();

                            if (previous.Advances.Count > 0)
                            {
                                while (offset > 0 && offset > Math.Abs(previous.Advances[position]) * previous.StartMatrix.Width * 0.5)
                                {
                                    probe = probe.Advance(previous.ScaledDescent + Math.Abs(previous.Advances[position]));
                                    position++;

                                    offset = current.StartMatrix.DistanceTo(probe);

                                    if (position == previous.Advances.Count)
                                        break;
                                }
                            }

                            if (position < previous.Advances.Count)
                            {
                                // Non-space glyphs of current overwrite previous from position,
                                // and missing slots are first padded with spaces. Example:
                                // previous "ab   " with current "X" at position 2 gives "abX  ";
                                // the trailing blanks are then removed below, leaving "abX".
                                for (int charIndex = 0; charIndex < current.Advances.Count; charIndex++)
                                {
                                    if (position + charIndex >= previous.Advances.Count)
                                    {
                                        previous.Advances.Add(current.Advances[charIndex]);
                                        previous.AppendText(" ");
                                    }

                                    if (current.Builder[charIndex] != ' ')
                                    {
                                        previous.Advances[position + charIndex] = current.Advances[charIndex];
                                        char[] chars = previous.Text.ToCharArray();
                                        chars[position + charIndex] = current.Text[charIndex];
                                        previous.Text = new string(chars);
                                    }

                                }

                                position += current.Advances.Count;
                                // If only blanks follow the overwritten run, the end matrix is
                                // pulled back over them and they are sliced off.
                                if (PdfUtil.IsBlankFrom(previous.Text, position))
                                {
                                    // The end matrix is stepped back by each trailing glyph's
                                    // scaled advance plus descent, so it matches the sliced text.
                                    for (int trailing = previous.Advances.Count - 1; trailing >= position; trailing--)
                                        previous.EndMatrix = previous.EndMatrix.Advance(previous.ScaledDescent + -1 * previous.GetScaledAdvance(trailing));

                                    previous.Slice(0, position);
                                    lastEnd = previous.EndMatrix.Clone();
                                }
                            }
                            else
                            {
                                // When current lands past the end of previous, it is appended
                                // whole, offsets included.
                                previous.AppendText(current.Text);
                                previous.Advances.AddRange(current.Advances);
                                previous.Offsets.AddRange(current.Offsets);
                                previous.Segments.AddRange(current.Segments);
                            }

                            // If current leads previous, the line's end becomes current's end,
                            // including its Y.
                            if (current.IsLeadingOf(previous))
                            {
                                previous.EndMatrix = current.EndMatrix.Clone();
                                lastEnd = previous.EndMatrix.Clone();
                            }
                            current = null;
                        }
                    }
                }
                else if (previous != null)
                {
                    lines.Add(previous);
                }
            }
            else if (previous != null)
            {
                lines.Add(previous);
            }
        }

        // A surviving piece with no predecessor is added as its own line.
        if (previous == null && current != null)
        {
            lines.Add(current);
            return lines;
        }

        if (previous == null)
            return lines;

        if (current != null)
            lines.Add(current);
        else
            lines.Add(previous);

        return lines;
    }

    /// <summary>
    /// Each enabled check can only veto the merge, and later checks are skipped once one fails.
    /// KeepNonText lets control pieces merge; a null previous never merges, so every later check
    /// can dereference previous.
    /// </summary>
    bool CanMerge(TextSegment previous, TextSegment current)
    {
        bool keepNonText = KeepNonText;
        bool result;

        if (keepNonText)
            result = previous != null;
        else if (current.IsControl || previous == null)
            result = false;
        else
            result = !previous.IsControl;

        // The angle and vertical scale must match, and the ScaleY test allows only differences up
        // to Double.Epsilon.
        if (result && previous.Angle != current.Angle)
        {
            result = false;
        }

        if (result && Math.Abs(previous.Style.ScaleY - current.Style.ScaleY) > Double.Epsilon)
        {
            result = false;
        }

        // The following flags enable extra equality tests, in order: same font file, same size,
        // same colour, same fill colour, equal IsSpaced (the underline mark), and equal IsLocked
        // (the strike mark).
        if (result && MatchBorderLeft && !current.HasSameFontFile(previous))
        {
            result = false;
        }

        if (result && CompareStyles && !current.IsSameSizeNear(previous))
        {
            result = false;
        }

        if (result && CompareWeights && !current.HasSameColor(previous))
        {
            result = false;
        }

        if (result && CompareColors && !current.HasSameFillColor(previous))
        {
            result = false;
        }

        if (result && IsTrimming && previous.IsSpaced != current.IsSpaced)
        {
            result = false;
        }

        if (result && IsMerging && previous.IsLocked != current.IsLocked)
        {
            result = false;
        }

        // In the grouped interpolation modes, or with AlwaysMatch on, a break or gap between the
        // two pieces vetoes the merge.
        if (result && (AlwaysMatch || GroupMode == Interpolation.Grouped || GroupMode == Interpolation.GroupedRows || GroupMode == Interpolation.Custom))
        {
            if (OverlapsObstacle(previous, current))
            {
                result = false;
            }
        }

        return result;
    }

    /// <summary>
    /// A missing piece counts as blocked. Break positions win over gaps, and here they are compared
    /// with the boxes unshifted.
    /// </summary>
    bool OverlapsObstacle(TextSegment previous, TextSegment current)
    {
        if (previous == null || current == null)
            return true;

        BoundingBox previousBox = GetBounds2(previous, false);
        BoundingBox currentBox = GetBounds2(current, false);
        bool found = false;
        if (BreakPositions.Count > 0)
        {
            foreach (double position in BreakPositions)
            {
                found = previousBox.Right < position && position < currentBox.Left;

                if (found)
                    break;
            }
        }
        else if (Gaps != null)
        {
            int index = 0;
            while (index < Gaps.Count)
            {
                BoundingBox gap = Gaps[index];
                // A gap blocks when it lies strictly between the two boxes and overlaps each of
                // them vertically above 93.
                found = PdfUtil.RangeOverlap(previousBox.Top, previousBox.Bottom, gap.Top, gap.Bottom, false) > 93 && PdfUtil.RangeOverlap(currentBox.Top, currentBox.Bottom, gap.Top, gap.Bottom, false) > 93 && previousBox.Left < gap.Left && gap.Right < currentBox.Left;

                if (!found)
                {
                    // A gap also blocks when it covers the previous box above 90 and starts past
                    // the box's first 3 percent. Example: for a box at left 0 and width 100, the
                    // gap must start beyond 3.
                    found = previousBox.IntersectsBox(gap) && PdfUtil.OverlapPercent(previousBox, gap) > 90;
                    if (found)
                        found = gap.Left > previousBox.Left + previousBox.Width * 0.03f;

                    if (!found)
                    {
                        // The mirror test for current requires the gap to end before the last 3
                        // percent of its box.
                        found = currentBox.IntersectsBox(gap) && PdfUtil.OverlapPercent(currentBox, gap) > 90;
                        if (found)
                            found = gap.Right < currentBox.Right - currentBox.Width * 0.03f;
                    }
                }

                if (found)
                    break;

                index++;
            }
        }

        return found;
    }

    /// <summary>
    /// Annotations2 holds drawn rules in scaled units, which are divided by ScaleX and ScaleY
    /// before comparison. A match sets IsSpaced for an underline and IsLocked for a strike, on both
    /// the segment and the rule's owner piece.
    /// </summary>
    void ApplyDecorations(TextSegment segment, bool underline, bool strikeout)
    {
        if (segment == null)
            return;

        BoundingBox bounds = GetBounds2(segment, false);

        bool underlined = false;
        bool struck = false;

        // The span excludes leading and trailing blanks, so a rule only has to cover the visible
        // text.
        double left = bounds.Left + segment.GetScaledLeadingWidth();
        double right = bounds.Right - segment.GetScaledTrailingWidth();
        double baseline = bounds.Bottom;
        // The strike line is expected two thirds of the way down the box. Example: top 100 and
        // bottom 112 give 108.
        double middle = bounds.Top + (bounds.Bottom - bounds.Top) / 3 * 2;

        if (Annotations2 != null)
        {
            for (int index = 0; index < Annotations2.Count; index++)
            {
                BoundingBox line = Annotations2[index];

                // Only rules no taller than a tenth of the text box count, and each must lie
                // within a fifth of that height of the expected line.
                if (line.Height / ScaleY <= bounds.Height / 10)
                {
                    bool isUnder = (underline && Math.Abs(line.Top / ScaleY - baseline) <= bounds.Height / 5);
                    bool isStrike = (strikeout && Math.Abs(line.Top / ScaleY - middle) <= bounds.Height / 5);

                    // The rule must reach past both text ends, allowing one unit of slack on each
                    // side.
                    if ((isUnder || isStrike) && left + 1 > line.Left / ScaleX && right - 1 < line.Right / ScaleX)
                    {
                        if (isUnder)
                        {
                            underlined = true;
                            segment.IsSpaced = true;
                        }

                        if (isStrike)
                        {
                            struck = true;
                            segment.IsLocked = true;
                        }

                        object[] info = line.Tag as object[];
                        if (info != null)
                        {
                            if (underlined)
                                ((TextSegment)info[2]).IsSpaced = true;

                            if (struck)
                                ((TextSegment)info[2]).IsLocked = true;

                            // Slot 3 of the rule's Tag marks the rule as used by a decoration.
                            if (underlined || struck)
                                ((object[])line.Tag)[3] = true;
                        }
                    }
                }

                // The scan stops early only when a single decoration was requested and found. When
                // both are requested, every rule is checked.
                if ((underline && !strikeout && underlined) || (strikeout && !underline && struck))
                    break;
            }
        }
    }

    public string GetFamily(CellRenderItem item)
    {
        return GetFontName(item.Segment.Font);
    }

    public int GetFontSize(CellRenderItem item)
    {
        return GetFontSize(item.Segment);
    }

    public FontStyle GetFontStyle(CellRenderItem item)
    {
        return GetFontStyle(item.Segment);
    }

    public float GetIndent(CellRenderItem item)
    {
        // The indent is the Level value for OCR text pieces and zero for all others.
        return item.Segment.ControlKind == Step.ImageText ? item.Segment.Level : 0;
    }

    /// <summary>
    /// With markup on, the opening tags are put before the text, and one double.MinValue advance is
    /// inserted per markup character. Example: a three-character "&lt;b&gt;" adds three
    /// placeholders, which keeps advances aligned with Builder characters; ComputeBounds skips
    /// them.
    /// </summary>
    CellRenderItem BuildRun(TextSegment segment)
    {
        Matrix2 end = segment.EndMatrix;
        TextSegment source = segment;
        Matrix2 start = segment.StartMatrix;
        double x, y;
        ComputePosition(end, source, start, out x, out y);
        if (EmitMarkup)
        {
            string markup = "";
            if (UseCssMarkup)
            {
                markup = "<SPAN style=\"" + BuildColorStyle(segment) + BuildFontSizeStyle(segment) + FontFamilyCss(segment.Font) + "\">";
                if (segment.Font.IsItalic)
                    markup += "<I>";

                if (segment.Font.IsBold)
                    markup += "<B>";

                if (segment.IsSpaced)
                    markup += "<U>";

                if (segment.IsLocked)
                    markup += "<S>";
            }
            else
            {
                markup = "<font face=\"" + GetFontName(segment.Font) + "\" color=\"" + GetColorHex(segment) + "\" size=\"" + GetFontSizeText(segment) + "pt\">";
                if (segment.Font.IsItalic)
                    markup += "<i>";

                if (segment.Font.IsBold)
                    markup += "<b>";

                if (segment.IsSpaced)
                    markup += "<u>";

                if (segment.IsLocked)
                    markup += "<s>";
            }

            for (int index = 0; index < markup.Length; index++)
                segment.Advances.Insert(0, double.MinValue);

            segment.Builder.Insert(0, markup);
        }

        BoundingBox bounds = GetBounds2(segment, false);
        BoundingBox rawBounds = GetBounds2(segment, true);
        return new CellRenderItem(segment, bounds, rawBounds);
    }

    /// <summary>
    /// Floating pieces are measured by rendering them, and they give null when nothing is drawn.
    /// Text pieces use glyph bounds at the start matrix, and every other piece goes to
    /// ComputeBounds over its full range.
    /// </summary>
    BoundingBox GetBounds2(TextSegment segment, bool raw)
    {
        if (segment.IsFloating)
        {
            Graphics graphics = null;
            RectangleF[] areas = RenderElementCore(ref segment, ref graphics, true, null);

            if (areas.Length == 0)
                return null;

            BoundingBox bounds = PdfUtil.UnionBounds(areas);
            bounds.Layer = segment;
            return bounds;
        }
        else if (segment.IsText)
        {
            double[] corners = new double[4];
            ComputeGlyphBounds(segment.StartMatrix, out corners[0], out corners[1], out corners[2], out corners[3], false);
            return new BoundingBox(corners) {Layer = segment};
        }

        return ComputeBounds(segment, raw, -1, -1);
    }

    /// <summary>
    /// A start of -1 means the whole piece from start to end matrix. Otherwise the matrix walks
    /// over the first start advances, then over count more, to bound just that glyph range.
    /// </summary>
    BoundingBox ComputeBounds(TextSegment segment, bool raw, int start, int count)
    {
        BoundingBox bounds = new BoundingBox();
        Matrix2 from;
        Matrix2 to;
        if (start <= -1)
        {
            from = segment.StartMatrix;
        }
        else
        {
            from = segment.StartMatrix.Clone();
            for (int i = 0; i < start; i++)
            {
                // Markup placeholders (MinValue advances) are skipped; the check reads the advance
                // before Math.Abs, which would turn MinValue into MaxValue.
                double step = Math.Abs(segment.Advances[i]) + segment.ScaledDescent;
                if (segment.Advances[i] != double.MinValue)
                    from = from.Advance(step);
            }
        }

        if (start > -1)
        {
            to = from.Clone();
            for (int n = start; n < (start + count); n++)
            {
                double step = segment.Advances[n] + segment.ScaledDescent;
                if (step != double.MinValue)
                    to = to.Advance(step);
            }
        }
        else
            to = segment.EndMatrix;

        if (segment.ControlKind == Step.ImageText)
            to.Y = segment.EndMatrix.Y;

        // Raw bounds stay in page coordinates. Only full-range non-OCR pieces have their top
        // raised by the font scale.
        if (raw)
        {
            bounds = new BoundingBox(Math.Min(from.X, to.X), Math.Max(from.Y, to.Y), Math.Max(from.X, to.X), Math.Min(from.Y, to.Y));
            bounds.Layer = segment;
            if (segment.ControlKind != Step.ImageText && start == -1)
                bounds.Top += segment.GetScale();

            return bounds;
        }

        // Non-raw bounds shift X by BoxLeft and flip Y. Example: RotatedHeight 800, BoxHeight 0
        // and Y 700 give 100.
        bounds = new BoundingBox(Math.Min(from.X, to.X) - BoxLeft, RotatedHeight - (Math.Max(from.Y, to.Y) - BoxHeight), Math.Max(from.X, to.X) - BoxLeft, RotatedHeight - (Math.Min(from.Y, to.Y) - BoxHeight));
        bounds.Layer = segment;

        // Font scale widens the box toward the side where the glyph body lies: left for
        // upside-down text, right for vertical text, and up otherwise.
        if (segment.ControlKind != Step.ImageText)
        {
            double scale = segment.GetScale();
            if (segment.IsUpsideDown)
                bounds.Left -= scale;
            else if (segment.IsVerticalText)
                bounds.Right += scale;
            else if (segment.ControlKind != Step.ImageText)
                bounds.Top -= scale;
        }

        // In SkipAnalysis mode the flipped box is further scaled by ScaleX and ScaleY.
        if (SkipAnalysis)
        {
            bounds.Right *= ScaleX;
            bounds.Left *= ScaleX;
            bounds.Bottom *= ScaleY;
            bounds.Top *= ScaleY;
        }

        return bounds;
    }

    public List<CellRenderItem> GetRuns(bool vertical)
    {
        return EnsureRuns(vertical, true);
    }

    /// <summary>
    /// Runs are built only while LayoutRuns is null, so later calls return the cached list whatever
    /// vertical and merge are.
    /// </summary>
    public List<CellRenderItem> EnsureRuns(bool vertical, bool merge)
    {
        if (LayoutRuns == null)
        {
            RefreshAppearance(vertical, true, merge);
            RefreshLayout(vertical);
        }

        return LayoutRuns;
    }

    /// <summary>
    /// Clearing the list and then nulling the field makes the next EnsureRuns rebuild it.
    /// </summary>
    public void ClearRuns()
    {
        if (LayoutRuns != null)
            LayoutRuns.Clear();

        LayoutRuns = null;
    }

    protected void RefreshLayout(bool vertical)
    {
        BuildLines(vertical, false);
    }
}

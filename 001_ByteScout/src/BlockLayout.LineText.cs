/*
 * Merges the page's positioned text segments into runs, gives each run a scaled rendering cell and
 * a page-unit source box, and can wrap style changes in HTML-like markup, then sorts the runs top
 * to bottom. BuildLines reads PreviousOutput once, fills LayoutRuns and drops PreviousOutput. The
 * accessors below read runs back through NodeAtOffset, FindNode or the Index chain. A run's text
 * and its Advances list are parallel, one entry per character, and double.MinValue marks inserted
 * markup characters that text extraction skips. ClipSegment trims a segment to the clip rectangle
 * glyph by glyph, the quad helpers map segment corners into the flipped output frame, and
 * RenderPageBitmap draws the page at a given dpi.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;

internal partial class BlockLayout : IDisposable
{
    /// <summary>
    /// Builds at most once: a non-null LayoutRuns returns at once, so a rebuild needs LayoutRuns
    /// cleared first. With skipSort the runs keep input order after blank runs are removed.
    /// </summary>
    protected void BuildLines(bool reserved, bool skipSort)
    {
        if (LayoutRuns != null)
        {
            return;
        }
        // Found once up front; when the clip covers the whole page, no segment is clip-tested or
        // trimmed.
        bool unclipped = CoversFullPage();
        // previous is the last segment placed in the open run and is null at the start and after
        // an image entry, which forces the next segment to open a new run.
        TextSegment previous = null;
        CellRenderItem run = null;
        // Set when a skipped blank segment overlapped previous; it decides whether a narrow gap
        // still yields one space.
        bool overlapped = false;
        LayoutRuns = new List<CellRenderItem>();
        // Counts image entries from 1 so each generated file name is distinct.
        int imageCount = 0;
        for (int k = 0; k < PreviousOutput.Count; k++)
        {
            // Reports progress every 200 segments in the 40 to 60 band, e.g. k = 500 of 1000 gives
            // 40 + 0.5 * 100 * 0.2 = 50.
            if (k % 200 == 0)
            {
                SetPosition(40d + k / (float)PreviousOutput.Count * 100f * 0.2);
            }
            TextSegment segment = PreviousOutput[k].Duplicate();
            if (!segment.IsText)
            {
                // Drops empty non-control segments, and, when clip filtering is on without
                // KeepAllText, any segment whose start point lies outside the clip; only the start
                // point is tested, so a segment that starts inside is kept whole.
                if (segment.Length == 0 && !segment.IsControl
                    || FilterByClip && !unclipped && !KeepAllText
                       && (segment.StartMatrix.X < ClipLeft || segment.StartMatrix.X > ClipRight
                           || segment.StartMatrix.Y < ClipTop || segment.StartMatrix.Y > ClipBottom))
                {
                    continue;
                }
                segment.Text = PdfUtil.CleanText(segment.Text);
                // Symbolic fonts with no /Encoding entry get every character passed through
                // MapChar.
                if (segment.Font.IsSymbolic && segment.Font.Dictionary["/Encoding"] == null)
                {
                    StringBuilder mapped = new StringBuilder();
                    foreach (char ch in segment.Text)
                    {
                        mapped.Append(segment.Font.MapChar(ch));
                    }
                    segment.Text = mapped.ToString();
                }
                // With KeepAllText the segment is cut down to its glyphs inside the clip instead
                // of being judged by its start point, and is skipped only when nothing of it lies
                // inside.
                if (FilterByClip && !unclipped && KeepAllText)
                {
                    int firstIndex;
                    bool inside;
                    ClipSegment(ref segment, true, out firstIndex, out inside);
                    if (!inside)
                    {
                        continue;
                    }
                }
            }
            else if (segment.IsFloating)
            {
                // Segments flagged IsText that are also floating are left out entirely.
                continue;
            }

            if (segment.IsText)
            {
                // SkipHidden removes every IsText segment, so no image entries are produced.
                if (SkipHidden)
                {
                    continue;
                }
                // An IsText segment closes the open run before its own entry, so image entries sit
                // between text runs in input order.
                if (previous != null)
                {
                    if (EmitMarkup)
                    {
                        CloseMarkup(run, previous);
                    }
                    LayoutRuns.Add(run);
                }
                imageCount++;
                double[] bounds = new double[4];
                // The false call gives the cell box, rounded through RoundValue; the true call at
                // the next bounds gives the unrounded page box. Both read bounds as top, left,
                // width, height.
                ComputeGlyphBounds(segment.StartMatrix, out bounds[0], out bounds[1], out bounds[2], out bounds[3], false);
                BoundingBox cellBox = new BoundingBox();
                cellBox.Layer = segment;
                cellBox.Top = PdfUtil.RoundValue(bounds[0]);
                cellBox.Left = PdfUtil.RoundValue(bounds[1]);
                cellBox.Right = PdfUtil.RoundValue(bounds[1] + bounds[2]);
                cellBox.Bottom = PdfUtil.RoundValue(bounds[0] + bounds[3]);
                // The text becomes a generated file name, e.g. FileName "a", ContextId 3, second
                // image, png format gives "a.page3.image2.png".
                segment.Text = string.Concat(new string[]
                {
                    Document.FileName, ".page", ContextId.ToString(), ".image", imageCount.ToString(), ".",
                    Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat)
                });
                BoundingBox pageBox = new BoundingBox();
                pageBox.Layer = segment;
                ComputeGlyphBounds(segment.StartMatrix, out bounds[0], out bounds[1], out bounds[2], out bounds[3], true);
                pageBox.Top = bounds[0];
                pageBox.Left = bounds[1];
                pageBox.Right = bounds[1] + bounds[2];
                pageBox.Bottom = bounds[0] + bounds[3];
                LayoutRuns.Add(new CellRenderItem(segment, cellBox, pageBox));
                // Cleared so the following text segment opens a fresh run rather than merging
                // across the image.
                previous = null;
                continue;
            }

            // Blank non-control segments add nothing to a run and only record whether they
            // overlapped previous.
            if ((segment.Length == 0 || PdfUtil.IsBlank(segment.Text)) && !segment.IsControl)
            {
                overlapped = segment.OverlapsWith(previous);
                continue;
            }

            if (previous == null)
            {
                run = BuildRun(segment);
            }
            else
            {
                // Gap from previous end to this start, widened by the leading and trailing widths;
                // a negative value is treated below as this segment starting before previous ends.
                double gap = segment.StartMatrix.DistanceTo(previous.EndMatrix);
                gap += segment.GetLeadingWidth() + previous.GetScaledTrailingWidth();
                bool overlaps = segment.OverlapsWith(previous);
                bool merge = true;
                bool forced = false;
                if (overlaps)
                {
                    merge = CanMerge(previous, segment);
                    // When merging is allowed and break positions exist, the merge is forced
                    // whatever the gap, unless a position falls strictly between the two boxes,
                    // e.g. previous right 100, current left 120, position 110 splits them.
                    if (merge && BreakPositions.Count > 0)
                    {
                        forced = true;
                        BoundingBox previousBox = GetBounds2(previous, false);
                        BoundingBox currentBox = GetBounds2(segment, false);
                        foreach (double position in BreakPositions)
                        {
                            if (previousBox.Right < position && currentBox.Left > position)
                            {
                                merge = false;
                                forced = false;
                                break;
                            }
                        }
                    }
                }
                // Merges only overlapping, non-control pairs, and unless forced the gap must be
                // above epsilon and at most previous width times GapFactor; so the negative-gap
                // branch below is reached only for forced merges.
                if (overlaps && !segment.IsControl && !previous.IsControl
                    && (forced || merge && gap > double.Epsilon && gap <= previous.GetScaledWidth() * GapFactor))
                {
                    if (gap >= 0d)
                    {
                        double spaceWidth = previous.GetScaledWidth() * SpaceFactor;
                        bool narrow = false;
                        // Rounds to one decimal, then the cast truncates, e.g. spaceWidth 10 and
                        // gap 23 give 2.3 and 2 spaces, gap 9.6 gives 1.0 and 1 space, gap 9.3
                        // gives 0.9 and 0 spaces, and since 10 - 9.3 is below 0.93 that gap counts
                        // as narrow.
                        int spaces = (int)Math.Round(gap / spaceWidth, 1, MidpointRounding.AwayFromZero);
                        // Zero spaces where the gap falls short of the space width by less than a
                        // tenth of the gap counts as narrow. Then a single space is added only if
                        // a skipped blank overlapped just before.
                        if (spaces == 0 && spaceWidth - gap < gap / 10d)
                        {
                            narrow = true;
                        }
                        if (!narrow)
                        {
                            for (int s = 0; s < spaces; s++)
                            {
                                // Each inserted space also gets an advance, previous.Style.Limit,
                                // keeping Advances one per character.
                                run.Segment.Advances.Add(previous.Style.Limit);
                                run.Segment.AppendText(" ");
                            }
                        }
                        else if (narrow & overlapped)
                        {
                            run.Segment.Advances.Add(previous.Style.Limit);
                            run.Segment.AppendText(" ");
                        }
                    }
                    else if (gap < 0d && segment.Advances.Count > 0)
                    {
                        // Shift is the first advance scaled by ZoomX and previous Quality as a
                        // percent; leading spaces are removed one by one while the origin advanced
                        // by shift still lies before previous end, stopping when the advances run
                        // out.
                        double shift = Math.Abs(segment.Advances[0]) * segment.Style.ZoomX * (previous.Style.Quality / 100d);
                        Matrix2 origin = segment.StartMatrix.Clone();
                        while (PdfUtil.StartsWithChar(segment.Builder, ' ') && origin.Advance(shift).DistanceTo(previous.EndMatrix) < 0d)
                        {
                            segment.Builder.Remove(0, 1);
                            segment.Advances.RemoveAt(0);
                            if (segment.Advances.Count == 0)
                            {
                                break;
                            }
                            shift = Math.Abs(segment.Advances[0]) * segment.Style.ZoomX * (previous.Style.Quality / 100d);
                        }
                    }
                    // Closes previous's bold, italic, underline and strike tags; on an appearance
                    // change it also closes the span or font element and opens one with the new
                    // segment's style, then the segment's own tags are opened.
                    if (EmitMarkup)
                    {
                        string tags = "";
                        if (previous.Font.IsBold)
                        {
                            tags += "</B>";
                        }
                        if (previous.Font.IsItalic)
                        {
                            tags += "</I>";
                        }
                        if (previous.IsSpaced)
                        {
                            tags += "</U>";
                        }
                        if (previous.IsLocked)
                        {
                            tags += "</S>";
                        }
                        // The CSS form writes color, size and family into a SPAN style; the other
                        // form writes a font element with face, color and size attributes.
                        if (!segment.IsSameAppearance(previous, true))
                        {
                            if (UseCssMarkup)
                            {
                                tags = string.Concat(new string[]
                                {
                                    tags, "</SPAN><SPAN style=\"", BuildColorStyle(segment), BuildFontSizeStyle(segment),
                                    FontFamilyCss(segment.Font), "\">"
                                });
                                if (segment.Font.IsItalic)
                                {
                                    tags += "<I>";
                                }
                                if (segment.Font.IsBold)
                                {
                                    tags += "<B>";
                                }
                                if (segment.IsSpaced)
                                {
                                    tags += "<U>";
                                }
                                if (segment.IsLocked)
                                {
                                    tags += "<S>";
                                }
                            }
                            else
                            {
                                tags = string.Concat(new string[]
                                {
                                    tags, "</font><font face=\"", GetFontName(segment.Font), "\" color=\"",
                                    GetColorHex(segment), "\" size=\"", GetFontSizeText(segment), "\">"
                                });
                                if (segment.Font.IsItalic)
                                {
                                    tags += "<i>";
                                }
                                if (segment.Font.IsBold)
                                {
                                    tags += "<b>";
                                }
                                if (segment.IsSpaced)
                                {
                                    tags += "<u>";
                                }
                                if (segment.IsLocked)
                                {
                                    tags += "<s>";
                                }
                            }
                        }
                        if (segment.Font.IsItalic)
                        {
                            tags += "<I>";
                        }
                        if (segment.Font.IsBold)
                        {
                            tags += "<B>";
                        }
                        if (segment.IsSpaced)
                        {
                            tags += "<U>";
                        }
                        if (segment.IsLocked)
                        {
                            tags += "<S>";
                        }
                        run.Segment.AppendText(tags);
                        // Every markup character gets a double.MinValue advance so ExtractText
                        // drops it and Advances stays aligned with the text.
                        for (int t = 0; t < tags.Length; t++)
                        {
                            run.Segment.Advances.Add(double.MinValue);
                        }
                    }
                    // The end point moves only when IsAlignedWithNext is set; otherwise the run
                    // keeps the earlier end.
                    run.Segment.AppendText(segment.Text);
                    run.Segment.Advances.AddRange(segment.Advances.ToArray());
                    if (segment.IsAlignedWithNext)
                    {
                        run.Segment.EndMatrix = segment.EndMatrix.Clone();
                    }
                    // Grows both boxes to cover the merged segment. RenderingCell is offset and
                    // scaled with Y flipped, so smaller means higher. SourceBox stays in page
                    // units with Y upward. The glyph scale is added on the side given by the text
                    // direction, except for OCR text (ImageText).
                    double scale = segment.GetScale();
                    bool shifted = segment.ControlKind != Step.ImageText;
                    // E.g. X from 150 to 200, BoxLeft 50, ScaleX 2 gives right = 300; the cell
                    // only ever grows.
                    double right = (Math.Max(segment.StartMatrix.X, segment.EndMatrix.X) - BoxLeft) * ScaleX;
                    if (segment.IsVerticalText && shifted)
                    {
                        right += scale;
                    }
                    if (right > run.RenderingCell.Right)
                    {
                        run.RenderingCell.Right = right;
                    }
                    double left = (Math.Min(segment.StartMatrix.X, segment.EndMatrix.X) - BoxLeft) * ScaleX;
                    if (left < run.RenderingCell.Left)
                    {
                        run.RenderingCell.Left = left;
                    }
                    // E.g. RotatedHeight 800, BoxHeight 0, lowest Y 700 and ScaleY 1 give bottom =
                    // 100; horizontal text gets the glyph scale added here, vertical text gets it
                    // on the right.
                    double bottom = (RotatedHeight - (Math.Min(segment.StartMatrix.Y, segment.EndMatrix.Y) - BoxHeight)) * ScaleY;
                    if (!segment.IsVerticalText && shifted)
                    {
                        bottom += scale;
                    }
                    if (bottom > run.RenderingCell.Bottom)
                    {
                        run.RenderingCell.Bottom = bottom;
                    }
                    double top = (RotatedHeight - (Math.Max(segment.StartMatrix.Y, segment.EndMatrix.Y) - BoxHeight)) * ScaleY;
                    if (top < run.RenderingCell.Top)
                    {
                        run.RenderingCell.Top = top;
                    }
                    // The source box repeats the same growth without offset or scale; here
                    // vertical text adds the scale to right and bottom, horizontal text adds it to
                    // top.
                    right = Math.Max(segment.StartMatrix.X, segment.EndMatrix.X);
                    if (segment.IsVerticalText && shifted)
                    {
                        right += scale;
                    }
                    if (right > run.SourceBox.Right)
                    {
                        run.SourceBox.Right = right;
                    }
                    left = Math.Min(segment.StartMatrix.X, segment.EndMatrix.X);
                    if (left < run.SourceBox.Left)
                    {
                        run.SourceBox.Left = left;
                    }
                    bottom = Math.Min(segment.StartMatrix.Y, segment.EndMatrix.Y);
                    if (segment.IsVerticalText && shifted)
                    {
                        bottom += scale;
                    }
                    if (bottom < run.SourceBox.Bottom)
                    {
                        run.SourceBox.Bottom = bottom;
                    }
                    top = Math.Max(segment.StartMatrix.Y, segment.EndMatrix.Y);
                    if (!segment.IsVerticalText && shifted)
                    {
                        top += scale;
                    }
                    if (top > run.SourceBox.Top)
                    {
                        run.SourceBox.Top = top;
                    }
                }
                else
                {
                    // A failed merge closes the open run, stores it and starts a new run from this
                    // segment.
                    if (EmitMarkup)
                    {
                        CloseMarkup(run, previous);
                    }
                    LayoutRuns.Add(run);
                    run = BuildRun(segment);
                }
            }
            // Both merged and newly started segments become previous, and the blank-overlap flag
            // is reset for the next gap.
            previous = segment;
            overlapped = false;
        }
        // Stores the run still open after the last segment.
        if (previous != null)
        {
            if (EmitMarkup)
            {
                CloseMarkup(run, previous);
            }
            LayoutRuns.Add(run);
        }
        // The input list is consumed here, so it can't be read again after BuildLines.
        PreviousOutput.Clear();
        PreviousOutput = null;

        // Walks backward so RemoveAt doesn't shift entries not yet visited; drops non-image,
        // non-control runs whose text is empty or blank.
        for (int index = LayoutRuns.Count - 1; index >= 0; index--)
        {
            CellRenderItem item = LayoutRuns[index];
            if (!item.Segment.IsText && !item.Segment.IsControl
                && (item.Segment.Length == 0 || PdfUtil.IsBlank(item.Segment.Text)))
            {
                LayoutRuns.RemoveAt(index);
            }
        }

        if (skipSort)
        {
            return;
        }
        // Insertion sort: each run moves past sorted runs while the comparisons against their
        // boxes, with tolerance OffsetY * 0.01, come out Negative, and stops at the first run the
        // else branch doesn't skip. Equal truncated values of top and the other's bottom also move
        // it past.
        List<CellRenderItem> sorted = new List<CellRenderItem>();
        foreach (CellRenderItem item in LayoutRuns)
        {
            int position = 0;
            while (position < sorted.Count)
            {
                CellRenderItem other = sorted[position];
                if (Sign2.Negative == PdfUtil.CompareWithTolerance(item.SourceBox.Top, other.SourceBox.Bottom, OffsetY * 0.01)
                    || Math.Truncate(item.SourceBox.Top) == Math.Truncate(other.SourceBox.Bottom))
                {
                    position++;
                }
                else if (item.Segment.IsText && item.Segment.index != -1 && other.Segment.IsText && other.Segment.index != -1
                         && Sign2.Negative == PdfUtil.CompareWithTolerance(item.SourceBox.Top, other.SourceBox.Top, OffsetY * 0.01))
                {
                    position++;
                }
                else
                {
                    if (Sign2.Negative != PdfUtil.CompareWithTolerance(item.SourceBox.Bottom, other.SourceBox.Top, OffsetY * 0.01))
                    {
                        break;
                    }
                    position++;
                }
            }
            sorted.Insert(position, item);
        }
        LayoutRuns.Clear();
        LayoutRuns = sorted;
    }

    /// <summary>
    /// Closes bold, italic, underline and strike in that order, then the span or font element; one
    /// double.MinValue advance is added per tag character.
    /// </summary>
    private void CloseMarkup(CellRenderItem run, TextSegment last)
    {
        string tags = "";
        if (last.Font.IsBold)
        {
            tags += "</B>";
        }
        if (last.Font.IsItalic)
        {
            tags += "</I>";
        }
        if (last.IsSpaced)
        {
            tags += "</U>";
        }
        if (last.IsLocked)
        {
            tags += "</S>";
        }
        if (UseCssMarkup)
        {
            tags += "</SPAN>";
        }
        else
        {
            tags += "</font>";
        }
        for (int i = 0; i < tags.Length; i++)
        {
            run.Segment.Advances.Add(double.MinValue);
        }
        run.Segment.AppendText(tags);
    }

    /// <summary>
    /// Image mode returns the stored frame bitmap for this page without applying dpi. Otherwise a
    /// new bitmap is returned, which the caller then owns.
    /// </summary>
    private Bitmap RenderPageBitmap(float dpi)
    {
        Bitmap bitmap;
        if (Document.ImageMode == Toggle.Enabled)
        {
            bitmap = Document.GetFrameBitmap(ContextId);
            return bitmap;
        }
        using (PdfPageRenderer renderer = PdfPageRenderer.CreateForPage2(ContextId, Document, PdfUtil.ImageType.png))
        {
            renderer.Rotation = false;
            renderer.SkipImages = false;
            renderer.FilterByClip = false;
            renderer.IsPreview = false;
            // Points to pixels with 72 points per inch, e.g. 612 points at 150 dpi give 1275 + 0.5
            // = 1275.5, which Math.Round takes to the even 1276.
            int width = (int)Math.Round(renderer.RotatedWidth / 72d * dpi + 0.5, 0);
            int height = (int)Math.Round(renderer.RotatedHeight / 72d * dpi + 0.5, 0);
            bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb);
            Graphics graphics = Graphics.FromImage(bitmap);
            graphics.Clear(Color.White);
            // Zoom is set to the pixel width so the page fills the bitmap.
            renderer.Zoom = width;
            renderer.RulesB = WriteMode.HighQuality;
            renderer.RulesC = WriteMode.HighQuality;
            renderer.FieldKind = ErrorCode2.None;
            renderer.RenderPage(ref graphics, ref bitmap);
            bitmap.SetResolution(dpi, dpi);
            graphics.Dispose();
        }
        return bitmap;
    }

    /// <summary>
    /// Returns offset + index and advances index when the line is accepted, else -1. Without
    /// PreserveOrder the run is looked up by column instead of index and any run found is accepted.
    /// </summary>
    private int FindLineBreak(int page, int column, int offset, ref int index, List<double> columns)
    {
        int result = offset + index;
        if (!PreserveOrder)
        {
            CellRenderItem next = NodeAtOffset(column, offset);
            index = index + 1;
            if (next != null)
            {
                return result;
            }
            return -1;
        }
        bool fits;
        CellRenderItem run = NodeAtOffset(index, offset);
        if (run == null)
        {
            return -1;
        }
        double left = run.RenderingCell.Left;
        double right = run.RenderingCell.Right;
        // Extents may arrive reversed, e.g. left 130 and right 90 are swapped before testing.
        if (left > right)
        {
            PdfUtil.Swap(ref left, ref right);
        }
        // A column past the list always fits; the last column's band is open-ended to
        // double.MaxValue.
        if (column > columns.Count - 1)
        {
            fits = true;
        }
        else
        {
            double start = columns[column];
            double end = column + 1 > columns.Count - 1 ? double.MaxValue : columns[column + 1];
            // A run ending before the band start fits; otherwise the overlap with the band, then
            // that overlap plus the part left of the start, then the band-on-run overlap are
            // tested against MinGap.
            if (right < start)
            {
                fits = true;
            }
            else
            {
                int overlap = PdfUtil.Overlap(left, right, start, end);
                fits = overlap >= MinGap;
                if (!fits)
                {
                    int before = PdfUtil.Overlap(left, right, 0d, start);
                    fits = overlap + before >= MinGap;
                }
                if (!fits & overlap > 0)
                {
                    fits = PdfUtil.Overlap(start, end, left, right) >= MinGap;
                }
            }
        }
        if (fits)
        {
            index = index + 1;
            return result;
        }
        return -1;
    }

    public string GetText(int x, int y)
    {
        return GetTextRange(x, y, false);
    }

    /// <summary>
    /// Finds the run under the point with FindNode and returns its line string.
    /// </summary>
    public string GetTextRange(int x, int y, bool exact)
    {
        return GetLineString(FindNode(x, y));
    }

    /// <summary>
    /// Formats control text and doesn't clip.
    /// </summary>
    public string GetLineString(CellRenderItem run)
    {
        return BuildLineText(run, true, false);
    }

    /// <summary>
    /// For a chained run, the texts along Index are joined with single spaces, or with
    /// WordSeparator when Enabled is off. No space is added before a final lone letter.
    /// </summary>
    public string BuildLineText(CellRenderItem run, bool format, bool clip)
    {
        // A chain starts only when Index is above -1; each step follows Index through NodeAtOffset
        // at offset 0, and the run whose Index is -1 or less still contributes its text before the
        // loop ends.
        if (run != null && run.Index > -1)
        {
            StringBuilder builder = new StringBuilder();
            while (run != null)
            {
                string text = GetRawText(run, format);
                if (!run.Segment.IsControl)
                {
                    // Control text isn't normalized inside a chain, unlike the unchained path
                    // below.
                    text = NormalizeString(text);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    if (builder.Length > 0)
                    {
                        if (Enabled)
                        {
                            bool addSpace = false;
                            if (builder[builder.Length - 1] != ' ')
                            {
                                addSpace = true;
                            }
                            if (addSpace && run.Index == -1 && text.Length == 1 && char.IsLetter(text[0]))
                            {
                                addSpace = false;
                            }
                            if (addSpace)
                            {
                                builder.Append(' ');
                            }
                        }
                        else
                        {
                            // WordSeparator is added even when the builder already ends in a
                            // space.
                            builder.Append(WordSeparator);
                        }
                    }
                    builder.Append(text);
                }
                if (run.Index <= -1)
                {
                    break;
                }
                run = NodeAtOffset(run.Index, 0);
            }
            return builder.ToString();
        }
        // An unchained or null run is read directly, with the clip flag passed on.
        string result = ExtractText(run, format, clip);
        return NormalizeString(result);
    }

    /// <summary>
    /// Order is trim, then CleanText, then whitespace compression when enabled.
    /// </summary>
    private string NormalizeString(string text)
    {
        if (TrimOutput)
        {
            text = PdfUtil.TrimText(text);
        }
        text = PdfUtil.CleanText(text);
        if (useCompression)
        {
            text = PdfUtil.CompressWhitespace(text);
        }
        return text;
    }

    /// <summary>
    /// Returns "" when no run lies under the point; the text is formatted but not normalized,
    /// unlike GetText.
    /// </summary>
    public string GetTextAt(int x, int y)
    {
        CellRenderItem run = FindNode(x, y);
        if (run != null)
        {
            return GetFormattedText(run);
        }
        return "";
    }

    /// <summary>
    /// Gives the scaled rendering cell, or null when no run is at that position.
    /// </summary>
    private BoundingBox GetLineBox(int page, int index, int offset)
    {
        CellRenderItem run = NodeAtOffset(index, offset);
        if (run != null)
        {
            return run.RenderingCell;
        }
        return null;
    }

    /// <summary>
    /// Gives the page-unit source box, or null when no run is at that position.
    /// </summary>
    private BoundingBox GetLineBounds(int page, int index, int offset)
    {
        CellRenderItem run = NodeAtOffset(index, offset);
        if (run != null)
        {
            return run.SourceBox;
        }
        return null;
    }

    /// <summary>
    /// Gives the rendering cell width, or 0 when no run is at that position.
    /// </summary>
    private double GetLineValue(int page, int index, int offset)
    {
        CellRenderItem run = NodeAtOffset(index, offset);
        if (run != null)
        {
            return run.RenderingCell.Width;
        }
        return 0d;
    }

    private string GetFormattedText(CellRenderItem run)
    {
        return GetRawText(run, true);
    }

    private string GetRawText(CellRenderItem run, bool format)
    {
        return ExtractText(run, format, false);
    }

    /// <summary>
    /// Walks the characters beside Advances. A real advance keeps its character unless AllowSplit
    /// is off and the advance is within the tolerance. Markup characters are dropped, except a
    /// "&lt;BR /&gt;" sequence, which becomes CRLF with the index moved past it.
    /// </summary>
    private string ExtractText(CellRenderItem run, bool format, bool clip)
    {
        if (run == null)
        {
            return "";
        }
        string text = "";
        double tolerance = run.Segment.GetTolerance();
        if (clip)
        {
            // The clip path returns only the glyphs inside the clip, without changing the segment
            // and without control formatting.
            return ExtractSegmentText(ref run.Segment, false);
        }
        for (int i = 0; i < run.Segment.Length; i++)
        {
            if (run.Segment.Advances[i] != double.MinValue)
            {
                if (AllowSplit || !AllowSplit && Math.Abs(run.Segment.Advances[i]) > tolerance)
                {
                    text += run.Segment.Builder[i].ToString();
                    continue;
                }
            }
            if (run.Segment.Builder[i] == '<' && run.Segment.Builder[i + 1] == 'B' && run.Segment.Builder[i + 2] == 'R'
                && run.Segment.Builder[i + 3] == ' ' && run.Segment.Builder[i + 4] == '/' && run.Segment.Builder[i + 5] == '>')
            {
                i += 5;
                text += "\r\n";
            }
        }
        // Control runs are formatted after extraction when format is set.
        if (format && run.Segment.IsControl)
        {
            text = run.Segment.FormatControlText(text);
        }
        return text;
    }

    /// <summary>
    /// Clips and returns the kept text, discarding the first index and inside flag.
    /// </summary>
    private string ExtractSegmentText(ref TextSegment segment, bool apply)
    {
        int firstIndex;
        bool inside;
        return ClipSegment(ref segment, apply, out firstIndex, out inside);
    }

    /// <summary>
    /// Steps a cursor by ScaledDescent plus each absolute advance; each glyph box runs from the old
    /// to the new cursor X and from cursor Y to the offset baseline y. Only Intersecting and
    /// Contained modes can report a hit. Advances of glyphs missed before the first kept one add up
    /// in skipped, e.g. advances 5, 5, 5 with descent 0 and only the first outside give skipped 5.
    /// With apply, the start moves by skipped and text and advances are replaced by the kept ones.
    /// </summary>
    private string ClipSegment(ref TextSegment segment, bool apply, out int firstIndex, out bool inside)
    {
        double tolerance = segment.GetTolerance();
        Matrix2 cursor = segment.StartMatrix.Clone();
        firstIndex = -1;
        inside = false;
        double skipped = 0d;
        double x = segment.StartMatrix[2, 0];
        double y = segment.StartMatrix[2, 1];
        ComputeRotatedOffset(Rotation2, segment, ref x, ref y);
        StringBuilder builder = new StringBuilder();
        List<double> widths = new List<double>();
        RectangleF clip = RectangleF.FromLTRB((float)ClipLeft, (float)ClipTop, (float)ClipRight, (float)ClipBottom);
        // For a negative BoxHeight with flipY, clip top and bottom are negated and shifted down by
        // RotatedHeight to match flipped coordinates.
        if (BoxHeight < 0d && flipY)
        {
            clip = RectangleF.FromLTRB((float)ClipLeft, (float)(-ClipTop - RotatedHeight), (float)ClipRight, (float)(-ClipBottom - RotatedHeight));
        }
        for (int i = 0; i < segment.Advances.Count; i++)
        {
            bool hit = false;
            double left = cursor.X;
            double top = cursor.Y;
            cursor = cursor.Advance(segment.ScaledDescent + Math.Abs(segment.Advances[i]));
            double right = cursor.X;
            RectangleF glyph = RectangleF.FromLTRB((float)left, (float)top, (float)right, (float)y);
            if (IntersectMode == ScaleQuality.Intersecting)
            {
                hit = glyph.IntersectsWith(clip);
            }
            else if (IntersectMode == ScaleQuality.Contained)
            {
                hit = clip.Contains(glyph);
            }
            if (hit)
            {
                if (AllowSplit || !AllowSplit && Math.Abs(segment.Advances[i]) > tolerance)
                {
                    if (firstIndex == -1)
                    {
                        firstIndex = i;
                    }
                    builder.Append(segment.Builder[i]);
                    widths.Add(segment.Advances[i]);
                    inside = true;
                }
            }
            else
            {
                double advance = segment.ScaledDescent + segment.Advances[i];
                if (widths.Count == 0)
                {
                    skipped += advance;
                }
            }
        }
        // A control segment with no kept glyph is judged by the rectangle between its start and
        // end points.
        if (!inside && segment.IsControl)
        {
            RectangleF bounds = RectangleF.FromLTRB((float)segment.StartMatrix.X, (float)segment.StartMatrix.Y, (float)segment.EndMatrix.X, (float)segment.EndMatrix.Y);
            if (IntersectMode == ScaleQuality.Intersecting)
            {
                inside = bounds.IntersectsWith(clip);
            }
            else if (IntersectMode == ScaleQuality.Contained)
            {
                inside = clip.Contains(bounds);
            }
        }
        if (inside & apply)
        {
            segment.StartMatrix = segment.StartMatrix.Advance(skipped);
            segment.Text = builder.ToString();
            segment.Advances.Clear();
            foreach (double width in widths)
            {
                segment.Advances.Add(width);
            }
            widths.Clear();
        }
        return builder.ToString();
    }

    internal string GetSegmentString(int page, int index, int offset)
    {
        CellRenderItem run = NodeAtOffset(index, offset);
        return GetRawString(run);
    }

    /// <summary>
    /// Returns the stored text including any markup, or null for a null run, unlike ExtractText,
    /// which removes markup.
    /// </summary>
    public string GetRawString(CellRenderItem run)
    {
        if (run == null)
        {
            return null;
        }
        return run.Segment.Text;
    }

    /// <summary>
    /// Returns the widest rendering cell along the Index chain starting at run, or 0 for null.
    /// </summary>
    public double GetChainValue(CellRenderItem run)
    {
        if (run == null)
        {
            return 0d;
        }
        double widest = run.RenderingCell.Width;
        while (run.Index > -1)
        {
            // The chain is followed through LayoutRuns by Index directly, whereas BuildLineText
            // resolves Index through NodeAtOffset.
            run = LayoutRuns[run.Index];
            if (run.RenderingCell.Width > widest)
            {
                widest = run.RenderingCell.Width;
            }
        }
        return widest;
    }

    /// <summary>
    /// Looks up a run in the list GetRuns picks for AlternateOrder; an index past the end or an
    /// image entry gives null.
    /// </summary>
    private CellRenderItem GetSiblingLine(int index)
    {
        List<CellRenderItem> runs = GetRuns(AlternateOrder);
        CellRenderItem run = index < runs.Count ? runs[index] : null;
        if (run == null || run.Segment.IsText)
        {
            return null;
        }
        return run;
    }

    /// <summary>
    /// Maps the unit square through the segment's start matrix, moved by OffsetX and OffsetY2, then
    /// shifts X and flips Y. At rotation 0 the shifts are BoxLeft and BoxHeight, at 90 they swap;
    /// e.g. rotation 0, BoxLeft 10, BoxHeight 0, RotatedHeight 800 turns (110, 700) into (100,
    /// 100).
    /// </summary>
    protected PointD[] GetRotatedQuad(TextSegment segment)
    {
        Matrix2 matrix = segment.StartMatrix.Clone();
        matrix[2, 0] = matrix[2, 0] + OffsetX;
        matrix[2, 1] = matrix[2, 1] + OffsetY2;
        PointD[] corners = new PointD[] { new PointD(0d, 1d), new PointD(1d, 1d), new PointD(1d, 0d), new PointD(0d, 0d) };
        corners[0] = matrix.Transform(corners[0]);
        corners[1] = matrix.Transform(corners[1]);
        corners[2] = matrix.Transform(corners[2]);
        corners[3] = matrix.Transform(corners[3]);
        double shiftY = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
        double shiftX = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
        for (int i = 0; i < 4; i++)
        {
            corners[i].X -= shiftX;
            corners[i].Y = RotatedHeight + shiftY - corners[i].Y;
        }
        return corners;
    }

    /// <summary>
    /// Builds an axis-aligned rectangle from the start and end points without a matrix transform or
    /// offsets, then applies the same shift and Y flip as GetRotatedQuad.
    /// </summary>
    protected PointD[] GetAxisQuad(TextSegment segment)
    {
        Matrix2 start = segment.StartMatrix.Clone();
        Matrix2 end = segment.EndMatrix.Clone();
        PointD[] corners = new PointD[]
        {
            new PointD(start.X, end.Y), new PointD(start.X, start.Y), new PointD(end.X, start.Y), new PointD(end.X, end.Y)
        };
        double shiftY = Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
        double shiftX = Math.Abs(Math.Sin(PdfUtil.ToRadians(Rotation2))) * BoxHeight + Math.Abs(Math.Cos(PdfUtil.ToRadians(Rotation2))) * BoxLeft;
        for (int i = 0; i < 4; i++)
        {
            corners[i].X -= shiftX;
            corners[i].Y = RotatedHeight + shiftY - corners[i].Y;
        }
        return corners;
    }
}

/*
 * Turns the raw elements of a page into a list of text segments and caches it in PreviousOutput,
 * keyed by four flags. A rebuild extracts the elements, rewrites each run's glyph advances so that
 * wide gaps become space characters, and sends each segment either to SecondaryItems or, whole or
 * split into words, to blockItems. blockItems then goes through overlap removal, duplicate
 * removal, line merging, sorting and same-run removal. SecondaryItems is appended to form Output.
 * ShouldRefresh and HasGeometryChanged decide whether a cached result must be thrown away, and
 * SplitWords cuts a run into words at wide spaces.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Drawing.Imaging;

internal partial class BlockLayout : IDisposable
{
    #region preprocessing

    /// <summary>
    /// Builds Output and records includeAll, sortItems, splitWords and keepDuplicates in flagD,
    /// flagE, isMarked and isEmptyLine. A later call with the same four values returns at once
    /// unless ShouldRefresh or HasLines reports a change. The first three values are passed to
    /// ExtractElements. sortItems also sorts blockItems, splitWords turns on word splitting and
    /// MergeLines, and keepDuplicates skips the duplicate pass.
    /// </summary>
    protected void RebuildLines(bool includeAll, bool sortItems, bool splitWords, bool keepDuplicates)
    {
        // In raw-value mode the whole rebuild, including the cache check, is done by
        // RebuildBlocks, so nothing below runs.
        if (UseRawValues)
        {
            RebuildBlocks(includeAll, sortItems, splitWords, keepDuplicates);
            return;
        }

        if (PreviousOutput != null)
        {
            // A page or field change drops both the cached output and VisibleLines. The flags are
            // not updated in this branch because the rebuild sets them at the end.
            if (ShouldRefresh() || HasLines())
            {
                PreviousOutput?.Clear();
                PreviousOutput = null;
                VisibleLines?.Clear();
                VisibleLines = null;
            }
            else if (flagD != includeAll || flagE != sortItems || isMarked != splitWords || isEmptyLine != keepDuplicates)
            {
                // Only the arguments differ, so the cached output is dropped but VisibleLines is
                // kept. The new arguments are stored before the rebuild starts.
                PreviousOutput.Clear();
                PreviousOutput = null;

                flagD = includeAll;
                flagE = sortItems;
                isMarked = splitWords;
                isEmptyLine = keepDuplicates;
            }
            else
            {
                // Same arguments and nothing changed, so the cached PreviousOutput and Output stay
                // as they are.
                return;
            }
        }


        // lst_all holds every element for this pass. It is released once all segments have been
        // routed.
        List<TextSegment> lst_all = ExtractElements(includeAll, sortItems, splitWords, null);

        if (!SkipAnalysis)
        {
            // Bands are built from the full element list before any segment is changed. This
            // happens only when grouping is active in preserved order, rotation is active
            // otherwise, or trimming or merging is on.
            if ((PreserveOrder && GroupMode != Interpolation.None) || (!PreserveOrder && RenderMode != RotateMode.None) || IsTrimming || IsMerging)
            {
                BuildBands(false, lst_all);
            }
        }

        // The lists from the previous rebuild are emptied and replaced, so no segment from an
        // earlier pass can survive into this one.
        if (blockItems != null)
        {
            blockItems.Clear();
            blockItems = null;
        }

        if (SecondaryItems != null)
        {
            SecondaryItems.Clear();
            SecondaryItems = null;
        }

        blockItems = new List<TextSegment>();
        SecondaryItems = new List<TextSegment>();

        // rect_zone and zoneidx collect the IsText segments and their positions in lst_all.
        // ignoreidx gets the lst_all position of every entry added to blockItems, one per word
        // when a run is split, so during routing it stays parallel to blockItems. MergeLines
        // receives all three.
        List<TextSegment> rect_zone = new List<TextSegment>();
        List<int> zoneidx = new List<int>();
        List<int> ignoreidx = new List<int>();

        TextSegment perioda = null;
        for (int i = 0; i < lst_all.Count; i++)
        {
            // Progress is reported every 200 elements and runs from 20 up to just under 40. For
            // example, element 200 of 1000 gives 20 + 0.2 * 100 * 0.2 = 24.
            if (i % 200 == 0)
            {
                SetPosition(20 + i / (float)lst_all.Count * 100 * 0.20);
            }

            TextSegment period_a_last = perioda;

            perioda = lst_all[i];

            // Glyph rewriting needs one offset per advance. A segment that fails this check keeps
            // its arrays and text unchanged but is still routed below.
            if (perioda != null && perioda.Offsets != null && perioda.Offsets.Count == perioda.Advances.Count)
            {
                perioda.Font.UseRawWidths = UseRawValues;

                // aaa (new advances), bbb (new displacements) and textBuilder (new text) grow in
                // step. Each appended character, including any inserted space, gets exactly one
                // entry in each list.
                double ppp = 0;
                var aaa = new List<double>();
                var bbb = new List<double>();

                StringBuilder textBuilder = new StringBuilder();

                // The entry at [0,0] is the font's scale, so unitsPerEm is its inverse rounded to four
                // places. For example, a scale of 0.001 gives unitsPerEm = 1000, and the font metrics are
                // divided by it to get text-space units.
                double unitsPerEm = Math.Round(1 / perioda.Font.Transform[0, 0], 4);
                // ftsize is the glyph height in text space, scaled by ZoomX and the Quality
                // percentage. For example, ZoomX 12, Height 700, unitsPerEm 1000 and Quality 100
                // give 8.4. adv_w is the space width computed the same way and made non-negative,
                // so a SpaceWidth of 250 gives 3.
                double ftsize = perioda.Style.ZoomX * (perioda.Font.Height / unitsPerEm) * (perioda.Style.Quality / 100.0);
                double adv_w = Math.Abs(perioda.Font.SpaceWidth / unitsPerEm * (perioda.Style.Quality / 100.0) * perioda.Style.ZoomX);

                Matrix2 ppnt1 = new Matrix2();
                Matrix2 last_end_point = perioda.StartMatrix.Clone();

                // is_cyrillic only records whether the run already contains a space character. It
                // chooses which of the two gap tests below applies.
                bool is_cyrillic = false;

                for (int u = 0; u < perioda.Text.Length; u++)
                {
                    if (perioda.Text[u] == ' ')
                    {
                        is_cyrillic = true;
                        break;
                    }
                }

                for (int j = 0; j < perioda.Advances.Count; j++)
                {
                    // The character spacing (Limit scaled by Quality) is measured as the distance
                    // the pen moves when advanced by that amount, so it is in the same space as
                    // spd_pixels.
                    double char_w = perioda.Style.Limit * (perioda.Style.Quality / 100.0);
                    char_w = last_end_point.Advance(char_w).DistanceTo(last_end_point);

                    // norm_w is 45% of that width. When it is zero or negative it becomes
                    // double.MaxValue, so the spaced-run ratio is then close to zero and cannot
                    // pass 1.5.
                    double norm_w = char_w * 0.45f;
                    if (norm_w <= 0)
                    {
                        norm_w = double.MaxValue;
                    }

                    // The last glyph uses 0 instead of its offset, so its advance is never reduced
                    // by a trailing offset.
                    double pp2 = (j < perioda.Advances.Count - 1 ? perioda.Offsets[j] : 0);

                    // For example, adv_w 3 and ftsize 8.4 give gapUnit 3. In a run without spaces,
                    // an offset of -1.5 gives 1.5 / 3 = 0.5, which is above 0.4 and inserts a
                    // space.
                    double gapUnit = Math.Min(adv_w, ftsize);

                    // A negative offset widens the gap after the glyph. The pen is moved forward
                    // by its size so that the next glyph's gap is measured from the right place.
                    if (perioda.Offsets[j] < 0)
                    {
                        Matrix2 now_point = last_end_point.Advance(-perioda.Offsets[j]);
                        ppnt1 = ppnt1.Advance(-perioda.Offsets[j]);
                        double spd_pixels = now_point.DistanceTo(last_end_point);

                        // Because && binds tighter than ||, this reads as (spaced run and gap
                        // above 1.5 units) or (unspaced run and offset above 0.4 of gapUnit). Changing
                        // the brackets would change which runs get spaces.
                        if (is_cyrillic &&
                            (spd_pixels / norm_w > 1.5) || (!is_cyrillic && (-perioda.Offsets[j] / gapUnit) > 0.4))
                        {
                            // With a space inserted, the glyph keeps its own advance, and the gap
                            // becomes a separate space entry: its advance is the gap size and its
                            // displacement is adv_w. Steps counts every space added this way.
                            aaa.Add(perioda.Advances[j]);
                            bbb.Add(perioda.Displacements[j]);
                            textBuilder.Append(perioda.Text[j]);

                            aaa.Add(-perioda.Offsets[j]);
                            bbb.Add(adv_w);
                            textBuilder.Append(' ');
                            perioda.Style.Steps += 1;
                        }
                        else
                        {
                            // No space is added, so the offset is folded into the advance. For
                            // example, Advance 5 with offset -0.5 becomes 5.5, but the last glyph
                            // keeps 5 because pp2 is 0 there.
                            aaa.Add(perioda.Advances[j] - pp2);
                            bbb.Add(perioda.Displacements[j]);
                            textBuilder.Append(perioda.Text[j]);
                        }

                        last_end_point = now_point.Clone();
                    }
                    else if (perioda.Offsets[j] > 0)
                    {
                        // A positive offset pulls the next glyph closer. percpp matters only for
                        // its sign. A zero advance is stored as 1 minus the offset, and positive
                        // and negative advances both get Advance - pp2.
                        double percpp = perioda.Advances[j] * 100.0 / perioda.Style.Quality;

                        // The pen moves backwards by the offset, so last_end_point stays at the
                        // real end of the glyph.
                        ppnt1 = ppnt1.Advance(-perioda.Offsets[j]);
                        last_end_point = last_end_point.Advance(-perioda.Offsets[j]);
                        
                        if (percpp > 0)
                        {
                            aaa.Add(perioda.Advances[j] - pp2);
                        }
                        else if (percpp == 0)
                        {
                            aaa.Add(1 - perioda.Offsets[j]);
                        }
                        else
                        {
                            aaa.Add(perioda.Advances[j] - pp2);
                        }

                        bbb.Add(perioda.Displacements[j]);
                        textBuilder.Append(perioda.Text[j]);
                    }
                    else
                    {
                        aaa.Add(perioda.Advances[j] - pp2);
                        bbb.Add(perioda.Displacements[j]);
                        textBuilder.Append(perioda.Text[j]);
                    }

                    // A second gap test runs for non-space glyphs when ScaleY is more than 30% of
                    // ftsize. If advance minus displacement minus offset exceeds adv_w / 1.1, the
                    // last entry of aaa (which may be a space added above) is split in two. Its
                    // displacement part stays with it and the rest becomes a new space entry. For
                    // example, Advance 10, Displacement 4, Offset 0 and adv_w 3 give 6 > 2.73, so
                    // 10 becomes 4 followed by a space of 6. Steps is not raised here.
                    if (perioda.Text[j] != ' ' && perioda.Style.ScaleY > ftsize * 0.3f)
                    {
                        double xa = perioda.Displacements[j];

                        if ((perioda.Advances[j] - xa) / 1 - perioda.Offsets[j] > adv_w / 1.1)
                        {
                            textBuilder.Append(' ');

                            double xb = aaa[aaa.Count - 1] - xa;
                            aaa[aaa.Count - 1] = xa;
                            aaa.Add(xb);
                            bbb.Add(adv_w);
                        }
                    }

                    ppp += pp2;
                }
                // The rebuilt lists and text replace the originals together, which keeps Text
                // length equal to the number of Advances and Displacements.
                perioda.Advances = aaa;
                perioda.Displacements = bbb;
                perioda.Text = textBuilder.ToString();

                // EndMatrix is moved back by ScaleY.
                perioda.EndMatrix = perioda.EndMatrix.Advance(-perioda.Style.ScaleY);
            }

            // Every segment gets the current tolerances and overlap level, whether or not its
            // glyphs were rewritten.
            perioda.HorizontalTolerance = Tolerance;
            perioda.VerticalTolerance = OffsetY;
            perioda.OverlapPercent = Level;

            // IsText segments never reach blockItems. They go to rect_zone and SecondaryItems, so
            // they escape the overlap and duplicate passes and come last in Output.
            if (perioda.IsText)
            {
                if (perioda.index != -1)
                {
                    // The text is replaced by a name built from the document's FileName,
                    // ".object", the index, a dot and the name of ImageFormat in
                    // PdfUtil.ImageType. For example, FileName a.pdf with index 3 gives
                    // "a.pdf.object3." followed by that name.
                    perioda.Text = Document.FileName + ".object" + perioda.index + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
                }

                rect_zone.Add(perioda);
                zoneidx.Add(i);
                SecondaryItems.Add(perioda);

                perioda = null;
            }
            else if (perioda.IsControl && !KeepNonText)
            {
                // Control segments are added whole when KeepNonText is off. With KeepNonText set
                // they fall through to word splitting like ordinary text.
                blockItems.Add(perioda);
                ignoreidx.Add(i);
                perioda = null;
            }
            else if (!SkipAnalysis && splitWords)
            {
                List<TextSegment> perioda_after_split = null;
                List<TextSegment> perioda_results = null;

                // SplitLine is tried only when there are break positions or gaps. A null result
                // means the run was not cut, and SplitWords then works on the whole segment;
                // otherwise each piece is split into words separately.
                if (BreakPositions.Count > 0 || (Gaps != null && Gaps.Count > 0))
                {
                    perioda_after_split = SplitLine(perioda);
                }

                if (perioda_after_split == null)
                {
                    perioda_results = SplitWords(perioda);
                }
                else
                {
                    perioda_results = new List<TextSegment>();
                    foreach (TextSegment periodb in perioda_after_split)
                    {
                        perioda_results.AddRange(SplitWords(periodb));
                    }
                }

                blockItems.AddRange(perioda_results);

                // One ignoreidx entry per word keeps ignoreidx the same length as blockItems.
                for (int m = 0; m < perioda_results.Count; m++)
                {
                    ignoreidx.Add(i);
                }
            }
            else
            {
                blockItems.Add(perioda);
                ignoreidx.Add(i);
            }
        }

        // When CompareColors is set, each block item's FillColor is taken from the rendered page
        // pixel at the top-left of its bounds.
        if (CompareColors)
        {
            // This factor equals 150 / 72, matching the 150 passed to RenderPageBitmap, so page
            // coordinates land on that bitmap's pixel grid.
            float ratio72 = 2.08333337f;

            using (Bitmap bmpv = RenderPageBitmap(150))
            {
                int w = bmpv.Width;
                int h = bmpv.Height;

                using (Argb32Bitmap img_y = new Argb32Bitmap(bmpv))
                {
                    foreach (TextSegment item in blockItems)
                    {
                        BoundingBox itemBounds = GetBounds2(item, false);

                        double atoa1x = itemBounds.Left;
                        double atoa1y = itemBounds.Top;

                        // Coordinates are scaled, shifted by half a pixel and rounded, and y is
                        // moved two pixels down. For example, Left 100 gives 208.33 + 0.5 =
                        // 208.83, which rounds to x = 209.
                        int x = (int)Math.Round((atoa1x * ratio72 + 0.5), 0);
                        int y = (int)Math.Round((atoa1y * ratio72 + 0.5), 0) + 2;
                        
                        // Items whose sample point falls outside the bitmap keep their existing
                        // FillColor.
                        if (x >= 0 && x < w && y >= 0 && y < h)
                        {
                            // SetOffsets selects the pixel that Red, Green and Blue then read. The
                            // three-argument Color.FromArgb makes the colour fully opaque.
                            img_y.SetOffsets(x, y);

                            item.FillColor = Color.FromArgb(img_y.Red, img_y.Green, img_y.Blue);
                        }
                    }
                }
            }
        }

        // The source lists are released here. Nothing after this point can read them, and
        // currentItems is null until the next fetch.
        currentItems.Clear();
        lst_all.Clear();
        lst_all = null;
        currentItems = null;

        // Overlap removal starts only when Annotations2 or Gaps exists. Stamps and Redactions are
        // added to the covering boxes only after that, so on their own they never start it.
        if (!SkipAnalysis && RemoveOverlaps)
        {
            if (Annotations2 != null || Gaps != null)
            {
                List<RectangleF> ls = new List<RectangleF>();
                List<int> orders = new List<int>();

                List<BoundingBox> src = new List<BoundingBox>();

                if (Annotations2 != null)
                {
                    src.AddRange(Annotations2);
                }

                if (Stamps != null)
                {
                    src.AddRange(Stamps);
                }

                if (Gaps != null)
                {
                    src.AddRange(Gaps);
                }
                if (Redactions != null)
                {
                    src.AddRange(Redactions);
                }


                // Each item's bounds are mapped through Rotation2 corner by corner, so they are
                // compared in the same space as the covering boxes. orders keeps each item's Order
                // at the same index.
                for (int i = 0; i < blockItems.Count; i++)
                {
                    TextSegment per = blockItems[i];

                    RectangleF itemRect = GetBounds2(per, false).AsRectangleF;

                    double minx = itemRect.X;
                    double miny = itemRect.Y;
                    double maxx = itemRect.Right;
                    double maxy = itemRect.Bottom;

                    ComputeRotatedOffset(Rotation2, per, ref minx, ref miny);
                    ComputeRotatedOffset(Rotation2, per, ref maxx, ref maxy);

                    itemRect = new RectangleF((float)minx, (float)miny, (float)(maxx - minx), (float)(maxy - miny));

                    ls.Add(itemRect);
                    orders.Add(per.Order);
                }

                // removeFlags has one slot per item in blockItems, and ls and orders follow the
                // same indexes.
                bool[] removeFlags = new bool[blockItems.Count];
                for (int i = 0; i < ls.Count; i++)
                {
                    RectangleF xxx = ls[i];

                    for (int j = 0; j < src.Count; j++)
                    {
                        BoundingBox fit = src[j];
                        RectangleF sss = fit.AsRectangleF;
                        if (PdfUtil.CoveredPercent(xxx, sss) > 95 && PdfUtil.CoveredHeightPercent(xxx, sss) > 50)
                        {
                            // A matching box removes the item if the box has no Tag, or if the int
                            // in Tag[0] is at least the item's Order. For example, a box tagged 5
                            // removes an item with Order 3 but keeps one with Order 7. One
                            // matching box is enough.
                            if (fit.Tag == null || (int)((object[])fit.Tag)[0] >= orders[i])
                            {
                                removeFlags[i] = true;
                                break;
                            }
                        }
                    }
                }

                // Removal runs backwards so that the flags in removeFlags still match the indexes in
                // blockItems.
                for (int i = removeFlags.Length - 1; i >= 0; i--)
                {
                    if (removeFlags[i])
                    {
                        blockItems.RemoveAt(i);
                    }
                }
            }
        }

        if (!SkipAnalysis)
        {
            // Duplicate pass: each item is paired with its index so it can be removed from the
            // unsorted blockItems after sorting.
            if (!keepDuplicates)
            {
                List<KeyValuePair<TextSegment, int>> indexedItems = new List<KeyValuePair<TextSegment, int>>(blockItems.Count);
                for (int i = 0; i < blockItems.Count; i++)
                {
                    indexedItems.Add(new KeyValuePair<TextSegment, int>(blockItems[i], i));
                }

                // Items with different text are ordered by StartMatrix.Y. Items with equal text
                // are ordered by X, largest first, because atoa1 is the second X minus the first.
                // When the X values are within 0.01, Order decides.
                indexedItems.Sort(delegate (KeyValuePair<TextSegment, int> aaaa, KeyValuePair<TextSegment, int> bbbb)
                {
                    if (aaaa.Key.Text == bbbb.Key.Text)
                    {
                        double atoa1 = bbbb.Key.StartMatrix.X - aaaa.Key.StartMatrix.X;

                        if (Math.Abs(atoa1) < 0.01)
                        {
                            return aaaa.Key.Order.CompareTo(bbbb.Key.Order);
                        }

                        return atoa1.CompareTo(0);
                    }

                    return aaaa.Key.StartMatrix.Y.CompareTo(bbbb.Key.StartMatrix.Y);
                });

                List<int> ignore = new List<int>();


                // Only neighbours in sorted order are compared. A pair counts as a duplicate when
                // the text and the rounded ZoomX match and both axes differ by less than a third
                // of that size. For example, with ZoomX 12 the limit is 4.
                for (int i = 0; i < indexedItems.Count - 1; i++)
                {
                    TextSegment i1 = indexedItems[i].Key;
                    TextSegment i2 = indexedItems[i + 1].Key;

                    if (i1.Text == i2.Text)
                    {
                        double dist_x = i2.StartMatrix.X - i1.StartMatrix.X;
                        double dist_y = i2.StartMatrix.Y - i1.StartMatrix.Y;
                        double sz1 = Math.Round(i1.Style.ZoomX, 2);
                        double sz2 = Math.Round(i2.Style.ZoomX, 2);

                        if (sz1 == sz2 && Math.Abs(dist_x) < sz1 / 3 && Math.Abs(dist_y) < sz1 / 3)
                        {
                            // If the second item lies to the right and not below, the second is
                            // dropped. If it lies to the left and not above, the first is dropped.
                            // Both items are then skipped, so each index is added to ignore at
                            // most once.
                            if (dist_x > 0 && dist_y <= 0)
                            {
                                ignore.Add(indexedItems[i + 1].Value);
                                i++;
                            }
                            else if (dist_x < 0 && dist_y >= 0)
                            {
                                ignore.Add(indexedItems[i].Value);
                                i++;
                            }
                        }
                    }
                }

                // Sorting and removing from the highest index down keeps every remaining index
                // valid.
                ignore.Sort();

                for (int i = ignore.Count - 1; i >= 0; i--)
                {
                    blockItems.RemoveAt(ignore[i]);
                }
            }
        }

        // Every block item is decorated, then annotations whose Tag[3] is true are taken out of
        // Annotations2.
        if (IsTrimming || IsMerging)
        {
            for (int i = 0; i < blockItems.Count; i++)
            {
                ApplyDecorations(blockItems[i], IsTrimming, IsMerging);
            }

            for (int i = Annotations2.Count - 1; i >= 0; i--)
            {
                object[] tag = Annotations2[i].Tag as object[];
                if (tag != null && (bool)tag[3])
                {
                    Annotations2.RemoveAt(i);
                }
            }
        }

        // MergeLines receives the image segments and both index lists, and its result replaces
        // blockItems.
        if (!SkipAnalysis && splitWords)
        {
            blockItems = MergeLines(blockItems, rect_zone, ignoreidx, zoneidx, false);
        }

        // List.Sort uses TextSegment's own comparison.
        if (sortItems)
        {
            blockItems.Sort();
        }

        // Same-run pass: for each item still kept, every other kept item that IsSameTextRun
        // reports as matching is marked. The first item of such a group in list order survives.
        // For example, if items 0 and 3 match, item 3 is removed.
        if (!SkipAnalysis)
        {
            bool[] remidx = new bool[blockItems.Count];
            for (int i = 0; i < blockItems.Count; i++)
            {
                if (!remidx[i])
                {
                    TextSegment i1 = blockItems[i];

                    for (int j = 0; j < blockItems.Count; j++)
                    {
                        if (i != j && !remidx[j])
                        {
                            if (blockItems[j].IsSameTextRun(i1))
                            {
                                remidx[j] = true;
                            }
                        }
                    }
                }
            }

            // Marked items are removed from the end so the flags still line up with the indexes.
            for (int i = blockItems.Count - 1; i >= 0; i--)
            {
                if (remidx[i])
                {
                    blockItems.RemoveAt(i);
                }
            }
        }

        // Without overlap removal the lines are merged a second time, after the same-run pass.
        if (!SkipAnalysis && splitWords && !RemoveOverlaps)
        {
            blockItems = MergeLines(blockItems, rect_zone, ignoreidx, zoneidx, false);
        }

        // Output is a new list: block items first, then SecondaryItems in routing order. The cache
        // flags are then stored and PreviousOutput points at this same list.
        Output = new List<TextSegment>();
        Output.AddRange(blockItems);
        Output.AddRange(SecondaryItems);

        flagD = includeAll;
        flagE = sortItems;
        isMarked = splitWords;
        isEmptyLine = keepDuplicates;
        PreviousOutput = Output;
    }

    /// <summary>
    /// This is the same pipeline as RebuildLines for raw values. Spaces come from how far a glyph's
    /// offset exceeds the character spacing, measured in units of gapUnit. Overlap removal runs only
    /// when duplicates are dropped, and there is no colour sampling.
    /// </summary>
    protected void RebuildBlocks(bool includeAll, bool sortItems, bool splitWords, bool keepDuplicates)
    {
        // The cache check works as in RebuildLines: a change clears everything, new arguments
        // clear only PreviousOutput, and otherwise the call returns at once.
        if (PreviousOutput != null)
        {
            if (ShouldRefresh() || HasLines())
            {
                PreviousOutput?.Clear();
                PreviousOutput = null;
                VisibleLines?.Clear();
                VisibleLines = null;
            }
            else if (flagD != includeAll || flagE != sortItems || isMarked != splitWords || isEmptyLine != keepDuplicates)
            {
                PreviousOutput.Clear();
                PreviousOutput = null;

                flagD = includeAll;
                flagE = sortItems;
                isMarked = splitWords;
                isEmptyLine = keepDuplicates;
            }
            else
            {
                return;
            }
        }

        List<TextSegment> lst_all = ExtractElements(includeAll, sortItems, splitWords, null);

        if (!SkipAnalysis)
        {
            if ((PreserveOrder && GroupMode != Interpolation.None) || (!PreserveOrder && RenderMode != RotateMode.None) || IsTrimming || IsMerging)
            {
                BuildBands(false, lst_all);
            }
        }

        if (blockItems != null)
        {
            blockItems.Clear();
            blockItems = null;
        }

        if (SecondaryItems != null)
        {
            SecondaryItems.Clear();
            SecondaryItems = null;
        }

        blockItems = new List<TextSegment>();
        SecondaryItems = new List<TextSegment>();

        List<TextSegment> rect_zone = new List<TextSegment>();
        List<int> zoneidx = new List<int>();
        List<int> ignoreidx = new List<int>();

        TextSegment perioda = null;
        for (int i = 0; i < lst_all.Count; i++)
        {
            if (i % 200 == 0)
            {
                SetPosition(20 + i / (float)lst_all.Count * 100 * 0.20);
            }

            perioda = lst_all[i];
            perioda.Font.UseRawWidths = UseRawValues;

            if (perioda != null && perioda.Offsets != null && perioda.Offsets.Count == perioda.Advances.Count)
            {
                perioda.Font.UseRawWidths = UseRawValues;

                double ppp = 0;
                var aaa = new List<double>();
                var bbb = new List<double>();

                StringBuilder textBuilder = new StringBuilder();

                double unitsPerEm = Math.Round(1 / perioda.Font.Transform[0, 0], 4);
                double ftsize = perioda.Style.ZoomX * (perioda.Font.Height / unitsPerEm) * (perioda.Style.Quality / 100.0);
                double adv_w = Math.Abs(perioda.Font.SpaceWidth / unitsPerEm * (perioda.Style.Quality / 100.0) * perioda.Style.ZoomX);

                Matrix2 ppnt1 = new Matrix2();
                Matrix2 last_end_point = perioda.StartMatrix.Clone();

                // thr_adv is the smallest gap, as a fraction of gapUnit, that inserts a space.
                double thr_adv = 0.6;

                // gapUnit is the unit for gap sizing. It is adv_w, unless the advance is at least the
                // font size. In that case it is the font size when ftsize/adv_w is below 0.5, and
                // otherwise half the font size. For example, adv_w 10 with ftsize 6 gives 3.
                double gapUnit = adv_w;

                if (adv_w >= ftsize)
                {
                    double wT = ftsize / adv_w;

                    if (wT < 0.5)
                    {
                        gapUnit = ftsize;
                    }
                    else
                    {
                        gapUnit = ftsize * 0.5;
                    }
                }

                for (int j = 0; j < perioda.Advances.Count; j++)
                {
                    // pp2 is the gap left after the character spacing. For example, offset -5 with
                    // ScaleY 1 gives 4, and with gapUnit 3 that is 1.33 > 0.6, so one space is
                    // inserted.
                    double pp2 = -perioda.Offsets[j] - Math.Abs(perioda.Style.ScaleY);

                    if (perioda.Offsets[j] < 0)
                    {
                        Matrix2 now_point = last_end_point.Advance(-perioda.Offsets[j]);

                        // Spaces are added only after non-space glyphs. Each space entry uses
                        // adv_w for both advance and displacement, and the glyph keeps its full
                        // advance without the offset.
                        if (perioda.Text[j] != ' ' && pp2 > 0 && pp2 / gapUnit > thr_adv)
                        {
                            aaa.Add(perioda.Advances[j]);
                            bbb.Add(perioda.Displacements[j]);
                            textBuilder.Append(perioda.Text[j]);

                            // A gap several units wide gets that many spaces, with at least one.
                            // For example, a pp2 of 2.7 * gapUnit adds 2 spaces.
                            int xxx = (int)(pp2 / gapUnit);
                            if (xxx == 0)
                            {
                                xxx = 1;
                            }

                            for (int zz = 0; zz < xxx; zz++)
                            {
                                aaa.Add(adv_w);
                                bbb.Add(adv_w);
                                textBuilder.Append(' ');
                                perioda.Style.Steps += 1;
                            }
                        }
                        else
                        {
                            // With no space added, the offset is folded into the advance. For
                            // example, Advance 5 with offset -0.5 gives 5.5.
                            aaa.Add(perioda.Advances[j] - perioda.Offsets[j]);
                            bbb.Add(perioda.Displacements[j]);
                            textBuilder.Append(perioda.Text[j]);
                        }

                        last_end_point = now_point.Clone();
                    }
                    else
                    {
                        // An offset of zero or more is folded into the advance the same way, so a
                        // positive offset shortens it.
                        aaa.Add(perioda.Advances[j] - perioda.Offsets[j]);
                        bbb.Add(perioda.Displacements[j]);
                        textBuilder.Append(perioda.Text[j]);

                        if (perioda.Text[j] != ' ' && pp2 > 0 && pp2 / gapUnit > thr_adv)
                        {
                            aaa.Add(adv_w);
                            bbb.Add(adv_w);
                            textBuilder.Append(' ');
                            perioda.Style.Steps += 1;
                        }
                    }

                    // This is the same advance-versus-displacement split as in RebuildLines.
                    if (perioda.Text[j] != ' ' && perioda.Style.ScaleY > ftsize * 0.3f)
                    {
                        double xa = perioda.Displacements[j];

                        if ((perioda.Advances[j] - xa) / 1 - perioda.Offsets[j] > adv_w / 1.1)
                        {
                            textBuilder.Append(' ');

                            double xb = aaa[aaa.Count - 1] - xa;
                            aaa[aaa.Count - 1] = xa;
                            aaa.Add(xb);
                            bbb.Add(adv_w);
                        }
                    }

                    ppp += perioda.Offsets[j];
                }
                // Text, Advances and Displacements are replaced together and have matching
                // lengths.
                perioda.Advances = aaa;
                perioda.Displacements = bbb;
                perioda.Text = textBuilder.ToString();

                perioda.EndMatrix = perioda.EndMatrix.Advance(-perioda.Style.ScaleY);
            }

            perioda.HorizontalTolerance = Tolerance;
            perioda.VerticalTolerance = OffsetY;
            perioda.OverlapPercent = Level;

            if (perioda.IsText)
            {
                if (perioda.index != -1)
                {
                    perioda.Text = Document.FileName + ".object" + perioda.index + "." + Enum.GetName(typeof(PdfUtil.ImageType), ImageFormat);
                }

                rect_zone.Add(perioda);
                zoneidx.Add(i);
                SecondaryItems.Add(perioda);

                perioda = null;
            }
            else if (perioda.IsControl && !KeepNonText)
            {
                blockItems.Add(perioda);
                ignoreidx.Add(i);
                perioda = null;
            }
            else if (!SkipAnalysis && splitWords)
            {
                List<TextSegment> perioda_after_split = null;
                List<TextSegment> perioda_results = null;

                if (BreakPositions.Count > 0 || (Gaps != null && Gaps.Count > 0))
                {
                    perioda_after_split = SplitLine(perioda);
                }

                if (perioda_after_split == null)
                {
                    perioda_results = SplitWords(perioda);
                }
                else
                {
                    perioda_results = new List<TextSegment>();
                    foreach (TextSegment periodb in perioda_after_split)
                    {
                        perioda_results.AddRange(SplitWords(periodb));
                    }
                }

                blockItems.AddRange(perioda_results);

                for (int m = 0; m < perioda_results.Count; m++)
                {
                    ignoreidx.Add(i);
                }
            }
            else
            {
                blockItems.Add(perioda);
                ignoreidx.Add(i);
            }
        }

        currentItems.Clear();
        lst_all.Clear();
        lst_all = null;
        currentItems = null;

        // Here overlap removal depends on keepDuplicates being false, not on RemoveOverlaps. The
        // covering test and the Tag order rule match RebuildLines.
        if (!SkipAnalysis)
        {
            if (!keepDuplicates)
            {
                if (Annotations2 != null || Gaps != null)
                {
                    List<RectangleF> ls = new List<RectangleF>();
                    List<int> orders = new List<int>();

                    List<BoundingBox> src = new List<BoundingBox>();

                    if (Annotations2 != null)
                    {
                        src.AddRange(Annotations2);
                    }

                    if (Stamps != null)
                    {
                        src.AddRange(Stamps);
                    }

                    if (Gaps != null)
                    {
                        src.AddRange(Gaps);
                    }
                    if (Redactions != null)
                    {
                        src.AddRange(Redactions);
                    }
                    
                    for (int i = 0; i < blockItems.Count; i++)
                    {
                        TextSegment per = blockItems[i];

                        RectangleF itemRect = GetBounds2(per, false).AsRectangleF;

                        double minx = itemRect.X;
                        double miny = itemRect.Y;
                        double maxx = itemRect.Right;
                        double maxy = itemRect.Bottom;

                        ComputeRotatedOffset(Rotation2, per, ref minx, ref miny);
                        ComputeRotatedOffset(Rotation2, per, ref maxx, ref maxy);

                        itemRect = new RectangleF((float)minx, (float)miny, (float)(maxx - minx), (float)(maxy - miny));

                        ls.Add(itemRect);
                        orders.Add(per.Order);
                    }

                    bool[] removeFlags = new bool[blockItems.Count];
                    for(int i=0;i< ls.Count;i++)
                    {
                        RectangleF xxx = ls[i];

                        for(int j=0;j< src.Count;j++)
                        {
                            BoundingBox fit = src[j];
                            RectangleF sss = fit.AsRectangleF;
                            if (PdfUtil.CoveredPercent(xxx, sss) > 95 && PdfUtil.CoveredHeightPercent(xxx, sss) > 50)
                            {
                                if (fit.Tag == null || (int)((object[])fit.Tag)[0] >= orders[i])
                                {
                                    removeFlags[i] = true;
                                    break;
                                }
                            }
                        }
                    }

                    for (int i = removeFlags.Length - 1; i >= 0; i--)
                    {
                        if (removeFlags[i])
                        {
                            blockItems.RemoveAt(i);
                        }
                    }
                }
            }
        }

        // Duplicates are found among list neighbours without sorting. Only pairs in which neither
        // item is IsText or IsFloating qualify, and the distance limit is half of the rounded
        // ZoomX. For example, ZoomX 10 allows distances below 5.
        if (!SkipAnalysis)
        {
            if (!keepDuplicates)
            {
                for (int i = 0; i < blockItems.Count - 1; i++)
                {
                    if (!blockItems[i].IsText && !blockItems[i].IsFloating && !blockItems[i + 1].IsText && !blockItems[i + 1].IsFloating)
                    {
                        if (blockItems[i].Text == blockItems[i + 1].Text)
                        {
                            double dist_x = blockItems[i + 1].StartMatrix.X - blockItems[i].StartMatrix.X;
                            double dist_y = blockItems[i + 1].StartMatrix.Y - blockItems[i].StartMatrix.Y;
                            double sz1 = Math.Round(blockItems[i].Style.ZoomX, 2);
                            double sz2 = Math.Round(blockItems[i + 1].Style.ZoomX, 2);

                            // The second item is dropped when it is to the right and strictly
                            // above, and the first when it is to the left and strictly below.
                            // Pairs in any other direction are kept.
                            if (sz1 == sz2 && Math.Abs(dist_x) < sz1 / 2 && Math.Abs(dist_y) < sz1 / 2)
                            {
                                if (dist_x > 0 && dist_y < 0)
                                {
                                    blockItems.RemoveAt(i + 1);
                                }
                                else if (dist_x < 0 && dist_y > 0)
                                {
                                    blockItems.RemoveAt(i);
                                }
                            }
                        }
                    }
                }
            }
        }


        // Unlike RebuildLines, there is no colour sampling and no ApplyDecorations step between
        // the duplicate pass and merging.
        if (!SkipAnalysis && splitWords)
        {
            blockItems = MergeLines(blockItems, rect_zone, ignoreidx, zoneidx, false);
        }

        if (sortItems)
        {
            blockItems.Sort();
        }

        if (!SkipAnalysis)
        {
            bool[] remidx = new bool[blockItems.Count];
            for (int i = 0; i < blockItems.Count; i++)
            {
                if (!remidx[i])
                {
                    TextSegment i1 = blockItems[i];

                    for (int j = 0; j < blockItems.Count; j++)
                    {
                        if (i != j && !remidx[j])
                        {
                            if (blockItems[j].IsSameTextRun(i1))
                            {
                                remidx[j] = true;
                            }
                        }
                    }
                }
            }

            for (int i = blockItems.Count - 1; i >= 0; i--)
            {
                if (remidx[i])
                {
                    blockItems.RemoveAt(i);
                }
            }
        }

        if (!SkipAnalysis && splitWords && !RemoveOverlaps)
        {
            blockItems = MergeLines(blockItems, rect_zone, ignoreidx, zoneidx, false);
        }

        // Output combines block items and then SecondaryItems, and is cached with the four flags.
        Output = new List<TextSegment>();
        Output.AddRange(blockItems);
        Output.AddRange(SecondaryItems);

        flagD = includeAll;
        flagE = sortItems;
        isMarked = splitWords;
        isEmptyLine = keepDuplicates;
        PreviousOutput = Output;
    }

    /// <summary>
    /// Decides whether cached output is stale. Image and Auto kinds call ExtractFieldText first, so
    /// every call for them refreshes ItemCount.
    /// </summary>
    private bool ShouldRefresh()
    {
        switch (FieldKind)
        {
            // With no field kind set, the cache is never invalidated from here.
            case ErrorCode2.None:
                return false;
            case ErrorCode2.TextFromImagesOnly:
            case ErrorCode2.TextFromImagesAndVectorsOnly:
            case ErrorCode2.TextFromImagesAndFonts:
            case ErrorCode2.TextFromImagesAndRepairedFonts:
            case ErrorCode2.TextFromImagesAndVectorsAndFonts:
            case ErrorCode2.TextFromImagesAndVectorsAndRepairedFonts:
                ExtractFieldText();
                if (ItemCount <= 0 && Document.ImageMode != Toggle.Enabled)
                {
                    return false;
                }
                // Without pendingItems the cache is always rebuilt. Otherwise it is rebuilt only
                // if the geometry or a cached field value changed.
                return pendingItems != null ? HasGeometryChanged() : true;
            // In Auto mode a change is reported only when CanCount holds, and then either
            // pendingItems is missing or HasGeometryChanged is true.
            case ErrorCode2.Auto:
                ExtractFieldText();
                if (CanCount)
                {
                    return pendingItems == null || HasGeometryChanged();
                }
                return false;
        }

        // Any other FieldKind value uses the same rule as the image kinds, without refreshing the
        // field text.
        return pendingItems != null ? HasGeometryChanged() : true;
    }

    /// <summary>
    /// In Sampling.a mode, a change means the clip no longer fits inside the bounds grown by 1
    /// unit. Other modes require each edge to match within PdfUtil.AreClose's tolerance. A change in
    /// kind, angle, caption, label or visibility also counts.
    /// </summary>
    private bool HasGeometryChanged()
    {
        bool flag = false;
        switch (AppendMode)
        {
            case Sampling.Incremental:
                {
                    // The stored bounds are grown by 1 unit on every side before the test. For
                    // example, bounds spanning 0 to 100 accept a clip whose right edge is 100.5,
                    // because the limit is 101.
                    var l = new RectangleF((float) this.boundsLeft, (float) this.boundsTop, (float) (this.boundsRight - this.boundsLeft),
                        (float) (this.boundsBottom - this.boundsTop));
                    l.Inflate(1f, 1f);
                    RectangleF rectangleF = new RectangleF((float) this.ClipLeft, (float) this.ClipTop, (float) (this.ClipRight - this.ClipLeft), (float) (this.ClipBottom - this.ClipTop));
                    flag = !l.Contains(rectangleF);
                    break;
                }
            default:
                {
                    // Each of the four clip edges must match its stored bound within
                    // PdfUtil.AreClose.
                    flag = !PdfUtil.AreClose(this.ClipLeft, this.boundsLeft) || !PdfUtil.AreClose(this.ClipRight, this.boundsRight) || !PdfUtil.AreClose(this.ClipTop, this.boundsTop) || !PdfUtil.AreClose(this.ClipBottom, this.boundsBottom);
                    break;
                }
        }
        // Each current value is compared with its stored copy: FieldKind with cropBoxCache, Angle
        // with lastAngle, Caption with cachedFieldValue, Label with cachedFieldName, and
        // IsFieldVisible with isRotated.
        return flag || this.FieldKind != this.cropBoxCache || this.Angle != this.lastAngle || this.Caption != this.cachedFieldValue || this.Label != this.cachedFieldName || this.IsFieldVisible != this.isRotated;
    }

    #endregion preprocessing

    #region main

    /// <summary>
    /// This is always true for Toggle.Enabled. Otherwise it is true only when counting is enabled and
    /// ItemCount is positive, after refreshing the field text.
    /// </summary>
    internal bool CanCount
    {
        get
        {
            // Toggle.Enabled returns before ExtractFieldText, so in that mode this getter does not
            // refresh the field text.
            switch (Document.ImageMode)
            {
                case Toggle.Enabled:
                    return true;
            }
            ExtractFieldText();
            if (IsCountEnabled)
            {
                return ItemCount > 0;
            }
            return false;
        }
    }

    /// <summary>
    /// Splits a run at spaces whose width passes the GapFactor test, and at large negative offsets
    /// (below -50 times the raw width). Pieces matching the prefix are not split off but join the
    /// next piece, unless KeepNumeric is set. The remainder reuses the item itself, or yields
    /// nothing when the run ends in spaces.
    /// The result can be empty.
    /// </summary>
    private List<TextSegment> SplitWords(TextSegment item)
    {
        List<TextSegment> list = new List<TextSegment>();
        // Only runs that contain a space and have more than one character are split. Any other
        // item is just cleaned and returned as the only entry.
        if (item.Text.IndexOf(" ", StringComparison.Ordinal) > -1 && item.Length > 1)
        {
            // A run of spaces ends a word when its summed advance exceeds this width, compared
            // with tolerance Tolerance * 0.01.
            double spaceWidth = item.GetRawWidth() * this.GapFactor;

            Matrix2 startPoint = item.StartMatrix.Clone();
            // firstSpace is used as the number of leading characters skipped and lastSpace as the
            // number of trailing characters dropped. The loop covers only the characters between
            // them.
            int firstSpace = item.FindFirstSpace();
            int lastSpace = item.FindLastSpace();
            // The pen starts past the skipped leading characters, measured by GetLeadingWidth.
            if (firstSpace > 0)
            {
                startPoint = startPoint.Advance(item.GetLeadingWidth());
            }
            Matrix2 endPoint = startPoint.Clone();
            // For ImageText runs, the pen keeps the end matrix's Y.
            if (item.ControlKind == Step.ImageText)
            {
                endPoint.Y = item.EndMatrix.Y;
            }
            // gapSum and spaceCount describe the run of spaces just passed, which is stripped from
            // the end of the word being cut.
            double gapSum = 0.0;
            int spaceCount = 0;
            int end = item.Length - lastSpace;

            int wordStart = firstSpace;
            for (int i = firstSpace; i < end; i++)
            {
                bool split = false;
                if (item.Text[i] == ' ')
                {
                    // A word of prefix symbols is not split off (unless KeepNumeric): its space is
                    // passed as a narrow one, so the word joins the next and the pen still moves.
                    if (Sign2.Positive == PdfUtil.CompareWithTolerance(item.Advances[i] + gapSum, spaceWidth, Tolerance * 0.01) && i < end - 1 && item.Text[i + 1] != ' '
                        && !(i > wordStart && this.MatchesPrefix(item.Text.Substring(wordStart, i - wordStart - spaceCount)) && !this.KeepNumeric))
                    {
                        // Worked example: "ab  cd" with space advances of 2 and spaceWidth 3. At
                        // index 2, 2 is not above 3. At index 3, 2 + 2 = 4 is, so "ab" is sliced
                        // off (length 3 minus 1 space), and its end is pulled back by 2 from the
                        // pen, which had already passed the first space.
                        if (i > wordStart)
                        {
                            int wordLength = i - wordStart;
                            TextSegment charItem = item.Duplicate();
                            charItem.Slice(wordStart, wordLength - spaceCount);
                            charItem.StartMatrix = startPoint.Clone();
                            charItem.EndMatrix = endPoint.Clone();

                            if (spaceCount > 0)
                            {
                                charItem.EndMatrix = charItem.EndMatrix.Advance(-1.0 * gapSum);
                            }

                            list.Add(charItem);
                            split = true;
                            gapSum = 0.0;
                            spaceCount = 0;
                        }
                        wordStart = i + 1;
                    }
                    // The current space is counted even after a split, so the next word's leading
                    // space run is measured too. The next non-space character resets it.
                    spaceCount++;
                    gapSum += (double)item.Advances[i];
                }
                else if ((double)item.Advances[i] < -50 * Math.Abs(item.GetRawWidth())
                    && !(i > wordStart && this.MatchesPrefix(item.Text.Substring(wordStart, i + 1 - wordStart - spaceCount)) && !this.KeepNumeric))
                {
                    // A large negative advance cuts the word after the current glyph, so the glyph
                    // stays in the word (length i + 1 - wordStart).
                    if (i > wordStart)
                    {
                        int wordLength = i + 1 - wordStart;
                        TextSegment charItem = item.Duplicate();
                        charItem.Slice(wordStart, wordLength - spaceCount);
                        charItem.StartMatrix = startPoint.Clone();
                        charItem.EndMatrix = endPoint.Clone();

                        if (spaceCount > 0)
                        {
                            charItem.EndMatrix = charItem.EndMatrix.Advance(-1.0 * gapSum);
                        }

                        list.Add(charItem);
                        split = true;
                        gapSum = 0.0;
                        spaceCount = 0;
                    }
                    wordStart = i + 1;
                }
                else
                {
                    // An ordinary glyph ends any space run, so only spaces directly before a cut
                    // are stripped.
                    spaceCount = 0;
                    gapSum = 0.0;
                }
                // In raw mode the pen moves by |Advance - Offset| when an offset exists and by
                // |Advance| otherwise. Otherwise only a large negative advance moves it backwards,
                // and every other advance moves it forward by its absolute value.
                if (UseRawValues)
                {
                    if (i < item.Offsets.Count)
                    {
                        endPoint = endPoint.Advance(Math.Abs(item.Advances[i] - item.Offsets[i]));
                    }
                    else
                    {
                        endPoint = endPoint.Advance(Math.Abs(item.Advances[i]));
                    }
                }
                else
                {
                    if ((double)item.Advances[i] < -50 * Math.Abs(item.GetRawWidth()))
                    {
                        endPoint = endPoint.Advance((double)item.Advances[i]);
                    }
                    else
                    {
                        endPoint = endPoint.Advance(Math.Abs(item.Advances[i]));
                    }
                }
                // After a cut, the next word starts where the pen now stands, past the current
                // character.
                if (split)
                {
                    startPoint = endPoint.Clone();
                }
            }
            if (wordStart == 0)
            {
                wordStart = firstSpace;
            }
            // The last word reuses the item itself: it is sliced to the remaining characters and
            // repositioned. When lastSpace covers the whole run, the item is dropped and only the
            // pieces split off earlier are returned.
            if (lastSpace < item.Length)
            {
                item.Slice(wordStart, item.Length - wordStart - lastSpace);
                item.StartMatrix = startPoint.Clone();
                item.EndMatrix = endPoint.Clone();
            }
            else
            {
                item = null;
            }
        }
        if (item != null)
        {
            // The kept remainder is passed through PdfUtil.CleanText before it is added. Pieces split
            // off above are not.
            item.Text = PdfUtil.CleanText(item.Text);
            list.Add(item);
        }
        return list;
    }

    #endregion main
}

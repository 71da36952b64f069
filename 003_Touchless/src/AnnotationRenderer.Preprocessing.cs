/*
 * Turns the raw text segments returned by ahaw into the ordered list published as Output. Each
 * segment's per-character advances, widths and text are rebuilt, with space characters inserted
 * where gaps are wide. Object segments (biby) are routed to Finished, and text segments go to
 * agws, where they may be split into words by SplitRun and SplitWords. The text list is then
 * filtered: segments inside region rectangles, near-duplicate copies and segments for which agfj
 * holds against another are removed, and runs are merged with MergeRuns. The result is cached in
 * Previous together with the four flag arguments. A later call with the same flags then returns
 * without recomputing. LayoutWithRules hands the work to LayoutBasic when CompactSpacing is set,
 * and LayoutBasic uses a different space rule and duplicate filter.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

internal partial class AnnotationRenderer : IDisposable
    {
        /// <summary>
        /// Fills Output with agws text segments first and Finished object segments after them, and
        /// stores it in Previous so the next call can reuse it.
        /// </summary>
        protected void LayoutWithRules(bool transform, bool make_one_obj, bool line_fit, bool no_heuristics)
        {
            // With CompactSpacing the whole pass runs in LayoutBasic instead, and the return stops
            // this method from repeating the work.
            if (CompactSpacing)
            {
                LayoutBasic(transform, make_one_obj, line_fit, no_heuristics);
                return;
            }
            // Cache check. When HasPendingText (or NeedsRefresh) is true, both Previous and Cached
            // are emptied. When any of the four flags differ from the cached ones, only Previous
            // is dropped and the flags are updated. Otherwise the existing Output is still valid
            // and nothing is recomputed.
            if (Previous != null)
            {
                if (NeedsRefresh() || HasPendingText())
                {
                    // Previous is the same list object as the last Output, so clearing it also
                    // empties that Output.
                    Previous?.Clear();
                    Previous = null;
                    Cached?.Clear();
                    Cached = null;
                }
                else if (CachedFlagA != transform || CachedFlagB != make_one_obj || CachedFlagC != line_fit || CachedFlagD != no_heuristics)
                {
                    Previous.Clear();
                    Previous = null;
                    CachedFlagA = transform;
                    CachedFlagB = make_one_obj;
                    CachedFlagC = line_fit;
                    CachedFlagD = no_heuristics;
                }
                else
                {
                    return;
                }
            }
            // The raw segments come from ahaw, with a null fourth argument, and are consumed in
            // raw order.
            List<TextSegment> raw = ahaw(transform, make_one_obj, line_fit, null);
            // Lists left from the previous run are emptied and replaced, so this run starts from
            // empty agws and Finished lists.
            if (agws != null)
            {
                agws.Clear();
                agws = null;
            }
            if (Finished != null)
            {
                Finished.Clear();
                Finished = null;
            }
            agws = new List<TextSegment>();
            Finished = new List<TextSegment>();
            // objects and objectIndexes record object segments and their raw index. segmentIndexes
            // holds, for each entry added to agws, the raw index it came from, so split pieces
            // repeat their parent's index. MergeRuns receives all four lists.
            List<TextSegment> objects = new List<TextSegment>();
            List<int> objectIndexes = new List<int>();
            List<int> segmentIndexes = new List<int>();
            TextSegment segment = null;
            for (int i = 0; i < raw.Count; i++)
            {
                // Progress is reported every 200 segments and moves from 20 towards 40 across the
                // loop. For example, i = 500 of 1000 gives 20 + 0.5 × 100 × 0.2 = 30.
                if (i % 200 == 0)
                {
                    SetPosition(20.0 + (float)i / (float)raw.Count * 100f * 0.2);
                }
                segment = raw[i];
                // The arrays are rebuilt only when agbq exists and has as many entries as agbo,
                // since agbq, agbo, agbp and bibn are all read with the same index.
                if (segment != null && segment.agbq != null && segment.agbq.Count == segment.agbo.Count)
                {
                    segment.bicd.agko = CompactSpacing;
                    List<double> advances = new List<double>();
                    List<double> widths = new List<double>();
                    StringBuilder text = new StringBuilder();
                    // scale is the reciprocal of agku[0,0], rounded to 4 decimals. For example,
                    // agku[0,0] = 0.001 gives 1000, which the two sizes below divide by.
                    double scale = Math.Round(1.0 / segment.bicd.agku[0, 0], 4);
                    // fontHeight = agfu × (bidl / scale) × agfr / 100. For example, agfu 12, bidl
                    // 1000, scale 1000 and agfr 100 give 12. spaceWidth uses bidg in place of bidl
                    // and is made non-negative with Math.Abs.
                    double fontHeight = segment.bicb.agfu * (segment.bicd.bidl / scale) * ((double)segment.bicb.agfr / 100.0);
                    double spaceWidth = Math.Abs(segment.bicd.bidg / scale * ((double)segment.bicb.agfr / 100.0) * segment.bicb.agfu);
                    // position starts from bich.afvd(). It is moved with afvf by each nonzero agbq
                    // so the gap test can measure distances with afuw.
                    Matrix2 position = segment.bich.afvd();
                    bool hasSpace = false;
                    // hasSpace chooses the gap test used below. Text that already contains a space
                    // is compared with a word-gap threshold, and text without one is compared with
                    // minWidth.
                    for (int j = 0; j < segment.bibn.Length; j++)
                    {
                        if (segment.bibn[j] == ' ')
                        {
                            hasSpace = true;
                            break;
                        }
                    }
                    // The loop runs to the smaller of bibo and agbo.Count, so k stays within the
                    // agbo, agbp and agbq lists.
                    int count = Math.Min(segment.bibo, segment.agbo.Count);
                    for (int k = 0; k < count; k++)
                    {
                        // The word gap is agfy × agfr / 100 moved along position with afvf and
                        // measured back with afuw. The threshold is about 0.45 of that value.
                        double wordGap = (double)segment.bicb.agfy * ((double)segment.bicb.agfr / 100.0);
                        wordGap = position.afvf(wordGap).afuw(position);
                        double threshold = wordGap * 0.44999998807907104;
                        // A zero or negative threshold becomes MaxValue. The ratio distance /
                        // threshold is then tiny, so text that contains spaces gets no inserted
                        // space from the test below.
                        if (threshold <= 0.0)
                        {
                            threshold = double.MaxValue;
                        }
                        // kerning is agbq[k] for every entry except the last, where it is 0. The
                        // last advance is therefore left as agbo.
                        double kerning = (k < segment.agbo.Count - 1) ? segment.agbq[k] : 0.0;
                        double minWidth = Math.Min(spaceWidth, fontHeight);
                        // A negative agbq moves position forward by -agbq. It counts as a space if
                        // hasSpace is true and the moved distance exceeds 1.5 × threshold, or if
                        // hasSpace is false and -agbq exceeds 0.4 × minWidth. For example, with no
                        // spaces, spaceWidth 3, fontHeight 12 and agbq -2, 2 / 3 ≈ 0.67 > 0.4, so
                        // a space is inserted.
                        if (segment.agbq[k] < 0.0)
                        {
                            Matrix2 next = position.afvf(-segment.agbq[k]);
                            double distance = next.afuw(position);
                            if ((hasSpace && distance / threshold > 1.5) || (!hasSpace && -segment.agbq[k] / minWidth > 0.4))
                            {
                                // The character keeps its plain advance. A synthetic space follows
                                // with advance -agbq and width spaceWidth, and agfx counts each
                                // space added.
                                advances.Add(segment.agbo[k]);
                                widths.Add(segment.agbp[k]);
                                text.Append(segment.bibn[k]);
                                advances.Add(-segment.agbq[k]);
                                widths.Add(spaceWidth);
                                text.Append(' ');
                                segment.bicb.agfx++;
                            }
                            else
                            {
                                // A gap too small for a space is folded into the character's
                                // advance: agbo - agbq widens it by |agbq|. For the last entry
                                // kerning is 0, so the advance stays agbo.
                                advances.Add(segment.agbo[k] - kerning);
                                widths.Add(segment.agbp[k]);
                                text.Append(segment.bibn[k]);
                            }
                            position = next.afvd();
                        }
                        else if (segment.agbq[k] > 0.0)
                        {
                            double relative = segment.agbo[k] * 100.0 / (double)segment.bicb.agfr;
                            position = position.afvf(-segment.agbq[k]);
                            if (relative > 0.0)
                            {
                                advances.Add(segment.agbo[k] - kerning);
                            }
                            else if (relative == 0.0)
                            {
                                advances.Add(1.0 - segment.agbq[k]);
                            }
                            else
                            {
                                advances.Add(segment.agbo[k] - kerning);
                            }
                            widths.Add(segment.agbp[k]);
                            text.Append(segment.bibn[k]);
                        }
                        else
                        {
                            // With agbq zero, kerning is also zero, so the advance is plain agbo.
                            advances.Add(segment.agbo[k] - kerning);
                            widths.Add(segment.agbp[k]);
                            text.Append(segment.bibn[k]);
                        }
                        // This second space rule applies only to non-space characters, and only
                        // when agfp exceeds about 0.3 × fontHeight. If agbo - width - agbq is more
                        // than spaceWidth / 1.1, the last advance is cut to the width and the rest
                        // becomes a space entry. For example, agbo 10, width 4, agbq 0 and
                        // spaceWidth 3 give 6 > 2.73, so the advances end [4, 6].
                        if (segment.bibn[k] != ' ' && segment.bicb.agfp > fontHeight * 0.30000001192092896)
                        {
                            double width = segment.agbp[k];
                            if ((segment.agbo[k] - width) / 1.0 - segment.agbq[k] > spaceWidth / 1.1)
                            {
                                text.Append(' ');
                                // advances[^1] is the entry added last for this character. After
                                // the branch at the negative-gap test that entry is the inserted
                                // space, so the space itself is the one that gets split.
                                double value = advances[advances.Count - 1] - width;
                                advances[advances.Count - 1] = width;
                                advances.Add(value);
                                widths.Add(spaceWidth);
                            }
                        }
                    }
                    // The rebuilt lists and text replace the originals in place on the segment,
                    // and bicg is moved by -agfp with afvf.
                    segment.agbo = advances;
                    segment.agbp = widths;
                    segment.bibn = text.ToString();
                    segment.bicg = segment.bicg.afvf(-segment.bicb.agfp);
                }
                // agbu, agbv and agbw are set from renderer state on every segment, whether or not
                // its arrays were rebuilt.
                segment.agbu = agrp;
                segment.agbv = OffsetY;
                segment.agbw = agrt;
                // biby segments are objects. When bica is not -1 their text becomes Document.bhui
                // + ".object" + bica + "." + the ImageType name of Kind. They go to objects and
                // Finished, not agws, so none of the text filters below touch them.
                if (segment.biby)
                {
                    if (segment.bica != -1)
                    {
                        segment.bibn = Document.bhui + ".object" + segment.bica.ToString() + "." + Enum.GetName(typeof(PdfHelpers.ImageType), Kind);
                    }
                    objects.Add(segment);
                    objectIndexes.Add(i);
                    Finished.Add(segment);
                    segment = null;
                }
                else if (segment.bici && !SkipMarked)
                {
                    agws.Add(segment);
                    segmentIndexes.Add(i);
                    segment = null;
                }
                else if (!agua && line_fit)
                {
                    List<TextSegment> parts = null;
                    List<TextSegment> pieces;
                    if (Offsets.Count > 0 || (Boxes != null && Boxes.Count > 0))
                    {
                        parts = SplitRun(segment);
                    }
                    if (parts == null)
                    {
                        pieces = SplitWords(segment);
                    }
                    else
                    {
                        pieces = new List<TextSegment>();
                        foreach (TextSegment part in parts)
                        {
                            pieces.AddRange(SplitWords(part));
                        }
                    }
                    agws.AddRange(pieces);
                    for (int l = 0; l < pieces.Count; l++)
                    {
                        segmentIndexes.Add(i);
                    }
                }
                else
                {
                    agws.Add(segment);
                    segmentIndexes.Add(i);
                }
            }
            // With aguz, a bitmap is drawn by ahcd(150f), and each text segment takes agbz from
            // one pixel near the top-left of its bounds. For example, Left 100 and Top 50 give x =
            // round(208.33 + 0.5) = 209 and y = round(104.17 + 0.5) + 2 = 107. Points outside the
            // bitmap leave agbz unchanged.
            if (aguz)
            {
                float pixelScale = 2.0833333f;
                using (Bitmap bitmap = ahcd(150f))
                {
                    int width = bitmap.Width;
                    int height = bitmap.Height;
                    using (Rgb24Buffer pixels = new Rgb24Buffer(bitmap))
                    {
                        foreach (TextSegment item in agws)
                        {
                            DoubleRect bounds = GetBounds2(item, false);
                            int x = (int)Math.Round((double)bounds.Left * (double)pixelScale + 0.5, 0);
                            int y = (int)Math.Round((double)bounds.Top * (double)pixelScale + 0.5, 0) + 2;
                            if (x >= 0 && x < width && y >= 0 && y < height)
                            {
                                pixels.LocatePixel(x, y);
                                item.agbz = Color.FromArgb((int)pixels.Red, (int)pixels.Green, (int)pixels.Blue);
                            }
                        }
                    }
                }
            }
            // raw and Annotations are cleared and released once every segment has been sorted into
            // agws, Finished or objects.
            Annotations.Clear();
            raw.Clear();
            raw = null;
            Annotations = null;
            // Coverage filter, switched on here by agty (LayoutBasic uses !no_heuristics instead).
            // The candidate regions come from Annotations2, agxs, Boxes and agxt, in that order.
            if (!agua && agty && (Annotations2 != null || Boxes != null))
            {
                List<RectangleF> rects = new List<RectangleF>();
                List<int> levels = new List<int>();
                List<DoubleRect> regions = new List<DoubleRect>();
                if (Annotations2 != null)
                {
                    regions.AddRange(Annotations2);
                }
                if (agxs != null)
                {
                    regions.AddRange(agxs);
                }
                if (Boxes != null)
                {
                    regions.AddRange(Boxes);
                }
                if (agxt != null)
                {
                    regions.AddRange(agxt);
                }
                for (int m = 0; m < agws.Count; m++)
                {
                    TextSegment item = agws[m];
                    // Both corners of each bounding box go through AdjustForRotation with biew,
                    // and the rectangle is rebuilt from the adjusted corners. levels keeps each
                    // segment's agbb at the same index.
                    RectangleF rect = GetBounds2(item, false).AsRectangleF;
                    double left = (double)rect.X;
                    double top = (double)rect.Y;
                    double right = (double)rect.Right;
                    double bottom = (double)rect.Bottom;
                    AdjustForRotation(biew, item, ref left, ref top);
                    AdjustForRotation(biew, item, ref right, ref bottom);
                    rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                    rects.Add(rect);
                    levels.Add(item.agbb);
                }
                bool[] covered = new bool[agws.Count];
                for (int n = 0; n < rects.Count; n++)
                {
                    RectangleF r = rects[n];
                    for (int index = 0; index < regions.Count; index++)
                    {
                        DoubleRect region = regions[index];
                        RectangleF regionRect = region.AsRectangleF;
                        // A segment is marked when afbd exceeds 95 and afbe exceeds 50 against a
                        // region. The region's Tag must also be null or hold an int at [0] that is
                        // at least the segment's agbb. The first matching region is enough.
                        if (PdfHelpers.afbd(r, regionRect) > 95.0 && PdfHelpers.afbe(r, regionRect) > 50.0 && (region.Tag == null || (int)((object[])region.Tag)[0] >= levels[n]))
                        {
                            covered[n] = true;
                            break;
                        }
                    }
                }
                // Marked entries are removed from the end backwards, so the indices still to be
                // removed keep pointing at the right entries.
                for (int index = covered.Length - 1; index >= 0; index--)
                {
                    if (covered[index])
                    {
                        agws.RemoveAt(index);
                    }
                }
            }
            // Duplicate filter. Segments are ordered by PositionComparer while keeping their agws
            // index. Neighbours with equal text and equal agfu (rounded to 2 places) that lie
            // within a third of that size on both axes are treated as copies. For example, at size
            // 12 both offsets must be under 4.
            if (!agua && !no_heuristics)
            {
                List<KeyValuePair<TextSegment, int>> ordered = new List<KeyValuePair<TextSegment, int>>(agws.Count);
                for (int index = 0; index < agws.Count; index++)
                {
                    ordered.Add(new KeyValuePair<TextSegment, int>(agws[index], index));
                }
                ordered.Sort(PositionComparer.Instance.CompareByPosition);
                List<int> removed = new List<int>();
                for (int index = 0; index < ordered.Count - 1; index++)
                {
                    TextSegment current = ordered[index].Key;
                    TextSegment next = ordered[index + 1].Key;
                    if (current.bibn == next.bibn)
                    {
                        double dx = next.bich.biaz - current.bich.biaz;
                        double dy = next.bich.biba - current.bich.biba;
                        double size = Math.Round(current.bicb.agfu, 2);
                        double nextSize = Math.Round(next.bicb.agfu, 2);
                        if (size == nextSize && Math.Abs(dx) < size / 3.0 && Math.Abs(dy) < size / 3.0)
                        {
                            // If the next copy lies right and not below, the next one is dropped.
                            // If it lies left and not above, the current one is dropped. When dx
                            // is exactly 0, both are kept. The index++ skips the pair, so a
                            // removed entry is not compared again.
                            if (dx > 0.0 && dy <= 0.0)
                            {
                                removed.Add(ordered[index + 1].Value);
                                index++;
                            }
                            else if (dx < 0.0 && dy >= 0.0)
                            {
                                removed.Add(ordered[index].Value);
                                index++;
                            }
                        }
                    }
                }
                // The removed indices refer to agws positions, so they are sorted and deleted from
                // highest to lowest to keep the lower ones valid.
                removed.Sort();
                for (int index = removed.Count - 1; index >= 0; index--)
                {
                    agws.RemoveAt(removed[index]);
                }
            }
            // With TrimLeading or agtr, ApplyLayoutFlags gets both flags for each text segment.
            // Entries of Annotations2 whose Tag holds true at [3] are then dropped.
            if (TrimLeading || agtr)
            {
                for (int index = 0; index < agws.Count; index++)
                {
                    ApplyLayoutFlags(agws[index], TrimLeading, agtr);
                }
                for (int index = Annotations2.Count - 1; index >= 0; index--)
                {
                    object[] tag = Annotations2[index].Tag as object[];
                    if (tag != null && (bool)tag[3])
                    {
                        Annotations2.RemoveAt(index);
                    }
                }
            }
            // The first MergeRuns joins the line_fit pieces using the raw indices recorded for
            // segments and objects.
            if (!agua & line_fit)
            {
                agws = MergeRuns(agws, objects, segmentIndexes, objectIndexes, false);
            }
            // make_one_obj sorts agws by TextSegment's own ordering.
            if (make_one_obj)
            {
                agws.Sort();
            }
            // Containment filter. For each unmarked segment taken as container, every other
            // unmarked segment whose agfj(container) is true is marked. Marked segments are never
            // used as containers, so of two segments that each satisfy agfj against the other, the
            // earlier one survives.
            if (!agua)
            {
                bool[] contained = new bool[agws.Count];
                for (int outer = 0; outer < agws.Count; outer++)
                {
                    if (!contained[outer])
                    {
                        TextSegment container = agws[outer];
                        for (int inner = 0; inner < agws.Count; inner++)
                        {
                            if (outer != inner && !contained[inner] && agws[inner].agfj(container))
                            {
                                contained[inner] = true;
                            }
                        }
                    }
                }
                for (int index = agws.Count - 1; index >= 0; index--)
                {
                    if (contained[index])
                    {
                        agws.RemoveAt(index);
                    }
                }
            }
            // A second MergeRuns runs only when agty is off, after the containment filter has
            // removed segments.
            if (!agua & line_fit && !agty)
            {
                agws = MergeRuns(agws, objects, segmentIndexes, objectIndexes, false);
            }
            // Output lists text first and objects after them. The flags are stored and Previous
            // points at Output, so the next call with the same flags returns at the cache check.
            Output = new List<TextSegment>();
            Output.AddRange(agws);
            Output.AddRange(Finished);
            CachedFlagA = transform;
            CachedFlagB = make_one_obj;
            CachedFlagC = line_fit;
            CachedFlagD = no_heuristics;
            Previous = Output;
        }
        /// <summary>
        /// Follows the same pipeline as LayoutWithRules with four differences. The space rule is
        /// measured in units beyond agfp. There is no pixel sampling. The coverage filter is gated
        /// by no_heuristics. The duplicate filter compares adjacent entries in agws order with a
        /// tolerance of half the font size.
        /// </summary>
        protected void LayoutBasic(bool transform, bool make_one_obj, bool line_fit, bool no_heuristics)
        {
            // Same cache check as LayoutWithRules. An unchanged flag set with no pending text
            // returns the existing Output.
            if (Previous != null)
            {
                if (NeedsRefresh() || HasPendingText())
                {
                    Previous?.Clear();
                    Previous = null;
                    Cached?.Clear();
                    Cached = null;
                }
                else if (CachedFlagA != transform || CachedFlagB != make_one_obj || CachedFlagC != line_fit || CachedFlagD != no_heuristics)
                {
                    Previous.Clear();
                    Previous = null;
                    CachedFlagA = transform;
                    CachedFlagB = make_one_obj;
                    CachedFlagC = line_fit;
                    CachedFlagD = no_heuristics;
                }
                else
                {
                    return;
                }
            }
            List<TextSegment> raw = ahaw(transform, make_one_obj, line_fit, null);
            if (agws != null)
            {
                agws.Clear();
                agws = null;
            }
            if (Finished != null)
            {
                Finished.Clear();
                Finished = null;
            }
            agws = new List<TextSegment>();
            Finished = new List<TextSegment>();
            List<TextSegment> objects = new List<TextSegment>();
            List<int> objectIndexes = new List<int>();
            List<int> segmentIndexes = new List<int>();
            TextSegment segment = null;
            for (int i = 0; i < raw.Count; i++)
            {
                if (i % 200 == 0)
                {
                    SetPosition(20.0 + (float)i / (float)raw.Count * 100f * 0.2);
                }
                segment = raw[i];
                segment.bicd.agko = CompactSpacing;
                if (segment != null && segment.agbq != null && segment.agbq.Count == segment.agbo.Count)
                {
                    segment.bicd.agko = CompactSpacing;
                    List<double> advances = new List<double>();
                    List<double> widths = new List<double>();
                    StringBuilder text = new StringBuilder();
                    double scale = Math.Round(1.0 / segment.bicd.agku[0, 0], 4);
                    double fontHeight = segment.bicb.agfu * (segment.bicd.bidl / scale) * ((double)segment.bicb.agfr / 100.0);
                    double spaceWidth = Math.Abs(segment.bicd.bidg / scale * ((double)segment.bicb.agfr / 100.0) * segment.bicb.agfu);
                    // unit is the step in which gaps are counted as spaces. It is spaceWidth,
                    // unless spaceWidth is at least fontHeight, in which case it is fontHeight
                    // when fontHeight / spaceWidth < 0.5 and half of fontHeight otherwise. For
                    // example, spaceWidth 10 with fontHeight 4 gives 4, and with fontHeight 8 it
                    // also gives 4.
                    double ratio = 0.6;
                    double unit = spaceWidth;
                    if (spaceWidth >= fontHeight)
                    {
                        unit = fontHeight / spaceWidth < 0.5 ? fontHeight : fontHeight * 0.5;
                    }
                    // This loop covers all of agbo, not capped by bibo, and has no special case
                    // for the last entry.
                    for (int j = 0; j < segment.agbo.Count; j++)
                    {
                        // gap is the part of -agbq beyond |agfp|. For example, agbq -9, agfp 1 and
                        // unit 3 give gap 8, and 8 / 3 ≈ 2.67 > 0.6, so spaces are inserted.
                        double gap = -segment.agbq[j] - Math.Abs(segment.bicb.agfp);
                        if (segment.agbq[j] < 0.0)
                        {
                            if (segment.bibn[j] != ' ' && gap > 0.0 && gap / unit > ratio)
                            {
                                advances.Add(segment.agbo[j]);
                                widths.Add(segment.agbp[j]);
                                text.Append(segment.bibn[j]);
                                // The number of spaces is gap / unit truncated, and at least 1. A
                                // ratio of 0.8 passes the 0.6 test but truncates to 0, so it is
                                // raised to 1. The example above inserts 2 spaces, each with
                                // advance and width spaceWidth.
                                int spaces = (int)(gap / unit);
                                if (spaces == 0)
                                {
                                    spaces = 1;
                                }
                                for (int k = 0; k < spaces; k++)
                                {
                                    advances.Add(spaceWidth);
                                    widths.Add(spaceWidth);
                                    text.Append(' ');
                                    segment.bicb.agfx += 1;
                                }
                            }
                            else
                            {
                                // A gap too small for spaces is folded into the advance as agbo -
                                // agbq.
                                advances.Add(segment.agbo[j] - segment.agbq[j]);
                                widths.Add(segment.agbp[j]);
                                text.Append(segment.bibn[j]);
                            }
                        }
                        else
                        {
                            // For a non-negative agbq the advance is likewise agbo - agbq, which
                            // shortens it.
                            advances.Add(segment.agbo[j] - segment.agbq[j]);
                            widths.Add(segment.agbp[j]);
                            text.Append(segment.bibn[j]);
                            if (segment.bibn[j] != ' ' && gap > 0.0 && gap / unit > ratio)
                            {
                                advances.Add(spaceWidth);
                                widths.Add(spaceWidth);
                                text.Append(' ');
                                segment.bicb.agfx += 1;
                            }
                        }
                        // Same trailing-gap split as in LayoutWithRules: an advance that runs far
                        // past the glyph width is cut at the width, and a space entry is added for
                        // the rest.
                        if (segment.bibn[j] != ' ' && segment.bicb.agfp > fontHeight * 0.30000001192092896)
                        {
                            double width = segment.agbp[j];
                            if ((segment.agbo[j] - width) / 1.0 - segment.agbq[j] > spaceWidth / 1.1)
                            {
                                text.Append(' ');
                                double value = advances[advances.Count - 1] - width;
                                advances[advances.Count - 1] = width;
                                advances.Add(value);
                                widths.Add(spaceWidth);
                            }
                        }
                    }
                    segment.agbo = advances;
                    segment.agbp = widths;
                    segment.bibn = text.ToString();
                    segment.bicg = segment.bicg.afvf(-segment.bicb.agfp);
                }
                // The renderer state is stamped on every segment, and objects are named and routed
                // exactly as in LayoutWithRules.
                segment.agbu = agrp;
                segment.agbv = OffsetY;
                segment.agbw = agrt;
                if (segment.biby)
                {
                    if (segment.bica != -1)
                    {
                        segment.bibn = Document.bhui + ".object" + segment.bica.ToString() + "." + Enum.GetName(typeof(PdfHelpers.ImageType), Kind);
                    }
                    objects.Add(segment);
                    objectIndexes.Add(i);
                    Finished.Add(segment);
                    segment = null;
                }
                else if (segment.bici && !SkipMarked)
                {
                    agws.Add(segment);
                    segmentIndexes.Add(i);
                    segment = null;
                }
                else if (!agua && line_fit)
                {
                    List<TextSegment> parts = null;
                    List<TextSegment> pieces;
                    if (Offsets.Count > 0 || (Boxes != null && Boxes.Count > 0))
                    {
                        parts = SplitRun(segment);
                    }
                    if (parts == null)
                    {
                        pieces = SplitWords(segment);
                    }
                    else
                    {
                        pieces = new List<TextSegment>();
                        foreach (TextSegment part in parts)
                        {
                            pieces.AddRange(SplitWords(part));
                        }
                    }
                    agws.AddRange(pieces);
                    for (int j = 0; j < pieces.Count; j++)
                    {
                        segmentIndexes.Add(i);
                    }
                }
                else
                {
                    agws.Add(segment);
                    segmentIndexes.Add(i);
                }
            }
            Annotations.Clear();
            raw.Clear();
            raw = null;
            Annotations = null;
            // Coverage filter as in LayoutWithRules, but it runs unless no_heuristics is set,
            // without needing agty.
            if (!agua && !no_heuristics && (Annotations2 != null || Boxes != null))
            {
                List<RectangleF> rects = new List<RectangleF>();
                List<int> levels = new List<int>();
                List<DoubleRect> regions = new List<DoubleRect>();
                if (Annotations2 != null)
                {
                    regions.AddRange(Annotations2);
                }
                if (agxs != null)
                {
                    regions.AddRange(agxs);
                }
                if (Boxes != null)
                {
                    regions.AddRange(Boxes);
                }
                if (agxt != null)
                {
                    regions.AddRange(agxt);
                }
                for (int i = 0; i < agws.Count; i++)
                {
                    TextSegment item = agws[i];
                    RectangleF rect = GetBounds2(item, false).AsRectangleF;
                    double left = (double)rect.X;
                    double top = (double)rect.Y;
                    double right = (double)rect.Right;
                    double bottom = (double)rect.Bottom;
                    AdjustForRotation(biew, item, ref left, ref top);
                    AdjustForRotation(biew, item, ref right, ref bottom);
                    rect = new RectangleF((float)left, (float)top, (float)(right - left), (float)(bottom - top));
                    rects.Add(rect);
                    levels.Add(item.agbb);
                }
                bool[] covered = new bool[agws.Count];
                for (int j = 0; j < rects.Count; j++)
                {
                    RectangleF r = rects[j];
                    for (int index = 0; index < regions.Count; index++)
                    {
                        DoubleRect region = regions[index];
                        RectangleF regionRect = region.AsRectangleF;
                        if (PdfHelpers.afbd(r, regionRect) > 95.0 && PdfHelpers.afbe(r, regionRect) > 50.0 && (region.Tag == null || (int)((object[])region.Tag)[0] >= levels[j]))
                        {
                            covered[j] = true;
                            break;
                        }
                    }
                }
                for (int index = covered.Length - 1; index >= 0; index--)
                {
                    if (covered[index])
                    {
                        agws.RemoveAt(index);
                    }
                }
            }
            if (!agua && !no_heuristics)
            {
                // Duplicate check on neighbours in current agws order, skipping entries marked
                // biby or bibz. Two segments count as copies with equal text, equal rounded agfu
                // and offsets under half that size. For example, size 12 allows offsets under 6.
                // dy must be strictly negative or positive for either one to be removed.
                for (int i = 0; i < agws.Count - 1; i++)
                {
                    if (!agws[i].biby && !agws[i].bibz && !agws[i + 1].biby && !agws[i + 1].bibz && agws[i].bibn == agws[i + 1].bibn)
                    {
                        double dx = agws[i + 1].bich.biaz - agws[i].bich.biaz;
                        double dy = agws[i + 1].bich.biba - agws[i].bich.biba;
                        double size = Math.Round(agws[i].bicb.agfu, 2);
                        double nextSize = Math.Round(agws[i + 1].bicb.agfu, 2);
                        if (size == nextSize && Math.Abs(dx) < size / 2.0 && Math.Abs(dy) < size / 2.0)
                        {
                            if (dx > 0.0 && dy < 0.0)
                            {
                                agws.RemoveAt(i + 1);
                            }
                            else if (dx < 0.0 && dy > 0.0)
                            {
                                agws.RemoveAt(i);
                            }
                        }
                    }
                }
            }
            // The MergeRuns, sorting and containment steps match the ones in LayoutWithRules.
            if (!agua & line_fit)
            {
                agws = MergeRuns(agws, objects, segmentIndexes, objectIndexes, false);
            }
            if (make_one_obj)
            {
                agws.Sort();
            }
            if (!agua)
            {
                bool[] contained = new bool[agws.Count];
                for (int i = 0; i < agws.Count; i++)
                {
                    if (!contained[i])
                    {
                        TextSegment container = agws[i];
                        for (int k = 0; k < agws.Count; k++)
                        {
                            if (i != k && !contained[k] && agws[k].agfj(container))
                            {
                                contained[k] = true;
                            }
                        }
                    }
                }
                for (int i = agws.Count - 1; i >= 0; i--)
                {
                    if (contained[i])
                    {
                        agws.RemoveAt(i);
                    }
                }
            }
            if (!agua & line_fit && !agty)
            {
                agws = MergeRuns(agws, objects, segmentIndexes, objectIndexes, false);
            }
            Output = new List<TextSegment>();
            Output.AddRange(agws);
            Output.AddRange(Finished);
            CachedFlagA = transform;
            CachedFlagB = make_one_obj;
            CachedFlagC = line_fit;
            CachedFlagD = no_heuristics;
            Previous = Output;
        }
        /// <summary>
        /// Returns false, so the cache in both layout methods is cleared on HasPendingText alone.
        /// </summary>
        private bool NeedsRefresh()
        {
            return false;
        }
        private bool CanSkipPass()
        {
            return false;
        }
        /// <summary>
        /// True for Image documents. For other kinds, RefreshContent runs first, and the result is
        /// true only when agrm is set and agrl is positive.
        /// </summary>
        internal bool IsLimited
        {
            get
            {
                DocumentKind kind = Document.aeis;
                if (kind != DocumentKind.Image)
                {
                    RefreshContent();
                    if (agrm)
                    {
                        return agrl > 0;
                    }
                }
                else
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Cuts a segment into word pieces at spaces wider than a limit, or at strongly negative
        /// advances. The pieces come first and the shortened original is last. A segment with no
        /// space, or with bibo of 1 or less, is returned alone with its text passed through afec.
        /// </summary>
        private List<TextSegment> SplitWords(TextSegment ori_a)
        {
            List<TextSegment> list = new List<TextSegment>();
            string text = ori_a.bibn;
            char c = ' ';
            if (text.IndexOf(c.ToString(), StringComparison.Ordinal) > -1 && ori_a.bibo > 1)
            {
                // spaceLimit scales agef() by agut. Spaces are compared with it using a tolerance
                // of 1% of agrp.
                double spaceLimit = ori_a.agef() * agut;
                Matrix2 start = ori_a.bich.afvd();
                // agek and agej give counts of characters kept out of the scan at the start and
                // end. With leading characters present, start is moved past them by agdz().
                int leading = ori_a.agek();
                int trailing = ori_a.agej();
                if (leading > 0)
                {
                    start = start.afvf(ori_a.agdz());
                }
                Matrix2 current = start.afvd();
                // For horizontal_bottom fields, current takes its biba from bicg rather than from
                // bich.
                if (ori_a.agal == FieldType.horizontal_bottom)
                {
                    current.biba = ori_a.bicg.biba;
                }
                // gap and spaces describe the run of spaces just before k. Together with wordStart
                // they mark where the current piece begins and how much trailing space to trim
                // from it.
                double gap = 0.0;
                int spaces = 0;
                int end = ori_a.bibo - trailing;
                int wordStart = leading;
                for (int k = leading; k < end; k++)
                {
                    bool split = false;
                    if (ori_a.bibn[k] == ' ')
                    {
                        // The space, plus any gap already built up, must be larger than the limit
                        // within a tolerance of 1% of agrp. The next character must not also be a
                        // space, so a run of spaces splits only at its last one.
                        // A word that matches is not split off (unless KeepShortWords): its space
                        // is passed as a narrow one, so the word joins the next and the pen still moves.
                        if (PdfHelpers.afae(ori_a.agbo[k] + gap, spaceLimit, agrp * 0.01) == CompareResult.Greater && k < end - 1 && ori_a.bibn[k + 1] != ' '
                            && !(k > wordStart && MatchesBoldFont(ori_a.bibn.Substring(wordStart, k - wordStart - spaces).Trim()) && !KeepShortWords))
                        {
                            // For example, in "ab  c" the space at index 2 does not split, because
                            // a space follows it; it leaves spaces 1 and gap agbo[2]. At index 3
                            // the piece covers 0..2 minus one space, giving "ab", and its end is
                            // current pulled back by gap. The k > wordStart check stops an empty
                            // piece when the spaces open the scan.
                            if (k > wordStart)
                            {
                                int length = k - wordStart;
                                TextSegment piece = ori_a.agct();
                                piece.agcl(wordStart, length - spaces);
                                piece.bich = start.afvd();
                                piece.bicg = current.afvd();
                                if (spaces > 0)
                                {
                                    piece.bicg = piece.bicg.afvf(-gap);
                                }
                                list.Add(piece);
                                split = true;
                                gap = 0.0;
                                spaces = 0;
                            }
                            // wordStart moves past the space even when no piece is cut. The
                            // spaces++ below then counts this space as leading the next word.
                            wordStart = k + 1;
                        }
                        spaces++;
                        gap += ori_a.agbo[k];
                    }
                    else if (ori_a.agbo[k] < -50.0 * (double)Math.Abs(ori_a.agef())
                        && !(k > wordStart && MatchesBoldFont(ori_a.bibn.Substring(wordStart, k + 1 - wordStart - spaces).Trim()) && !KeepShortWords))
                    {
                        if (k > wordStart)
                        {
                            int length = k + 1 - wordStart;
                            TextSegment piece = ori_a.agct();
                            piece.agcl(wordStart, length - spaces);
                            piece.bich = start.afvd();
                            piece.bicg = current.afvd();
                            if (spaces > 0)
                            {
                                piece.bicg = piece.bicg.afvf(-gap);
                            }
                            list.Add(piece);
                            split = true;
                            gap = 0.0;
                            spaces = 0;
                        }
                        wordStart = k + 1;
                    }
                    else
                    {
                        // Any other character ends the run of spaces, so only spaces directly
                        // before a break are trimmed.
                        spaces = 0;
                        gap = 0.0;
                    }
                    // Pen movement. With CompactSpacing it moves by |agbo - agbq| when agbq has an
                    // entry. Otherwise a strongly negative advance moves it back by its signed
                    // value, and every other advance moves it forward by its absolute value.
                    if (CompactSpacing)
                    {
                        if (ori_a.agbq != null && k < ori_a.agbq.Count)
                        {
                            current = current.afvf(Math.Abs(ori_a.agbo[k] - ori_a.agbq[k]));
                        }
                        else
                        {
                            current = current.afvf(Math.Abs(ori_a.agbo[k]));
                        }
                    }
                    else if (ori_a.agbo[k] < -50.0 * (double)Math.Abs(ori_a.agef()))
                    {
                        current = current.afvf(ori_a.agbo[k]);
                    }
                    else
                    {
                        current = current.afvf(Math.Abs(ori_a.agbo[k]));
                    }
                    // After a cut the next piece starts where the pen stands, which is after
                    // character k.
                    if (split)
                    {
                        start = current.afvd();
                    }
                }
                if (wordStart == 0)
                {
                    wordStart = leading;
                }
                // The original segment becomes the last word, from wordStart to bibo - trailing,
                // with the final start and pen position. If trailing is at least bibo, nothing is
                // left and the segment is not returned.
                if (trailing < ori_a.bibo)
                {
                    ori_a.agcl(wordStart, ori_a.bibo - wordStart - trailing);
                    ori_a.bich = start.afvd();
                    ori_a.bicg = current.afvd();
                }
                else
                {
                    ori_a = null;
                }
            }
            if (ori_a != null)
            {
                // Only the segment returned last, or the unsplit segment, has its text passed
                // through afec; the pieces cut earlier keep their text.
                ori_a.bibn = PdfHelpers.afec(ori_a.bibn);
                list.Add(ori_a);
            }
            return list;
        }
    }

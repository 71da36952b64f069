/*
 * Searches the page's extracted text and turns each hit into positioned match parts. AppendWord
 * adds a word to outputBuilder and records a TextSpan in lineBreaks, so an offset in the flat text
 * can be traced back to a Cached segment and a character inside it. FindWithOptions resets the
 * search state, rebuilds the segments and the flat text (kept in agyn) when needed, and then calls
 * BuildResult. BuildResult resumes from matchEnd, so calling it again steps to the next hit.
 * MatchResult gathers one MatchPart per segment the hit covers; PageLayout, ScanState and the
 * comparer types hold row geometry and sort state.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Drawing;

partial class AnnotationRenderer : IDisposable
{
    /// <summary>
    /// The callee gets a progress value and can write cancel through the ref parameter, so the
    /// caller reads its decision after the call returns.
    /// </summary>
    public delegate void CancelCallback(double progress, ref bool cancel);

    /// <summary>
    /// A plain value holder for an element's type, name, category, label and bounds; every getter
    /// carries the Tag attribute.
    /// </summary>
    internal struct ElementInfo
    {
        private string type;
        private string name;
        private string category;
        private string label;
        private RectangleF bounds;

        public string Type
        {
            [Tag]
            get
            {
                return type;
            }

            set
            {
                type = value;
            }
        }

        public string Name
        {
            [Tag]
            get
            {
                return name;
            }

            set
            {
                name = value;
            }
        }

        public string Category
        {
            [Tag]
            get
            {
                return category;
            }

            set
            {
                category = value;
            }
        }

        public string Label
        {
            [Tag]
            get
            {
                return label;
            }

            set
            {
                label = value;
            }
        }

        public RectangleF Bounds
        {
            [Tag]
            get
            {
                return bounds;
            }

            set
            {
                bounds = value;
            }
        }
    }

    /// <summary>
    /// Adds a word to outputBuilder and records where it landed. On a new line, a buffer ending in
    /// a delimiter may be cut back so no separator follows it. Otherwise a space is added for a
    /// same-line gap and a newline for a new line. Example: buffer "ab", sameLine true, gap 2, afbw
    /// false gives "ab ", TextStart 3, then "ab word".
    /// </summary>
    private void AppendWord(string word, int segmentIndex, int workStart, int gap, bool sameLine)
    {
        var span = new TextSpan();
        span.SegmentLength = word.Length;
        bool trimmed = false;
        // Runs only when a new line starts, so trailing text is trimmed at line ends only; trimmed
        // then suppresses the separator below.
        if (!sameLine && outputBuilder.Length > 0)
        {
            int breakAt = PdfHelpers.afei(outputBuilder);
            if (breakAt > -1 && outputBuilder.Length > 2 && PdfHelpers.afek(outputBuilder[breakAt - 1], Delimiters))
            {
                outputBuilder.Length = breakAt;
                trimmed = true;
            }
        }
        // && binds tighter than ||, so this reads (gap > 0 and afbw false) or a new line; an empty
        // buffer never gets a leading separator.
        if (outputBuilder.Length > 0 && !trimmed && (gap > 0 && !PdfHelpers.afbw(outputBuilder, ' ') || !sameLine))
        {
            outputBuilder.Append(sameLine ? ' ' : '\n');
        }
        // Taken after the separator is appended, so TextStart points at the word's first character
        // in the flat text and not at the space or newline.
        span.TextStart = outputBuilder.Length;
        span.WorkStart = workStart;
        span.SegmentIndex = segmentIndex;
        outputBuilder.Append(word);
        // Spans are appended in buffer order, so lineBreaks stays sorted by TextStart; the span
        // lookups in BuildResult depend on that order.
        lineBreaks.Add(span);
    }

    /// <summary>
    /// SkipSpaces is inverted into keepSpaces, and ForceRefresh is passed through as the refresh
    /// flag.
    /// </summary>
    public MatchResult Find(string text, bool precise, bool regex)
    {
        return FindWithOptions(text, precise, regex, !this.SkipSpaces, this.ForceRefresh);
    }

    /// <summary>
    /// Resetting matchEnd to 0 restarts the scan at the beginning of the text. Clearing matchRegex
    /// makes BuildResult compile the new pattern, not reuse the last one.
    /// </summary>
    public MatchResult FindWithOptions(string text, bool precise, bool regex, bool keepSpaces, bool refresh)
    {
        this.searchText = text;
        this.matchEnd = 0;
        this.useRegex = regex;
        this.matchRegex = null;
        // The segments and flat text are rebuilt when there is no buffer yet, the buffer is empty,
        // HasPendingText is true, or CanSkipPass returns true. Otherwise the existing agyn text
        // and spans are searched again.
        if (this.outputBuilder == null || this.outputBuilder.Length == 0 || HasPendingText() || CanSkipPass() == true)
        {
            ResetBuffers();
            this.agym = true;
            this.RebuildSegments(keepSpaces, refresh);
            // BuildResult searches this string snapshot, not outputBuilder itself.
            this.agyn = this.outputBuilder.ToString();
        }
        return BuildResult(precise);
    }

    /// <summary>
    /// Returns one MatchResult holding a part for each word from ahaw whose glyph path falls inside
    /// the clip area. The parts carry no text and a zero box. They keep the word's agfa value, its
    /// bibl positions, biaz as rotation, and the page index.
    /// </summary>
    public MatchResult GetVisibleMatches()
    {
        List<cko> words = ahaw(false, false, false, null);
        MatchResult result = new MatchResult();
        for (int i = 0; i < words.Count; i++)
        {
            cko word = words[i];
            // Words are considered only when both biby and bibz are true.
            if (!word.biby || !word.bibz)
            {
                continue;
            }
            bool visible = false;
            GlyphPath path = PathBuilder.aghd(ref word, aguk, agum, agul, agun, 1, 1, biev, biew, biem);
            // One path point strictly inside the x range (agug, agui) and the y range (biev -
            // ClipBottom, biev - ClipTop) is enough to count the word as visible.
            for (int p = 0; p < path.agha.PointCount; p++)
            {
                if (path.agha.PathPoints[p].X > agug && path.agha.PathPoints[p].Y > biev - ClipBottom && path.agha.PathPoints[p].X < agui && path.agha.PathPoints[p].Y < biev - ClipTop)
                {
                    visible = true;
                    break;
                }
            }
            if (visible)
            {
                result.AddPart("", 0d, 0d, 0d, 0d, 0d, false, false, 0, false, false, "", 0, word.agfa(), word.bibl, "", word.bich.biaz, this.PageIndex);
            }
        }
        return result;
    }

    private bool HasPendingText()
    {
        return false;
    }

    /// <summary>
    /// Finds the next hit at or after matchEnd and maps it onto segments. Returns null when the
    /// search text is empty, the scan has reached the end of agyn, or no hit remains. The agyd
    /// branch uses TextSearch.aeuj, otherwise a regex or a plain substring search runs. The attempt
    /// counter caps the number of retries when hits are skipped.
    /// </summary>
    public MatchResult BuildResult(bool precise)
    {
        if (searchText.Length == 0)
        {
            return null;
        }
        for (int attempt = 0; attempt < 9999999; attempt++)
        {
            int start = matchEnd;
            if (matchEnd >= agyn.Length)
            {
                return null;
            }
            int found = -1;
            int length = 0;
            if (agyd)
            {
                found = TextSearch.aeuj(agyn, searchText, agye, CaseSensitive, start);
                length = searchText.Length;
            }
            else if (useRegex)
            {
                if (matchRegex == null)
                {
                    matchRegex = new Regex(searchText, RegexOptions);
                }
                var match = matchRegex.Match(agyn, start);
                if (match.Success)
                {
                    // An empty regex match would never move matchEnd forward, so the scan steps
                    // one character past it and tries again. Example: pattern "x*" on "abc"
                    // matches empty at 0, so the next attempt starts at 1.
                    if (match.Length == 0)
                    {
                        matchEnd = match.Index + 1;
                        continue;
                    }
                    found = match.Index;
                    length = match.Length;
                }
            }
            else
            {
                length = searchText.Length;
                if (CaseSensitive)
                {
                    found = agyn.IndexOf(searchText, start);
                }
                else
                {
                    // For a case-insensitive search, both strings are lowercased and the index
                    // found is used as an offset into agyn.
                    found = agyn.ToLower().IndexOf(searchText.ToLower(), start);
                }
                // wordStart and wordEnd come from the Delimiters-based helpers around the hit. If
                // either differs from the hit's edges, WholeWord skips this hit and retries after
                // it, and any other non-Anywhere mode widens the hit to those edges. Example:
                // found 4, length 3, wordStart 4, wordEnd 8 gives a skip with matchEnd 7, or else
                // found 4 and length 4.
                if (found != -1 && MatchMode != MatchMode.Anywhere)
                {
                    int wordStart = PdfHelpers.afdv(agyn, found, Delimiters);
                    int wordEnd = PdfHelpers.afdw(agyn, found + length, Delimiters);
                    if (wordStart != found || wordEnd != found + length)
                    {
                        if (MatchMode == MatchMode.WholeWord)
                        {
                            matchEnd = found + length;
                            continue; // next occurrence
                        }
                        found = wordStart;
                        length = wordEnd - wordStart;
                    }
                }
            }

            if (found == -1)
            {
                return null;
            }
            // Stored so the next BuildResult call resumes right after this hit.
            matchEnd = found + length;

            // firstSpan becomes the last span whose TextStart is at or before the hit. If no span
            // starts after the hit, it is the final span. Example: TextStarts 0, 6, 12 and found 8
            // stop at k = 2, so firstSpan is 1.
            int firstSpan = -1;
            for (int k = 0; k < lineBreaks.Count; k++)
            {
                if (lineBreaks[k].TextStart > found)
                {
                    firstSpan = k - 1;
                    break;
                }
            }
            if (firstSpan == -1)
            {
                firstSpan = lineBreaks.Count - 1;
            }
            // lastSpan is the last span that starts before matchEnd. Example: with TextStarts 0,
            // 6, 12 and matchEnd 14, no span starts at or after 14, so lastSpan is 2.
            int lastSpan = -1;
            for (int k = firstSpan + 1; k < lineBreaks.Count; k++)
            {
                if (lineBreaks[k].TextStart >= matchEnd)
                {
                    lastSpan = k - 1;
                    break;
                }
            }
            if (lastSpan == -1)
            {
                lastSpan = lineBreaks.Count - 1;
            }

            agyl.Length = 0;

            var result = new MatchResult();
            result.Delimiters = Delimiters;
            result.Escape = EscapeOutput;

            cko previous = null;

            for (int k = firstSpan; k <= lastSpan; k++)
            {
                StringBuilder text = new StringBuilder();
                TextSpan span = lineBreaks[k];
                int from = span.WorkStart;
                int skipped = Math.Max(0, found - span.TextStart); // part of the span before the match
                from += skipped;
                // count is the number of this span's characters that fall inside the hit, capped
                // at the span length. Example: span TextStart 6, WorkStart 0, length 5, found 8,
                // matchEnd 14 gives skipped 2, from 2, count min(3, 6) = 3. The next span,
                // starting at 12, gets count 2.
                int count = Math.Min(span.SegmentLength - skipped, Math.Max(0, matchEnd - span.TextStart - skipped));
                if (count != 0)
                {
                    cko segment = null;
                    // SegmentIndex was recorded against Cached, so Cached must come from the same
                    // rebuild as lineBreaks.
                    segment = Cached[span.SegmentIndex];
                    // bounds covers only the matched characters; segmentBounds covers all bibo
                    // characters of the segment.
                    DoubleRect bounds = ComputeBounds(segment, precise, from, count);
                    DoubleRect segmentBounds = ComputeBounds(segment, precise, 0, segment.bibo);

                    // Every GridPosition in the segment's bibl list gets the whole-segment box as
                    // its Tile. These objects are changed in place, so anything else holding them
                    // sees the new Tile.
                    foreach (GridPosition position in segment.bibl)
                    {
                        position.Tile = segmentBounds;
                    }

                    for (int c = from; c < from + count; c++)
                    {
                        if (Math.Abs(segment.agbo[c]) + segment.bibr != double.MinValue)
                        {
                            text.Append(segment.bibn[c]);
                        }
                    }

                    OffsetBounds(bounds, precise);
                    // previous is null for the first part. afbv is evaluated only when
                    // SegmentsConnect is true, because && short-circuits, so previous.bibn is read
                    // only then.
                    bool newLine = !segment.agdb(previous);
                    int spaceCount = segment.agfc(previous, agut);
                    bool curbreak = SegmentsConnect(segment, previous) && !PdfHelpers.afbv(previous.bibn, '.', true);
                    string aligned = "";
                    string matchedText = text.ToString();
                    // When the hit covers part of the segment text, aligned is the segment text
                    // with the matched characters replaced by spaces of about the same width. Each
                    // width sums agbo and agbq per character, and each space is sized by the
                    // segment's first blank or else bicd.bidg / 100. Example: width 12 and blank 4
                    // give 3 spaces.
                    if (matchedText.Length < segment.bibn.Length)
                    {
                        int pos = from;
                        double alignwidth = 0;
                        for (int iii = 0; iii < matchedText.Length; iii++)
                        {
                            alignwidth += segment.agbo[pos + iii] + segment.agbq[pos + iii];
                        }
                        int tab2 = segment.bibn.IndexOf(" ");
                        double blankwidth = segment.bicd.bidg / 100d;
                        if (tab2 != -1 && segment.agbo[tab2] > 0)
                        {
                            blankwidth = segment.agbo[tab2];
                        }
                        // tab string
                        int tabnr = (int)Math.Round(alignwidth / blankwidth);
                        // PadRight pads to a total width, so a tabnr of 0 or 1 still yields one
                        // space and 3 yields three.
                        string tabstring = " ".PadRight(tabnr);
                        aligned = segment.bibn.Remove(pos, matchedText.Length).Insert(pos, tabstring);
                    }

                    double top = bounds.Top;
                    double bottom = bounds.Bottom;
                    // With ClipBounds set, vertical edges move up by biev minus the clip height
                    // |ClipBounds[3] - ClipBounds[1]|, and horizontal edges move left by
                    // ClipBounds[0] when it is positive. Example: biev 800 and clip height 600
                    // subtract 200 from top and bottom.
                    if (ClipBounds != null)
                    {
                        top = bounds.Top - (biev - Math.Abs(ClipBounds[3] - ClipBounds[1]));
                        bottom = bounds.Bottom - (biev - Math.Abs(ClipBounds[3] - ClipBounds[1]));
                    }
                    result.AddPart(text.ToString(), bounds.Left - (ClipBounds != null && ClipBounds[0] > 0 ? ClipBounds[0] : 0), top, bounds.Right - (ClipBounds != null && ClipBounds[0] > 0 ? ClipBounds[0] : 0), bottom, segment.bich.bibe, newLine, curbreak, spaceCount, segment.bicd.bidh, segment.bicd.bidi, ResolveFontName(segment.bicd), (int)ahdu(segment), segment.agfa(), segment.bibl, aligned, segment.bich.biaz,
                                            this.PageIndex);
                    // previous only advances on spans that contributed characters, so newLine and
                    // spacing compare against the last segment actually added.
                    previous = segment;
                }
            }
            return result;
        }
        return null;
    }

    /// <summary>
    /// Passes AllowPartialWords, agux and aguy through to agdc.
    /// </summary>
    protected bool SegmentsConnect(cko a, cko b)
    {
        return a.agdc(b, this.AllowPartialWords, this.agux, this.aguy);
    }

    /// <summary>
    /// Runs the layout first, because the segments are copied from Previous afterwards. Each
    /// segment is copied with agct into a fresh Cached list, which ahdr then processes. The old
    /// list is cleared before it is replaced.
    /// </summary>
    internal void RebuildSegments(bool keepSpaces, bool refresh)
    {
        LayoutWithRules(ague, !keepSpaces, true, refresh);
        if (Cached != null)
        {
            Cached.Clear();
            Cached = null;
        }
        Cached = new List<cko>();
        foreach (var segment in Previous)
        {
            Cached.Add(segment.agct());
        }
        ahdr(Cached, true);
    }

    /// <summary>
    /// Reuses existing builders and lists by truncating or clearing them, and allocates them only
    /// on the first use.
    /// </summary>
    private void ResetBuffers()
    {
        if (outputBuilder == null)
        {
            outputBuilder = new StringBuilder();
        }
        else
        {
            outputBuilder.Length = 0;
        }
        if (lineBreaks == null)
        {
            lineBreaks = new List<TextSpan>();
        }
        else
        {
            lineBreaks.Clear();
        }
        if (agyl == null)
        {
            agyl = new StringBuilder();
        }
        else
        {
            agyl.Length = 0;
        }
    }

    /// <summary>
    /// Reorders an [x1, y1, x2, y2] array in place so that x ascends and y descends. Example: [10,
    /// 5, 2, 9] becomes [2, 9, 10, 5]. A single swap settles each pair, so each loop runs at most
    /// once.
    /// </summary>
    private double[] FlipBoundsUp(double[] rect)
    {
        while (rect[0] > rect[2])
        {
            double temp = rect[0];
            rect[0] = rect[2];
            rect[2] = temp;
        }
        while (rect[1] < rect[3])
        {
            double temp = rect[1];
            rect[1] = rect[3];
            rect[3] = temp;
        }
        return rect;
    }

    /// <summary>
    /// Same as FlipBoundsUp, except that y is made to ascend: [10, 9, 2, 5] becomes [2, 5, 10, 9].
    /// </summary>
    private double[] FlipBoundsDown(double[] rect)
    {
        while (rect[0] > rect[2])
        {
            double temp = rect[0];
            rect[0] = rect[2];
            rect[2] = temp;
        }
        while (rect[1] > rect[3])
        {
            double temp = rect[1];
            rect[1] = rect[3];
            rect[3] = temp;
        }
        return rect;
    }

    private static DoubleRect OffsetBounds(DoubleRect rect, bool precise)
    {
        if (precise)
        {
            rect.Left -= 0;
            rect.Top += 0;
            rect.Right += 0;
            rect.Bottom -= 0;
        }
        else
        {
            rect.Left -= 0;
            rect.Top -= 0;
            rect.Right += 0;
            rect.Bottom += 0;
        }
        return rect;
    }

    private static double[] OffsetRect(double[] rect, bool precise)
    {
        if (precise)
        {
            rect[0] -= 0;
            rect[1] += 0;
            rect[2] += 0;
            rect[3] -= 0;
        }
        else
        {
            rect[0] -= 0;
            rect[1] -= 0;
            rect[2] += 0;
            rect[3] += 0;
        }
        return rect;
    }

    /// <summary>
    /// Shifts x and y by the segment's agep distance according to the angle bich.bibe plus offset,
    /// in degrees. The default shift is dx 0 and dy equal to the distance, negated when bicb.agfv
    /// is below zero. Angles from 0 to 90, and any angle outside the cases handled, keep that
    /// default.
    /// </summary>
    public static void AdjustForRotation(double offset, cko segment, ref double x, ref double y)
    {
        double distance = segment.agep();
        double angle = segment.bich.bibe + offset;
        double radians = angle * Math.PI / 180;
        double dx = 0;
        double dy = distance;
        if (segment.bicb != null && segment.bicb.agfv < 0)
        {
            dy = -1 * distance;
        }
        bool horizontal = segment.bich.bibg;
        bool vertical = segment.bich.bibf;
        // At exactly 0 degrees, a vertical segment gets no y shift.
        if (angle == 0)
        {
            if (horizontal)
            {
                dx -= 0;
            }
            if (vertical)
            {
                dy = 0;
            }
        }
        else if (angle >= 0 && angle <= 90)
        {
        }
        else if (angle < 0 && angle >= -90)
        {
            // Example: at -90 degrees, sin is -1 and cos is 0, so dx is -distance and dy is about
            // 0.
            dx = distance * Math.Sin(radians);
            dy = -1 * distance * Math.Cos(radians);
        }
        else if (angle < -90 && angle >= -180)
        {
            // rest is the angle measured from -180. Example: at -150 degrees, rest is 30 degrees
            // and dx is -distance / 2. A vertical segment adds that back to get 0, and a
            // horizontal one gets dy = distance * cos 30.
            double rest = (180 + angle) * Math.PI / 180;
            dy = 0;
            dx = -distance * Math.Sin(rest);
            if (vertical)
            {
                dx += distance * Math.Sin(rest);
            }
            if (horizontal)
            {
                dy += distance * Math.Cos(rest);
            }
        }
        else if (angle < -180 && angle >= -270)
        {
            dx = 0;
            dy = 0;
        }

        x += dx;
        y += dy;
    }

    /// <summary>
    /// Converts an [x1, y1, x2, y2] array to view space in place. x is offset by aguk and scaled by
    /// ScaleX, and y is flipped against biev and scaled by agwe. Example: biev 800, y 700, agwe 1.5
    /// gives 150. A null input returns null.
    /// </summary>
    private double[] ScaleRectToView(double[] a)
    {
        if (a == null)
        {
            return null;
        }
        a[0] = (a[0] - aguk) * ScaleX;
        a[2] = (a[2] - aguk) * ScaleX;
        a[1] = (biev - a[1]) * agwe;
        a[3] = (biev - a[3]) * agwe;
        return a;
    }

    /// <summary>
    /// The same conversion as ScaleRectToView, applied to a DoubleRect and changing the instance
    /// passed in.
    /// </summary>
    private DoubleRect ScaleBoundsToView(DoubleRect a)
    {
        if (a == null)
        {
            return null;
        }
        a.Left = (a.Left - aguk) * ScaleX;
        a.Right = (a.Right - aguk) * ScaleX;
        a.Top = (biev - a.Top) * agwe;
        a.Bottom = (biev - a.Bottom) * agwe;
        return a;
    }

    private void ApplyDefaultZoom(double zoom)
    {
        AdvancePosition(1, 20);
    }

    /// <summary>
    /// Finds the index with the largest Value in the inclusive range from..to, and appends it once
    /// for each position in that range. Strict &gt; keeps the first index on ties. Example: values
    /// 3, 7, 7 at indices 4..6 append 5 three times.
    /// </summary>
    private static void AddMaxIndex(int from, int to, ref ScanState state)
    {
        int maxValue = 0;
        int maxIndex = 0;
        for (int j = from; j <= to; j++)
        {
            if (state.ValuePairs[j].Value > maxValue)
            {
                maxIndex = j;
                maxValue = state.ValuePairs[j].Value;
            }
        }
        for (int j = from; j <= to; j++)
        {
            state.ResultIndices.Add(maxIndex);
        }
    }

    /// <summary>
    /// Returns, in order, the positions of the entries whose GroupKey is not -1; no grouping or
    /// sorting happens here.
    /// </summary>
    internal static List<int> GroupIndicesByKey(List<CellEntry> entries)
    {
        var result = new List<int>();
        for (int i = 0; i < entries.Count; i++)
        {
            int key = entries[i].GroupKey;
            if (key == -1)
            {
                continue;
            }
            result.Add(i);
        }
        return result;
    }

    internal class CellEntry
    {
        internal int GroupKey;
        public CellEntry(int key, AnnotationRenderer owner)
        {
            GroupKey = key;
        }
    }

    /// <summary>
    /// A list of CellEntry items with an IsSorted flag that this class stores but never sets
    /// itself.
    /// </summary>
    internal class CellRow : List<CellEntry>
    {
        internal bool IsSorted;
        public CellRow() { }
        public CellRow(int capacity) : base(capacity) { }
        public CellRow(IEnumerable<CellEntry> entries) : base(entries) { }
    }

    [Serializable]
    private sealed class PositionComparer
    {
        public static readonly PositionComparer Instance = new PositionComparer();

        public static Comparison<KeyValuePair<cko, int>> SortComparison;

        public PositionComparer() { }

        /// <summary>
        /// Orders pairs by the biba coordinate first and then by biaz, both compared through afae
        /// with 1 as its third argument. Returning 1, -1 or 0 fits the Comparison signature used by
        /// SortComparison.
        /// </summary>
        internal int CompareByPosition(KeyValuePair<cko, int> first, KeyValuePair<cko, int> second)
        {
            CompareResult horizontal;
            CompareResult vertical = PdfHelpers.afae(first.Key.bich.biba, second.Key.bich.biba, 1);
            if (vertical == CompareResult.Greater)
            {
                return 1;
            }
            else if (vertical == CompareResult.Less)
            {
                return -1;
            }
            else
            {
                horizontal = PdfHelpers.afae(first.Key.bich.biaz, second.Key.bich.biaz, 1);
            }
            if (horizontal == CompareResult.Greater)
            {
                return 1;
            }
            if (horizontal == CompareResult.Less)
            {
                return -1;
            }
            return 0;
        }
    }

    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto)]
    private struct ScanState
    {
        public List<KeyValuePair<int, int>> ValuePairs;
        public List<int> ResultIndices;
    }

    private sealed class NearValueMatcher
    {
        public double Target;

        public NearValueMatcher() { }

        /// <summary>
        /// True when afae, called with 5 as its third argument, reports Target and value as Equal.
        /// </summary>
        internal bool IsNear(double value)
        {
            return PdfHelpers.afae(Target, value, 5) == CompareResult.Equal;
        }
    }
}

/// <summary>
/// Holds a page rectangle and its cells as a jagged array of rows, and picks out the row with the
/// most cells.
/// </summary>
class PageLayout
{
    private RectangleF bounds;
    private RectangleF[][] cells;

    public RectangleF Bounds2
    {
        get 
        {
            return bounds;
        }

        set
        {
            bounds = value;
        }
    }

    public RectangleF[][] Cells2
    {
        get
        {
            return cells;
        }

        set
        {
            cells = value;
        }
    }

    public PageLayout(RectangleF bounds, RectangleF[][] cells)
    {
        Bounds2 = bounds;
        Cells2 = cells;
    }

    public int GetWidestRowLength()
    {
        int rowIndex;
        return FindWidestRow(out rowIndex);
    }

    /// <summary>
    /// Returns the length of the longest row and its index through rowIndex. Strict &gt; keeps the
    /// first row on ties. With no rows, both the length and rowIndex are -1.
    /// </summary>
    public int FindWidestRow(out int rowIndex)
    {
        int widest = -1;
        int index = -1;
        for (int i = 0; i < Cells2.Length; i++)
        {
            RectangleF[] row = Cells2[i];
            if (row.Length > widest)
            {
                widest = row.Length;
                index = i;
            }
        }
        rowIndex = index;
        return widest;
    }

    /// <summary>
    /// Lists the Left edge of every cell in the widest row, in row order, and returns an empty
    /// array when there are no rows.
    /// </summary>
    public double[] GetRowLeftEdges()
    {
        List<double> a = new List<double>();
        int armindex;
        FindWidestRow(out armindex);
        if (armindex != -1)
        {
            RectangleF[] curline = Cells2[armindex];
            foreach (RectangleF curar in curline)
            {
                a.Add(curar.Left);
            }
        }
        return a.ToArray(); // result
    }
}

/// <summary>
/// Maps a word in the flat search text to its source. TextStart is the word's offset in that text,
/// SegmentIndex indexes Cached, and WorkStart is the first character inside the segment; -1 marks
/// an unset value.
/// </summary>
class TextSpan
{
    public int TextStart = -1;

    public int SegmentIndex = -1;

    public int WorkStart = -1;

    public int SegmentLength;
}

class MatchResult : System.IComparable<MatchResult>
{
    public bool KeepSpaces;

    public bool TrimEnds = true;

    public bool Escape;

    internal string Delimiters = ".\"'“”";

    internal List<MatchPart> Parts = new List<MatchPart>();

    /// <summary>
    /// The edges are the min or max over all parts. With no parts, Left and Top stay at
    /// double.MaxValue and Right and Bottom at double.MinValue, so Width and Height come out hugely
    /// negative.
    /// </summary>
    public double Left
    {
        get
        {
            double result = double.MaxValue;
            foreach (MatchPart part in Parts)
            {
                if (result > part.Left)
                {
                    result = part.Left;
                }
            }
            return result;
        }
    }

    public double Top
    {
        get
        {
            double result = double.MaxValue;
            foreach (MatchPart part in Parts)
            {
                if (result > part.Top)
                {
                    result = part.Top;
                }
            }
            return result;
        }
    }

    public double Right
    {
        get
        {
            double result = double.MinValue;
            foreach (MatchPart part in Parts)
            {
                if (result < part.Right)
                {
                    result = part.Right;
                }
            }
            return result;
        }
    }

    public double Bottom
    {
        get
        {
            double result = double.MinValue;
            foreach (MatchPart part in Parts)
            {
                if (result < part.Bottom)
                {
                    result = part.Bottom;
                }
            }
            return result;
        }
    }

    public double Width
    {
        get
        {
            return Right - Left;
        }
    }

    public double Height
    {
        get
        {
            return Bottom - Top;
        }
    }

    public DoubleRect Box
    {
        get
        {
            return new DoubleRect(Left, Top, Right, Bottom);
        }
    }

    public RectangleF Rect
    {
        get
        {
            return new RectangleF((float)Left, (float)Top, (float)Width, (float)Height);
        }
    }

    /// <summary>
    /// Joins part texts through afef, escaping each one with afep first when Escape is set.
    /// KeepSpaces combined with each part's SpaceAfter, TrimEnds, AllowBreak and a positive
    /// SpaceCount steer how the pieces are joined.
    /// </summary>
    public string Text
    {
        get
        {
            StringBuilder builder = new StringBuilder();
            foreach (MatchPart part in Parts)
            {
                string text = part.Text;
                if (this.Escape == true)
                {
                    text = PdfHelpers.afep(text);
                }
                PdfHelpers.afef(ref builder, text, this.KeepSpaces && part.SpaceAfter, this.TrimEnds, Delimiters, part.AllowBreak, part.SpaceCount > 0);
            }
            return builder.ToString();
        }
    }

    public void AddPart(string text, double left, double top, double right, double bottom, double baseline, bool allowBreak, bool spaceAfter, int spaceCount, bool isFirst, bool isLast, string link, int style, Color tint, List<GridPosition> runs, string label, double rotation, int index)
    {
        MatchPart part = new MatchPart();
        part.Left = left;
        part.Top = top;
        part.Right = right;
        part.Bottom = bottom;
        part.Baseline = baseline;
        part.Text = text;
        part.AllowBreak = allowBreak;
        part.SpaceAfter = spaceAfter;
        part.SpaceCount = spaceCount;
        part.Runs = runs;
        part.IsFirst = isFirst;
        part.IsLast = isLast;
        part.Link = link;
        part.Style = style;
        part.Tint = tint;
        part.Label = label;
        part.Rotation = rotation;
        part.Index = index;
        Parts.Add(part);
    }

    /// <summary>
    /// Parts are compared pairwise, in order, by box and baseline only; their text is not compared.
    /// A null or a different part count is never equal.
    /// </summary>
    public bool SameAs(MatchResult other)
    {
        if (other != null)
        {
            if (Parts.Count == other.Parts.Count)
            {
                for (int i = 0; i < Parts.Count; i++)
                {
                    if (!Parts[i].SameBoxAs(other.Parts[i]))
                    {
                        return false;
                    }
                }
            }
            else
            {
                return false;
            }
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Returns only 0 or -1, so the result reports sameness of boxes and does not define a sort
    /// order.
    /// </summary>
    public int CompareTo(MatchResult that)
    {
        if (SameAs(that))
        {
            return 0;
        }
        return -1;
    }
}

abstract class TypedItem
{
    public abstract ItemKind Type
    {
        get;
    }
}

/// <summary>
/// One positioned slice of a hit, usually the part inside a single segment. The defaults mark it as
/// breakable, unstyled, black, and with no index.
/// </summary>
class MatchPart : IComparable<MatchPart>
{
    public double Left;

    public double Top;

    public double Right;

    public double Bottom;

    public double Baseline;

    public bool AllowBreak = true;

    public bool SpaceAfter;

    public int SpaceCount;

    public string Text;

    public List<GridPosition> Runs;

    public bool IsFirst;

    public bool IsLast;

    public string Link = "";

    public int Style = -1;

    public Color Tint = Color.Black;

    public string Label = "";

    public double Rotation;

    public int Index = -1;

    public double Width
    {
        get
        {
            return Right - Left;
        }
    }

    public double Height
    {
        get
        {
            return Bottom - Top;
        }
    }

    /// <summary>
    /// Compares the four edges and the baseline with exact double equality, so boxes differing by
    /// any rounding count as different.
    /// </summary>
    public bool SameBoxAs(MatchPart other)
    {
        bool result = false;
        if (other != null)
        {
            if (Left == other.Left && Top == other.Top && Right == other.Right && Bottom ==
                other.Bottom && Baseline == other.Baseline)
            {
                result = true;
            }
        }
        return result;
    }

    public int CompareTo(MatchPart that)
    {
        if (SameBoxAs(that))
        {
            return 0;
        }
        return -1;
    }
}

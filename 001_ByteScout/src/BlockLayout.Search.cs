/*
 * Merges and searches the text layout of one page. MergeColumns folds neighbouring entries of
 * Columns together by linking LayoutRuns into chains through their Index field, and ResolveNode
 * finds a chain's tail so new runs go on its end. StartSearch rebuilds the page's NormalizedText
 * and the Fragments that map it back to VisibleLines when needed, then FindNext looks for
 * SearchPattern from SearchOffset and turns each hit into a TextBlock with bounds taken from the
 * line geometry. SearchOffset, PlainText, CompiledRegex and displayBuilder hold state between
 * calls, so StartSearch must run before Find or FindNext. The rest are helpers for run counting,
 * rectangle normalising, screen mapping and rotation offsets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

/// <summary>
/// A collection of words and their positions as found in the original PDF file.
/// </summary>
internal partial class BlockLayout : IDisposable
{
    #region Improve Search 

    /// <summary>
    /// Merges adjacent entries of Columns, which the code treats as rows of Cells whose Index
    /// points into LayoutRuns (-1 means empty). When two cells are merged, the upper run's chain
    /// gets the lower run appended, and the lower cell is cleared. RenderMode picks one of three
    /// strategies. The first two repeat until a pass changes nothing; paragraph joining runs once.
    /// </summary>
    private void MergeColumns()
    {
        // With a single row there is nothing to merge; an empty Columns falls through, and each
        // mode exits because it finds no adjacent pair.
        if (Columns.Count == 1) return;
        switch (RenderMode)
        {
            case RotateMode.GroupByRows:
                // Repeats whole passes until no cell moves. Each pass works from a snapshot of
                // CanSpanCells flags, one per adjacent pair, and patches that list as rows get
                // removed.
                for (int i = 0; i < int.MaxValue; i++)
                {
                    int rows = Columns.Count;
                    int x = 0;
                    int equalIndex = 0;
                    List<bool> canEquals = new List<bool>();

                    // canEquals[k] says whether row k may absorb row k+1; equalIndex walks this
                    // list in step with the pairs.
                    for (int y = 0; y < rows - 1; y++)
                    {
                        bool e = CanSpanCells(y, y + 1);
                        canEquals.Add(e);
                    }
                    // Fewer than two rows leaves no pair to check, so the pass loop stops.
                    if (canEquals.Count == 0) break;
                    bool shifted = false;
                    for (int y = 0; y < rows - 1; y++)
                    {
                        // x is the row that absorbs; it only moves on when the row below could not
                        // be removed, so one row can take in several rows below it in a single
                        // pass.
                        int idx = x + 1; //Down index
                        bool canEqual = canEquals[equalIndex++];
                        bool dontInc = false;
                        if (canEqual)
                        {
                            bool processed = false;
                            Column currRow = Columns[x];
                            Column nextRow = Columns[idx];
                            // Goes cell by cell over the upper row's width, so the row below must
                            // have at least that many cells.
                            for (int z = 0; z < currRow.Count; z++)
                            {
                                int currChIndex = currRow[z].Index;
                                int nextChIndex = nextRow[z].Index;

                                // If the upper cell is empty, the lower run just moves up. If both
                                // are occupied, the lower run is linked onto the tail of the upper
                                // chain.
                                if (currChIndex == -1)
                                {
                                    if (nextChIndex != -1)
                                    {
                                        currRow[z].Index = nextRow[z].Index;
                                        nextRow[z].Index = -1;

                                        processed = true;
                                        shifted = true;
                                    }
                                }
                                else
                                {
                                    if (nextChIndex != -1)
                                    {
                                        CellRenderItem currCh = LayoutRuns[currChIndex];
                                        if (currCh.Index > -1)
                                        {
                                            // The upper run already heads a chain, so the new run
                                            // is attached at its last link rather than cutting off
                                            // the existing ones.
                                            currCh = ResolveNode(currCh);
                                        }
                                        currCh.Index = nextChIndex;
                                        nextRow[z].Index = -1;
                                        processed = true;
                                    }
                                }
                            }
                            if (processed)
                            {
                                shifted = true;
                                Columns[x] = currRow;
                                Columns[idx] = nextRow;

                                bool isEmpty = true;
                                foreach (Cell v in nextRow)
                                {
                                    if (v.Index > -1)
                                    {
                                        isEmpty = false;
                                        break;
                                    }
                                }
                                // Once the lower row has no runs left it is dropped. Its flag is
                                // removed and the flag now at that slot is recomputed for the pair
                                // (x, the row that slid up).
                                if (isEmpty)
                                {
                                    dontInc = true;
                                    Columns.RemoveAt(idx);
                                    rows--;
                                    // equalIndex was advanced past the consumed flag, so
                                    // --equalIndex points back at it. Example: rows A,B,C with
                                    // flags [true,true]; B empties, so the flags become
                                    // [CanSpanCells(0,1)] for A and C. The loop bound shrinks with
                                    // rows, so C is only tried on the next pass.
                                    canEquals.RemoveAt(--equalIndex);
                                    if (idx < rows) canEquals[equalIndex] = CanSpanCells(x, idx);
                                }
                            }
                        }
                        if (!dontInc)
                        {
                            x++;
                        }
                    }
                    // No row shifted in this pass, so later passes would give the same result.
                    if (!shifted) break;
                }
                break;
            case RotateMode.JoinOrphanedRows:
                // Works one column index x at a time and repeats whole passes until nothing moves.
                // Row removal waits until all columns of a pass are done, so row indices stay
                // stable while cells move.
                for (int i = 0; i < int.MaxValue; i++)
                {
                    bool changed = false;
                    int columns = ColumnWidths.Count;
                    for (int x = 0; x < columns; x++)
                    {
                        int rows = ColumnCount;
                        List<bool> canEquals = new List<bool>();
                        List<bool> canJoins = new List<bool>();
                        // Two flag lists per column: canEquals checks the single column pair with
                        // AreCellsCompatible, and canJoins checks the whole rows with
                        // AreRowsCompatible. Both are computed before any cell in this column
                        // moves and are not refreshed during the walk.
                        for (int y = 0; y < rows - 1; y++)
                        {
                            bool e = AreCellsCompatible(y, y + 1, x, x, x, x);
                            canEquals.Add(e);

                            e = AreRowsCompatible(y, y + 1);
                            canJoins.Add(e);
                        }
                        for (int y = 0; y < rows - 1; y++)
                        {
                            bool processed = false;
                            Column currRow = Columns[y];
                            Column nextRow = Columns[y + 1];
                            int currChIndex = currRow[x].Index;
                            int nextChIndex = nextRow[x].Index;
                            // An empty upper cell with an occupied lower one moves up when the
                            // rows as a whole can join. Two empty cells need nothing done.
                            if (currChIndex == -1)
                            {
                                if (nextChIndex == -1)
                                {
                                    continue;
                                }
                                else
                                {
                                    if (canJoins[y])
                                    {
                                        currRow[x].Index = nextRow[x].Index;
                                        nextRow[x].Index = -1;
                                        processed = true;
                                    }
                                }
                            }
                            // Falls back to the cell-level test. An empty upper cell still takes
                            // the run. An occupied one gets the lower run chained to its tail.
                            if (!processed && canEquals[y] && nextChIndex != -1)
                            {
                                if (currChIndex == -1)
                                {
                                    currRow[x].Index = nextRow[x].Index;
                                    nextRow[x].Index = -1;
                                    processed = true;
                                }
                                else
                                {
                                    CellRenderItem currCh = LayoutRuns[currChIndex];
                                    if (currCh.Index > -1)
                                    {
                                        currCh = ResolveNode(currCh);
                                    }
                                    currCh.Index = nextChIndex;
                                    nextRow[x].Index = -1;
                                    processed = true;
                                }
                            }
                            // A run moves at most one row per pair in a pass, because pair (y-1,y)
                            // has already been handled. Runs that must climb further do so in
                            // later passes, which is why changed triggers another pass.
                            if (processed)
                            {
                                Columns[y] = currRow;
                                Columns[y + 1] = nextRow;
                                changed = true;
                            }
                        }
                    }
                    if (changed)
                    {
                        // Walks backwards so RemoveAt does not shift rows still to be checked; any
                        // row left with no runs is removed.
                        for (int y = ColumnCount - 1; y >= 0; y--)
                        {
                            Column currRow = Columns[y];
                            bool isEmpty = true;
                            foreach (Cell e in currRow)
                            {
                                if (e.Index > -1)
                                {
                                    isEmpty = false;
                                    break;
                                }
                            }
                            if (isEmpty)
                            {
                                Columns.RemoveAt(y);
                            }
                        }
                    }
                    if (!changed) break;
                }
                break;
            case RotateMode.JoinTextLinesIntoParagraphs:
                // Paragraph joining is a single pass. Each row may be folded into the first row of
                // its run of joinable rows (deleteIndex). Merged rows are only marked with
                // IsSorted and removed at the end, so indices stay valid while the pass runs.
                List<bool> canEquals2 = new List<bool>();

                for (int y = 0; y < Columns.Count - 1; y++)
                {
                    bool e = CanSpanCells(y, y + 1);
                    canEquals2.Add(e);
                }
                if (canEquals2.Count == 0) break;
 
                // deleteIndex is the first row of the current run of merged rows, or -1 when no
                // run is open; startRow is where new chains are extended.
                int deleteIndex = -1;
                for (int y = 0; y < Columns.Count - 1; y++)
                {
                    bool eq = canEquals2[y];

                    if (eq)
                    {
                        Column startRow = deleteIndex != -1 ? (Columns[deleteIndex]) : (Columns[y]), currRow = Columns[y], nextRow = Columns[y + 1];
                        List<int> idxsEquals = GetOccupiedIndices(currRow); //Idx of chEms to be equaled
                        List<int> idxsJoins = GetOccupiedIndices(nextRow);  //idx of chEms should kept

                        // An already merged row (IsSorted) may pass on to a row with the same
                        // number of occupied cells; an unmerged row needs strictly more cells than
                        // the row below.
                        bool go = currRow.IsSorted ? idxsEquals.Count >= idxsJoins.Count : idxsEquals.Count > idxsJoins.Count;

                        if (go)
                        {
                            //Are there even one non matched value
                            foreach (var g in idxsJoins)
                            {
                                // Every occupied cell of the lower row needs an occupied cell
                                // above it. Checked at each step, this keeps startRow occupied at
                                // every index that gets joined.
                                if (currRow[g].Index == -1)
                                {
                                    go = false;
                                    break;
                                }
                            }
                        }
                        //Check there this will break a never joining word
                        if (go && !currRow.IsSorted)
                        {
                            // Example: an unmerged row with 6 occupied cells over a row with 4 or
                            // 5 is rejected, while over a row with 3 it may go on.
                            if (idxsEquals.Count >= 6 && (idxsEquals.Count - idxsJoins.Count) <= 2)
                            {
                                go = false;
                            }
                        }
                        // With CompareWeights set, each paired run must share
                        // Segment.Scheme.Weight; one mismatch stops the join.
                        if (go && CompareWeights)
                        {
                            for (int m = 0; m < idxsJoins.Count; m++)
                            {
                                int idx = idxsJoins[m];
                                int index1 = (currRow)[idx].Index;
                                int index2 = (nextRow)[idx].Index;
                                CellRenderItem chem1 = LayoutRuns[index1];
                                CellRenderItem chem2 = LayoutRuns[index2];

                                if (chem1.Segment.Scheme.Weight != chem2.Segment.Scheme.Weight)
                                {
                                    go = false;
                                    break;
                                }
                            }
                        }
                        if (go)
                        {
                            // The first successful join opens a run at y. Later joins keep
                            // chaining onto that same start row.
                            if (deleteIndex == -1)
                            {
                                deleteIndex = y;
                            }
                            for (int k = 0; k < idxsJoins.Count; k++)
                            {
                                int idx = idxsJoins[k];
                                int index1 = (startRow)[idx].Index;
                                int index2 = (nextRow)[idx].Index;
                                CellRenderItem chem1 = LayoutRuns[index1];
                                // Links each joined run onto the tail of the start row's chain.
                                // Example: R0 has cells 0..3, R1 and R2 have 1 and 2. R1 joins R0,
                                // then R2 joins through R1 (IsSorted, 2>=2), and its runs go after
                                // R1's in R0's chains.
                                chem1 = ResolveNode(chem1);
                                chem1.Index = index2;
                            }
                            // Marks the lower row as consumed. It still keeps its cell indices, so
                            // it can act as currRow when the next pair is checked.
                            nextRow.IsSorted = true;
                        }
                        else
                        {
                            // Any rejected or unflagged pair closes the run, so the next join
                            // starts a new paragraph head.
                            deleteIndex = -1;
                        }
                    }
                    else
                    {
                        deleteIndex = -1;
                    }
                }
                // Removes every row marked as merged, from the end backwards, so removals do not
                // shift rows still to visit.
                for (int m = Columns.Count - 1; m >= 0; m--)
                {
                    if (Columns[m].IsSorted)
                    {
                        Columns.RemoveAt(m);
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Follows Index links to the last run of the chain so new runs are always appended at its
    /// end. A cycle in the links would never end this loop.
    /// </summary>
    private CellRenderItem ResolveNode(CellRenderItem a)
    {
        //Chain may be a > b > c>d
        while (a.Index > -1)
        {
            // Each run's Index names the next run in the chain. The loop stops at the first run
            // whose Index is -1, and that run is returned.
            CellRenderItem b = LayoutRuns[a.Index];
            a = b;
        }
        return a;
    }
    /// <summary>
    /// Drops empty rows only from the front of Columns; it stops at the first row that holds any
    /// run, so empty rows further down stay.
    /// </summary>
    private void RemoveEmptyColumns()
    {
        int i = 0;
        while (i < Columns.Count)
        {
            bool Ok = true;
            foreach (Cell v in Columns[i])
            {
                if (v.Index > -1)
                {
                    Ok = false;
                    break;
                }
            }
            if (Ok)
            {
                Columns[i].Clear();
                Columns.RemoveAt(i);
            }
            else
            {
                break; // first line should not be empty
            }
        }
    }
    /// <summary>
    /// Returns the count of rows in document order.
    /// </summary>
    /// <returns></returns>
    private int CountSegments()
    {
        // Counts segments of runs in the order GetRuns(AlternateOrder) returns them. A new segment
        // starts whenever a run does not overlap the previous one. Example: a, b overlapping a, c
        // not overlapping b gives rows 0,0,1 and a result of 2. An empty run list leaves row at -1
        // and returns -1.
        int row = -1;
        CellRenderItem currEm = null;
        CellRenderItem prevEm = null;
        var docOrderedChems = GetRuns(AlternateOrder); // we need chem's in doc order
        int c = 0; //how many chem we got(not be + rows)
        int j = 0;
        for (int i = 0; j < docOrderedChems.Count; i++)
        {
            currEm = docOrderedChems[j];
            // The first run always opens a segment because prevEm is null, which turns the
            // starting -1 into 0.
            if (IsNewSegment(row, currEm, prevEm))
            {
                row++;
                c = 1;
            }
            else
            {
                c++;
            }
            prevEm = currEm;
            j++;
        }
        // row holds the index of the last segment; adding one turns it into a count whenever any
        // run was seen.
        if (c > 0)
        {
            row++;
        }
        return row;
    }
    /// <summary>
    /// Counts the runs that fall in segment number row, using the same overlap rule as
    /// CountSegments. The scan stops once it is past the wanted segment.
    /// </summary>
    private int CountSegmentsAt(int row)
    {
        //Returns count of chems of that row. 
        int currRow = -1;
        int res = 0;
        CellRenderItem prevEm = null;
        var docOrderedChems = GetRuns(AlternateOrder);
        foreach (CellRenderItem currEm in docOrderedChems)
        {
            if (currRow > row + 1)
                break;
            // currRow moves forward at each segment start, and both branches count the run only
            // while currRow equals the wanted segment.
            if (IsNewSegment(currRow, currEm, prevEm))
            {
                currRow++;
                if (row == currRow)
                {
                    res++;
                }
            }
            else
            {
                if (row == currRow)
                {
                    res++;
                }
            }
            prevEm = currEm;
        }
        return res;
    }
    private bool IsNewSegment(int row, CellRenderItem currEm, CellRenderItem prevEm)
    {
        // With no previous run, a new segment always starts; after that, a run starts one only
        // when its Segment does not overlap the previous run's Segment.
        if (prevEm == null) return true;
        return !(currEm.Segment.OverlapsWith(prevEm.Segment));
    }
    /// <summary>
    /// Returns the run toAdd places after currentCh in document order, or null when that position
    /// is past the end of the list.
    /// </summary>
    private CellRenderItem NodeAtOffset(int currentCh, int toAdd)
    {
        var sorted = GetRuns(AlternateOrder);
        int resultDoc = toAdd + currentCh;
        return resultDoc >= sorted.Count ? null : sorted[resultDoc];
    }
    /// <summary>
    /// Returns null when row or ch is past the end of Columns or of that row, or when the cell is
    /// empty. Otherwise it passes the cell's run index to GetSiblingLine.
    /// </summary>
    public CellRenderItem FindNode(int row, int ch)
    {
        if (row > Columns.Count - 1)
        {
            return null;
        }
        if (ch > Columns[row].Count - 1)
        {
            return null;
        }
        int toget = GetNodeIndex(row, ch);
        if (toget == -1)
        {
            return null;
        }
        return GetSiblingLine(toget);
    }
    private int GetNodeIndex(int row, int ch)
    {
        return Columns[row][ch].Index;
    }
    #endregion
    #region OCR
    /// <summary>
    /// Text of displayBuilder, which ResetBuffers and each match found by FindNext empty.
    /// </summary>
    internal string DisplayText
    {
        get { return displayBuilder.ToString(); }
    }

    #endregion
    /// <summary>
    /// Continues from SearchOffset with divideBySpaces set, so StartSearch must have set up the
    /// pattern and text first.
    /// </summary>
    public TextBlock Find()
    {
        return FindNext(true);
    } 

    /// <summary>
    /// Starts a fresh plain-text search with divideBySpaces on and regex off.
    /// </summary>
    public TextBlock FindText(string q)
    {
        return Search(q, true, false);
    }
    /// <summary>
    /// Appends one text piece to NormalizedText and records in Fragments where it came from. End is
    /// the VisibleLines index, Parent is the offset inside that line, Number is the length, and
    /// Start is its position in NormalizedText. FindNext uses these to map a hit back to the lines.
    /// </summary>
    private void AddFragment(string text, int indexOfDoc, int indexOfPageText, int pageTextLen, bool isWhiteSpace)
    {
        IndexState pos = new IndexState();
        pos.End = indexOfDoc;
        pos.Parent = indexOfPageText;
        pos.Number = text.Length;

        bool bol = false;
        // For non-blank text, when the char before PdfUtil.LastBreakIndex is a delimiter, the
        // buffer is cut back to that break and bol stops a separator from being added.
        if (!isWhiteSpace)
        {
            if (NormalizedText.Length > 0)
            {
                int i = PdfUtil.LastBreakIndex(NormalizedText);
                if (i > -1 && NormalizedText.Length > 2)
                {
                    if (PdfUtil.IsDelimiter(NormalizedText[i - 1], ClassPrefix))
                    {
                        NormalizedText.Length = i; //Put delimiter to end.
                        bol = true;
                    }
                }
            }
        }
        if (NormalizedText.Length > 0 && !bol)
        { 
            // Non-blank pieces always get a newline before them. Blank pieces get a space only
            // when pageTextLen is positive and the buffer doesn't already end in a space. These
            // separators take up positions in NormalizedText that belong to no fragment.
            if ((pageTextLen > 0 && PdfUtil.EndsWith(NormalizedText, ' ') == false) || isWhiteSpace == false)
            {
                NormalizedText.Append(isWhiteSpace == true ? ' ' : '\n');
            }
        }
        // Start is taken after the separator, so it points at the piece's first character.
        pos.Start = NormalizedText.Length;
        NormalizedText.Append(text);
        Fragments.Add(pos);
    }

    /// <summary>
    /// Searches the page text for the given string.
    /// </summary>
    /// <param name="text">text to search for</param>
    /// <param name="divideBySpaces"></param>
    /// <param name="useRegex"></param>
    /// <returns></returns>
    public TextBlock Search(string text, bool divideBySpaces, bool useRegex)
    {
        // useCached is the opposite of AllowOverflow and alwaysUpperLeft comes from AllowSplit.
        return StartSearch(text, divideBySpaces, useRegex, !AllowOverflow, AllowSplit);
    }

    public TextBlock StartSearch(string text, bool divideBySpaces, bool useRegex, bool useCached, bool alwaysUpperLeft)
    {
        // Resets the search so the next FindNext begins at offset 0. CompiledRegex is cleared so
        // the new pattern is compiled on first use.
        SearchPattern = text;
        SearchOffset = 0;
        UseRegex = useRegex;
        CompiledRegex = null;
        // Rebuilds text and fragments when there is no text yet, when HasLines reports pending
        // items, or when HasGeometryChanged is true; otherwise the previous text is searched
        // again.
        if (NormalizedText == null || NormalizedText.Length == 0 || HasLines() || HasGeometryChanged())
        {
            // Buffers are emptied before RebuildLines so fragments from an earlier build don't mix
            // with new ones. PlainText is taken from the rebuilt text, and FindNext searches only
            // PlainText.
            ResetBuffers();
            IsRefreshed = true;
            RebuildLines(useCached, alwaysUpperLeft);
            PlainText = NormalizedText.ToString();
        }
        return FindNext(divideBySpaces);
    }

    /// <summary>
    /// Collects floating text elements that reach into the clip rectangle. Each one adds a span
    /// with empty text and zero coordinates, carrying only its colour, segments and tolerance.
    /// </summary>
    public TextBlock GetClippedLines()
    {
        var elements = ExtractElements(false, false, false, null);
        TextBlock res = new TextBlock();
        for (int i = 0; i < elements.Count; i++)
        {
            TextSegment mat = elements[i];
            if (mat.IsText && mat.IsFloating)
            {
                bool insideClip = false;
                ShadingPaths path = PathConverter.BuildPath(ref mat, BoxLeft, BoxRight, BoxHeight, BoxBottom, 1, 1, RotatedHeight, Rotation2, PageScale);
                for (int j = 0; j < path.FillPath.PointCount; j++)
                {
                    // Y is tested against RotatedHeight minus the clip edges, which flips the clip
                    // box into the path's y direction. One path point strictly inside the box is
                    // enough to count the element.
                    if (path.FillPath.PathPoints[j].X > ClipLeft
                     && path.FillPath.PathPoints[j].Y > RotatedHeight - ClipBottom
                     && path.FillPath.PathPoints[j].X < ClipRight
                     && path.FillPath.PathPoints[j].Y < RotatedHeight - ClipTop)
                    {
                        insideClip = true;
                        break;
                    }
                }
                if (insideClip)
                {
                    res.AddSpan("",
                               0,
                               0,
                               0,
                               0, 0,
                               false,
                               false,
                               0,
                               false,
                               false,
                               "",
                               0,
                               mat.GetDisplayColor(), mat.Segments, "", mat.Style.Tolerance,
                               ContextId);
                }
            }
        }
        return res;
    }
    private bool HasLines()
    {
        // Pending items count only when FieldKind is ErrorCode2.None; any other kind reports false
        // whatever is pending.
        if (FieldKind == ErrorCode2.None)
        {
            return pendingItems != null && pendingItems.Count > 0;
        }
        return false;
    }
    /// <summary>
    /// Finds the next occurrence of the search string.
    /// </summary>
    /// <param name="divideBySpaces"></param>
    /// <returns></returns>
    public TextBlock FindNext(bool divideBySpaces)
    {
        // An empty pattern would match everywhere, so it returns null at once.
        if (SearchPattern.Length == 0)
        {
            return null; // search string is empty
        }
        // Each pass looks for one hit from SearchOffset. It returns the first hit it accepts and
        // only loops again after skipping a zero-length regex match or a partial word in
        // SingleWord mode.
        for (int loop = 0; loop < 9999999; loop++)
        {
            int currIndexUp = SearchOffset;
            if (SearchOffset >= PlainText.Length)
            {
                break;
            }
            int indexOfNextChar = -1;
            int nextIndex = 0;
            System.Text.RegularExpressions.Match m = null;
            bool matchwholeword = false;
            if (UseLegacyMatch)
            {
                // Legacy matching hands the work to TextMatcher and treats the hit as
                // pattern-length.
                indexOfNextChar = TextMatcher.IndexOf(PlainText, SearchPattern, StartIndex, CaseSensitive, currIndexUp);
                nextIndex = SearchPattern.Length;
            }
            else if (UseRegex)
            {
                if (CompiledRegex == null)
                {
                    CompiledRegex = new Regex(SearchPattern, RegexFlags);
                }
                m = CompiledRegex.Match(PlainText, currIndexUp);
                if (m.Success)
                {
                    // A zero-length match would be found at the same spot forever, so the search
                    // moves one character ahead and tries again.
                    if (m.Length == 0)
                    {
                        SearchOffset = m.Index + 1;
                        continue;
                    }
                    indexOfNextChar = m.Index;
                    nextIndex = m.Length;
                }
            }
            else
            {
                nextIndex = SearchPattern.Length;
                if (CaseSensitive)
                {
                    indexOfNextChar = PlainText.IndexOf(SearchPattern, currIndexUp);
                }
                else
                {
                    // Case-insensitive search lowercases both strings, so offsets stay those of
                    // PlainText as long as lowercasing keeps their lengths.
                    indexOfNextChar = PlainText.ToLower().IndexOf(SearchPattern.ToLower(), currIndexUp);
                }
                if (indexOfNextChar != -1 && MatchMode != ConnectivityMode.None)
                {
                    int indexbandleft = PdfUtil.WordStart(PlainText, indexOfNextChar, ClassPrefix);
                    int indexbandright = PdfUtil.WordEnd(PlainText, indexOfNextChar + nextIndex, ClassPrefix);
                    // Runs only when the hit does not already line up with the word bounds from
                    // WordStart and WordEnd. In SingleWord mode such a hit is skipped and the
                    // search goes on after it. Other modes widen the hit to the full word; for
                    // example "art" inside "start" becomes "start".
                    if (indexbandleft != indexOfNextChar || indexbandright != indexOfNextChar + nextIndex)
                    {
                        matchwholeword = indexOfNextChar == indexbandleft && nextIndex == indexbandright - indexbandleft;
                        if (MatchMode == ConnectivityMode.SingleWord)
                        {
                            if (!matchwholeword)
                            {
                                SearchOffset = indexOfNextChar + nextIndex;
                                continue;
                            }
                        }
                        else
                        {
                            //matched text is a part of a single word, setting boundaries
                            indexOfNextChar = indexbandleft;
                            nextIndex = indexbandright - indexbandleft;
                        }
                    }
                }
            }

            if (indexOfNextChar == -1)
            {
                break; // match not found in this page
            }
            // The next FindNext call starts right after this hit, including any widening.
            SearchOffset = indexOfNextChar + nextIndex;
            int startIndex = -1;
            // startIndex becomes the fragment just before the first one starting after the hit,
            // that is the last fragment whose Start is at or before it. If no fragment starts
            // after the hit, the last fragment is used.
            for (int i = 0; i < Fragments.Count; i++)
            {
                if (Fragments[i].Start > indexOfNextChar)
                {
                    startIndex = i - 1;
                    break;
                }
            }
            if (startIndex == -1)
            {
                startIndex = Fragments.Count - 1;
            }
            int endIndex = -1;
            // endIndex becomes the last fragment that starts before the hit ends, so the range
            // covers every fragment the hit touches.
            for (int i = startIndex + 1; i < Fragments.Count; i++)
            {
                if (Fragments[i].Start >= SearchOffset)
                {
                    endIndex = i - 1;
                    break;
                }
            }
            if (endIndex == -1)
            {
                endIndex = Fragments.Count - 1;
            }

            displayBuilder.Length = 0; //Clear the string builder
            TextBlock sem = new TextBlock();
            sem.Punctuation = ClassPrefix; 
            sem.IsRtl = useCompression;
            TextSegment prevMatch = null;
            for (int i = startIndex; i <= endIndex; i++)
            {
                StringBuilder sb = new StringBuilder();

                var pos = Fragments[i];
                int lindex = pos.Parent;
                // qx is how far into the fragment the hit begins, and len is how much of the hit
                // lies inside it. Example: a fragment at Start 10, Number 8, Parent 3 and a hit at
                // 12 ending at 22 give qx 2, lindex 5 and len 6. The next fragment at 19 gives len
                // 3, because the newline at 18 counts toward the hit but not toward any fragment.
                int qx = Math.Max(0, indexOfNextChar - pos.Start);
                lindex += qx;
                int len = Math.Min(pos.Number - qx, Math.Max(0, SearchOffset - pos.Start - qx));
                // A fragment with none of the hit inside it adds nothing to the result.
                if (len != 0)
                {
                    TextSegment match = null;
                    match = VisibleLines[pos.End];
                    BoundingBox matchBounds = ComputeBounds(match, divideBySpaces, lindex, len);

                    // Every segment of the line gets the bounds of the whole line, while matchBounds
                    // holds only the bounds of the matched part.
                    BoundingBox lofwholeword = ComputeBounds(match, divideBySpaces, 0, match.Length);

                    foreach (CellPlacement segment in match.Segments)
                    {
                        segment.Content = lofwholeword;
                    }
                    for (int j = lindex; j < lindex + len; j++)
                    {
                        // Characters whose advance plus ScaledDescent equals double.MinValue are
                        // left out of the span text, though they still fall inside the measured
                        // bounds.
                        if (match.Advances[j] + match.ScaledDescent == double.MinValue) continue;
                        sb.Append(match.Text[j]);
                    }

                    OffsetFragment(matchBounds, divideBySpaces);

                    // prevMatch is null for the first fragment of a hit. For later fragments these
                    // values describe how this line relates to the previous matched line.
                    bool innerjoincancheck = !match.OverlapsWith(prevMatch);
                    var ga = match.GetSpaceCount(prevMatch, GapFactor);

                    // True when CanJoin allows merging with the previous line and that line's text
                    // doesn't end with '.' as judged by EndsWithChar.
                    bool donotjoins = CanJoin(match, prevMatch)
                                      && !PdfUtil.EndsWithChar(prevMatch.Text, '.', true);
                    string blankedLineText = "";
                    string foundPrev = sb.ToString();
                    // if found value is substring
                    if (foundPrev.Length < match.Text.Length)
                    {
                        int substringIndex = lindex;
                        double totallens = 0;
                        for (int j = 0; j < foundPrev.Length; j++)
                        {
                            totallens += match.Advances[substringIndex + j] + match.Displacements[substringIndex + j];
                        }
                        int spaceindex = match.Text.IndexOf(" ");
                        double spaceWidth = match.Style.ZoomX / 100.0;
                        if (spaceindex != -1 && match.Advances[spaceindex] > 0)
                        {
                            spaceWidth = match.Advances[spaceindex];
                        }
                        int numspaces = (int)Math.Round(totallens / spaceWidth);
                        string rp = (" ").PadRight(numspaces);
                        blankedLineText = match.Text.Remove(substringIndex, foundPrev.Length).Insert(substringIndex, rp);
                    }

                    // add information to the result data set
                    double top = matchBounds.Top;
                    double bottom = matchBounds.Bottom;
                    // When Bounds is set, coordinates are moved relative to it. Top and bottom
                    // shift by RotatedHeight minus the height of Bounds, and left and right shift
                    // by Bounds[0] when that is positive.
                    if (Bounds != null)
                    {
                        top = matchBounds.Top - (RotatedHeight - Math.Abs(Bounds[3] - Bounds[1]));
                        bottom = matchBounds.Bottom - (RotatedHeight - Math.Abs(Bounds[3] - Bounds[1]));
                    }
                    sem.AddSpan(sb.ToString(),
                      matchBounds.Left - (Bounds != null && Bounds[0] > 0 ? Bounds[0] : 0),
                        top,
                      matchBounds.Right - (Bounds != null && Bounds[0] > 0 ? Bounds[0] : 0),
                      bottom,
                     match.StartMatrix.Angle,
                       innerjoincancheck,
                    donotjoins,
                    ga,
                    match.Font.IsBold,
                    match.Font.IsItalic,
                    GetFontName(match.Font),
                    (int)GetScaledFontSize(match),
                    match.GetDisplayColor(), match.Segments, blankedLineText, match.Style.Tolerance,
                      ContextId);
             
                    prevMatch = match;
                }
            }
            return sem;
        }
        return null; // everything failed
    }
    /// <summary>
    /// Two lines join only when IsMergeable accepts them under the current border, style and weight
    /// settings.
    /// </summary>
    protected bool CanJoin(TextSegment a, TextSegment b)
    {
        return a.IsMergeable(b, MatchBorderLeft, CompareStyles, CompareWeights);
    }
    internal void RebuildLines(bool usecached, bool alwaysupperleft)
    {
        // Maps the two public flags onto the four-flag RebuildLines overload; images are always
        // allowed to be cached.
        bool divideBywhite = AlternateOrder;
        bool dontCacheText = !usecached;
        bool cacheImages = true;
        bool dontCacheImages = alwaysupperleft;
        RebuildLines(divideBywhite, dontCacheText, cacheImages, dontCacheImages);

        if (VisibleLines != null)
        {
            VisibleLines.Clear();
            VisibleLines = null;
        }
        // VisibleLines is rebuilt from Duplicate() copies of PreviousOutput and then joined.
        // FindNext reads lines from this list by each fragment's End value.
        VisibleLines = new List<TextSegment>();
        foreach (TextSegment gm in PreviousOutput)
        {
            TextSegment sta = gm.Duplicate();
            VisibleLines.Add(sta);
        }
        JoinTextRuns(VisibleLines, true);
    }
    /// <summary>
    /// Empties NormalizedText, Fragments and displayBuilder, reusing existing instances and
    /// creating any that are null.
    /// </summary>
    private void ResetBuffers()
    {
        if (NormalizedText != null)
        {
            NormalizedText.Length = 0;
        }
        else
        {
            NormalizedText = new StringBuilder();
        }
        if (Fragments != null)
        {
            Fragments.Clear();
        }
        else
        {
            Fragments = new List<IndexState>();
        }
        if (displayBuilder != null)
        {
            displayBuilder.Length = 0;
        }
        else
        {
            displayBuilder = new StringBuilder();
        }
    }
    /// <summary>
    /// Orders the rectangle in place and returns the same array. [0] becomes the smaller x, and [1]
    /// becomes the larger y, so y runs top-down in value. Example: [5,2,1,8] becomes [1,8,5,2].
    /// </summary>
    private double[] NormalizeRect(double[] f)
    {
        if (f[0] > f[2])
        {
            var temp = f[0];
            f[0] = f[2];
            f[2] = temp;
        }
        if (f[1] < f[3])
        {
            var temp = f[1];
            f[1] = f[3];
            f[3] = temp;
        }
        return f;
    }
    /// <summary>
    /// Like NormalizeRect, but both pairs end up in ascending order. Example: [5,8,1,2] becomes
    /// [1,2,5,8].
    /// </summary>
    private double[] NormalizeRectInverted(double[] paddings)
    {
        if (paddings[0] > paddings[2])
        {
            var temp = paddings[0];
            paddings[0] = paddings[2];
            paddings[2] = temp;
        }
        if (paddings[1] > paddings[3])
        {
            var temp = paddings[1];
            paddings[1] = paddings[3];
            paddings[3] = temp;
        }
        return paddings;
    }
    private static BoundingBox OffsetFragment(BoundingBox location,  bool dontHalf)
    {
        if (!dontHalf)
        {
            location.Left -= 0;
            location.Right += 0;
            location.Top -= 0;
            location.Bottom += 0;
        }
        return location;
    }
    private static double[] OffsetBounds(double[] location, bool dontHalf)
    {
        if (!dontHalf)
        {
            location[0] -= 0;
            location[2] += 0;
            location[1] -= 0;
            location[3] += 0;
        }
        return location;
    }
    /// <summary>
    /// Adds an offset of one character size to resX and resY for the angle StartMatrix.Angle plus
    /// sizeOfCh, in degrees, using GetScale() as the size. The vertical part hh starts at the size
    /// and is negated when Style.Quality is negative. Angles above 90 or below -270 keep that
    /// starting hh and add no x.
    /// </summary>
    public static void ComputeRotatedOffset(double sizeOfCh, TextSegment word, ref double resX, ref double resY)
    {
        double charWidth = word.GetScale(); 
        double azimuth = word.StartMatrix.Angle + sizeOfCh;  
        double radians = azimuth * Math.PI / 180d; 

        double result_x = 0;
        double hh = charWidth;
        if (word.Style != null && word.Style.Quality < 0)
        {
            hh = -1.0 * charWidth;
        }

        bool rfix = word.StartMatrix.IsFlippedHorizontally, 
            bfix = word.StartMatrix.IsFlippedVertically;

        // At angle 0 only the vertical offset applies, and it drops to zero when the matrix is
        // flipped vertically.
        if (azimuth == 0)
        {
            if (rfix)
                result_x = result_x - 0;

            if (bfix)
            {
                hh = 0;
            }
        }
        else if (azimuth > 0 && azimuth <= 90)
        { 
        }
        else if (azimuth < 0 && azimuth >= -90)
        {
            result_x = charWidth * Math.Sin(radians);
            hh = -1.0 * charWidth * Math.Cos(radians);
            if (word.StartMatrix.IsFlippedVertically)
            { 
                result_x -= 0;
            }
        }
        else if (azimuth < -90 && azimuth >= -180)
        {
            // The angle is measured from -180, so -150 uses 30°. x becomes -w·sin(30°) = -0.5w, a
            // vertical flip brings x back to 0, and a horizontal flip makes hh w·cos(30°).
            double cirlength = 180d + azimuth;
            double magicrad = cirlength * Math.PI / 180d;

            hh = 0; 
            result_x = -charWidth * Math.Sin(magicrad);
            if (word.StartMatrix.IsFlippedVertically)
            {
                result_x += (charWidth * Math.Sin(magicrad));
            }
            if (word.StartMatrix.IsFlippedHorizontally)
            {
                hh += charWidth * Math.Cos(magicrad);
            }
        }
        else if (azimuth < -180 && azimuth >= -270)
        {
            result_x = 0; 
            hh = 0;
        }
        // The offset adds to what the caller already holds, so calls can build up a running
        // position.
        resX = resX + result_x;
        resY = resY + hh;
    }

    /// <summary>
    /// Maps page coordinates to screen coordinates in place. x is shifted by BoxLeft and scaled by
    /// ScaleX; y is flipped against RotatedHeight and scaled by ScaleY. Example: BoxLeft 10, ScaleX
    /// 2 turns x 25 into 30; RotatedHeight 800, ScaleY 2 turns y 700 into 200. Null passes through.
    /// </summary>
    private double[] ToScreenBounds(double[] location)
    {
        if (location == null) return null;
        location[0] = (location[0] - BoxLeft) * ScaleX;
        location[2] = (location[2] - BoxLeft) * ScaleX;
        location[1] = (RotatedHeight - location[1]) * ScaleY;
        location[3] = (RotatedHeight - location[3]) * ScaleY;
        return location;
    }
    /// <summary>
    /// Same mapping as ToScreenBounds for a BoundingBox, changed in place and returned; null gives
    /// null.
    /// </summary>
    private BoundingBox ToScreenRect(BoundingBox ci)
    {
        if (ci == null) return null;
        ci.Left = (ci.Left - BoxLeft) * ScaleX;
        ci.Right = (ci.Right - BoxLeft) * ScaleX;
        ci.Top = (RotatedHeight - ci.Top) * ScaleY;
        ci.Bottom = (RotatedHeight - ci.Bottom) * ScaleY;
        return ci;
    }
    private void ApplyZoomRange(double pdfItemsMaxGap)
    {
        AdvancePosition(1.0, 20);
    }

    /// <summary>
    /// Finds the index in [start,end] with the largest Pairs value, keeping the first one on ties
    /// because the test is strictly greater. It then adds that index to Lines once for each
    /// position in the range. Example: values 3,7,7 at 2..4 add index 3 three times. If no value is
    /// above zero, index 0 is added.
    /// </summary>
    private static void CollectTopIndices(int start, int end, ref ColumnData res)
    {
        int mostValues = 0;
        int currVal = 0;
        for (int i = start; i <= end; i++)
        {
            KeyValuePair<int, int> pair = res.Pairs[i];
            if (pair.Value > mostValues)
            {
                currVal = i;
                pair = res.Pairs[i];
                mostValues = pair.Value;
            }
        }
        for (int i = start; i <= end; i++)
        {
            res.Lines.Add(currVal);
        }
    }

    /// <summary>
    /// Returns the positions of cells whose Index is anything other than -1, in ascending order.
    /// Paragraph joining uses these to pair cells of adjacent rows.
    /// </summary>
    internal static List<int> GetOccupiedIndices(List<Cell> row)
    {
        List<int> indices = new List<int>();
        for (int i = 0; i < row.Count; i++)
        {
            if (row[i].Index != -1)
            {
                indices.Add(i);
            }
        }
        return indices;
    }

    internal partial struct AnnotationInfo
    {
        /// <summary>
        /// Backing fields for the annotation text properties below. Each property reads and writes
        /// its field directly and marks its getter with Persist.
        /// </summary>
        private string prefix;
        private string label;
        private string suffix;
        private string caption;
        private RectangleF bounds;
        public string Prefix { [Persist] get { return prefix; } set { prefix = value; } }
        public string Label { [Persist] get { return label; } set { label = value; } }
        public string Suffix { [Persist] get { return suffix; } set { suffix = value; } }
        public string Caption { [Persist] get { return caption; } set { caption = value; } }
    }
}

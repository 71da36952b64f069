/*
 * Turns rectangles found on a page into table structure: ComputeBoundaries grows seed rectangles
 * into the x limits of columns, SplitBlocks re-cuts header rectangles against the rectangles in
 * Boxes, and AlignRows repairs the row grid agxp. The grid is a list of CellRow objects whose
 * CellEntry.GroupKey holds a key into Items, with -1 marking an empty cell; GetItem,
 * FindNearestItem, RemoveEmptyRows and the AlignRows modes all read or edit these keys. When two
 * rows are joined, their cells are not copied but linked: a cell's Index in Items points to
 * another cell, and FollowLink walks those links to the end of a chain. DoubleRect.Tag serves as a
 * bool mark for rectangles already consumed or placed; ComputeBoundaries treats a null Tag as not
 * consumed, and SplitBlocks resets the tags it reads. Smaller helpers group the fragments of
 * GetFragments(ague) and compute union bounds of text segments.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Drawing;


/// <summary>
/// Analyzes a page for tables.
/// </summary>
internal partial class AnnotationRenderer : IDisposable
{
    #region Public properties and methods

    #region Debug

    /// <summary>
    /// for debugging purpose
    /// </summary>
    internal string Text
    {
        // Returns agyl's ToString() result without changing any state.
        get { return agyl.ToString(); }
    }



    #endregion

    /// <summary>
    /// Looks for a filled cell next to the given one, then anywhere in the row.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="column"></param>
    /// <returns></returns>
    private RenderCellInfo FindNearestItem(int row, int column)
    {
        // Requires row to be a valid index into agxp, because agxp[row] is read directly; column
        // may be any value. It tries column + 1, then column - 1, then scans the row from column
        // 0, and returns the first non-null GetItem result. It returns null when every cell of the
        // row is empty. Example: in a three-cell row, column 0 tries column 1 only, because column
        // - 1 would be negative, and then scans columns 0, 1 and 2.
        RenderCellInfo found = null;

        // The right neighbour is tried only when column is not the last index of the row.
        if (column < agxp[row].Count - 1)
            found = GetItem(row, column + 1);

        if (found == null && column > 0)
            found = GetItem(row, column - 1);

        if (found != null)
            return found;

        // The scan also revisits the cell at column and the neighbours already tried. They return
        // null again and are passed over.
        for (int index = 0; index < agxp[row].Count; index++)
        {
            found = GetItem(row, index);
            if (found != null)
                return found;
        }

        return found;
    }

    /// <summary>
    /// Only available in PDF extractor builds.
    /// </summary>
    /// <param name="row"></param>
    /// <param name="column"></param>      	
    internal bool RequirePdfExtractor(int row, int column)
    {
        // Always throws PdfException, so no call ever returns a value.
        throw new PdfException("This function should be used with PDFEXTRACTOR define only");
    }

    /// <summary>
    /// Keeps the values right of the origin, dropping the ones near an already kept value.
    /// </summary>
    /// <param name="values"></param>
    /// <returns></returns>
    private List<double> DistinctValues(List<double> values)
    {
        // Keeps the first value of each cluster of near values, in input order. A value below aguk
        // is dropped. A value is kept only when no value kept so far satisfies
        // NearValueMatcher.IsNear with the new value as Target, so the result depends on the order
        // of the input. An empty list gives an empty list.
        List<double> distinct = new List<double>();
        double minimum = aguk;

        for (int i = 0; i < values.Count; i++)
        {
            // A fresh matcher per value carries that value as Target into the Exists predicate.
            NearValueMatcher matcher = new NearValueMatcher();
            matcher.Target = values[i];

            if (matcher.Target < minimum)
                continue;

            if (!distinct.Exists(new Predicate<double>(matcher.IsNear)))
                distinct.Add(matcher.Target);
        }

        return distinct;
    }



    /// <summary>
    /// Returns the rectangular which bounds the current table.
    /// </summary>
    public RectangleF LastBounds
    {
        // Unlike SpanBounds and SideBounds, no union is computed here; the bounds come straight
        // from lastBox.
        get { return lastBox.AsRectangleF; }
    }

    /// <summary>
    /// Returns the rectangular which bounds the region of interest.
    /// </summary>
    public RectangleF SpanBounds
    {
        get
        {
            // The union covers every segment of Previous for which GetBounds2 returns a rectangle;
            // UnionBounds describes the empty case.
            return UnionBounds(Previous);
        }
    }

    /// <summary>
    /// Returns the rectangular which bounds the learning phrase.
    /// </summary>
    public RectangleF SideBounds
    {
        get
        {
            // Works the same way as SpanBounds, but over Finished.
            return UnionBounds(Finished);
        }
    }

    /// <summary>
    /// Get squares from a container
    /// </summary>
    /// <param name="container"></param>
    /// <returns></returns>
    private RectangleF UnionBounds(List<TextSegment> container)
    {
        // The extremes start at the opposite ends of the double range, so the first segment's
        // bounds replace them. When container is null or empty, or GetBounds2 returns null for
        // every segment, these untouched extremes are passed into DoubleRect, giving a left of
        // Double.MaxValue and a right of Double.MinValue.
        double xlb = Double.MaxValue;
        double ylb = Double.MaxValue;
        double xrb = Double.MinValue;
        double yrb = Double.MinValue;


        if (container != null)
        {
            foreach (TextSegment g in container)
            {
                DoubleRect h = GetBounds2(g, false); //get the bounding box of this symbol
                if (h != null)
                {
                    xlb = Math.Min(xlb, h.Left);
                    xrb = Math.Max(xrb, h.Right);
                    ylb = Math.Min(ylb, h.Top);
                    yrb = Math.Max(yrb, h.Bottom);
                }
            }
        }

        // Example: segments spanning x 10..30 and 20..50, with tops 5 and 8 and bottoms 12 and 15,
        // give left 10, top 5, right 50 and bottom 15.
        DoubleRect f = new DoubleRect(xlb, ylb, xrb, yrb);
        return f.AsRectangleF;
    }

    /// <summary>
    /// Method for generating the column boundaries. It studies the candidates and groups them with heuristic methods.
    /// </summary>
    /// <param name="columns"></param>
    /// <param name="insertEvenProblematicColumns"></param>
    /// <param name="indexOfLastColumn"></param>
    /// <returns></returns>
    private double[] ComputeBoundaries(List<List<DoubleRect>> columns, bool insertEvenProblematicColumns, int indexOfLastColumn)
    {

        // Grows a list of seed rectangles (lines) into column limits. Tag = true marks a candidate
        // as consumed. Despite its name, lastUnprocessedIndex counts consumed candidates, and it
        // is compared with allCandidatesCount to tell whether any remain. Each pass of the main
        // loop rebuilds extraction from all current lines and widens each line with unconsumed
        // candidates from the other columns. When insertEvenProblematicColumns is true, the pass
        // then appends the first unconsumed candidate as a new line and repeats. The number and
        // meaning of the returned x positions depend on agve.
        List<double> extraction = new List<double>();

        int lastUnprocessedIndex = 0;
        // direction stays None unless the Ascending branch runs, and with None the merge walk
        // covers every column.
        SnapDirection direction = SnapDirection.None;

        #region Multicol detect correction

        // In the Ascending case the seed column splits the columns into two sides. The side
        // containing the seed is tagged up front, so only the other side can be merged into the
        // lines. The test compares the top of the seed column's first rectangle with agul + biev /
        // 2.
        if (Ascending && indexOfLastColumn >= 0)
        {
            //Is the header above the middle?

            if (columns[indexOfLastColumn][0].Top < agul + biev / 2d)
            {
                // With ProcessNotBefore, columns 0..indexOfLastColumn are tagged, and the merge
                // walk later runs upward from indexOfLastColumn, so only the untagged columns
                // after it are reached.
                direction = SnapDirection.ProcessNotBefore;

                //Yes, mark all items <= indexOfLastColumn as processed
                for (int col = indexOfLastColumn; col >= 0; col--)
                {
                    List<DoubleRect> colItems = columns[col];
                    foreach (DoubleRect item in colItems)
                    {
                        item.Tag = true;
                    }
                    // Each tagged rectangle adds one to the consumed count, which keeps the later
                    // comparison with allCandidatesCount consistent.
                    lastUnprocessedIndex += colItems.Count;
                }
            }
            else
            {
                // ProcessNotAfter mirrors the branch above: columns from indexOfLastColumn to the
                // end are tagged, and the merge walk runs downward to column 0.
                direction = SnapDirection.ProcessNotAfter;

                //Mark all items >= indexOfLastColumn as processed
                for (int col = indexOfLastColumn; col < columns.Count; col++)
                {
                    List<DoubleRect> colItems = columns[col];
                    foreach (DoubleRect item in colItems)
                    {
                        item.Tag = true;
                    }
                    lastUnprocessedIndex += colItems.Count;
                }
            }
        }

        # endregion

        //Sort Potential lines from Left to Right.
        List<DoubleRect> allCandidates = new List<DoubleRect>();
        // allCandidates holds the same rectangle objects as columns, so a tag set through either
        // list is seen in both.
        foreach (List<DoubleRect> column in columns)
        {
            foreach (DoubleRect x in column)
            {
                allCandidates.Add(x);
            }
        }

        // The order given by SnapRectComparer decides which candidate seeds the lines when no seed
        // column is given. It also decides which unconsumed candidate is taken first when missing
        // lines are added.
        allCandidates.Sort(new SnapRectComparer());

        int allCandidatesCount = allCandidates.Count;



        #region Special case. Try to test the case where we didn't found any candidates. (The biggest chance is the first table, but sometimes it is the second)



        List<DoubleRect> lines = null;

        // With a negative indexOfLastColumn, the first sorted candidate becomes the only seed,
        // which requires columns to hold at least one rectangle. Forcing
        // insertEvenProblematicColumns to true makes the main loop keep adding candidates until
        // every one is consumed.
        if (indexOfLastColumn < 0)
        {
            lines = new List<DoubleRect>();


            DoubleRect ligne = allCandidates[0];
            ligne.Tag = true;

            lines.Add(ligne);
            lastUnprocessedIndex++;
            insertEvenProblematicColumns = true;
        }
        else //default 
        {
            // lines is the seed column's own list object. lines.Add further down therefore appends
            // to columns[indexOfLastColumn], and the widened Left and Right values are written
            // into the caller's rectangles.
            lines = columns[indexOfLastColumn]; //the first vertical line we have found
        }
        #endregion

        // loop counts the missing lines added and caps the number of passes at 999999999.
        int loop = 0;

        #region Main loop
        while (true)
        {
            // extraction is rebuilt from scratch on each pass, but the lines keep the Left and
            // Right values written in earlier passes, so the widening adds up from pass to pass.
            extraction.Clear();
            int lineCount = lines.Count; //effectively number of line candidates

            for (int row = 0; row < lineCount; row++)
            {
                DoubleRect line = lines[row]; //line N

                #region Handle behavior when there is no column on the left. (Extend to left.)
                // This stretch runs only when insertEvenProblematicColumns is false, and in that
                // case the main loop makes a single pass. The first line gets Left 0 while its
                // Right stays as it is. Each middle line reaches to one unit before the next
                // line's Left, and the last line extends to double.MaxValue. Example: lines at
                // Left 10, 60 and 120 give the first line Left 0, the second Right 119 and the
                // third Right double.MaxValue. A single line only gets Left 0.
                if (!insertEvenProblematicColumns)
                {
                    //if no left item, set it to the left
                    if (row == 0)
                    {
                        line.Left = 0;
                    }
                    else if (row < lineCount - 1)
                    {
                        DoubleRect columnN = lines[row + 1];
                        line.Right = columnN.Left - 1; //stretch to N+1 position
                    }
                    else
                    {
                        line.Right = double.MaxValue;
                    }
                }
                #endregion

                #region Merge close candidates of the other columns
                // The default walk covers all columns from 0 upward. The two Process directions
                // start at the seed column and walk away from the side that was tagged earlier.
                int iMin = 0;
                int iMax = columns.Count;
                int inc = 1;

                if (direction == SnapDirection.Left)
                {
                    iMin = columns.Count - 1;
                    iMax = 0;
                    inc = 1;
                }
                else if (direction == SnapDirection.ProcessNotBefore)
                {
                    iMin = indexOfLastColumn;
                    inc = 1;
                }
                else if (direction == SnapDirection.ProcessNotAfter)
                {
                    // With inc -1 and iMax -1, the walk ends after column 0.
                    iMin = indexOfLastColumn;
                    inc = -1;
                    iMax = -1;
                }

                for (int i = iMin; i != iMax; i += inc)
                {
                    // The seed column is skipped because its rectangles are the lines being
                    // widened.
                    if (indexOfLastColumn < 0 || indexOfLastColumn != i)
                    {
                        List<DoubleRect> cont = columns[i];
                        for (int j = 0; j < cont.Count; j++)
                        {
                            DoubleRect line2 = cont[j];
                            // Only untagged candidates are considered, so each candidate widens at
                            // most one line: the first one it matches in row order.
                            if (line2.Tag == null || (bool)line2.Tag == false)
                            {
                                //we count the edges as a distance
                                double d = PdfHelpers.afbc(line2, line);
                                double d2 = PdfHelpers.afbc(line, line2);
                                // A candidate is merged when either afbc result, taken in both
                                // argument orders, exceeds agrr.
                                if (d > agrr || d2 > agrr)
                                {
                                    // Widening moves an edge only halfway toward the candidate.
                                    // Example: line Left 100 and candidate Left 90, comparing
                                    // Less, give Left 95; line Right 200 and candidate Right 210,
                                    // comparing Greater, give Right 205. afae is given agrp * 0.01
                                    // as its tolerance argument.
                                    if (PdfHelpers.afae(line2.Left, line.Left, agrp * 0.01) == CompareResult.Less) //adjust position
                                    {
                                        line.Left = (line.Left + line2.Left) / 2;
                                    }

                                    if (PdfHelpers.afae(line2.Right, line.Right, agrp * 0.01) == CompareResult.Greater)
                                    {

                                        line.Right = (line.Right + line2.Right) / 2;

                                    }
                                    // Tagging and counting here take the candidate out of the pool
                                    // that the missing-line step searches.
                                    line2.Tag = true;
                                    lastUnprocessedIndex++;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Add a column limit for output

                // The first line always contributes its Left, and in the two modes that also keep
                // right edges it contributes its Right as well.
                if (extraction.Count == 0)
                {
                    extraction.Add(line.Left);

                    if (agve == AlignmentMode.OverlapWhereMinimumError || agve == AlignmentMode.NoFrontierOverlapping)
                    {
                        extraction.Add(line.Right);

                    }
                }
                else
                {
                    // Worked example with lines [10,50] and [60,100]. NoOverlapping yields 10, 60.
                    // OverlapWhereMinimumError yields 10, 50, 100. NoFrontierOverlapping yields
                    // 10, 55, 100, because the stored 50 is replaced by the midpoint (50 + 60) /
                    // 2. Any other agve value yields only 10.
                    switch (agve)
                    {
                        case AlignmentMode.NoOverlapping:
                            extraction.Add(line.Left);
                            break;


                        case AlignmentMode.OverlapWhereMinimumError:
                            extraction.Add(line.Right);
                            break;

                        case AlignmentMode.NoFrontierOverlapping:
                            //add half left here
                            extraction[extraction.Count - 1] = (extraction[extraction.Count - 1] + line.Left) / 2;
                            extraction.Add(line.Right);
                            break;
                        default:
                            break;
                    }
                }

                #endregion

            }

            #region Adding missing lines.
            //The goal here is to add lines skipped by the algorithm
            if (insertEvenProblematicColumns && lastUnprocessedIndex < allCandidatesCount)
            {
                // This step runs only while the count says a candidate is still unconsumed. The
                // scan takes the first untagged candidate in sorted order, and if it finds none,
                // the loop ends.
                DoubleRect missing = null;
                foreach (DoubleRect line in allCandidates)
                {
                    if (line.Tag == null || (bool)line.Tag == false)
                    {
                        missing = line;
                        break;
                    }
                }

                if (missing == null)
                    break;

                missing.Tag = true;
                lastUnprocessedIndex++;

                // The new line goes at the end of lines rather than by position. Extraction order
                // therefore follows insertion order: seed lines first, then added candidates in
                // sorted order.
                lines.Add(missing);

                loop++;
                if (loop >= 999999999)
                    break;

                // The next pass recomputes extraction with the added line, which can now absorb
                // other candidates.
                continue;
            }

            #endregion

            // The loop exits here whenever no insertion is required, and the last pass's
            // extraction is returned.
            break;
        }
        #endregion

        return extraction.ToArray();
    }

    /// <summary>
    /// Counts the distinct left positions of a container.
    /// </summary>
    /// <param name="container"></param>
    /// <returns></returns>
    private int CountDistinctLeft(List<DoubleRect> container)
    {
        // Counts changes of Left between consecutive rectangles, using afae with tolerance agrp *
        // 0.01. It counts runs, so it counts distinct values only when the container is sorted. x_
        // starts at 0, so a first rectangle whose Left compares Equal to 0 is not counted.
        // Example: Lefts 10, 10, 20, 10 give 3. An empty container gives 0.
        int count = 0;
        double x_ = 0;

        for (int row = 0; row < container.Count; row++)
        {
            double x = container[row].Left;
            if (PdfHelpers.afae(x, x_, agrp * 0.01) != CompareResult.Equal)
            {
                count++;
                x_ = x; //the last one		
            }
        }

        return count;
    }


    /// <summary>
    /// Re-cuts the header rectangles in extraction against the rectangles in Boxes. It returns
    /// extraction unchanged when Clustering is Vertical or Disabled, when Boxes is null or empty,
    /// when extraction is empty, or when no data column survives the filtering. Otherwise it cuts a
    /// horizontal strip into data columns at the left edges of qualifying boxes, trims those
    /// columns and pairs them with header rectangles. The result is a new list that is sorted,
    /// merged and gap-filled, and the Tag of every rectangle in extraction is overwritten along the
    /// way.
    /// </summary>
    private List<DoubleRect> SplitBlocks(List<DoubleRect> extraction, DoubleRect bounds)
    {
        if (Clustering == BreakMode.Vertical || Clustering == BreakMode.Disabled)
            return extraction;

        if (Boxes != null)
        {
            //Find the data section

            if (Boxes.Count > 0 && extraction.Count > 0)
            {
                // dataRow, built by affo from the header rectangles, only supplies the vertical
                // span and the right edge used further down.
                DoubleRect dataRow = PdfHelpers.affo(extraction);

                // The strip runs horizontally from aguk to aguk + bieu and vertically over
                // dataRow's range.
                DoubleRect right = new DoubleRect(aguk, dataRow.Top, aguk + bieu, dataRow.Bottom);


                //go overs to make correct data
                //no more than amount of columns
                //force a match of the header to the columns


                //is the extraction beyond the size?
                List<DoubleRect> dataColumns = new List<DoubleRect>();

                double xtraction = right.Left;

                // ScaledSize() sets the width below which cut columns are discarded.
                double minWidth = ScaledSize();
                foreach (DoubleRect column in Boxes)
                {

                    // A box cuts the strip only when it overlaps the strip and afbf for the pair
                    // exceeds 60. Each cut spans from the previous cut position to the box's Left,
                    // with Min and Max keeping the width positive when a box lies left of the
                    // previous cut. The cut position advances even when the piece is too narrow
                    // and skipped. Example: with the cut at 100, boxes at Left 150 and 155 and
                    // minWidth 10, the first box keeps 100..150, the second drops 150..155, and
                    // the cut moves to 155.
                    if (right.OverlapsWith(column) && PdfHelpers.afbf(right, column) > 60)
                    {
                        //Create a new column if not overlap
                        DoubleRect extracted = new DoubleRect(Math.Min(xtraction, column.Left), right.Top, Math.Max(xtraction, column.Left), right.Bottom);

                        //shift the line
                        xtraction = column.Left;

                        if (extracted.Width < minWidth) //ignore very small column
                            continue;

                        dataColumns.Add(extracted);
                    }

                }
                //x+width , add other column at the end;
                if (dataColumns.Count > 0 && xtraction < right.Right)
                {
                    // The tail from the last cut to the strip's right edge is added only after at
                    // least one cut, and only when it is strictly wider than minWidth.
                    DoubleRect extracted = new DoubleRect(xtraction, right.Top, right.Right, right.Bottom);

                    if (extracted.Width > minWidth) //ignore very small column
                        dataColumns.Add(extracted);
                }

                // Sort uses DoubleRect's own ordering.
                dataColumns.Sort();

                // Each column's Right is pulled back to the next column's Left, but never below
                // its own Left, so an overlap leaves a zero-width column rather than a negative
                // one. Example: [100,160] followed by [150,200] becomes [100,150].
                for (int i = 0; i < dataColumns.Count - 1; i++)
                {
                    dataColumns[i].Right = Math.Max(dataColumns[i].Left, dataColumns[i + 1].Left);

                }


                //remove small column because of overlap appearance

                //remove simple matches
                for (int i = 0; i < dataColumns.Count - 1; )
                {
                    // i advances only when nothing is removed, so the column that slides into
                    // position i is tested against its new neighbour. The last column is not
                    // tested in this loop; narrow first and last columns are handled below.
                    if (dataColumns[i].Width < minWidth || dataColumns[i].HasSameBounds(dataColumns[i + 1]))
                    {
                        dataColumns.RemoveAt(i);
                    }
                    else
                        i++;
                }

                //Check verticalization of the problem
                if (dataColumns.Count > 0)
                {
                    //does it cut anothe
                    double firstNext = dataColumns[0].Right; //

                    // firstNext is the second column's Left, or the first column's own Right when
                    // it stands alone. The first column is kept only when afaf, called with agrp,
                    // reports firstNext as Greater than bounds.Left.
                    if (dataColumns.Count > 1)
                        firstNext = dataColumns[1].Left;

                    // When that check fails, the first column is dropped. The new first column is
                    // stretched left to bounds.Left only if it straddles bounds.Left and the
                    // following column, if there is one, ends right of bounds.Left.
                    if (CompareResult.Greater != PdfHelpers.afaf(firstNext, bounds.Left, agrp)) //swapped
                    {
                        //Remove if first & next do not align
                        dataColumns[0] = null;
                        dataColumns.RemoveAt(0);

                        if (dataColumns.Count > 0 && dataColumns[0].Left < bounds.Left && (dataColumns.Count == 1 || dataColumns[1].Right > bounds.Left) && bounds.Left < dataColumns[0].Right)
                            dataColumns[0].Left = bounds.Left;

                    }
                    else
                    {
                        //Put back if first and next aligned
                        if (dataColumns[0].Left < bounds.Left)
                        {
                            // In the kept case the same straddling rule extends the first column's
                            // Left to bounds.Left. Example: with bounds.Left 80, a first column
                            // [70,120] and a second column ending at 200, Left becomes 80.
                            if (dataColumns.Count == 1 || dataColumns[1].Right > bounds.Left)
                            {
                                if (dataColumns[0].Right > bounds.Left)
                                {
                                    dataColumns[0].Left = bounds.Left;
                                }
                            }
                        }
                    }

                    // Stretching and dropping can change the first column, so it is checked
                    // against minWidth again here.
                    if (dataColumns.Count > 0 && dataColumns[0].Width < minWidth)
                    {
                        dataColumns[0] = null;
                        dataColumns.RemoveAt(0);
                    }

                    if (dataColumns.Count > 0)
                    {
                        // The last column is removed when afaf, called with agrp, does not report
                        // its Left as Less than dataRow.Right. Its Right is handed to the new last
                        // column, so the span covered at the right end does not shrink.
                        DoubleRect columnLast = dataColumns[dataColumns.Count - 1]; //        data                           header

                        double xLast = columnLast.Left;

                        if (CompareResult.Less != PdfHelpers.afaf(xLast, dataRow.Right, agrp)) //swapped
                        {
                            double wl = columnLast.Right;
                            dataColumns.RemoveAt(dataColumns.Count - 1);
                            if (dataColumns.Count > 0)
                            {

                                //the new last item
                                dataColumns[dataColumns.Count - 1].Right = wl;
                            }

                        }
                    }
                }

                //remove simple matches
                for (int i = 0; i < dataColumns.Count - 1; i++)
                {
                    //last item should not em 
                    if (dataColumns[i + 1].Left - 1.1 > dataColumns[i].Right)
                    {

                        // A gap is closed only when it exceeds 1.1 units, and the Right is then
                        // set one unit before the next Left. Example: Right 40 with next Left 45
                        // becomes 44. Right 43.95 with next Left 45 stays as it is, since 45 - 1.1
                        // = 43.9 is not greater than 43.95.
                        dataColumns[i].Right = dataColumns[i + 1].Left - 1;
                    }
                }

                // With no data columns left, the header rectangles are returned exactly as they
                // came in.
                if (dataColumns.Count == 0)
                    return extraction;

                //Reorganize the space to keep all items by priority
                foreach (DoubleRect gol in dataColumns)
                {
                    // From here Tag means placed in the corrected list, for data columns and
                    // header rectangles alike. The bool casts below depend on every one of them
                    // having been set here.
                    gol.Tag = false;
                }

                foreach (DoubleRect gol in extraction)
                {
                    gol.Tag = false;
                }

                List<DoubleRect> correctedExtraction = new List<DoubleRect>();
                // Each untagged data column is paired with the first untagged header rectangle for
                // which afbc is positive. Three outcomes are tried in order: union the two, split
                // the header at the data column, or keep the part of the data column left of the
                // header. The first two tag both rectangles; the third tags only the data column.
                foreach (DoubleRect data in dataColumns)
                {
                    if (!(bool)data.Tag)
                    {
                        for (int i2 = 0; i2 < extraction.Count; i2++)
                        {
                            DoubleRect headerElement = extraction[i2];
                            if ((bool)headerElement.Tag == false)
                            {
                                DoubleRect next = i2 < extraction.Count - 1 ?
                                    extraction[i2 + 1] : null;

                                if (PdfHelpers.afbc(data, headerElement) > 0)
                                {
                                    // The union case requires data.Left not to be Greater than the
                                    // header's Left under afae with agrp * 0.01, and the next
                                    // header, if any, to start right of data.Left. The union is
                                    // clipped to end at the next header's Left. Example: data
                                    // [90,150], header [100,140] and next header Left 145 give
                                    // [90,145]. If the next header starts at or before data.Left,
                                    // control falls through to the tests below.
                                    if (PdfHelpers.afae(data.Left, headerElement.Left, agrp * 0.01) != CompareResult.Greater) //[D]  [.]  
                                    {
                                        if (next == null || next.Left > data.Left)
                                        {
                                            //Extract data left and modify existing data
                                            DoubleRect dataBefore = data.Union(headerElement);

                                            data.Tag = true;
                                            headerElement.Tag = true;

                                            if (next != null && next.Left < dataBefore.Right)
                                                dataBefore.Right = next.Left;

                                            correctedExtraction.Add(dataBefore);
                                            break;
                                        }
                                    }
                                    // In the split case the header keeps its part left of
                                    // data.Left, and a clone of the whole data column follows it.
                                    // Example: header [50,120] and data [100,160] give [50,100]
                                    // and [100,160].
                                    if (headerElement.Left < data.Left)
                                    {
                                        //Add left item
                                        //[.] [D]
                                        DoubleRect leftColumn = headerElement.Clone();
                                        leftColumn.Right = data.Left;
                                        correctedExtraction.Add(leftColumn);
                                        correctedExtraction.Add(data.Clone());
                                        data.Tag = true;
                                        headerElement.Tag = true;


                                        break;
                                    }
                                    else if (headerElement.Right >= data.Left)
                                    {
                                        // This case is reached when the header starts at or right
                                        // of data.Left. Only the part of the data column left of
                                        // the header is added, and only when it is wider than
                                        // minWidth. The header stays untagged and can still pair
                                        // with a later data column. If the part is too narrow, the
                                        // scan moves on to the next header.
                                        DoubleRect afterData = data.Clone();
                                        afterData.Right = headerElement.Left;
                                        if (afterData.Width > minWidth)
                                        {
                                            correctedExtraction.Add(afterData);
                                            data.Tag = true;
                                            break;
                                        }

                                    }
                                }
                            }
                        }
                    }
                }

                //repair loss

                foreach (DoubleRect ff in dataColumns)
                {
                    // Columns from either list that found no partner are added as clones, so no
                    // span is lost.
                    if (!(bool)ff.Tag)
                    {
                        correctedExtraction.Add(ff.Clone());
                    }
                }

                foreach (DoubleRect gol in extraction)
                {
                    if (!(bool)gol.Tag)
                        correctedExtraction.Add(gol.Clone());
                }

                // After sorting with CoarseRectComparer, MergeOverlaps collapses duplicates and
                // close neighbours. The gap fill then makes each column end one unit before the
                // next begins, which also trims any overlap left by the merge.
                correctedExtraction.Sort(new CoarseRectComparer());

                //Redo simple matching
                correctedExtraction = MergeOverlaps(correctedExtraction);
                for (int i = 0; i < correctedExtraction.Count - 1; i++)
                {
                    //Fill gaps
                    correctedExtraction[i].Right = correctedExtraction[i + 1].Left - 1;
                }


                return correctedExtraction;

            }
        }

        // Reached when Boxes is null, or when Boxes or extraction is empty.
        return extraction;

    }

    /// <summary>
    /// Works in place on the given list and returns that same list. For equal neighbours
    /// (HasSameBounds) the first is dropped. Neighbours that IsCloseTo reports as close are
    /// replaced by their union at position i + 1. In both cases i does not advance, so the result
    /// is compared with its next neighbour. Example: if A is close to B and the union is close to
    /// C, one rectangle covering all three remains. Only adjacent pairs are compared, so the input
    /// order matters.
    /// </summary>
    private List<DoubleRect> MergeOverlaps(List<DoubleRect> columns)
    {
        for (int i = 0; i < columns.Count - 1; )
        {
            bool comprised = columns[i].HasSameBounds(columns[i + 1]);

            if (comprised)
            {
                columns.RemoveAt(i);
                continue;
            }


            bool overlap = columns[i].IsCloseTo(columns[i + 1]);

            if (!overlap)
            {
                i++;
                continue;
            }

            DoubleRect current = columns[i];
            DoubleRect next = columns[i + 1];

            next = next.Union(current);
            columns[i + 1] = next;
            columns.RemoveAt(i);

        }

        return columns;
    }

    /// <summary>
    /// Repairs the row grid agxp in one of two ways: by moving a cell key up into an empty cell
    /// above, or by linking the cells of two rows. Rows left empty or marked as merged are then
    /// removed. Linking sets the Index of the cell found by FollowLink at the end of one cell's
    /// chain to the other cell's key. Mode picks the strategy; a grid with exactly one row is left
    /// as it is, and any other Mode does nothing.
    /// </summary>
    private void AlignRows()
    {

        if (agxp.Count == 1)
        {
            return;
        }

        switch (Mode)
        {
            case LayoutMode.ProcessHorizontal:
                {
                    #region Filter weak horizontal
                    // Passes repeat until a pass changes nothing; int.MaxValue only bounds the
                    // count.
                    for (int pass = 0; pass < int.MaxValue; pass++)
                    {
                        int countFound = agxp.Count;

                        List<bool> errors = new List<bool>();
                        // errors[j] holds HasCell for rows j and j + 1 and is recomputed from
                        // scratch on each pass. With fewer than two rows the list is empty and the
                        // method returns.
                        for (int j = 0; j < countFound - 1; j++)
                        {
                            bool s = HasCell(j, j + 1); //any difference for row
                            errors.Add(s);
                        }

                        if (errors.Count == 0)
                            return;

                        bool found = false;
                        int errorIndex = 0;
                        int rowIndex = 0;

                        while (rowIndex < countFound - 1)
                        {
                            int nextIndex = rowIndex + 1;
                            // errors is kept in step with the rows, so after a RemoveAt the new
                            // pair is tested again.
                            bool hasError = errors[errorIndex++];
                            bool removeRow = false;

                            // For a flagged pair each column position is handled on its own. A key
                            // below an empty cell moves up, and two keys in the same position are
                            // linked, with the end of the upper cell's chain pointing at the lower
                            // key. Either way the lower cell is emptied. row2[hx] is read for
                            // every position of row1, so both rows must have at least as many
                            // cells as row1.
                            if (hasError)
                            {
                                CellRow row1 = agxp[rowIndex];
                                CellRow row2 = agxp[nextIndex];

                                bool repaired2 = false;

                                //Make hole match or correct spurious
                                for (int hx = 0; hx < row1.Count; hx++)
                                {
                                    int id1 = row1[hx].GroupKey;
                                    int id2 = row2[hx].GroupKey;

                                    if (id1 == -1)
                                    {
                                        if (id2 != -1)
                                        {
                                            row1[hx].GroupKey = row2[hx].GroupKey; //1->2
                                            row2[hx].GroupKey = -1;
                                            repaired2 = true;

                                            found = true;
                                        }
                                    }
                                    else if (id2 != -1)
                                    {
                                        //remove bad id1
                                        RenderCellInfo repare = Items[id1];
                                        // Going through FollowLink means an already linked cell
                                        // gets the new link at the end of its chain, and its
                                        // existing link is kept.
                                        if (repare.Index > -1)
                                            repare = FollowLink(repare);
                                        repare.Index = id2;
                                        row2[hx].GroupKey = -1;
                                        repaired2 = true;
                                    }
                                }

                                if (repaired2)
                                {
                                    found = true;
                                    agxp[rowIndex] = row1;
                                    agxp[nextIndex] = row2;

                                    removeRow = true;

                                    // A lower row whose every key is now -1 has been fully
                                    // absorbed and is removed.
                                    foreach (CellEntry element in row2)
                                    {
                                        if (element.GroupKey > -1)
                                        {
                                            removeRow = false;
                                            break;
                                        }
                                    }

                                    if (removeRow)
                                    {
                                        //remove row as there is not more content it seems
                                        agxp.RemoveAt(nextIndex);
                                        countFound--;
                                        // The flag just read for the removed pair is dropped. The
                                        // flag that described the removed row and the row after it
                                        // is replaced by HasCell for rowIndex and the row that now
                                        // follows it. rowIndex does not advance, so the same upper
                                        // row is tested against its new neighbour. Example: with
                                        // rows 0, 1, 2 and row 1 removed, errors keeps one entry,
                                        // HasCell(0, 1), computed against the new row 1.
                                        errors.RemoveAt(--errorIndex);
                                        if (nextIndex < countFound)
                                            errors[errorIndex] = HasCell(rowIndex, nextIndex);
                                    }
                                }
                            }

                            if (!removeRow)
                            {
                                rowIndex++;
                            }
                        }

                        if (found == false)
                        {
                            break;
                        }
                    }
                    #endregion
                }
                break;

            case LayoutMode.ProcessVertical:
                {
                    #region Filter vertical

                    // Each pass walks every column position from Boundaries and every adjacent row
                    // pair. After a pass with any repair, rows holding no key are removed, and
                    // passes repeat until one pass repairs nothing.
                    for (int pass = 0; pass < int.MaxValue; pass++)
                    {
                        bool found = false;

                        int columnCount = Boundaries.Count;
                        for (int coli = 0; coli < columnCount; coli++)
                        {
                            // countFound comes from TableCount for each column, while the rows
                            // themselves are indexed through agxp.
                            int countFound = TableCount; //row.Count

                            //Build error matrix
                            List<bool> Errors = new List<bool>();

                            List<bool> ErrorsNextAbsent = new List<bool>();

                            for (int j = 0; j < countFound - 1; j++)
                            {
                                //select two 
                                bool s = HasSpan(j, j + 1, coli, coli, coli, coli);
                                Errors.Add(s);
                                s = RequirePdfExtractor(j, j + 1);
                                ErrorsNextAbsent.Add(s);
                            }


                            #region Search for differences then fix them.
                            //Search the problematic cells.
                            for (int j = 0; j < countFound - 1; j++)
                            {
                                bool repaired = false;

                                CellRow row1 = agxp[j];
                                CellRow row2 = agxp[j + 1];

                                //select two 
                                int id1 = row1[coli].GroupKey;
                                int id2 = row2[coli].GroupKey;


                                // An empty upper cell takes the lower key when ErrorsNextAbsent[j]
                                // is set. If that flag is not set, the key can still move up below
                                // when Errors[j] is set.
                                if (id1 == -1)
                                {
                                    if (id2 == -1)
                                    {
                                        continue;
                                    }

                                    if (ErrorsNextAbsent[j])
                                    {
                                        row1[coli].GroupKey = row2[coli].GroupKey;
                                        row2[coli].GroupKey = -1;
                                        repaired = true;
                                    }

                                }


                                // For a flagged pair with a lower key, an empty upper cell takes
                                // the key; otherwise the two keys are linked through FollowLink,
                                // as in the horizontal mode. In both cases the lower cell is
                                // emptied.
                                if (!repaired && Errors[j] && id2 != -1)
                                {
                                    if (id1 == -1)
                                    {
                                        row1[coli].GroupKey = row2[coli].GroupKey;
                                        row2[coli].GroupKey = -1;
                                        repaired = true;
                                    }
                                    else
                                    {
                                        //remove bad id1
                                        RenderCellInfo repare = Items[id1];
                                        if (repare.Index > -1)
                                            repare = FollowLink(repare);

                                        repare.Index = id2;
                                        row2[coli].GroupKey = -1;
                                        repaired = true;
                                    }
                                }

                                if (repaired)
                                {
                                    agxp[j] = row1;
                                    agxp[j + 1] = row2;

                                    found = true;
                                }
                            }
                            #endregion
                        }

                        if (found)
                        {
                            //Remove rows without content
                            for (int r = TableCount - 1; r >= 0; r--)
                            {
                                // Rows are scanned from the bottom, so RemoveAt does not shift
                                // rows that are still to be checked.
                                CellRow candidate = agxp[r];
                                bool empty = true;

                                foreach (CellEntry element in candidate)
                                {
                                    if (element.GroupKey > -1)
                                    {
                                        empty = false;
                                        break;
                                    }
                                }

                                if (empty)
                                {
                                    agxp.RemoveAt(r);
                                }
                            }
                        }

                        if (found == false)
                        {
                            break;
                        }
                    }

                    #endregion
                }
                break;

            case LayoutMode.ProcessAll:
                {
                    #region Filter horizontal type using neighbouring verification


                    // Computes the HasCell flags once, then makes two passes over adjacent pairs
                    // with the same merge test. The first pass collects the average vertical
                    // distance between pairs that stay apart. The second pass merges pairs, and
                    // also refuses merges whose cells lie too far apart compared with that
                    // average. Merged rows are marked with IsSorted and removed at the end.
                    List<bool> Errors = new List<bool>();


                    for (int j = 0; j < agxp.Count - 1; j++)
                    {
                        bool s = HasCell(j, j + 1);
                        Errors.Add(s);
                    }

                    if (Errors.Count == 0)
                        return;

                    #region Measure the spacing of the rows

                    // Each row with filled cells gives the average Top of those cells. The first
                    // measured row only records previousTop, and the value it writes into
                    // rowSpacing is replaced at the second row by the distance between the two
                    // averages. From the third row on, a spacing within 10 percent of rowSpacing
                    // is averaged in; any other spacing marks the rows as irregular. Example:
                    // averages 100, 120 and 141 give spacings 20 and 21; since |21 - 20| = 1 < 2,
                    // rowSpacing becomes 20.5.
                    double rowSpacing = -1;
                    double previousTop = -1;
                    int measuredRows = 0;
                    int previousCount = -1;
                    bool regular = true;

                    for (int r = 0; r < agxp.Count; r++)
                    {
                        CellRow current = agxp[r];
                        List<int> used = GroupIndicesByKey(current);
                        double sumTop = 0;
                        int count = 0;

                        for (int u = 0; u < used.Count; u++)
                        {
                            int id = current[used[u]].GroupKey;
                            RenderCellInfo cell = Items[id];
                            sumTop += cell.RenderingCell.Top;
                            count++;
                        }

                        // A sharp drop in cell count also marks the rows as irregular: a previous
                        // row with more than 6 cells followed by one with more than 3 fewer. Rows
                        // with no filled cells reach this check too, with count 0. Example: 8
                        // cells then 4 is irregular, while 8 then 5 is not.
                        if (previousCount > 6 && previousCount - count > 3)
                        {
                            regular = false;
                            break;
                        }

                        if (count > 0)
                        {
                            double averageTop = sumTop / count;

                            if (measuredRows == 0)
                            {
                                rowSpacing = averageTop;
                            }
                            else if (measuredRows == 1)
                            {
                                rowSpacing = Math.Abs(averageTop - previousTop);
                            }
                            else
                            {
                                double spacing = Math.Abs(averageTop - previousTop);
                                if (Math.Abs(spacing - rowSpacing) < rowSpacing * 0.1f)
                                {
                                    rowSpacing = (rowSpacing + spacing) / 2;
                                }
                                else
                                {
                                    regular = false;
                                    break;
                                }
                            }

                            previousTop = averageTop;
                            previousCount = count;
                            measuredRows++;
                        }
                    }

                    //Evenly spaced rows need no repair
                    if (measuredRows > 2 & regular)
                    {
                        // More than two measured rows at a steady spacing clear every flag, so
                        // neither pass below merges anything.
                        for (int k = 0; k < Errors.Count; k++)
                        {
                            Errors[k] = false;
                        }
                    }

                    #endregion

                    #region Average distance between rows that stay apart

                    double gapSum = 0;
                    int gapCount = 0;
                    double averageGap = 0;
                    // anchor is the first row of a run of merged pairs. Later pairs in the run
                    // measure against that row and link to it instead of the current row.
                    int anchor = -1;

                    for (int j = 0; j < agxp.Count - 1; j++)
                    {
                        if (Errors[j])
                        {
                            CellRow reference = anchor != -1 ? agxp[anchor] : agxp[j];
                            CellRow current = agxp[j];
                            CellRow next = agxp[j + 1];

                            List<int> currentUsed = GroupIndicesByKey(current);
                            List<int> nextUsed = GroupIndicesByKey(next);

                            // The merge test has four parts. current must have at least as many
                            // filled positions as next when current.IsSorted is true, and more
                            // than next otherwise. Every filled position of next must also be
                            // filled in current. An unsorted current with 6 or more cells and at
                            // most 2 more than next is refused. When aguy is set, paired cells
                            // must agree on Source.bicc.aftp. Example: an unsorted current with 7
                            // cells and a next row with 5 is refused, since 7 - 5 = 2; with 4
                            // cells in next, the pair passes this part.
                            bool sorted = current.IsSorted;
                            bool merge = sorted ? currentUsed.Count >= nextUsed.Count : currentUsed.Count > nextUsed.Count;

                            if (merge)
                            {
                                foreach (int position in nextUsed)
                                {
                                    if (current[position].GroupKey == -1)
                                    {
                                        merge = false;
                                        break;
                                    }
                                }
                            }

                            if (merge && !sorted && currentUsed.Count >= 6 && currentUsed.Count - nextUsed.Count <= 2)
                                merge = false;

                            if (merge && aguy)
                            {
                                for (int u = 0; u < nextUsed.Count; u++)
                                {
                                    int position = nextUsed[u];
                                    RenderCellInfo first = Items[current[position].GroupKey];
                                    RenderCellInfo second = Items[next[position].GroupKey];
                                    if (first.Source.bicc.aftp != second.Source.bicc.aftp)
                                    {
                                        merge = false;
                                        break;
                                    }
                                }
                            }

                            // A pair that will not merge contributes the average absolute Top
                            // distance over the positions filled in both the reference row and
                            // next. anchor is reset here, but reference was chosen before the
                            // reset.
                            if (!merge)
                            {
                                anchor = -1;
                                double distance = 0;
                                int pairs = 0;

                                for (int c = 0; c < reference.Count; c++)
                                {
                                    if (reference[c].GroupKey != -1 && next[c].GroupKey != -1)
                                    {
                                        RenderCellInfo top = Items[reference[c].GroupKey];
                                        RenderCellInfo bottom = Items[next[c].GroupKey];
                                        distance += Math.Abs(top.RenderingCell.Top - bottom.RenderingCell.Top);
                                        pairs++;
                                    }
                                }

                                if (pairs > 0)
                                {
                                    gapSum += distance / pairs;
                                    gapCount++;
                                }
                            }
                            else if (anchor == -1)
                            {
                                anchor = j;
                            }
                        }
                        else
                        {
                            anchor = -1;
                        }
                    }

                    // averageGap stays 0 when no pair stayed apart or none shared a filled
                    // position, and a zero averageGap turns off the distance check in the merge
                    // pass.
                    if (gapCount > 0)
                        averageGap = gapSum / gapCount;

                    #endregion

                    #region Merge the rows

                    anchor = -1;

                    for (int j = 0; j < agxp.Count - 1; j++)
                    {
                        if (Errors[j])
                        {
                            // The merge pass repeats the test above in the same order and adds the
                            // gap check.
                            CellRow reference = anchor != -1 ? agxp[anchor] : agxp[j];
                            CellRow current = agxp[j];
                            CellRow next = agxp[j + 1];

                            List<int> currentUsed = GroupIndicesByKey(current);
                            List<int> nextUsed = GroupIndicesByKey(next);

                            bool sorted = current.IsSorted;
                            bool merge = sorted ? currentUsed.Count >= nextUsed.Count : currentUsed.Count > nextUsed.Count;

                            if (merge)
                            {
                                foreach (int position in nextUsed)
                                {
                                    if (current[position].GroupKey == -1)
                                    {
                                        merge = false;
                                        break;
                                    }
                                }
                            }

                            if (merge && !sorted && currentUsed.Count >= 6 && currentUsed.Count - nextUsed.Count <= 2)
                                merge = false;

                            if (merge && aguy)
                            {
                                for (int u = 0; u < nextUsed.Count; u++)
                                {
                                    int position = nextUsed[u];
                                    RenderCellInfo first = Items[current[position].GroupKey];
                                    RenderCellInfo second = Items[next[position].GroupKey];
                                    if (first.Source.bicc.aftp != second.Source.bicc.aftp)
                                    {
                                        merge = false;
                                        break;
                                    }
                                }
                            }

                            // With a known averageGap, a merge is refused when any moved cell's
                            // Top differs from its partner's by more than 0.7 times averageGap.
                            // Example: an averageGap of 20 allows differences up to 14.
                            if (merge && averageGap > 0)
                            {
                                for (int u = 0; u < nextUsed.Count; u++)
                                {
                                    int position = nextUsed[u];
                                    RenderCellInfo first = Items[current[position].GroupKey];
                                    RenderCellInfo second = Items[next[position].GroupKey];
                                    if (Math.Abs(first.RenderingCell.Top - second.RenderingCell.Top) > averageGap * 0.7f)
                                    {
                                        merge = false;
                                        break;
                                    }
                                }
                            }
                            else if (!merge)
                            {
                                // A pair refused by the count, position or aftp tests is merged
                                // after all when every filled position of next has a filled cell
                                // in current with exactly the same Top. A next row with no filled
                                // positions passes this trivially. This runs only when merge was
                                // already false, not when the gap check refused the merge.
                                int u = 0;
                                for (; u < nextUsed.Count; u++)
                                {
                                    int position = nextUsed[u];
                                    int currentId = current[position].GroupKey;
                                    int nextId = next[position].GroupKey;
                                    if (currentId < 0 || nextId < 0)
                                        break;

                                    RenderCellInfo first = Items[currentId];
                                    RenderCellInfo second = Items[nextId];
                                    if (Math.Abs(first.RenderingCell.Top - second.RenderingCell.Top) != 0)
                                        break;
                                }

                                //Same height on every cell
                                if (u == nextUsed.Count)
                                    merge = true;
                            }

                            // Merging links the chain end of the reference row's cell to next's
                            // key, for each filled position of next, and then marks next with
                            // IsSorted. That mark both queues next for removal and relaxes the
                            // count test when next becomes the current row of the following pair.
                            if (merge)
                            {
                                if (anchor == -1)
                                    anchor = j;

                                for (int u = 0; u < nextUsed.Count; u++)
                                {
                                    int position = nextUsed[u];
                                    int referenceId = reference[position].GroupKey;
                                    int nextId = next[position].GroupKey;

                                    RenderCellInfo repare = Items[referenceId];
                                    if (repare.Index > -1)
                                        repare = FollowLink(repare);
                                    repare.Index = nextId;
                                }

                                next.IsSorted = true;
                            }
                            else
                            {
                                anchor = -1;
                            }
                        }
                        else
                        {
                            anchor = -1;
                        }
                    }

                    #endregion

                    //Remove the merged rows
                    for (int r = agxp.Count - 1; r >= 0; r--)
                    {
                        // Removal runs from the bottom, so the indices of rows still to be checked
                        // stay valid.
                        if (agxp[r].IsSorted)
                        {
                            agxp.RemoveAt(r);
                        }
                    }

                    #endregion
                }
                break;
            default:
                break;
        }
    }






    /// <summary>
    /// Walks Index links through Items until it reaches a cell whose Index is -1 or lower, and
    /// returns that cell; a cell with no link is returned itself. Every chain must end for the walk
    /// to stop.
    /// </summary>
    private RenderCellInfo FollowLink(RenderCellInfo cell)
    {
        while (cell.Index > -1)
        {
            cell = Items[cell.Index];
        }


        return cell;
    }

    /// <summary>
    /// Remove missing rows.
    /// </summary>
    private void RemoveEmptyRows()
    {
        //Remove -1 row condition
        for (int j = 0; j < agxp.Count; j++)
        {
            // Removes only the leading rows of agxp that hold no key above -1, and stops at the
            // first row with any key, so empty rows further down stay. Stepping j back after
            // RemoveAt makes index 0 be tested again.
            bool NoID = true;
            foreach (CellEntry u in agxp[j])
            {
                if (u.GroupKey > -1)
                {
                    NoID = false;
                    break;
                }
            }

            if (NoID)
            {
                agxp[j].Clear();
                agxp.RemoveAt(j); //
                j = j - 1;
            }
            else
            {
                break;
            }
        }






    }


    #region Helper functions
    /// <summary>
    /// Verticalization
    /// </summary>
    /// <returns></returns>
    private int CountColumns()
    {
        // Counts groups of consecutive fragments from GetFragments(ague), starting a new group
        // wherever IsNewGroup says so. id is the zero-based index of the current group, and the
        // final increment turns it into a count. An empty fragment list returns -1, not 0.
        // Example: for fragments A, B, C where B is in A's group and C is not, id goes 0, 0, 1 and
        // the result is 2.
        int id = -1;

        RenderCellInfo currentCell = null;


        List<RenderCellInfo> columns = GetFragments(ague);


        // eff counts the fragments of the current group and is only tested for being non-zero.
        int eff = 0;

        for (int i = 0; i < columns.Count; ++i)
        {
            RenderCellInfo x = columns[i];
            if (IsNewGroup(id, x, currentCell))
            {
                id++;
                eff = 1;
            }
            else
            {
                eff++;
            }


            currentCell = x;

        }




        if (eff > 0)
        {
            id++;
        }

        return id;


    }

    private int CountItemsAt(int processColumn)
    {
        // Returns the number of fragments in the zero-based group processColumn, using the same
        // grouping as CountColumns. effective starts at -1, so the first fragment opens group 0,
        // and the scan stops once effective passes processColumn + 1. Example: group sizes 3, 2
        // and 4 with processColumn 1 give 2; a processColumn past the last group gives 0.
        int effective = -1;
        int count = 0;

        //if NA
        RenderCellInfo currentCell = null;

        foreach (RenderCellInfo x in GetFragments(ague))
        {
            if (effective > processColumn + 1)
                break;

            if (IsNewGroup(effective, x, currentCell))
            {
                effective++;
                if (processColumn == effective)
                    count++;
            }
            else
            {
                if (processColumn == effective)
                    count++;
            }

            currentCell = x;
        }
        return count;
    }

    /// <summary>
    /// Method for verifying if the candidate lines are effectively lines. IE: Two or more consecutive are not in the same coordonate system.
    /// </summary>
    /// <param name="effective"></param>
    /// <param name="rownext"></param>
    /// <param name="row"></param>
    /// <returns></returns>
    private bool IsNewGroup(int effective, RenderCellInfo rownext, RenderCellInfo row)
    {
        // A fragment opens a new group when there is no previous fragment or when
        // rownext.Source.agdb(row.Source) is false.
        if (row == null)
            return true;

        return !rownext.Source.agdb(row.Source);
    }

    /// <summary>
    /// Method for getting a real nth row. The cell object. (not the position of it in ExtractionColumns)
    /// </summary>
    /// <param name="index"></param>
    /// <param name="i"></param>
    /// <returns></returns>
    private RenderCellInfo ItemAtOffset(int index, int i)
    {
        // Returns the fragment at position index + i of GetFragments(ague), or null when that
        // position is past the end. Example: index 3 and i 2 read position 5.
        List<RenderCellInfo> values = GetFragments(ague);

        int pos = i + index;
        if (pos < values.Count)
        {
            return values[pos];
        }
        else
        {
            return null;
        }

    }

    /// <summary>
    /// Method for getting the element in the matrix. (A 1D box.)
    /// </summary>
    /// <param name="row"></param>
    /// <param name="column"></param>
    /// <returns></returns>
    public RenderCellInfo GetItem(int row, int column)
    {
        // Returns null when row or column is past the grid or the cell's key is -1; otherwise the
        // key is resolved through ahcw. Only the upper bounds are checked, so row and column must
        // not be negative.
        if (row <= agxp.Count - 1 && column <= agxp[row].Count - 1)
        {
            int id = GetCellIndex(row, column);
            if (id != -1)
            {
                RenderCellInfo cki = ahcw(id);
                return cki;
            }
        }
        return null;
    }

    private int GetCellIndex(int row, int column)
    {
        // The key -1 marks an empty cell throughout this class.
        return agxp[row][column].GroupKey;
    }



    #endregion

    public MatchResult ExtractText()
    {
        return BuildResult(true);
    }

    public MatchResult ExtractTextFor(string text)
    {
        return Find(text, true, false);
    }

    #endregion
}

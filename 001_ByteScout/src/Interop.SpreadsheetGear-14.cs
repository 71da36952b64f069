/// <summary>
/// Keeps a worksheet's list of row objects in step with the edits made to it: rows are grown on
/// access, inserted, deleted, moved, cloned and sorted, and option classes for saving and text
/// output sit alongside. Inserting and deleting keep three things aligned: each row's position in
/// the list, the SheetRow and Row numbers stored on rows and cells, and the row span of each entry
/// in worksheet.Shapes. Edits set boundsDirty and worksheet.BoundsStale, so the formatted-row
/// bounds are recomputed lazily on the next read of FirstFormatRow or LastFormatRow. Sorting either
/// reorders whole row objects with RowComparer, or, for a column slice, sorts key cells and swaps
/// cells into place while each cell's Row still names its source row, then renumbers.
/// </summary>
internal class RowComparer : System.Collections.IComparer
{
    private Collation firstCollation;
    private Collation secondCollation;
    private Collation thirdCollation;
    /// <summary>
    /// A column of -1 marks a key as unused. Compare skips it, so the single-key constructor leaves
    /// the second and third keys inactive.
    /// </summary>
    private int firstColumn = -1;
    private int secondColumn = -1;
    private int thirdColumn = -1;
    private RowReference firstReference = RowReference.Asc;
    private RowReference secondReference = RowReference.Asc;
    private RowReference thirdReference = RowReference.Asc;
    /// <summary>
    /// Passed unchanged to every CompareValues call, for all three keys alike.
    /// </summary>
    private bool sortFlag = true;

    public RowComparer(int column, RowReference reference, Collation collation, bool flag)
    {
        firstColumn = column;
        firstReference = reference;
        firstCollation = collation;
        sortFlag = flag;
    }

    public RowComparer(int column1, RowReference reference1, Collation collation1, int column2, RowReference reference2, Collation collation2, int column3, RowReference reference3, Collation collation3, bool flag)
    {
        firstColumn = column1;
        firstReference = reference1;
        firstCollation = collation1;
        secondColumn = column2;
        secondReference = reference2;
        secondCollation = collation2;
        thirdColumn = column3;
        thirdReference = reference3;
        thirdCollation = collation3;
        sortFlag = flag;
    }

    /// <summary>
    /// Compares two rows by up to three key columns in order: a later key is consulted only when
    /// every earlier active key compared equal. If no key is active, it returns 0 and every pair
    /// ties. Both arguments must be StyledRange; a failed cast is rethrown unchanged by the catch.
    /// </summary>
    int System.Collections.IComparer.Compare(object x, object y)
    {
        try
        {
            StyledRange left = (StyledRange)x;
            StyledRange right = (StyledRange)y;
            int result = 0;

            if (firstColumn > -1)
            {
                Cell leftCell = left[firstColumn];
                Cell rightCell = right[firstColumn];
                result = SortComparer.CompareValues(leftCell, rightCell, firstReference, firstCollation, sortFlag);
            }

            // A tie on the first key falls through to the second. Rows that differ in the first
            // key never reach this comparison.
            if (result == 0 && secondColumn > -1)
            {
                Cell leftCell = left[secondColumn];
                Cell rightCell = right[secondColumn];
                result = SortComparer.CompareValues(leftCell, rightCell, secondReference, secondCollation, sortFlag);
            }

            if (result == 0)
            {
                if (thirdColumn > -1)
                {
                    Cell leftCell = left[thirdColumn];
                    Cell rightCell = right[thirdColumn];
                    result = SortComparer.CompareValues(leftCell, rightCell, thirdReference, thirdCollation, sortFlag);
                }
            }

            return result;
        }
        catch (System.Exception)
        {
            throw;
        }
    }
} // End of class RowComparer

/// <summary>
/// Owns the ordered list of StyledRange rows for one worksheet. The list index is the sheet row
/// number, and the code keeps SheetRow and each cell's Row equal to that index after every edit.
/// </summary>
internal class RowCollection : RowCollectionBase
{
    private Worksheet worksheet;
    protected int firstFormatRow = -1;
    protected int lastFormatRow = -1;
    /// <summary>
    /// Starts true, so the first read of FirstFormatRow or LastFormatRow computes the bounds,
    /// including on a freshly cloned collection.
    /// </summary>
    private bool boundsDirty = true;
    internal ObjectList rows = new ObjectList();

    internal RowCollection(Worksheet sheet)
    {
        worksheet = sheet;
    }

    [System.Runtime.CompilerServices.IndexerName("Row")]
    public StyledRange this[int Index]
    {
        get
        {
            // Reading past the end grows the list so that Index exists. For example, with 3 rows,
            // this[5] adds 3 rows (5 - 3 + 1) and returns the last one.
            if (Index >= rows.Count)
            {
                Add(Index - rows.Count + 1);
                boundsDirty = true;
                worksheet.BoundsStale = true;
            }

            rows[Index].columnIndex = (ushort)Index;
            return rows[Index];
        }
    }

    /// <summary>
    /// Stores row at index, growing the list first if needed, then rewrites every cell's Row to
    /// index, so a row taken from elsewhere reports its new position.
    /// </summary>
    internal void SetRow(int index, StyledRange row)
    {
        if (index >= rows.Count)
        {
            Add(index - rows.Count + 1);
            boundsDirty = true;
            worksheet.BoundsStale = true;
            rows[index] = row;
        }
        else
        {
            rows[index] = row;
        }

        for (int c = 0; c < rows[index].Cells.Count; c++)
        {
            rows[index].Cells[c].Row = index;
        }
    }

    private void CheckInsertAllowed()
    {
        // Checked only when ProtectionState is 1. In that state the InsertRows permission bit must
        // be set, or a SpreadsheetProtectionException is thrown before anything changes.
        if (worksheet.ProtectionState == 1)
        {
            if ((worksheet.Permissions & ProtectionFlags.InsertRows) != ProtectionFlags.InsertRows)
            {
                throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
            }
        }
    }

    private void CheckDeleteAllowed()
    {
        if (worksheet.ProtectionState == 1)
        {
            if ((worksheet.Permissions & ProtectionFlags.DeleteRows) != ProtectionFlags.DeleteRows)
            {
                throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
            }
        }
    }

    /// <summary>
    /// Appends RowCount empty rows, each built with its own list position as its row number. Zero
    /// or a negative count adds nothing.
    /// </summary>
    internal void Add(int RowCount)
    {
        for (int i = 0; i < RowCount; i++)
        {
            rows.Add(new StyledRange(worksheet, rows.Count));
        }
    }

    /// <summary>
    /// Inserts count empty rows before index, then moves shapes and the row numbers of every later
    /// row down by count. The protection check runs first, so a refused insert leaves the sheet
    /// untouched.
    /// </summary>
    public void InsertRows(int index, int count)
    {
        CheckInsertAllowed();

        for (int c = index; c < index + count; c++)
        {
            rows.Insert(index, new StyledRange(worksheet, index));
        }

        for (int d = 0; d < worksheet.Shapes.Count; d++)
        {
            // Shapes ending above index stay put. A shape that starts above index and reaches it
            // grows: 5..10 with 2 rows inserted at 7 becomes 5..12. A shape starting at or below
            // index moves: inserting 2 at 3 turns 5..10 into 7..12.
            if (index <= worksheet.Shapes[d].LastRow)
            {
                if (index > worksheet.Shapes[d].FirstRow)
                {
                    CellRange3 range = worksheet.Shapes[d];
                    range.LastRow += count;
                    worksheet.Shapes[d] = range;
                }
                else
                {
                    CellRange3 range = worksheet.Shapes[d];
                    range.FirstRow += count;
                    range.LastRow += count;
                    worksheet.Shapes[d] = range;
                }
            }
        }

        // Rows after the inserted block keep their old SheetRow and cell Row values, so each is
        // raised by count.
        int row = index + count;

        for (; row < rows.Count; row++)
        {
            rows[row].SheetRow += count;
            for (int i = 0; i < rows[row].Cells.Count; i++)
            {
                rows[row].Cells[i].Row += count;
            }
        }

        boundsDirty = true;
        worksheet.BoundsStale = true;
    }

    public void InsertRows(int index)
    {
        InsertRows(index, 1);
    }

    /// <summary>
    /// Removes rows first..last inclusive, working from last downward so earlier indices stay
    /// valid. Indices beyond the list end are skipped, then shapes and later row numbers are
    /// shifted up.
    /// </summary>
    public void DeleteRows(int first, int last)
    {
        CheckDeleteAllowed();

        for (int c = last; c >= first; c--)
        {
            if (c < rows.Count)
            {
                rows.RemoveAt(c);
            }
        }

        // Iterates backwards because RemoveAt(d) removes an entry and would skip the next one in a
        // forward loop.
        for (int d = worksheet.Shapes.Count - 1; d >= 0; d--)
        {
            if (first <= worksheet.Shapes[d].LastRow)
            {
                // Shape lies wholly below the deleted block and moves up by its size: deleting
                // 2..4 turns 10..12 into 7..9.
                if (last < worksheet.Shapes[d].FirstRow)
                {
                    CellRange3 range = worksheet.Shapes[d];
                    range.FirstRow -= (last - first + 1);
                    range.LastRow -= (last - first + 1);
                    worksheet.Shapes[d] = range;
                }
                else if (first > worksheet.Shapes[d].FirstRow)
                {
                    CellRange3 range = worksheet.Shapes[d];

                    if (last > range.LastRow)
                    {
                        range.LastRow -= (range.LastRow - first + 1);
                    }
                    else
                    {
                        range.LastRow -= (last - first + 1);
                    }

                    worksheet.Shapes[d] = range;
                }
                else
                {
                    CellRange3 range = worksheet.Shapes[d];

                    // Shape starts inside the block. If it extends past the block, it is clipped
                    // to start at first and shrunk: deleting 2..4 turns 3..10 into 2..7. Otherwise
                    // the shape lies wholly inside the block and is removed.
                    if (last < range.LastRow)
                    {
                        range.FirstRow = first;
                        range.LastRow -= (last - first + 1);
                        worksheet.Shapes[d] = range;
                    }
                    else
                    {
                        worksheet.Shapes.RemoveAt(d);
                    }
                }
            }
        }

        // After RemoveAt, the rows that followed the block now start at index first, and their
        // stored numbers are still the old ones, so they are lowered by the block size.
        int removed = last - first + 1;

        for (int j = first; j < rows.Count; j++)
        {
            rows[j].SheetRow -= removed;
            for (int k = 0; k < rows[j].Cells.Count; k++)
            {
                rows[j].Cells[k].Row -= removed;
            }
        }

        boundsDirty = true;
        worksheet.BoundsStale = true;
    }

    public void DeleteRows(int index)
    {
        DeleteRows(index, index);
    }

    /// <summary>
    /// Copies rows first..last so they start at target. Each copy is a clone placed with SetRow,
    /// and formulas in the copied cells are shifted by offset rows. The source rows themselves are
    /// not cleared.
    /// </summary>
    public void MoveRows(int first, int last, int target)
    {
        int offset = target - first;

        // Walks backward when moving down and forward otherwise, so overlapping ranges read each
        // source before it is overwritten. For first = 2, last = 4 and target = 3, d runs 2, 1, 0,
        // copying row 4 to 5, then 3 to 4, then 2 to 3.
        for (int d = target > first ? last - first : 0; d >= 0 && d <= last - first; d += target > first ? -1 : 1)
        {
            SetRow(target + d, rows[first + d].CloneForSheet(worksheet));
            int cellIndex = rows[target + d].FirstMarkedRow;
            while (cellIndex <= rows[target + d].LastMarkedRow)
            {
                if (cellIndex > -1 && rows[target + d].Cells[cellIndex].FormulaTokens != null && rows[target + d].Cells[cellIndex].FormulaTokens.Size > 0)
                {
                    // The old token list is kept so UpdateDependencies receives both the old and the shifted
                    // formula.
                    CloneableList tokens = rows[target + d].Cells[cellIndex].FormulaTokens;
                    rows[target + d].Cells[cellIndex].FormulaTokens = FormulaParser.ShiftTokenRefs(rows[target + d].Cells[cellIndex].FormulaTokens, offset, 0);
                    rows[target + d].Cells[cellIndex].UpdateDependencies(tokens, rows[target + d].Cells[cellIndex].FormulaTokens);
                }

                cellIndex++;
            }
        }

        worksheet.BoundsStale = true;
    }

    /// <summary>
    /// Scans every row and records the lowest and highest index whose font, cell format, height or
    /// flags differ from the defaults checked here. If every row matches the defaults, or there are
    /// no rows, both bounds stay -1.
    /// </summary>
    private void UpdateFormatBounds()
    {
        firstFormatRow = lastFormatRow = -1;

        for (int a = 0; a < rows.Count; a++)
        {
            if (rows[a].font == worksheet.Workbook.DefaultFont && rows[a].borderFormat == worksheet.Workbook.CellFormats[0] && rows[a].height == worksheet.ReservedRowLimit && rows[a].flags == 256)
            {
                continue;
            }

            if (firstFormatRow > a || firstFormatRow == -1)
            {
                firstFormatRow = a;
            }

            if (lastFormatRow < a)
            {
                lastFormatRow = a;
            }
        }

        boundsDirty = false;
    }

    public int Count
    {
        get
        {
            return rows.Count;
        }
    }

    public int FirstFormatRow
    {
        get
        {
            if (boundsDirty)
            {
                UpdateFormatBounds();
            }

            return firstFormatRow;
        }
    }

    public int LastFormatRow
    {
        get
        {
            if (boundsDirty)
            {
                UpdateFormatBounds();
            }

            return lastFormatRow;
        }
    }

    /// <summary>
    /// Builds a new collection bound to sheet, with each row cloned for that sheet. The copy's
    /// boundsDirty starts true, so its bounds are computed on first read.
    /// </summary>
    internal RowCollection Clone(Worksheet sheet)
    {
        RowCollection copy = new RowCollection(sheet);
        for (int c = 0; c < rows.Count; c++)
        {
            copy.rows.Add(rows[c].CloneForSheet(sheet));
        }

        return copy;
    }

    /// <summary>
    /// Sorts rows firstRow..lastRow by one key column. A whole-row span (firstColumn -1 with
    /// lastColumn -1 or 16384, or both 16384) moves the row objects. Any other span sorts only the
    /// cells in firstColumn..lastColumn, leaving cells outside that slice in place.
    /// </summary>
    internal void SortRows(int column, RowReference reference, Collation collation, bool flag, int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        if ((firstColumn == -1 && (lastColumn == -1 || lastColumn == 16384)) || (firstColumn == 16384 && lastColumn == 16384))
        {
            RowComparer comparer = new RowComparer(column, reference, collation, flag);
            rows.SortRange(firstRow, lastRow - firstRow + 1, comparer);
            // SortRange moves row objects, so each row's index and every cell's Row must be reset
            // to its new position. Otherwise later lookups by Row go wrong.
            for (int k = firstRow; k <= lastRow; ++k)
            {
                this[k].columnIndex = (ushort)k;
                for (int l = 0; l < this[k].Cells.Count; ++l)
                {
                    this[k][l].Row = k;
                }
            }

            return;
        }

        // Collects the key cell of each row. Their Row values still name their source rows, and
        // the swap pass below uses them as the sort permutation.
        CellList cells = new CellList();
        for (int n = firstRow; n <= lastRow; n++)
        {
            cells.Add(this[n][column]);
        }

        SortComparer cellComparer = new SortComparer(reference, collation, flag);
        cells.Sort(cellComparer);

        // Walks the key cells in sorted order. Each cell's Row still holds the row it came from,
        // so a mismatch means that row's slice must be swapped into place at firstRow + o.
        for (int o = 0; o < cells.Count; o++)
        {
            int sourceRow = cells[o].Row;
            if (sourceRow != firstRow + o)
            {
                int q;
                // Finds the row whose key cell currently holds the wanted source row. The loop has
                // no upper bound, so it relies on every Row in the range being unique and
                // present.
                for (q = firstRow; sourceRow != this[q][column].Row; q++)
                {
                    ;
                }

                // Only columns firstColumn..lastColumn are swapped, so the key cell moves with its
                // row only when column lies inside that slice.
                for (int r = firstColumn; r <= lastColumn; r++)
                {
                    Cell swap = this[firstRow + o][r];
                    this[firstRow + o].SetCell(r, this[q][r]);
                    this[q].SetCell(r, swap);
                }
            }
        }

        // The swaps left Row values pointing at the old rows. This rewrites them after all swaps,
        // because the search above needs the stale values until the last swap.
        for (int t = firstRow; t <= lastRow; t++)
        {
            for (int u = firstColumn; u <= lastColumn; u++)
            {
                this[t][u].Row = t;
            }
        }
    }

    /// <summary>
    /// Same as SortRows, but with up to three keys. A column of -1 drops that key, and the
    /// whole-row case passes all three straight to RowComparer.
    /// </summary>
    internal void SortRowsByKeys(int column1, RowReference reference1, Collation collation1, int column2, RowReference reference2, Collation collation2, int column3, RowReference reference3, Collation collation3, bool flag, int firstRow, int firstColumn, int lastRow, int lastColumn)
    {
        if ((firstColumn == -1 && (lastColumn == -1 || lastColumn == 16384)) || (firstColumn == 16384 && lastColumn == 16384))
        {
            RowComparer comparer = new RowComparer(column1, reference1, collation1, column2, reference2, collation2, column3, reference3, collation3, flag);
            rows.SortRange(firstRow, lastRow - firstRow + 1, comparer);

            for (int w = firstRow; w <= lastRow; w++)
            {
                this[w].columnIndex = (ushort)w;
                for (int x = 0; x < this[w].Cells.Count; x++)
                {
                    this[w][x].Row = w;
                }
            }

            return;
        }

        // Builds a temporary collection holding one row per sorted row. SheetRow records the
        // source row, and Cells holds only the active key cells, packed from position 0.
        RowCollection keys = new RowCollection(worksheet);
        keys.Add(lastRow - firstRow + 1);
        
        for (int row = firstRow; row <= lastRow; row++)
        {
            keys[row - firstRow].SheetRow = row;
            if (column1 > -1)
            {
                keys[row - firstRow].Cells.Add(this[row][column1]);
            }

            if (column2 > -1)
            {
                keys[row - firstRow].Cells.Add(this[row][column2]);
            }

            if (column3 > -1)
            {
                keys[row - firstRow].Cells.Add(this[row][column3]);
            }
        }

        // Maps each active key to its packed position in the temporary rows, padding with -1 up to
        // three entries. For example, column1 = 4, column2 = 9 and column3 = -1 give 0, 1, -1.
        IndexList keyColumns = new IndexList();

        if (column1 > -1)
        {
            keyColumns.Add(keyColumns.Count);
        }

        if (column2 > -1)
        {
            keyColumns.Add(keyColumns.Count);
        }

        if (column3 > -1)
        {
            keyColumns.Add(keyColumns.Count);
        }

        while (keyColumns.Count < 3)
        {
            keyColumns.Add(-1);
        }

        RowComparer keyComparer = new RowComparer(keyColumns[0], reference1, collation1, keyColumns[1], reference2, collation2, keyColumns[2], reference3, collation3, flag);
        keys.rows.SortRange(0, keys.rows.Count, keyComparer);

        // Walks the sorted key rows. Each SheetRow names the source row that belongs at firstRow +
        // by, and that row is then swapped into place across firstColumn..lastColumn.
        for (int by = 0; by < keys.rows.Count; by++)
        {
            int sourceRow = keys[by].SheetRow;
            if (sourceRow != firstRow + by)
            {
                int cx;
                // Locates the source row by the Row of its firstColumn cell. This assumes
                // firstColumn cells still carry their original row until the final pass below.
                for (cx = firstRow; sourceRow != this[cx][firstColumn].Row; cx++)
                {
                    ;
                }

                for (int cy = firstColumn; cy <= lastColumn; cy++)
                {
                    Cell swap = this[firstRow + by][cy];
                    this[firstRow + by].SetCell(cy, this[cx][cy]);
                    this[cx].SetCell(cy, swap);
                }
            }
        }

        // Restores SheetRow and Row for the whole block only after every swap is done, so the
        // searches above see unchanged values.
        for (int id = firstRow; id <= lastRow; id++)
        {
            rows[id].SheetRow = id;
            for (int col = firstColumn; col <= lastColumn; col++)
            {
                this[id][col].Row = id;
            }
        }
    }
} // End of class RowCollection

/// <summary>
/// Holds the write settings. The three size limits start at the values that UseExcel2003Limits also
/// sets, and change only through the Use...Limits methods, since their properties have no setters.
/// </summary>
internal class SaveOptions : WriteOptionsBase
{
    internal const uint DefaultMaxRows = 65536;
    internal const uint ModernMaxRows = 1048576;

    internal const uint CompatMaxRows = 65536;
    internal const uint CompatMaxColumns = 256;

    internal const uint ModernMaxColumns = 16384;
    internal const uint LegacyMaxColumns = 1024;
    internal const uint CompatMaxStrings = 32767;
    internal const uint LegacyMaxStrings = 60000;
    uint maxRowCount = CompatMaxRows;
    uint maxColumnCount = CompatMaxColumns;
    uint maxStringCount = CompatMaxStrings;

    private bool throwOnError = false;

    /// <summary>
    /// A formula that cannot be calculated (an add-in or external library function) throws a
    /// FormulaCalculationException instead of giving #NAME?.
    /// </summary>
    public bool ThrowOnError
    {
        get
        {
            return throwOnError;
        }

        set
        {
            throwOnError = value;
        }
    }

    private bool throwOnDataLoss = false;

    [System.ComponentModel.Description("Throw exception if data can be corrupted while saving to the file or stream.")]
    public bool ThrowOnDataLoss
    {
        get
        {
            return throwOnDataLoss;
        }

        set
        {
            throwOnDataLoss = value;
        }
    }

    private bool useSharedStrings = false;

    public bool UseSharedStrings
    {
        get
        {
            return useSharedStrings;
        }

        set
        {
            useSharedStrings = value;
        }
    }

    private bool preserveFormulas = true;

    public bool PreserveFormulas
    {
        get
        {
            return preserveFormulas;
        }

        set
        {
            preserveFormulas = value;
        }
    }

    private bool writeStyles = true;

    public bool WriteStyles
    {
        get
        {
            return writeStyles;
        }
        set
        {
            writeStyles = value;
        }
    }

    public uint MaxRowCount
    {
        get
        {
            return maxRowCount;
        }
    }

    public uint MaxColumnCount
    {
        get
        {
            return maxColumnCount;
        }
    }

    /// <summary>
    /// Returns maxStringCount, which every Use...Limits method sets. UseExcel2007Limits keeps the
    /// same 32767 value as UseExcel2003Limits.
    /// </summary>
    public uint MaxCellTextLength
    {
        get
        {
            return maxStringCount;
        }
    }

    public void UseExcel2003Limits()
    {
        maxRowCount = CompatMaxRows;
        maxColumnCount = CompatMaxColumns;
        maxStringCount = CompatMaxStrings;
    }

    public void UseExcel2007Limits()
    {
        maxRowCount = ModernMaxRows;
        maxColumnCount = ModernMaxColumns;
        maxStringCount = CompatMaxStrings;
    }

    /// <summary>
    /// Keeps the 65536-row limit but raises columns to 1024 and the text limit to 60000.
    /// </summary>
    public void UseLegacyLimits()
    {
        maxRowCount = CompatMaxRows;
        maxColumnCount = LegacyMaxColumns;
        maxStringCount = LegacyMaxStrings;
    }

    private bool keepEmptyRows = false;

    public bool KeepEmptyRows
    {
        get
        {
            return keepEmptyRows;
        }

        set
        {
            keepEmptyRows = value;
        }
    }

    private bool saveFormulaValues = true;

    /// <summary>
    /// WriteOptionsBase option: formulas are saved with their calculated values. No writer of this
    /// library reads it yet; every writer saves the values.
    /// </summary>
    public bool SaveFormulaValues
    {
        get
        {
            return saveFormulaValues;
        }

        set
        {
            saveFormulaValues = value;
        }
    }

    private bool writeDocumentProperties = true;

    /// <summary>
    /// WriteOptionsBase option: the document properties (summary information) are written. No
    /// writer of this library reads it yet; every writer writes them.
    /// </summary>
    public bool WriteDocumentProperties
    {
        get
        {
            return writeDocumentProperties;
        }

        set
        {
            writeDocumentProperties = value;
        }
    }

    private bool compressOutput = true;

    public bool CompressOutput
    {
        get
        {
            return compressOutput;
        }

        set
        {
            compressOutput = value;
        }
    }
} // End of class SaveOptions : WriteOptionsBase

/// <summary>
/// Settings for text output. Separator starts as the empty string, and the three flags all start
/// false.
/// </summary>
internal class TextOptions : TextOptionsBase
{
    private string separator = string.Empty;

    public string Separator
    {
        get
        {
            return separator;
        }
        set
        {
            separator = value;
        }
    }

    private bool includeHeader = false;

    public bool IncludeHeader
    {
        get
        {
            return includeHeader;
        }
        set
        {
            includeHeader = value;
        }
    }

    private bool quoteValues = false;

    public bool QuoteValues
    {
        get
        {
            return quoteValues;
        }
        set
        {
            quoteValues = value;
        }
    }

    private bool trimValues = false;

    public bool TrimValues
    {
        get
        {
            return trimValues;
        }
        set
        {
            trimValues = value;
        }
    }

} // End of class TextOptions : TextOptionsBase

/*
 * Holds one worksheet row as a list of cells indexed by column, together with the row's default
 * font, its default cell format, its height and a set of flag bits. Every font or format setter
 * runs a protection check first. It then registers a new shared object in the workbook's Fonts or
 * CellFormats collection, keeps the instance that Add returns, and pushes the same change to each
 * existing cell. Cells created later through AddCell take column defaults first and then the row's
 * defaults. The indexer, SetCell, InsertRows and RemoveRows mark both the row's cached bounds and
 * the worksheet's bounds as stale, and the bounds are rebuilt lazily by UpdateMarks. AutoFitHeight
 * measures cell text with GDI+ in MeasureHeight and then stores the result through Height.
 */
using System;
using Bytescout.Spreadsheet.Constants;
using System.Drawing;

/// <summary>
/// Represents a row of cells on a worksheet together with its default formatting.
/// </summary>
internal class StyledRange : CellRangeBase, IColumnLayout, CellFormatTarget
{
    /// <summary>
    /// The row's position on the sheet, exposed as SheetRow and passed as the row argument to every
    /// Cell this class creates.
    /// </summary>
    private int index;
    private Worksheet worksheet;
    /// <summary>
    /// Used only as the first coordinate of the worksheet indexer when MeasureHeight reads a cell's
    /// Markup.
    /// </summary>
    internal ushort columnIndex;
    /// <summary>
    /// Cached positions of the first and last cells that hold a value or a non-default format, or
    /// -1 when there are none; they can be trusted only while marksDirty is false.
    /// </summary>
    protected int firstMarked;
    protected int lastMarked;
    /// <summary>
    /// Set by every change to the cell list so that the next bounds query rescans the cells in
    /// UpdateMarks.
    /// </summary>
    protected bool marksDirty;
    /// <summary>
    /// Flag bits: 0x10 is Collapsed, 0x20 is Hidden and 0x40 is a set (not fitted) height; a new
    /// row starts with 0x100 only.
    /// </summary>
    internal ushort flags;
    internal ushort options;
    /// <summary>
    /// Shared font object taken from the workbook collection; it is compared by reference with
    /// Fonts[0] or DefaultFont to decide whether the row is customised.
    /// </summary>
    internal Font2 font;
    /// <summary>
    /// Shared cell format taken from the workbook collection; it is compared by reference with
    /// CellFormats[0] to decide whether it is the default.
    /// </summary>
    internal BorderFormat2 borderFormat;
    /// <summary>
    /// One Cell per column starting at 0 with no gaps; InsertRows and RemoveRows keep each
    /// Cell.Column equal to its position.
    /// </summary>
    internal CellList cells;
    internal CellList spareCells;
    /// <summary>
    /// Raw row height; HeightPoints reads it as twentieths of a point, and ReservedRowLimit is the
    /// default value.
    /// </summary>
    internal uint height;
    private bool isPending;

    internal bool IsPending
    {
        get { return isPending; }
        set { isPending = value; }
    }

    /// <summary>
    /// The workbook's Fonts and CellFormats must already hold entry 0, because a new row borrows
    /// those as its defaults. The height starts at ReservedRowLimit, so a fresh row reports
    /// IsDefaultHeight as true and HasCustomHeight as false.
    /// </summary>
    internal StyledRange(Worksheet worksheet, int index)
    {
        // -1 together with marksDirty = true makes the first bounds query scan the cells instead
        // of trusting these values.
        firstMarked = -1;
        lastMarked = -1;
        marksDirty = true;
        flags = 256;
        options = 15;
        cells = new CellList();

        this.worksheet = worksheet;
        font = worksheet.Workbook.Fonts[0];
        borderFormat = worksheet.Workbook.CellFormats[0];
        height = worksheet.ReservedRowLimit;
        this.index = index;
    }

    /// <summary>
    /// The row's cells, by column.
    /// </summary>
    internal CellList Cells
    {
        get { return cells; }
    }

    /// <summary>
    /// Returns internal row's index.
    /// </summary>
    internal int SheetRow
    {
        get { return index; }
        set { index = value; }
    }

    /// <summary>
    /// Throws SpreadsheetProtectionException when the sheet is protected (ProtectionState 1) and
    /// Permissions lacks FormatCells; each font and format setter calls it before changing
    /// anything, so a refused call leaves the row untouched.
    /// </summary>
    private void CheckCellFormatting()
    {
        //exception: sheet protection
        if (worksheet.ProtectionState == 1 && (worksheet.Permissions & ProtectionFlags.FormatCells) != ProtectionFlags.FormatCells)
            throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
    }

    /// <summary>
    /// Same rule using the FormatRows permission; it guards Height, Collapsed, Hidden,
    /// IsDefaultHeight and AutoFitHeight.
    /// </summary>
    private void CheckRowFormatting()
    {
        //exception: sheet protection
        if (worksheet.ProtectionState == 1 && (worksheet.Permissions & ProtectionFlags.FormatRows) != ProtectionFlags.FormatRows)
            throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
    }

    /// <summary>
    /// Refuses whenever the sheet is protected, whatever Permissions says; it guards the structural
    /// edits InsertRows and RemoveRows.
    /// </summary>
    private void CheckSheetProtected()
    {
        //exception: sheet protection
        if (worksheet.ProtectionState == 1)
            throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
    }

    /// <summary>
    /// Returns or sets the row's height in workbook units.
    /// </summary>
    public uint RowSpan
    {
        get
        {
            // Divides the raw height by VerticalScale and rounds up, so RowSpan times
            // VerticalScale is never below the height; for example, height 255 with scale 20 gives
            // 12.75, which becomes 13.
            return (uint)Math.Ceiling(height / (double)worksheet.Workbook.VerticalScale);
        }
        set
        {
            // Multiplies back by VerticalScale and goes through Height, so the protection check,
            // the object repositioning and the custom-height bit all apply.
            Height = value * worksheet.Workbook.VerticalScale;
        }
    }

    public uint Height
    {
        get { return height; }
        set
        {
            // The check runs before any state is read or written, so a protected sheet keeps both
            // its height and its objects.
            CheckRowFormatting();

            if (worksheet.Formatting != null)
            {
                // The parallel lists pair each object's index in Formatting with the pixel values
                // saved for it, in the same order.
                IndexList spanned = new IndexList();
                IndexList spannedValues = new IndexList();
                IndexList following = new IndexList();
                IndexList followingStarts = new IndexList();
                IndexList followingValues = new IndexList();

                // In a single pass, FreeFloating objects that start in a later row save their top
                // and bottom, while Move or FreeFloating objects whose row range includes this row
                // save their bottom.
                for (int i = 0; i < worksheet.Formatting.Count; i++)
                {
                    // RowIndex greater than index means the object starts below this row.
                    if (worksheet.Formatting[i].RowIndex > index && worksheet.Formatting[i].Placement == Scale2.FreeFloating)
                    {
                        following.Add(i);
                        followingStarts.Add(worksheet.Formatting[i].TopPixel);
                        followingValues.Add(worksheet.Formatting[i].BottomPixel);
                    }

                    // Inclusive on both ends: an object that starts and ends on this row counts as
                    // spanning it.
                    if (worksheet.Formatting[i].RowIndex <= index && worksheet.Formatting[i].EndRowIndex >= index)
                    {
                        if (worksheet.Formatting[i].Placement == Scale2.Move || worksheet.Formatting[i].Placement == Scale2.FreeFloating)
                        {
                            spanned.Add(i);
                            spannedValues.Add(worksheet.Formatting[i].BottomPixel);
                        }
                    }
                }

                // The height is assigned only after the pixel values were saved, so the saved
                // values are the ones from before the change.
                height = value;

                // Writes the saved bottom edges back to every spanning object.
                for (int i = 0; i < spanned.Count; i++)
                {
                    worksheet.Formatting[spanned[i]].BottomPixel = spannedValues[i];
                }

                // Writes both saved edges back to every following free-floating object.
                for (int i = 0; i < following.Count; i++)
                {
                    worksheet.Formatting[following[i]].TopPixel = followingStarts[i];
                    worksheet.Formatting[following[i]].BottomPixel = followingValues[i];
                }
            }
            else
            {
                height = value;
            }

            // Marks the height as set (bit 0x40) after every assignment, including the one made by
            // AutoFitHeight, which clears the bit again afterwards.
            flags |= 64;
        }
    }

    /// <summary>
    /// Returns or sets whether the row's outline group is collapsed (bit 0x10 of the ROW record).
    /// </summary>
    public bool Collapsed
    {
        get
        {
            // Bit 0x10 of flags.
            return (flags & 16) == 16;
        }
        set
        {
            CheckRowFormatting();
            // 0xFFEF clears only bit 0x10 and leaves the hidden and custom-height bits alone.
            if (value) flags |= 16;
            else flags &= 0xFFEF;
        }
    }

    /// <summary>
    /// Returns whether the row's height was set rather than fitted (bit 0x40, which Height sets
    /// and AutoFitHeight clears).
    /// </summary>
    public bool HasCustomHeight
    {
        get { return (flags & 64) == 64; }
    }

    /// <summary>
    /// Returns whether the row holds no cell with data or formatting.
    /// </summary>
    public bool IsEmpty
    {
        // Goes through HasMarkedRows, so it may trigger a rescan; a cell with no value but a
        // non-default font or format makes the row non-empty.
        get { return !HasMarkedRows; }
    }

    internal double HeightPoints
    {
        // Converts raw units to points by dividing by 20: 255 gives 12.75.
        get { return height / 20d; }
        // Skips the protection check, the object repositioning and the custom-height bit; the cast
        // truncates, so 12.76 gives 255.2 and is stored as 255.
        set { height = (uint)(value * 20d); }
    }

    /// <summary>
    /// Returns or sets whether the row uses the default height.
    /// </summary>
    public bool IsDefaultHeight
    {
        get
        {
            // Exact equality with ReservedRowLimit; any other stored value reads as false.
            return height == worksheet.ReservedRowLimit;
        }
        set
        {
            CheckRowFormatting();
            // Assigning false does nothing. Assigning true routes through RowSpan, which rounds
            // ReservedRowLimit divided by VerticalScale up and multiplies it back, so the stored
            // height becomes the smallest multiple of the scale that is not below the limit.
            if (value)
            {
                RowSpan = (uint)Math.Ceiling(worksheet.ReservedRowLimit / (double)worksheet.Workbook.VerticalScale);
                // Clears bit 0x40 after the RowSpan assignment, because Height has just set it.
                flags &= 0xFFBF;
            }
        }
    }

    internal bool IsCustomFont
    {
        // Compares by reference against workbook entry 0 of both collections; this differs from
        // HasCustomFormat, which compares the font against DefaultFont.
        get { return font != worksheet.Workbook.Fonts[0] || borderFormat != worksheet.Workbook.CellFormats[0]; }
    }

    /// <summary>
    /// Returns or sets whether the row is wrapped.
    /// </summary>
    public bool Hidden
    {
        get
        {
            // Bit 0x20 of flags; the setter clears it with 0xFFDF and leaves the other bits
            // unchanged.
            return (flags & 32) == 32;
        }
        set
        {
            CheckRowFormatting();
            //turn on/off
            if (value) flags |= 32;
            else flags &= 0xFFDF;
        }
    }

    /// <summary>
    /// Automatically adjusts the row's height to fit the contents of its cells.
    /// </summary>
    public void AutoFitHeight()
    {
        // Fails on a protected sheet before any measuring is done.
        CheckRowFormatting();
        // The measured height is in workbook units, already multiplied by VerticalScale.
        uint optimalHeight = MeasureHeight();
        // ReservedRowLimit acts as a floor: with a measured 200 and a limit of 255, the row gets
        // 255.
        if (optimalHeight > worksheet.ReservedRowLimit)
            Height = optimalHeight;
        else Height = worksheet.ReservedRowLimit;

        // Must follow the Height assignment, because Height sets bit 0x40; clearing it first would
        // be undone and the row would read as having a custom height.
        flags &= 0xFFBF;
    }

    /// <summary>
    /// Calculates optimal height. Internal usage only.
    /// </summary>
    private uint MeasureHeight()
    {
        // Holds the tallest cell's pixel height; the 1x1 bitmap exists only to provide a Graphics
        // object for MeasureString.
        double result = 0d;

        using (Bitmap bitmap = new Bitmap(1, 1))
        using (Graphics graph = Graphics.FromImage(bitmap))
        {
            // Pixel units let measured widths be compared directly with column WidthInPixels.
            graph.PageUnit = GraphicsUnit.Pixel;
            //get maximum cell height
            if (LastMarkedRow > -1)
            {
                // Only columns between the first and last marked cells are measured; each column's
                // height is compared with the running maximum.
                for (int col = FirstMarkedRow; col <= LastMarkedRow; col++)
                {
                    // Text may run up to 5 pixels past the column width before it counts as
                    // overflowing.
                    int available = (int)worksheet.Columns[col].WidthInPixels + 5;
                    string text;
                    string part = "";
                    int breakPos = 0;
                    int length = 1;
                    int partWidth = 0;
                    double total = 0d;
                    SizeF size;

                    // A cell with non-empty Markup is measured run by run; otherwise its plain
                    // Text is measured with the cell's own font.
                    if (worksheet[columnIndex, col].Markup != null
                        && worksheet[columnIndex, col].Markup != "")
                    {
                        StringList lines;
                        UniqueItemList3 fonts;
                        // ParseMarkup returns text entries with a parallel font list, so fonts[n]
                        // is the font for lines[n].
                        TextMeasurer.ParseMarkup(worksheet[columnIndex, col].Markup, worksheet.Workbook.DefaultFont, out lines, out fonts);

                        if (cells[col].WrapText)
                        {
                            // limit is the width left on the current visual line; when moving to
                            // the next entry it is reduced by the last width measured, so
                            // consecutive entries fill one visual line until it breaks.
                            int limit = available;
                            double lineHeight = 0d;
                            int start = 0;
                            int spacePos = -1;
                            int spaceLine = -1;
                            int line = 0;

                            // A window starting at start with length characters grows one
                            // character at a time and is measured after each step; whenever the
                            // window outgrows the space, one visual line's height is added to
                            // total.
                            while (line < lines.Count)
                            {
                                //get maximum line height from different fonts
                                if (start + length > lines[line].Length)
                                {
                                    // Running past the end of the last entry ends the cell and
                                    // counts the final line, plus one pixel of spacing.
                                    if (line == lines.Count - 1)
                                    {
                                        total += lineHeight + 1d;
                                        break;
                                    }
                                    line++;
                                    start = 0;
                                    length = 1;
                                    limit -= partWidth;
                                }

                                // CR followed by LF at the end of the window forces a line break:
                                // the line is counted, both characters are skipped and the width
                                // and height trackers are reset.
                                if (start + length < lines[line].Length
                                    && lines[line][start + length - 1] == '\r' && lines[line][start + length] == '\n')
                                {
                                    spacePos = start + length - 1;
                                    spaceLine = line;
                                    total += lineHeight + 1d;
                                    start += length + 1;
                                    length = 1;
                                    limit = available;
                                    partWidth = 0;
                                    lineHeight = 0d;
                                }
                                else if (lines[line][start + length - 1] == ' ' || lines[line][start + length - 1] == '-')
                                {
                                    spacePos = start + length - 1;
                                    spaceLine = line;
                                }

                                part = lines[line].Substring(start, length);
                                size = graph.MeasureString(part, fonts[line].Font);
                                // lineHeight keeps the tallest piece measured on the current
                                // visual line, so mixed fonts on one line use the biggest one.
                                partWidth = (int)size.Width; //cannot use XFs because text might contain another fonts

                                if (lineHeight < size.Height)
                                {
                                    lineHeight = size.Height;
                                }

                                if (partWidth > limit)
                                {
                                    // With a break point known, measuring restarts just after it,
                                    // possibly in an earlier entry; for example, a space at 6
                                    // restarts at 7.
                                    if (spacePos > -1)
                                    {
                                        total += lineHeight + 1d;
                                        start = spacePos + 1;
                                        length = 1;
                                        line = spaceLine;
                                        limit = available;
                                        partWidth = 0;
                                        lineHeight = 0d;
                                        spacePos = -1;
                                        spaceLine = -1;
                                    }
                                    else
                                    {
                                        total += lineHeight + 1d;
                                        // Without a break point, the line breaks before the
                                        // character that overflowed: start 0 with length 5
                                        // restarts at 4.
                                        start += length - 1;
                                        length = 1;
                                        limit = available;
                                        partWidth = 0;
                                        lineHeight = 0d;
                                    }
                                }
                                else
                                {
                                    length++;
                                }
                            }

                            // Keeps the tallest column so far; the cast drops the fraction of
                            // total.
                            if (result < total) result = (int)total;
                        }
                        else
                        {
                            // Without wrapping, the height is the tallest entry's measured height
                            // plus one pixel, and width is not considered.
                            for (int j = 0; j < fonts.Count; j++)
                            {
                                size = graph.MeasureString(lines[j], fonts[j].Font);

                                if (total < size.Height)
                                {
                                    total = size.Height;
                                }
                            }

                            size = new SizeF(available, (float)(total + 1d));
                            if (result < size.Height)
                            {
                                result = (int)size.Height;
                            }
                        }
                    }
                    else
                    {
                        text = cells[col].Text;
                        int lineCount = 0;

                        size = graph.MeasureString(text, cells[col].Font);
                        // Wrapping is measured only when the whole text is wider than the space
                        // and the cell wraps; otherwise every '\n' piece is counted as one line.
                        if (size.Width > available && cells[col].WrapText)
                        {
                            // Each '\n'-separated piece that fits counts as one line; wider pieces
                            // are cut into several lines below.
                            foreach (string piece in text.Split(new char[] { '\n' }))
                            {
                                text = piece;
                                size = graph.MeasureString(text, cells[col].Font);
                                if (size.Width > available)
                                {
                                    // Grows a prefix until it is too wide, then drops text up to
                                    // and including the last occurrence of the separator returned
                                    // by ResourceStrings.DecodeString, or drops the whole prefix
                                    // when none is found past position 0; each cut counts as one
                                    // line.
                                    while (text.Length > 0)
                                    {
                                        // When the prefix would pass the end, the remaining text
                                        // fits and counts as the piece's last line.
                                        if (length > text.Length)
                                        {
                                            lineCount++;
                                            break;
                                        }
                                        part = text.Substring(0, length);
                                        partWidth = (int)graph.MeasureString(part, cells[col].Font).Width;
                                        if (partWidth > available)
                                        {
                                            breakPos = part.LastIndexOf(ResourceStrings.DecodeString("֨", 58183));
                                            if (breakPos > 0)
                                            {
                                                text = text.Substring(breakPos + 1, text.Length - (breakPos + 1));
                                                lineCount++;
                                                // length is set to 0 and then raised to 1 by the
                                                // increment below, so the next prefix starts at one
                                                // character.
                                                length = 0;
                                            }
                                            else
                                            {
                                                text = text.Substring(length, text.Length - length);
                                                lineCount++;
                                                length = 0;
                                            }
                                        }
                                        length++;
                                    }
                                }
                                else
                                {
                                    lineCount++;
                                }
                            }
                        }
                        else
                        {
                            string[] pieces = text.Split(new char[] { '\n' });
                            // Without wrapping, the line count equals the number of '\n' pieces:
                            // "a\nb\nc" gives 3.
                            lineCount += pieces.Length;
                        }

                        // The per-line height comes from measuring a fixed sample string in the
                        // cell's font, plus one pixel per line; 3 lines of 15 px give 48.
                        size = graph.MeasureString(ResourceStrings.DecodeString("ք", 63011), cells[col].Font);
                        total = lineCount * (size.Height + 1f);
                        if (result < total) result = (int)total;
                    }
                }
            }
            // Adds one pixel to the tallest cell, also in the case where nothing was measured.
            result++;
        }
        // Converts pixels to workbook units; the cast to uint truncates any fraction.
        return (uint)(result * worksheet.Workbook.VerticalScale);
    }

    /// <summary>
    /// Returns the cell at the specified position in the row, creating cells as needed.
    /// </summary>
    /// <param name="Index">Position of the cell.</param>
    [System.Runtime.CompilerServices.IndexerName("CellAt")]
    public Cell this[int Index]
    {
        get
        {
            // An existing cell is returned without touching the cached bounds.
            if (Index >= 0 && Index < cells.Count)
            {
                return cells[Index];
            }

            // Grows the list with formatted cells until the requested position exists; the new
            // cells can change the bounds, so both the row's and the sheet's bounds are marked
            // stale.
            while (Index > cells.Count - 1)
            {
                AddCell();
            }
            marksDirty = true;
            worksheet.BoundsStale = true;
            return cells[Index];
        }
    }

    /// <summary>
    /// Replaces a cell in range; beyond the end it pads with new cells and then appends, so with 3
    /// cells and position 5, cells 3 and 4 are created and the given cell lands at 5. The Cell's
    /// own column is left as it is.
    /// </summary>
    internal void SetCell(int position, Cell cell)
    {
        if (position >= 0 && position < cells.Count)
        {
            cells[position] = cell;
        }
        else
        {
            while (position > cells.Count)
            {
                AddCell();
            }
            cells.Add(cell);
        }
        marksDirty = true;
        worksheet.BoundsStale = true;
    }

    /// <summary>
    /// A new cell takes the next column number. Column defaults apply only when the column
    /// collection reaches that far; the row font then overrides unconditionally, and the row format
    /// overrides only when it is not the default.
    /// </summary>
    private void AddCell()
    {
        cells.Add(new Cell(worksheet, index, cells.Count));
        int last = cells.Count - 1;
        if (worksheet.Columns.columns.Count >= cells.Count)
        {
            if (worksheet.Columns[last].fontFormat != worksheet.Workbook.Fonts[0]) cells[last].fontFormat = worksheet.Columns[last].fontFormat;
            if (worksheet.Columns[last].borderFormat != worksheet.Workbook.CellFormats[0]) cells[last].Borders = worksheet.Columns[last].borderFormat;
        }
        cells[last].fontFormat = font;
        if (borderFormat != worksheet.Workbook.CellFormats[0]) cells[last].Borders = borderFormat;
    }

    /// <summary>
    /// A cell counts as marked when it has a value or its font or format differs by reference from
    /// the workbook defaults; with marks at positions 1 and 3 of five cells, the bounds become 1
    /// and 3.
    /// </summary>
    private void UpdateMarks()
    {
        firstMarked = -1;
        lastMarked = -1;
        for (int i = 0; i < cells.Count; i++)
        {
            object value = cells[i].Value;

            if (value != null
                || cells[i].fontFormat != worksheet.Workbook.DefaultFont
                || cells[i].Borders != worksheet.Workbook.CellFormats[0])
            {
                if (firstMarked > i || firstMarked == -1) firstMarked = i;
                if (lastMarked < i) lastMarked = i;
            }
        }
        // Cleared only here, so the cached bounds are trusted until the next change to the cell
        // list sets the flag again.
        marksDirty = false;
    }

    /// <summary>
    /// Returns the position of the first non-empty or formatted cell in the row.
    /// </summary>
    public int FirstMarkedRow
    {
        get
        {
            // The rescan runs only on the first query after a change; later queries read the
            // cache.
            if (marksDirty) UpdateMarks();
            return firstMarked;
        }
    }

    /// <summary>
    /// Returns the position of the last non-empty or formatted cell in the row.
    /// </summary>
    public int LastMarkedRow
    {
        get
        {
            if (marksDirty) UpdateMarks();
            return lastMarked;
        }
    }

    /// <summary>
    /// Returns whether the row has a font or format other than the default.
    /// </summary>
    public bool HasCustomFormat
    {
        get
        {
            // Compares with DefaultFont, whereas IsCustomFont compares with Fonts[0].
            if (font != worksheet.Workbook.DefaultFont) return true;
            if (borderFormat != worksheet.Workbook.CellFormats[0]) return true;
            return false;
        }
    }

    /// <summary>
    /// Returns whether the row is formatted or contains data.
    /// </summary>
    public bool HasMarkedRows
    {
        get
        {
            if (marksDirty) UpdateMarks();
            if (firstMarked == -1) return false;
            return true;
        }
    }

    /// <summary>
    /// Inserts new cells into the row at a relative position and shifts the following cells.
    /// </summary>
    /// <param name="Index">Index of inserted cell.</param>
    /// <param name="Number">Number of new cells.</param>
    public void InsertRows(int Index, int Number)
    {
        // Any protection blocks the insert, whatever Permissions says.
        CheckSheetProtected();

        // Applies non-default column fonts and formats to the cells that currently sit at
        // positions Index and beyond, before the new cells push them right.
        for (int i = Index; i < worksheet.Columns.columns.Count; i++)
        {
            if (worksheet.Columns[i].fontFormat != worksheet.Workbook.Fonts[0])
            {
                cells[i].fontFormat = worksheet.Columns[i].fontFormat;
            }
            if (worksheet.Columns[i].borderFormat != worksheet.Workbook.CellFormats[0])
            {
                cells[i].Borders = worksheet.Columns[i].borderFormat;
            }
        }

        // Inserting repeatedly at the same position places Number new cells ahead of the old cell
        // at Index.
        for (int i = 0; i < Number; i++)
        {
            cells.Insert(Index, new Cell(worksheet, index, Index));
        }
        // Renumbers the moved cells: with Index 2 and Number 3, the old cell 2 now sits at 5 and
        // gets Column 5.
        for (int i = Index + Number; i < cells.Count; i++)
        {
            cells[i].Column += Number;
        }

        marksDirty = true;
        worksheet.BoundsStale = true;
    }

    /// <summary>
    /// Deletes the specified cells.
    /// </summary>
    /// <param name="FirstIndex">Index of the first cell to be deleted.</param>
    /// <param name="LastIndex">Index of the last cell to be deleted.</param>
    public void RemoveRows(int FirstIndex, int LastIndex)
    {
        CheckSheetProtected();

        // Removes from the highest index down so that the positions still to be removed do not
        // shift during the loop.
        for (int i = LastIndex; i >= FirstIndex; i--)
        {
            cells.RemoveAt(i);
        }

        // With FirstIndex 2 and LastIndex 4, N is 3, and the old cell 5 moves to position 2 with
        // Column 2.
        int N = LastIndex - FirstIndex + 1;
        //renumber cells
        for (int i = FirstIndex; i < cells.Count; i++)
        {
            cells[i].Column -= N;
        }

        marksDirty = true;
        worksheet.BoundsStale = true;
    }

    /// <summary>
    /// Returns or sets the row's default font.
    /// </summary>
    public System.Drawing.Font Font
    {
        get { return font.Font; }
        set
        {
            CheckCellFormatting();
            // Builds a new font from the given value and the current row font, then keeps whatever
            // Fonts.Add returns as the row default.
            font = worksheet.Workbook.Fonts.Add(new Font2(value, font));

            // Cells get the new font through their own Font setter, so each cell changes on its
            // own rather than being handed the row's font object.
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Font = value;
            }
        }
    }

    /// <summary>
    /// Formats the row with the specified font settings.
    /// </summary>
    /// <param name="Name">Font name.</param>
    /// <param name="Bold">Font weight. True indicates bold text.</param>
    /// <param name="Italic">Font style. True indicates italic text.</param>
    /// <param name="Underline">Whether the text is underlined.</param>
    /// <param name="Size">Font size, in points.</param>
    /// <param name="R">The intensity of red color component.</param>
    /// <param name="G">The intensity of green color component.</param>
    /// <param name="B">The intensity of blue color component.</param>
    public void SetFont(string Name, bool Bold, bool Italic, bool Underline, float Size, int R, int G, int B)
    {
        CheckCellFormatting();
        // FromArgb throws ArgumentException for components outside 0 to 255, so a bad colour fails
        // before anything changes.
        System.Drawing.Color color = System.Drawing.Color.FromArgb(R, G, B);
        System.Drawing.FontStyle fs = new FontStyle();
        if (Bold)
        {
            fs |= FontStyle.Bold;
        }
        if (Italic)
        {
            fs |= FontStyle.Italic;
        }
        FontUnderlineStyle fontunder = FontUnderlineStyle.None;
        // Underline is recorded twice: as a FontStyle flag and as a single underline style in
        // Font2.
        if (Underline)
        {
            fs |= FontStyle.Underline;
            fontunder = FontUnderlineStyle.Single;
        }
        // Unlike the Font setter, every cell receives the same row font object, which replaces any
        // font differences between cells.
        font = worksheet.Workbook.Fonts.Add(new Font2(Name, Size, fs, color, FontCharSet.Normal, fontunder, 0));
        for (int i = 0; i < cells.Count; i++)
        {
            cells[i].fontFormat = font;
        }
    }

    /// <summary>
    /// Returns or sets the default text color of the row.
    /// </summary>
    public System.Drawing.Color FontColor
    {
        get { return font.Color; }
        set
        {
            CheckCellFormatting();
            // Only the colour changes; the other font attributes come from the current row font.
            font = worksheet.Workbook.Fonts.Add(new Font2(font, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FontColor = value;
            }
        }
    }

    /// <summary>
    /// Sets the default text color of the row.
    /// </summary>
    /// <param name="R">The red value.</param>
    /// <param name="G">The green value.</param>
    /// <param name="B">The blue value.</param>
    public void SetColor(int R, int G, int B)
    {
        FontColor = System.Drawing.Color.FromArgb(R, G, B);
    }

    /// <summary>
    /// Returns or sets the point size of the font used to display the text in the row.
    /// </summary>
    public ushort FontSize
    {
        // The cast truncates a fractional size: 10.5 reads as 10.
        get { return (ushort)font.Size; }
        set
        {
            CheckCellFormatting();
            font = worksheet.Workbook.Fonts.Add(new Font2(font, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FontSize = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the character set of the row's font.
    /// </summary>
    /// <summary>
    /// Returns or sets the row's font colour as a colour index: the workbook palette holds the
    /// colours from index 8 on; a colour not in the palette gives 0x7FFF (automatic).
    /// </summary>
    public ushort FontColorIndex
    {
        get
        {
            // The local index hides the row-index field; a colour missing from the palette maps to
            // 0x7FFF instead of -1.
            int index = GetColorIndex(FontColor);
            return index < 0 ? (ushort)0x7FFF : (ushort)index;
        }
        // Colour index n reads palette entry n - 8, so 10 reads entry 2; a value below 8 gives a
        // negative array index and throws.
        set { FontColor = worksheet.Workbook.Palette[value - 8]; }
    }

    public FontCharSet FontCharSet
    {
        get { return font.SuperSubScript; }
        set
        {
            CheckCellFormatting();
            // Registers a font that differs from the current one only in the given character set
            // value, then updates each cell.
            font = worksheet.Workbook.Fonts.Add(new Font2(font, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FontCharSet = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's underline style.
    /// </summary>
    public FontUnderlineStyle FontUnderline
    {
        get { return font.UnderlineStyle; }
        set
        {
            CheckCellFormatting();
            font = worksheet.Workbook.Fonts.Add(new Font2(font, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FontUnderline = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's formatting object.
    /// </summary>
    public BorderFormat2 Borders
    {
        get { return borderFormat; }
        set
        {
            CheckCellFormatting();
            // Only the row default changes; existing cells keep their format, and only cells
            // created later through AddCell pick it up.
            borderFormat = worksheet.Workbook.CellFormats.Add(value);
        }
    }

    public bool Locked
    {
        get { return borderFormat.IsLocked; }
        set
        {
            CheckCellFormatting();
            // The new format keeps the current IsHidden value, so changing Locked leaves the
            // formula-hidden state alone.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.IsHidden));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Locked = value;
            }
        }
    }

    public bool FormulaHidden
    {
        get { return borderFormat.IsHidden; }
        set
        {
            CheckCellFormatting();
            // Keeps the current IsLocked value, so only the hidden state changes.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.IsLocked, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FormulaHidden = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's horizontal text alignment.
    /// </summary>
    public Flavor Alignment
    {
        get { return borderFormat.HorizontalAlignment; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Alignment = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's vertical text alignment.
    /// </summary>
    public VerticalAlignment VerticalAlignment
    {
        get { return borderFormat.VerticalAlignment; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].VerticalAlignment = value;
            }
        }
    }

    public bool WrapText
    {
        get { return borderFormat.WrapText; }
        set
        {
            CheckCellFormatting();
            // Wrap, shrink and justify-last-line share one constructor overload, so the two values
            // not being set are passed through unchanged.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.ShrinkToFit, borderFormat.JustifyLastLine));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].WrapText = value;
            }
        }
    }

    public bool ShrinkToFit
    {
        get { return borderFormat.ShrinkToFit; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.WrapText, value, borderFormat.JustifyLastLine));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].ShrinkToFit = value;
            }
        }
    }

    public byte Rotation
    {
        get { return borderFormat.Rotation; }
        set
        {
            CheckCellFormatting();
            // Rotation and indent share an overload; the current indent is passed through so only
            // the rotation changes.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.IndentLevel));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Rotation = value;
            }
        }
    }

    public byte Indent
    {
        get { return borderFormat.IndentLevel; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.Rotation, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].Indent = value;
            }
        }
    }

    public AlignmentFlags TextDirection
    {
        get { return borderFormat.TextDirection; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].TextDirection = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's left border style.
    /// </summary>
    public LineStyle LeftBorderStyle
    {
        get { return borderFormat.LeftBorderStyle; }
        set
        {
            CheckCellFormatting();
            // All four side styles share one overload; the three sides not being set are passed
            // through as they are.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.RightBorderStyle, borderFormat.TopBorderStyle, borderFormat.BottomBorderStyle));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].LeftBorderStyle = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's right border style.
    /// </summary>
    public LineStyle RightBorderStyle
    {
        get { return borderFormat.RightBorderStyle; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, value, borderFormat.TopBorderStyle, borderFormat.BottomBorderStyle));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].RightBorderStyle = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's top border style.
    /// </summary>
    public LineStyle TopBorderStyle
    {
        get { return borderFormat.TopBorderStyle; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, borderFormat.RightBorderStyle, value, borderFormat.BottomBorderStyle));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].TopBorderStyle = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's bottom border style.
    /// </summary>
    public LineStyle BottomBorderStyle
    {
        get { return borderFormat.BottomBorderStyle; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, borderFormat.RightBorderStyle, borderFormat.TopBorderStyle, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].BottomBorderStyle = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's diagonal border style.
    /// </summary>
    public LineStyle DiagonalBorderStyle
    {
        get { return borderFormat.DiagonalBorderStyle; }
        set
        {
            CheckCellFormatting();
            // The diagonal flags, style and colour share one overload; the unchanged parts are
            // passed through from the current format.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, borderFormat.HasDiagonalDown, value, borderFormat.DiagonalBorderColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].DiagonalBorderStyle = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's left border color.
    /// </summary>
    public System.Drawing.Color LeftBorderColor
    {
        get { return borderFormat.LeftBorderColor; }
        set
        {
            CheckCellFormatting();
            // Same pattern for border colours: the three sides not being set keep their current
            // colours.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.RightBorderColor, borderFormat.TopBorderColor, borderFormat.BottomBorderColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].LeftBorderColor = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's right border color.
    /// </summary>
    public System.Drawing.Color RightBorderColor
    {
        get { return borderFormat.RightBorderColor; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, value, borderFormat.TopBorderColor, borderFormat.BottomBorderColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].RightBorderColor = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's top border color.
    /// </summary>
    public System.Drawing.Color TopBorderColor
    {
        get { return borderFormat.TopBorderColor; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, borderFormat.RightBorderColor, value, borderFormat.BottomBorderColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].TopBorderColor = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's bottom border color.
    /// </summary>
    public System.Drawing.Color BottomBorderColor
    {
        get { return borderFormat.BottomBorderColor; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, borderFormat.RightBorderColor, borderFormat.TopBorderColor, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].BottomBorderColor = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's diagonal border color.
    /// </summary>
    public System.Drawing.Color DiagonalBorderColor
    {
        get { return borderFormat.DiagonalBorderColor; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, borderFormat.HasDiagonalDown, borderFormat.DiagonalBorderStyle, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].DiagonalBorderColor = value;
            }
        }
    }

    public bool DiagonalUp
    {
        get { return borderFormat.HasDiagonalUp; }
        set
        {
            CheckCellFormatting();
            // Keeps the down flag, style and colour, so only the up diagonal changes.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.HasDiagonalDown, borderFormat.DiagonalBorderStyle, borderFormat.DiagonalBorderColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].DiagonalUp = value;
            }
        }
    }

    public bool DiagonalDown
    {
        get { return borderFormat.HasDiagonalDown; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, value, borderFormat.DiagonalBorderStyle, borderFormat.DiagonalBorderColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].DiagonalDown = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's fill pattern.
    /// </summary>
    public FillPattern FillPattern
    {
        get { return borderFormat.FillPattern; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FillPattern = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's fill color.
    /// </summary>
    public System.Drawing.Color FillPatternBackColor
    {
        get { return borderFormat.BackgroundColor; }
        set
        {
            CheckCellFormatting();
            // Background and foreground colours share one overload; the foreground is kept.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.ForegroundColor));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FillPatternBackColor = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's fill color as an OLE color.
    /// </summary>
    public int FillColorOle
    {
        // ColorTranslator converts between a Color and its OLE integer form.
        get { return System.Drawing.ColorTranslator.ToOle(FillPatternBackColor); }
        set { FillPatternBackColor = System.Drawing.ColorTranslator.FromOle(value); }
    }

    /// <summary>
    /// Returns or sets the row's pattern color.
    /// </summary>
    public System.Drawing.Color FillPatternForeColor
    {
        get { return borderFormat.ForegroundColor; }
        set
        {
            CheckCellFormatting();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.BackgroundColor, value));
            for (int i = 0; i < cells.Count; i++)
            {
                cells[i].FillPatternForeColor = value;
            }
        }
    }

    /// <summary>
    /// Returns or sets the row's pattern color as an OLE color.
    /// </summary>
    public int PatternColorOle
    {
        get { return System.Drawing.ColorTranslator.ToOle(FillPatternForeColor); }
        set { FillPatternForeColor = System.Drawing.ColorTranslator.FromOle(value); }
    }

    /// <summary>
    /// Returns or sets the row's default number format.
    /// </summary>
    public string NumberFormat
    {
        // The format string is looked up by its id in the workbook's Names string table.
        get { return worksheet.Workbook.Names.GetString(borderFormat.NumberFormatId); }
        set
        {
            CheckCellFormatting();
            // Registers the string, takes its id, and builds a shared format that differs from the
            // current row format only in that id.
            ushort u = worksheet.Workbook.Names.AddString(value);
            BorderFormat2 fo = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.Flag, u));
            for (int i = 0; i < cells.Count; i++)
            {
                // Cells still sharing the old row format switch straight to the new shared format;
                // other cells change only their own number format and keep their other attributes.
                if (cells[i].Borders == borderFormat) cells[i].Borders = fo;
                else cells[i].NumberFormat = value;
            }
            // Assigned after the loop, because the loop must compare cells against the old row
            // format.
            borderFormat = fo;
        }
    }

    // The workbook palette holds the colours from index 8 on, so palette entry i is colour
    // index i + 8; a colour that is not in the palette has index -1.
    private int GetColorIndex(System.Drawing.Color color)
    {
        System.Drawing.Color[] palette = worksheet.Workbook.Palette;
        for (int i = 0; i < palette.Length; i++)
        {
            // Compares full ARGB values, alpha included; when the palette holds a colour twice,
            // the first match wins.
            if (palette[i].ToArgb() == color.ToArgb())
                return i + 8;
        }
        return -1;
    }

    public int FillPatternForeColorIndex
    {
        // Returns -1 for a colour missing from the palette, whereas FontColorIndex returns 0x7FFF.
        get { return GetColorIndex(FillPatternForeColor); }
        set { FillPatternForeColor = worksheet.Workbook.Palette[value - 8]; }
    }

    public int FillPatternBackColorIndex
    {
        get { return GetColorIndex(FillPatternBackColor); }
        set { FillPatternBackColor = worksheet.Workbook.Palette[value - 8]; }
    }

    internal StyledRange CloneForSheet(Worksheet target)
    {
        // The shallow copy keeps flags, height, the cached bounds and the same font and format
        // objects, then points the copy at the target worksheet.
        StyledRange ws = (StyledRange)this.MemberwiseClone();
        ws.worksheet = target;

        // A fresh list of per-cell clones bound to the target means that later edits to one row's
        // cell list do not touch the other's.
        CellList clonedCells = new CellList();
        for (int i = 0; i < cells.Count; i++)
        {
            clonedCells.Add(cells[i].Clone(target));
        }
        ws.cells = clonedCells;

        return ws;
    }

    internal void ClearCells()
    {
        // Empties the list; cells added afterwards start again from column 0.
        cells.Clear();
    }

    public override string ToString()
    {
        // Finds the row's position by searching the worksheet's rows for this exact instance by
        // reference, and joins the sheet name, a decoded separator string and that position.
        for (int i = 0; i < worksheet.Rows.rows.Count; i++)
        {
            if (ReferenceEquals(this, worksheet.Rows[i])) return string.Concat(worksheet.Name, ResourceStrings.DecodeString("ք", 57688), i.ToString());
        }

        // Used when this instance is not found among the worksheet's rows; the sheet name is
        // joined with a different decoded string and no position.
        return string.Concat(worksheet.Name, ResourceStrings.DecodeString("ք", 57653));
    }
}

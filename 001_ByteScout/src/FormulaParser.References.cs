/*
 * Finds what a formula refers to and turns an evaluated formula result into a cell value, working
 * either from a parsed token list or from the raw byte form of a formula. ExtractReferences and
 * ExtractReferencesFromBytes fill four fresh collections with referenced cells, defined-name
 * indices, whole rows and whole columns. CollectCells and CollectCellsFromBytes return only
 * individual cells. FindUniqueRowOffset and FindUniqueRowOffsetFromBytes report the one sheet that
 * every local 3D reference points at. Each byte variant reads a two-byte length, parses tokens
 * from offset 2 and takes MemArea extra data from the bytes after the token stream.
 * EvaluateFormula runs the token evaluator and maps references, arrays and records in its result
 * to a plain value, using ResolveReferenceValue for single-cell 3D results.
 */
#pragma warning disable 1591

internal partial class FormulaParser {
    /// <summary>
    /// Every out collection is created new on each call, so the caller always gets non-null,
    /// independent results. Plain areas that span every row (0 to 0xffff) become whole columns, and
    /// those spanning columns 0 to 256 become whole rows. Other areas are stored as distinct
    /// rectangles and expanded into cells only after all tokens are read, so the same rectangle
    /// seen twice is expanded once.
    /// </summary>
    public static void ExtractReferences(CloneableList tokens, Workbook workbook, Worksheet sheet, out CellList cells, out IndexList names, out ObjectList rows, out SheetColumnCollection columns) {
        cells = new CellList();
        names = new IndexList();
        rows = new ObjectList();
        columns = new SheetColumnCollection();
        Token3 token;
        // Rectangles on the formula's own sheet (areas) and across a sheet range (sheetAreas) are
        // held here until the token loop ends; AddIfMissing keeps each distinct rectangle once.
        CellRange2Collection areas = new CellRange2Collection();
        SheetAreaCollection sheetAreas = new SheetAreaCollection();
        for (int index = 0; index < tokens.Count; index++) {
            token = tokens[index];
            ushort nameIndex;
            RangeEntry cellRef;
            AreaToken area;
            MultiRangeEntry cellRef3d;
            int bookIndex;
            AreaReferenceToken area3d;
            int bookIndex3d;
            // Only operand and control tokens can carry references; operator and function tokens
            // are skipped before any of the casts in the switch are attempted.
            if (token.ExtensionInfo != Priority.Operand && token.ExtensionInfo != Priority.Control)
                continue;
            switch (token.RecordKind) {
                case Key.Name:
                case Key.NameV:
                case Key.NameA:
                    nameIndex = ((ShortRecord)token).ZeroBasedIndex;
                    // A name index is kept only when it lies inside workbook.Formulas and that
                    // formula has parsed tokens; the IndexOf test keeps each index in names once.
                    if (nameIndex < workbook.Formulas.Count && (workbook.Formulas[nameIndex].FormulaTokens != null)) {
                        if (names.IndexOf(nameIndex)<0)
                            names.Add(nameIndex);
                    }
                    break;
                case Key.Ref:
                case Key.RefV:
                case Key.RefA:
                    cellRef = (RangeEntry)token;

                    // A single relative reference is resolved against the sheet passed in, not the
                    // sheet the token came from.
                    cells.AddCell(sheet[(int)cellRef.Row, (int)cellRef.Column]);
                    break;
                case Key.Area:
                case Key.AreaV:
                case Key.AreaA:
                    area = (AreaToken)token;
                    // Rows 0 through 0xffff mean whole columns. For example, an area over columns
                    // 2 to 4 adds sheet.Columns[2], [3] and [4], each only once.
                    if (area.RowFirst == 0 && area.RowLast == 0xffff)
                        for (int col = (int)area.ColumnFirst; col <= (int)area.ColumnLast; col++)
                            columns.AddIfMissing(sheet.Columns[col]);
                    // Columns 0 through 256 mean whole rows, added to rows one row at a time from
                    // RowFirst to RowLast.
                    if (area.ColumnFirst == 0 && area.ColumnLast == 256)
                        for (int row = (int)area.RowFirst; row <= (int)area.RowLast; row++)
                            rows.AddIfMissing(sheet.Rows[row]);
                    // The rectangle is stored only when the area is neither a full-row nor a
                    // full-column span, so a span that is both adds rows and columns but no cells.
                    if ((area.RowFirst != 0 || area.RowLast != 0xffff) && (area.ColumnFirst != 0 || area.ColumnLast != 256))
                        areas.AddIfMissing(new CellRange2((int)area.RowFirst, (int)area.RowLast, (int)area.ColumnFirst, (int)area.ColumnLast));
                    break;
                case Key.NameX:
                case Key.NameXV:
                case Key.NameXA:
                    // The first value of the external-sheet entry selects a book descriptor; names
                    // belonging to books whose Kind is not Local are ignored. The name index then
                    // comes from EndIndex, with the same bounds and duplicate checks as plain
                    // names.
                    if (workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(((RangeRecord3)token).StartIndex)].Kind != CellKind2.Local)
                        break;
                    nameIndex = ((RangeRecord3)token).EndIndex;
                    if (nameIndex < workbook.Formulas.Count && (workbook.Formulas[nameIndex].FormulaTokens != null)) {
                        if (names.IndexOf(nameIndex)<0)
                            names.Add(nameIndex);

                    }
                    break;
                case Key.Ref3d:
                case Key.Ref3dV:
                case Key.Ref3dA:
                    cellRef3d = (MultiRangeEntry)token;

                    // The entry's first value picks the book and its second and third values give
                    // an inclusive sheet range. An entry covering sheets 1 to 3 adds the same row
                    // and column from sheets 1, 2 and 3. Sheet indices at or past Sheets.Count are
                    // skipped.
                    bookIndex = sheet.Workbook.ExternalSheets.GetFirstValue(cellRef3d.Identifier);
                    if (sheet.Workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                        break;
                    for (int sheetIndex = sheet.Workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier); sheetIndex <= sheet.Workbook.ExternalSheets.GetThirdValue(cellRef3d.Identifier); sheetIndex++)
                        if (sheetIndex < sheet.Workbook.Sheets.Count)
                            cells.AddCell(sheet.Workbook.Sheets[sheetIndex][(int)cellRef3d.Row, (int)cellRef3d.Column]);
                    break;
                case Key.Area3d:
                case Key.Area3dV:
                case Key.Area3dA:
                    area3d = (AreaReferenceToken)token;

                    // 3D areas pass through the same Local-book test as 3D cell references before
                    // anything is collected.
                    bookIndex3d = workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
                    if (workbook.FunctionNames[bookIndex3d].Kind != CellKind2.Local)
                        break;

                    // For a full-column span, every column from ColumnFirst to ColumnLast is added
                    // on each sheet in the entry's range that exists in the workbook.
                    if (area3d.RowFirst == 0 && area3d.RowLast == 0xffff)
                        for (int sheetIndex=workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex); sheetIndex<=workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex);sheetIndex++)
                            for (int col=(int)area3d.ColumnFirst;col<= (int)area3d.ColumnLast; col++)
                                if (sheetIndex < workbook.Sheets.Count)
                                    columns.AddIfMissing(workbook.Sheets[sheetIndex].Columns[col]);
                    // For a full-row span, every row from RowFirst to RowLast is added on each
                    // existing sheet in the range.
                    if (area3d.ColumnFirst == 0 && area3d.ColumnLast == 256)
                        for (int sheetIndex = workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex); sheetIndex <= workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex); sheetIndex++)
                            for (int row = (int)area3d.RowFirst; row <= (int)area3d.RowLast; row++)
                                if (sheetIndex < workbook.Sheets.Count)
                                    rows.AddIfMissing(workbook.Sheets[sheetIndex].Rows[row]);

                    // Any other 3D area is kept as a SheetArea that carries both the sheet range
                    // and the rectangle, to be expanded after the token loop.
                    if ((area3d.RowFirst != 0 || area3d.RowLast != 0xffff) && (area3d.ColumnFirst != 0 || area3d.ColumnLast != 256))
                        sheetAreas.AddIfMissing(new SheetArea(workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex), workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex), (int)area3d.RowFirst, (int)area3d.RowLast, (int)area3d.ColumnFirst, (int)area3d.ColumnLast));

                    break;
                default:
                    break;
            }
        }

        /* Cells from arrays */
        for (int areaIndex=0;areaIndex<areas.Count;areaIndex++)
            for (int row=areas[areaIndex].FirstRow;row<=areas[areaIndex].LastRow;row++)
                for (int col = areas[areaIndex].FirstColumn; col <= areas[areaIndex].LastColumn; col++)
                    cells.AddCell(sheet[row, col]);

        // Each stored 3D rectangle is expanded on every sheet from FirstSheet to LastSheet. The
        // Sheets.Count test drops sheets that the workbook does not hold.
        for (int areaIndex=0;areaIndex<sheetAreas.Count;areaIndex++) {
            int sheetIndex = sheetAreas[areaIndex].FirstSheet;
            while (sheetIndex <= sheetAreas[areaIndex].LastSheet) {
                 for (int row = sheetAreas[areaIndex].Range.FirstRow; row <= sheetAreas[areaIndex].Range.LastRow; row++)
                    for (int col = sheetAreas[areaIndex].Range.FirstColumn; col <= sheetAreas[areaIndex].Range.LastColumn; col++)
                        if (sheetIndex < sheet.Workbook.Sheets.Count)
                            cells.AddCell(sheet.Workbook.Sheets[sheetIndex][row, col]);
                sheetIndex++;
            }
        }
    }

    /// <summary>
    /// Does the same work as ExtractReferences but decodes tokens straight from bytes and also
    /// follows MemArea tokens. The first two bytes give the length of the token stream. Extra data
    /// for MemArea tokens is read in order from the bytes that follow the stream, and only the
    /// cells it holds are added.
    /// </summary>
    public static void ExtractReferencesFromBytes(byte[] data, Workbook workbook, Worksheet sheet, out CellList cells, out IndexList names, out ObjectList rows, out SheetColumnCollection columns) {
        cells = new CellList();
        names = new IndexList();
        rows = new ObjectList();
        columns = new SheetColumnCollection();
        ushort position = 2;
        // With a stored length of 11, for example, end is 13: tokens are read from offset 2 up to
        // 13, and the first MemArea block starts at 13.
        ushort end = (ushort)(System.BitConverter.ToUInt16(data, 0) + position);
        ushort dataOffset = end;
        CellRange2Collection areas = new CellRange2Collection();
        SheetAreaCollection sheetAreas = new SheetAreaCollection();

        Token3 token;
        while (position < end) {
            // The token is decoded at the current position; the position moves on by token.Length
            // at the end of each pass, whether or not the token is used, which keeps later tokens
            // aligned.
            token = Token3.ParseToken(data, position);
            if (token.ExtensionInfo == Priority.Operand || token.ExtensionInfo == Priority.Control) {
                ushort nameIndex;
                int bookIndex;
                switch (token.RecordKind) {
                    case Key.Name:
                    case Key.NameV:
                    case Key.NameA:
                        nameIndex = ((ShortRecord)token).ZeroBasedIndex;
                        if (nameIndex < workbook.Formulas.Count && (workbook.Formulas[nameIndex].FormulaTokens != null)) {
                            if (names.IndexOf(nameIndex) < 0)
                                names.Add(nameIndex);
                        }
                        break;
                    case Key.Ref:
                    case Key.RefV:
                    case Key.RefA:
                        RangeEntry cellRef = (RangeEntry)token;
                        cells.AddCell(sheet[(int)cellRef.Row, (int)cellRef.Column]);
                        break;
                    case Key.Area:
                    case Key.AreaV:
                    case Key.AreaA:
                        AreaToken area = (AreaToken)token;
                        if (area.RowFirst == 0 && area.RowLast == 0xffff)
                            for (int col = (int)area.ColumnFirst; col <= (int)area.ColumnLast; col++)
                                columns.AddIfMissing(sheet.Columns[col]);

                        if (area.ColumnFirst == 0 && area.ColumnLast == 256)
                            for (int row = (int)area.RowFirst; row <= (int)area.RowLast; row++)
                                rows.AddIfMissing(sheet.Rows[row]);

                        if ((area.RowFirst != 0 || area.RowLast != 0xffff) && (area.ColumnFirst != 0 || area.ColumnLast != 256))
                            areas.AddIfMissing(new CellRange2((int)area.RowFirst, (int)area.RowLast, (int)area.ColumnFirst, (int)area.ColumnLast));
                        break;
                    case Key.MemArea:
                    case Key.MemAreaV:
                    case Key.MemAreaA:
                        ((LinkRecord)token).DataOffset = dataOffset;

                        ushort length = ((LinkRecord)token).DataLength;
                        byte[] subData = new byte[length];
                        System.Array.Copy(data, dataOffset, subData, 0, length);
                        dataOffset += length;

                        // The copied block is read as its own formula byte stream, with its own
                        // length prefix, so it yields cells only and never adds names, rows or
                        // columns.
                        cells.AddRange(FormulaParser.CollectCellsFromBytes(subData, sheet));
                        break;
                    case Key.NameX:
                    case Key.NameXV:
                    case Key.NameXA:
                        if (workbook.FunctionNames[workbook.ExternalSheets.GetFirstValue(((RangeRecord3)token).StartIndex)].Kind != CellKind2.Local)
                            break;
                        nameIndex = ((RangeRecord3)token).EndIndex;
                        if (nameIndex < workbook.Formulas.Count && (workbook.Formulas[nameIndex].FormulaTokens != null)) {
                            if (names.IndexOf(nameIndex) < 0)
                                names.Add(nameIndex);
                        }
                        break;
                    case Key.Ref3d:
                    case Key.Ref3dV:
                    case Key.Ref3dA:
                        MultiRangeEntry cellRef3d = (MultiRangeEntry)token;
                        // Same book check and inclusive sheet range as in ExtractReferences;
                        // indices beyond the workbook's sheets are skipped.
                        bookIndex = sheet.Workbook.ExternalSheets.GetFirstValue(cellRef3d.Identifier);
                        if (sheet.Workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                            break;
                        for (int sheetIndex = sheet.Workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier); sheetIndex <= sheet.Workbook.ExternalSheets.GetThirdValue(cellRef3d.Identifier); sheetIndex++)
                            if (sheetIndex < sheet.Workbook.Sheets.Count)
                                cells.AddCell(sheet.Workbook.Sheets[sheetIndex][(int)cellRef3d.Row, (int)cellRef3d.Column]);
                        break;
                    case Key.Area3d:
                    case Key.Area3dV:
                    case Key.Area3dA:
                        AreaReferenceToken area3d = (AreaReferenceToken)token;

                        // bookIndex is reused here for the 3D area's book; it is reassigned before
                        // every use, so the earlier Ref3d value never carries over.
                        bookIndex = workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
                        if (workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                            break;

                        if (area3d.RowFirst == 0 && area3d.RowLast == 0xffff)
                            for (int sheetIndex=workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex); sheetIndex<=workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex);sheetIndex++)
                                for (int col=(int)area3d.ColumnFirst;col<= (int)area3d.ColumnLast; col++)
                                    if (sheetIndex < workbook.Sheets.Count)
                                        columns.AddIfMissing(workbook.Sheets[sheetIndex].Columns[col]);
                        if (area3d.ColumnFirst == 0 && area3d.ColumnLast == 256)
                            for (int sheetIndex = workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex); sheetIndex <= workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex); sheetIndex++)
                                for (int row = (int)area3d.RowFirst; row <= (int)area3d.RowLast; row++)
                                    if (sheetIndex < workbook.Sheets.Count)
                                        rows.AddIfMissing(workbook.Sheets[sheetIndex].Rows[row]);

                        // Rectangles that are not full spans go into sheetAreas and are expanded
                        // across their sheet range after the loop.
                        if ((area3d.RowFirst != 0 || area3d.RowLast != 0xffff) && (area3d.ColumnFirst != 0 || area3d.ColumnLast != 256))
                            sheetAreas.AddIfMissing(new SheetArea(workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex), workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex), (int)area3d.RowFirst, (int)area3d.RowLast, (int)area3d.ColumnFirst, (int)area3d.ColumnLast));
                        break;
                    default:
                        break;
                }
            }
            // The sum is cast back to ushort because position and token.Length are combined as int
            // in C#.
            position = (ushort)(position + token.Length);
        }

        /* Cells from arrays */
        for (int areaIndex = 0; areaIndex < areas.Count; areaIndex++)
            for (int row = areas[areaIndex].FirstRow; row <= areas[areaIndex].LastRow; row++)
                for (int col = areas[areaIndex].FirstColumn; col <= areas[areaIndex].LastColumn; col++)
                    cells.AddCell(sheet[row, col]);

        // Expands each stored 3D rectangle on every existing sheet in its range, as in
        // ExtractReferences.
        for (int areaIndex = 0; areaIndex < sheetAreas.Count; areaIndex++)
        {
            int sheetIndex = sheetAreas[areaIndex].FirstSheet;
            while (sheetIndex <= sheetAreas[areaIndex].LastSheet)
            {
                for (int row = sheetAreas[areaIndex].Range.FirstRow; row <= sheetAreas[areaIndex].Range.LastRow; row++)
                    for (int col = sheetAreas[areaIndex].Range.FirstColumn; col <= sheetAreas[areaIndex].Range.LastColumn; col++)
                        if (sheetIndex < sheet.Workbook.Sheets.Count)
                            cells.AddCell(sheet.Workbook.Sheets[sheetIndex][row, col]);
                sheetIndex++;
            }
        }
    }

    /// <summary>
    /// Returns only individual cells referenced by a token list, expanding each area as soon as it
    /// is read rather than collecting rectangles first. Names are not followed, and areas spanning
    /// all rows or all columns add nothing here.
    /// </summary>
    public static CellList CollectCells(CloneableList tokens, Worksheet sheet) {
        CellList cells = new CellList();
        for (int index = 0; index < tokens.Count; index++) {
            Token3 token = tokens[index];
            if (token.ExtensionInfo != Priority.Operand && token.ExtensionInfo != Priority.Control)
                continue;
            switch (token.RecordKind) {
                case Key.Ref:
                case Key.RefV:
                case Key.RefA:
                    RangeEntry cellRef = (RangeEntry)token;
                    cells.AddCell(sheet[(int)cellRef.Row, (int)cellRef.Column]);
                    break;
                case Key.Area:
                case Key.AreaV:
                case Key.AreaA:
                    AreaToken area = (AreaToken)token;
                    // A full-row or full-column span adds no cells at all, unlike
                    // ExtractReferences, which turns it into rows or columns.
                    if (area.RowFirst == 0 && area.RowLast == 0xffff || area.ColumnFirst == 0 && area.ColumnLast == 256)
                        break;
                    // Every cell of the rectangle is added on the given sheet, row by row, left to
                    // right.
                    for (int row = (int)area.RowFirst; row <= (int)area.RowLast; row++)
                        for (int col = (int)area.ColumnFirst; col <= (int)area.ColumnLast; col++)
                            cells.AddCell(sheet[row, col]);
                    break;
                case Key.Ref3d:
                case Key.Ref3dV:
                case Key.Ref3dA:
                    MultiRangeEntry cellRef3d = (MultiRangeEntry)token;
                    // Single-cell 3D references count only for Local books and are added once for
                    // each existing sheet in the entry's inclusive range.
                    int bookIndex = sheet.Workbook.ExternalSheets.GetFirstValue(cellRef3d.Identifier);
                    if (sheet.Workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                        break;

                    for (int sheetIndex = sheet.Workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier); sheetIndex <= sheet.Workbook.ExternalSheets.GetThirdValue(cellRef3d.Identifier); sheetIndex++)
                        if (sheetIndex < sheet.Workbook.Sheets.Count)
                            cells.AddCell(sheet.Workbook.Sheets[sheetIndex][(int)cellRef3d.Row, (int)cellRef3d.Column]);
                    break;
                case Key.Area3d:
                case Key.Area3dV:
                case Key.Area3dA:
                    AreaReferenceToken area3d = (AreaReferenceToken)token;
                    if (area3d.RowFirst == 0 && area3d.RowLast == 0xffff || area3d.ColumnFirst == 0 && area3d.ColumnLast == 256)
                        break;
                    int bookIndex3d = sheet.Workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
                    if (sheet.Workbook.FunctionNames[bookIndex3d].Kind != CellKind2.Local || area3d.RowFirst == 0 || area3d.RowLast == 0xfffff || area3d.ColumnFirst == 0 || area3d.ColumnLast == 0xff)
                        break;
                    // Each existing sheet in the entry's range gets the whole rectangle added.
                    for (int sheetIndex = sheet.Workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex); sheetIndex <= sheet.Workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex); sheetIndex++) {
                        for (int row = (int)area3d.RowFirst; row <= (int)area3d.RowLast; row++)
                            for (int col = (int)area3d.ColumnFirst; col <= (int)area3d.ColumnLast; col++)
                                if (sheetIndex < sheet.Workbook.Sheets.Count)
                                    cells.AddCell(sheet.Workbook.Sheets[sheetIndex][row, col]);

                    }
                    break;
                default:

                    break;
            }
        }
        return cells;
    }

    /// <summary>
    /// The byte-stream counterpart of CollectCells. MemArea tokens take their extra data from after
    /// the token stream and are read by calling this method again on that block. A nested block's
    /// own length prefix and trailing data are therefore read relative to the block, not to the
    /// outer array.
    /// </summary>
    public static CellList CollectCellsFromBytes(byte[] data, Worksheet sheet) {
        CellList cells = new CellList();
        ushort position = 2;
        // end is the stream length plus the two prefix bytes, and dataOffset starts there because
        // MemArea data follows the tokens directly.
        ushort end = (ushort)(System.BitConverter.ToUInt16(data, 0) + position);
        ushort dataOffset = end;

        Token3 token;
        while (position < end) {
            token = Token3.ParseToken(data, position);
            if (token.ExtensionInfo == Priority.Operand || token.ExtensionInfo == Priority.Control) {
                switch (token.RecordKind) {
                    case Key.Ref:
                    case Key.RefV:
                    case Key.RefA:
                        RangeEntry cellRef = (RangeEntry)token;
                        cells.AddCell(sheet[(int)cellRef.Row, (int)cellRef.Column]);
                        break;
                    case Key.Area:
                    case Key.AreaV:
                    case Key.AreaA:
                        AreaToken area = (AreaToken)token;
                        if (area.RowFirst == 0 && area.RowLast == 0xffff || area.ColumnFirst == 0 && area.ColumnLast == 256)
                            break;
                        for (int row = (int)area.RowFirst; row <= (int)area.RowLast; row++)
                            for (int col = (int)area.ColumnFirst; col <= (int)area.ColumnLast; col++)
                                cells.AddCell(sheet[row, col]);
                        break;
                    case Key.MemArea:
                    case Key.MemAreaV:
                    case Key.MemAreaA:
                        ((LinkRecord)token).DataOffset = dataOffset;

                        // Blocks are taken one after another, so MemArea tokens must be met in the
                        // same order as their data was written.
                        ushort length = ((LinkRecord)token).DataLength;
                        byte[] subData = new byte[length];
                        System.Array.Copy(data, dataOffset, subData, 0, length);
                        dataOffset += length;

                        cells.AddRange(FormulaParser.CollectCellsFromBytes(subData, sheet));
                        break;
                    case Key.Ref3d:
                    case Key.Ref3dV:
                    case Key.Ref3dA:
                        MultiRangeEntry cellRef3d = (MultiRangeEntry)token;
                        int bookIndex = sheet.Workbook.ExternalSheets.GetFirstValue(cellRef3d.Identifier);
                        if (sheet.Workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                            break;
                        for (int sheetIndex = sheet.Workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier); sheetIndex <= sheet.Workbook.ExternalSheets.GetThirdValue(cellRef3d.Identifier); sheetIndex++)
                            if (sheetIndex < sheet.Workbook.Sheets.Count)
                                cells.AddCell(sheet.Workbook.Sheets[sheetIndex][(int)cellRef3d.Row, (int)cellRef3d.Column]);
                        break;
                    case Key.Area3d:
                    case Key.Area3dV:
                    case Key.Area3dA:
                        AreaReferenceToken area3d = (AreaReferenceToken)token;
                        // Full spans are skipped before the book lookup, so no external-sheet
                        // entry is read for them.
                        if (area3d.RowFirst == 0 && area3d.RowLast == 0xffff || area3d.ColumnFirst == 0 && area3d.ColumnLast == 256)
                            break;
                        int bookIndex3d = sheet.Workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
                        if (sheet.Workbook.FunctionNames[bookIndex3d].Kind != CellKind2.Local)
                            break;
                        // Walks the inclusive sheet range of the entry; a sheet index past the
                        // workbook's sheets adds no cells, but the loop still runs through the end
                        // of the range.
                        int sheetIndex3d = sheet.Workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex);
                        while (sheetIndex3d <= sheet.Workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex)) {
                            for (int row = (int)area3d.RowFirst; row <= (int)area3d.RowLast; row++)
                                for (int col = (int)area3d.ColumnFirst; col <= (int)area3d.ColumnLast; col++)
                                    if (sheetIndex3d < sheet.Workbook.Sheets.Count)
                                        cells.AddCell(sheet.Workbook.Sheets[sheetIndex3d][row, col]);
                            sheetIndex3d++;
                        }
                        break;
                    default:

                        break;
                }
            }
            position = (ushort)(position + token.Length);
        }

        return cells;
    }

    /// <summary>
    /// Returns the index of the one sheet shared by all 3D references to Local books, plus one. It
    /// returns 0 when any such reference spans more than one sheet, when two of them name different
    /// sheets, or when there are none at all, since sheetIndex then stays -1 and -1 + 1 is 0. For
    /// example, references that all point at sheet 2 give 3. References to other books are ignored.
    /// </summary>
    public static uint FindUniqueRowOffset(CloneableList tokens, Workbook workbook) {
        int sheetIndex = -1;
        for (int index = 0; index < tokens.Size; index++) {
            Token3 token = tokens[index];
            if (token.ExtensionInfo != Priority.Operand && token.ExtensionInfo != Priority.Control)
                continue;
            switch (token.RecordKind) {
                case Key.Ref3d:
                case Key.Ref3dV:
                case Key.Ref3dA:
                    MultiRangeEntry cellRef3d = (MultiRangeEntry)token;
                    int bookIndex = workbook.ExternalSheets.GetFirstValue(cellRef3d.Identifier);
                    if (workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                        break;
                    // The inner break leaves the switch for a single-sheet reference that agrees
                    // with any sheet already seen. Every other case falls through to return 0 at
                    // once.
                    if (workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier) == workbook.ExternalSheets.GetThirdValue(cellRef3d.Identifier)) {
                        if (sheetIndex == -1 || sheetIndex == workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier)) {
                            sheetIndex = workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier);
                            break;
                        }
                    }
                    return 0;
                case Key.Area3d:
                case Key.Area3dV:
                case Key.Area3dA:
                    AreaReferenceToken area3d = (AreaReferenceToken)token;
                    int bookIndex3d = workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
                    if (workbook.FunctionNames[bookIndex3d].Kind != CellKind2.Local)
                        break;
                    // For areas, the same rule is written out step by step: a range over several
                    // sheets, or a sheet differing from the first one found, ends the scan with 0.
                    if (workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex) != workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex)) {
                        return 0;
                    }

                    if (sheetIndex == -1) {
                        sheetIndex = workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex);
                    } else if (sheetIndex != workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex)) {
                        return 0;
                    }
                    break;
                default:
                    break;
            }
        }
        // 0 is kept free to mean "no single sheet", so sheet k is reported as k + 1.
        return (uint)(sheetIndex + 1);
    }

    /// <summary>
    /// Applies the same single-sheet rule to a byte stream. MemArea extra data is not read here;
    /// only the tokens inside the length-prefixed stream are checked.
    /// </summary>
    public static uint FindUniqueRowOffsetFromBytes(byte[] data, Workbook workbook) {
        ushort position = 2;
        ushort end = (ushort)(System.BitConverter.ToUInt16(data, 0) + position);
        int sheetIndex = -1;

        Token3 token;
        while (position < end) {
            token = Token3.ParseToken(data, position);
            if (token.ExtensionInfo == Priority.Operand || token.ExtensionInfo == Priority.Control) {
                switch (token.RecordKind) {
                    case Key.Ref3d:
                    case Key.Ref3dV:
                    case Key.Ref3dA:
                        MultiRangeEntry cellRef3d = (MultiRangeEntry)token;
                        int bookIndex = workbook.ExternalSheets.GetFirstValue(cellRef3d.Identifier);
                        if (workbook.FunctionNames[bookIndex].Kind != CellKind2.Local)
                            break;
                        if (workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier) == workbook.ExternalSheets.GetThirdValue(cellRef3d.Identifier)) {
                            if (sheetIndex == -1 || sheetIndex == workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier)) {
                                sheetIndex = workbook.ExternalSheets.GetSecondValue(cellRef3d.Identifier);
                                break;
                            }
                        }
                        return 0;
                    case Key.Area3d:
                    case Key.Area3dV:
                    case Key.Area3dA:
                        AreaReferenceToken area3d = (AreaReferenceToken)token;
                        int bookIndex3d = workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
                        if (workbook.FunctionNames[bookIndex3d].Kind != CellKind2.Local)
                            break;
                        if (workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex) != workbook.ExternalSheets.GetThirdValue(area3d.ExternalSheetIndex)) {
                            return 0;
                        }
                        if (sheetIndex == -1) {
                            sheetIndex = workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex);
                        } else if (sheetIndex != workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex)) {
                            return 0;
                        }
                        break;
                    default:
                        break;
                }
            }
            // Every token advances the position by its length, including tokens that are not
            // operands.
            position = (ushort)(position + token.Length);
        }
        return (uint)(sheetIndex + 1);
    }

    /// <summary>
    /// For a Local book, reads the Value of the cell at Row and Column on the sheet given by the
    /// entry's second value; only the first sheet of the range is used. For an External book it
    /// returns the reference's own GetValue result. Any other book kind, or an
    /// IndexOutOfRangeException during the lookups, gives null. Other exceptions propagate.
    /// </summary>
    internal static object ResolveReferenceValue(MultiRangeEntry reference, Cell cell) {
        ushort identifier = reference.Identifier;
        try {
            int bookIndex = cell.Worksheet.Workbook.ExternalSheets.GetFirstValue(identifier);
            if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.Local)
                return cell.Worksheet.Workbook.Sheets[cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(identifier)][(int)reference.Row, (int)reference.Column].Value;
            if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.External)
                return reference.GetValue();
        } catch (System.IndexOutOfRangeException) {
            /* Deliberately ignored - return null */
        }

        return null;
    }

    /// <summary>
    /// Passes both operands and the evaluating cell straight to the operator's own Evaluate and
    /// returns whatever it produces.
    /// </summary>
    internal static object EvaluateExpression(BinaryOperatorToken op, System.Collections.Stack stack, object left, object right, Cell cell) {
        return op.Evaluate(left, right, cell);
    }

    /// <summary>
    /// When the first token is a RangeIndexToken and bit 8 of FormulaFlags is clear, the formula is
    /// looked up in the worksheet's ArrayFormulas. The key joins FirstIndex and LastIndex with a
    /// separator string, and the matching payload is parsed and evaluated in place of the given
    /// tokens. The cell's position relative to those indices is kept for choosing an element of the
    /// result. A missing entry makes the whole call return null.
    /// </summary>
    public static object EvaluateFormula(CloneableList tokens, Cell cell) {
        bool shared = false;
        int rowOffset = 0, columnOffset = 0;

        object result;
        if (tokens[0] is RangeIndexToken && (cell.FormulaFlags & 8u) != 8u) {
            RangeIndexToken rangeIndex = (RangeIndexToken)tokens[0];
            uint first = rangeIndex.FirstIndex, last = rangeIndex.LastIndex;

            if (cell.Worksheet.ArrayFormulas.ContainsKey(first + ResourceStrings.DecodeString("", 58702) + last)) {
                tokens = FormulaParser.ParseInstructions(cell.Worksheet.ArrayFormulas[first + ResourceStrings.DecodeString("", 58702) + last].Payload, cell.Worksheet.Workbook, null);
                // For example, FirstIndex 4 and a cell on row 6 give rowOffset 2, which later
                // selects row 2 of an array result or shifts an area's origin by two rows.
                rowOffset = (int)(cell.Row - first);
                columnOffset = (int)(cell.Column - last);
                shared = true;
            } else {
                return null;
            }
        }


        try {
            // Evaluation errors are handed to changedHandler when one is set, and the cell's
            // current Value is returned unchanged. Without a handler the original exception is
            // rethrown, keeping its stack trace.
            result = FormulaParser.EvaluateTokens(tokens, cell);
        } catch (System.Exception ex) {
            if (FormulaParser.changedHandler != null) {
                FormulaParser.changedHandler(cell, new ExceptionEventArgs(ex));
                return cell.Value;
            }
			throw;
        }

        // A null result is reported as 0, not null.
        if (result == null)
            return 0;

        // An array result gives the element at the cell's offsets for a shared formula, and
        // otherwise its top-left element.
        if (result is ArrayConstantToken) {
            if (shared)
                return (((ArrayConstantToken)result).GetValue() as object[,])[rowOffset, columnOffset];
            else
                return (((ArrayConstantToken)result).GetValue() as object[,])[0, 0];
        }

        // For a shared formula the area's origin is shifted by the offsets. Otherwise an implicit
        // intersection is made: a one-column area whose rows include the cell's row gives the
        // value in that column on the cell's row, a one-row area does the same by column, and
        // anything else gives FormulaError.Value. For example, an area over rows 0 to 9 of column
        // 0, evaluated from row 4, gives the value at row 4, column 0.
        if (result is AreaToken) {
            AreaToken area = (AreaToken)result;
            if (shared)
                return area.SourceSheet[(int)(area.RowFirst + rowOffset), (int)(area.ColumnFirst + columnOffset)];
            CellAddress address = cell.GetAddress();
            if (area.ColumnLast - area.ColumnFirst == 0 && address.Row >= area.RowFirst && address.Row <= area.RowLast)
                return cell.Worksheet[address.Row, (int)area.ColumnFirst].Value;
            if (area.RowLast - area.RowFirst == 0 && address.Column >= area.ColumnFirst && address.Column <= area.ColumnLast)
                return cell.Worksheet[(int)area.RowFirst, address.Column].Value;
            return FormulaError.Value;
        }

        if (result is AreaReferenceToken) {
            AreaReferenceToken area3d = (AreaReferenceToken)result;
            // The book descriptor decides where a 3D area is read from: a sheet of this workbook,
            // an external book, or, for any other kind, the raw result returned unchanged.
            int bookIndex = cell.Worksheet.Workbook.ExternalSheets.GetFirstValue(area3d.ExternalSheetIndex);
            Worksheet target;
            if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.Local) {
                // A local target is the sheet named by the entry's second value; the offset and
                // intersection rules then match those for plain areas.
                target = cell.Worksheet.Workbook.Sheets[cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex)];
                if (shared)
                    return target[(int)(area3d.RowFirst + rowOffset), (int)(area3d.ColumnFirst + columnOffset)];
                else {
                    CellAddress address = cell.GetAddress();
                    if (area3d.ColumnLast - area3d.ColumnFirst == 0 && address.Row >= area3d.RowFirst && address.Row <= area3d.RowLast)
                        return target[address.Row, (int)area3d.ColumnFirst].Value;
                    if (area3d.RowLast - area3d.RowFirst == 0 && address.Column >= area3d.ColumnFirst && address.Column <= area3d.ColumnLast)
                        return target[(int)area3d.RowFirst, address.Column].Value;
                    return FormulaError.Value;
                }
            } else if (cell.Worksheet.Workbook.FunctionNames[bookIndex].Kind == CellKind2.External) {
                Descriptor descriptor = cell.Worksheet.Workbook.FunctionNames[bookIndex];
                // The external file name is resolved against this workbook's SourceName and is
                // used only when deciding whether to load the external book.
                string fileName = descriptor.ResolveText(cell.Worksheet.Workbook.SourceName);
                // Unless external links are allowed and the book exists, the cached values the reference holds are used.
                target = area3d.Parts[0];
                if (cell.Worksheet.Workbook.UpdateExternalReferences && System.IO.File.Exists(fileName)) {
                    // The external book is loaded anew on every evaluation that reaches this
                    // point, using the primary and secondary texts copied from this workbook's
                    // Cache.
                    CacheEvents external = new CacheEvents() {
                        PrimaryText = cell.Worksheet.Workbook.Cache.PrimaryText,
                        SecondaryText = cell.Worksheet.Workbook.Cache.SecondaryText
                    };
                    external.LoadFile(fileName);
                    // The sheet is picked from the loaded book by the entry's second value, so its
                    // numbering must match the external book's sheet order.
                    target = external.Items.Sheets[cell.Worksheet.Workbook.ExternalSheets.GetSecondValue(area3d.ExternalSheetIndex)];
                }
                // Shared formulas read the cell at the area's origin shifted by the offsets; other
                // formulas use the same one-row or one-column intersection as local areas.
                if (shared)
                    return target[(int)(area3d.RowFirst + rowOffset), (int)(area3d.ColumnFirst + columnOffset)];
                else {
                    CellAddress address = cell.GetAddress();
                    if (area3d.ColumnLast - area3d.ColumnFirst == 0 && address.Row >= area3d.RowFirst && address.Row <= area3d.RowLast)
                        return target[address.Row, (int)area3d.ColumnFirst].Value;
                    if (area3d.RowLast - area3d.RowFirst == 0 && address.Column >= area3d.ColumnFirst && address.Column <= area3d.ColumnLast)
                        return target[(int)area3d.RowFirst, address.Column].Value;
                    return FormulaError.Value;
                }
            } else
                return result;
        }

        // A plain cell reference is read from the evaluating cell's own worksheet, and an empty
        // cell gives 0.
        if (result is RangeEntry) {
            object value;
            if ((value = cell.Worksheet[(int)((RangeEntry)result).Row, (int)((RangeEntry)result).Column].Value) == null)
                return 0;
            else
                return value;
        }

        // A 3D cell reference is resolved through ResolveReferenceValue; a null from it, whether
        // from an unknown book kind or a caught index error, becomes 0.
        if (result is MultiRangeEntry) {
            object value;
            if ((value = FormulaParser.ResolveReferenceValue((MultiRangeEntry)result, cell)) == null)
                return 0;
            else
                return value;
        }

        // Any other record gives its own value, and a result of any other type is returned as it
        // is.
        if (result is BaseRecord)
            return ((BaseRecord)result).GetValue();

        return result;
    }
}

#pragma warning restore 1591

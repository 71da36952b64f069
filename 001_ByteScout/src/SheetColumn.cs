/// <summary>
/// Represents one worksheet column. It holds the column's raw width, a flag word, and references to
/// a font record and a cell-format record, both drawn from the workbook's shared pools. Each
/// formatting setter first checks sheet protection. It then adds a modified copy of the column's
/// record to the pool and keeps the pooled result, and finally writes the same value into the cell
/// at ColumnIndex in each row. Width changes go through conversions between pixels, points and raw
/// units. When the sheet has placed objects, their pixel positions are captured before the width
/// changes and written back after it. AutoFit measures non-wrapped cell text with GDI+ to choose a
/// pixel width.
/// </summary>
internal class SheetColumn : IColumnFormat, IColumnLayout, CellFormatTarget {
    /// <summary>
    /// Position given at construction and exposed through Index. Width anchoring and HasContent
    /// compare against it, while cell access through rows uses ColumnIndex.
    /// </summary>
    private int index;
    private Worksheet worksheet;
    internal ushort ColumnIndex;
    /// <summary>
    /// Bit 1 marks the column as selected. Bit 2 is kept set while widthRaw differs from the
    /// sheet's default width and cleared when it matches.
    /// </summary>
    internal ushort flags;
    internal ushort Outline;
    internal Font2 fontFormat;
    internal BorderFormat2 borderFormat;
    internal CellList fillFormat;
    /// <summary>
    /// Width in 1/256ths of the workbook's maximum digit width, as both pixel conversions assume.
    /// The sheet default is the worksheet's character limit.
    /// </summary>
    internal uint widthRaw;
    /// <summary>
    /// Starts from the workbook's first font and first cell-format record and the sheet's default
    /// width, so a new column reports IsDefaultWidth as true.
    /// </summary>
    internal SheetColumn(Worksheet a, int b) {
        Outline = 15;
        worksheet = a;
        fontFormat = a.Workbook.Fonts[0];
        borderFormat = a.Workbook.CellFormats[0];
        widthRaw = a.characterLimit;
        index = b;
    }
    internal int Index {
        get {
            return index;
        }
        set {
            index = value;
        }
    }
    /// <summary>
    /// Throws only when the sheet is protected (state 1) and the FormatCells permission bit is
    /// missing. An unprotected sheet always passes.
    /// </summary>
    private void CheckFormatCellsAllowed() {
        if (worksheet.ProtectionState == 1 && (worksheet.Permissions & ProtectionFlags.FormatCells) != ProtectionFlags.FormatCells) {
            throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
        }
    }
    /// <summary>
    /// Same rule as CheckFormatCellsAllowed but tests the FormatColumns permission, which guards
    /// width and selection changes.
    /// </summary>
    private void CheckFormatColumnsAllowed() {
        if (worksheet.ProtectionState == 1 && (worksheet.Permissions & ProtectionFlags.FormatColumns) != ProtectionFlags.FormatColumns) {
            throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
        }
    }
    /// <summary>
    /// Throws whenever the sheet is protected, whatever permissions are granted.
    /// </summary>
    private void CheckNotProtected() {
        if (worksheet.ProtectionState == 1) {
            throw new Bytescout.Spreadsheet.SpreadsheetProtectionException(StringTable.Text06);
        }
    }
    /// <summary>
    /// Getter converts raw units to pixels and then scales them by HorizontalScale/20. The setter
    /// divides by the digit width, rounds to two decimals, and scales back into raw units. The
    /// setter assigns widthRaw directly, so unlike WidthInPixels it does no protection check, no
    /// object re-anchoring and no update of flag bit 2.
    /// </summary>
    internal double WidthInPoints {
        get {
            return (widthRaw + MathUtil.Truncate(128d / worksheet.Workbook.MaxDigitWidth)) / 256d * worksheet.Workbook.MaxDigitWidth * worksheet.Workbook.HorizontalScale / 20d;
        }
        set {
            widthRaw = (uint)(MathUtil.Truncate(value / worksheet.Workbook.MaxDigitWidth * 100d + 0.5) / 100d * 256d / worksheet.Workbook.HorizontalScale * 20d);
        }
    }
    /// <summary>
    /// With max digit width 7 and raw 2304, the getter gives trunc((2304 + trunc(128/7) = 18) / 256
    /// * 7) = trunc(63.49) = 63. Setting 64 gives trunc(64/7*100 + 0.5)/100 = 9.14, and 9.14 * 256
    /// becomes raw 2339, which reads back as 64.
    /// </summary>
    public uint WidthInPixels {
        get {
            return (uint)MathUtil.Truncate((widthRaw + MathUtil.Truncate(128d / worksheet.Workbook.MaxDigitWidth)) / 256d * worksheet.Workbook.MaxDigitWidth);
        }
        set {
            WidthRaw = (uint)(MathUtil.Truncate(value / worksheet.Workbook.MaxDigitWidth * 100d + 0.5) / 100d * 256d);
        }
    }
    /// <summary>
    /// The setter is the single path that keeps placed objects and flag bit 2 consistent with the
    /// width. WidthInPixels routes through it.
    /// </summary>
    protected uint WidthRaw {
        get {
            return widthRaw;
        }
        set {
            CheckFormatColumnsAllowed();
            if (worksheet.Formatting == null) {
                widthRaw = value;
            } else {
                // Two groups are recorded by their position in worksheet.Formatting. Free-floating
                // objects that start right of this column keep both their left and right pixel
                // values. Moving or free-floating objects that span this column keep only their
                // right pixel value.
                IndexList spanning = new IndexList();
                IndexList spanningWidths = new IndexList();
                IndexList following = new IndexList();
                IndexList followingOffsets = new IndexList();
                IndexList followingWidths = new IndexList();
                for (int g = 0; g < worksheet.Formatting.Count; g++) {
                    // An object cannot fall in both groups, because one test needs ColumnIndex
                    // greater than index and the other needs it at most index.
                    if (worksheet.Formatting[g].ColumnIndex > index && worksheet.Formatting[g].Placement == Scale2.FreeFloating) {
                        following.Add(g);
                        followingOffsets.Add(worksheet.Formatting[g].LeftPixel);
                        followingWidths.Add(worksheet.Formatting[g].RightPixel);
                    }
                    if (worksheet.Formatting[g].ColumnIndex <= index && worksheet.Formatting[g].EndColumnIndex >= index) {
                        if (worksheet.Formatting[g].Placement == Scale2.Move || worksheet.Formatting[g].Placement == Scale2.FreeFloating) {
                            spanning.Add(g);
                            spanningWidths.Add(worksheet.Formatting[g].RightPixel);
                        }
                    }
                }
                // The pixel values were captured before this assignment and are written back after
                // it, so each object is given its pre-change pixel values under the new width.
                widthRaw = value;
                for (int h = 0; h < spanning.Count; h++) {
                    worksheet.Formatting[spanning[h]].RightPixel = spanningWidths[h];
                }
                for (int i = 0; i < following.Count; i++) {
                    worksheet.Formatting[following[i]].LeftPixel = followingOffsets[i];
                    worksheet.Formatting[following[i]].RightPixel = followingWidths[i];
                }
            }
            // 65533 is all bits except 2, so this clears only the non-default-width flag and keeps
            // the selection bit.
            if (widthRaw != worksheet.CharacterLimit) {
                flags |= 2;
            } else {
                flags &= 65533;
            }
        }
    }
    /// <summary>
    /// Reading past the last existing row grows the sheet. With 5 rows and Index 7, rows are added
    /// one at a time until the count is 8. Only on that growth path are FirstUsedRow and
    /// LastUsedRow widened; -1 means no used row yet.
    /// </summary>
    public Cell this[int Index] {
        get {
            if (Index < worksheet.Rows.rows.Count) {
                return worksheet.Rows[Index][ColumnIndex];
            }
            while (Index > worksheet.Rows.rows.Count - 1) {
                worksheet.Rows.Add(1);
            }
            if (Index < worksheet.FirstUsedRow || worksheet.FirstUsedRow == -1) {
                worksheet.FirstUsedRow = Index;
            }
            if (Index > worksheet.LastUsedRow) {
                worksheet.LastUsedRow = Index;
            }
            return worksheet.Rows[Index][ColumnIndex];
        }
    }
    /// <summary>
    /// Only writes when the measured width differs from the current pixel width. The write goes
    /// through WidthInPixels and so through the WidthRaw setter and its re-anchoring.
    /// </summary>
    public void AutoFit() {
        CheckFormatColumnsAllowed();
        uint width = MeasureContentWidth();
        if (width == WidthInPixels) {
            return;
        }
        WidthInPixels = width;
        if (widthRaw != worksheet.characterLimit) {
            flags |= 2;
        }
    }
    /// <summary>
    /// Starts from the current pixel width and resets to zero only at the first measurable cell. A
    /// column with no such cell returns its current width, so AutoFit then changes nothing.
    /// </summary>
    private uint MeasureContentWidth() {
        double a = WidthInPixels;
        bool b = true;
        // The used-row range is refreshed first, because the loop below iterates FirstUsedRow
        // through LastUsedRow.
        if (worksheet.BoundsStale) {
            worksheet.RecalculateBounds();
        }
        // The 1x1 bitmap exists only to obtain a Graphics object whose MeasureString works in
        // pixel units.
        using (System.Drawing.Bitmap c = new System.Drawing.Bitmap(1, 1)) {
            using (System.Drawing.Graphics d = System.Drawing.Graphics.FromImage(c)) {
                d.PageUnit = System.Drawing.GraphicsUnit.Pixel;
                for (int f = worksheet.FirstUsedRow; f <= worksheet.LastUsedRow; f++) {
                    // Wrapped, empty and merged cells are skipped, so they never widen the column.
                    if (!worksheet[f, ColumnIndex].WrapText && worksheet[f, ColumnIndex].Value != null && !worksheet[f, ColumnIndex].IsMerged) {
                        if (b) {
                            b = false;
                            a = 0d;
                        }
                        double g = 0d;
                        // Rich-text markup is split into runs, each with its own font. The floored
                        // run widths are summed, so a 40.7 px run and a 12.2 px run count as 52.
                        if (worksheet[f, ColumnIndex].Markup != null && worksheet[f, ColumnIndex].Markup != "") {
                            StringList h;
                            UniqueItemList3 i;
                            TextMeasurer.ParseMarkup(worksheet[f, ColumnIndex].Markup, worksheet.Workbook.DefaultFont, out h, out i);
                            for (int k = 0; k < h.Count; k++) {
                                g += System.Math.Floor((double)d.MeasureString(h[k], i[k].Font).Width);
                            }
                        } else {
                            // Plain text is measured in one piece using the cell's own font.
                            g = System.Math.Floor((double)d.MeasureString(worksheet[f, ColumnIndex].Text, worksheet[f, ColumnIndex].Font).Width);
                        }
                        if (g > a) {
                            a = g;
                        }
                    }
                }
            }
        }
        return (uint)System.Math.Round(a);
    }
    /// <summary>
    /// Whether the column has the sheet's default width.
    /// </summary>
    public bool IsDefaultWidth {
        get {
            return widthRaw == worksheet.CharacterLimit;
        }
    }
    /// <summary>
    /// True when either the font record differs from the workbook's default font or the format
    /// record differs from the first pooled cell format.
    /// </summary>
    public bool HasCustomFont {
        get {
            return fontFormat != worksheet.Workbook.DefaultFont || borderFormat != worksheet.Workbook.CellFormats[0];
        }
    }
    /// <summary>
    /// Rejects the column cheaply when it lies outside the stored column bounds. Otherwise it scans
    /// each stored row whose marked range covers this column. The first cell with a value, a
    /// non-default font or a non-default format returns true.
    /// </summary>
    public bool HasContent {
        get {
            if (Index < worksheet.StoredFirstColumn) {
                return false;
            }
            if (Index > worksheet.StoredLastColumn) {
                return false;
            }
            for (int a = worksheet.StoredFirstRow; a <= worksheet.StoredLastRow; a++) {
                StyledRange b = worksheet.Rows[a];
                if (Index < b.FirstMarkedRow || Index > b.LastMarkedRow) {
                    continue;
                }
                if (b[Index].Value != null || b[Index].fontFormat != worksheet.Workbook.DefaultFont) {
                    return true;
                }
                if (b[Index].Borders != worksheet.Workbook.CellFormats[0]) {
                    return true;
                }
            }
            return false;
        }
    }
    public System.Drawing.Font Font {
        get {
            return fontFormat.Font;
        }
        set {
            CheckFormatCellsAllowed();
            // The new font keeps the current record's other attributes and is pooled through
            // Fonts.Add. Only rows whose Cells list already reaches ColumnIndex are touched, so no
            // cells are created.
            fontFormat = worksheet.Workbook.Fonts.Add(new Font2(value, fontFormat));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                if (worksheet.Rows[a].Cells.Count > ColumnIndex) {
                    worksheet.Rows[a][ColumnIndex].Font = value;
                }
            }
        }
    }
    /// <summary>
    /// Colour components go to Color.FromArgb, which throws ArgumentException outside 0–255.
    /// Underline sets both the style bit and the Single underline style. Each existing cell
    /// receives the same pooled record directly rather than going through its own Font setter.
    /// </summary>
    public void SetFont(string fontName, bool bold, bool italic, bool underline, float size, int red, int green, int blue) {
        CheckFormatCellsAllowed();
        System.Drawing.Color color = System.Drawing.Color.FromArgb(red, green, blue);
        System.Drawing.FontStyle style = System.Drawing.FontStyle.Regular;
        if (bold) {
            style |= System.Drawing.FontStyle.Bold;
        }
        if (italic) {
            style |= System.Drawing.FontStyle.Italic;
        }
        Bytescout.Spreadsheet.Constants.FontUnderlineStyle underlineStyle = Bytescout.Spreadsheet.Constants.FontUnderlineStyle.None;
        if (underline) {
            style |= System.Drawing.FontStyle.Underline;
            underlineStyle = Bytescout.Spreadsheet.Constants.FontUnderlineStyle.Single;
        }
        fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontName, size, style, color, FontCharSet.Normal, underlineStyle, 0));
        for (int p = 0; p < worksheet.Rows.rows.Count; p++) {
            if (worksheet.Rows[p].Cells.Count > ColumnIndex) {
                worksheet.Rows[p][ColumnIndex].fontFormat = fontFormat;
            }
        }
    }
    public System.Drawing.Color FontColor {
        get {
            return fontFormat.Color;
        }
        set {
            CheckFormatCellsAllowed();
            // The column's record is replaced by a pooled copy with the new colour, and that
            // colour is then set on the cell at ColumnIndex in each row.
            fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FontColor = value;
            }
        }
    }
    /// <summary>
    /// Takes red, green and blue in that order and routes them through FontColor, so the protection
    /// check and the per-cell loop both apply.
    /// </summary>
    public void SetColor(int a, int b, int c) {
        FontColor = System.Drawing.Color.FromArgb(a, b, c);
    }
    public ushort FontSize {
        get {
            return (ushort)fontFormat.Size;
        }
        set {
            CheckFormatCellsAllowed();
            fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FontSize = value;
            }
        }
    }
    /// <summary>
    /// The column's font colour as a colour index: the workbook palette holds the colours from
    /// index 8 on; a colour not in the palette gives 0x7FFF (automatic).
    /// </summary>
    public ushort FontColorIndex {
        get {
            int a = GetColorIndex(FontColor);
            return a < 0 ? (ushort)0x7FFF : (ushort)a;
        }
        set {
            // The value is offset by 8 before indexing the palette array, so 10 selects
            // Palette[2]. Values below 8 make a negative index and throw IndexOutOfRangeException.
            FontColor = worksheet.Workbook.Palette[value - 8];
        }
    }
    public FontCharSet FontCharSet {
        get {
            return fontFormat.SuperSubScript;
        }
        set {
            CheckFormatCellsAllowed();
            fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FontCharSet = value;
            }
        }
    }
    public Bytescout.Spreadsheet.Constants.FontUnderlineStyle FontUnderline {
        get {
            return fontFormat.UnderlineStyle;
        }
        set {
            CheckFormatCellsAllowed();
            fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FontUnderline = value;
            }
        }
    }
    /// <summary>
    /// Only the column's own record is replaced here. Unlike the other setters, no cell is updated.
    /// </summary>
    public BorderFormat2 Borders {
        get {
            return borderFormat;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(value);
        }
    }
    public bool Locked {
        get {
            return borderFormat.IsLocked;
        }
        set {
            CheckFormatCellsAllowed();
            // Each copy-constructor call passes the unchanged sibling values from the current
            // record, so only the one attribute differs in the pooled result.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.IsHidden));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].Locked = value;
            }
        }
    }
    public bool FormulaHidden {
        get {
            return borderFormat.IsHidden;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.IsLocked, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FormulaHidden = value;
            }
        }
    }
    public Flavor Alignment {
        get {
            return borderFormat.HorizontalAlignment;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].Alignment = value;
            }
        }
    }
    public VerticalAlignment VerticalAlignment {
        get {
            return borderFormat.VerticalAlignment;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].VerticalAlignment = value;
            }
        }
    }
    public bool WrapText {
        get {
            return borderFormat.WrapText;
        }
        set {
            CheckFormatCellsAllowed();
            // Turning wrapping on also removes these cells from AutoFit's measurement, which skips
            // wrapped cells.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.ShrinkToFit, borderFormat.JustifyLastLine));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].WrapText = value;
            }
        }
    }
    public bool ShrinkToFit {
        get {
            return borderFormat.ShrinkToFit;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.WrapText, value, borderFormat.JustifyLastLine));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].ShrinkToFit = value;
            }
        }
    }
    public byte Rotation {
        get {
            return borderFormat.Rotation;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.IndentLevel));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].Rotation = value;
            }
        }
    }
    public byte Indent {
        get {
            return borderFormat.IndentLevel;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.Rotation, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].Indent = value;
            }
        }
    }
    public AlignmentFlags TextDirection {
        get {
            return borderFormat.TextDirection;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].TextDirection = value;
            }
        }
    }
    public Bytescout.Spreadsheet.Constants.LineStyle LeftBorderStyle {
        get {
            return borderFormat.LeftBorderStyle;
        }
        set {
            CheckFormatCellsAllowed();
            // The four-side overload rebuilds every side style, so the other three are re-passed
            // from the current record.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.RightBorderStyle, borderFormat.TopBorderStyle, borderFormat.BottomBorderStyle));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].LeftBorderStyle = value;
            }
        }
    }
    public Bytescout.Spreadsheet.Constants.LineStyle RightBorderStyle {
        get {
            return borderFormat.RightBorderStyle;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, value, borderFormat.TopBorderStyle, borderFormat.BottomBorderStyle));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].RightBorderStyle = value;
            }
        }
    }
    public Bytescout.Spreadsheet.Constants.LineStyle TopBorderStyle {
        get {
            return borderFormat.TopBorderStyle;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, borderFormat.RightBorderStyle, value, borderFormat.BottomBorderStyle));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].TopBorderStyle = value;
            }
        }
    }
    public Bytescout.Spreadsheet.Constants.LineStyle BottomBorderStyle {
        get {
            return borderFormat.BottomBorderStyle;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, borderFormat.RightBorderStyle, borderFormat.TopBorderStyle, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].BottomBorderStyle = value;
            }
        }
    }
    public Bytescout.Spreadsheet.Constants.LineStyle DiagonalBorderStyle {
        get {
            return borderFormat.DiagonalBorderStyle;
        }
        set {
            CheckFormatCellsAllowed();
            // Diagonal flags, style and colour travel together in one overload, so changing any
            // one of them re-passes the other three.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, borderFormat.HasDiagonalDown, value, borderFormat.DiagonalBorderColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].DiagonalBorderStyle = value;
            }
        }
    }
    public System.Drawing.Color LeftBorderColor {
        get {
            return borderFormat.LeftBorderColor;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.RightBorderColor, borderFormat.TopBorderColor, borderFormat.BottomBorderColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].LeftBorderColor = value;
            }
        }
    }
    public System.Drawing.Color RightBorderColor {
        get {
            return borderFormat.RightBorderColor;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, value, borderFormat.TopBorderColor, borderFormat.BottomBorderColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].RightBorderColor = value;
            }
        }
    }
    public System.Drawing.Color TopBorderColor {
        get {
            return borderFormat.TopBorderColor;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, borderFormat.RightBorderColor, value, borderFormat.BottomBorderColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].TopBorderColor = value;
            }
        }
    }
    public System.Drawing.Color BottomBorderColor {
        get {
            return borderFormat.BottomBorderColor;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, borderFormat.RightBorderColor, borderFormat.TopBorderColor, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].BottomBorderColor = value;
            }
        }
    }
    public System.Drawing.Color DiagonalBorderColor {
        get {
            return borderFormat.DiagonalBorderColor;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, borderFormat.HasDiagonalDown, borderFormat.DiagonalBorderStyle, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].DiagonalBorderColor = value;
            }
        }
    }
    public bool DiagonalUp {
        get {
            return borderFormat.HasDiagonalUp;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.HasDiagonalDown, borderFormat.DiagonalBorderStyle, borderFormat.DiagonalBorderColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].DiagonalUp = value;
            }
        }
    }
    public bool DiagonalDown {
        get {
            return borderFormat.HasDiagonalDown;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, value, borderFormat.DiagonalBorderStyle, borderFormat.DiagonalBorderColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].DiagonalDown = value;
            }
        }
    }
    public FillPattern FillPattern {
        get {
            return borderFormat.FillPattern;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FillPattern = value;
            }
        }
    }
    public System.Drawing.Color FillPatternBackColor {
        get {
            return borderFormat.BackgroundColor;
        }
        set {
            CheckFormatCellsAllowed();
            // Back and fore colours share one overload. The unchanged colour is re-passed from the
            // current record.
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, value, borderFormat.ForegroundColor));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FillPatternBackColor = value;
            }
        }
    }
    /// <summary>
    /// OLE colours are 0x00BBGGRR integers. For example, FromArgb(255, 0, 0) converts to 255, and
    /// setting 255 yields pure red as the pattern back colour.
    /// </summary>
    public int FillColorOle {
        get {
            return System.Drawing.ColorTranslator.ToOle(FillPatternBackColor);
        }
        set {
            FillPatternBackColor = System.Drawing.ColorTranslator.FromOle(value);
        }
    }
    public System.Drawing.Color FillPatternForeColor {
        get {
            return borderFormat.ForegroundColor;
        }
        set {
            CheckFormatCellsAllowed();
            borderFormat = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.BackgroundColor, value));
            for (int a = 0; a < worksheet.Rows.rows.Count; a++) {
                worksheet.Rows[a][ColumnIndex].FillPatternForeColor = value;
            }
        }
    }
    public int PatternColorOle {
        get {
            return System.Drawing.ColorTranslator.ToOle(FillPatternForeColor);
        }
        set {
            FillPatternForeColor = System.Drawing.ColorTranslator.FromOle(value);
        }
    }
    public string NumberFormat {
        get {
            return worksheet.Workbook.Names.GetString(borderFormat.NumberFormatId);
        }
        set {
            CheckFormatCellsAllowed();
            // The format string is registered in the workbook's string pool, and the id it returns
            // goes into the new record.
            ushort a = worksheet.Workbook.Names.AddString(value);
            BorderFormat2 b = worksheet.Workbook.CellFormats.Add(new BorderFormat2(borderFormat, borderFormat.Flag, a));
            for (int c = 0; c < worksheet.Rows.rows.Count; c++) {
                if (worksheet.Rows[c].Cells.Count <= ColumnIndex) {
                    continue;
                }
                // Cells that still share the column's old record get the new record outright. Any
                // other cell gets only its number format changed, which keeps its own attributes.
                if (worksheet.Rows[c][ColumnIndex].Borders == borderFormat) {
                    worksheet.Rows[c][ColumnIndex].Borders = b;
                    continue;
                }
                worksheet.Rows[c][ColumnIndex].NumberFormat = value;
            }
            // The column's record is replaced only after the loop, because the loop's comparison
            // must be made against the old record.
            borderFormat = b;
        }
    }
    public bool IsSelected {
        get {
            return (flags & 1) == 1;
        }
        // Selecting sets bits 1 and 2 together. Deselecting always clears bit 1 (65534). It also
        // clears bit 2 (65532) only when the width equals the default, so bit 2 still matches the
        // width.
        set {
            CheckFormatColumnsAllowed();
            if (value) {
                flags |= 3;
                return;
            }
            if (widthRaw != worksheet.CharacterLimit) {
                flags &= 65534;
                return;
            }
            flags &= 65532;
        }
    }
    // The workbook palette holds the colours from index 8 on, so palette entry i is colour
    // index i + 8; a colour that is not in the palette has index -1.
    private int GetColorIndex(System.Drawing.Color a) {
        // Colours are compared by their ARGB value, so a named colour matches a palette entry with
        // the same components. When the palette holds duplicates, the first one wins.
        System.Drawing.Color[] b = worksheet.Workbook.Palette;
        for (int c = 0; c < b.Length; c++) {
            if (b[c].ToArgb() == a.ToArgb()) {
                return c + 8;
            }
        }
        return -1;
    }
    public int FillPatternForeColorIndex {
        get {
            // Unlike FontColorIndex, a colour not in the palette comes back as -1 rather than
            // 0x7FFF.
            return GetColorIndex(FillPatternForeColor);
        }
        set {
            FillPatternForeColor = worksheet.Workbook.Palette[value - 8];
        }
    }
    public int FillPatternBackColorIndex {
        get {
            return GetColorIndex(FillPatternBackColor);
        }
        set {
            FillPatternBackColor = worksheet.Workbook.Palette[value - 8];
        }
    }
    internal SheetColumn Clone(Worksheet a) {
        // MemberwiseClone is shallow, so the clone shares the font, format and fill references
        // with the source. Only the worksheet link is rebound.
        SheetColumn b = (SheetColumn)MemberwiseClone();
        b.worksheet = a;
        return b;
    }
    public override string ToString() {
        // The column's position is found by reference identity in the sheet's column list and
        // appended to the sheet name. A column not in the list gets a different fixed suffix.
        for (int a = 0; a < worksheet.Columns.columns.Count; a++) {
            if (ReferenceEquals(worksheet.Columns[a], this)) {
                return string.Concat(worksheet.Name, ResourceStrings.DecodeString("", 62787), a.ToString());
            }
        }
        return string.Concat(worksheet.Name, ResourceStrings.DecodeString("", 61473));
    }
}

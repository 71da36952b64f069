/// <summary>
/// Holds a rectangular cell range as first and last row and column numbers, plus four flags that
/// mark each bound as relative or absolute. A range can be built from four numbers, from an
/// A1-style text reference read by a small state machine, or from an 8-byte binary record. It can
/// be written back out as an 8- or 6-byte record or as text. Rows are kept zero-based: parsing
/// subtracts one from the written row number and every text output adds it back. Equality and
/// hashing look only at the four numbers, so ranges that differ only in their relative flags
/// compare equal.
/// </summary>
class CellRange2 : IRangeBounds {
    public int FirstRow {
        get {
            return first_row;
        }
        set {
            first_row = value;
        }
    }
    public int LastRow {
        get {
            return last_row;
        }
        set {
            last_row = value;
        }
    }
    public int FirstColumn {
        get {
            return first_column;
        }
        set {
            first_column = value;
        }
    }
    public int LastColumn {
        get {
            return last_column;
        }
        set {
            last_column = value;
        }
    }
    public bool FirstRowRelative {
        get {
            return first_row_relative;
        }
        set {
            first_row_relative = value;
        }
    }
    public bool LastRowRelative {
        get {
            return last_row_relative;
        }
        set {
            last_row_relative = value;
        }
    }
    public bool FirstColumnRelative {
        get {
            return first_column_relative;
        }
        set {
            first_column_relative = value;
        }
    }
    public bool LastColumnRelative {
        get {
            return last_column_relative;
        }
        set {
            last_column_relative = value;
        }
    }
    /// <summary>
    /// Backing fields for the properties. The flags start true, so every bound is relative unless
    /// the text constructor sees a '$' before it.
    /// </summary>
    int first_row;
    int last_row;
    int first_column;
    int last_column;
    bool first_row_relative = true;
    bool last_row_relative = true;
    bool first_column_relative = true;
    bool last_column_relative = true;
    /// <summary>
    /// Stores the values as given, with no check that first is not after last, and leaves all four
    /// flags relative.
    /// </summary>
    public CellRange2(int firstRow, int lastRow,
               int firstColumn, int lastColumn) {
        FirstRow = firstRow;
        LastRow = lastRow;
        FirstColumn = firstColumn;
        LastColumn = lastColumn;
    }
    /// <summary>
    /// Reads one or two corners, each made of optional '$', column letters, optional '$', then row
    /// digits, with ':' between corners. The first corner is stored when the colon is seen and the
    /// last corner after the loop. Example "B3:$D$7": the first corner is row 2 and column B, and
    /// the last is row 6 and column D, with both last bounds marked absolute.
    /// </summary>
    public CellRange2(string r) {
        // Uppercasing lets lowercase letters pass the 'A' to 'Z' tests below.
        string rr = r.ToUpper();
        bool hasColon = false;
        bool hasColumn = false;
        bool hasFirstColon = false;
        System.Text.StringBuilder sbRow = new System.Text.StringBuilder();
        System.Text.StringBuilder sbCol = new System.Text.StringBuilder();
        // The value -1 means a bound is not set yet; the checks after the loop rely on it.
        FirstRow = LastRow = -1;
        FirstColumn = LastColumn = -1;
        FormulaParser.TokenClass state = FormulaParser.TokenClass.Start;
        for (int i = 0; i < rr.Length; i ++) {
            // The colon closes the first corner, so any digits and letters gathered so far belong
            // to it.
            if (rr[i] == ':') {
                // No digits before the colon sets hasFirstColon, which the code after the loop
                // treats as a column-only range such as "A:C".
                if (sbRow.Length > 0)
                    FirstRow = int.Parse(sbRow.ToString()) - 1;
                else
                    hasFirstColon = true;
                // No letters before the colon sets hasColumn, which marks a row-only range such as
                // "3:5".
                if (sbCol.Length > 0)
                    FirstColumn = SpreadsheetConversions.ColumnNameToIndex(sbCol.ToString());
                else
                    hasColumn = true;
                hasColon = true;
                // The buffers are cleared so they collect only the second corner.
                sbRow.Remove(0, sbRow.Length);
                sbCol.Remove(0, sbCol.Length);
                state = FormulaParser.TokenClass.Start;
                // Steps past the colon so the switch below reads the next character in the Start
                // state.
                i ++;
            }
            switch(state) {
                case FormulaParser.TokenClass.Start:
                    // This inclusive test accepts 'A' through 'Z' only.
                    if (rr[i] > 'A' - 1 &&
                        rr[i] < 'Z' + 1) {
                        sbCol.Append(rr[i]);
                        state = FormulaParser.TokenClass.ColumnLetters;
                    } else if (char.IsDigit(rr, i)) { 
                        sbRow.Append(rr[i]);
                        state = FormulaParser.TokenClass.Row;
                    } else if (rr[i] == '$') {
                        state = FormulaParser.TokenClass.LeadingDollar;
                    } else {
                        throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                            StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                            );
                    }
                    break;
                case FormulaParser.TokenClass.ColumnLetters:
                    if (rr[i] > 'A' - 1 &&
                        rr[i] < 'Z' + 1) {
                        sbCol.Append(rr[i]);
                        state = FormulaParser.TokenClass.ColumnLetters;
                    } else if (char.IsDigit(rr, i)) {
                        sbRow.Append(rr[i]);
                        state = FormulaParser.TokenClass.Row;
                    } else if (rr[i] == '$') {
                        // A '$' after the letters can only be followed by row digits.
                        state = FormulaParser.TokenClass.RowDollar;
                    } else {
                        throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                            StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                            );
                    }
                    break;
                case FormulaParser.TokenClass.LeadingDollar:
                    if (rr[i] > 'A' - 1 &&
                        rr[i] < 'Z' + 1) {
                        // hasColon selects which corner's flag is cleared: the first before the
                        // colon, the last after it.
                        if (hasColon) {
                            LastColumnRelative = false;
                        }
                        else {
                            FirstColumnRelative = false;
                        }
                        sbCol.Append(rr[i]);
                        state = FormulaParser.TokenClass.ColumnLetters;
                    } else if (char.IsDigit(rr, i)) {
                        if (hasColon) {
                            LastRowRelative = false;
                        }
                        else {
                            FirstRowRelative = false;
                        }
                        sbRow.Append(rr[i]);
                        state = FormulaParser.TokenClass.Row;
                    } else {
                        throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                            StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                            );
                    }
                    break;
                case FormulaParser.TokenClass.RowDollar:
                    if (char.IsDigit(rr, i)) {
                        if (hasColon) {
                            LastRowRelative = false;
                        }
                        else {
                            FirstRowRelative = false;
                        }
                        sbRow.Append(rr[i]);
                        state = FormulaParser.TokenClass.Row;
                    } else {
                        throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                            StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                            );
                    }
                    break;
                // Once row digits start, only digits may follow, so "3A" or "A3B" throws.
                case FormulaParser.TokenClass.Row:
                    if (char.IsDigit(rr, i)) {
                        sbRow.Append(rr[i]);
                    } else {
                        throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                            StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                            );
                    }
                    break;
            }
        }
        // The buffers now hold the last corner, or the only corner when there was no colon.
        if (sbRow.Length > 0) {
            // Row digits after a letter-only first corner, as in "A:C5", are rejected.
            if (hasFirstColon) {
                throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                    StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                    );
            }
            LastRow = int.Parse(sbRow.ToString())-1;
            // For a single cell such as "C5", the first row copies the last, giving row 4 for
            // both.
            if (FirstRow == -1) {
                FirstRow = LastRow;
            }
            // For "3:5", the rows become 2 and 4 and the last column is set to 16384.
            if (hasColumn) {
                LastColumn = 16384;
            }
        }
        if (sbCol.Length > 0) {
            // Letters after a digit-only first corner, as in "3:C", are rejected.
            if (hasColumn) {
                throw new Bytescout.Spreadsheet.SpreadsheetReferenceException(
                    StringTable.Text11 + ResourceStrings.DecodeString("", 57818) + r + ResourceStrings.DecodeString("", 61224)
                    );
            }
            LastColumn = SpreadsheetConversions.ColumnNameToIndex(sbCol.ToString());
            if (FirstColumn == -1) {
                FirstColumn = LastColumn;
            }
            // For "A:C", the columns come from the letters and the last row is set to 1048576.
            if (hasFirstColon) {
                LastRow = 1048576;
            }
        }
    }
    /// <summary>
    /// Reads four unsigned 16-bit values at offset, offset+2, offset+4 and offset+6, so eight bytes
    /// must be available from offset. The fields are set directly, and all four flags keep their
    /// default of relative.
    /// </summary>
    internal CellRange2(byte[] data, int offset) {
        first_row = System.BitConverter.ToUInt16(data, offset);
        last_row = System.BitConverter.ToUInt16(data, offset + 2);
        first_column = System.BitConverter.ToUInt16(data, offset + 4);
        last_column = System.BitConverter.ToUInt16(data, offset + 6);
    }
    /// <summary>
    /// Writes the same 8-byte layout the byte constructor reads. Each value is cast to ushort, so
    /// anything outside 0 to 65535 is wrapped.
    /// </summary>
    internal byte[] ToBytes() {
        byte[] data = new byte[8];
        System.BitConverter.GetBytes((ushort)first_row).CopyTo(data, 0);
        System.BitConverter.GetBytes((ushort)last_row).CopyTo(data, 2);
        System.BitConverter.GetBytes((ushort)first_column).CopyTo(data, 4);
        System.BitConverter.GetBytes((ushort)last_column).CopyTo(data, 6);
        return data;
    }
    /// <summary>
    /// Keeps the rows as 16-bit values but stores each column in a single byte, so a column above
    /// 255 loses its high bits.
    /// </summary>
    internal byte[] ToCompactBytes() {
        byte[] data = new byte[6];
        System.BitConverter.GetBytes((ushort)first_row).CopyTo(data, 0);
        System.BitConverter.GetBytes((ushort)last_row).CopyTo(data, 2);
        data[4] = (byte)first_column;
        data[5] = (byte)last_column;
        return data;
    }
    /// <summary>
    /// The ReferenceEquals check makes two nulls equal. The object casts keep the null tests from
    /// calling this operator again.
    /// </summary>
    public static bool operator ==(CellRange2 left, CellRange2 right) {
        if (object.ReferenceEquals(left, right))
            return true;
        if ((object)left == null || (object)right == null)
            return false;
        return left.first_row == right.first_row
            && left.last_row == right.last_row
            && left.first_column == right.first_column
            && left.last_column == right.last_column;
    }
    public static bool operator !=(CellRange2 left, CellRange2 right) {
        return !(left == right);
    }
    /// <summary>
    /// Any non-CellRange2 argument gives false; otherwise the four-number comparison of the ==
    /// operator decides.
    /// </summary>
    public override bool Equals(object obj) {
        if (obj == null)
            return false;
        if (obj is CellRange2)
            return this == (CellRange2)obj;
        return false;
    }
    /// <summary>
    /// XOR keeps equal ranges on equal hashes. Swapped values collide: rows 1 and 2 with columns 3
    /// and 4 hash the same as rows 3 and 4 with columns 1 and 2.
    /// </summary>
    public override int GetHashCode() {
        return first_row ^ last_row ^ first_column ^ last_column;
    }
    /// <summary>
    /// Always writes both corners, even for a single cell, joined by the decoded separator, with
    /// rows shown one-based.
    /// </summary>
    public override string ToString() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(SpreadsheetConversions.ColumnIndexToName(first_column));
        sb.Append(((uint)(first_row + 1)).ToString());
        sb.Append(ResourceStrings.DecodeString("", 59920));
        sb.Append(SpreadsheetConversions.ColumnIndexToName(last_column));
        sb.Append(((uint)(last_row + 1)).ToString());
        return sb.ToString();
    }
    /// <summary>
    /// Like ToString, but shortens the output for single cells and for spans that cover a whole row
    /// or column range.
    /// </summary>
    internal string FormatAddress() {
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.Append(SpreadsheetConversions.ColumnIndexToName(first_column));
        sb.Append(((uint)(first_row + 1)).ToString());
        // When both corners are the same cell, only that cell is returned, with no separator.
        if (first_row == last_row && first_column == last_column) {
            return sb.ToString();
        }

        sb.Append(ResourceStrings.DecodeString("", 62174));
        // A column span from 0 to 255 appends a decoded string instead of the last column's name.
        if (first_column == 0 && last_column == 255) {
            sb.Append(ResourceStrings.DecodeString("", 63466));
        }
        else {
            sb.Append(SpreadsheetConversions.ColumnIndexToName(last_column));
        }
        // A row span from 0 to 65535 appends a decoded string instead of the last row number.
        if (first_row == 0 && last_row == 65535) {
            sb.Append(ResourceStrings.DecodeString("", 61667));
        }
        else {
            sb.Append(((uint)(last_row + 1)).ToString());
        }
        return sb.ToString();
    }
    /// <summary>
    /// Returns the lone corner for a single cell; any larger range falls back to the two-corner
    /// form of ToString.
    /// </summary>
    internal string FormatCell() {
        if (first_row == last_row && first_column == last_column) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(SpreadsheetConversions.ColumnIndexToName(first_column));
            sb.Append(((uint)(first_row + 1)).ToString());
            return sb.ToString();
        }
        return this.ToString();
    }
}

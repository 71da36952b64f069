/*
 * Implements spreadsheet worksheet functions as static members of BuiltInFunctions: text slicing
 * and searching (Left, Right, Find, ToText), reference lookup (Index, Indirect), conditional
 * aggregation (SumIf, CountIf), SumProduct and Rank. The worksheet functions take the evaluated
 * argument array plus the cell being computed, and throw BuiltInFuncException when the argument
 * count is out of range. Bad data is mostly reported by returning a FormulaError rather than by
 * throwing. Index hands area tokens to SliceReference, and Indirect hands text to
 * ResolveReference. SumIf and CountIf share ParseCriteria, which splits a criterion into an
 * operator and a value, and MatchesCriteria then applies that pair to each range cell. Argument
 * conversion relies on helpers such as ConvertToText, ConvertToNumber, ToNumberMatrix and
 * GetRangeValues.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal partial class BuiltInFunctions
{
    /// <summary>
    /// Returns the leading characters of the first argument, one by default or as many as the
    /// optional second argument asks. The count is validated before the text, so a bad count yields
    /// #VALUE even when the text itself is an error. A count above the text length is clamped, so
    /// LEFT("abc", 5) gives "abc", and a count of 0 gives an empty string.
    /// </summary>
    public static object Left(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 2)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        // Default used when the count argument is omitted.
        int count = 1;
        object text = ConvertToText(args[0]);
        object number;
        if (args.Length == 2)
        {
            number = ConvertToNumber(args[1], cell);
            // Non-integers are rejected rather than truncated: 2.5 gives #VALUE, while 2.0 passes
            // MathUtil.IsInteger and becomes 2.
            if ((number is FormulaError) || !MathUtil.IsInteger((double)number))
            {
                return FormulaError.Value;
            }

            count = System.Convert.ToInt32(number);
            if (count < 0)
            {
                return FormulaError.Value;
            }
        }

        if (text is FormulaError)
        {
            return text;
        }

        // A converted value that is neither an error nor a string yields an empty result instead
        // of an error.
        if (!(text is string))
        {
            return string.Empty;
        }

        string value = System.Convert.ToString(text);
        // Clamping keeps the Substring call within bounds.
        if (count > value.Length)
        {
            count = value.Length;
        }

        return value.Substring(0, count);
    }

    /// <summary>
    /// Mirror of Left that takes characters from the end, with the same argument checks, default
    /// count and clamping.
    /// </summary>
    public static object Right(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 2)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        int count = 1;
        object text = ConvertToText(args[0]);
        object number;
        if (args.Length == 2)
        {
            number = ConvertToNumber(args[1], cell);
            if ((number is FormulaError) || !MathUtil.IsInteger((double)number))
            {
                return FormulaError.Value;
            }

            count = System.Convert.ToInt32(number);
            if (count < 0)
            {
                return FormulaError.Value;
            }
        }

        if (text is FormulaError)
        {
            return text;
        }

        if (!(text is string))
        {
            return string.Empty;
        }

        string value = System.Convert.ToString(text);
        if (count > value.Length)
        {
            count = value.Length;
        }

        // The start index is the length minus the count: for "hello" and a count of 2 this is
        // Substring(3, 2), giving "lo". After clamping, a count equal to the length returns the
        // whole string.
        return value.Substring(value.Length - count, count);
    }

    /// <summary>
    /// Multiplies the arguments element by element and adds up the products. Every argument must
    /// convert through ToNumberMatrix to a double matrix with the same row and column counts as the
    /// first one. A conversion error is returned as is, and a shape mismatch or a non-matrix value
    /// gives #VALUE. With {1,2} and {3,4} the result is 1*3 + 2*4 = 11; with a single argument it
    /// is the plain sum of its elements.
    /// </summary>
    public static object SumProduct(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        // One slot per argument; slot 0 fixes the shape that all later matrices must match.
        double[][,] matrices = new double[args.Length][,];
        object value = ToNumberMatrix(args[0]);
        if (value is FormulaError)
        {
            return value;
        }

        int rows;
        int columns;
        if (value is double[,])
        {
            matrices[0] = (double[,])value;
            rows = matrices[0].GetLength(0);
            columns = matrices[0].GetLength(1);
        }
        else
        {
            return FormulaError.Value;
        }

        for (int k = 1; k < args.Length; k++)
        {
            value = ToNumberMatrix(args[k]);
            if (value is FormulaError)
            {
                return value;
            }

            if (value is double[,])
            {
                matrices[k] = (double[,])value;
                if (rows != matrices[k].GetLength(0) || columns != matrices[k].GetLength(1))
                {
                    return FormulaError.Value;
                }
            }
            else
            {
                return FormulaError.Value;
            }
        }

        // Seeded with the first matrix so the loop below only has to multiply by the others.
        double[,] products = new double[rows, columns];
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                products[row, column] = matrices[0][row, column];
            }
        }

        double sum = 0;
        for (int row = 0; row < rows; row++)
        {
            for (int column = 0; column < columns; column++)
            {
                // Starts at 1 because matrix 0 is already in products.
                for (int s = 1; s < matrices.Length; s++)
                {
                    products[row, column] *= matrices[s][row, column];
                }

                sum += products[row, column];
            }
        }

        return sum;
    }

    /// <summary>
    /// Picks a value, row, column or cell out of an array constant, an area or a list of areas. Row
    /// and column numbers are 1-based and converted to 0-based here. An omitted number, or a 0,
    /// becomes -1, which means the whole row or column. Negative and non-integer numbers give
    /// #VALUE. The optional fourth argument selects the area, and is read only when the first
    /// argument is a list.
    /// </summary>
    public static object Index(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 4)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        Token3 first = args[0] as Token3;
        if (first == null && !(args[0] is ArrayList))
        {
            return FormulaError.Value;
        }

        // -1 stands for "not given", and it is also what a 0 argument turns into after the
        // decrement.
        int row = -1;
        int column = -1;
        object rowNumber;
        object columnNumber;
        if (args.Length > 1)
        {
            rowNumber = ConvertToNumber(args[1], cell);
            if ((rowNumber is FormulaError) || !MathUtil.IsInteger((double)rowNumber))
            {
                return FormulaError.Value;
            }

            row = System.Convert.ToInt32(rowNumber);
            if (row < 0)
            {
                return FormulaError.Value;
            }

            // Converts 1-based to 0-based: row 1 becomes 0, and row 0 becomes -1, meaning the
            // whole column.
            row--;
        }

        if (args.Length > 2)
        {
            columnNumber = ConvertToNumber(args[2], cell);
            if ((columnNumber is FormulaError) || !MathUtil.IsInteger((double)columnNumber))
            {
                return FormulaError.Value;
            }

            column = System.Convert.ToInt32(columnNumber);
            if (column < 0)
            {
                return FormulaError.Value;
            }

            column--;
        }

        if (!(args[0] is Token3))
        {
            return FormulaError.Value;
        }

        Token3 token = (Token3)args[0];
        switch (token.Kind)
        {
            // Array constants are indexed directly on the object grid returned by GetValue.
            case Key.Array:
            case Key.ArrayV:
            case Key.ArrayA:
            {
                ArrayConstantToken array = (ArrayConstantToken)args[0];
                object[,] values = (object[,])array.GetValue();
                // A one-row array indexed without a column argument treats the row number as the
                // column. So INDEX({10,20,30}, 2) becomes row 0, column 1, which gives 20.
                if (values.GetLength(0) == 1 && args.Length < 3)
                {
                    column = row;
                    row = 0;
                }

                // Neither row nor column is selected, so the whole array is returned.
                if (row < 0 && column < 0)
                {
                    return array;
                }

                // An index past either dimension gives #REF. Negative values mean a whole row or
                // column and skip this check.
                if (row >= values.GetLength(0) || column >= values.GetLength(1))
                {
                    return FormulaError.Reference;
                }

                // A whole column is requested: its values are copied into a one-row array of
                // length rowCount, one entry per source row.
                if (row < 0)
                {
                    int rowCount = values.GetLength(0);
                    object[,] columnValues = new object[1, rowCount];
                    for (int v = 0; v < rowCount; v++)
                    {
                        columnValues[0, v] = values[v, column];
                    }

                    return new ArrayConstantToken(columnValues);
                }

                if (column < 0)
                {
                    // A one-row array already is the requested row.
                    if (values.GetLength(0) == 1)
                    {
                        return array;
                    }

                    int columnCount = values.GetLength(1);
                    object[,] rowValues = new object[1, columnCount];
                    for (int y = 0; y < columnCount; y++)
                    {
                        rowValues[0, y] = values[row, y];
                    }

                    return new ArrayConstantToken(rowValues);
                }

                return values[row, column];
            }

            // Area tokens are narrowed by SliceReference, which works from the token's own row and
            // column bounds.
            case Key.Area:
            case Key.Area3d:
            case Key.AreaV:
            case Key.Area3dV:
            case Key.AreaA:
            case Key.Area3dA:
            {
                return SliceReference(token, row, column);
            }

            case Key.List:
            {
                // The area number defaults to the first area. A given value is 1-based, so 0
                // becomes -1 and falls into the #REF check below.
                int area = 0;
                if (args.Length > 3)
                {
                    object areaNumber = ConvertToNumber(args[3], cell);
                    if ((areaNumber is FormulaError) || !MathUtil.IsInteger((double)areaNumber))
                    {
                        return FormulaError.Value;
                    }

                    area = System.Convert.ToInt32(areaNumber);
                    if (area < 0)
                    {
                        return FormulaError.Value;
                    }

                    area--;
                }

                OperandList list = (OperandList)args[0];
                // A null item list, or an area outside 0..Count-1, gives #REF; for example, area 3
                // on a two-area list.
                if (list.Items == null || area < 0 || area > list.Items.Count - 1)
                {
                    return FormulaError.Reference;
                }

                return SliceReference(list.Items[area], row, column);
            }

            // A single-cell reference is returned unchanged, whatever row and column were asked
            // for.
            case Key.Ref:
            case Key.Ref3d:
            case Key.RefV:
            case Key.Ref3dV:
            case Key.RefA:
            case Key.Ref3dA:
            {
                return token;
            }

            default:
                return FormulaError.Value;
        }
    }

    /// <summary>
    /// Narrows an area (an AreaToken on one sheet, or an AreaReferenceToken with parts) to one
    /// column, one row or one cell. It uses 0-based offsets from the area's first row and column,
    /// where -1 means not selected. Column and row narrowing change the bounds on the passed token
    /// and return it. A single cell becomes a new RangeEntry or MultiRangeEntry that carries the
    /// cell's current value. For any other reference type the bounds stay at zero, and the result
    /// is the reference itself, #REF or null.
    /// </summary>
    private static object SliceReference(object reference, int row, int column)
    {
        if (row < 0 && column < 0)
        {
            return reference;
        }

        uint rowFirst = 0;
        uint rowLast = 0;
        uint columnFirst = 0;
        uint columnLast = 0;
        if (reference is AreaToken)
        {
            AreaToken area = (AreaToken)reference;
            rowFirst = area.RowFirst;
            rowLast = area.RowLast;
            columnFirst = area.ColumnFirst;
            columnLast = area.ColumnLast;
        }
        else if (reference is AreaReferenceToken)
        {
            AreaReferenceToken area = (AreaReferenceToken)reference;
            rowFirst = area.RowFirst;
            rowLast = area.RowLast;
            columnFirst = area.ColumnFirst;
            columnLast = area.ColumnLast;
        }

        // A one-row area with no column argument takes the row number as the column, as one-row
        // arrays do in Index. For A5:D5 and a row offset of 2 this selects column offset 2, that
        // is C5.
        if (rowLast - rowFirst == 0 && column < 0)
        {
            column = row;
            row = 0;
        }

        // Extents are inclusive, so an area over rows 3..5 accepts offsets 0 to 2, and offset 3
        // gives #REF. Negative offsets pass, since they mean a whole row or column.
        if (row > (rowLast - rowFirst) || column > (columnLast - columnFirst))
        {
            return FormulaError.Reference;
        }

        // Whole column: both column bounds are set to the chosen column, and the row span is kept.
        if (row < 0)
        {
            if (reference is AreaToken)
            {
                AreaToken area = (AreaToken)reference;
                area.ColumnFirst = (uint)(columnFirst + column);
                area.ColumnLast = (uint)(columnFirst + column);
                return area;
            }

            if (reference is AreaReferenceToken)
            {
                AreaReferenceToken area = (AreaReferenceToken)reference;
                area.ColumnFirst = (uint)(columnFirst + column);
                area.ColumnLast = (uint)(columnFirst + column);
                return area;
            }
        }

        // Whole row: both row bounds are set to the chosen row, and the column span is kept.
        if (column < 0)
        {
            if (reference is AreaToken)
            {
                AreaToken area = (AreaToken)reference;
                area.RowFirst = (uint)(rowFirst + row);
                area.RowLast = (uint)(rowFirst + row);
                return area;
            }

            if (reference is AreaReferenceToken)
            {
                AreaReferenceToken area = (AreaReferenceToken)reference;
                area.RowFirst = (uint)(rowFirst + row);
                area.RowLast = (uint)(rowFirst + row);
                return area;
            }
        }

        if (reference is AreaToken)
        {
            RangeEntry entry = new RangeEntry();
            entry.Row = (uint)(rowFirst + row);
            entry.Column = (uint)(columnFirst + column);
            entry.Table = ((AreaToken)reference).SourceSheet;
            // The cell's value is read now from the source sheet and kept as fallbackValue on the
            // entry.
            entry.fallbackValue = entry.Table[(int)entry.Row, (int)entry.Column].Value;
            return entry;
        }

        if (reference is AreaReferenceToken)
        {
            MultiRangeEntry entry = new MultiRangeEntry();
            entry.Identifier = ((AreaReferenceToken)reference).ExternalSheetIndex;
            entry.Cells = ((AreaReferenceToken)reference).Parts;
            entry.Row = (uint)(rowFirst + row);
            entry.Column = (uint)(columnFirst + column);
            // The cell value is read from the first part of the reference.
            entry.SetValue(entry.Cells[0][(int)entry.Row, (int)entry.Column].Value);
            return entry;
        }

        return null;
    }

    /// <summary>
    /// Evaluates text as a reference, a name or a formula on the current cell's workbook. The text
    /// comes from a string argument, a string token, or the contents of the cell that a reference
    /// points to. The optional second argument must be a boolean. Only the A1 style is handled, and
    /// false raises SpreadsheetFormulaException.
    /// </summary>
    public static object Indirect(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 2)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        bool a1Style = true;
        if (args.Length > 1)
        {
            bool value;
            // A second argument that cannot be read as a boolean gives #VALUE before the style is
            // checked.
            if (!TryGetBoolean(args[1], out value))
            {
                return FormulaError.Value;
            }

            a1Style = value;
        }

        if (!a1Style)
        {
            throw new SpreadsheetFormulaException(StringTable.Text08);
        }

        if (args[0] is Token3)
        {
            Token3 token = (Token3)args[0];
            switch (token.Kind)
            {
                case Key.Ref:
                case Key.RefV:
                case Key.RefA:
                {
                    RangeEntry entry = (RangeEntry)args[0];
                    // The referenced row and column are read on cell.Worksheet, the sheet of the
                    // cell being calculated, and that cell's value, as text, is resolved.
                    return ResolveReference(cell.Worksheet[(int)entry.Row, (int)entry.Column].Value.ToString(), cell);
                }

                case Key.Str:
                {
                    return ResolveReference(((TextRecord4)args[0]).GetValue().ToString(), cell);
                }

                case Key.Ref3d:
                case Key.Ref3dV:
                case Key.Ref3dA:
                {
                    // For 3-D references the value is fetched through
                    // FormulaParser.ResolveReferenceValue, and its text is then resolved.
                    return ResolveReference(FormulaParser.ResolveReferenceValue((MultiRangeEntry)args[0], cell).ToString(), cell);
                }
            }

            // Other token kinds, such as numbers or areas, give #VALUE.
            return FormulaError.Value;
        }

        if (args[0] is string)
        {
            return ResolveReference((string)args[0], cell);
        }

        return FormulaError.Value;
    }

    /// <summary>
    /// Tries three readings of the text in order. First, a cell address, whose value on the current
    /// worksheet is returned. Second, a workbook defined name, whose stored tokens are evaluated.
    /// Last, a formula, which is parsed and evaluated against the cell. Because addresses are tried
    /// first, text that parses as an address never reaches the name lookup.
    /// </summary>
    private static object ResolveReference(string text, Cell cell)
    {
        CellAddress address;
        if (SpreadsheetConversions.TryParseReference(text, out address))
        {
            return cell.Worksheet[address.Row, address.Column].Value;
        }

        int index = cell.Worksheet.Workbook.Formulas.IndexOfName(text);
        if (index > -1)
        {
            BiffNameRecord name = cell.Worksheet.Workbook.Formulas[index];
            // A name with null or empty tokens gives #NAME instead of being parsed as a formula.
            if (name.FormulaTokens != null)
            {
                if (name.FormulaTokens.Count > 0)
                {
                    return FormulaParser.EvaluateTokens(name.FormulaTokens, cell);
                }
            }

            return FormulaError.Name;
        }

        // Any exception from parsing or evaluating in this last step is reported as #VALUE.
        try
        {
            return FormulaParser.EvaluateTokens(FormulaParser.ParseTokens(text, cell.Worksheet.Workbook), cell);
        }
        catch (System.Exception)
        {
            return FormulaError.Value;
        }
    }

    /// <summary>
    /// Finds the 1-based position of the first argument within the second, optionally starting at a
    /// 1-based third argument. A within or find value that does not convert to a string is returned
    /// as is, with within checked first. For FIND("b", "abcb", 3), start becomes 2, IndexOf finds
    /// index 3 and the result is 4. No match gives #VALUE.
    /// </summary>
    public static object Find(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 3)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        object withinValue = ConvertToText(args[1]);
        object findValue = ConvertToText(args[0]);
        object startValue = null;
        if (args.Length == 3)
        {
            startValue = ConvertToNumber(args[2], cell);
        }

        string within;
        if (withinValue is string)
        {
            within = withinValue as string;
        }
        else
        {
            return withinValue;
        }

        string find;
        if (findValue is string)
        {
            find = findValue as string;
        }
        else
        {
            return findValue;
        }

        int start = 0;
        if (args.Length == 3)
        {
            if (startValue is double)
            {
                // The cast truncates, so a start of 2.9 acts as 2. Values below 1 give #VALUE.
                start = (int)System.Convert.ToDouble(startValue);
                if (start < 1)
                {
                    return FormulaError.Value;
                }

                start--;
            }
            else
            {
                // A start that did not convert to a double is returned as is.
                return startValue;
            }
        }

        // Empty search text matches at the start position itself: 1 when no start is given,
        // otherwise the given start.
        if (find == "")
        {
            return start + 1;
        }

        // A start equal to the length passes on to IndexOf, which finds nothing and so yields
        // #VALUE. A start beyond the length returns #VALUE here, which avoids an out-of-range
        // exception from IndexOf.
        if (start > within.Length)
        {
            return FormulaError.Value;
        }

        int position = within.IndexOf(find, start);
        if (position < 0)
        {
            return FormulaError.Value;
        }

        return position + 1;
    }

    /// <summary>
    /// Adds up cells that meet a criterion. The first argument is the tested range, the second the
    /// criterion, and the optional third the range whose values are summed. Without the third
    /// argument the tested cells themselves are summed. Matching cells whose value does not convert
    /// to a double are skipped.
    /// </summary>
    public static object SumIf(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 3)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        object[,] range = GetRangeValues(args[0]);
        object criteria = GetScalarValue(args[1]);
        object[,] sumRange = null;
        if (args.Length == 3)
        {
            sumRange = GetRangeValues(args[2]);
            // When the sum range is smaller than the tested range in either dimension, a new area
            // is built from its top-left cell. The new area's row and column spans equal the
            // tested range's counts, so indexing sumRange by the same row and column stays in
            // bounds. For a 3x1 tested range and a single-cell sum range at row 5, column 2, the
            // new area runs from row 5 to 8 and from column 2 to 3.
            if (range.GetLength(0) > sumRange.GetLength(0) || range.GetLength(1) > sumRange.GetLength(1))
            {
                // Single-sheet references are rebuilt as an AreaToken on the same sheet.
                if (args[2] is RangeEntry || args[2] is AreaToken)
                {
                    AreaToken area = new AreaToken();
                    if (args[2] is RangeEntry)
                    {
                        RangeEntry entry = (RangeEntry)args[2];
                        area.RowFirst = entry.Row;
                        area.ColumnFirst = entry.Column;
                        area.SourceSheet = entry.Table;
                        area.RowLast = (uint)(area.RowFirst + range.GetLength(0));
                        area.ColumnLast = (uint)(area.ColumnFirst + range.GetLength(1));
                    }
                    else
                    {
                        area.RowFirst = ((AreaToken)args[2]).RowFirst;
                        area.ColumnFirst = ((AreaToken)args[2]).ColumnFirst;
                        area.SourceSheet = ((AreaToken)args[2]).SourceSheet;
                        area.RowLast = (uint)(area.RowFirst + range.GetLength(0));
                        area.ColumnLast = (uint)(area.ColumnFirst + range.GetLength(1));
                    }

                    sumRange = GetRangeValues(area);
                }
                else if (args[2] is MultiRangeEntry || args[2] is AreaReferenceToken)
                {
                    // Multi-part references are rebuilt as an AreaReferenceToken over the same
                    // parts.
                    AreaReferenceToken area = new AreaReferenceToken();
                    if (args[2] is MultiRangeEntry)
                    {
                        MultiRangeEntry entry = (MultiRangeEntry)args[2];
                        area.RowFirst = entry.Row;
                        area.ColumnFirst = entry.Column;
                        area.Parts = entry.Cells;
                        area.RowLast = (uint)(area.RowFirst + range.GetLength(0));
                        area.ColumnLast = (uint)(area.ColumnFirst + range.GetLength(1));
                    }
                    else
                    {
                        area.RowFirst = ((AreaReferenceToken)args[2]).RowFirst;
                        area.ColumnFirst = ((AreaReferenceToken)args[2]).ColumnFirst;
                        area.Parts = ((AreaReferenceToken)args[2]).Parts;
                        area.RowLast = (uint)(area.RowFirst + range.GetLength(0));
                        area.ColumnLast = (uint)(area.ColumnFirst + range.GetLength(1));
                    }

                    sumRange = GetRangeValues(area);
                }
                else
                {
                    // Any other smaller sum-range value gives #VALUE.
                    return FormulaError.Value;
                }
            }
        }

        object criteriaValue;
        // The criterion is parsed once and reused for every cell.
        string criteriaOperator = ParseCriteria(criteria, out criteriaValue);
        double sum = 0;
        double number;
        for (int row = 0; row < range.GetLength(0); row++)
        {
            for (int column = 0; column < range.GetLength(1); column++)
            {
                if (MatchesCriteria(range[row, column], criteriaValue, criteriaOperator))
                {
                    // With no sum range, the matching cell itself is added.
                    if (sumRange == null)
                    {
                        if (TryConvertToDouble(range[row, column], out number))
                        {
                            sum += number;
                        }
                    }
                    else if (TryConvertToDouble(sumRange[row, column], out number))
                    {
                        sum += number;
                    }
                }
            }
        }

        return sum;
    }

    /// <summary>
    /// Counts the cells that match a criterion and returns the count as a double. Here the
    /// criterion is the first argument and the range the second. Exactly two arguments are
    /// accepted; otherwise BuiltInFuncException is thrown with the expected count of 2.
    /// </summary>
    public static object CountIf(object[] args, Cell cell)
    {
        if (args.Length != 2)
        {
            throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
        }

        object[,] range = GetRangeValues(args[1]);
        object criteriaValue;
        string criteriaOperator = ParseCriteria(GetScalarValue(args[0]), out criteriaValue);
        uint count = 0;
        for (int row = 0; row < range.GetLength(0); row++)
        {
            for (int column = 0; column < range.GetLength(1); column++)
            {
                if (MatchesCriteria(range[row, column], criteriaValue, criteriaOperator))
                {
                    count++;
                }
            }
        }

        return System.Convert.ToDouble(count);
    }

    /// <summary>
    /// Splits a criterion into a comparison operator, which is returned, and a comparison value,
    /// which is set through value. String criteria are tested against three two-character prefixes
    /// and then against three one-character prefixes. The matching prefix is stripped and returned
    /// as the operator.
    /// </summary>
    internal static string ParseCriteria(object criteria, out object value)
    {
        string criteriaOperator;
        double number;
        string text = criteria as string;
        if (text != null)
        {
            if (text.StartsWith(ResourceStrings.DecodeString("", 60231)))
            {
                value = text.Substring(2);
                criteriaOperator = ResourceStrings.DecodeString("", 60231);
            }
            else if (text.StartsWith(ResourceStrings.DecodeString("", 61626)))
            {
                value = text.Substring(2);
                criteriaOperator = ResourceStrings.DecodeString("", 61626);
            }
            else if (text.StartsWith(ResourceStrings.DecodeString("", 60447)))
            {
                value = text.Substring(2);
                criteriaOperator = ResourceStrings.DecodeString("", 60447);
            }
            else if (text.StartsWith(ResourceStrings.DecodeString("", 63063)))
            {
                value = text.Substring(1);
                criteriaOperator = ResourceStrings.DecodeString("", 63063);
            }
            else if (text.StartsWith(ResourceStrings.DecodeString("", 61887)))
            {
                value = text.Substring(1);
                criteriaOperator = ResourceStrings.DecodeString("", 61887);
            }
            else if (text.StartsWith(ResourceStrings.DecodeString("", 63393)))
            {
                value = text.Substring(1);
                criteriaOperator = ResourceStrings.DecodeString("", 63393);
            }
            else
            {
                // With no prefix, the whole text is the value, and it is compared with the same
                // operator as the last one-character prefix.
                value = text;
                criteriaOperator = ResourceStrings.DecodeString("", 63393);
            }

            // double.TryParse follows the current culture. A numeric remainder turns value into a
            // double. Otherwise value stays as the stripped text, and the empty operator returned
            // below sends it to the empty-operator branch of MatchesCriteria.
            if (double.TryParse((string)value, out number))
            {
                value = number;
                return criteriaOperator;
            }

            return string.Empty;
        }

        // Non-string criteria that convert to a double use the default operator. Anything else
        // gives a null value and an empty operator.
        if (TryConvertToDouble(criteria, out number))
        {
            value = number;
            return ResourceStrings.DecodeString("", 63393);
        }

        value = null;
        return string.Empty;
    }

    /// <summary>
    /// Tests one cell value against a parsed criterion. A numeric criterion, with a value that
    /// converts to a double, is compared numerically by the operator: equal, greater, less, greater
    /// or equal, less or equal, or not equal. An unrecognised operator gives false. Otherwise both
    /// sides must be strings and are compared as text with the same operators. An empty operator
    /// instead searches for the criterion text.
    /// </summary>
    public static bool MatchesCriteria(object value, object criteriaValue, string criteriaOperator)
    {
        // A null cell becomes an empty string before either comparison.
        if (value == null)
        {
            value = string.Empty;
        }

        if (SpreadsheetConversions.IsNumeric(criteriaValue))
        {
            double number;
            double expected;
            if (TryConvertToDouble(value, out number))
            {
                expected = (double)criteriaValue;
                if (criteriaOperator == ResourceStrings.DecodeString("", 59995))
                {
                    return number == expected;
                }

                if (criteriaOperator == ResourceStrings.DecodeString("", 59630))
                {
                    return number > expected;
                }

                if (criteriaOperator == ResourceStrings.DecodeString("", 62927))
                {
                    return number < expected;
                }

                if (criteriaOperator == ResourceStrings.DecodeString("", 57436))
                {
                    return number >= expected;
                }

                if (criteriaOperator == ResourceStrings.DecodeString("", 63323))
                {
                    return number <= expected;
                }

                if (criteriaOperator == ResourceStrings.DecodeString("", 62070))
                {
                    return number != expected;
                }

                // Once the value has converted, a numeric criterion never falls back to text
                // comparison.
                return false;
            }
        }

        // This is reached with a numeric criterion only when the value did not convert. The
        // criterion is then not a string, so the result is false.
        if (!(value is string) || !(criteriaValue is string))
        {
            return false;
        }

        string text = (string)value;
        string expectedText = (string)criteriaValue;
        if (criteriaOperator == ResourceStrings.DecodeString("", 59995))
        {
            return text == expectedText;
        }

        if (criteriaOperator == ResourceStrings.DecodeString("", 59630))
        {
            // string.Compare(string, string) is culture-sensitive and case-sensitive, so ordering
            // follows the current culture rather than character codes.
            return string.Compare(text, expectedText) > 0;
        }

        if (criteriaOperator == ResourceStrings.DecodeString("", 62927))
        {
            return string.Compare(text, expectedText) < 0;
        }

        if (criteriaOperator == ResourceStrings.DecodeString("", 57436))
        {
            return string.Compare(text, expectedText) >= 0;
        }

        if (criteriaOperator == ResourceStrings.DecodeString("", 63323))
        {
            return string.Compare(text, expectedText) <= 0;
        }

        if (criteriaOperator == ResourceStrings.DecodeString("", 62070))
        {
            return text != expectedText;
        }

        if (criteriaOperator == "")
        {
            // True only when SearchText returns an int above zero.
            object position = SearchText(text, expectedText, 0);
            if (position is int)
            {
                if ((int)position > 0)
                {
                    return true;
                }
            }

            return false;
        }

        return false;
    }

    /// <summary>
    /// Returns its argument as text. With two arguments the second is used and the first is
    /// ignored. A TextRecord4 token is unwrapped through GetValue first. Convert.ToString turns a
    /// null value into an empty string.
    /// </summary>
    public static object ToText(object[] args, Cell cell)
    {
        if (args.Length < 1)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 2)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        object value;
        if (args.Length == 1)
        {
            value = args[0];
        }
        else
        {
            value = args[1];
        }

        string text = string.Empty;
        if (value is TextRecord4)
        {
            text = System.Convert.ToString(((TextRecord4)value).GetValue());
        }
        else
        {
            text = System.Convert.ToString(value);
        }

        return text;
    }

    /// <summary>
    /// Returns the rank of a number within a list. The list is gathered by CollectNumbers into a
    /// double array and sorted ascending. An order of 0, the default, ranks from the largest: for
    /// {3,5,5,9} and 5, LastIndexOf gives 2 and the rank is 4 - 1 - 2 + 1 = 2. Any other order
    /// ranks from the smallest using the first occurrence, which gives 2 for the same input. A
    /// number absent from the list gives #N/A.
    /// </summary>
    public static object Rank(object[] args, Cell cell)
    {
        if (args.Length < 2)
        {
            throw new BuiltInFuncException(StringTable.Text01);
        }

        if (args.Length > 3)
        {
            throw new BuiltInFuncException(StringTable.Text02);
        }

        object value = ConvertToNumber(args[0], cell);
        if (value is FormulaError)
        {
            return value;
        }

        if (!(value is double))
        {
            return FormulaError.Value;
        }

        double number = System.Convert.ToDouble(value);
        value = CollectNumbers(args[1]);
        if (value is FormulaError)
        {
            return value;
        }

        if (!(value is double[]))
        {
            return FormulaError.Value;
        }

        double[] numbers = (double[])value;
        double order = 0;
        if (args.Length == 3)
        {
            value = ConvertToNumber(args[2], cell);
            if (value is FormulaError)
            {
                return value;
            }

            if (!(value is double))
            {
                return FormulaError.Value;
            }

            order = System.Convert.ToDouble(value);
        }

        // Sorting reorders the array from CollectNumbers in place.
        System.Array.Sort(numbers);
        int index;
        if (order == 0)
        {
            // Taking the last occurrence in ascending order makes tied values share the best
            // descending rank, so both 5s above rank 2.
            index = System.Array.LastIndexOf(numbers, number);
            if (index > -1)
            {
                index = numbers.Length - 1 - index;
            }
        }
        else
        {
            index = System.Array.IndexOf(numbers, number);
        }

        if (index > -1)
        {
            return index + 1;
        }

        return FormulaError.NotAvailable;
    }
}

internal partial class BuiltInFunctions {
    /// <summary>
    /// Pops count items and returns them as an array: unreversed, the last-pushed item comes first;
    /// with reverse set, the original push order is restored. Example: pushing a, b, c and popping
    /// three gives c, b, a, and reversing gives a, b, c. Popping an empty Stack throws
    /// InvalidOperationException, so count must not exceed the stack depth.
    /// </summary>
    internal static object[] PopArguments(ushort count, System.Collections.Stack stack, bool reverse) {
        // The count only sets the initial capacity; the loop below still adds exactly count items.
        var arguments = new System.Collections.ArrayList(count);

        for (int i = 0; i < count; i++) {
            object argument = stack.Pop();
            arguments.Add(argument);
        }

        if (reverse) {
            arguments.Reverse();
        }

        return arguments.ToArray();
    }

    /// <summary>
    /// Runs the entry at index with a fixed argument count taken from its FirstCode. The arguments
    /// stay in pop order, last-pushed first. This differs from EvaluateFunctionCall, which reverses
    /// its arguments before the call.
    /// </summary>
    public static object InvokeBuiltinFunction(ushort index, System.Collections.Stack stack, Cell cell) {
        var entry = Entries[index];
        // An entry with no Format cannot be run, so its Text is reported instead of popping
        // anything, and the stack is left as it was.
        if (entry.Format == null) {
            throw new Bytescout.Spreadsheet.FuncNotSupportedException(string.Format(StringTable.Text04, entry.Text));
        }

        System.Object[] arguments = PopArguments(entry.FirstCode, stack, false);

        return entry.Format.Invoke(arguments, cell);
    }

    /// <summary>
    /// Resolves a function call and runs it on the operands that are on the stack. Index 255 marks
    /// a call by name: the name sits under its arguments, and it is looked up at run time. Any
    /// other index is taken directly from Entries. Both paths pass the arguments in the order they
    /// were pushed.
    /// </summary>
    public static object EvaluateFunctionCall(ushort functionIndex, ushort argumentCount, System.Collections.Stack stack, Cell cell) {
        switch (functionIndex) {
            case 255: {
                    // The name was pushed before the arguments, so only argumentCount minus one
                    // values are popped here; the name is popped afterwards. A zero argumentCount
                    // wraps to 65535 through the ushort cast.
                    System.Object[] arguments = PopArguments((ushort)(argumentCount - 1), stack, true);

                    // After the arguments are popped, the top of the stack must be the function
                    // name; any other value ends the call with a formula exception.
                    if (stack.Peek() is string) {
                        string name = (string)stack.Pop();
                        Hook hook = null;
                        // Lookup order: first the table for the workbook's add-in locale code,
                        // then PrimaryFunctions, then the export callback. A locale-table match
                        // therefore wins over a primary function with the same name.
                        if (FunctionRegistry.FunctionTablesByCode.ContainsKey(cell.Worksheet.Workbook.AddInLocaleCode)) {
                            System.Collections.SortedList table = (System.Collections.SortedList)FunctionRegistry.FunctionTablesByCode[cell.Worksheet.Workbook.AddInLocaleCode];

                            if (table.ContainsKey(name)) {
                                hook = (Hook)table[name];
                            }
                        }

                        if (hook == null && FunctionRegistry.PrimaryFunctions.ContainsKey(name)) {
                            hook = (Hook)FunctionRegistry.PrimaryFunctions[name];
                        }

                        // The callback is tried only when no hook was found. It receives the
                        // arguments flattened into plain cell values, not the raw operands, and it
                        // takes part only if it sets handled.
                        if (hook == null && cell.Worksheet.Workbook.Cache.ExportConfig != null) {
                            bool handled = false;
                            object[] values;
                            System.Object result;

                            values = FlattenArguments(arguments, 0);
                            result = cell.Worksheet.Workbook.Cache.ExportConfig.Invoke(cell.Worksheet, name, values, ref handled);
                            // When handled stays false, the returned result is discarded and the
                            // call falls through to the not-supported error below.
                            if (handled) {
                                return result;
                            }
                        }

                        if (hook == null) {
                            throw new Bytescout.Spreadsheet.FuncNotSupportedException(string.Format(StringTable.Text04, name));
                        }

                        return hook.Invoke(arguments, cell);
                    } else {
                        throw new Bytescout.Spreadsheet.SpreadsheetFormulaException();
                    }
                }
            default: {

                    // Same not-supported check as in InvokeBuiltinFunction. Here the argument
                    // count comes from the caller, not from the entry.
                    Token4 entry = Entries[functionIndex];
                    if (entry.Format == null) {
                        throw new Bytescout.Spreadsheet.FuncNotSupportedException(string.Format(StringTable.Text04, entry.Text));
                    }

                    System.Object[] arguments = PopArguments(argumentCount, stack, true);
                    return entry.Format.Invoke(arguments, cell);
                }
        }
    }

    private static bool IsNumericCell(Cell cell) {
        switch (cell.Kind) {
            case CellKind.Number:
            case CellKind.Rk:
                return true;
            case CellKind.Formula:
                if (cell.ResultType == 5) {
                    return true;
                } else {
                    return false;
                }
            default:
                return false;
        }
    }

    /// <summary>
    /// Reads a number only from numeric cells or from formula cells with ResultType 5. Text,
    /// booleans and blanks give false with value left at NaN. No exception is caught, so a
    /// ResultType-5 result that cannot be converted still throws.
    /// </summary>
    internal static bool TryGetDouble(Cell cell, out double value) {
        value = double.NaN;

        switch (cell.Kind) {
            case CellKind.Number:
            case CellKind.Rk:
                value = System.Convert.ToDouble(cell.Value);
                return true;
            case CellKind.Formula:
                if (cell.ResultType == 5) {
                    value = System.Convert.ToDouble(cell.FormulaResult);
                    return true;
                }

                break;
        }

        return false;
    }

    internal static bool TryConvertToDouble(object operand, out double value) {
        object scalar = GetScalarValue(operand);

        if (scalar != null && scalar.GetType().Name == ResourceStrings.DecodeString("", 58461) && (string)scalar == "") {
            value = double.NaN;

            return false;
        }

        try {
            value = System.Convert.ToDouble(scalar);
            return true;
        } catch {
            value = double.NaN;
            return false;
        }
    }

    /// <summary>
    /// A broader reader than TryGetDouble: it also accepts label text that parses as a number and
    /// booleans stored in BoolErr cells. Conversion failures on formula results and labels are
    /// caught. Example: a label "12.5" gives 12.5, and a label "n/a" gives false.
    /// </summary>
    private static bool TryGetDoubleFromCell(Cell cell, out double value) {
        value = double.NaN;

        switch (cell.Kind) {
            case CellKind.Formula:
                switch (cell.ResultType) {
                    case 5:
                        try {
                            value = System.Convert.ToDouble(cell.FormulaResult);
                            return true;
                        } catch (System.Exception) {
                            return false;
                        }
                    default:
                        break;
                }
                break;
            case CellKind.LabelSst:
            case CellKind.Label:
                try {
                    value = System.Convert.ToDouble(cell.Value);
                    return true;
                } catch {
                    return false;
                }
            case CellKind.Number:
            case CellKind.Rk:
                value = System.Convert.ToDouble(cell.Value);
                return true;
            // BoolErr cells hold either a bool or an error. Only the bool converts, with true
            // giving 1 and false giving 0; errors fall through to false.
            case CellKind.BoolErr:
                if (cell.Value is bool) {
                    value = System.Convert.ToDouble(cell.Value);
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Any nonzero number counts as true and only zero counts as false. For example, -2.5 is true.
    /// The default of true is only meaningful when the method returns true.
    /// </summary>
    private static bool TryGetBoolean(Cell cell, out bool value) {
        value = true;
        switch (cell.Kind) {
            case CellKind.Number:
            case CellKind.Rk:
                if (System.Convert.ToDouble(cell.Value) == 0)
                    value = false;
                else
                    value = true;
                return true;
            case CellKind.BoolErr:
                if (cell.Value is bool) {
                    value = System.Convert.ToBoolean(cell.Value);
                    return true;
                }

                break;
            case CellKind.Formula:
                // ResultType 1 is read as a boolean and ResultType 5 as a number; the number then
                // uses the same zero test as stored numbers.
                switch (cell.ResultType) {
                    case 1:
                        value = System.Convert.ToBoolean(cell.FormulaResult);

                        return true;
                    case 5:
                        if (System.Convert.ToDouble(cell.FormulaResult) == 0) {
                            value = false;
                        } else {
                            value = true;
                        }

                        return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Blank cells succeed with an empty string, so callers treat them as text. Numeric cells fail
    /// here, which is why callers fall back to TryGetDouble.
    /// </summary>
    private static bool TryGetString(Cell cell, out string value) {
        value = "";
        switch (cell.Kind) {
            case CellKind.Formula:
                // Only ResultType 0 is read as text from a formula result.
                if (cell.ResultType == 0) {
                    value = System.Convert.ToString(cell.FormulaResult);
                    return true;
                }

                break;
            case CellKind.Blank:
                value = "";
                return true;
            case CellKind.LabelSst:
            case CellKind.Label:
                value = System.Convert.ToString(cell.Value);
                return true;
        }

        return false;
    }

    /// <summary>
    /// Finds an error value from a formula with ResultType 2 or from a BoolErr cell holding a
    /// FormulaError. On failure, error is left at FormulaError.Null and must be ignored.
    /// </summary>
    private static bool TryGetErrorCode(Cell cell, out FormulaError error) {
        error = FormulaError.Null;

        switch (cell.Kind) {
            case CellKind.Formula:
                switch (cell.ResultType) {
                    case 2:
                        error = (FormulaError)cell.FormulaResult;
                        return true;
                }
                break;
            case CellKind.BoolErr:
                if (cell.Value is FormulaError) {
                    error = (FormulaError)cell.Value;
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// Converts one operand to a double, or returns a FormulaError. Multi-cell areas give #VALUE,
    /// single cell references go through the broad cell reader, and array constants use only their
    /// top-left element. Any other operand is unwrapped and converted directly.
    /// </summary>
    internal static object ConvertToNumber(object operand, Cell cell) {
        {
            AreaToken area = operand as AreaToken;

            if (area != null) {
                return FormulaError.Value;
            }
        }

        {
            RangeEntry entry = operand as RangeEntry;
            if (entry != null) {
                double number;
                FormulaError error;

                // A cell is tried as a number first, which includes numeric text and booleans. If
                // that fails, the cell's own error is passed on. Any other content, such as a
                // blank cell or non-numeric text, becomes #VALUE.
                if (TryGetDoubleFromCell(entry.Table[(int)entry.Row, (int)entry.Column], out number)) {
                    return number;
                }

                if (TryGetErrorCode(entry.Table[(int)entry.Row, (int)entry.Column], out error)) {
                    return error;
                }

                return FormulaError.Value;

            }
        }

        {
            if (operand is ArrayConstantToken) {
                object[,] values = (object[,])((ArrayConstantToken)operand).GetValue();

                // Only element [0,0] is used. Numbers and booleans convert directly, while strings
                // convert only if they parse, and any other content gives #VALUE.
                if (SpreadsheetConversions.IsNumeric(values[0, 0])) {
                    return System.Convert.ToDouble(values[0, 0]);
                }

                if (values[0, 0] is bool) {
                    return System.Convert.ToDouble(values[0, 0]);
                }
                if (values[0, 0] is string) {
                    try {
                        System.Convert.ToDouble(values[0, 0]);
                        return System.Convert.ToDouble(values[0, 0]);
                    } catch {
                        return FormulaError.Value;
                    }

                }

                return FormulaError.Value;
            }
        }

        object value = operand is BaseRecord ? ((BaseRecord)operand).GetValue() : operand;

        // A bare error value becomes NaN here rather than being returned as the error itself.
        if (value is FormulaError) {
            return double.NaN;
        }

        // This trial conversion decides between #VALUE and a number. A null value converts to 0
        // instead of failing.
        try {
            System.Convert.ToDouble(value);
        } catch {
            return FormulaError.Value;
        }

        return System.Convert.ToDouble(value);
    }

    /// <summary>
    /// Parses with the current culture. NoCurrentDateDefault gives time-only text the minimum date
    /// instead of today. date is DateTime.MinValue whenever false is returned.
    /// </summary>
    internal static bool TryParseDate(string text, out System.DateTime date) {
        date = System.DateTime.MinValue;
        System.IFormatProvider provider = System.Globalization.CultureInfo.CurrentCulture;

        try {
            date = System.DateTime.Parse(text, provider, System.Globalization.DateTimeStyles.NoCurrentDateDefault);
        } catch {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Converts an operand to an OLE Automation date serial number, or to a FormulaError. It
    /// follows the same shape as ConvertToNumber, but at each text step it first tries parsing the
    /// text as a date. A time-only string becomes just the fraction of a day; for example, "12:00"
    /// gives 0.5 in a culture that parses it.
    /// </summary>
    internal static object ConvertToDateSerial(object operand, Cell cell) {
        {
            RangeEntry entry = operand as RangeEntry;

            if (entry != null) {
                double number;
                System.DateTime date;
                Cell source = entry.Table[(int)entry.Row, (int)entry.Column];

                // Numbers are tried first, so a label like "42" becomes 42 before any date
                // parsing. Text such as "3/4" fails the number parse and reaches the date parse
                // below.
                if (TryGetDoubleFromCell(source, out number)) {
                    return number;
                }

                if (source.Kind == CellKind.Label || source.Kind == CellKind.LabelSst || source.Value is string) {
                    if (TryParseDate(System.Convert.ToString(source.Value), out date)) {
                        return date.ToOADate();
                    }
                }

                // A formula cell whose NumericValue is 0 is recalculated first. Its Value is then
                // parsed as date text.
                if (source.Kind == CellKind.Formula) {
                    if (source.NumericValue == 0) {
                        source.Calculate();
                    }

                    if (TryParseDate(System.Convert.ToString(source.Value), out date)) {
                        return date.ToOADate();
                    }
                }

                return FormulaError.Value;
            }
        }

        // Areas and multi-area references cannot reduce to one date, so both give #VALUE.
        if (operand is AreaToken) {
            return FormulaError.Value;
        }

        if (operand is AreaReferenceToken) {
            return FormulaError.Value;
        }

        {
            if (operand is ArrayConstantToken) {
                object[,] values = (object[,])((ArrayConstantToken)operand).GetValue();

                if (SpreadsheetConversions.IsNumeric(values[0, 0])) {
                    return System.Convert.ToDouble(values[0, 0]);
                }

                if (values[0, 0] is bool) {
                    return System.Convert.ToDouble(values[0, 0]);
                }

                // Array text is tried as a date before it is tried as a number. Element types
                // other than numbers, booleans and strings give #VALUE.
                if (!(values[0, 0] is string)) {
                    return FormulaError.Value;
                }

                if (TryParseDate(System.Convert.ToString(values[0, 0]), out System.DateTime parsed)) {
                    return parsed.ToOADate();
                }

                try {
                    System.Convert.ToDouble(values[0, 0]);
                } catch {
                    return FormulaError.Value;
                }

                return System.Convert.ToDouble(values[0, 0]);
            }
        }

        object value = operand is BaseRecord ? ((BaseRecord)operand).GetValue() : operand;

        // As in ConvertToNumber, a bare error becomes NaN. A string is tried as a date before the
        // numeric conversion.
        if (value is FormulaError) {
            return double.NaN;
        }

        if (value is string && TryParseDate(System.Convert.ToString(value), out System.DateTime textDate)) {
            return textDate.ToOADate();
        }

        try {
            System.Convert.ToDouble(value);
        } catch {
            return FormulaError.Value;
        }

        return System.Convert.ToDouble(value);
    }

    /// <summary>
    /// Resolves an operand for numeric use without converting text. Numbers become doubles and
    /// errors pass through, and a few cell kinds return their raw value. Everything else, including
    /// label text in a referenced cell, gives #VALUE.
    /// </summary>
    private static object ResolveNumericOperand(object operand) {
        {
            RangeEntry entry = operand as RangeEntry;

            if (entry != null) {
                double number;

                Cell source = entry.Table[(int)entry.Row, (int)entry.Column];

                if (TryGetDouble(source, out number)) {
                    return number;
                }

                // When no number is found, BoolErr and formula cells hand back their raw Value,
                // such as a bool or an error, for the caller to handle.
                if (source.Kind == CellKind.BoolErr || source.Kind == CellKind.Formula) {
                    return source.Value;
                }

                return FormulaError.Value;
            }
        }

        {
            if (operand is AreaToken) {
                AreaToken area;

                area = (AreaToken)operand;

                // #VALUE is returned only when the area spans several rows and also several
                // columns. A single row or single column passes, but only its first cell is read.
                if (area.RowFirst != area.RowLast && area.ColumnFirst != area.ColumnLast) {
                    return FormulaError.Value;
                }

                double number;

                if (TryGetDouble(area.SourceSheet[(int)area.RowFirst, (int)area.ColumnFirst], out number)) {
                    return number;
                }

                return FormulaError.Value;
            }
        }

        {
            if (operand is ArrayConstantToken) {
                object[,] values = (object[,])((ArrayConstantToken)operand).GetValue();

                // Only a numeric top-left element is accepted; array text or booleans give #VALUE.
                if (SpreadsheetConversions.IsNumeric(values[0, 0])) {
                    return System.Convert.ToDouble(values[0, 0]);
                }

                return FormulaError.Value;
            }
        }

        object value = operand is BaseRecord ? ((BaseRecord)operand).GetValue() : operand;

        // Doubles and errors pass through unchanged. Integer and number tokens are converted to
        // double, while a TextRecord4 value is returned as it is.
        if (value is double) {
            return value;
        }

        if (value is FormulaError) {
            return value;
        }

        if (operand is IntegerToken) {
            return System.Convert.ToDouble(((IntegerToken)operand).GetValue());
        }

        if (operand is NumberRecord) {
            return System.Convert.ToDouble(((NumberRecord)operand).GetValue());
        }

        if (operand is TextRecord4) {
            return ((TextRecord4)operand).GetValue();
        }

        return FormulaError.Value;
    }

    /// <summary>
    /// Gives the raw value behind an operand without any conversion, except that an int becomes a
    /// double. Cell references return the cell's Value, and a MultiRangeEntry reads only its first
    /// part. Types other than double, string and error that are not one of the listed tokens become
    /// #VALUE.
    /// </summary>
    internal static object GetScalarValue(object operand) {
        {
            RangeEntry entry = operand as RangeEntry;

            if (entry != null) {
                return entry.Table[(int)entry.Row, (int)entry.Column].Value;
            }
        }

        {
            MultiRangeEntry multiEntry = operand as MultiRangeEntry;

            if (multiEntry != null) {
                return multiEntry.Cells[0][(int)multiEntry.Row, (int)multiEntry.Column].Value;
            }
        }

        object value = operand is BaseRecord ? ((BaseRecord)operand).GetValue() : operand;

        if (value is int) {
            return (double)(int)value;
        }

        if (value is double || value is string || value is FormulaError) {
            return value;
        }

        if (operand is IntegerToken) {
            return System.Convert.ToDouble(((IntegerToken)operand).GetValue());
        }

        if (operand is NumberRecord) {
            return System.Convert.ToDouble(((NumberRecord)operand).GetValue());
        }

        if (operand is TextRecord4) {
            return ((TextRecord4)operand).GetValue();
        }

        return FormulaError.Value;
    }

    /// <summary>
    /// Converts an operand to a string, or to an error value, for text functions. Cell references
    /// prefer text, then a number formatted with the current culture. BoolErr cells return their
    /// raw bool or error. Formula cells recurse on their Value, and anything unrecognized gives
    /// #NAME.
    /// </summary>
    private static object ConvertToText(object operand) {
        if (operand is string) {
            return operand;
        }

        {
            RangeEntry entry = operand as RangeEntry;

            if (entry != null) {
                Cell source = entry.Table[(int)entry.Row, (int)entry.Column];

                if (TryGetString(source, out string text)) {
                    return text;
                }

                if (TryGetDouble(source, out double number)) {
                    return number.ToString();
                }

                if (source.Kind == CellKind.BoolErr) {
                    return source.Value;
                }

                // The recursion passes the formula's Value through the checks below. Because a
                // cell Value is not a RangeEntry, the recursion does not come back into this
                // branch for the same cell.
                if (source.Kind == CellKind.Formula) {
                    return ConvertToText(source.Value);
                }

                return FormulaError.Value;
            }
        }

        {
            MultiRangeEntry multiEntry = operand as MultiRangeEntry;

            // Same rules as a single reference, but only the first part of the multi-range entry
            // is read.
            if (multiEntry != null) {
                Cell source = multiEntry.Cells[0][(int)multiEntry.Row, (int)multiEntry.Column];

                if (TryGetString(source, out string text)) {
                    return text;
                }

                if (TryGetDouble(source, out double number)) {
                    return number.ToString();
                }

                if (source.Kind == CellKind.BoolErr) {
                    return source.Value;
                }

                if (source.Kind == CellKind.Formula) {
                    return ConvertToText(source.Value);
                }

                return FormulaError.Value;
            }
        }

        if (operand is AreaToken) {
            return FormulaError.Value;
        }

        if (operand is AreaReferenceToken) {
            return FormulaError.Value;
        }

        {
            if (operand is ArrayConstantToken) {
                object[,] values = (object[,])((ArrayConstantToken)operand).GetValue();

                // Only a string at [0,0] is returned. Any other top-left element gives an empty
                // string rather than an error.
                if (values[0, 0] is string) {
                    return System.Convert.ToString(values[0, 0]);
                }

                return "";
            }
        }

        object value = operand is BaseRecord ? ((BaseRecord)operand).GetValue() : operand;

        if (value is FormulaError) {
            return value;
        }

        if (operand is TextRecord4) {
            return System.Convert.ToString(((TextRecord4)operand).GetValue());
        }

        // Constant tokens are converted with their ToString, which is the last case before #NAME.
        if (operand is ConstantToken) {
            return System.Convert.ToString(operand);
        }

        return FormulaError.Name;
    }

    /// <summary>
    /// A lighter step than ConvertToText: it replaces an operand with a string only when the string
    /// is directly available. Otherwise the operand is returned unchanged, so later steps can
    /// convert it. Areas and multi-area references are the only operands rejected, with #VALUE.
    /// </summary>
    private static object ToTextOperand(object operand) {
        if (operand is string) {
            return operand;
        }

        RangeEntry entry = operand as RangeEntry;

        if (entry != null) {
            string text;

            // A referenced cell that holds no text is returned as the original reference, not as
            // its value.
            if (TryGetString(entry.Table[(int)entry.Row, (int)entry.Column], out text)) {
                return text;
            }

            return operand;
        }

        {
            if (operand is MultiRangeEntry) {
                string text;

                MultiRangeEntry multiEntry = (MultiRangeEntry)operand;

                if (TryGetString(multiEntry.Cells[0][(int)multiEntry.Row, (int)multiEntry.Column], out text)) {
                    return text;
                }

                return operand;
            }
        }

        if (operand is TextRecord4) {
            return System.Convert.ToString(((TextRecord4)operand).GetValue());
        }

        if (operand is AreaToken) {
            return FormulaError.Value;
        }

        if (operand is AreaReferenceToken) {
            return FormulaError.Value;
        }

        return operand;
    }

    /// <summary>
    /// Expands arguments from startIndex onward into one flat list of plain values, which is what
    /// the export callback receives. Null values are skipped, except in the multi-range branch.
    /// </summary>
    private static object[] FlattenArguments(object[] arguments, int startIndex) {
        System.Collections.ArrayList result = new System.Collections.ArrayList();

        for (int index = startIndex; index < arguments.Length; index++) {
            RangeEntry entry = arguments[index] as RangeEntry;

            if (entry != null) {
                object cellValue;

                cellValue = entry.Table[(int)entry.Row, (int)entry.Column].Value;

                if (cellValue != null)
                    result.Add(entry.Table[(int)entry.Row, (int)entry.Column].Value);
            } else { 
            if (arguments[index] is MultiRangeEntry) {
                MultiRangeEntry multiEntry = (MultiRangeEntry)arguments[index];

                for (int part = 0; part < multiEntry.Cells.Length; part++) {
                    // This branch has no null check, so a part whose cell has a null Value still
                    // adds a null entry.
                    result.Add(multiEntry.Cells[part][(int)multiEntry.Row, (int)multiEntry.Column].Value);
                }
            } else if (arguments[index] is AreaToken) {
                AreaToken area = (AreaToken)arguments[index];

                // Area cells are added row by row. Example: A1:B2 gives A1, B1, A2, B2, skipping
                // any with a null Value.
                for (int row = (int)area.RowFirst; row <= area.RowLast; row++) {
                    for (int column = (int)area.ColumnFirst; column <= area.ColumnLast; column++) {
                        if (area.SourceSheet[row, column].Value != null) {
                            result.Add(area.SourceSheet[row, column].Value);
                        }
                    }
                }
            } else if (arguments[index] is AreaReferenceToken) {
                AreaReferenceToken reference = (AreaReferenceToken)arguments[index];

                // Each part is walked over the same row and column bounds in turn, so every part
                // adds its own copy of the rectangle.
                for (int part = 0; part < reference.Parts.Length; part++) {
                    for (int row = (int)reference.RowFirst; row <= reference.RowLast; row++) {
                        for (int column = (int)reference.ColumnFirst; column <= reference.ColumnLast; column++) {
                            if (reference.Parts[part][row, column].Value != null) {
                                result.Add(reference.Parts[part][row, column].Value);
                            }
                        }
                    }
                }
            } else if (arguments[index] is ArrayConstantToken) {
                object[,] values = (object[,])((ArrayConstantToken)arguments[index]).GetValue();

                for (int row = 0; row < values.GetLength(0); row++) {
                    for (int column = 0; column < values.GetLength(1); column++) {
                        if (values[row, column] != null) {
                            result.Add(values[row, column]);
                        }
                    }
                }
            } else {
                // Records are unwrapped to their value, while any other object is added as it is
                // unless it is null.
                object value = arguments[index] is BaseRecord ? ((BaseRecord)arguments[index]).GetValue() : arguments[index];

                if (value != null) {
                    result.Add(value);
                }
            }
            }
        }

        return result.ToArray();
    }

    /// <summary>
    /// Builds a double matrix from an operand for array math, or returns a FormulaError. A single
    /// cell gives 1×1, and a multi-range entry gives one row with one column per part. Areas keep
    /// their shape, with blanks and non-numeric cells counted as 0. The first error cell met ends
    /// the whole conversion.
    /// </summary>
    private static object ToNumberMatrix(object operand) {
        {
            RangeEntry entry = operand as RangeEntry;

            if (entry != null) {
                if (entry.Table[(int)entry.Row, (int)entry.Column].Value != null) {
                    double number;

                    // This uses the narrow reader, so a single cell holding numeric text gives
                    // #VALUE here. An area cell with the same text would convert.
                    if (TryGetDouble(entry.Table[(int)entry.Row, (int)entry.Column], out number)) {
                        var toReturn = new double[1, 1];
                        toReturn[0, 0] = number;
                        return toReturn;
                    }

                    if (TryGetErrorCode(entry.Table[(int)entry.Row, (int)entry.Column], out FormulaError error)) {
                        return error;
                    }

                    return FormulaError.Value;
                }

                return FormulaError.Value;
            }
        }

        {
            if (operand is MultiRangeEntry) {
                MultiRangeEntry multiEntry = (MultiRangeEntry)operand;

                // Every part must hold a number. A null or non-numeric part aborts with that
                // cell's error, or with #VALUE if it has none.
                var toReturn = new double[1, multiEntry.Cells.Length];

                for (int part = 0; part < multiEntry.Cells.Length; part++) {
                    double number;

                    if (multiEntry.Cells[part][(int)multiEntry.Row, (int)multiEntry.Column].Value != null) {
                        if (TryGetDouble(multiEntry.Cells[part][(int)multiEntry.Row, (int)multiEntry.Column], out number)) {
                            toReturn[0, part] = number;
                        } else {
                            if (TryGetErrorCode(multiEntry.Cells[part][(int)multiEntry.Row, (int)multiEntry.Column], out FormulaError error)) {
                                return error;
                            }

                            return FormulaError.Value;
                        }
                    } else {
                        return FormulaError.Value;
                    }
                }

                return toReturn;
            }
        }

        {
            if (operand is AreaToken) {
                AreaToken area = (AreaToken)operand;

                double number;
                FormulaError error;

                // The matrix indices are offsets from the area's corner. Example: B2:C3 gives a
                // 2×2 matrix, and C2 lands at [0,1].
                var toReturn = new double[area.RowLast - area.RowFirst + 1, area.ColumnLast - area.ColumnFirst + 1];

                for (int row = (int)area.RowFirst; row <= area.RowLast; row++) {
                    for (int column = (int)area.ColumnFirst; column <= area.ColumnLast; column++) {
                        if (area.SourceSheet[row, column].Value != null) {
                            // Unlike the single-cell case, numeric text and booleans count here.
                            // Empty or other non-numeric cells become 0, but the scan stops at the
                            // first error cell and returns it.
                            if (TryGetDoubleFromCell(area.SourceSheet[row, column], out number)) {
                                toReturn[row - area.RowFirst, column - area.ColumnFirst] = number;
                            } else {
                                if (TryGetErrorCode(area.SourceSheet[row, column], out error)) {
                                    return error;
                                }

                                toReturn[row - area.RowFirst, column - area.ColumnFirst] = 0;
                            }
                        } else {
                            toReturn[row - area.RowFirst, column - area.ColumnFirst] = 0;
                        }
                    }
                }

                return toReturn;
            }
        }

        {
            if (operand is AreaReferenceToken) {
                AreaReferenceToken reference = (AreaReferenceToken)operand;

                // Only a single-part reference can become one matrix, so references with more
                // parts give #VALUE before the block below runs.
                if (reference.Parts.Length > 1) {
                    return FormulaError.Value;
                }
            }
        }

        {
            if (operand is AreaReferenceToken) {
                AreaReferenceToken reference = (AreaReferenceToken)operand;

                // Reads the first part with the same rules and index offsets as an AreaToken.
                var toReturn = new double[reference.RowLast - reference.RowFirst + 1, reference.ColumnLast - reference.ColumnFirst + 1];

                for (int row = (int)reference.RowFirst; row <= reference.RowLast; row++) {
                    for (int column = (int)reference.ColumnFirst; column <= reference.ColumnLast; column++) {
                        if (reference.Parts[0][row, column].Value != null) {
                            double number;

                            if (TryGetDoubleFromCell(reference.Parts[0][row, column], out number)) {
                                toReturn[row - reference.RowFirst, column - reference.ColumnFirst] = number;
                            } else {
                                if (TryGetErrorCode(reference.Parts[0][row, column], out FormulaError error)) {
                                    return error;
                                }

                                toReturn[row - reference.RowFirst, column - reference.ColumnFirst] = 0;
                            }
                        } else {
                            toReturn[row - reference.RowFirst, column - reference.ColumnFirst] = 0;
                        }
                    }
                }

                return toReturn;
            }
        }

        {
            if (operand is ArrayConstantToken) {
                object[,] values = (object[,])((ArrayConstantToken)operand).GetValue();

                var toReturn = new double[values.GetLength(0), values.GetLength(1)];

                for (int row = 0; row < values.GetLength(0); row++) {
                    for (int column = 0; column < values.GetLength(1); column++) {
                        if (values[row, column] != null) {
                            // Non-numeric elements such as text or booleans become 0, but a null
                            // element gives #VALUE for the whole array.
                            if (SpreadsheetConversions.IsNumeric(values[row, column])) {
                                toReturn[row, column] = System.Convert.ToDouble(values[row, column]);
                                continue;
                            }

                            toReturn[row, column] = 0d;
                        } else {
                            return FormulaError.Value;
                        }
                    }
                }

                return toReturn;
            }
        }

        {
            object value = operand is BaseRecord ? ((BaseRecord)operand).GetValue() : operand;

            // A bare value becomes 1×1 only if it is numeric. A null value falls through to #VALUE
            // below.
            if (value != null) {
                var toReturn = new double[1, 1];

                if (SpreadsheetConversions.IsNumeric(value)) {
                    toReturn[0, 0] = System.Convert.ToDouble(value);
                } else {
                    return FormulaError.Value;
                }

                return toReturn;
            }
        }

        return FormulaError.Value;
    }
}

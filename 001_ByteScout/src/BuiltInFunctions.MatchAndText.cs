internal partial class BuiltInFunctions {
    /// <summary>
    /// Returns the 1-based position of the lookup value within the collected range, or NotAvailable
    /// when nothing qualifies. Errors in the lookup value, range or match type are passed back as
    /// the result. A range that is not an array yields Value.
    /// </summary>
    public static object Match(object[] a, Cell b) {
        if (a.Length < 2) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text01);
        }
        if (a.Length > 3) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text02);
        }
        object lookupValue = GetScalarValue(a[0]);
        if (lookupValue is FormulaError) {
            return lookupValue;
        }
        object lookupRange = CollectValues(a[1]);
        if (lookupRange is FormulaError) {
            return lookupRange;
        }
        if (!(lookupRange is System.Array)) {
            return FormulaError.Value;
        }
        object[] items = (object[]) lookupRange;
        // Without a third argument the ascending approximate mode is used. Convert.ToInt32 rounds
        // the number, so 0.6 becomes 1. Any type other than -1 or 0, such as 2, also takes the
        // ascending branch.
        int matchType = 1;
        if (a.Length == 3) {
            object typeValue = ConvertToNumber(a[2], b);
            if (typeValue is FormulaError) {
                return typeValue;
            }
            if (!(typeValue is double)) {
                return FormulaError.Value;
            }
            matchType = System.Convert.ToInt32(typeValue);
        }
        int position = -1;
        // A text lookup considers only string items, and a numeric lookup only numeric items.
        // Items of the other kind are skipped rather than ending the scan.
        if (lookupValue is string) {
            string text = lookupValue as string;
            if (matchType != -1) {
                if (matchType != 0) {
                    for (int i = 0; i < items.Length; i++) {
                        if (items[i] is string) {
                            string text2 = items[i] as string;
                            // Case-insensitive ascending scan that keeps the last item not greater
                            // than the text and stops at the first greater one. Example: items
                            // "a", "c", "e" with text "d" set the position to 0, then 1, then
                            // break on "e", so the result is 2.
                            if (string.Compare(text, text2, true) < 0) {
                                break;
                            }
                            position = i;
                        }
                    }
                } else {
                    for (int j = 0; j < items.Length; j++) {
                        if (items[j] is string) {
                            string text3 = items[j] as string;
                            // Exact mode lower-cases both sides and takes the first equal item, so
                            // "ABC" matches "abc".
                            if (text.ToLower() == text3.ToLower()) {
                                position = j;
                                break;
                            }
                        }
                    }
                }
            } else {
                // Descending mode mirrors the ascending scan. It keeps the last item not less than
                // the text and stops at the first smaller one.
                for (int k = 0; k < items.Length; k++) {
                    if (items[k] is string) {
                        string text4 = items[k] as string;
                        if (string.Compare(text, text4, true) > 0) {
                            break;
                        }
                        position = k;
                    }
                }
            }
        } else {
            if (matchType != -1) {
                if (matchType != 0) {
                    for (int m = 0; m < items.Length; m++) {
                        if (SpreadsheetConversions.IsNumeric(items[m])) {
                            // Comparer.Default compares the boxed lookup value with each numeric
                            // item. The break relies on the range being sorted in the order the
                            // match type implies.
                            if (System.Collections.Comparer.Default.Compare(lookupValue, items[m]) < 0) {
                                break;
                            }
                            position = m;
                        }
                    }
                } else {
                    for (int n = 0; n < items.Length; n++) {
                        if (SpreadsheetConversions.IsNumeric(items[n]) && System.Collections.Comparer.Default.Compare(lookupValue, items[n]) == 0) {
                            position = n;
                            break;
                        }
                    }
                }
            } else {
                for (int i2 = 0; i2 < items.Length; i2++) {
                    if (SpreadsheetConversions.IsNumeric(items[i2])) {
                        if (System.Collections.Comparer.Default.Compare(lookupValue, items[i2]) > 0) {
                            break;
                        }
                        position = i2;
                    }
                }
            }
        }
        // The zero-based index is turned into the 1-based position returned as an int.
        if (position > -1) {
            return (position + 1);
        }
        return FormulaError.NotAvailable;
    }

    /// <summary>
    /// Removes leading and trailing whitespace, then collapses each inner run of spaces to one.
    /// Example: "  a   b " becomes "a b". Only the space character is collapsed, so tabs between
    /// words stay.
    /// </summary>
    public static object Trim2(object[] a, Cell b) {
        if (a.Length != 1) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(StringTable.Text03, 1));
        }
        object operand = ToTextOperand(a[0]);
        string source = operand as string;
        if (source != null) {
            string trimmed = ((string) operand).Trim();
            System.Text.StringBuilder builder = new System.Text.StringBuilder(trimmed.Length);
            for (int i = 0; i < trimmed.Length; i++) {
                builder.Append(trimmed[i]);
                // Trim leaves no space at the end, so a space always has a non-space after it.
                // That keeps trimmed[i + 1] within bounds while the run is skipped.
                if (trimmed[i] == ' ') {
                    while (trimmed[i + 1] == ' ') {
                        i++;
                    }
                }
            }
            return builder.ToString();
        }
        if (operand is FormulaError) {
            return operand;
        }
        // An operand that is neither text nor an error comes back as the original argument, not
        // the converted operand.
        return a[0];
    }

    /// <summary>
    /// Replaces either every occurrence of the old text or only the chosen instance. Any argument
    /// that does not convert to text or a number gives Name.
    /// </summary>
    public static object Substitute(object[] a, Cell b) {
        if (a.Length < 3) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text01);
        }
        if (a.Length > 4) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(StringTable.Text02);
        }
        object textValue = ToTextOperand(a[0]);
        if (!(textValue is string)) {
            return FormulaError.Name;
        }
        object oldValue = ToTextOperand(a[1]);
        if (!(oldValue is string)) {
            return FormulaError.Name;
        }
        object newValue = ToTextOperand(a[2]);
        if (!(newValue is string)) {
            return FormulaError.Name;
        }
        string str = (string) textValue;
        string str2 = (string) oldValue;
        string str3 = (string) newValue;
        // -1 stands for "replace all" when no instance argument is given.
        int instance = -1;
        if (a.Length > 3) {
            object instanceValue = ConvertToNumber(a[3], b);
            if (!(instanceValue is double)) {
                return FormulaError.Name;
            }
            // The cast truncates toward zero, so 0.9, 0 or negative instances fall below 1 and
            // replace all occurrences.
            instance = (int) (double) instanceValue;
        }
        if (instance < 1) {
            return str.Replace(str2, str3);
        }
        int startIndex = 0;
        int count = 0;
        while (count < instance) {
            // Each search resumes after the previous match, so occurrences never overlap. For
            // example, "aaa" holds one "aa" before a second search fails.
            int index = str.IndexOf(str2, startIndex, System.StringComparison.InvariantCulture);
            if (index == -1) {
                // When fewer occurrences exist than the requested instance, the text is returned
                // unchanged.
                return str;
            }
            startIndex = index + str2.Length;
            count++;
        }
        // startIndex points just past the chosen match. Example: "abab" with old "ab" and instance
        // 2 finds index 0, then index 2, so startIndex is 4 and matchIndex is 2. Only the second
        // "ab" is replaced.
        int matchIndex = startIndex - str2.Length;
        str = str.Remove(matchIndex, str2.Length);
        return str.Insert(matchIndex, str3);
    }

    /// <summary>
    /// Maps the seven known error values to codes 1 through 7. Non-error values give NotAvailable,
    /// as do errors outside those seven.
    /// </summary>
    public static object ValueType2(object[] a, Cell b) {
        if (a.Length != 1) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(StringTable.Text03, 1));
        }
        BaseRecord record = a[0] as BaseRecord;
        // A BaseRecord argument is unwrapped through GetValue so that a referenced cell's stored
        // error is inspected.
        object value = record != null ? ((BaseRecord) a[0]).GetValue() : a[0];
        if (!(value is FormulaError)) {
            return FormulaError.NotAvailable;
        }
        switch ((FormulaError) value) {
            case FormulaError.Null:
                return 1;

            case FormulaError.DivisionByZero:
                return 2;

            case FormulaError.Value:
                return 3;

            case FormulaError.Reference:
                return 4;

            case FormulaError.Name:
                return 5;

            case FormulaError.Number:
                return 6;

            case FormulaError.NotAvailable:
                return 7;
        }
        return FormulaError.NotAvailable;
    }

    /// <summary>
    /// Only a RangeEntry argument can be blank. Literal arguments, even empty strings, always give
    /// false.
    /// </summary>
    public static object IsBlank(object[] a, Cell b) {
        if (a.Length != 1) {
            throw new Bytescout.Spreadsheet.BuiltInFuncException(string.Format(StringTable.Text03, 1));
        }
        RangeEntry entry = a[0] as RangeEntry;
        if (entry != null) {
            RangeEntry entry2 = (RangeEntry) a[0];
            // The referenced cell is read from the entry's own table at its row and column. Either
            // a null value or an empty string counts as blank.
            object value = entry2.Table[(int)entry2.Row, (int)entry2.Column].Value;
            if (value == null) {
                return true;
            }
            if (value is string && ((string) value) == "") {
                return true;
            }
        }
        return false;
    }
}

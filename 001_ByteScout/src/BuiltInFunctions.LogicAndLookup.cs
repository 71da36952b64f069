/*
 * Implements a set of spreadsheet worksheet functions: logical tests, modulo, variance, date and
 * time serials, type codes, text joining, angle conversion, product, SUBTOTAL dispatch and the
 * vector, horizontal and vertical lookups. Each public function takes the evaluated argument array
 * and the cell being calculated, throws BuiltInFuncException when the argument count is wrong,
 * converts operands through shared helpers, and returns either a value or a FormulaError. The date
 * functions convert between .NET OLE Automation dates and workbook serial numbers, using the
 * workbook's Date1904 flag. The lookups reduce a range to a one-dimensional vector and hand it to
 * MatchIndex. SearchText and MatchIndex share the same wildcard detection and WildcardToRegex.
 */
using System;
using System.Collections;
using System.Text;
using System.Text.RegularExpressions;
using Bytescout.Spreadsheet;

internal partial class BuiltInFunctions {
    /// <summary>
    /// Finds pattern in text from the zero-based startIndex, ignoring case, and returns the
    /// one-based position or FormulaError.Value when nothing is found.
    /// </summary>
    private static object SearchText(
        string text,
        string pattern,
        int startIndex) {
        // An empty pattern gives 1 when text is also empty and 0 otherwise, without searching.
        if (pattern == "") {
            if (text == "") return 1;
            return 0;
        }
        // A leading ? or * always selects regex matching. Later ones select it only when no ~
        // comes right before them, so "a~*" stays a plain search and "a*" does not.
        bool useRegex = false;
        if (pattern[0] == '?' || pattern[0] == '*') {
            useRegex = true;
        }
        else {
            for (int position = 1; position < pattern.Length; ++position) {
                if (pattern[position] == '?' || pattern[position] == '*') {
                    if (pattern[position - 1] != '~') {
                        useRegex = true;
                        break;
                    }
                }
            }
        }
        // With useRegex false this only strips the ~ from ~? and ~*, so IndexOf then searches for
        // the literal characters.
        pattern = WildcardToRegex(pattern, useRegex);
        int foundAt;
        if (useRegex) {
            Regex regex = new Regex(pattern, RegexOptions.IgnoreCase);
            Match match = regex.Match(text, startIndex);
            foundAt = match.Success ? match.Index : -1;
        }
        else foundAt = text.IndexOf(pattern, startIndex, StringComparison.OrdinalIgnoreCase);
        // Converts the zero-based index to a one-based position, so a match at the start of text
        // gives 1.
        if (foundAt >= 0) return foundAt + 1;
        return FormulaError.Value;
    }

    /// <summary>
    /// Turns a spreadsheet wildcard pattern into either a regex (when useRegex is true) or a
    /// literal string. In both cases ~ before ? or * marks that character as literal.
    /// </summary>
    private static string WildcardToRegex(
        string pattern,
        bool useRegex) {
        if (useRegex) {
            // Escaping first makes every regex metacharacter literal and turns ? into \? and *
            // into \*, which the loop below then recognises.
            pattern = Regex.Escape(pattern);
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = 0; index < pattern.Length; ++index) {
                // A "~\?" or "~\*" triple keeps its backslash and drops the tilde, so the wildcard
                // stays an escaped literal. For "a~?b*" the escaped text is "a~\?b\*" and the
                // output is "a\?b.*".
                if (index >= pattern.Length - 2 || pattern[index] != '~' || (pattern[index + 1] != '\\' || pattern[index + 2] != '?' && pattern[index + 2] != '*')) {
                    // An escaped wildcard without a tilde becomes a real wildcard: \? turns into
                    // one-character "." and \* into ".*". The index then skips the wildcard
                    // character.
                    if (index < pattern.Length - 1 && pattern[index] == '\\' && (pattern[index + 1] == '?' || pattern[index + 1] == '*')) {
                        if (pattern[index + 1] == '?')
                            stringBuilder.Append('.');
                        if (pattern[index + 1] == '*')
                            stringBuilder.Append(".*");
                        ++index;
                    }
                    else stringBuilder.Append(pattern[index]);
                }
                else {
                    stringBuilder.Append(pattern[index + 1]);
                    stringBuilder.Append(pattern[index + 2]);
                    index += 2;
                }
            }
            return stringBuilder.ToString();
        }
        // On the literal path any ? or * present is preceded by ~, because the caller checked
        // this, so each ~? or ~* pair is reduced to its second character: "5~*" becomes "5*".
        if (pattern.LastIndexOfAny(new char[2]
        {
            '?',
            '*'
        }) > -1) {
            StringBuilder stringBuilder = new StringBuilder();
            for (int index = 0; index < pattern.Length; ++index) {
                if (index < pattern.Length - 1 && pattern[index] == '~' && (pattern[index + 1] == '?' || pattern[index + 1] == '*')) {
                    stringBuilder.Append(pattern[index + 1]);
                    ++index;
                }
                else stringBuilder.Append(pattern[index]);
            }
            return stringBuilder.ToString();
        }
        return pattern;
    }

    /// <summary>
    /// Takes no arguments; any argument throws.
    /// </summary>
    public static object LogicalTrue(
        object[] args,
        Cell cell) {
        if (args.Length != 0) throw new BuiltInFuncException(StringTable.Text02);
        return true;
    }

    public static object LogicalFalse(
        object[] args,
        Cell cell) {
        if (args.Length != 0) throw new BuiltInFuncException(StringTable.Text02);
        return false;
    }

    /// <summary>
    /// Requires at least one argument and turns all arguments, from index 0, into booleans through
    /// CollectBooleans.
    /// </summary>
    public static object LogicalAnd(
        object[] args,
        Cell cell) {
        if (args.Length >= 1) {
            bool[] collected = BuiltInFunctions.CollectBooleans(args, 0);
            bool[] flags = collected;
            // When no boolean could be collected the result is FormulaError.Value rather than
            // true.
            if (flags.Length < 1)
                return FormulaError.Value;
            int index = 0;
            // Stops at the first false, so true is returned only when every collected flag is
            // true.
            while (index < flags.Length) {
                if (!flags[index])
                    return false;
                checked { ++index; }
            }
            return true;
        }
        throw new BuiltInFuncException(StringTable.Text01);
    }

    public static object LogicalOr(
        object[] args,
        Cell cell) {
        if (args.Length >= 1) {
            bool[] collected = BuiltInFunctions.CollectBooleans(args, 0);
            bool[] flags = collected;
            if (flags.Length < 1)
                return FormulaError.Value;
            int index = 0;
            while (index < flags.Length) {
                if (flags[index])
                    return true;
                checked { ++index; }
            }
            return false;
        }
        throw new BuiltInFuncException(StringTable.Text01);
    }

    /// <summary>
    /// Takes exactly one argument and negates the first boolean collected from it.
    /// </summary>
    public static object LogicalNot(
        object[] args,
        Cell cell) {
        if (args.Length == 1) {
            bool[] flagArray = BuiltInFunctions.CollectBooleans(args, 0);
            if (flagArray.Length < 1) return FormulaError.Value;
            return !flagArray[0];
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
    }

    /// <summary>
    /// Computes a floored modulo with two arguments.
    /// </summary>
    public static object Modulo(
        object[] args,
        Cell cell) {
        if (args.Length == 2) {
            object second = BuiltInFunctions.ConvertToNumber(args[1], cell);
            object first = BuiltInFunctions.ConvertToNumber(args[0], cell);
            // The converted second argument is checked for an error before the first, so when both
            // are errors the one from args[1] is returned.
            if (second is FormulaError)
                return second;
            if (first is FormulaError)
                return first;
            // The value from args[1] is used as the dividend and the value from args[0] as the
            // divisor; only a zero divisor gives DivisionByZero.
            double dividend = Convert.ToDouble(second);
            double divisor = Convert.ToDouble(first);
            if (divisor == 0.0)
                return FormulaError.DivisionByZero;
            // Because of Math.Floor the result takes the divisor's sign: dividend -7 and divisor 3
            // give -7 - 3 * floor(-2.33) = -7 - 3 * (-3) = 2.
            return dividend - divisor * Math.Floor(dividend / divisor);
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
    }

    /// <summary>
    /// Sample variance: the mean of the collected numbers, then the sum of squared deviations
    /// divided by n - 1.
    /// </summary>
    public static object SampleVariance(
        object[] args,
        Cell cell) {
        if (args.Length >= 1) {
            double[] numbers = BuiltInFunctions.CollectNumbersIgnoringErrors(args, 0);
            double sum = 0.0;
            for (int index = 0; index < numbers.Length; ++index)
                sum += numbers[index];
            double mean = sum / numbers.Length;
            double squares = 0.0;
            for (int index = 0; index < numbers.Length; ++index) {
                double deviation = Math.Pow(numbers[index] - mean, 2.0);
                squares += deviation;
            }
            // For {2, 4} the mean is 3, the squares sum to 1 + 1 = 2 and the result is 2 / 1 = 2.
            return squares / (numbers.Length - 1);
        }
        throw new BuiltInFuncException(StringTable.Text01);
    }

    public static object PopulationVariance(
        object[] args,
        Cell cell) {
        if (args.Length >= 1) {
            double[] numbers = BuiltInFunctions.CollectNumbersIgnoringErrors(args, 0);
            double sum = 0.0;
            for (int index = 0; index < numbers.Length; ++index)
                sum += numbers[index];
            double mean = sum / numbers.Length;
            double squares = 0.0;
            for (int index = 0; index < numbers.Length; ++index) {
                double deviation = Math.Pow(numbers[index] - mean, 2.0);
                squares += deviation;
            }
            // The population form divides by n instead, so {2, 4} gives 2 / 2 = 1.
            return squares / numbers.Length;
        }
        throw new BuiltInFuncException(StringTable.Text01);
    }

    public static object RandomNumber(
        object[] args,
        Cell cell) {
        // Each call creates a new Random and returns a value in [0, 1).
        if (args.Length == 0) return new Random().NextDouble();
        throw new BuiltInFuncException(StringTable.Text02);
    }

    /// <summary>
    /// Builds a workbook date serial from three numeric arguments; the first error met during
    /// conversion is returned.
    /// </summary>
    public static object DateSerial(
        object[] args,
        Cell cell) {
        if (args.Length == 3) {
            object[] values = new object[3];
            for (int index = 0; index < values.Length; ++index) {
                values[index] = BuiltInFunctions.ConvertToNumber(args[index], cell);
                if (values[index] is FormulaError) return values[index];
            }
            // Index 0 is read as the day, index 1 as the month and index 2 as the year.
            int day = Convert.ToInt32(values[0]);
            int month = Convert.ToInt32(values[1]);
            // Values outside DateTime's valid ranges make the constructor throw instead of
            // producing an error value.
            double oaDate = new DateTime(Convert.ToInt32(values[2]), month, day).ToOADate();
            // In the 1904 system the serial counts from 1 January 1904, whose OLE date is 1462, so
            // that date becomes 0.
            if (cell.Worksheet.Workbook.Date1904) {
                oaDate -= 1462.0;
            }
            else if (oaDate < 61.0) {
                --oaDate;
            }
            return oaDate;
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 3));
    }

    /// <summary>
    /// Builds a time-of-day fraction from three numeric arguments; index 0 is seconds, 1 is minutes
    /// and 2 is hours.
    /// </summary>
    public static object TimeSerial(
        object[] args,
        Cell cell) {
        if (args.Length == 3) {
            object[] values = new object[3];
            for (int index = 0; index < values.Length; ++index) {
                values[index] = BuiltInFunctions.ConvertToNumber(args[index], cell);
                if (values[index] is FormulaError) return values[index];
            }
            int seconds = Convert.ToInt32(values[0]);
            int minutes = Convert.ToInt32(values[1]);
            int hours = Convert.ToInt32(values[2]);
            // A DateTime on the first day of year 1 is converted by ToOADate as a time only, so
            // 12:00:00 gives 0.5. Hours above 23 or minutes and seconds above 59 make the
            // constructor throw.
            return new DateTime(1, 1, 1, hours, minutes, seconds).ToOADate();
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 3));
    }

    /// <summary>
    /// Returns the day of the week for a date serial, with an optional numbering scheme in the
    /// second argument.
    /// </summary>
    public static object WeekDay(
        object[] args,
        Cell cell) {
        switch (args.Length) {
            case 1:
            case 2:
                object serial = BuiltInFunctions.ConvertToDateSerial(args[0], cell);
                if (serial is FormulaError)
                    return serial;
                // The serial is converted to an integer, dropping any time part before the date is
                // rebuilt.
                double serialNumber = Convert.ToInt32(serial);
                int returnType = 1;
                if (args.Length == 2) {
                    object typeValue = BuiltInFunctions.ConvertToNumber(args[1], cell);
                    if (typeValue is FormulaError)
                        return typeValue;
                    returnType = Convert.ToInt32(typeValue);
                }
                // Reverses the serial conversion used by DateSerial: 1904 serials get 1462 added,
                // and 1900 serials below 60 get 1 added before FromOADate.
                DateTime dateTime = cell.Worksheet.Workbook.Date1904 ? DateTime.FromOADate(serialNumber + 1462.0) : (serialNumber >= 60.0 ? DateTime.FromOADate(serialNumber) : DateTime.FromOADate(serialNumber + 1.0));
                int dayOfWeek = (int)dateTime.DayOfWeek;
                // DayOfWeek counts Sunday as 0. Type 2 numbers Monday 1 to Sunday 7, type 3 Monday
                // 0 to Sunday 6, and any other type Sunday 1 to Saturday 7.
                switch (returnType) {
                    case 2:
                        return dayOfWeek == 0 ? 7 : dayOfWeek;
                    case 3:
                        int shifted = dayOfWeek - 1;
                        return shifted == -1 ? 6 : shifted;
                    default:
                        return dayOfWeek + 1;
                }
            default:
                throw new BuiltInFuncException(args.Length < 1 ? StringTable.Text01 : StringTable.Text02);
        }
    }

    /// <summary>
    /// Returns the current local date and time as a workbook serial, with the same Date1904 and
    /// below-61 adjustments as DateSerial.
    /// </summary>
    public static object CurrentDateTime(
        object[] args,
        Cell cell) {
        if (args.Length == 0) {
            double oaDate = DateTime.Now.ToOADate();
            if (cell.Worksheet.Workbook.Date1904) {
                oaDate -= 1462.0;
            } else if (oaDate < 61.0) {
                --oaDate;
            }
            return oaDate;
        }
        throw new BuiltInFuncException(StringTable.Text02);
    }

    public static object CurrentDate(
        object[] args,
        Cell cell) {
        if (args.Length == 0) {
            // DateTime.Today is midnight, so before adjustment the serial has no fractional part.
            double oaDate = DateTime.Today.ToOADate();
            if (cell.Worksheet.Workbook.Date1904) {
                oaDate -= 1462.0;
            } else if (oaDate < 61.0) {
                --oaDate;
            }
            return oaDate;
        }
        throw new BuiltInFuncException(StringTable.Text02);
    }

    /// <summary>
    /// Returns the angle from two numeric arguments, passing args[0] as the y value and args[1] as
    /// the x value of Math.Atan2.
    /// </summary>
    public static object Atan2(
        object[] args,
        Cell cell) {
        if (args.Length == 2) {
            object first = BuiltInFunctions.ConvertToNumber(args[0], cell);
            object second = BuiltInFunctions.ConvertToNumber(args[1], cell);
            object result;
            // A non-double second argument is returned first, then a non-double first argument. An
            // x of zero gives DivisionByZero even when y is not zero. For x = 1 and y = 1 the
            // result is about 0.785.
            if (!(second is double))
                result = second;
            else if (!(first is double))
                result = first;
            else if (Convert.ToDouble(second) == 0.0)
                result = FormulaError.DivisionByZero;
            else
                result = Math.Atan2(Convert.ToDouble(first), Convert.ToDouble(second));
            return result;
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
    }

    /// <summary>
    /// Returns a type code for one argument after it is resolved through ResolveNumericOperand.
    /// </summary>
    public static object ValueType(
        object[] args,
        Cell cell) {
        if (args.Length == 1) {
            object value = BuiltInFunctions.ResolveNumericOperand(args[0]);
            // Numbers give 1, text 2, booleans 4, errors 16 and two-dimensional arrays 64; any
            // other type throws.
            return SpreadsheetConversions.IsNumeric(value) ? 1 : (value is string ? 2 : (value is bool ? 4 : (value is FormulaError ? 16 : (value is object[,] ? (object)64 : throw new BuiltInFuncException("Unknown data type of parameter for function type")))));
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
    }

    /// <summary>
    /// Joins the values collected from all arguments into one string; a result from
    /// CollectValuesFrom that is not an object array is returned unchanged.
    /// </summary>
    public static object ArrayToText(
        object[] args,
        Cell cell) {
        if (args.Length >= 1) {
            object obj = BuiltInFunctions.CollectValuesFrom(args, 0);
            if (!(obj is object[] items))
                return obj;
            StringBuilder stringBuilder = new StringBuilder();
            // Items are appended with no separator, each through its ToString form.
            for (int index = 0; index < items.Length; ++index)
                stringBuilder.Append(items[index]);
            return stringBuilder.ToString();
        }
        throw new BuiltInFuncException(StringTable.Text01);
    }

    /// <summary>
    /// Multiplies by pi / 180, so 180 gives pi; a non-double conversion result is passed back as
    /// is.
    /// </summary>
    public static object ToRadians(
        object[] args,
        Cell cell) {
        if (args.Length == 1) {
            object obj = BuiltInFunctions.ConvertToNumber(args[0], cell);
            return obj is double ? Convert.ToDouble(obj) * 3.1415926535897931 / 180.0 : obj;
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
    }

    public static object ToDegrees(
        object[] args,
        Cell cell) {
        if (args.Length == 1) {
            object obj = BuiltInFunctions.ConvertToNumber(args[0], cell);
            return obj is double ? Convert.ToDouble(obj) / 3.1415926535897931 * 180.0 : obj;
        }
        throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
    }

    /// <summary>
    /// Multiplies all numbers from CollectStrictNumbers; when it returns anything other than a
    /// double array, that value is the result.
    /// </summary>
    public static object Product(
        object[] args,
        Cell cell) {
        object obj = BuiltInFunctions.CollectStrictNumbers(args, 0);
        if (!(obj is double[] numbers))
            return obj;
        // With no numbers the result is 0, not 1.
        if (numbers.Length == 0)
            return 0;
        double product = numbers[0];
        for (int index = 1; index < numbers.Length; ++index)
            product *= numbers[index];
        return product;
    }

    /// <summary>
    /// Applies the aggregate chosen by args[0] to the remaining arguments, which are copied into
    /// rest without the selector.
    /// </summary>
    public static object Subtotal(
        object[] args,
        Cell cell) {
        if (args.Length >= 2) {
            int functionNumber = Convert.ToInt32(BuiltInFunctions.ConvertToNumber(args[0], cell));
            object[] rest = new object[args.Length - 1];
            for (int index = 1; index < args.Length; ++index)
                rest[index - 1] = args[index];
            // Codes 1 to 11 and 101 to 111 map to the same function, for example 9 and 109 both
            // sum. Any other code gives FormulaError.Value.
            switch (functionNumber) {
                case 1:
                case 101:
                    return BuiltInFunctions.Average(rest, cell);
                case 2:
                case 102:
                    return BuiltInFunctions.CountNumbers(rest, cell);
                case 3:
                case 103:
                    return BuiltInFunctions.CountValues(rest, cell);
                case 4:
                case 104:
                    return BuiltInFunctions.Maximum(rest, cell);
                case 5:
                case 105:
                    return BuiltInFunctions.Minimum(rest, cell);
                case 6:
                case 106:
                    return BuiltInFunctions.Product(rest, cell);
                case 7:
                case 107:
                    return BuiltInFunctions.StandardDeviation(rest, cell);
                case 8:
                case 108:
                    return BuiltInFunctions.StandardDeviationPopulation(rest, cell);
                case 9:
                case 109:
                    return BuiltInFunctions.Sum(rest, cell);
                case 10:
                case 110:
                    return BuiltInFunctions.SampleVariance(rest, cell);
                case 11:
                case 111:
                    return BuiltInFunctions.PopulationVariance(rest, cell);
                default:
                    return FormulaError.Value;
            }
        }
        throw new BuiltInFuncException(StringTable.Text01);
    }

    /// <summary>
    /// Vector lookup with two or three arguments, always using approximate matching.
    /// </summary>
    public static object LookupVector(
        object[] args,
        Cell cell) {
        switch (args.Length) {
            case 2:
            case 3:
                object lookupValue = BuiltInFunctions.GetScalarValue(args[0]);
                // For an array constant, row 0 holds the keys and row 1 the results at the same
                // column.
                if (args[1] is ArrayConstantToken) {
                    object[,] constant = (object[,])((ArrayConstantToken)args[1]).GetValue();
                    object[] keys = new object[constant.GetUpperBound(1) - constant.GetLowerBound(1) + 1];
                    for (int index = 0; index < keys.Length; ++index)
                        keys[index] = constant[0, index];
                    int constantPosition = BuiltInFunctions.MatchIndex(keys, lookupValue, true);
                    return constantPosition >= 0 ? constant[1, constantPosition] : FormulaError.NotAvailable;
                }
                object[,] range = BuiltInFunctions.GetRangeValues(args[1]);
                int rowCount = range.GetLength(0);
                int columnCount = range.GetLength(1);
                object[] lookupVector;
                // A range at least as tall as it is wide is read by column, otherwise by row; a
                // 3x2 range uses its first column as the lookup vector.
                if (rowCount >= columnCount) {
                    lookupVector = new object[rowCount];
                    for (int index = 0; index < rowCount; ++index)
                        lookupVector[index] = range[index, 0];
                }
                else {
                    lookupVector = new object[columnCount];
                    for (int index = 0; index < columnCount; ++index)
                        lookupVector[index] = range[0, index];
                }
                object[] resultVector;
                // With two arguments the results come from the last column, or the last row, of
                // the same range.
                if (args.Length == 2) {
                    if (rowCount >= columnCount) {
                        resultVector = new object[rowCount];
                        for (int index = 0; index < rowCount; ++index)
                            resultVector[index] = range[index, columnCount - 1];
                    } else {
                        resultVector = new object[columnCount];
                        for (int index = 0; index < columnCount; ++index)
                            resultVector[index] = range[rowCount - 1, index];
                    }
                } else {
                    // With three arguments the result vector is read from args[2], chosen by the
                    // same height-versus-width rule.
                    range = BuiltInFunctions.GetRangeValues(args[2]);
                    rowCount = range.GetLength(0);
                    columnCount = range.GetLength(1);
                    if (rowCount >= columnCount) {
                        resultVector = new object[rowCount];
                        for (int index = 0; index < rowCount; ++index)
                            resultVector[index] = range[index, 0];
                    }
                    else {
                        resultVector = new object[columnCount];
                        for (int index = 0; index < columnCount; ++index)
                            resultVector[index] = range[0, index];
                    }
                }
                // The matched index from the lookup vector selects the item at the same index in
                // the result vector.
                int position = BuiltInFunctions.MatchIndex(lookupVector, lookupValue, true);
                return position >= 0 ? resultVector[position] : FormulaError.NotAvailable;
            default:
                throw new BuiltInFuncException(args.Length < 2 ? StringTable.Text01 : StringTable.Text02);
        }
    }

    /// <summary>
    /// Searches the first row of the table and returns the value from the one-based row given by
    /// args[2] in the matched column.
    /// </summary>
    public static object HLookup(
        object[] args,
        Cell cell) {
        switch (args.Length) {
            case 3:
            case 4:
                object lookupValue = BuiltInFunctions.GetScalarValue(args[0]);
                object[,] table = BuiltInFunctions.GetRangeValues(args[1]);
                object indexValue = BuiltInFunctions.ConvertToNumber(args[2], cell);
                // A row index that does not convert to a double gives FormulaError.Name.
                if (!(indexValue is double))
                    return FormulaError.Name;
                int rowIndex = Convert.ToInt32(indexValue);
                bool approximate = true;
                // The optional fourth argument selects approximate matching, which is the default.
                if (args.Length == 4)
                    approximate = BuiltInFunctions.CollectBooleans(args, 3)[0];
                object[] firstRow = new object[table.GetUpperBound(1) - table.GetLowerBound(1) + 1];
                for (int index = 0; index < firstRow.Length; ++index)
                    firstRow[index] = table[0, index];
                int position = BuiltInFunctions.MatchIndex(firstRow, lookupValue, approximate);
                return position >= 0 ? table[rowIndex - 1, position] : FormulaError.NotAvailable;
            default:
                throw new BuiltInFuncException(args.Length < 3 ? StringTable.Text01 : StringTable.Text02);
        }
    }

    /// <summary>
    /// Searches the first column of the table and returns the value from the one-based column given
    /// by args[2] in the matched row.
    /// </summary>
    public static object VLookup(
        object[] args,
        Cell cell) {
        switch (args.Length) {
            case 3:
            case 4:
                object lookupValue = BuiltInFunctions.GetScalarValue(args[0]);
                // An empty scalar lookup value gives NotAvailable before the table is read.
                if (lookupValue == null)
                    return FormulaError.NotAvailable;
                object[,] table = BuiltInFunctions.GetRangeValues(args[1]);
                object indexValue = BuiltInFunctions.ConvertToNumber(args[2], cell);
                if (!(indexValue is double))
                    return FormulaError.Name;
                int columnIndex = Convert.ToInt32(indexValue);
                bool approximate = true;
                if (args.Length == 4)
                    approximate = BuiltInFunctions.CollectBooleans(args, 3)[0];
                object[] firstColumn = new object[table.GetUpperBound(0) - table.GetLowerBound(0) + 1];
                for (int index = 0; index < firstColumn.Length; ++index)
                    firstColumn[index] = table[index, 0];
                int position = BuiltInFunctions.MatchIndex(firstColumn, lookupValue, approximate);
                return position >= 0 ? table[position, columnIndex - 1] : FormulaError.NotAvailable;
            default:
                throw new BuiltInFuncException(args.Length < 3 ? StringTable.Text01 : StringTable.Text02);
        }
    }

    /// <summary>
    /// Returns the zero-based index of lookupValue in values, or -1 when nothing matches.
    /// </summary>
    private static int MatchIndex(
        object[] values,
        object lookupValue,
        bool approximate) {
        string lookupText = lookupValue as string;
        // An empty string is treated as null, so any string reaching the exact-match branches
        // below has at least one character and text[0] is valid.
        if (lookupText != null && lookupText == "")
            lookupValue = null;
        // Approximate matching returns an equal item at once; otherwise it keeps the largest item
        // smaller than the lookup value, in any order. For {1, 5, 3} and 4, best goes 1 then 3,
        // and the result is 2.
        if (approximate) {
            object bestMatch = null;
            for (int index = 0; index < values.Length; ++index) {
                int comparison;
                try {
                    comparison = Comparer.Default.Compare(values[index], lookupValue);
                }
                catch (ArgumentException) {
                    continue;
                }
                if (comparison == 0) {
                    return index;
                }
                if (bestMatch == null) {
                    if (comparison < 0) {
                        bestMatch = values[index];
                    }
                }
                else if (Comparer.Default.Compare(values[index], bestMatch) > 0 && comparison < 0) {
                    bestMatch = values[index];
                }
            }
            // The best value is located again with Array.IndexOf, so the first item equal to it is
            // returned.
            return bestMatch == null ? -1 : Array.IndexOf<object>(values, bestMatch);
        }
        // Exact text matching uses the same wildcard detection as SearchText and compares
        // case-insensitively, checking only string items.
        if (lookupValue is string) {
            string text = (string)lookupValue;
            bool useRegex = false;
            if (text[0] == '?' || text[0] == '*') {
                useRegex = true;
            } else {
                for (int index = 1; index < text.Length; ++index) {
                    if (text[index] == '?' || text[index] == '*') {
                        if (text[index - 1] != '~') {
                            useRegex = true;
                            break;
                        }
                    }
                }
            }
            // Without wildcards the tilde escapes are removed and items are compared after
            // ToLower.
            string pattern = BuiltInFunctions.WildcardToRegex(text, useRegex);
            int found;
            if (useRegex) {
                for (int index = 0; index < values.Length; ++index) {
                    if (values[index] is string && Regex.IsMatch(values[index] as string, pattern, RegexOptions.IgnoreCase))
                        return index;
                }
                found = -1;
            }
            else {
                string lower = pattern.ToLower();
                for (int index = 0; index < values.Length; ++index) {
                    if (values[index] is string && (values[index] as string).ToLower() == lower)
                        return index;
                }
                found = -1;
            }
            return found;
        }
        // Any value-type lookup, including a boolean, is compared as a double, so true matches an
        // item that converts to 1.
        if (lookupValue != null && lookupValue.GetType().IsValueType) {
            double number = Convert.ToDouble(lookupValue);
            for (int index = 0; index < values.Length; ++index) {
                try {
                    // Items that fail to convert are skipped; a null item converts to 0 and so
                    // matches a lookup of 0.
                    if (number == Convert.ToDouble(values[index]))
                        return index;
                }
                catch {
                }
            }
            return -1;
        }
        // Other lookup values, including null, are found by Array.IndexOf, which uses Equals.
        return Array.IndexOf<object>(values, lookupValue);
    }
}

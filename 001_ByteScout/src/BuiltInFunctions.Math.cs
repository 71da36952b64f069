/*
 * Evaluates spreadsheet built-in functions for math, rounding, text, dates and references, and
 * each one receives its evaluated arguments plus the cell whose formula is running. Each method
 * checks the argument count first and throws BuiltInFuncException with a StringTable message when
 * it is wrong. Arguments then go through shared converters such as ConvertToNumber, ConvertToText
 * and the number collectors. Any FormulaError these return is handed back as the function's result
 * rather than thrown, so an error in an argument becomes the formula's value. The slot each
 * operand is read from varies by method; for example, Power and Round take their second operand
 * from args[0].
 */
using System;
using Bytescout.Spreadsheet;

partial class BuiltInFunctions
{
	public static object Maximum(object[] args, Cell cell)
	{
		if (args.Length < 1)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		object collected = CollectNumbersUntilError(args, 0);
		if (collected is double[])
		{
			double[] values = (double[])collected;
			if (values.Length < 1)
			{
				// With no numeric values the result is a boxed int 0, not a double.
				return 0;
			}
			double max = values[0];
			for (int i = 1; i < values.Length; i++)
			{
				max = ((max < values[i]) ? values[i] : max);
			}
			return max;
		}
		return collected;
	}

	public static object RowNumber(object[] args, Cell cell)
	{
		if (args.Length > 1)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		if (args.Length == 0)
		{
			// Addresses are zero-based, so adding 1.0 gives the one-based row number as a double.
			return cell.GetAddress().Row + 1.0;
		}
		if (args[0] is RangeEntry)
		{
			return ((RangeEntry)args[0]).Row + 1.0;
		}
		if (args[0] is MultiRangeEntry)
		{
			return ((MultiRangeEntry)args[0]).Row + 1.0;
		}
		if (!(args[0] is AreaToken) && !(args[0] is AreaReferenceToken))
		{
			return FormulaError.NotAvailable;
		}
		// For a shared formula, the area is shifted by how far this cell's row is from FirstIndex
		// of the first formula token. Example: the area covers rows 4..9, the cell is on row 7 and
		// FirstIndex is 5, so the offset is 2 and the result is 4+2+1 = 7.
		long offset = 0L;
		if (cell.IsSharedFormula && (cell.FormulaFlags & 8u) != 1)
		{
			offset = cell.GetAddress().Row - ((RangeIndexToken)cell.FormulaTokens[0]).FirstIndex;
		}
		// If the shifted row falls past the area's last row, the result is #N/A instead of a row
		// number.
		if (((AreaTokenBase)args[0]).RowFirst + (double)offset <= ((AreaTokenBase)args[0]).RowLast)
		{
			return ((AreaTokenBase)args[0]).RowFirst + (double)offset + 1.0;
		}
		return FormulaError.NotAvailable;
	}

	public static object ColumnNumber(object[] args, Cell cell)
	{
		if (args.Length > 1)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		if (args.Length == 0)
		{
			return cell.GetAddress().Column + 1.0;
		}
		if (args[0] is RangeEntry)
		{
			return ((RangeEntry)args[0]).Column + 1.0;
		}
		if (args[0] is MultiRangeEntry)
		{
			return ((MultiRangeEntry)args[0]).Column + 1.0;
		}
		if (!(args[0] is AreaToken) && !(args[0] is AreaReferenceToken))
		{
			return FormulaError.NotAvailable;
		}
		long offset = 0L;
		if (cell.IsSharedFormula && (cell.FormulaFlags & 8u) != 1)
		{
			// Unlike RowNumber, which uses FirstIndex, the column offset is measured from
			// LastIndex of the first formula token.
			offset = cell.GetAddress().Column - ((RangeIndexToken)cell.FormulaTokens[0]).LastIndex;
		}
		if (((AreaTokenBase)args[0]).ColumnFirst + (double)offset <= ((AreaTokenBase)args[0]).ColumnLast)
		{
			return ((AreaTokenBase)args[0]).ColumnFirst + (double)offset + 1.0;
		}
		return FormulaError.NotAvailable;
	}

	public static object NotAvailable(object[] args, Cell cell)
	{
		if (args.Length != 0)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		return FormulaError.NotAvailable;
	}

	public static object NetPresentValue(object[] args, Cell cell)
	{
		if (args.Length < 2)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		double sum = 0.0;
		// Values are collected from args[1] onward, and errors among them are skipped. The rate is
		// checked afterwards, so a bad rate still returns its error.
		double[] values = CollectNumbersIgnoringErrors(args, 1);
		object rate = ConvertToNumber(args[0], cell);
		if (!(rate is double))
		{
			return rate;
		}
		double rateValue = Convert.ToDouble(rate);
		for (int i = 0; i < values.Length; i++)
		{
			// Value i is discounted by i+1 periods. Example: rate 0.1 with values 100 and 110
			// gives 100/1.1 + 110/1.21 ≈ 181.82.
			sum += values[i] / Math.Pow(1.0 + rateValue, i + 1);
		}
		return sum;
	}

	public static object StandardDeviation(object[] args, Cell cell)
	{
		if (args.Length < 1)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		double[] values = CollectNumbersIgnoringErrors(args, 0);
		double mean = 0.0;
		for (int i = 0; i < values.Length; i++)
		{
			mean += values[i];
		}
		mean /= values.Length;
		double sumOfSquares = 0.0;
		for (int j = 0; j < values.Length; j++)
		{
			sumOfSquares += Math.Pow(values[j] - mean, 2.0);
		}
		// Sample deviation with divisor n−1. Example: values 2, 4, 6 have mean 4 and squared
		// deviations summing to 8, so the result is √(8/2) = 2. A single value makes the divisor
		// zero and yields NaN.
		return Math.Sqrt(sumOfSquares / (values.Length - 1.0));
	}

	public static object StandardDeviationPopulation(object[] args, Cell cell)
	{
		if (args.Length < 1)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		double[] values = CollectNumbersIgnoringErrors(args, 0);
		double mean = 0.0;
		for (int i = 0; i < values.Length; i++)
		{
			mean += values[i];
		}
		mean /= values.Length;
		double sumOfSquares = 0.0;
		for (int j = 0; j < values.Length; j++)
		{
			sumOfSquares += Math.Pow(values[j] - mean, 2.0);
		}
		// Population deviation divides by n. The same 2, 4, 6 give √(8/3) ≈ 1.633.
		return Math.Sqrt(sumOfSquares / values.Length);
	}

	public static object Sine(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			// Math.Sin takes radians, as do the cosine, tangent and arctangent methods below.
			return Math.Sin(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Cosine(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			return Math.Cos(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Tangent(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			return Math.Tan(Convert.ToDouble(value));
		}
		return value;
	}

	public static object ArcTangent(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			return Math.Atan(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Pi(object[] args, Cell cell)
	{
		if (args.Length != 0)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		return 3.141592653589793;
	}

	public static object SquareRoot(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			// A negative input gives NaN from Math.Sqrt rather than a FormulaError.
			return Math.Sqrt(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Exponential(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			return Math.Exp(Convert.ToDouble(value));
		}
		return value;
	}

	public static object NaturalLogarithm(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			// Math.Log returns -Infinity for zero and NaN for negatives, and the result is passed
			// through as is.
			return Math.Log(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Logarithm10(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			return Math.Log10(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Power(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		// The exponent is read from args[0] and the base from args[1]. If both are errors, the
		// base's error wins because it is checked first.
		object exponent = ConvertToNumber(args[0], cell);
		object baseValue = ConvertToNumber(args[1], cell);
		if (!(baseValue is double))
		{
			return baseValue;
		}
		if (!(exponent is double))
		{
			return exponent;
		}
		return Math.Pow(Convert.ToDouble(baseValue), Convert.ToDouble(exponent));
	}

	public static object AbsoluteValue(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			return Math.Abs(Convert.ToDouble(value));
		}
		return value;
	}

	public static object IntegerPart(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			// Floor rounds toward negative infinity, so -2.5 becomes -3, not -2.
			return Math.Floor(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Sign(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			// Math.Sign returns an int, so the result is boxed as int. It throws
			// ArithmeticException for NaN.
			return Math.Sign(Convert.ToDouble(value));
		}
		return value;
	}

	public static object Round(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		// Digits come from args[0] and the number from args[1]. Convert.ToInt32 rounds the digit
		// count half to even.
		object digitsValue = ConvertToNumber(args[0], cell);
		object value = ConvertToNumber(args[1], cell);
		if (value is double && digitsValue is double)
		{
			int digits = Convert.ToInt32(digitsValue);
			if (digits == 0)
			{
				// Math.Round without a mode rounds halves to even, so 2.5 gives 2.
				return Math.Round(Convert.ToDouble(value));
			}
			if (digits < 0)
			{
				// Negative digits round to tens, hundreds and so on. Example: 1234 with digits -2
				// gives round(12.34) = 12, then ×100 = 1200.
				return Math.Round(Convert.ToDouble(value) / Math.Pow(10.0, -digits)) * Math.Pow(10.0, -digits);
			}
			// Math.Round(double, int) throws ArgumentOutOfRangeException when digits is above 15.
			return Math.Round(Convert.ToDouble(value), digits);
		}
		return value;
	}

	public static object RoundDown(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		object digitsValue = ConvertToNumber(args[0], cell);
		object value = ConvertToNumber(args[1], cell);
		if (!(value is double))
		{
			return value;
		}
		if (!(digitsValue is double))
		{
			return digitsValue;
		}
		int digits = Convert.ToInt32(digitsValue);
		if (digits == 0)
		{
			return Math.Truncate(Convert.ToDouble(value));
		}
		// The value is scaled so the kept digits become the integer part, then truncated toward
		// zero and scaled back. Example: 3.789 with digits 2 gives 378.9, floored to 378, so 3.78.
		// -3.789 takes the ceiling branch and gives -3.78.
		double scaled = Convert.ToDouble(value) * Math.Pow(10.0, digits);
		if (scaled > 0.0)
		{
			return Math.Floor(scaled) * Math.Pow(10.0, -digits);
		}
		return Math.Ceiling(scaled) * Math.Pow(10.0, -digits);
	}

	public static object RoundUp(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		object digitsValue = ConvertToNumber(args[0], cell);
		object value = ConvertToNumber(args[1], cell);
		if (!(value is double))
		{
			return value;
		}
		if (!(digitsValue is double))
		{
			return digitsValue;
		}
		int digits = Convert.ToInt32(digitsValue);
		if (digits == 0)
		{
			double whole = Convert.ToDouble(value);
			// Rounds away from zero: 2.1 becomes 3 and -2.1 becomes -3.
			return (whole > 0.0) ? Math.Ceiling(whole) : Math.Floor(whole);
		}
		// Mirror of RoundDown: positive values take the ceiling and others the floor. Example:
		// 3.781 with digits 1 gives 37.81, raised to 38, so 3.8.
		double scaled = Convert.ToDouble(value) * Math.Pow(10.0, digits);
		if (scaled > 0.0)
		{
			return Math.Ceiling(scaled) * Math.Pow(10.0, -digits);
		}
		return Math.Floor(scaled) * Math.Pow(10.0, -digits);
	}

	public static object CeilingToSignificance(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		// Significance comes from args[0] and the number from args[1].
		object significanceValue = ConvertToNumber(args[0], cell);
		object value = ConvertToNumber(args[1], cell);
		if (!(value is double))
		{
			return value;
		}
		if (!(significanceValue is double))
		{
			return significanceValue;
		}
		double significance = Convert.ToDouble(significanceValue);
		if (significance == 0.0)
		{
			// A zero significance returns a boxed int 0, whereas FloorToSignificance returns
			// #DIV/0! in this case.
			return 0;
		}
		double number = Convert.ToDouble(value);
		if (number * significance < 0.0)
		{
			// The number and significance must share a sign; a negative product gives #NUM!.
			return FormulaError.Number;
		}
		// Example: 7.3 with significance 2 gives ceiling(3.65) = 4, so 8.
		return Math.Ceiling(number / significance) * significance;
	}

	public static object FloorToSignificance(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		object significanceValue = ConvertToNumber(args[0], cell);
		object value = ConvertToNumber(args[1], cell);
		if (!(value is double))
		{
			return value;
		}
		if (!(significanceValue is double))
		{
			return significanceValue;
		}
		double significance = Convert.ToDouble(significanceValue);
		if (significance == 0.0)
		{
			return FormulaError.DivisionByZero;
		}
		double number = Convert.ToDouble(value);
		if (number * significance < 0.0)
		{
			return FormulaError.Number;
		}
		// Example: 7.3 with significance 2 gives floor(3.65) = 3, so 6.
		return Math.Floor(number / significance) * significance;
	}

	public static object MidText(object[] args, Cell cell)
	{
		if (args.Length != 3)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 3));
		}
		// Length comes from args[0], the one-based start from args[1] and the text from args[2].
		object lengthValue = ConvertToNumber(args[0], cell);
		object startValue = ConvertToNumber(args[1], cell);
		object textValue = ConvertToText(args[2]);
		if (textValue is FormulaError)
		{
			return textValue;
		}
		// Both numbers must be whole; a fractional start or length gives #VALUE!.
		if (lengthValue is FormulaError || startValue is FormulaError || !MathUtil.IsInteger((double)lengthValue) || !MathUtil.IsInteger((double)startValue))
		{
			return FormulaError.Value;
		}
		if (textValue is string)
		{
			string text = Convert.ToString(textValue);
			// Converts the one-based start to a zero-based index. Example: "spreadsheet" with
			// start 3 and length 4 gives index 2, and the substring is "read".
			int start = Convert.ToInt32(startValue) - 1;
			int length = Convert.ToInt32(lengthValue);
			if (start < 0 || length < 0)
			{
				return FormulaError.Value;
			}
			// A start exactly one past the last character passes this test, and its length is
			// clamped to zero below, which also yields "".
			if (start > text.Length)
			{
				return "";
			}
			// A length running past the end is cut to the remaining characters.
			if (start + length > text.Length)
			{
				length = text.Length - start;
			}
			return text.Substring(start, length);
		}
		return "";
	}

	public static object TextLength(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		// Text conversion is preferred. Only when it fails does the numeric operand's string form
		// count, and that form depends on the current culture.
		object text = ConvertToText(args[0]);
		object operand = ResolveNumericOperand(args[0]);
		if (!(text is FormulaError))
		{
			return Convert.ToString(text).Length;
		}
		if (!(operand is FormulaError))
		{
			return Convert.ToString(operand).Length;
		}
		return text;
	}

	public static object NumberValue(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object text = ConvertToText(args[0]);
		object operand = ResolveNumericOperand(args[0]);
		// An operand that is already numeric is returned as is, without any parsing.
		if (operand is double)
		{
			return Convert.ToDouble(operand);
		}
		if (text is string)
		{
			try
			{
				Convert.ToDouble(text, cell.Worksheet.Workbook.Locale);
			}
			catch
			{
				// Text that is not a number is tried as a date. A serial below 1 is returned
				// unchanged, a 1904-system workbook adds 1462, and a serial below 60 is raised by
				// one.
				object dateSerial = ConvertToDateSerial(args[0], cell);
				if (dateSerial is FormulaError)
				{
					return (FormulaError)dateSerial;
				}
				double serial = Convert.ToDouble(dateSerial);
				if (serial < 1.0)
				{
					return serial;
				}
				if (cell.Worksheet.Workbook.Date1904)
				{
					return serial + 1462.0;
				}
				if (serial < 60.0)
				{
					return serial + 1.0;
				}
				return serial;
			}
			return Convert.ToDouble(text, cell.Worksheet.Workbook.Locale);
		}
		return FormulaError.Value;
	}

	public static object DateValue(object[] args, Cell cell)
	{
		if (args.Length != 2)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 2));
		}
		// The format text comes from args[0] and the value from args[1].
		object text = ConvertToText(args[0]);
		object operand = ResolveNumericOperand(args[1]);
		double number;
		if (!(operand is double))
		{
			if (!(text is string))
			{
				return FormulaError.Value;
			}
			try
			{
				// This parse passes no format provider, so it uses the current culture, unlike
				// NumberValue, which uses the workbook locale.
				number = Convert.ToDouble(ConvertToText(args[1]));
			}
			catch
			{
				// Uses the same serial adjustments as NumberValue: below 1 is kept, a 1904
				// workbook adds 1462, and below 60 adds 1.
				object dateSerial = ConvertToDateSerial(args[1], cell);
				if (dateSerial is FormulaError)
				{
					return (FormulaError)dateSerial;
				}
				double serial = Convert.ToDouble(dateSerial);
				if (serial < 1.0)
				{
					number = serial;
				}
				else if (cell.Worksheet.Workbook.Date1904)
				{
					number = serial + 1462.0;
				}
				else if (serial < 60.0)
				{
					number = serial + 1.0;
				}
				else
				{
					number = serial;
				}
			}
		}
		else
		{
			number = Convert.ToDouble(operand);
		}
		if (!(text is string))
		{
			return text;
		}
		// The number is rendered with the format string taken from args[0], and the result is
		// text.
		return TextFormatter.FormatValueWith(number, (string)text, cell.Worksheet.Workbook.Date1904);
	}

	public static object Offset(object[] args, Cell cell)
	{
		if (args.Length < 3)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		if (args.Length > 5)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		object reference = args[0];
		// The row and column offsets come from args[1] and args[2]. The (int) cast truncates
		// toward zero, so 1.9 moves by 1.
		if (!TryConvertToDouble(args[1], out var result))
		{
			return FormulaError.Value;
		}
		int rowOffset = (int)result;
		if (!TryConvertToDouble(args[2], out result))
		{
			return FormulaError.Value;
		}
		int columnOffset = (int)result;
		// A height or width of zero means the argument was not given, and the reference keeps its
		// own size in that dimension.
		uint height = 0u;
		uint width = 0u;
		if (args.Length > 3)
		{
			if (!TryConvertToDouble(args[3], out result) || result < 1.0)
			{
				return FormulaError.Value;
			}
			height = (uint)result;
		}
		if (args.Length > 4)
		{
			if (!TryConvertToDouble(args[4], out result) || result < 1.0)
			{
				return FormulaError.Value;
			}
			width = (uint)result;
		}
		// A single cell with no size larger than 1 is shifted in place, and the same token object
		// is returned. The column is updated before the row is checked, so a row that goes
		// negative returns #REF! after the column has already changed.
		if (reference is CellTokenBase && height <= 1 && width <= 1)
		{
			CellTokenBase cellToken;
			if (reference is RangeEntry)
			{
				cellToken = reference as RangeEntry;
			}
			else
			{
				cellToken = reference as MultiRangeEntry;
			}
			if (cellToken.Column + columnOffset < 0L)
			{
				return FormulaError.Reference;
			}
			cellToken.Column = (uint)(cellToken.Column + columnOffset);
			if (cellToken.Row + rowOffset < 0L)
			{
				return FormulaError.Reference;
			}
			cellToken.Row = (uint)(cellToken.Row + rowOffset);
			return cellToken;
		}
		if (reference is RangeEntry || reference is AreaToken || reference is MultiRangeEntry || reference is AreaReferenceToken)
		{
			// A single-cell reference is widened into a new one-cell area token. An AreaToken or
			// AreaReferenceToken argument is reused and modified directly.
			AreaTokenBase area = ((!(reference is RangeEntry) && !(reference is AreaToken)) ? new AreaReferenceToken() : new AreaToken());
			if (reference is CellTokenBase)
			{
				area.ColumnFirst = (reference as CellTokenBase).Column;
				area.ColumnLast = area.ColumnFirst;
				area.RowFirst = (reference as CellTokenBase).Row;
				area.RowLast = area.RowFirst;
				if (reference is MultiRangeEntry)
				{
					(area as AreaReferenceToken).Parts = (reference as MultiRangeEntry).Cells;
				}
			}
			else if (reference is AreaToken)
			{
				area = reference as AreaToken;
			}
			if (reference is AreaReferenceToken)
			{
				area = reference as AreaReferenceToken;
			}
			// Each new start must stay at or above zero, otherwise the result is #REF!. Example:
			// rows 2..4 with row offset 3 and no height become rows 5..7.
			if (area.RowFirst + rowOffset < 0L)
			{
				return FormulaError.Reference;
			}
			area.RowFirst = (uint)(area.RowFirst + rowOffset);
			if (height == 0)
			{
				area.RowLast = (uint)(area.RowLast + rowOffset);
			}
			else
			{
				// When a height is given, RowLast is set to RowFirst + height - 1. Example: RowFirst 2
				// with height 3 gives 2..4.
				area.RowLast = area.RowFirst + height - 1;
			}
			if (area.ColumnFirst + columnOffset < 0L)
			{
				return FormulaError.Reference;
			}
			area.ColumnFirst = (uint)(area.ColumnFirst + columnOffset);
			if (width == 0)
			{
				area.ColumnLast = (uint)(area.ColumnLast + columnOffset);
			}
			else
			{
				// Example: ColumnFirst 1 with width 2 gives columns 1..2.
				area.ColumnLast = area.ColumnFirst + width - 1;
			}
			return area;
		}
		return FormulaError.Reference;
	}

	public static object FindText(object[] args, Cell cell)
	{
		if (args.Length < 2)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		if (args.Length > 3)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		object startValue = null;
		object withinText;
		object findText;
		if (args.Length == 2)
		{
			// The text to search in comes from args[0] and the text to find from args[1]. The
			// optional start position comes from args[2].
			withinText = ConvertToText(args[0]);
			findText = ConvertToText(args[1]);
		}
		else
		{
			withinText = ConvertToText(args[0]);
			findText = ConvertToText(args[1]);
			startValue = ConvertToNumber(args[2], cell);
		}
		// An error in the text to find takes precedence over an error in the text to search.
		if (!(findText is string))
		{
			return findText;
		}
		if (!(withinText is string))
		{
			return withinText;
		}
		int start = 0;
		if (args.Length != 3)
		{
			return SearchText(findText as string, withinText as string, start);
		}
		if (!(startValue is double))
		{
			return startValue;
		}
		start = (int)Convert.ToDouble(startValue);
		if (start < 1)
		{
			return FormulaError.Value;
		}
		start--;
		return SearchText(findText as string, withinText as string, start);
	}
}

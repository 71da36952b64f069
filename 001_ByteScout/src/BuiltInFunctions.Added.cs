using System;

/// <summary>
/// The built-in functions that the function table (BuiltInFunctions.FunctionTable) and the other pieces call
/// but no piece of the first commit holds: SUM, the date and time parts, ASIN, ACOS, CHOOSE,
/// COUNTBLANK and the conversion of a range operand to its values. Fixed-argument functions get
/// their arguments popped without reversing (last argument first), variable-argument functions in
/// formula order; each here takes one argument or is variable, so the order only matters for
/// CHOOSE.
/// </summary>
internal partial class BuiltInFunctions
{
	/// <summary>
	/// The values of a range operand, row by row: an area of one sheet, the first sheet of a 3-D
	/// area, a single cell (one value), a cell on several sheets (one value per sheet) or an array
	/// constant. Any other operand gives its scalar value.
	/// </summary>
	internal static object[,] GetRangeValues(object operand)
	{
		if (operand is ArrayConstantToken)
		{
			return (object[,])((ArrayConstantToken)operand).GetValue();
		}
		if (operand is AreaToken)
		{
			AreaToken area = (AreaToken)operand;
			object[,] values = new object[area.RowLast - area.RowFirst + 1, area.ColumnLast - area.ColumnFirst + 1];
			for (int row = (int)area.RowFirst; row <= area.RowLast; row++)
			{
				for (int column = (int)area.ColumnFirst; column <= area.ColumnLast; column++)
				{
					values[row - area.RowFirst, column - area.ColumnFirst] = area.SourceSheet[row, column].Value;
				}
			}
			return values;
		}
		if (operand is AreaReferenceToken)
		{
			AreaReferenceToken reference = (AreaReferenceToken)operand;
			object[,] values = new object[reference.RowLast - reference.RowFirst + 1, reference.ColumnLast - reference.ColumnFirst + 1];
			for (int row = (int)reference.RowFirst; row <= reference.RowLast; row++)
			{
				for (int column = (int)reference.ColumnFirst; column <= reference.ColumnLast; column++)
				{
					values[row - reference.RowFirst, column - reference.ColumnFirst] = reference.Parts[0][row, column].Value;
				}
			}
			return values;
		}
		if (operand is RangeEntry)
		{
			RangeEntry entry = (RangeEntry)operand;
			object[,] values = new object[1, 1];
			values[0, 0] = entry.Table[(int)entry.Row, (int)entry.Column].Value;
			return values;
		}
		if (operand is MultiRangeEntry)
		{
			MultiRangeEntry entry = (MultiRangeEntry)operand;
			object[,] values = new object[1, entry.Cells.Length];
			for (int part = 0; part < entry.Cells.Length; part++)
			{
				values[0, part] = entry.Cells[part][(int)entry.Row, (int)entry.Column].Value;
			}
			return values;
		}
		object[,] scalar = new object[1, 1];
		scalar[0, 0] = GetScalarValue(operand);
		return scalar;
	}

	/// <summary>
	/// The sum of the numbers among the arguments; text and empty cells are skipped and the first
	/// error is the result.
	/// </summary>
	public static object Sum(object[] args, Cell cell)
	{
		if (args.Length < 1)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		object collected = CollectNumbersFrom(args, 0);
		if (collected is FormulaError)
		{
			return collected;
		}
		double[] numbers = (double[])collected;
		double sum = 0;
		for (int i = 0; i < numbers.Length; i++)
		{
			sum += numbers[i];
		}
		return sum;
	}

	/// <summary>
	/// The date and time of a serial number, taking the 1904 date system and the 1900 system's
	/// missing leap day (serials below 60) into account as WeekDay does.
	/// </summary>
	private static DateTime SerialToDateTime(double serial, Cell cell)
	{
		if (cell.Worksheet.Workbook.Date1904)
		{
			return DateTime.FromOADate(serial + 1462.0);
		}
		return serial >= 60.0 ? DateTime.FromOADate(serial) : DateTime.FromOADate(serial + 1.0);
	}

	/// <summary>
	/// The date serial of the one argument, or the error that converting it gives.
	/// </summary>
	private static object DatePart(object[] args, Cell cell, out DateTime date)
	{
		date = DateTime.MinValue;
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object serial = ConvertToDateSerial(args[0], cell);
		if (serial is FormulaError)
		{
			return serial;
		}
		double number = Convert.ToDouble(serial);
		if (number < 0)
		{
			return FormulaError.Number;
		}
		date = SerialToDateTime(number, cell);
		return null;
	}

	public static object Day(object[] args, Cell cell)
	{
		DateTime date;
		object error = DatePart(args, cell, out date);
		return error ?? (double)date.Day;
	}

	public static object Month(object[] args, Cell cell)
	{
		DateTime date;
		object error = DatePart(args, cell, out date);
		return error ?? (double)date.Month;
	}

	public static object Year(object[] args, Cell cell)
	{
		DateTime date;
		object error = DatePart(args, cell, out date);
		return error ?? (double)date.Year;
	}

	public static object Hour(object[] args, Cell cell)
	{
		DateTime date;
		object error = DatePart(args, cell, out date);
		return error ?? (double)date.Hour;
	}

	public static object Minute(object[] args, Cell cell)
	{
		DateTime date;
		object error = DatePart(args, cell, out date);
		return error ?? (double)date.Minute;
	}

	public static object Second(object[] args, Cell cell)
	{
		DateTime date;
		object error = DatePart(args, cell, out date);
		return error ?? (double)date.Second;
	}

	/// <summary>
	/// Arcsine in radians; a value outside -1..1 gives #NUM!.
	/// </summary>
	public static object ArcSine(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			double number = Convert.ToDouble(value);
			if (number < -1.0 || number > 1.0)
			{
				return FormulaError.Number;
			}
			return Math.Asin(number);
		}
		return value;
	}

	/// <summary>
	/// Arccosine in radians; a value outside -1..1 gives #NUM!.
	/// </summary>
	public static object ArcCosine(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object value = ConvertToNumber(args[0], cell);
		if (value is double)
		{
			double number = Convert.ToDouble(value);
			if (number < -1.0 || number > 1.0)
			{
				return FormulaError.Number;
			}
			return Math.Acos(number);
		}
		return value;
	}

	/// <summary>
	/// CHOOSE(index, value1, ...): the value at the truncated index (1 is the first value); an index
	/// outside the values gives #VALUE!. The chosen value is unwrapped like EvaluateIf's branches.
	/// </summary>
	public static object Choose(object[] args, Cell cell)
	{
		if (args.Length < 2)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		object indexValue = ConvertToNumber(args[0], cell);
		if (!(indexValue is double))
		{
			return indexValue;
		}
		int index = (int)Math.Truncate(Convert.ToDouble(indexValue));
		if (index < 1 || index > args.Length - 1)
		{
			return FormulaError.Value;
		}
		object chosen = args[index];
		if (chosen == null || chosen is EmptyRecord3)
		{
			return 0;
		}
		if (!(chosen is BaseRecord))
		{
			return chosen;
		}
		return ((BaseRecord)chosen).GetValue();
	}

	/// <summary>
	/// The number of empty cells in the range; a cell holding an empty text counts as empty.
	/// </summary>
	public static object CountBlank(object[] args, Cell cell)
	{
		if (args.Length != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		object[,] values = GetRangeValues(args[0]);
		int count = 0;
		for (int row = 0; row < values.GetLength(0); row++)
		{
			for (int column = 0; column < values.GetLength(1); column++)
			{
				object value = values[row, column];
				if (value == null || (value is string && ((string)value).Length == 0))
				{
					count++;
				}
			}
		}
		return (double)count;
	}
}

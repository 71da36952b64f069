/*
 * Turns formula-function arguments into plain values, and evaluates a few functions (count, IF,
 * error tests, average and minimum) on top of those conversions. Each argument may be a
 * single-cell reference (RangeEntry), the same cell across several sheets (MultiRangeEntry), a
 * rectangular area (AreaToken or AreaReferenceToken), an array constant, a wrapped record or a raw
 * value, and each collector walks these kinds in that order. The collectors differ mainly in what
 * they do with blanks, text and errors. Some skip them, some add 0, some return the first error,
 * and some fail with FormulaError.Value. The public functions pick whichever collector gives the
 * behaviour they need.
 */
using System;
using System.Collections;
using Bytescout.Spreadsheet;

internal partial class BuiltInFunctions
{
	/// <summary>
	/// Flattens one argument into a double[] of its cells, or returns the first error code found.
	/// Unlike the CollectNumbersFrom family, a blank cell (null Value) adds 0 here, so a three-cell
	/// area with one blank yields three numbers. A cell that is neither numeric nor an error adds
	/// nothing. An argument of any other kind gives an empty array.
	/// </summary>
	private static object CollectNumbers(object a)
	{
		double b = double.NaN;
		FormulaError ra2;
		DoubleBuffer numArr = new DoubleBuffer();
		if (a is RangeEntry)
		{
			RangeEntry ref2 = (RangeEntry)a;
			// The Value is read first so that a null (blank) cell can be told apart from a cell
			// whose content simply fails the numeric test.
			object v = ref2.Table[(int)ref2.Row, (int)ref2.Column].Value;
			if (v != null)
			{
				if (TryGetDouble(ref2.Table[(int)ref2.Row, (int)ref2.Column], out b))
					numArr.Add(b);
				else
				{
					if (TryGetErrorCode(ref2.Table[(int)ref2.Row, (int)ref2.Column], out ra2))
						return ra2;
				}
			}
			else
				numArr.Add(0);
		}
		else if (a is MultiRangeEntry)
		{
			MultiRangeEntry ar = (MultiRangeEntry)a;
			// One cell per sheet, all at the same Row and Column, so the result holds at most
			// Cells.Length numbers.
			for (int i = 0; i < ar.Cells.Length; i++)
			{
				if (ar.Cells[i][(int)ar.Row, (int)ar.Column].Value != null)
				{
					if (TryGetDouble(ar.Cells[i][(int)ar.Row, (int)ar.Column], out b))
						numArr.Add(b);
					else if (TryGetErrorCode(ar.Cells[i][(int)ar.Row, (int)ar.Column], out ra2))
					{
						return ra2;
					}
				}
				else
					numArr.Add(0);
			}
		}
		else if (a is AreaToken)
		{
			AreaToken ra = (AreaToken)a;
			// Row and column bounds are inclusive. For example, rows 2..4 by columns 1..2 visits
			// six cells.
			for (int i = (int)ra.RowFirst; i <= ra.RowLast; i++)
			{
				for (int j = (int)ra.ColumnFirst; j <= ra.ColumnLast; j++)
				{
					if (ra.SourceSheet[i, j].Value != null)
					{
						// Area cells are tested with TryGetDoubleFromCell, not TryGetDouble as in
						// the single-cell branches.
						if (TryGetDoubleFromCell(ra.SourceSheet[i, j], out b))
							numArr.Add(b);
						else if (TryGetErrorCode(ra.SourceSheet[i, j], out ra2))
						{
							return ra2;
						}
					}
					else
						numArr.Add(0);
				}
			}
		}
		else if (a is AreaReferenceToken)
		{
			AreaReferenceToken ar2 = (AreaReferenceToken)a;
			for (int i = (int)ar2.RowFirst; i <= ar2.RowLast; i++)
			{
				for (int j = (int)ar2.ColumnFirst; j <= ar2.ColumnLast; j++)
				{
					// Only the first sheet of the reference is read; any further Parts are ignored
					// in this method.
					if (ar2.Parts[0][i, j].Value != null)
					{
						if (TryGetDoubleFromCell(ar2.Parts[0][i, j], out b))
							numArr.Add(b);
						else if (TryGetErrorCode(ar2.Parts[0][i, j], out ra2))
						{
							return ra2;
						}
					}
					else
						numArr.Add(0);
				}
			}
		}
		return numArr.ToArray();
	}

	/// <summary>
	/// Returns the raw cell values of one argument as object[], with null standing for each blank
	/// cell, or an error when the argument is not a single row or column. An argument of any other
	/// kind yields an empty array.
	/// </summary>
	private static object CollectValues(object a)
	{
		System.Collections.ArrayList NewOutPutArray = new System.Collections.ArrayList();
		if (a is RangeEntry)
		{
			RangeEntry ref2 = (RangeEntry)a;
			if (ref2.Table[(int)ref2.Row, (int)ref2.Column].Value != null)
			{
				NewOutPutArray.Add(ref2.Table[(int)ref2.Row, (int)ref2.Column].Value);
			}
			else
				NewOutPutArray.Add(null);
		}
		else if (a is MultiRangeEntry)
		{
			MultiRangeEntry ar = (MultiRangeEntry)a;
			// A reference that spans more than one sheet gives FormulaError.Value rather than a
			// value list.
			if (ar.Cells.Length > 1)
			{
				return FormulaError.Value;
			}
			if (ar.Cells[0][(int)ar.Row, (int)ar.Column].Value != null)
			{
				NewOutPutArray.Add(ar.Cells[0][(int)ar.Row, (int)ar.Column].Value);
			}
			else
				NewOutPutArray.Add(null);
		}
		else if (a is AreaToken)
		{
			AreaToken ra = (AreaToken)a;
			// This fails only when the area has both more than one row and more than one column.
			// Rows 3..3 by columns 1..4 passes and gives four values, while rows 1..2 by columns
			// 1..2 returns NotAvailable.
			if ((ra.RowLast - ra.RowFirst) > 0 && (ra.ColumnLast - ra.ColumnFirst) > 0)
			{
				return FormulaError.NotAvailable;
			}
			for (int i = (int)ra.RowFirst; i <= ra.RowLast; i++)
			{
				for (int j = (int)ra.ColumnFirst; j <= ra.ColumnLast; j++)
				{
					if (ra.SourceSheet[i, j].Value != null)
					{
						NewOutPutArray.Add(ra.SourceSheet[i, j].Value);
					}
					else
						NewOutPutArray.Add(null);
				}
			}
		}
		else if (a is AreaReferenceToken)
		{
			AreaReferenceToken ra2 = (AreaReferenceToken)a;
			// The sheet-count check comes before the shape check, so a multi-sheet 2-D reference
			// reports Value, not NotAvailable.
			if (ra2.Parts.Length > 1)
			{
				return FormulaError.Value;
			}
			if ((ra2.RowLast - ra2.RowFirst) > 0 && (ra2.ColumnLast - ra2.ColumnFirst) > 0)
			{
				return FormulaError.NotAvailable;
			}
			for (int i = (int)ra2.RowFirst; i <= ra2.RowLast; i++)
			{
				for (int j = (int)ra2.ColumnFirst; j <= ra2.ColumnLast; j++)
				{
					if (ra2.Parts[0][i, j].Value != null)
					{
						NewOutPutArray.Add(ra2.Parts[0][i, j].Value);
					}
					else
						NewOutPutArray.Add(null);
				}
			}
		}
		else if (a is ArrayConstantToken)
		{
			ArrayConstantToken ra = (ArrayConstantToken)a;
			object[,] obArr = (object[,])ra.GetValue();
			if (obArr.GetLength(0) > 1 && obArr.GetLength(1) > 1)
			{
				return FormulaError.NotAvailable;
			}
			// The constant is flattened row by row. A 1x3 or a 3x1 array both give three entries
			// in their original order.
			for (int i = 0; i < obArr.GetLength(0); i++)
			{
				for (int j = 0; j < obArr.GetLength(1); j++)
				{
					NewOutPutArray.Add(obArr[i, j]);
				}
			}
		}
		return NewOutPutArray.ToArray();
	}

	/// <summary>
	/// Builds one value per argument from index start onward, without expanding anything. Single
	/// cells give their Value (null stays null). Array constants give only their top-left element,
	/// and text records give their value. Any other object is converted with Convert.ToString. An
	/// area argument, or a single value that is an error, ends the call.
	/// </summary>
	private static object CollectValuesFrom(object[] a, int start)
	{
		System.Collections.ArrayList NewOutPutArray = new System.Collections.ArrayList();
		for (int i = start; i < a.Length; i++)
		{
			if (a[i] is RangeEntry)
			{
				RangeEntry ref2 = (RangeEntry)a[i];
				Cell refer = ref2.Table[(int)ref2.Row, (int)ref2.Column];
				// A cell holding an error is reported as FormulaError.Value, not as its own error
				// code. By contrast, a FormulaError passed directly as an argument is returned
				// unchanged.
				if (refer.Value is FormulaError)
				{
					return FormulaError.Value;
				}
				NewOutPutArray.Add(refer.Value);
			}
			else if (a[i] is MultiRangeEntry)
			{
				MultiRangeEntry ar = (MultiRangeEntry)a[i];
				Cell refer = ar.Cells[0][(int)ar.Row, (int)ar.Column];
				if (refer.Value is FormulaError)
				{
					return FormulaError.Value;
				}
				NewOutPutArray.Add(refer.Value);
			}
			else if (a[i] is AreaToken || a[i] is AreaReferenceToken)
			{
				// Multi-cell areas cannot be reduced to one value here, so they are rejected
				// outright.
				return FormulaError.Value;
			}
			else if (a[i] is ArrayConstantToken)
			{
				ArrayConstantToken ar = (ArrayConstantToken)a[i];
				object[,] obj = (object[,])ar.GetValue();
				if (obj[0, 0] is FormulaError)
				{
					return FormulaError.Value;
				}
				NewOutPutArray.Add(obj[0, 0]);
			}
			else if (a[i] is TextRecord4)
			{
				NewOutPutArray.Add(((TextRecord4)a[i]).GetValue());
			}
			else if (a[i] is FormulaError)
			{
				return a[i];
			}
			else
			{
				NewOutPutArray.Add(System.Convert.ToString(a[i]));
			}
		}
		return NewOutPutArray.ToArray();
	}

	/// <summary>
	/// Gathers numbers from every argument from index start onward. Inside references and array
	/// constants, entries that are not numeric are skipped silently. A value given directly must
	/// convert to double, or the call returns FormulaError.Value. For example, a cell holding text
	/// is ignored, but a literal non-numeric string argument fails the whole call.
	/// </summary>
	private static object CollectNumbersFrom(object[] a, int start)
	{
		DoubleBuffer numArr = new DoubleBuffer();
		double @double = double.NaN;
		for (int i = start; i < a.Length; i++)
		{
			if (a[i] is OperandList)
			{
				// Nested operand lists are flattened recursively from their first item. An error
				// found inside them stops the outer call too.
				object inner = CollectNumbersFrom(((OperandList)a[i]).Items.ToArray(), 0);
				if (inner is double[])
				{
					numArr.AddRange((double[])inner);
					continue;
				}
				if (inner is FormulaError)
				{
					return inner;
				}
				return FormulaError.Value;
			}
			else if (a[i] is RangeEntry)
			{
				RangeEntry ref2 = (RangeEntry)a[i];
				// A single-cell reference adds its number or nothing; errors in the cell are not
				// reported.
				if (TryGetDouble(ref2.Table[(int)ref2.Row, (int)ref2.Column], out @double))
				{
					numArr.Add(@double);
					continue;
				}
				continue;
			}
			else if (a[i] is MultiRangeEntry)
			{
				MultiRangeEntry ar = (MultiRangeEntry)a[i];
				for (int j = 0; j < ar.Cells.Length; j++)
				{
					if (TryGetDouble(ar.Cells[j][(int)ar.Row, (int)ar.Column], out @double))
					{
						numArr.Add(@double);
					}
				}
			}
			else if (a[i] is AreaToken)
			{
				AreaToken ra = (AreaToken)a[i];
				for (int j = (int)ra.RowFirst; j <= ra.RowLast; j++)
				{
					for (int k = (int)ra.ColumnFirst; k <= ra.ColumnLast; k++)
					{
						if (TryGetDouble(ra.SourceSheet[j, k], out @double))
						{
							numArr.Add(@double);
						}
					}
				}
			}
			else if (a[i] is AreaReferenceToken)
			{
				AreaReferenceToken ra2 = (AreaReferenceToken)a[i];
				for (int m = 0; m < ra2.Parts.Length; m++)
				{
					for (int j = (int)ra2.RowFirst; j <= ra2.RowLast; j++)
					{
						for (int k = (int)ra2.ColumnFirst; k <= ra2.ColumnLast; k++)
						{
							if (TryGetDouble(ra2.Parts[m][j, k], out @double))
							{
								numArr.Add(@double);
							}
						}
					}
				}
			}
			else if (a[i] is ArrayConstantToken)
			{
				ArrayConstantToken ar = (ArrayConstantToken)a[i];
				object[,] obj = (object[,])ar.GetValue();
				for (int j = 0; j < obj.GetLength(0); j++)
				{
					for (int y = 0; y < obj.GetLength(1); y++)
					{
						// Only elements that IsNumeric accepts are taken, so booleans and text
						// inside an array constant are left out.
						if (SpreadsheetConversions.IsNumeric(obj[j, y]))
						{
							numArr.Add(System.Convert.ToDouble(obj[j, y]));
						}
					}
				}
			}
			else
			{
				// The remaining arguments are raw values or records. Records are unwrapped through
				// GetValue before conversion, so a record holding a number counts like the bare
				// number.
				object ob;
				if (a[i] is BaseRecord)
					ob = ((BaseRecord)a[i]).GetValue();
				else
					ob = a[i];
				if (ob is FormulaError)
					return ob;
				try
				{
					// This first conversion only probes whether the value converts. Its result is
					// discarded, and the value is converted again when it is added. A bare bool
					// converts, so true counts as 1.
					System.Convert.ToDouble(ob);
				}
				catch
				{
					return FormulaError.Value;
				}
				numArr.Add(System.Convert.ToDouble(ob));
			}
		}
		return numArr.ToArray();
	}

	/// <summary>
	/// Same traversal as CollectNumbersFrom, but nothing here produces an error. Error values and
	/// unconvertible direct arguments are skipped, so the result is always a double[], possibly
	/// empty. There is no OperandList branch; such an item takes the final else path.
	/// </summary>
	private static double[] CollectNumbersIgnoringErrors(object[] a, int start)
	{
		DoubleBuffer numArr = new DoubleBuffer();
		double @double = double.NaN;
		for (int i = start; i < a.Length; i++)
		{
			if (a[i] is RangeEntry)
			{
				RangeEntry ref2 = (RangeEntry)a[i];
				if (TryGetDouble(ref2.Table[(int)ref2.Row, (int)ref2.Column], out @double))
				{
					numArr.Add(@double);
					continue;
				}
				continue;
			}
			else if (a[i] is MultiRangeEntry)
			{
				MultiRangeEntry ar = (MultiRangeEntry)a[i];
				for (int j = 0; j < ar.Cells.Length; j++)
				{
					if (TryGetDouble(ar.Cells[j][(int)ar.Row, (int)ar.Column], out @double))
					{
						numArr.Add(@double);
					}
				}
			}
			else if (a[i] is AreaToken)
			{
				AreaToken ra = (AreaToken)a[i];
				for (int j = (int)ra.RowFirst; j <= ra.RowLast; j++)
				{
					for (int k = (int)ra.ColumnFirst; k <= ra.ColumnLast; k++)
					{
						if (TryGetDouble(ra.SourceSheet[j, k], out @double))
						{
							numArr.Add(@double);
						}
					}
				}
			}
			else if (a[i] is AreaReferenceToken)
			{
				AreaReferenceToken ra2 = (AreaReferenceToken)a[i];
				for (int m = 0; m < ra2.Parts.Length; m++)
				{
					for (int j = (int)ra2.RowFirst; j <= ra2.RowLast; j++)
					{
						for (int k = (int)ra2.ColumnFirst; k <= ra2.ColumnLast; k++)
						{
							if (TryGetDouble(ra2.Parts[m][j, k], out @double))
							{
								numArr.Add(@double);
							}
						}
					}
				}
			}
			else if (a[i] is ArrayConstantToken)
			{
				ArrayConstantToken ar = (ArrayConstantToken)a[i];
				object[,] obj = (object[,])ar.GetValue();
				for (int j = 0; j < obj.GetLength(0); j++)
				{
					for (int y = 0; y < obj.GetLength(1); y++)
					{
						if (SpreadsheetConversions.IsNumeric(obj[j, y]))
						{
							numArr.Add(System.Convert.ToDouble(obj[j, y]));
						}
					}
				}
			}
			else
			{
				object ob;
				if (a[i] is BaseRecord)
					ob = ((BaseRecord)a[i]).GetValue();
				else
					ob = a[i];
				// Errors given directly are dropped here instead of being returned, which lets
				// counting go on past them.
				if (ob is FormulaError)
					continue;
				try
				{
					System.Convert.ToDouble(ob);
				}
				catch
				{
					continue;
				}
				numArr.Add(System.Convert.ToDouble(ob));
			}
		}
		return numArr.ToArray();
	}

	/// <summary>
	/// A variant that is strict only for areas and direct values. In an AreaToken or
	/// AreaReferenceToken, any cell for which TryGetDouble fails makes the whole call return
	/// FormulaError.Value. Single-cell references and array constants still skip non-numeric
	/// entries.
	/// </summary>
	private static object CollectStrictNumbers(object[] a, int start)
	{
		DoubleBuffer numArr = new DoubleBuffer();
		double @double = double.NaN;
		for (int i = start; i < a.Length; i++)
		{
			if (a[i] is RangeEntry)
			{
				RangeEntry ref2 = (RangeEntry)a[i];
				if (TryGetDouble(ref2.Table[(int)ref2.Row, (int)ref2.Column], out @double))
				{
					numArr.Add(@double);
					continue;
				}
				continue;
			}
			else if (a[i] is MultiRangeEntry)
			{
				MultiRangeEntry ar = (MultiRangeEntry)a[i];
				for (int j = 0; j < ar.Cells.Length; j++)
				{
					if (TryGetDouble(ar.Cells[j][(int)ar.Row, (int)ar.Column], out @double))
					{
						numArr.Add(@double);
					}
				}
			}
			else if (a[i] is AreaToken)
			{
				AreaToken ra = (AreaToken)a[i];
				for (int j = (int)ra.RowFirst; j <= ra.RowLast; j++)
				{
					for (int k = (int)ra.ColumnFirst; k <= ra.ColumnLast; k++)
					{
						// The first failing cell ends the scan immediately. For example, an area
						// of 5, text, 7 returns Value even though two numbers were already
						// collected.
						if (TryGetDouble(ra.SourceSheet[j, k], out @double))
						{
							numArr.Add(@double);
						}
						else
							return FormulaError.Value;
					}
				}
			}
			else if (a[i] is AreaReferenceToken)
			{
				AreaReferenceToken ra2 = (AreaReferenceToken)a[i];
				for (int m = 0; m < ra2.Parts.Length; m++)
				{
					for (int j = (int)ra2.RowFirst; j <= ra2.RowLast; j++)
					{
						for (int k = (int)ra2.ColumnFirst; k <= ra2.ColumnLast; k++)
						{
							if (TryGetDouble(ra2.Parts[m][j, k], out @double))
							{
								numArr.Add(@double);
							}
							else
								return FormulaError.Value;
						}
					}
				}
			}
			else if (a[i] is ArrayConstantToken)
			{
				ArrayConstantToken ar = (ArrayConstantToken)a[i];
				object[,] obj = (object[,])ar.GetValue();
				for (int j = 0; j < obj.GetLength(0); j++)
				{
					for (int y = 0; y < obj.GetLength(1); y++)
					{
						if (SpreadsheetConversions.IsNumeric(obj[j, y]))
						{
							numArr.Add(System.Convert.ToDouble(obj[j, y]));
						}
					}
				}
			}
			else
			{
				object ob;
				if (a[i] is BaseRecord)
					ob = ((BaseRecord)a[i]).GetValue();
				else
					ob = a[i];
				// A direct error argument is skipped, while a direct value that does not convert
				// returns Value.
				if (ob is FormulaError)
					continue;
				try
				{
					System.Convert.ToDouble(ob);
				}
				catch
				{
					return FormulaError.Value;
				}
				numArr.Add(System.Convert.ToDouble(ob));
			}
		}
		return numArr.ToArray();
	}

	/// <summary>
	/// Like CollectNumbersFrom, but a referenced cell that yields no number is checked for an error
	/// first. If its Kind is BoolErr, its Value is returned. If it is a formula whose ResultType
	/// equals 2, its FormulaResult is returned. So scanning stops at the first such cell, in
	/// argument order and then row-major order within areas.
	/// </summary>
	private static object CollectNumbersUntilError(object[] a, int start)
	{
		DoubleBuffer numArr = new DoubleBuffer();
		double @double = double.NaN;
		for (int i = start; i < a.Length; i++)
		{
			if (a[i] is OperandList)
			{
				object inner = CollectNumbersUntilError(((OperandList)a[i]).Items.ToArray(), 0);
				if (inner is double[])
				{
					numArr.AddRange((double[])inner);
					continue;
				}
				if (inner is FormulaError)
				{
					return inner;
				}
				return FormulaError.Value;
			}
			else if (a[i] is RangeEntry)
			{
				RangeEntry ref2 = (RangeEntry)a[i];
				Cell cell = ref2.Table[(int)ref2.Row, (int)ref2.Column];
				if (TryGetDouble(cell, out @double))
				{
					numArr.Add(@double);
					continue;
				}
				// A cell that is neither numeric nor matched by these two tests is skipped.
				if (cell.Kind == CellKind.BoolErr)
					return cell.Value;
				if (cell.Kind == CellKind.Formula && cell.ResultType == 2)
					return cell.FormulaResult;
				continue;
			}
			else if (a[i] is MultiRangeEntry)
			{
				MultiRangeEntry ar = (MultiRangeEntry)a[i];
				for (int j = 0; j < ar.Cells.Length; j++)
				{
					Cell cell = ar.Cells[j][(int)ar.Row, (int)ar.Column];
					if (TryGetDouble(cell, out @double))
					{
						numArr.Add(@double);
					}
					else
					{
						if (cell.Kind == CellKind.BoolErr)
							return cell.Value;
						if (cell.Kind == CellKind.Formula && cell.ResultType == 2)
							return cell.FormulaResult;
					}
				}
			}
			else if (a[i] is AreaToken)
			{
				AreaToken ra = (AreaToken)a[i];
				for (int j = (int)ra.RowFirst; j <= ra.RowLast; j++)
				{
					for (int k = (int)ra.ColumnFirst; k <= ra.ColumnLast; k++)
					{
						Cell cell = ra.SourceSheet[j, k];
						if (TryGetDouble(cell, out @double))
						{
							numArr.Add(@double);
						}
						else
						{
							if (cell.Kind == CellKind.BoolErr)
								return cell.Value;
							if (cell.Kind == CellKind.Formula && cell.ResultType == 2)
								return cell.FormulaResult;
						}
					}
				}
			}
			else if (a[i] is AreaReferenceToken)
			{
				AreaReferenceToken ra2 = (AreaReferenceToken)a[i];
				for (int m = 0; m < ra2.Parts.Length; m++)
				{
					for (int j = (int)ra2.RowFirst; j <= ra2.RowLast; j++)
					{
						for (int k = (int)ra2.ColumnFirst; k <= ra2.ColumnLast; k++)
						{
							Cell cell = ra2.Parts[m][j, k];
							if (TryGetDouble(cell, out @double))
							{
								numArr.Add(@double);
							}
							else
							{
								if (cell.Kind == CellKind.BoolErr)
									return cell.Value;
								if (cell.Kind == CellKind.Formula && cell.ResultType == 2)
									return cell.FormulaResult;
							}
						}
					}
				}
			}
			else if (a[i] is ArrayConstantToken)
			{
				ArrayConstantToken ar = (ArrayConstantToken)a[i];
				object[,] obj = (object[,])ar.GetValue();
				for (int j = 0; j < obj.GetLength(0); j++)
				{
					for (int y = 0; y < obj.GetLength(1); y++)
					{
						if (SpreadsheetConversions.IsNumeric(obj[j, y]))
						{
							numArr.Add(System.Convert.ToDouble(obj[j, y]));
						}
					}
				}
			}
			else
			{
				object ob;
				if (a[i] is BaseRecord)
					ob = ((BaseRecord)a[i]).GetValue();
				else
					ob = a[i];
				if (ob is FormulaError)
					return ob;
				try
				{
					System.Convert.ToDouble(ob);
				}
				catch
				{
					return FormulaError.Value;
				}
				numArr.Add(System.Convert.ToDouble(ob));
			}
		}
		return numArr.ToArray();
	}

	/// <summary>
	/// Reads one truth value from an argument. A multi-sheet reference uses only its first sheet,
	/// and an area uses only its top-left cell, so an area of FALSE, TRUE reads as false. Returns
	/// false (with aValue false) when nothing convertible is found.
	/// </summary>
	private static bool TryGetBoolean(object a, out bool aValue)
	{
		aValue = false;
		if (a is RangeEntry)
		{
			RangeEntry ref2 = (RangeEntry)a;
			if (TryGetBoolean(ref2.Table[(int)ref2.Row, (int)ref2.Column], out aValue))
			{
				return true;
			}
			return false;
		}
		else if (a is MultiRangeEntry)
		{
			MultiRangeEntry ar = (MultiRangeEntry)a;
			if (TryGetBoolean(ar.Cells[0][(int)ar.Row, (int)ar.Column], out aValue))
			{
				return true;
			}
			return false;
		}
		else if (a is AreaToken)
		{
			AreaToken ra = (AreaToken)a;
			if (TryGetBoolean(ra.SourceSheet[(int)ra.RowFirst, (int)ra.ColumnFirst], out aValue))
			{
				return true;
			}
			return false;
		}
		else if (a is AreaReferenceToken)
		{
			AreaReferenceToken ar = (AreaReferenceToken)a;
			if (TryGetBoolean(ar.Parts[0][(int)ar.RowFirst, (int)ar.ColumnFirst], out aValue))
			{
				return true;
			}
			return false;
		}
		else if (a is ArrayConstantToken)
		{
			ArrayConstantToken ar = (ArrayConstantToken)a;
			object[,] obj = (object[,])ar.GetValue();
			// Numbers are tested before bools, and any nonzero number counts as true. So an array
			// whose first element is 0 gives false, and one whose first element is 2.5 gives true.
			if (SpreadsheetConversions.IsNumeric(obj[0, 0]))
			{
				if (System.Convert.ToDouble(obj[0, 0]) == 0)
				{
					aValue = false;
				}
				else
					aValue = true;
				return true;
			}
			else if (obj[0, 0] is bool)
			{
				aValue = System.Convert.ToBoolean(obj[0, 0]);
				return true;
			}
			return false;
		}
		object ob;
		if (a is BaseRecord)
			ob = ((BaseRecord)a).GetValue();
		else
			ob = a;
		object o = ob;
		if (o is FormulaError)
		{
			return false;
		}
		// Direct values go through a numeric conversion: 0 gives false and anything else gives
		// true. A bool converts to 1 or 0, so true stays true. A string that does not parse as a
		// number throws here and the method reports failure.
		try
		{
			if (System.Convert.ToDouble(o) == 0)
			{
				aValue = false;
			}
			else
				aValue = true;
			return true;
		}
		catch
		{
			return false;
		}
	}

	/// <summary>
	/// Collects truth values from every argument from index start onward, across all cells of
	/// references, areas and array constants. Entries that cannot be read as a boolean, and direct
	/// errors, are skipped, so the result may be shorter than the number of cells visited.
	/// </summary>
	private static bool[] CollectBooleans(object[] a, int start)
	{
		BoolList bool2 = new BoolList();
		bool aValue = false;
		for (int i = start; i < a.Length; i++)
		{
			if (a[i] is RangeEntry)
			{
				RangeEntry ref2 = (RangeEntry)a[i];
				if (TryGetBoolean(ref2.Table[(int)ref2.Row, (int)ref2.Column], out aValue))
				{
					bool2.Add(aValue);
				}
			}
			else if (a[i] is MultiRangeEntry)
			{
				MultiRangeEntry ar = (MultiRangeEntry)a[i];
				for (int j = 0; j < ar.Cells.Length; j++)
				{
					if (TryGetBoolean(ar.Cells[j][(int)ar.Row, (int)ar.Column], out aValue))
					{
						bool2.Add(aValue);
					}
				}
			}
			else if (a[i] is AreaToken)
			{
				AreaToken ra = (AreaToken)a[i];
				for (int j = (int)ra.RowFirst; j <= ra.RowLast; j++)
				{
					for (int k = (int)ra.ColumnFirst; k <= ra.ColumnLast; k++)
					{
						if (TryGetBoolean(ra.SourceSheet[j, k], out aValue))
						{
							bool2.Add(aValue);
						}
					}
				}
			}
			else if (a[i] is AreaReferenceToken)
			{
				AreaReferenceToken ra2 = (AreaReferenceToken)a[i];
				for (int m = 0; m < ra2.Parts.Length; m++)
				{
					for (int j = (int)ra2.RowFirst; j <= ra2.RowLast; j++)
					{
						for (int k = (int)ra2.ColumnFirst; k <= ra2.ColumnLast; k++)
						{
							if (TryGetBoolean(ra2.Parts[m][j, k], out aValue))
							{
								bool2.Add(aValue);
							}
						}
					}
				}
			}
			else if (a[i] is ArrayConstantToken)
			{
				ArrayConstantToken ar = (ArrayConstantToken)a[i];
				object[,] obj = (object[,])ar.GetValue();
				for (int j = 0; j < obj.GetLength(0); j++)
				{
					for (int y = 0; y < obj.GetLength(1); y++)
					{
						// As in TryGetBoolean, numbers map to false only when exactly 0. Bools are
						// taken as they are, and text elements add nothing.
						if (SpreadsheetConversions.IsNumeric(obj[j, y]))
						{
							if (System.Convert.ToDouble(obj[j, y]) == 0)
							{
								bool2.Add(false);
							}
							else
								bool2.Add(true);
						}
						else if (obj[j, y] is bool)
						{
							bool2.Add(System.Convert.ToBoolean(obj[j, y]));
						}
					}
				}
			}
			else
			{
				object ob;
				if (a[i] is BaseRecord)
					ob = ((BaseRecord)a[i]).GetValue();
				else
					ob = a[i];
				if (ob is FormulaError)
					continue;
				try
				{
					System.Convert.ToDouble(ob);
				}
				catch
				{
					continue;
				}
				if (System.Convert.ToDouble(ob) == 0)
				{
					bool2.Add(false);
					continue;
				}
				bool2.Add(true);
			}
		}
		return bool2.ToArray();
	}

	/// <summary>
	/// Counts numeric entries using the error-skipping collector. For example, the arguments 1, an
	/// error and 3 count as 2.
	/// </summary>
	public static object CountNumbers(object[] a, Cell reference)
	{
		return CollectNumbersIgnoringErrors(a, 0).Length;
	}

	/// <summary>
	/// Returns how many items FlattenArguments produces from all the arguments.
	/// </summary>
	public static object CountValues(object[] a, Cell reference)
	{
		return FlattenArguments(a, 0).Length;
	}

	/// <summary>
	/// Needs two or three arguments; any other count throws. The condition is unwrapped from a
	/// record if needed and converted with Convert.ToBoolean, so a nonzero number counts as true.
	/// </summary>
	public static object EvaluateIf(object[] a, Cell reference)
	{
		int count = a.Length;
		if (count < 2)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		else if (count > 3)
		{
			throw new BuiltInFuncException(StringTable.Text02);
		}
		if (System.Convert.ToBoolean(a[0] is BaseRecord ? ((BaseRecord)a[0]).GetValue() : a[0]))
		{
			// A branch that is missing (null or EmptyRecord3) yields 0 rather than an empty value.
			if (a[1] == null || a[1] is EmptyRecord3) return 0;
			if (!(a[1] is BaseRecord))
				return a[1];
			return ((BaseRecord)a[1]).GetValue();
		}
		else
		{
			// With only two arguments, a false condition returns the boolean false instead of 0.
			if (a.Length < 3) return false;
			if (a[2] == null || a[2] is EmptyRecord3) return 0;
			if (!(a[2] is BaseRecord))
				return a[2];
			return ((BaseRecord)a[2]).GetValue();
		}
	}

	/// <summary>
	/// Requires exactly one argument. Returns true only for the NotAvailable error, and false for
	/// every other error and for non-errors.
	/// </summary>
	public static object IsNaError(object[] a, Cell reference)
	{
		int count = a.Length;
		if (count != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		if ((a[0] is BaseRecord ? ((BaseRecord)a[0]).GetValue() : a[0]) is FormulaError)
		{
			if ((FormulaError)(a[0] is BaseRecord ? ((BaseRecord)a[0]).GetValue() : a[0]) == FormulaError.NotAvailable)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Requires exactly one argument. Returns true for any FormulaError, whether it was given
	/// directly or held in a record.
	/// </summary>
	public static object IsErrorValue(object[] a, Cell reference)
	{
		int count = a.Length;
		if (count != 1)
		{
			throw new BuiltInFuncException(string.Format(StringTable.Text03, 1));
		}
		if ((a[0] is BaseRecord ? ((BaseRecord)a[0]).GetValue() : a[0]) is FormulaError)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Averages the numbers from CollectNumbersFrom, so referenced text and blanks are skipped
	/// instead of counted. Arguments 2 and 4 plus a cell holding text give (2+4)/2 = 3. Any error
	/// from collection is returned as is.
	/// </summary>
	public static object Average(object[] a, Cell reference)
	{
		int count = a.Length;
		if (count < 1)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		double sum = 0;
		object outObj = CollectNumbersFrom(a, 0);
		if (outObj is FormulaError)
		{
			return outObj;
		}
		double[] nums = (double[])outObj;
		for (int i = 0; i < nums.Length; i++)
		{
			sum += nums[i];
		}
		// The emptiness check comes after summing but before dividing. When no numbers were found,
		// DivisionByZero is returned instead of NaN.
		if (nums.Length == 0)
		{
			return FormulaError.DivisionByZero;
		}
		return sum / nums.Length;
	}

	public static object Minimum(object[] a, Cell reference)
	{
		int count = a.Length;
		if (count < 1)
		{
			throw new BuiltInFuncException(StringTable.Text01);
		}
		// Uses the collector that stops at error cells, so the first error in a referenced cell
		// becomes the result of the whole call.
		object outObj = CollectNumbersUntilError(a, 0);

		if (!(outObj is double[]))
		{
			return outObj;
		}
		double[] nums = (double[])outObj;
		// When no numbers are found, for example when only text cells are referenced, the result
		// is 0.
		if (nums.Length < 1)
		{
			return 0;
		}
		double min = nums[0];
		// A linear scan keeps the smaller value. For example, 5, 2, 7 gives 2.
		for (int i = 1; i < nums.Length; i++)
		{
			min = (min > nums[i]) ? nums[i] : min;
		}
		return min;
	}

}

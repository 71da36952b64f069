using System;
using System.Globalization;
using System.Text;

/// <summary>
/// 3D area reference
/// </summary>
internal class AreaReferenceToken : AreaTokenBase
{
	#region Area Reference

	private Worksheet[] parts;
	private uint rowFirst;
	private uint rowLast;
	private uint columnFirst;
	private uint columnLast;

	/// <summary>
	/// Constructor (used while Parsing)
	/// </summary>
	/// <param name="data"></param>
	/// <param name="offset"></param>
	internal AreaReferenceToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 11;
		rowFirst = ReadUInt16(3);
		rowLast = ReadUInt16(5);
		columnFirst = ReadUInt16(7) & 0xFFu;
		columnLast = ReadUInt16(9) & 0xFFu;
	}

	/// <summary>
	/// Constructor (used while creating new byte array)
	/// </summary>
	internal AreaReferenceToken()
		: base(0x3B)
	{
		Size = 11;
		Data = new byte[Size];
		Data[0] = 0x3B;
	}

	/// <summary>
	/// Constructor (used to create new byte array)
	/// </summary>
	/// <param name="externalSheetIndex"></param>
	/// <param name="range"></param>
	internal AreaReferenceToken(ushort externalSheetIndex, CellRange3 range)
		: base(0x3B)
	{
		Size = 11;
		Data = new byte[Size];
		Data[0] = 0x3B;
		BitConverter.GetBytes(externalSheetIndex).CopyTo(Data, 1);
		RowFirst = (uint)range.FirstRow; //p1RowBegins
		RowLast = (uint)range.LastRow; //p1RowEnds
		ColumnFirst = (uint)range.FirstColumn; //p2ColBegins
		ColumnLast = (uint)range.LastColumn; //p2ColEnds
		RowFirstRelative = range.FirstRowRelative; //p1RelRowBegins
		RowLastRelative = range.LastRowRelative; //p1RelRowEnds
		ColumnFirstRelative = range.FirstColumnRelative; //p2RelColBegins
		ColumnLastRelative = range.LastColumnRelative; //p2RelColEnds
	}

	/// <summary>
	/// Index into the external sheet reference table
	/// </summary>
	public ushort ExternalSheetIndex
	{
		get { return (ushort)ReadUInt16(1); }
	}
	/// <summary>
	/// Beginning Row
	/// </summary>
	public override uint RowFirst
	{
		get { return rowFirst; }
		set
		{
			rowFirst = value;
			BitConverter.GetBytes((ushort)value).CopyTo(Data, Offset + 3);
		}
	}
	/// <summary>
	/// Ending Row
	/// </summary>
	public override uint RowLast
	{
		get { return rowLast; }
		set
		{
			rowLast = value;
			BitConverter.GetBytes((ushort)value).CopyTo(Data, Offset + 5);
		}
	}
	/// <summary>
	/// Beginning Column
	/// </summary>
	public override uint ColumnFirst
	{
		get { return columnFirst; }
		set
		{
			columnFirst = value;
			BitConverter.GetBytes((ushort)((ReadUInt16(7) & 0xFF00u) + value)).CopyTo(Data, Offset + 7);
		}
	}
	/// <summary>
	/// Ending Column
	/// </summary>
	public override uint ColumnLast
	{
		get { return columnLast; }
		set
		{
			columnLast = value;
			BitConverter.GetBytes((ushort)((ReadUInt16(9) & 0xFF00u) + value)).CopyTo(Data, Offset + 9);
		}
	}
	/// <summary>
	/// Indicates whether RowFirst is relative (true), or absolute (false)
	/// </summary>
	public override bool RowFirstRelative
	{
		get
		{
			if ((ReadUInt16(7) & 0x8000u) == 0x8000u)
				return true;
			return false;
		}
		set
		{
			BitConverter.GetBytes((ushort)((ReadUInt16(7) & 0x7FFFu) + (value ? 0x8000u : 0))).CopyTo(Data, Offset + 7);
		}
	}
	/// <summary>
	/// Indicates whether RowLast is relative (true), or absolute (false)
	/// </summary>
	public override bool RowLastRelative
	{
		get
		{
			if ((ReadUInt16(9) & 0x8000u) == 0x8000u)
				return true;
			return false;
		}
		set
		{
			BitConverter.GetBytes((ushort)((ReadUInt16(9) & 0x7FFFu) + (value ? 0x8000u : 0))).CopyTo(Data, Offset + 9);
		}
	}
	/// <summary>
	/// Indicates whether ColumnFirst is relative (true), or absolute (false)
	/// </summary>
	public override bool ColumnFirstRelative
	{
		get
		{
			if ((ReadUInt16(7) & 0x4000u) == 0x4000u)
				return true;
			return false;
		}
		set
		{
			BitConverter.GetBytes((ushort)((ReadUInt16(7) & 0xBFFFu) + (value ? 0x4000u : 0))).CopyTo(Data, Offset + 7);
		}
	}
	/// <summary>
	/// Indicates whether ColumnLast is relative (true), or absolute (false)
	/// </summary>
	public override bool ColumnLastRelative
	{
		get
		{
			if ((ReadUInt16(9) & 0x4000u) == 0x4000u)
				return true;
			return false;
		}
		set
		{
			BitConverter.GetBytes((ushort)((ReadUInt16(9) & 0xBFFFu) + (value ? 0x4000u : 0))).CopyTo(Data, Offset + 9);
		}
	}

	/// <summary>
	/// Worksheets covered by the reference
	/// </summary>
	public Worksheet[] Parts
	{
		get { return this.parts; }
		set { this.parts = value; }
	}

	/// <summary>
	/// Calculated Value (none for an area reference)
	/// </summary>
	/// <returns>primitive type</returns>
	internal override object GetValue()
	{
		return null;
	}

	/// <summary>
	/// The Processed Bytes for Storing
	/// </summary>
	/// <returns></returns>
	public override byte[] ToBytes()
	{
		byte[] bytes = new byte[Size];
		Buffer.BlockCopy(Data, Offset, bytes, 0, Size);

		BitConverter.GetBytes((ushort)rowFirst).CopyTo(bytes, 3);
		BitConverter.GetBytes((ushort)rowLast).CopyTo(bytes, 5);
		BitConverter.GetBytes((ushort)((ReadUInt16(7) & 0xFF00u) + columnFirst)).CopyTo(bytes, 7);
		BitConverter.GetBytes((ushort)((ReadUInt16(9) & 0xFF00u) + columnLast)).CopyTo(bytes, 9);
		return bytes;
	}

	/// <summary>
	/// ToString
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		bool wholeColumn = RowFirst == 0 && RowLast == ushort.MaxValue;
		bool wholeRow = ColumnFirst == 0 && ColumnLast == byte.MaxValue;

		StringBuilder builder = new StringBuilder();
		if (!wholeRow)
		{
			if (!ColumnFirstRelative)
				builder.Append(ResourceStrings.DecodeString("", 58150));
			builder.Append(SpreadsheetConversions.ColumnIndexToName((int)ColumnFirst));
		}
		if (!wholeColumn)
		{
			if (!RowFirstRelative)
				builder.Append(ResourceStrings.DecodeString("", 58150));
			builder.Append((RowFirst + 1).ToString());
		}

		if (RowFirst == RowLast && RowFirstRelative == RowLastRelative && ColumnFirst == ColumnLast && ColumnFirstRelative == ColumnLastRelative)
			return builder.ToString();

		builder.Append(ResourceStrings.DecodeString("", 62670));

		if (!wholeRow)
		{
			if (!ColumnLastRelative)
				builder.Append(ResourceStrings.DecodeString("", 58150));
			builder.Append(SpreadsheetConversions.ColumnIndexToName((int)ColumnLast));
		}
		if (!wholeColumn)
		{
			if (!RowLastRelative)
				builder.Append(ResourceStrings.DecodeString("", 58150));
			builder.Append((RowLast + 1).ToString());
		}
		return builder.ToString();
	}
	#endregion
}

/// <summary>
/// Token without a value
/// </summary>
internal class NilToken : BaseRecord
{
	#region Constructor
	internal NilToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 9;
	}
	internal NilToken()
		: base(0x2B)
	{
		Size = 9;
		Data = new byte[Size];
		Data[0] = 0x2B;
	}
	#endregion

	/// <summary>
	/// Proccess Calculated Value
	/// </summary>
	/// <returns></returns>
	internal override object GetValue()
	{
		return FormulaError.Reference;
	}

	/// <summary>
	/// String representation
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return ResourceStrings.DecodeString("", 58295);
	}
}

/// <summary>
/// Reference to a defined name
/// </summary>
internal class TableReferenceToken : BaseRecord
{
	#region Constructor
	internal TableReferenceToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 11;
	}
	#endregion

	/// <summary>
	/// index to the defined name
	/// </summary>
	public ushort NameIndex
	{
		get { return (ushort)ReadUInt16(1); }
	}

	/// <summary>
	/// Proccess Calculated Value
	/// </summary>
	/// <returns></returns>
	internal override object GetValue()
	{
		return FormulaError.Reference;
	}

	/// <summary>
	/// Define a String
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return ResourceStrings.DecodeString("", 63235);
	}
}

/// <summary>
/// Row and column separators of an array constant
/// </summary>
internal struct ArrayListSeparators
{
	public string RowSeparator;
	public string ColumnSeparator;
	public ArrayListSeparators(string arowSeparator, string acolSeparator)
	{
		RowSeparator = arowSeparator;
		ColumnSeparator = acolSeparator;
	}
}

/// <summary>
/// Array Constant
/// </summary>
internal class ArrayConstantToken : ConstantToken
{
	private ushort valuesOffset;
	private ushort encodedSize;
	private string text;
	private object[,] values;

	#region Constructors

	internal ArrayConstantToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 8;
	}

	internal ArrayConstantToken()
		: base(0x40)
	{
		ByteBuffer2 buffer = new ByteBuffer2();
		buffer.Add(0x40);
		buffer.AddRange(new byte[7]);
		Size = (ushort)buffer.Length;
		Data = buffer.ToArray();
	}

	internal ArrayConstantToken(object[,] avalues)
		: this()
	{
		values = avalues;
	}
	#endregion

	/// <summary>
	/// Return the list separators for the culture
	/// </summary>
	/// <returns></returns>
	public static ArrayListSeparators GetListSeparators(CultureInfo culture)
	{
		ArrayListSeparators separators = default(ArrayListSeparators);
		separators.RowSeparator = ResourceStrings.DecodeString("", 61220);
		if (culture.NumberFormat.NumberDecimalSeparator == ResourceStrings.DecodeString("", 61140))
			separators.ColumnSeparator = ResourceStrings.DecodeString("", 62287);
		else
			separators.ColumnSeparator = ResourceStrings.DecodeString("", 61140);

		if (culture.TwoLetterISOLanguageName == ResourceStrings.DecodeString("", 57526))
		{
			separators.ColumnSeparator = ResourceStrings.DecodeString("", 61220);
			separators.RowSeparator = ResourceStrings.DecodeString("", 61063);
		}
		if (separators.ColumnSeparator == separators.RowSeparator || culture.NumberFormat.NumberDecimalSeparator == separators.RowSeparator)
			separators.RowSeparator = ResourceStrings.DecodeString("", 60935);
		return separators;
	}

	/// <summary>
	/// Define 2-dimensional array
	/// </summary>
	/// <param name="position"></param>
	/// <param name="culture"></param>
	public void ParseValues(ushort position, CultureInfo culture)
	{
		ArrayListSeparators separators = GetListSeparators(culture);

		valuesOffset = position;
		ushort columns = (ushort)(Data[valuesOffset] + 1);
		ushort rows = (ushort)(BitConverter.ToUInt16(Data, valuesOffset + 1) + 1);
		ushort current = (ushort)(valuesOffset + 3);

		values = new object[rows, columns];
		double number;

		StringBuilder builder = new StringBuilder();
		int row = 0;
		while (row < rows)
		{
			for (int column = 0; column < columns; column++)
			{
				switch (Data[current])
				{
					case 0:
						current += 9;
						break;
					case 1:
						number = BitConverter.ToDouble(Data, current + 1);
						builder.Append(Convert.ToString(number, culture));
						values[row, column] = BitConverter.ToDouble(Data, current + 1);
						current += 9;
						break;
					case 2:
						ushort length;
						ValueRecord2 record = new ValueRecord2(Data, (ushort)(current + 1));
						length = (ushort)record.EndOffset;
						builder.Append(ResourceStrings.DecodeString("", 62920) + record.Text + ResourceStrings.DecodeString("", 62920));
						values[row, column] = record.Text;
						current += (ushort)(length + 1);
						break;
					case 4:
						if (Data[current + 1] == 0)
						{
							builder.Append(ResourceStrings.DecodeString("", 59646));
							values[row, column] = false;
						}
						else
						{
							builder.Append(ResourceStrings.DecodeString("", 57710));
							values[row, column] = true;
						}
						current += 9;
						break;
					case 16:
						builder.Append(ColorIndexCodes.GetBorderGlyph(Data[current + 1]));
						values[row, column] = (FormulaError)Data[current + 1];
						current += 9;
						break;
					default:
						builder.Append(ResourceStrings.DecodeString("", 63503));
						values[row, column] = ResourceStrings.DecodeString("", 63503);
						current += 9;
						break;
				}
				if (column < columns - 1)
					builder.Append(separators.ColumnSeparator);
			}
			if (row < rows - 1)
				builder.Append(separators.RowSeparator);
			row++;
		}
		text = builder.ToString();
		encodedSize = (ushort)(current - valuesOffset);
	}

	/// <summary>
	/// The number of bytes used to store the array constant
	/// I.E. A1={"bdp"} = {SIZE = 15}
	/// Looking on '2.5.6 PtgArray' on 'Excel Data Object Model reference'
	/// for more information
	/// </summary>
	public ushort EncodedSize
	{
		get { return encodedSize; }
	}
	/// <summary>
	/// Array values
	/// </summary>
	public object[,] Values
	{
		get { return values; }
	}

	/// <summary>
	/// Calculated Value of Formula
	/// </summary>
	/// <returns>primitive type</returns>
	internal override object GetValue()
	{
		return values;
	}

	/// <summary>
	/// Define a String
	/// </summary>
	/// <returns></returns>
	public override string ToString(CultureInfo Locale)
	{
		ArrayListSeparators separators = GetListSeparators(Locale);
		if (string.IsNullOrEmpty(text) && values != null && values.Length > 0)
		{
			int rows = values.GetLength(0);
			int columns = values.GetLength(1);

			StringBuilder builder = new StringBuilder();
			int row = 0;
			while (row < rows)
			{
				for (int column = 0; column < columns; column++)
				{
					object value = values[row, column];
					if (value is string)
						builder.Append(ResourceStrings.DecodeString("", 61760) + (string)value + ResourceStrings.DecodeString("", 61760));
					else if (value is bool)
					{
						if ((bool)value)
							builder.Append(ResourceStrings.DecodeString("", 62007));
						else
							builder.Append(ResourceStrings.DecodeString("", 58622));
					}
					else if (value is FormulaError)
					{
						byte code = (byte)(FormulaError)value;
						builder.Append(ColorIndexCodes.GetBorderGlyph(code));
					}
					else
					{
						builder.Append(Convert.ToString((double)value, Locale));
					}
					if (column < columns - 1)
						builder.Append(separators.ColumnSeparator);
				}
				if (row < rows - 1)
					builder.Append(separators.RowSeparator);
				row++;
			}
			text = builder.ToString();
		}
		return ResourceStrings.DecodeString("", 62205) + text + ResourceStrings.DecodeString("", 60998);
	}

	public override string ToString()
	{
		return ResourceStrings.DecodeString("", 62635) + text + ResourceStrings.DecodeString("", 63720);
	}
}

/// <summary>
/// Token with optional flag-driven fields
/// </summary>
internal class ReferenceFlagsToken : FixedRecord
{
	private byte flags;
	private ushort extraIndex;

	#region Constructors
	internal ReferenceFlagsToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		flags = data[offset + 1];
		Size = 2;
		if ((flags & 0x01) == 0x01)
			Size += 2;
		if ((flags & 0x02) == 0x02)
		{
			Size += 2;
		}
		if ((flags & 0x04) == 0x04)
			Size += (ushort)(ReadUInt16(2) * 2 + 4);
		if ((flags & 0x08) == 0x08)
		{
			Size += 2;
		}
		if ((flags & 0x10) == 0x10)
			Size += 2;
		if ((flags & 0x20) == 0x20)
			Size += 2;
		if ((flags & 0x40) == 0x40)
			Size += 2;
		if ((flags & 0x41) == 0x41)
			Size += 2;
	}
	#endregion

	/// <summary>
	/// Optional Flags
	/// </summary>
	public byte Flags
	{
		get { return flags; }
	}
	/// <summary>
	/// Optional packed RKR
	/// </summary>
	public ushort ExtraIndex
	{
		get { return extraIndex; }
	}
	/// <summary>
	/// Optional 1-byte field
	/// </summary>
	/// <param name="index">field offset</param>
	/// <returns></returns>
	public byte ByteAt(ushort index)
	{
		return Data[Offset + index];
	}
	/// <summary>
	/// Optional 2-byte field
	/// </summary>
	/// <param name="index">field offset</param>
	/// <returns></returns>
	public ushort UInt16At(ushort index)
	{
		return BitConverter.ToUInt16(Data, Offset + index);
	}
}

/// <summary>
/// Binary Function Operator
/// </summary>
internal abstract class BinaryOperatorToken : SizedRecord
{
	#region Constructors
	internal BinaryOperatorToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Extension = Priority.Binary;
	}

	internal BinaryOperatorToken(byte atag)
		: base(atag)
	{
		Data = new byte[] { atag };
		Extension = Priority.Binary;
	}
	#endregion

	/// <summary>
	/// Calculated Value of Formula
	/// </summary>
	/// <param name="operand1"></param>
	/// <param name="operand2"></param>
	/// <param name="cell"></param>
	/// <returns></returns>
	internal abstract object Evaluate(object operand1, object operand2, Cell cell);

	/// <summary>
	/// Return the value of an operand.
	/// For a single-column area the value in the row of the cell is used;
	/// #VALUE! if the area spans several columns or the row is outside it
	/// </summary>
	/// <param name="operand">token or plain value</param>
	/// <param name="cell">cell being calculated</param>
	/// <returns>value of the operand</returns>
	internal object ResolveOperand(object operand, Cell cell)
	{
		object value;
		AreaToken area = operand as AreaToken;
		if (area == null)
		{
			BaseRecord record = operand as BaseRecord;
			if (record == null)
				value = operand;
			else
				value = record.GetValue();
		}
		else
		{
			if (area.ColumnLast != area.ColumnFirst)
				return FormulaError.Value;
			if (cell.Row >= area.RowFirst && cell.Row <= area.RowLast)
				value = area.SourceSheet[cell.Row, (int)area.ColumnFirst].Value;
			else
				return FormulaError.Value;
		}
		return value;
	}

	/// <summary>
	/// Numeric value of an operand for the arithmetic operators:
	/// an error value is passed on, a value that is no number gives #VALUE!
	/// </summary>
	/// <param name="operand">token or plain value</param>
	/// <param name="cell">cell being calculated</param>
	/// <returns>double or FormulaError</returns>
	internal object ResolveNumber(object operand, Cell cell)
	{
		object value = ResolveOperand(operand, cell);
		if (value is FormulaError)
			return value;
		double number;
		if (SpreadsheetConversions.TryConvertToDouble(value, cell.Worksheet.Workbook.Locale, out number))
			return number;
		return FormulaError.Value;
	}

	/// <summary>
	/// Compare two values
	/// </summary>
	/// <param name="operand1"></param>
	/// <param name="operand2"></param>
	/// <param name="cell"></param>
	/// <returns></returns>
	internal static int CompareValues(object operand1, object operand2, Cell cell)
	{
		object value1;
		BaseRecord record1 = operand1 as BaseRecord;
		if (record1 == null)
			value1 = operand1;
		else
			value1 = record1.GetValue();

		object resolved2;
		BaseRecord record2 = operand2 as BaseRecord;
		if (record2 == null)
			resolved2 = operand2;
		else
			resolved2 = record2.GetValue();

		object value2 = resolved2;
		CultureInfo culture = cell.Worksheet.Workbook.Locale;
		if (SpreadsheetConversions.IsNumeric(value1) && value2 is bool)
		{
			value1 = !(Convert.ToDouble(value1) == 0);
			if (!(bool)value1 && (bool)value2)
				return -1;
			else if ((bool)value1 && !(bool)value2)
				return 1;
			return 0;
		}
		else if (value1 is bool && SpreadsheetConversions.IsNumeric(value2))
		{
			value2 = !(Convert.ToDouble(value2) == 0);
			if (!(bool)value1 && (bool)value2)
				return -1;
			else if ((bool)value1 && !(bool)value2)
				return 1;
			return 0;
		}

		double number1, number2;
		if (SpreadsheetConversions.TryConvertToDouble(value1, culture, out number1) && SpreadsheetConversions.TryConvertToDouble(value2, culture, out number2))
		{
			if (number1 < number2)
				return -1;
			else if (number1 > number2)
				return 1;
			return 0;
		}
		else if (value1 is string && value2 is string)
			return string.Compare((string)value1, (string)value2, true, culture);
		else if (value1 == null && value2 == null)
			return 0;
		else if (value1 == null)
			return -1;
		else if (value2 == null)
			return 1;
		else if (value1.Equals(value2))
			return 0;
		string text1 = value1.ToString();
		string text2 = value2.ToString();

		return string.Compare(text1, text2, true, culture);
	}
}

/// <summary>
/// Logical Value
/// </summary>
internal class BoolToken : ConstantToken
{
	#region Constructors
	internal BoolToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 2;
	}

	internal BoolToken(bool value)
		: base(0x1D)
	{
		Size = 2;
		Data = new byte[Size];
		Data[0] = 0x1D;
		Data[1] = (byte)(value ? 1 : 0);
	}
	#endregion

	/// <summary>
	/// Calculated Value of Formula
	/// </summary>
	/// <returns>primitive type</returns>
	internal override object GetValue()
	{
		if (Data[Offset + 1] > 0)
			return true;
		return false;
	}

	/// <summary>
	/// Define a String
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		if (Data[Offset + 1] > 0)
			return ResourceStrings.DecodeString("", 59359);
		return ResourceStrings.DecodeString("", 62517);
	}
}

/// <summary>
/// Concat
/// </summary>
internal class ConcatOperatorToken : BinaryOperatorToken
{
	#region Constructors
	internal ConcatOperatorToken(byte[] data, ushort offset)
		: base(data, offset)
	{ }

	internal ConcatOperatorToken()
		: base(0x08)
	{
		tagValue = 3;
	}
	#endregion

	/// <summary>
	/// Calculated Value of Formula
	/// </summary>
	/// <returns>primitive type</returns>
	internal override object Evaluate(object operand1, object operand2, Cell cell)
	{
		object value2;
		BaseRecord record2 = operand2 as BaseRecord;
		if (record2 == null)
			value2 = operand2;
		else
			value2 = record2.GetValue();

		object value1;
		BaseRecord record1 = operand1 as BaseRecord;
		if (record1 == null)
			value1 = operand1;
		else
			value1 = record1.GetValue();
		return Convert.ToString(value2) + Convert.ToString(value1);
	}

	/// <summary>
	/// Define a String
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return ResourceStrings.DecodeString("", 61632);
	}
}

/// <summary>
/// Constant operand
/// </summary>
internal abstract class ConstantToken : BaseRecord
{
	#region Constructors
	internal ConstantToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Extension = Priority.Constant;
	}

	internal ConstantToken(byte atag)
		: base(atag)
	{
		Extension = Priority.Constant;
	}
	#endregion
}

/// <summary>
/// Error Value
/// </summary>
internal class ErrorToken : ConstantToken
{
	#region Constructors
	internal ErrorToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 2;
	}

	internal ErrorToken(byte acode)
		: base(0x1C)
	{
		Size = 2;
		Data = new byte[Size];
		Data[0] = 0x1C;
		Data[1] = acode;
	}
	#endregion

	/// <summary>
	/// Calculated Value of Formula
	/// </summary>
	/// <returns>primitive type</returns>
	internal override object GetValue()
	{
		return (FormulaError)Data[Offset + 1];
	}

	/// <summary>
	/// Define a String
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		byte code = Data[Offset + 1];
		switch (code)
		{
			case 0x0:
				return ResourceStrings.DecodeString("", 62959);
			case 0x7:
				return ResourceStrings.DecodeString("", 60098);
			case 0x0F:
				return ResourceStrings.DecodeString("", 61101);
			case 0x17:
				return ResourceStrings.DecodeString("", 58520);
			case 0x1D:
				return ResourceStrings.DecodeString("", 61809);
			case 0x24:
				return ResourceStrings.DecodeString("", 57829);
			case 0x2A:
				return ResourceStrings.DecodeString("", 57724);
		}
		return ResourceStrings.DecodeString("", 57465);
	}
}

/// <summary>
/// Pair of range indexes
/// </summary>
internal class RangeIndexToken : Token3
{
	#region Constructors
	internal RangeIndexToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Extension = Priority.Control;
		Size = 5;
	}
	#endregion

	/// <summary>
	/// First index
	/// </summary>
	public uint FirstIndex
	{
		get { return ReadUInt16(1); }
	}
	/// <summary>
	/// Last index
	/// </summary>
	public uint LastIndex
	{
		get { return ReadUInt16(3); }
	}
}

/// <summary>
/// Extended pair of range indexes
/// </summary>
internal class ExtendedRangeIndexToken : RangeIndexToken
{
	#region Constructors
	internal ExtendedRangeIndexToken(byte[] data, ushort offset)
		: base(data, offset)
	{ }
	#endregion
}

/// <summary>
/// Function given by index
/// </summary>
internal class FunctionIndexToken : ReferenceToken
{
	#region Constructors
	internal FunctionIndexToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 3;
	}

	internal FunctionIndexToken(ushort aindex)
		: base(0x41)
	{
		Size = 3;
		Data = new byte[Size];
		Data[0] = 0x41;
		BitConverter.GetBytes(aindex).CopyTo(Data, 1);
	}
	#endregion

	/// <summary>
	/// Function index
	/// </summary>
	public ushort Index
	{
		get { return (ushort)ReadUInt16(1); }
	}
}

/// <summary>
/// Base for function tokens
/// </summary>
internal abstract class ReferenceToken : SizedRecord
{
	#region Constructors
	internal ReferenceToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Extension = Priority.Function;
	}

	internal ReferenceToken(byte atag)
		: base(atag)
	{
		Extension = Priority.Function;
	}
	#endregion
}

/// <summary>
/// Token holding a column byte and a row word
/// </summary>
internal class RelativeReferenceToken : ReferenceToken
{
	private byte column;

	#region Constructors
	internal RelativeReferenceToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 4;
		column = (byte)(data[offset + 1] & 0x7Fu);
	}

	internal RelativeReferenceToken(ushort avalue)
		: base(0x42)
	{
		Size = 4;
		Data = new byte[Size];
		Data[0] = 0x42;
		BitConverter.GetBytes(avalue).CopyTo(Data, 2);
	}
	#endregion

	/// <summary>
	/// Column
	/// </summary>
	public byte Column
	{
		get { return column; }
		set
		{
			column = value;
			Data[Offset + 1] = value;
		}
	}
	/// <summary>
	/// Row
	/// </summary>
	public ushort Row
	{
		get { return (ushort)(ReadUInt16(2) & 0x7FFFu); }
	}
}

/// <summary>
/// Integer Value
/// </summary>
internal class IntegerToken : ConstantToken
{
	#region Constructors
	internal IntegerToken(byte[] data, ushort offset)
		: base(data, offset)
	{
		Size = 3;
	}

	internal IntegerToken(short avalue)
		: base(0x1E)
	{
		Size = 3;
		Data = new byte[Size];
		Data[0] = 0x1E;
		BitConverter.GetBytes(avalue).CopyTo(Data, 1);
	}

	internal IntegerToken(string value)
		: base(0x1E)
	{
		Size = 3;
		Data = new byte[Size];
		Data[0] = 0x1E;
		BitConverter.GetBytes(short.Parse(value)).CopyTo(Data, 1);
	}
	#endregion

	/// <summary>
	/// Calculated Value of Formula
	/// </summary>
	/// <returns>primitive type</returns>
	internal override object GetValue()
	{
		return (int)ReadUInt16(1);
	}

	/// <summary>
	/// String
	/// </summary>
	/// <returns></returns>
	public override string ToString()
	{
		return ReadUInt16(1).ToString();
	}
}

using System;
using System.Drawing;
using System.Globalization;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// One worksheet cell: its position, its stored value (kind plus text, number or error code), the
/// formula with its cached result, and the shared font and cell format it points at.
/// </summary>
internal class Cell : CellFormatTarget
{
	private Worksheet worksheet;
	private int row;
	private int column;

	// The stored content as the BIFF reader leaves it: the kind tells which of the fields holds
	// the value (text for labels, numericValue for numbers, both for booleans and errors).
	internal CellKind kind = CellKind.Blank;
	internal string text;
	internal double numericValue;
	internal string markup;
	internal int stringIndex = -1;

	// Index of the XF record the cell was read with; 15 is the default cell XF.
	internal ushort formatIndex = 15;
	internal BorderFormat2 borderFormat;
	internal Font2 fontFormat;

	private byte errorCode;
	private bool isError;
	private byte resultType;
	private CloneableList formulaTokens;
	private byte[] formulaBytes;
	private uint formulaFlags;
	private bool calculating;

	private IndexList nameReferences;
	private string comment;
	private CellList dependents;
	private DataValidation validation;
	private StyleKeySequence conditionalFormats;

	internal Cell(Worksheet worksheet, int row, int column)
	{
		this.worksheet = worksheet;
		this.row = row;
		this.column = column;
		fontFormat = worksheet.Workbook.Fonts[0];
		borderFormat = worksheet.Workbook.CellFormats[0];
	}

	public Worksheet Worksheet
	{
		get { return worksheet; }
	}

	public int Row
	{
		get { return row; }
		set { row = value; }
	}

	public int Column
	{
		get { return column; }
		set { column = value; }
	}

	public CellAddress GetAddress()
	{
		return new CellAddress(row, column);
	}

	internal CellKind Kind
	{
		get { return kind; }
		set { kind = value; }
	}

	/// <summary>
	/// The cell value: null for a blank cell, a string, a double, a bool or a FormulaError; for a
	/// formula cell the cached result.
	/// </summary>
	public object Value
	{
		get
		{
			switch (kind)
			{
				case CellKind.Label:
				case CellKind.LabelSst:
					return text;
				case CellKind.Number:
				case CellKind.Rk:
					return numericValue;
				case CellKind.BoolErr:
					if (isError)
						return (FormulaError)errorCode;
					return numericValue != 0;
				case CellKind.Formula:
					return FormulaResult;
				default:
					return null;
			}
		}
		set
		{
			formulaTokens = null;
			formulaBytes = null;
			markup = null;
			isError = false;
			if (value == null)
			{
				kind = CellKind.Blank;
				text = null;
				numericValue = 0;
			}
			else if (value is string)
			{
				kind = CellKind.Label;
				text = (string)value;
			}
			else if (value is bool)
			{
				kind = CellKind.BoolErr;
				numericValue = (bool)value ? 1 : 0;
				text = value.ToString();
			}
			else if (value is FormulaError)
			{
				kind = CellKind.BoolErr;
				ErrorCode = (byte)(FormulaError)value;
				numericValue = errorCode;
				text = ColorIndexCodes.GetBorderGlyph(errorCode);
			}
			else if (value is DateTime)
			{
				kind = CellKind.Number;
				numericValue = ((DateTime)value).ToOADate();
				text = null;
			}
			else if (value is IConvertible && IsNumber(value))
			{
				kind = CellKind.Number;
				numericValue = Convert.ToDouble(value, CultureInfo.InvariantCulture);
				text = null;
			}
			else
			{
				kind = CellKind.Label;
				text = value.ToString();
			}
			worksheet.BoundsStale = true;
			RecalculateDependents();
		}
	}

	private static bool IsNumber(object value)
	{
		return value is double || value is float || value is decimal || value is int || value is uint
			|| value is long || value is ulong || value is short || value is ushort || value is byte || value is sbyte;
	}

	public double NumericValue
	{
		get
		{
			if (kind == CellKind.Label || kind == CellKind.LabelSst)
			{
				double parsed;
				if (double.TryParse(text, NumberStyles.Any, worksheet.Workbook.Locale, out parsed))
					return parsed;
				return 0;
			}
			return numericValue;
		}
		set { Value = value; }
	}

	public string StringValue
	{
		get { return text ?? ValueAsString; }
		set { Value = value; }
	}

	public bool ValueAsBoolean
	{
		get
		{
			object value = Value;
			if (value is bool)
				return (bool)value;
			if (value is string)
				return string.Compare((string)value, bool.TrueString, StringComparison.OrdinalIgnoreCase) == 0;
			if (value is double)
				return (double)value != 0;
			return false;
		}
	}

	public decimal ValueAsDecimal
	{
		get { return Convert.ToDecimal(NumericValue); }
	}

	public DateTime ValueAsDateTime
	{
		get { return DateTime.FromOADate(NumericValue); }
		set { Value = value; }
	}

	/// <summary>
	/// The value as text formatted with the cell's number format.
	/// </summary>
	public string ValueAsString
	{
		get
		{
			object value = Value;
			if (value == null)
				return string.Empty;
			if (value is string)
				return (string)value;
			if (value is FormulaError)
				return ColorIndexCodes.GetBorderGlyph((byte)(FormulaError)value);
			if (value is bool)
				return ((bool)value) ? bool.TrueString.ToUpper() : bool.FalseString.ToUpper();
			return TextFormatter.FormatValue(value, NumberFormat);
		}
	}

	public string Text
	{
		get { return ValueAsString; }
	}

	public string ErrorText
	{
		get
		{
			if (!isError)
				return null;
			return ColorIndexCodes.GetBorderGlyph(errorCode);
		}
	}

	public CellSourceKind DataType
	{
		get
		{
			object value = Value;
			if (value == null)
				return CellSourceKind.Empty;
			if (value is string)
				return CellSourceKind.String;
			if (value is bool)
				return CellSourceKind.Boolean;
			if (value is FormulaError)
				return CellSourceKind.Error;
			return CellSourceKind.Numeric;
		}
	}

	public bool HasContent
	{
		get { return Value != null; }
	}

	/// <summary>
	/// Text with inline font runs; setting it also stores the plain text.
	/// </summary>
	public string Markup
	{
		get { return markup; }
		set
		{
			StringList parts;
			UniqueItemList3 fonts;
			TextMeasurer.ParseMarkup(value, fontFormat, out parts, out fonts);
			System.Text.StringBuilder plain = new System.Text.StringBuilder();
			for (int i = 0; i < parts.Count; i++)
				plain.Append(parts[i]);
			Value = plain.ToString();
			markup = value;
		}
	}

	internal byte ErrorCode
	{
		get { return errorCode; }
		set
		{
			errorCode = value;
			isError = true;
		}
	}

	public void Clear()
	{
		Value = null;
	}

	internal Cell Clone(Worksheet target)
	{
		Cell copy = (Cell)MemberwiseClone();
		copy.worksheet = target;
		if (formulaTokens != null)
			copy.formulaTokens = formulaTokens.Clone();
		if (formulaBytes != null)
			copy.formulaBytes = (byte[])formulaBytes.Clone();
		copy.dependents = null;
		copy.nameReferences = null;
		copy.calculating = false;
		if (target.Workbook != worksheet.Workbook)
		{
			copy.fontFormat = target.Workbook.Fonts.Add(new Font2(fontFormat));
			copy.borderFormat = target.Workbook.CellFormats.Add(new BorderFormat2(borderFormat));
		}
		return copy;
	}

	// ---- formula ----

	internal CloneableList FormulaTokens
	{
		get { return formulaTokens; }
		set { formulaTokens = value; }
	}

	internal byte[] FormulaBytes
	{
		get { return formulaBytes; }
		set { formulaBytes = value; }
	}

	internal uint FormulaFlags
	{
		get { return formulaFlags; }
		set { formulaFlags = value; }
	}

	/// <summary>
	/// A formula that starts with a tExp token only points at the shared formula (or array
	/// formula) of the range the cell belongs to.
	/// </summary>
	internal bool IsSharedFormula
	{
		get { return formulaTokens != null && formulaTokens.Count > 0 && formulaTokens[0] is RangeIndexToken; }
	}

	/// <summary>
	/// A tExp formula whose shared-formula flag (8) is clear points at an array formula: the
	/// ARRAY record the sheet keeps under the row and column of the range's first cell.
	/// </summary>
	internal bool IsArrayFormula
	{
		get { return (formulaFlags & 8u) != 8u && IsSharedFormula; }
	}

	/// <summary>
	/// The array formula record of the range the cell belongs to, or null when the cell holds no
	/// array formula or the sheet has no record for it.
	/// </summary>
	internal CellPositionRecord ArrayRange
	{
		get
		{
			if (!IsArrayFormula || worksheet.ArrayFormulas == null)
				return null;
			RangeIndexToken anchor = (RangeIndexToken)formulaTokens[0];
			return worksheet.ArrayFormulas[string.Concat(anchor.FirstIndex.ToString(), ResourceStrings.DecodeString("", 58702), anchor.LastIndex.ToString())];
		}
	}

	public bool HasFormula
	{
		get { return kind == CellKind.Formula && formulaTokens != null; }
	}

	/// <summary>
	/// The formula text; setting it parses the formula and keeps the stored value as the cached
	/// result until the formula is calculated.
	/// </summary>
	public string Formula
	{
		get
		{
			if (formulaTokens == null)
				return null;
			return FormulaParser.Render(formulaTokens, worksheet, null);
		}
		set
		{
			if (value == null)
			{
				formulaTokens = null;
				formulaBytes = null;
				if (kind == CellKind.Formula)
					kind = CellKind.Blank;
				return;
			}
			CloneableList previous = formulaTokens;
			// The parser takes the formula without its leading '='.
			formulaTokens = FormulaParser.ParseFormula(value.StartsWith("=") ? value.Substring(1) : value, worksheet.Workbook);
			formulaBytes = null;
			kind = CellKind.Formula;
			if (worksheet.Workbook.AutoRecalculate)
				UpdateDependencies(previous, formulaTokens);
		}
	}

	/// <summary>
	/// Type of the cached formula result, as in a BIFF FORMULA record: 0 text, 1 boolean, 2 error,
	/// 3 empty text, 5 number.
	/// </summary>
	internal byte ResultType
	{
		get { return resultType; }
		set { resultType = value; }
	}

	internal object FormulaResult
	{
		get
		{
			switch (resultType)
			{
				case 0:
					return text;
				case 1:
					return numericValue != 0;
				case 2:
					return (FormulaError)errorCode;
				case 3:
					return string.Empty;
				default:
					return numericValue;
			}
		}
	}

	private void SetFormulaResult(object result)
	{
		if (result is Cell)
			result = ((Cell)result).Value;
		if (result == null)
		{
			text = string.Empty;
			resultType = 3;
		}
		else if (result is string)
		{
			text = (string)result;
			resultType = 0;
		}
		else if (result is bool)
		{
			numericValue = (bool)result ? 1 : 0;
			text = result.ToString();
			resultType = 1;
		}
		else if (result is FormulaError)
		{
			errorCode = (byte)(FormulaError)result;
			numericValue = errorCode;
			text = ColorIndexCodes.GetBorderGlyph(errorCode);
			resultType = 2;
		}
		else if (result is DateTime)
		{
			numericValue = ((DateTime)result).ToOADate();
			text = null;
			resultType = 5;
		}
		else
		{
			numericValue = Convert.ToDouble(result, CultureInfo.InvariantCulture);
			text = null;
			resultType = 5;
		}
	}

	/// <summary>
	/// Evaluates the formula and stores its result, then recalculates the cells that depend on
	/// this one. A cell that is already being calculated is skipped, so a circular reference ends.
	/// </summary>
	internal void Calculate()
	{
		if (kind != CellKind.Formula || calculating)
			return;
		calculating = true;
		try
		{
			object result;
			if (formulaTokens != null)
				result = FormulaParser.EvaluateFormula(formulaTokens, this);
			else if (formulaBytes != null)
				result = FormulaParser.EvaluateCell(formulaBytes, this);
			else
				return;
			SetFormulaResult(result);
			RecalculateDependents();
		}
		finally
		{
			calculating = false;
		}
	}

	private void RecalculateDependents()
	{
		if (dependents == null || !worksheet.Workbook.AutoRecalculate)
			return;
		for (int i = 0; i < dependents.Count; i++)
		{
			if (dependents[i] != this)
				dependents[i].Calculate();
		}
	}

	/// <summary>
	/// Moves this cell from the dependent lists of the cells the old formula referred to onto
	/// those of the cells the new formula refers to.
	/// </summary>
	internal void UpdateDependencies(CloneableList previous, CloneableList current)
	{
		CellList cells;
		IndexList names;
		ObjectList rows;
		SheetColumnCollection columns;
		if (previous != null)
		{
			FormulaParser.ExtractReferences(previous, worksheet.Workbook, worksheet, out cells, out names, out rows, out columns);
			for (int i = 0; i < cells.Count; i++)
			{
				CellList list = cells[i].dependents;
				if (list == null)
					continue;
				for (int k = list.Count - 1; k >= 0; k--)
				{
					if (list[k] == this)
						list.RemoveAt(k);
				}
			}
		}
		if (current != null)
		{
			FormulaParser.ExtractReferences(current, worksheet.Workbook, worksheet, out cells, out names, out rows, out columns);
			for (int i = 0; i < cells.Count; i++)
			{
				if (cells[i].dependents == null)
					cells[i].dependents = new CellList();
				cells[i].dependents.Append(this);
			}
		}
	}

	internal CellList Dependents
	{
		get { return dependents; }
		set { dependents = value; }
	}

	internal IndexList NameReferences
	{
		get { return nameReferences; }
		set { nameReferences = value; }
	}

	public DataValidation Validation
	{
		get { return validation; }
		set { validation = value; }
	}

	internal StyleKeySequence ConditionalFormats
	{
		get { return conditionalFormats; }
		set { conditionalFormats = value; }
	}

	// ---- merged regions ----

	private bool FindMergedRegion(out CellRange3 region)
	{
		for (int i = 0; i < worksheet.Shapes.Count; i++)
		{
			region = worksheet.Shapes[i];
			if (row >= region.FirstRow && row <= region.LastRow && column >= region.FirstColumn && column <= region.LastColumn)
				return true;
		}
		region = new CellRange3(-1, -1, -1, -1);
		return false;
	}

	public bool IsMerged
	{
		get
		{
			CellRange3 region;
			return FindMergedRegion(out region);
		}
	}

	public CellRange MergedRange
	{
		get
		{
			CellRange3 region;
			if (!FindMergedRegion(out region))
				return null;
			return new CellRange(region, worksheet);
		}
	}

	public Cell MergeOwner
	{
		get
		{
			CellRange3 region;
			if (!FindMergedRegion(out region))
				return null;
			return worksheet.GetCell(region.FirstRow, region.FirstColumn);
		}
	}

	// ---- font ----

	public Font Font
	{
		get { return fontFormat.Font; }
		set { fontFormat = worksheet.Workbook.Fonts.Add(new Font2(value, fontFormat)); }
	}

	public Color FontColor
	{
		get { return fontFormat.Color; }
		set { fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value)); }
	}

	public ushort FontSize
	{
		get { return (ushort)fontFormat.Size; }
		set { fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value)); }
	}

	public FontCharSet FontCharSet
	{
		get { return fontFormat.SuperSubScript; }
		set { fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value)); }
	}

	public FontUnderlineStyle FontUnderline
	{
		get { return fontFormat.UnderlineStyle; }
		set { fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value)); }
	}

	public bool FontStrikeout
	{
		get { return fontFormat.Strikeout; }
		set
		{
			FontStyle style = value ? fontFormat.Style | FontStyle.Strikeout : fontFormat.Style & ~FontStyle.Strikeout;
			fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, style));
		}
	}

	public bool FontShadow
	{
		get { return fontFormat.Shadow; }
		set { fontFormat = worksheet.Workbook.Fonts.Add(new Font2(fontFormat, value)); }
	}

	/// <summary>
	/// The cell's comment (note). A cell with a comment is listed in the sheet's Addresses, the
	/// cells CellRange.SpecialCells gives for comments; an empty or null comment takes it off.
	/// </summary>
	public string Comment
	{
		get { return comment; }
		set
		{
			bool had = !string.IsNullOrEmpty(comment);
			comment = value;
			bool has = !string.IsNullOrEmpty(value);
			if (has && !had)
			{
				if (worksheet.Addresses == null)
					worksheet.Addresses = new CellAddressList();
				worksheet.Addresses.Add(new CellAddress(row, column));
			}
			else if (!has && had && worksheet.Addresses != null)
			{
				for (int i = worksheet.Addresses.Count - 1; i >= 0; i--)
				{
					if (worksheet.Addresses[i].Row == row && worksheet.Addresses[i].Column == column)
						worksheet.Addresses.RemoveAt(i);
				}
			}
		}
	}

	// ---- cell format ----

	public BorderFormat2 Borders
	{
		get { return borderFormat; }
		set { borderFormat = worksheet.Workbook.CellFormats.Add(value); }
	}

	private void SetFormat(BorderFormat2 format)
	{
		borderFormat = worksheet.Workbook.CellFormats.Add(format);
	}

	public string NumberFormat
	{
		get { return worksheet.Workbook.Names.GetString(borderFormat.NumberFormatId); }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.Flag, worksheet.Workbook.Names.AddString(value))); }
	}

	/// <summary>
	/// The kind of the cell's number format, from the built-in format ids of the BIFF format table:
	/// 0 general; 1-4, 11-13, 37-40 and 48 numbers; 5-8, 42 and 44 currency; 9-10 percent; 14-22 and
	/// 45-47 dates and times. Any other (custom) format is Unsupported. Setting a kind gives the cell
	/// the built-in format 0, 2 (0.00), 7 (currency with decimals), 10 (0.00%) or 14 (date).
	/// </summary>
	public BorderStyleKind BorderKind
	{
		get
		{
			ushort id = borderFormat.NumberFormatId;
			if (id == 0)
				return BorderStyleKind.GeneralFormat;
			if ((id >= 1 && id <= 4) || (id >= 11 && id <= 13) || (id >= 37 && id <= 40) || id == 48)
				return BorderStyleKind.Number;
			if ((id >= 5 && id <= 8) || id == 42 || id == 44)
				return BorderStyleKind.Currency;
			if (id == 9 || id == 10)
				return BorderStyleKind.Percent;
			if ((id >= 14 && id <= 22) || (id >= 45 && id <= 47))
				return BorderStyleKind.Date;
			return BorderStyleKind.Unsupported;
		}
		set
		{
			ushort id;
			switch (value)
			{
				case BorderStyleKind.GeneralFormat: id = 0; break;
				case BorderStyleKind.Number: id = 2; break;
				case BorderStyleKind.Currency: id = 7; break;
				case BorderStyleKind.Percent: id = 10; break;
				case BorderStyleKind.Date: id = 14; break;
				default: return;
			}
			SetFormat(new BorderFormat2(borderFormat, borderFormat.Flag, id));
		}
	}

	public bool Locked
	{
		get { return borderFormat.IsLocked; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.IsHidden)); }
	}

	public bool FormulaHidden
	{
		get { return borderFormat.IsHidden; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.IsLocked, value)); }
	}

	public Flavor Alignment
	{
		get { return borderFormat.HorizontalAlignment; }
		set { SetFormat(new BorderFormat2(borderFormat, value)); }
	}

	public VerticalAlignment VerticalAlignment
	{
		get { return borderFormat.VerticalAlignment; }
		set { SetFormat(new BorderFormat2(borderFormat, value)); }
	}

	public bool WrapText
	{
		get { return borderFormat.WrapText; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.ShrinkToFit, borderFormat.JustifyLastLine)); }
	}

	public bool ShrinkToFit
	{
		get { return borderFormat.ShrinkToFit; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.WrapText, value, borderFormat.JustifyLastLine)); }
	}

	public byte Rotation
	{
		get { return borderFormat.Rotation; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.IndentLevel)); }
	}

	public byte Indent
	{
		get { return borderFormat.IndentLevel; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.Rotation, value)); }
	}

	public AlignmentFlags TextDirection
	{
		get { return borderFormat.TextDirection; }
		set { SetFormat(new BorderFormat2(borderFormat, value)); }
	}

	public LineStyle LeftBorderStyle
	{
		get { return borderFormat.LeftBorderStyle; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.RightBorderStyle, borderFormat.TopBorderStyle, borderFormat.BottomBorderStyle)); }
	}

	public LineStyle RightBorderStyle
	{
		get { return borderFormat.RightBorderStyle; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, value, borderFormat.TopBorderStyle, borderFormat.BottomBorderStyle)); }
	}

	public LineStyle TopBorderStyle
	{
		get { return borderFormat.TopBorderStyle; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, borderFormat.RightBorderStyle, value, borderFormat.BottomBorderStyle)); }
	}

	public LineStyle BottomBorderStyle
	{
		get { return borderFormat.BottomBorderStyle; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.LeftBorderStyle, borderFormat.RightBorderStyle, borderFormat.TopBorderStyle, value)); }
	}

	public LineStyle DiagonalBorderStyle
	{
		get { return borderFormat.DiagonalBorderStyle; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, borderFormat.HasDiagonalDown, value, borderFormat.DiagonalBorderColor)); }
	}

	public Color LeftBorderColor
	{
		get { return borderFormat.LeftBorderColor; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.RightBorderColor, borderFormat.TopBorderColor, borderFormat.BottomBorderColor)); }
	}

	public Color RightBorderColor
	{
		get { return borderFormat.RightBorderColor; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, value, borderFormat.TopBorderColor, borderFormat.BottomBorderColor)); }
	}

	public Color TopBorderColor
	{
		get { return borderFormat.TopBorderColor; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, borderFormat.RightBorderColor, value, borderFormat.BottomBorderColor)); }
	}

	public Color BottomBorderColor
	{
		get { return borderFormat.BottomBorderColor; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.LeftBorderColor, borderFormat.RightBorderColor, borderFormat.TopBorderColor, value)); }
	}

	public Color DiagonalBorderColor
	{
		get { return borderFormat.DiagonalBorderColor; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, borderFormat.HasDiagonalDown, borderFormat.DiagonalBorderStyle, value)); }
	}

	public bool DiagonalUp
	{
		get { return borderFormat.HasDiagonalUp; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.HasDiagonalDown, borderFormat.DiagonalBorderStyle, borderFormat.DiagonalBorderColor)); }
	}

	public bool DiagonalDown
	{
		get { return borderFormat.HasDiagonalDown; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.HasDiagonalUp, value, borderFormat.DiagonalBorderStyle, borderFormat.DiagonalBorderColor)); }
	}

	public FillPattern FillPattern
	{
		get { return borderFormat.FillPattern; }
		set { SetFormat(new BorderFormat2(borderFormat, value)); }
	}

	public Color FillPatternForeColor
	{
		get { return borderFormat.ForegroundColor; }
		set { SetFormat(new BorderFormat2(borderFormat, borderFormat.BackgroundColor, value)); }
	}

	public Color FillPatternBackColor
	{
		get { return borderFormat.BackgroundColor; }
		set { SetFormat(new BorderFormat2(borderFormat, value, borderFormat.ForegroundColor)); }
	}

	// The workbook palette holds the colours from index 8 on, so palette entry i is colour
	// index i + 8; a colour that is not in the palette has index -1.
	private int GetColorIndex(Color color)
	{
		Color[] palette = worksheet.Workbook.Palette;
		for (int i = 0; i < palette.Length; i++)
		{
			if (palette[i].ToArgb() == color.ToArgb())
				return i + 8;
		}
		return -1;
	}

	public int FillPatternForeColorIndex
	{
		get { return GetColorIndex(FillPatternForeColor); }
		set { FillPatternForeColor = worksheet.Workbook.Palette[value - 8]; }
	}

	public int FillPatternBackColorIndex
	{
		get { return GetColorIndex(FillPatternBackColor); }
		set { FillPatternBackColor = worksheet.Workbook.Palette[value - 8]; }
	}
}

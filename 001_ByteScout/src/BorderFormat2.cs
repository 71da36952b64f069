using System;
using System.Drawing;
using Bytescout.Spreadsheet.Constants;

/// <summary>
/// A cell format (XF) as a workbook shares it between cells, rows and columns: number format,
/// protection, alignment, borders and fill. The bit-packed attributes live in a BIFF8 XF record
/// (HeaderData), the colours beside it as real colours, because palette indexes are only fixed
/// when a workbook is written. Instances are not changed once the workbook's FormatRegistry holds
/// them: a change makes a new BorderFormat2 from the old one (the constructors below), and the
/// registry keeps one shared instance per distinct format.
/// </summary>
internal class BorderFormat2
{
	private CellFormatRecord2 record;
	private Color leftBorderColor = Color.Black;
	private Color rightBorderColor = Color.Black;
	private Color topBorderColor = Color.Black;
	private Color bottomBorderColor = Color.Black;
	private Color diagonalBorderColor = Color.Black;
	private Color foregroundColor = SystemColors.WindowText;
	private Color backgroundColor = SystemColors.Window;
	private bool flag;

	/// <summary>
	/// How many cells, rows and columns use this format; FormatRegistry counts it when it drops
	/// unused formats.
	/// </summary>
	internal int UsageCount;

	/// <summary>
	/// The default cell format: general alignment at the bottom, no borders, no fill, locked.
	/// </summary>
	public BorderFormat2(BiffVersion version)
	{
		record = new CellFormatRecord2(version);
	}

	/// <summary>
	/// A format read from an XF record; its colour indexes are resolved against the workbook's palette.
	/// </summary>
	public BorderFormat2(CellFormatRecord2 format, Color[] palette)
	{
		record = new CellFormatRecord2((byte[])format.Data.Clone(), format.IsBiff8 ? (ushort)1536 : (ushort)0);
		leftBorderColor = PaletteColors.LookupColorInPalette(format.LeftBorderColor, palette);
		rightBorderColor = PaletteColors.LookupColorInPalette(format.RightBorderColor, palette);
		topBorderColor = PaletteColors.LookupColorInPalette(format.TopBorderColor, palette);
		bottomBorderColor = PaletteColors.LookupColorInPalette(format.BottomBorderColor, palette);
		diagonalBorderColor = PaletteColors.LookupColorInPalette(format.DiagonalBorderColor, palette);
		foregroundColor = PaletteColors.LookupColorInPalette(format.ForegroundColorIndex, palette);
		backgroundColor = PaletteColors.LookupColorInPalette(format.BackgroundColorIndex, palette);
	}

	public BorderFormat2(BorderFormat2 source)
	{
		record = new CellFormatRecord2((byte[])source.record.Data.Clone(), source.record.IsBiff8 ? (ushort)1536 : (ushort)0);
		leftBorderColor = source.leftBorderColor;
		rightBorderColor = source.rightBorderColor;
		topBorderColor = source.topBorderColor;
		bottomBorderColor = source.bottomBorderColor;
		diagonalBorderColor = source.diagonalBorderColor;
		foregroundColor = source.foregroundColor;
		backgroundColor = source.backgroundColor;
		flag = source.flag;
	}

	/// <summary>
	/// Takes the full RGB colors of an XFEXT record (extension properties 4 and 5 for the fill's
	/// foreground and background, 7 to 11 for the top, bottom, left, right and diagonal borders)
	/// over the palette colors the XF record gave. Properties of other kinds, and colors given by
	/// theme or palette index, are left as they are.
	/// </summary>
	public void ApplyStyle(IndexedRecord extension)
	{
		for (int i = 0; i < extension.ItemCount; i++)
		{
			ItemRecord item = extension.GetItem(i);
			Color color;
			if (!item.TryGetRgbColor(out color))
			{
				continue;
			}
			switch (item.Type)
			{
				case 4:
					foregroundColor = color;
					break;
				case 5:
					backgroundColor = color;
					break;
				case 7:
					topBorderColor = color;
					break;
				case 8:
					bottomBorderColor = color;
					break;
				case 9:
					leftBorderColor = color;
					break;
				case 10:
					rightBorderColor = color;
					break;
				case 11:
					diagonalBorderColor = color;
					break;
			}
		}
	}

	public BorderFormat2(BorderFormat2 source, bool flag, ushort numberFormatId) : this(source)
	{
		this.flag = flag;
		record.FormatIndex = numberFormatId;
	}

	public BorderFormat2(BorderFormat2 source, bool isLocked, bool isHidden) : this(source)
	{
		record.IsLocked = isLocked;
		record.IsHidden = isHidden;
	}

	public BorderFormat2(BorderFormat2 source, Flavor horizontalAlignment) : this(source)
	{
		record.HorizontalAlignment = horizontalAlignment;
	}

	public BorderFormat2(BorderFormat2 source, VerticalAlignment verticalAlignment) : this(source)
	{
		record.VerticalAlignment = verticalAlignment;
	}

	public BorderFormat2(BorderFormat2 source, bool wrapText, bool shrinkToFit, bool justifyLastLine) : this(source)
	{
		record.WrapText = wrapText;
		record.ShrinkToFit = shrinkToFit;
		record.JustifyLastLine = justifyLastLine;
	}

	public BorderFormat2(BorderFormat2 source, byte rotation, byte indentLevel) : this(source)
	{
		record.Rotation = rotation;
		record.IndentLevel = indentLevel;
	}

	public BorderFormat2(BorderFormat2 source, AlignmentFlags textDirection) : this(source)
	{
		record.TextDirection = textDirection;
	}

	public BorderFormat2(BorderFormat2 source, LineStyle left, LineStyle right, LineStyle top, LineStyle bottom) : this(source)
	{
		record.LeftBorderStyle = left;
		record.RightBorderStyle = right;
		record.TopBorderStyle = top;
		record.BottomBorderStyle = bottom;
	}

	public BorderFormat2(BorderFormat2 source, bool diagonalUp, bool diagonalDown, LineStyle diagonalStyle, Color diagonalColor) : this(source)
	{
		record.HasDiagonalUp = diagonalUp;
		record.HasDiagonalDown = diagonalDown;
		record.DiagonalBorderStyle = diagonalStyle;
		diagonalBorderColor = diagonalColor;
	}

	public BorderFormat2(BorderFormat2 source, Color left, Color right, Color top, Color bottom) : this(source)
	{
		leftBorderColor = left;
		rightBorderColor = right;
		topBorderColor = top;
		bottomBorderColor = bottom;
	}

	public BorderFormat2(BorderFormat2 source, FillPattern fillPattern) : this(source)
	{
		record.FillPattern = fillPattern;
	}

	public BorderFormat2(BorderFormat2 source, Color backgroundColor, Color foregroundColor) : this(source)
	{
		this.backgroundColor = backgroundColor;
		this.foregroundColor = foregroundColor;
	}

	/// <summary>
	/// The XF record (with its 4-byte header) these attributes are packed in; the writer copies it
	/// and fills in the font and the colour indexes.
	/// </summary>
	public byte[] HeaderData
	{
		get { return (byte[])record.Data.Clone(); }
	}

	/// <summary>
	/// The index of the font in the FONT records of the file the format was read from.
	/// </summary>
	public ushort FontIndex
	{
		get { return record.FontIndex; }
		set { record.FontIndex = value; }
	}

	public ushort NumberFormatId
	{
		get { return record.FormatIndex; }
		set { record.FormatIndex = value; }
	}

	/// <summary>
	/// Set for a format whose cells' texts are kept as typed (the OpenXML writer stores it with
	/// the format).
	/// </summary>
	public bool Flag
	{
		get { return flag; }
		set { flag = value; }
	}

	public bool IsLocked
	{
		get { return record.IsLocked; }
		set { record.IsLocked = value; }
	}

	public bool IsHidden
	{
		get { return record.IsHidden; }
		set { record.IsHidden = value; }
	}

	public Flavor HorizontalAlignment
	{
		get { return record.HorizontalAlignment; }
		set { record.HorizontalAlignment = value; }
	}

	public VerticalAlignment VerticalAlignment
	{
		get { return record.VerticalAlignment; }
		set { record.VerticalAlignment = value; }
	}

	public bool WrapText
	{
		get { return record.WrapText; }
		set { record.WrapText = value; }
	}

	public byte Rotation
	{
		get { return record.Rotation; }
		set { record.Rotation = value; }
	}

	public byte IndentLevel
	{
		get { return record.IndentLevel; }
		set { record.IndentLevel = value; }
	}

	public bool JustifyLastLine
	{
		get { return record.JustifyLastLine; }
		set { record.JustifyLastLine = value; }
	}

	public bool ShrinkToFit
	{
		get { return record.ShrinkToFit; }
		set { record.ShrinkToFit = value; }
	}

	public AlignmentFlags TextDirection
	{
		get { return record.TextDirection; }
		set { record.TextDirection = value; }
	}

	public LineStyle LeftBorderStyle
	{
		get { return record.LeftBorderStyle; }
		set { record.LeftBorderStyle = value; }
	}

	public LineStyle RightBorderStyle
	{
		get { return record.RightBorderStyle; }
		set { record.RightBorderStyle = value; }
	}

	public LineStyle TopBorderStyle
	{
		get { return record.TopBorderStyle; }
		set { record.TopBorderStyle = value; }
	}

	public LineStyle BottomBorderStyle
	{
		get { return record.BottomBorderStyle; }
		set { record.BottomBorderStyle = value; }
	}

	public LineStyle DiagonalBorderStyle
	{
		get { return record.DiagonalBorderStyle; }
		set { record.DiagonalBorderStyle = value; }
	}

	public bool HasDiagonalUp
	{
		get { return record.HasDiagonalUp; }
		set { record.HasDiagonalUp = value; }
	}

	public bool HasDiagonalDown
	{
		get { return record.HasDiagonalDown; }
		set { record.HasDiagonalDown = value; }
	}

	public Color LeftBorderColor
	{
		get { return leftBorderColor; }
		set { leftBorderColor = value; }
	}

	public Color RightBorderColor
	{
		get { return rightBorderColor; }
		set { rightBorderColor = value; }
	}

	public Color TopBorderColor
	{
		get { return topBorderColor; }
		set { topBorderColor = value; }
	}

	public Color BottomBorderColor
	{
		get { return bottomBorderColor; }
		set { bottomBorderColor = value; }
	}

	public Color DiagonalBorderColor
	{
		get { return diagonalBorderColor; }
		set { diagonalBorderColor = value; }
	}

	public FillPattern FillPattern
	{
		get { return record.FillPattern; }
		set { record.FillPattern = value; }
	}

	/// <summary>
	/// The pattern colour; a solid fill shows this colour.
	/// </summary>
	public Color ForegroundColor
	{
		get { return foregroundColor; }
		set { foregroundColor = value; }
	}

	/// <summary>
	/// The colour behind the pattern.
	/// </summary>
	public Color BackgroundColor
	{
		get { return backgroundColor; }
		set { backgroundColor = value; }
	}

	public override bool Equals(object obj)
	{
		BorderFormat2 other = obj as BorderFormat2;
		if (other == null)
			return false;
		byte[] data = record.Data;
		byte[] otherData = other.record.Data;
		if (data.Length != otherData.Length)
			return false;
		for (int i = 0; i < data.Length; i++)
		{
			if (data[i] != otherData[i])
				return false;
		}
		return flag == other.flag
			&& leftBorderColor == other.leftBorderColor && rightBorderColor == other.rightBorderColor
			&& topBorderColor == other.topBorderColor && bottomBorderColor == other.bottomBorderColor
			&& diagonalBorderColor == other.diagonalBorderColor
			&& foregroundColor == other.foregroundColor && backgroundColor == other.backgroundColor;
	}

	public override int GetHashCode()
	{
		int hash = flag ? 1 : 0;
		byte[] data = record.Data;
		for (int i = 0; i < data.Length; i++)
			hash = hash * 31 + data[i];
		hash = hash * 31 + leftBorderColor.GetHashCode();
		hash = hash * 31 + rightBorderColor.GetHashCode();
		hash = hash * 31 + topBorderColor.GetHashCode();
		hash = hash * 31 + bottomBorderColor.GetHashCode();
		hash = hash * 31 + diagonalBorderColor.GetHashCode();
		hash = hash * 31 + foregroundColor.GetHashCode();
		return hash * 31 + backgroundColor.GetHashCode();
	}
}

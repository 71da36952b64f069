/// <summary>
/// Holds a cell's vertical and horizontal alignment, indent level and wrap flag, read from optional
/// text values. It turns them into the spreadsheet library's Flavor and VerticalAlignment codes.
/// The constructor fills the state once, and the two Get methods only read it. Fields with no input
/// text keep their defaults: Top, Left, indent 0 and no wrap.
/// </summary>
internal class CellAlignment {
	internal enum HorizontalAlignments {
		Left,
		Center,
		Right,
		Fill,
		Justify,
		CenterAcrossSelection,
		Distributed
	}
	internal enum VerticalAlignments {
		Top,
		Center,
		Bottom,
		Justify,
		Distributed
	}
	private CellAlignment.VerticalAlignments verticalPosition;
	private CellAlignment.HorizontalAlignments horizontalPosition;
	private int indentLevel;
	private bool wrapText;
	public CellAlignment.VerticalAlignments VerticalPosition {
		get {
			return this.verticalPosition;
		}
		set {
			this.verticalPosition = value;
		}
	}
	public CellAlignment.HorizontalAlignments HorizontalPosition {
		get {
			return this.horizontalPosition;
		}
		set {
			this.horizontalPosition = value;
		}
	}
	public int IndentLevel {
		get {
			return this.indentLevel;
		}
		set {
			this.indentLevel = value;
		}
	}
	public bool WrapText {
		get {
			return this.wrapText;
		}
		set {
			this.wrapText = value;
		}
	}
	/// <summary>
	/// Each argument is applied only when it is non-null and non-empty. Enum.Parse is
	/// case-sensitive, so "center" throws ArgumentException while "Center" works. It also accepts
	/// numeric text, so "9" is stored as an undefined value. int.Parse here uses the current
	/// culture, unlike the invariant parsing in CellBorder and CellFont.
	/// </summary>
	public CellAlignment(string vertical, string horizontal, string indent, string wrap) {
		if (!string.IsNullOrEmpty(vertical)) {
			this.VerticalPosition = (CellAlignment.VerticalAlignments)System.Enum.Parse(typeof(CellAlignment.VerticalAlignments), vertical);
		}
		if (!string.IsNullOrEmpty(horizontal)) {
			this.HorizontalPosition = (CellAlignment.HorizontalAlignments)System.Enum.Parse(typeof(CellAlignment.HorizontalAlignments), horizontal);
		}
		if (!string.IsNullOrEmpty(indent)) {
			this.IndentLevel = int.Parse(indent);
		}
		if (!string.IsNullOrEmpty(wrap)) {
			this.WrapText = XmlSheetLoader.ParseBoolean(wrap);
		}
	}
	/// <summary>
	/// Maps one to one by member name. The default branch is reached only by an undefined value,
	/// such as one parsed from "9", and then the call throws.
	/// </summary>
	public Flavor GetHorizontalCode() {
		switch (this.HorizontalPosition) {
		case CellAlignment.HorizontalAlignments.Left:
			return Flavor.Left;
		case CellAlignment.HorizontalAlignments.Center:
			return Flavor.Center;
		case CellAlignment.HorizontalAlignments.Right:
			return Flavor.Right;
		case CellAlignment.HorizontalAlignments.Fill:
			return Flavor.Fill;
		case CellAlignment.HorizontalAlignments.Justify:
			return Flavor.Justify;
		case CellAlignment.HorizontalAlignments.CenterAcrossSelection:
			return Flavor.CenterAcrossSelection;
		case CellAlignment.HorizontalAlignments.Distributed:
			return Flavor.Distributed;
		default:
			throw new System.ArgumentOutOfRangeException();
		}
	}
	/// <summary>
	/// Same one-to-one mapping as GetHorizontalCode, with the same throw for an undefined numeric
	/// value.
	/// </summary>
	public VerticalAlignment GetVerticalCode() {
		switch (this.VerticalPosition) {
		case CellAlignment.VerticalAlignments.Top:
			return VerticalAlignment.Top;
		case CellAlignment.VerticalAlignments.Center:
			return VerticalAlignment.Center;
		case CellAlignment.VerticalAlignments.Bottom:
			return VerticalAlignment.Bottom;
		case CellAlignment.VerticalAlignments.Justify:
			return VerticalAlignment.Justify;
		case CellAlignment.VerticalAlignments.Distributed:
			return VerticalAlignment.Distributed;
		default:
			throw new System.ArgumentOutOfRangeException();
		}
	}
}

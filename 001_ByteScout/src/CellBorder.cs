/// <summary>
/// Describes one cell border from optional text: which side it is on, its line style, its thickness
/// and its color. ToLineStyle folds style and thickness into one library LineStyle. Position and
/// Color are kept for callers and are not used in that conversion.
/// </summary>
internal class CellBorder {
	internal enum BorderPositions {
		Left,
		Top,
		Right,
		Bottom,
		DiagonalLeft,
		DiagonalRight
	}
	internal enum BorderLineStyles {
		None,
		Continuous,
		Dot,
		Dash,
		DashDot,
		DashDotDot,
		Double,
		SlantDashDot
	}
	private CellBorder.BorderPositions position;
	private CellBorder.BorderLineStyles lineStyle;
	/// <summary>
	/// A default of 1 means a Continuous border with no thickness text maps to Thin.
	/// </summary>
	private int thickness = 1;
	private System.Drawing.Color color = System.Drawing.Color.Black;
	public CellBorder.BorderPositions Position {
		get {
			return this.position;
		}
		set {
			this.position = value;
		}
	}
	public CellBorder.BorderLineStyles LineStyle {
		get {
			return this.lineStyle;
		}
		set {
			this.lineStyle = value;
		}
	}
	public int Thickness {
		get {
			return this.thickness;
		}
		set {
			this.thickness = value;
		}
	}
	public System.Drawing.Color Color {
		get {
			return this.color;
		}
		set {
			this.color = value;
		}
	}
	/// <summary>
	/// Thickness is parsed with the invariant culture. ColorTranslator.FromHtml accepts "#RRGGBB"
	/// forms and known color names. Bad text in any argument throws rather than falling back to a
	/// default.
	/// </summary>
	public CellBorder(string positionText, string lineStyleText, string thicknessText, string colorText) {
		if (!string.IsNullOrEmpty(positionText)) {
			this.Position = (CellBorder.BorderPositions)System.Enum.Parse(typeof(CellBorder.BorderPositions), positionText);
		}
		if (!string.IsNullOrEmpty(lineStyleText)) {
			this.LineStyle = (CellBorder.BorderLineStyles)System.Enum.Parse(typeof(CellBorder.BorderLineStyles), lineStyleText);
		}
		if (!string.IsNullOrEmpty(thicknessText)) {
			this.Thickness = int.Parse(thicknessText, System.Globalization.CultureInfo.InvariantCulture);
		}
		if (!string.IsNullOrEmpty(colorText)) {
			this.Color = System.Drawing.ColorTranslator.FromHtml(colorText);
		}
	}
	/// <summary>
	/// Thickness only matters for Continuous and the dash styles. Continuous gives 1 → Thin, 2 →
	/// Medium, and any other value, including 0 or 5, → Thick. Dash, DashDot and DashDotDot give
	/// the thin variant only at exactly 1 and the medium variant otherwise. Dot, Double and
	/// SlantDashDot ignore thickness. None and any undefined value fall to None without throwing.
	/// </summary>
	public Bytescout.Spreadsheet.Constants.LineStyle ToLineStyle() {
		CellBorder.BorderLineStyles style = this.LineStyle;
		switch (style) {
		case CellBorder.BorderLineStyles.Continuous:
			switch (this.Thickness) {
			case 1:
				return Bytescout.Spreadsheet.Constants.LineStyle.Thin;
			case 2:
				return Bytescout.Spreadsheet.Constants.LineStyle.Medium;
			default:
				return Bytescout.Spreadsheet.Constants.LineStyle.Thick;
			}
		case CellBorder.BorderLineStyles.Dot:
			return Bytescout.Spreadsheet.Constants.LineStyle.Dotted;
		case CellBorder.BorderLineStyles.Dash:
			if (this.Thickness == 1) {
				return Bytescout.Spreadsheet.Constants.LineStyle.Dashed;
			}
			return Bytescout.Spreadsheet.Constants.LineStyle.MediumDashed;
		case CellBorder.BorderLineStyles.DashDot:
			if (this.Thickness == 1) {
				return Bytescout.Spreadsheet.Constants.LineStyle.ThinDashDotted;
			}
			return Bytescout.Spreadsheet.Constants.LineStyle.MediumDashDotted;
		case CellBorder.BorderLineStyles.DashDotDot:
			if (this.Thickness == 1) {
				return Bytescout.Spreadsheet.Constants.LineStyle.ThinDashDotDoted;
			}
			return Bytescout.Spreadsheet.Constants.LineStyle.MediumDashDotDotted;
		case CellBorder.BorderLineStyles.Double:
			return Bytescout.Spreadsheet.Constants.LineStyle.Double;
		case CellBorder.BorderLineStyles.SlantDashDot:
			return Bytescout.Spreadsheet.Constants.LineStyle.SlantedMediumDashDotted;
		default:
			return Bytescout.Spreadsheet.Constants.LineStyle.None;
		}
	}
}

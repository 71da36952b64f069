/// <summary>
/// Describes a cell's background fill from optional text: foreground and background colors plus a
/// named pattern. GetPatternCode translates the pattern into the library's FillPattern. Colors are
/// stored for callers and not used in that translation.
/// </summary>
internal class CellFill {
	internal enum Patterns {
		None,
		Solid,
		Gray75,
		Gray50,
		Gray25,
		Gray125,
		Gray0625,
		HorzStripe,
		VertStripe,
		ReverseDiagStripe,
		DiagStripe,
		DiagCross,
		ThickDiagCross,
		ThinHorzStripe,
		ThinVertStripe,
		ThinReverseDiagStripe,
		ThinDiagStripe,
		ThinHorzCross,
		ThinDiagCross
	}
	/// <summary>
	/// Transparent stays in place when no color text is given, so an absent color can be told apart
	/// from an explicit black.
	/// </summary>
	private System.Drawing.Color foregroundColor = System.Drawing.Color.Transparent;
	private System.Drawing.Color backgroundColor = System.Drawing.Color.Transparent;
	private CellFill.Patterns pattern;
	public System.Drawing.Color ForegroundColor {
		get {
			return this.foregroundColor;
		}
		set {
			this.foregroundColor = value;
		}
	}
	public System.Drawing.Color BackgroundColor {
		get {
			return this.backgroundColor;
		}
		set {
			this.backgroundColor = value;
		}
	}
	public CellFill.Patterns Pattern {
		get {
			return this.pattern;
		}
		set {
			this.pattern = value;
		}
	}
	/// <summary>
	/// Colors go through ColorTranslator.FromHtml and the pattern through case-sensitive
	/// Enum.Parse. Any unrecognised text throws.
	/// </summary>
	public CellFill(string foregroundText, string backgroundText, string patternText) {
		if (!string.IsNullOrEmpty(foregroundText)) {
			this.ForegroundColor = System.Drawing.ColorTranslator.FromHtml(foregroundText);
		}
		if (!string.IsNullOrEmpty(backgroundText)) {
			this.BackgroundColor = System.Drawing.ColorTranslator.FromHtml(backgroundText);
		}
		if (!string.IsNullOrEmpty(patternText)) {
			this.Pattern = (CellFill.Patterns)System.Enum.Parse(typeof(CellFill.Patterns), patternText);
		}
	}
	/// <summary>
	/// Several names differ between the two sets. Gray125 → Gray16, Gray0625 → Gray8,
	/// ReverseDiagStripe → Down, DiagStripe → Up, DiagCross → Checker, ThickDiagCross → SemiGray75,
	/// ThinHorzCross → Grid, and ThinDiagCross → CrissCross. Unlike CellAlignment, None and
	/// undefined values return None instead of throwing.
	/// </summary>
	public FillPattern GetPatternCode() {
		switch (this.Pattern) {
		case CellFill.Patterns.Solid:
			return FillPattern.Solid;
		case CellFill.Patterns.Gray75:
			return FillPattern.Gray75;
		case CellFill.Patterns.Gray50:
			return FillPattern.Gray50;
		case CellFill.Patterns.Gray25:
			return FillPattern.Gray25;
		case CellFill.Patterns.Gray125:
			return FillPattern.Gray16;
		case CellFill.Patterns.Gray0625:
			return FillPattern.Gray8;
		case CellFill.Patterns.HorzStripe:
			return FillPattern.Horizontal;
		case CellFill.Patterns.VertStripe:
			return FillPattern.Vertical;
		case CellFill.Patterns.ReverseDiagStripe:
			return FillPattern.Down;
		case CellFill.Patterns.DiagStripe:
			return FillPattern.Up;
		case CellFill.Patterns.DiagCross:
			return FillPattern.Checker;
		case CellFill.Patterns.ThickDiagCross:
			return FillPattern.SemiGray75;
		case CellFill.Patterns.ThinHorzStripe:
			return FillPattern.LightHorizontal;
		case CellFill.Patterns.ThinVertStripe:
			return FillPattern.LightVertical;
		case CellFill.Patterns.ThinReverseDiagStripe:
			return FillPattern.LightDown;
		case CellFill.Patterns.ThinDiagStripe:
			return FillPattern.LightUp;
		case CellFill.Patterns.ThinHorzCross:
			return FillPattern.Grid;
		case CellFill.Patterns.ThinDiagCross:
			return FillPattern.CrissCross;
		default:
			return FillPattern.None;
		}
	}
}

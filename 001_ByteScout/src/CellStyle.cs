/// <summary>
/// Groups one named style's settings: number format, alignment, borders, font, fill, comment and
/// tag. It also keeps a reference to a ParentStyle. Members are plain get/set, so nothing here
/// merges values from the parent or fills in missing parts.
/// </summary>
internal class CellStyle {
	private string name;
	private string numberFormat;
	/// <summary>
	/// Only a stored reference. Nothing in this class reads through it.
	/// </summary>
	private CellStyle parentStyle;
	private CellAlignment alignment;
	/// <summary>
	/// Null until assigned. Entries carry their own Position, so the list holds borders for any mix
	/// of sides.
	/// </summary>
	private System.Collections.Generic.List<CellBorder> borders;
	private CellFont font;
	private CellFill fill;
	private string comment;
	private string tag;
	public string Name {
		get {
			return this.name;
		}
		set {
			this.name = value;
		}
	}
	public string NumberFormat {
		get {
			return this.numberFormat;
		}
		set {
			this.numberFormat = value;
		}
	}
	public CellStyle ParentStyle {
		get {
			return this.parentStyle;
		}
		set {
			this.parentStyle = value;
		}
	}
	public CellAlignment Alignment {
		get {
			return this.alignment;
		}
		set {
			this.alignment = value;
		}
	}
	public System.Collections.Generic.List<CellBorder> Borders {
		get {
			return this.borders;
		}
		set {
			this.borders = value;
		}
	}
	public CellFont Font {
		get {
			return this.font;
		}
		set {
			this.font = value;
		}
	}
	public CellFill Fill {
		get {
			return this.fill;
		}
		set {
			this.fill = value;
		}
	}
	public string Comment {
		get {
			return this.comment;
		}
		set {
			this.comment = value;
		}
	}
	public string Tag {
		get {
			return this.tag;
		}
		set {
			this.tag = value;
		}
	}
}

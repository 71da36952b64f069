/// <summary>
/// Holds a cell's font settings parsed from optional text: name, character set, notes, size, color,
/// bold, italic and underline. ToFont builds a System.Drawing.Font from them. Color and Notes take
/// no part in that Font and are kept only as properties.
/// </summary>
internal class CellFont {
	internal enum Underlines {
		None,
		Single,
		Double
	}
	private string fontName;
	/// <summary>
	/// Starts at 1, and ToFont passes it as the GDI character set argument.
	/// </summary>
	private byte charSet = 1;
	private string notes;
	private float fontSize;
	private System.Drawing.Color fontColor = System.Drawing.Color.Black;
	private bool bold;
	private bool italic;
	private CellFont.Underlines underline;
	public string FontName {
		get {
			return this.fontName;
		}
		set {
			this.fontName = value;
		}
	}
	public byte CharSet {
		get {
			return this.charSet;
		}
		set {
			this.charSet = value;
		}
	}
	public string Notes {
		get {
			return this.notes;
		}
		set {
			this.notes = value;
		}
	}
	public float FontSize {
		get {
			return this.fontSize;
		}
		set {
			this.fontSize = value;
		}
	}
	public System.Drawing.Color FontColor {
		get {
			return this.fontColor;
		}
		set {
			this.fontColor = value;
		}
	}
	public bool Bold {
		get {
			return this.bold;
		}
		set {
			this.bold = value;
		}
	}
	public bool Italic {
		get {
			return this.italic;
		}
		set {
			this.italic = value;
		}
	}
	public CellFont.Underlines Underline {
		get {
			return this.underline;
		}
		set {
			this.underline = value;
		}
	}
	/// <summary>
	/// byte.Parse throws OverflowException for values above 255. Size uses the invariant culture,
	/// so "10.5" parses the same on every machine. Absent text leaves the size at 0.
	/// </summary>
	public CellFont(string nameText, string charSetText, string notesText, string sizeText, string colorText, string boldText, string italicText, string underlineText) {
		if (!string.IsNullOrEmpty(nameText)) {
			this.FontName = nameText;
		}
		if (!string.IsNullOrEmpty(charSetText)) {
			this.CharSet = byte.Parse(charSetText);
		}
		if (!string.IsNullOrEmpty(notesText)) {
			this.Notes = notesText;
		}
		if (!string.IsNullOrEmpty(sizeText)) {
			this.FontSize = float.Parse(sizeText, System.Globalization.CultureInfo.InvariantCulture);
		}
		if (!string.IsNullOrEmpty(colorText)) {
			this.FontColor = System.Drawing.ColorTranslator.FromHtml(colorText);
		}
		if (!string.IsNullOrEmpty(boldText)) {
			this.Bold = XmlSheetLoader.ParseBoolean(boldText);
		}
		if (!string.IsNullOrEmpty(italicText)) {
			this.Italic = XmlSheetLoader.ParseBoolean(italicText);
		}
		if (!string.IsNullOrEmpty(underlineText)) {
			this.Underline = (CellFont.Underlines)System.Enum.Parse(typeof(CellFont.Underlines), underlineText);
		}
	}
	/// <summary>
	/// Styles are OR-ed together, so Bold and Italic both true give Bold | Italic. FontStyle has a
	/// single underline flag, and only Single sets it; Double adds nothing. The Font constructor
	/// throws ArgumentException for a size of 0 or less, which is the state left when no size text
	/// was given.
	/// </summary>
	public System.Drawing.Font ToFont() {
		System.Drawing.FontStyle fontStyle = System.Drawing.FontStyle.Regular;
		if (this.Bold) {
			fontStyle |= System.Drawing.FontStyle.Bold;
		}
		if (this.Italic) {
			fontStyle |= System.Drawing.FontStyle.Italic;
		}
		if (this.Underline == CellFont.Underlines.Single) {
			fontStyle |= System.Drawing.FontStyle.Underline;
		}
		return new System.Drawing.Font(this.FontName, this.FontSize, fontStyle, System.Drawing.GraphicsUnit.Point, this.CharSet);
	}
}

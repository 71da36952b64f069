/*
 * Holds one text string with its font, offsets, rotation angle, outline brush, optional annotation
 * and alignment. It defaults to 16-point Helvetica at zero offset and angle, with a black outline
 * brush at 50 percent opacity.
 */
using System;

internal class TextElement : CloneableBase {
	private string text;
	private PdfFont2 font;
	private float offsetX;
	private float offsetY;
	private float angle;
	private BrushBase outline;
	private Annotation4 annotation;
	private Alignment alignment;
	public TextElement(string text) {
		this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 16f);
		this.text = text;
		this.OffsetX = 0f;
		this.OffsetY = 0f;
		this.Angle = 0f;
		this.Outline = new SolidBrush2(new RgbColor(0, 0, 0)) {
			OpacityPercent = 50f
		};
		this.Annotation = null;
		this.Alignment = default(Alignment);
	}
	/// <summary>
	/// Clone copies values but shares the Font, Outline and Annotation objects with the source, so
	/// changing one of them affects both copies.
	/// </summary>
	public override object Clone() {
		return new TextElement(this.text) {
			OffsetX = this.OffsetX,
			OffsetY = this.OffsetY,
			Angle = this.Angle,
			Font = this.Font,
			Outline = this.Outline,
			Annotation = this.Annotation,
			Alignment = this.Alignment
		};
	}
	public string Text {
		get {
			return this.text;
		}
		set {
			// Null becomes an empty string here, but the constructor assigns text directly and
			// bypasses this mapping.
			this.text = value ?? "";
		}
	}
	public float OffsetX {
		get {
			return this.offsetX;
		}
		set {
			this.offsetX = value;
		}
	}
	public float OffsetY {
		get {
			return this.offsetY;
		}
		set {
			this.offsetY = value;
		}
	}
	public float Angle {
		get {
			return this.angle;
		}
		set {
			this.angle = value;
		}
	}
	public PdfFont2 Font {
		get {
			return this.font;
		}
		set {
			// A null font is rejected, and the constructor sets a font, so Font is never null.
			if (value == null) {
				throw new ArgumentNullException();
			} else {
				this.font = value;
			}
		}
	}
	public BrushBase Outline {
		get {
			return this.outline;
		}
		set {
			this.outline = value;
		}
	}
	public Annotation4 Annotation {
		get {
			return this.annotation;
		}
		set {
			this.annotation = value;
		}
	}
	public Alignment Alignment {
		get {
			return this.alignment;
		}
		set {
			this.alignment = value;
		}
	}
}

/*
 * Models an editable text form field whose state lives in a PDF dictionary (Properties) and whose
 * look is redrawn into appearance streams. Property setters write flag bits or dictionary entries
 * and then call Reset, which redraws border, background and text into a fresh appearance. Text
 * updates try to patch the existing appearance stream in place and fall back to drawing a new one.
 * The font and text color are kept in two fields, mirrored into the "DA" entry by
 * UpdateDefaultAppearance once an Owner is attached, and read back from "DS" or the owner's
 * catalog when a field is loaded from a dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

internal partial class TextField : FormField
{
	public override ElementKind2 Appearance
	{
		get
		{
			return ElementKind2.TextField;
		}
	}

	public bool Multiline
	{
		get
		{
			return this.IsFlagSet(13);
		}
		set
		{
			// The getter and setter use 1-based bit numbers, so bit 13 maps to mask 1 << 12 (4096)
			// in Flags3; Reset is needed because the multiline layout changes how the value is
			// drawn.
			this.SetFlag(13, value);
			this.Reset();
		}
	}

	public bool Password
	{
		get
		{
			return this.IsFlagSet(14);
		}
		set
		{
			this.SetFlag(14, value);
			this.Reset();
		}
	}

	public bool ReadOnly
	{
		get
		{
			return this.IsFlagSet(21);
		}
		set
		{
			this.SetFlag(21, value);
		}
	}

	public bool DoNotScroll
	{
		get
		{
			// Inverted storage: DoNotScroll is true when bit 23 is clear, and the setter clears
			// the bit to make it true; DoNotSpellCheck below works the same way with bit 24.
			return !this.IsFlagSet(23);
		}
		set
		{
			this.SetFlag(23, !value);
		}
	}

	public bool DoNotSpellCheck
	{
		get
		{
			return !this.IsFlagSet(24);
		}
		set
		{
			this.SetFlag(24, !value);
		}
	}

	public bool Comb
	{
		get
		{
			return this.IsFlagSet(25);
		}
		set
		{
			// The request is silently ignored unless a length limit exists and the field is
			// neither password nor multiline, since comb cells are sized as width / MaxLength.
			if (this.MaxLength == -1 || this.Password || this.Multiline)
			{
				return;
			}
			this.SetFlag(25, value);
			this.Reset();
		}
	}

	public bool RichText
	{
		get
		{
			return this.IsFlagSet(26);
		}
		set
		{
			this.SetFlag(26, value);
		}
	}

	public int MaxLength
	{
		get
		{
			// A missing "Q" entry reads as -1, which the rest of the class treats as "no length
			// limit".
			return (int)((this.Properties["Q"] as PdfNumber) ?? new PdfNumber(-1)).GetValue();
		}
		set
		{
			// Only -1 and non-negative values are accepted; -1 removes the entry so the getter
			// reports -1 again.
			if (value < -1)
			{
				throw new ArgumentOutOfRangeException();
			}
			if (value == -1)
			{
				this.Properties.Remove("Q");
			}
			else
			{
				this.Properties.Set("Q", new PdfNumber(value));
			}
			this.Reset();
		}
	}

	public PdfFont2 Font
	{
		get
		{
			return this.font;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			// Unsubscribing from the old font first keeps a replaced font from still triggering
			// OnFontChanged; the new font is subscribed only after "DA" and the appearance are
			// rebuilt.
			if (this.font != null)
			{
				this.font.SizeChanged -= this.OnFontChanged;
			}
			this.font = value;
			this.UpdateDefaultAppearance();
			this.Reset();
			this.font.SizeChanged += this.OnFontChanged;
		}
	}

	public ColorModel BorderColor
	{
		get
		{
			return this.textColor;
		}
		set
		{
			if (value == null)
			{
				throw new NullReferenceException();
			}
			this.textColor = value;
			this.UpdateDefaultAppearance();
			this.Reset();
		}
	}

	public Alignment3 Alignment
	{
		get
		{
			return AnnotationConverters.NumberToMultiplicity(this.Properties["DA"] as PdfNumber);
		}
		set
		{
			this.Properties.Set("Q", AnnotationConverters.MultiplicityToNumber(value));
			this.Reset();
		}
	}

	private string GetValueText()
	{
		// Looks for the value entry on this dictionary and, when absent, climbs a chain of linked
		// dictionaries until one holds it or the chain ends; returns an empty string when none is
		// found.
		PdfString value = this.Properties[ResourceStrings.DecodeString("", 58774)] as PdfString;
		if (value == null && this.Properties[ResourceStrings.DecodeString("", 60692)] != null)
		{
			PdfDictionary2 parent = this.Properties[ResourceStrings.DecodeString("", 60692)] as PdfDictionary2;
			while (parent[ResourceStrings.DecodeString("", 58774)] == null && parent[ResourceStrings.DecodeString("", 60692)] != null)
			{
				parent = parent[ResourceStrings.DecodeString("", 60692)] as PdfDictionary2;
			}
			value = parent[ResourceStrings.DecodeString("", 58774)] as PdfString;
		}
		if (value == null)
		{
			return "";
		}
		return value.GetText();
	}

	public string Text
	{
		get
		{
			return this.GetValueText();
		}
		set
		{
			// Null is treated as empty text. An unchanged value only triggers a redraw when "V" is
			// missing, so the appearance is still produced once.
			if (value == null)
			{
				value = "";
			}
			if (value == this.GetValueText())
			{
				if (this.Properties["V"] == null)
				{
					this.UpdateAppearance(value);
				}
				return;
			}
			if (this.Properties["DV"] == null || (this.Properties["Kids"] != null && this.Properties[ResourceStrings.DecodeString("", 61053)] != null))
			{
				// UpdateAppearance runs before "V" is written, so inside it this.Text still
				// returns the previous value and decides whether in-place rewriting is attempted.
				this.UpdateAppearance(value);
				this.Properties.Set("V", new PdfString(value));
				this.Properties.Set("DV", new PdfString(value));
				return;
			}
			this.UpdateAppearance(value);
			// Otherwise the value is stored on the first dictionary in the "DV" chain that has
			// "Kids" or has no further "DV" link.
			PdfDictionary2 parent = this.Properties["DV"] as PdfDictionary2;
			while (parent["Kids"] == null && parent["DV"] != null)
			{
				parent = (parent["DV"] as PdfDictionary2);
			}
			parent.Set("V", new PdfString(value));
			if (parent["Kids"] == null || !(this.Owner is NodeAccessor))
			{
				return;
			}
			// Other TextField widgets on any page of the owner that share this FullName are
			// redrawn too, so every widget of the same field shows the new value.
			NodeAccessor accessor = this.Owner as NodeAccessor;
			for (int i = 0; i < accessor.Count; i++)
			{
				Annotation page = accessor.GetItemAt(i);
				for (int j = 0; j < page.Children.Count; j++)
				{
					if (page.Children[j] is TextField)
					{
						TextField field = (TextField)page.Children[j];
						if (field != this && field.FullName == this.FullName)
						{
							field.UpdateAppearance(value);
						}
					}
				}
			}
		}
	}

	public PageRotation Rotation
	{
		get
		{
			return this.Fill.Margin;
		}
		set
		{
			// Rotation swaps content width and height and selects the matrix in GetRotationMatrix,
			// so the appearance must be rebuilt.
			this.Fill.Margin = value;
			this.Reset();
		}
	}

	public TextField(float left, float top, float width, float height, string name) : base(left, top, width, height, name, null)
	{
		// New fields start with standard Helvetica 12 and black for both text and border (EndCap);
		// Reset then builds the first appearance.
		this.Properties.Set("DA", new PdfName("/Helv 12 Tf 0 g"));
		this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
		this.font.SizeChanged += this.OnFontChanged;
		this.textColor = new RgbColor(0, 0, 0);
		this.EndCap = new RgbColor(0, 0, 0);
		this.Reset();
	}

	public TextField(System.Drawing.RectangleF bounds, string name) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name)
	{
	}

	internal TextField(PdfDictionary2 dictionary, Context context) : this(dictionary, context, true)
	{
	}

	/// <summary>
	/// loadAppearance is false when CreateFor builds a copy, because the copy's font and color are
	/// assigned directly afterwards.
	/// </summary>
	internal TextField(PdfDictionary2 dictionary, Context context, bool loadAppearance) : base(dictionary, context)
	{
		if (loadAppearance)
		{
			this.LoadDefaultAppearance();
		}
	}

	internal override LayoutElement CreateFor(Context context, Annotation page)
	{
		// A field already on a page cannot also belong to another one, so a copy is made with its
		// own dictionary; "Q", "DA" and "V" are cloned rather than shared.
		Annotation currentPage = this.Page;
		if (currentPage != null)
		{
			PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
			FormField.CopyDictionaryEntries(this.Properties, properties);
			string[] keys = new string[]
			{
				"Q",
				"DA",
				"V"
			};
			for (int i = 0; i < keys.Length; i++)
			{
				PdfObject value = this.Properties[keys[i]];
				if (value != null)
				{
					properties.Set(keys[i], value.Clone());
				}
			}
			TextField copy = new TextField(properties, context, false);
			copy.AttachToPage(this.Page, false);
			copy.AttachToPage(page, true);
			// The copy shares this font object and subscribes its own handler, so a size change on
			// the font resets both widgets.
			copy.font = this.font;
			copy.font.SizeChanged += copy.OnFontChanged;
			copy.textColor = this.textColor;
			copy.UpdateDefaultAppearance();
			FormField.CopyAppearanceState(this, copy);
			return copy;
		}
		this.AttachToPage(page, true);
		this.Attach(context);
		return this;
	}

	internal override void Attach(Context context)
	{
		Context owner = context;
		// Owner must be set before UpdateDefaultAppearance, which needs it to resolve the font
		// name; each brush and appearance that is set is then propagated to the new context.
		this.Owner = owner;
		this.UpdateDefaultAppearance();
		if (this.FillBrush != null)
		{
			this.FillBrush.Propagate(context);
		}
		if (this.LineBrush != null)
		{
			this.LineBrush.Propagate(context);
		}
		if (this.TextBrush != null)
		{
			this.TextBrush.Propagate(context);
		}
		if (this.ShadowBrush != null)
		{
			this.ShadowBrush.Propagate(context);
		}
		if (this.HighlightBrush != null)
		{
			this.HighlightBrush.Propagate(context);
		}
		if (this.HoverBrush != null)
		{
			this.HoverBrush.Propagate(context);
		}
		if (this.PressedBrush != null)
		{
			this.PressedBrush.Propagate(context);
		}
		if (this.DisabledBrush != null)
		{
			this.DisabledBrush.Propagate(context);
		}
		if (this.FocusBrush != null)
		{
			this.FocusBrush.Propagate(context);
		}
		if (this.SelectedBrush != null)
		{
			this.SelectedBrush.Propagate(context);
		}
		if (this.NormalAppearance != null)
		{
			this.NormalAppearance.Propagate(context);
		}
		if (this.RollOverAppearance != null)
		{
			this.RollOverAppearance.Propagate(context);
		}
		if (this.DownAppearance != null)
		{
			this.DownAppearance.Propagate(context);
		}
		if (this.AlternateAppearance != null)
		{
			this.AlternateAppearance.Propagate(context);
		}
		if (this.BackgroundBrush != null)
		{
			this.BackgroundBrush.Propagate(context);
		}
	}

	internal override void Reset()
	{
		// Draws in the order border, background, value on a canvas sized by content width and
		// height, and replaces the whole "AP" entry with a new dictionary.
		PdfDictionary2 appearance = new PdfDictionary2();
		PageTemplate template = new PageTemplate(this.GetContentWidth(), this.GetContentHeight(), this.GetRotationMatrix());
		this.DrawBorder(template);
		this.DrawBackground(template);
		this.DrawValue(template);
		appearance.Set("AP", template.GetDocument());
		this.Properties.Set("AP", appearance);
	}

	private void UpdateAppearance(string text)
	{
		// Three paths: no "AP" yet creates one holding a new "N" stream; an existing "N" stream
		// with non-empty current text is patched in place; anything else gets a freshly drawn "N".
		PdfDictionary2 appearance = (PdfDictionary2)this.Properties["AP"];
		if (appearance == null)
		{
			appearance = new PdfDictionary2();
			PdfStream value = this.CreateAppearanceStream(text);
			appearance.Set("N", value);
			this.Properties.Set("AP", appearance);
			return;
		}
		PdfObject normal = appearance["N"];
		if (normal != null && normal is PdfStream && this.Text != "")
		{
			this.RewriteAppearance(normal, text, appearance);
			return;
		}
		PdfStream value2 = this.CreateAppearanceStream(text);
		appearance.Set("N", value2);
	}

	private PdfStream CreateAppearanceStream(string text)
	{
		// Same drawing order as Reset but with the given text and compact resources, returning the
		// stream instead of storing it.
		PageTemplate template = new PageTemplate(this.GetContentWidth(), this.GetContentHeight(), this.GetRotationMatrix());
		template.Resources.Compact = true;
		this.DrawBorder(template);
		this.DrawBackground(template);
		this.DrawText(template, text);
		return template.GetDocument();
	}

	private void RewriteAppearance(PdfObject current, string text, PdfDictionary2 appearance)
	{
		// fontSize stays 0 unless the field uses automatic sizing (font size 0), in which case the
		// fitted size is passed so the rewrite uses it.
		float fontSize = 0f;
		PdfFont2 displayFont = this.Font;
		if (this.Font.Size == 0f)
		{
			displayFont = this.FitSingleLineFont(text);
			fontSize = displayFont.Size;
		}
		if (current == null || !(current is PdfStream))
		{
			return;
		}
		PdfStream stream = current as PdfStream;
		// For right alignment the offset is width minus both border thicknesses minus the text
		// width; e.g. width 100, thickness 1, text 30 wide gives 68. Other alignments pass -1.
		float offset = -1f;
		if (this.Alignment == Alignment3.Right)
		{
			offset = base.Width11 - this.Outline.Thickness * 2f - displayFont.MeasureWidth(text);
		}
		if (DataFormatting.RewriteDocumentText(stream, text, fontSize, offset))
		{
			return;
		}
		// When the existing stream cannot be rewritten, a new stream is drawn from scratch.
		stream = this.CreateAppearanceStream(text);
		appearance.Set("V", stream);
	}

	private void DrawBackground(PageTemplate template)
	{
		// With no StartCap color no background is painted and the canvas stays transparent.
		if (this.StartCap != null)
		{
			ShapeBase brush = new SolidFillShape(this.StartCap);
			template.FillRectBounds(brush, new System.Drawing.RectangleF(0f, 0f, this.GetContentWidth(), this.GetContentHeight()));
		}
	}

	private void DrawBorder(PageTemplate template)
	{
		if (this.EndCap == null)
		{
			return;
		}
		ShapeBase2 pen = new PathShape2(this.EndCap);
		pen.LineWidth = this.Outline.Thickness;
		if (this.Outline.Units == Placement.Underline)
		{
			// Underline style draws a single line instead of a box, inset by half the pen width so
			// the stroke stays inside the canvas.
			template.StrokeLine(pen, 0f, this.GetContentHeight() - pen.LineWidth / 2f, this.GetContentWidth(), this.GetContentHeight() - pen.LineWidth / 2f);
			return;
		}
		System.Drawing.RectangleF bounds = new System.Drawing.RectangleF(pen.LineWidth / 2f, pen.LineWidth / 2f, this.GetContentWidth() - pen.LineWidth, this.GetContentHeight() - pen.LineWidth);
		if (this.Outline.Units == Placement.Dashed)
		{
			pen.Fill = this.Outline.Dimensions;
		}
		template.StrokeRectBounds(pen, bounds);
		if (this.Outline.Units == Placement.Beveled)
		{
			// Beveled borders add two mid-gray lines offset by 1.5 times the thickness inside the
			// outline.
			ShapeBase2 shadow = new PathShape2(new RgbColor(128, 128, 128));
			shadow.LineWidth = this.Outline.Thickness;
			template.StrokeLine(shadow, shadow.LineWidth, 1.5f * shadow.LineWidth, base.Width11 - shadow.LineWidth, 1.5f * shadow.LineWidth);
			template.StrokeLine(shadow, 1.5f * shadow.LineWidth, 1.5f * shadow.LineWidth, 1.5f * shadow.LineWidth, this.GetContentHeight() - shadow.LineWidth);
		}
		if (this.Outline.Units == Placement.Beveled || this.Outline.Units == Placement.Inset)
		{
			// Beveled and inset styles add a light-gray filled polygon, its corners stepped inward
			// by one and two border thicknesses.
			float width = this.Outline.Thickness;
			PathBuilder path = new PathBuilder();
			path.MoveTo(width, this.GetContentHeight() - width);
			path.LineTo(2f * width, this.GetContentHeight() - 2f * width);
			path.LineTo(base.Width11 - 2f * width, this.GetContentHeight() - 2f * width);
			path.LineTo(this.GetContentWidth() - 2f * width, 2f * width);
			path.LineTo(this.GetContentWidth() - width, width);
			path.LineTo(this.GetContentWidth() - width, this.GetContentHeight() - width);
			path.ClosePath();
			ShapeBase brush = new SolidFillShape(new RgbColor(192, 192, 192));
			template.FillPath(brush, path);
		}
	}

	private void UpdateDefaultAppearance()
	{
		// Does nothing until an Owner, a font and a color all exist, since the font resource name
		// comes from the owner.
		Context owner = this.Owner;
		if (owner != null)
		{
			PdfFont2 currentFont = this.font;
			if (currentFont != null)
			{
				ColorModel color = this.textColor;
				if (color != null)
				{
					string fontName = this.Owner.DescribeFont(this.font);
					string text = string.Concat(new string[]
					{
						"/",
						fontName,
						" ",
						DataFormatting.FormatInvariant(this.font.Size),
						" Tf ",
						this.textColor.ToString()
					});
					// The color operator follows the component count: 1 appends g, 3 appends rg, 4
					// appends k; any other count gets no operator.
					switch (this.textColor.Space.Count)
					{
					case 1:
						text += " g";
						break;
					case 3:
						text += " rg";
						break;
					case 4:
						text += " k";
						break;
					}
					this.Properties.Set("DA", new PdfString(Encoding.ASCII.GetBytes(text), false));
					return;
				}
			}
		}
	}

	private bool IsFlagSet(byte bit)
	{
		// bit is 1-based: bit 14 tests mask 1 << 13 (8192).
		return ((base.Flags3 >> bit - 1) & 1U) != 0U;
	}

	private void SetFlag(byte bit, bool value)
	{
		if (value)
		{
			this.Flags3 = (base.Flags3 | 1U << bit - 1);
			return;
		}
		// XOR with all ones inverts the single-bit mask, so only the requested bit is cleared.
		this.Flags3 = (base.Flags3 & (uint.MaxValue ^ 1U << bit - 1));
	}

	private void DrawValue(PageTemplate template)
	{
		this.DrawText(template, this.Text);
	}

	private void DrawText(PageTemplate template, string text)
	{
		if (!string.IsNullOrEmpty(text))
		{
			template.BeginMarkedContent();
			// Moves the origin up by the content height before any text layout method runs.
			template.ConcatMatrix(1f, 0f, 0f, 1f, 0f, this.GetContentHeight());
			text = this.MaskText(text);
			if (this.Multiline)
			{
				this.DrawMultilineText(text, template);
			}
			else
			{
				// The comb branch repeats the Comb setter's conditions, so a stored comb bit is
				// ignored if the length limit was later removed or password was turned on.
				if (this.MaxLength != -1 && !this.Password && !this.Multiline && this.Comb)
				{
					this.DrawCombText(text, template);
				}
				else
				{
					this.DrawSingleLineText(text, template);
				}
			}
			template.EndMarkedLayer();
		}
	}

	private string MaskText(string text)
	{
		// Truncation runs before masking; e.g. MaxLength 4 and "secret" give "secr", and with
		// Password set the result is "****".
		if (this.MaxLength != -1 && text.Length > this.MaxLength)
		{
			text = text.Substring(0, this.MaxLength);
		}
		if (this.Password)
		{
			return new string('*', text.Length);
		}
		return text;
	}

	private void DrawCombSeparators(PageTemplate template)
	{
		if (this.EndCap != null)
		{
			// MaxLength - 1 lines split the width into equal cells; e.g. width 100 and MaxLength 5
			// give lines at 20, 40, 60 and 80.
			float cellWidth = this.GetContentWidth() / MaxLength;
			ShapeBase2 pen = new PathShape2(this.EndCap);
			if (this.Outline.Units == Placement.Dashed)
			{
				pen.Fill = new DashPattern(new float[]
				{
					3f
				});
			}
			float x = 0f;
			for (int i = 1; i < this.MaxLength; i++)
			{
				x += cellWidth;
				template.StrokeLine(pen, x, 0f, x, this.Height10);
			}
		}
	}

	private void DrawCombText(string text, PageTemplate template)
	{
		if (this.Outline.Units == Placement.Dashed || this.Outline.Units == Placement.Solid)
		{
			this.DrawCombSeparators(template);
		}
		float x = 0f;
		float y = 0f;
		float height = this.GetContentHeight();
		float cellWidth = this.GetContentWidth() / MaxLength;
		if (this.Alignment == Alignment3.Right)
		{
			// MaskText has already cut the text to MaxLength, so the start offset is never
			// negative. Centering uses integer division: MaxLength 5 and 2 characters start 1 cell
			// in, not 1.5.
			x = (this.MaxLength - text.Length) * cellWidth;
		}
		else if (this.Alignment == Alignment3.Center)
		{
			x = (this.MaxLength - text.Length) / 2 * cellWidth;
		}
		StyleSettings style = new StyleSettings();
		style.Mode = TextAlignment2.Center;
		style.Border = VerticalAlignment2.Center;
		ShapeBase brush = new SolidFillShape(this.BorderColor);
		PdfFont2 displayFont = (this.Font.Size == 0f) ? this.FitSingleLineFont(text) : this.Font;
		for (int i = 0; i < text.Length; i++)
		{
			// Each character is centered horizontally and vertically inside its own cell.
			template.ShowFormattedTextInRect(new string(text[i], 1), displayFont, brush, new System.Drawing.RectangleF(x, y, cellWidth, height), style);
			x += cellWidth;
		}
	}

	private PdfFont2 FitSingleLineFont(string text)
	{
		int maxWidth = (int)this.Width11;
		float step = 0.5f;
		// The starting size is the inner height divided by 1.42; e.g. height 20 and Weight 1 give
		// about 12.68. It then shrinks in 0.5 steps until the text fits the integer width or the
		// size is no longer above 4.5.
		float height = this.Height10 - this.Weight * 2;
		PdfFont2 fitted = new PdfFont2(this.Font.Backend);
		fitted.Size = height / 1.42f;
		fitted.IsEmbeddable = this.Font.IsEmbeddable;
		fitted.IsSubsettable = this.Font.IsSubsettable;
		fitted.Bold = this.Font.Bold;
		fitted.Italic = this.Font.Italic;
		while (fitted.MeasureWidth(text) > maxWidth && fitted.Size > 4f + step)
		{
			fitted.Size -= step;
		}
		return fitted;
	}

	private PdfFont2 FitMultilineFont(string text)
	{
		PdfFont2 fitted = new PdfFont2(this.Font.Name, 12f, this.Font.IsEmbeddable, this.Font.IsSubsettable, this.Font.Bold, this.Font.Italic);
		float step = 0.5f;
		// Starts at 12 and shrinks in 0.5 steps while the wrapped line count exceeds floor(height
		// / line height / 1.7), with the same 4.5 floor as the single-line fit.
		while (this.CountLines(text, fitted) > Math.Floor(this.Height10 / fitted.GetLineHeight() / 1.7) && fitted.Size > 4f + step)
		{
			fitted.Size -= step;
		}
		return fitted;
	}

	private int CountLines(string text, PdfFont2 measureFont)
	{
		int lineCount = 0;
		int maxWidth = (int)this.Width11;
		// Newline-separated parts are counted separately and summed, so an empty part between two
		// newlines still counts as one line.
		string[] parts = text.Split(new char[]
		{
			'\n'
		});
		if (parts.Length > 1)
		{
			for (int i = 0; i < parts.Length; i++)
			{
				lineCount += this.CountLines(parts[i], measureFont);
			}
			return lineCount;
		}
		parts = text.Split(new char[]
		{
			' '
		});
		if (parts.Length > 1)
		{
			int start = 0;
			while (start < parts.Length)
			{
				// Greedy word wrap: from each start word the longest run that fits is taken; a
				// single word wider than the field becomes a line of its own.
				int end = parts.Length;
				for (; end > 0; end--)
				{
					StringBuilder stringBuilder = new StringBuilder();
					for (int i = start; i < end; i++)
					{
						stringBuilder.Append(parts[i]);
						if (i < end - 1)
						{
							stringBuilder.Append(' ');
						}
					}
					if (measureFont.MeasureWidth(stringBuilder.ToString()) <= maxWidth)
					{
						break;
					}
				}
				if (end <= start)
				{
					end = start + 1;
				}
				start = end;
				lineCount++;
			}
			return lineCount;
		}
		int index = 0;
		do
		{
			StringBuilder stringBuilder = new StringBuilder();
			// Without spaces the text is cut by characters; the character that first makes the
			// width reach the limit stays on the current line. An empty string still counts as one
			// line.
			while ((stringBuilder.Length == 0 || measureFont.MeasureWidth(stringBuilder.ToString()) < maxWidth) && index < text.Length)
			{
				stringBuilder.Append(text[index]);
				index++;
			}
			lineCount++;
		}
		while (index < text.Length);
		return lineCount;
	}

	private void DrawSingleLineText(string text, PageTemplate template)
	{
		// Padding is twice the border thickness, doubled again for inset and beveled borders; e.g.
		// thickness 1, beveled gives 4.
		float padding = this.Outline.Thickness * 2f;
		if (this.Outline.Units == Placement.Inset || this.Outline.Units == Placement.Beveled)
		{
			padding *= 2f;
		}
		PdfFont2 displayFont = (this.Font.Size == 0f) ? this.FitSingleLineFont(text) : this.Font;
		StyleSettings style = new StyleSettings();
		style.Border = VerticalAlignment2.Center;
		float y = this.GetContentHeight() / 2f - displayFont.GetLineHeight() / 2f;
		if (this.Alignment == Alignment3.Left)
		{
			style.Mode = TextAlignment2.Left;
			template.ShowFormattedText(text, displayFont, new SolidFillShape(this.BorderColor), padding, y, style);
			return;
		}
		if (this.Alignment == Alignment3.Center)
		{
			// Center and right alignment apply only when the text is no wider than content width -
			// 4 * padding + 1 (100 - 16 + 1 = 85 for the example above); wider text falls back to
			// left alignment so its start stays visible.
			if (displayFont.MeasureWidth(text) <= this.GetContentWidth() - 4f * padding + 1f)
			{
				style.Mode = TextAlignment2.Center;
				template.ShowFormattedTextInRect(text, displayFont, new SolidFillShape(this.BorderColor), new System.Drawing.RectangleF(0f, 0f, this.GetContentWidth(), this.GetContentHeight()), style);
				return;
			}
			style.Mode = TextAlignment2.Left;
			template.ShowFormattedText(text, displayFont, new SolidFillShape(this.BorderColor), padding, y, style);
			return;
		}
		// An alignment outside these three values draws no text.
		if (this.Alignment == Alignment3.Right)
		{
			if (displayFont.MeasureWidth(text) <= this.GetContentWidth() - 4f * padding + 1f)
			{
				style.Mode = TextAlignment2.Right;
				template.ShowFormattedTextInRect(text, displayFont, new SolidFillShape(this.BorderColor), new System.Drawing.RectangleF(padding, 0f, this.GetContentWidth() - 2f * padding, this.GetContentHeight()), style);
				return;
			}
			style.Mode = TextAlignment2.Left;
			template.ShowFormattedText(text, displayFont, new SolidFillShape(this.BorderColor), padding, y, style);
		}
	}

	private void DrawMultilineText(string text, PageTemplate template)
	{
		float padding = this.Outline.Thickness * 2f;
		if (this.Outline.Units == Placement.Inset || this.Outline.Units == Placement.Beveled)
		{
			padding *= 2f;
		}
		PdfFont2 displayFont = (this.Font.Size == 0f) ? this.FitMultilineFont(text) : this.Font;
		StyleSettings style = new StyleSettings();
		style.Border = VerticalAlignment2.Top;
		if (this.Alignment == Alignment3.Center)
		{
			style.Mode = TextAlignment2.Center;
		}
		else if (this.Alignment == Alignment3.Left)
		{
			style.Mode = TextAlignment2.Left;
		}
		else if (this.Alignment == Alignment3.Right)
		{
			style.Mode = TextAlignment2.Right;
		}
		// Text is top-aligned in a rectangle inset by the padding, with an extra 2.5 units of
		// offset from the top edge.
		template.ShowFormattedTextInRect(text, displayFont, new SolidFillShape(this.BorderColor), new System.Drawing.RectangleF(padding, padding + 2.5f, this.GetContentWidth() - 2f * padding, this.GetContentHeight() - 2f * padding), style);
	}

	private void LoadDefaultAppearance()
	{
		// Without an Owner nothing is loaded and the font and color fields are left unchanged.
		Context owner = this.Owner;
		if (owner != null)
		{
			byte[] data = null;
			// The field's own "DS" string is preferred over the owner's font catalog; when neither
			// exists the defaults are Helvetica 12 and black.
			PdfString appearance = this.Properties["DS"] as PdfString;
			if (appearance != null)
			{
				data = appearance.GetBytes();
			}
			else
			{
				PdfString catalog = this.Owner.GetFontCatalog();
				if (catalog != null)
				{
					data = catalog.GetBytes();
				}
			}
			if (data == null)
			{
				this.textColor = new RgbColor(0, 0, 0);
				this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
				this.font.SizeChanged += this.OnFontChanged;
				return;
			}
			// All content operators are parsed first so the font and color readers can each scan
			// the complete list.
			ContentParser parser = new ContentParser(new MemoryStream(data));
			List<IContentOperator> operators = new List<IContentOperator>();
			IContentOperator contentOperator;
			while ((contentOperator = parser.ReadOperation()) != null)
			{
				operators.Add(contentOperator);
			}
			this.ApplyFontOperators(operators);
			this.ApplyColorOperators(operators);
		}
	}

	private float GetContentHeight()
	{
		// At 90 or 270 degrees the drawing canvas is the field turned sideways, so width and
		// height trade places.
		if (this.Rotation == PageRotation.Rotate90 || this.Rotation == PageRotation.Rotate270)
		{
			return base.Width11;
		}
		return base.Height10;
	}

	private float GetContentWidth()
	{
		if (this.Rotation == PageRotation.Rotate90 || this.Rotation == PageRotation.Rotate270)
		{
			return base.Height10;
		}
		return base.Width11;
	}

	private float[] GetRotationMatrix()
	{
		// Returns the six numbers of a 2D affine matrix for the appearance canvas; any rotation
		// not listed gets the identity.
		switch (this.Rotation)
		{
		case PageRotation.Rotate180:
			return new float[]
			{
				-1f,
				0f,
				0f,
				-1f,
				0f,
				0f
			};
		case PageRotation.Rotate90:
			return new float[]
			{
				0f,
				1f,
				-1f,
				0f,
				base.Width11,
				0f
			};
		case PageRotation.Rotate270:
			return new float[]
			{
				0f,
				-1f,
				1f,
				0f,
				base.Width11,
				0f
			};
		default:
			return new float[]
			{
				1f,
				0f,
				0f,
				1f,
				0f,
				0f
			};
		}
	}

	private void OnFontChanged(object sender)
	{
		// Redraws the appearance and rewrites "DA" so both reflect the new font size.
		this.Reset();
		this.UpdateDefaultAppearance();
	}

	/// <summary>
	/// May be shared with copies made by CreateFor, each of which subscribes to its SizeChanged
	/// event.
	/// </summary>
	private PdfFont2 font;

	/// <summary>
	/// Used for the text brush and returned by BorderColor; written into "DA" by
	/// UpdateDefaultAppearance.
	/// </summary>
	private ColorModel textColor;

	private void ApplyFontOperators(List<IContentOperator> operators)
	{
		this.font = DefaultAppearance.ReadFont(operators, this.Owner);
		// The font read from the operators replaces the field, so the size-change handler is
		// subscribed on the new object.
		this.font.SizeChanged += this.OnFontChanged;
	}

	private void ApplyColorOperators(List<IContentOperator> operators)
	{
		this.textColor = DefaultAppearance.ReadColor(operators);
	}
}

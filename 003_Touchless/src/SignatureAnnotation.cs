/*
 * Signature annotation that generates its own normal appearance: a framed box listing signer name,
 * date, reason and note. The constructors set dictionary entries, flags and drawing defaults, then
 * call UpdateAppearance, which renders into an ImageContent and stores the result as "AP" with key
 * "N". The signature dictionary is attached as "V" afterwards, or a given appearance dictionary
 * replaces "AP". CreateCopy either adopts this instance into a page or clones its dictionary into
 * a new instance. SetDocument rebinds every brush and appearance to a document.
 */
using Bytescout.PDF;
using System;
using System.Drawing;
using System.Text;

internal class SignatureAnnotation : Annotation3
{
	/// <summary>
	/// font, textColor and drawFrame are set only by the bounds-taking constructors. The
	/// dictionary-based ones leave them null or false.
	/// </summary>
	private PdfFont2 font;

	private ColorModel textColor;

	private bool drawFrame;

	private string signerName;

	private string reason;

	private string location;

	private string note;

	/// <summary>
	/// When null, DrawSignatureText prints the current time on each redraw.
	/// </summary>
	private DateTime? signingDate;

	public override AnnotationType Type
	{
		get
		{
			return AnnotationType.Signature;
		}
	}

	/// <summary>
	/// Zero-size bounds with drawFrame false, so UpdateAppearance stores an empty "N" stream. 132
	/// is 128 + 4, which sets bits 8 and 3.
	/// </summary>
	public SignatureAnnotation(string name, PdfDictionary2 signature) : base(0f, 0f, 0f, 0f, name, null)
	{
		base.Properties.Set("Type", new PdfName("Annot"));
		this.Flags = 132u;
		this.UpdateAppearance();
		base.Properties.Set("V", signature);
	}

	public SignatureAnnotation(float left, float top, float right, float bottom, string name, PdfDictionary2 appearance) : base(left, top, right, bottom, name, null)
	{
		// UpdateAppearance writes a generated "AP" first, and the caller's dictionary then
		// replaces it, so the caller's dictionary wins.
		base.Properties.Set("SubType", new PdfName("Widget"));
		this.Flags = 132u;
		this.drawFrame = true;
		this.font = new PdfFont2(StandardFonts.Helvetica, 12f);
		this.textColor = new RgbColor(0, 0, 0);
		this.FillStyle = new RgbColor(0, 0, 0);
		this.UpdateAppearance();
		base.Properties.Set("AP", appearance);
	}

	/// <summary>
	/// Captures DateTime.Now once at construction, so redraws keep that date.
	/// </summary>
	public SignatureAnnotation(float left, float top, float right, float bottom, string name, PdfDictionary2 signature, string reason, string location, string note) : this(left, top, right, bottom, name, signature, reason, location, note, new DateTime?(DateTime.Now))
	{
	}

	public SignatureAnnotation(float left, float top, float right, float bottom, string name, PdfDictionary2 signature, string reason, string location, string note, DateTime? date) : base(left, top, right, bottom, name, null)
	{
		base.Properties.Set("Type", new PdfName("Sig"));
		this.Flags = 132u;
		// The cast throws if "Name" is present but is not a PdfString. The loop body runs at most
		// once.
		PdfString text = (PdfString)signature["Name"];
		while (text != null)
		{
			this.signerName = text.ToString();
			break;
		}
		this.reason = reason;
		this.location = location;
		this.note = note;
		// A null date leaves signingDate null.
		while (date != null)
		{
			this.signingDate = new DateTime?(date.Value);
			break;
		}
		this.drawFrame = true;
		this.font = new PdfFont2(StandardFonts.Helvetica, 12f);
		this.textColor = new RgbColor(0, 0, 0);
		this.FillStyle = new RgbColor(0, 0, 0);
		// Runs after all fields are set so the drawn text reflects them. "V" is attached
		// afterwards.
		this.UpdateAppearance();
		base.Properties.Set("V", signature);
	}

	internal SignatureAnnotation(PdfDictionary2 objectDictionary, PdfDocument3 document) : base(objectDictionary, document)
	{
	}

	internal override AnnotationBase CreateCopy(PdfDocument3 document, Page page)
	{
		// An annotation without a page is attached and rebound in place, and the same instance is
		// returned. Otherwise a new instance is built from exported properties plus the appearance
		// data. Among the private fields only font is carried over, so the copy's drawFrame is
		// false and a later UpdateAppearance on it writes an empty stream.
		Page currentPage = base.Page;
		if (currentPage == null)
		{
			this.AttachPage(page, false);
			this.SetDocument(document);
			return this;
		}
		PdfDictionary2 objectDictionary = AnnotationSerializer.ExportProperties(base.Properties);
		Annotation3.CopyAppearanceData(base.Properties, objectDictionary);
		SignatureAnnotation copy = new SignatureAnnotation(objectDictionary, document);
		copy.AttachPage(base.Page, false);
		copy.AttachPage(page, true);
		copy.font = this.font;
		Annotation3.CopyTo(this, copy);
		return copy;
	}

	internal override void SetDocument(PdfDocument3 document)
	{
		// The appearance getters may lazily load from "AS" before being rebound.
		base.Document = document;
		if (this.FillBrush != null)
		{
			this.FillBrush.SetDocument(document);
		}
		if (this.StrokeBrush != null)
		{
			this.StrokeBrush.SetDocument(document);
		}
		if (this.TextBrush != null)
		{
			this.TextBrush.SetDocument(document);
		}
		if (this.ShadowBrush != null)
		{
			this.ShadowBrush.SetDocument(document);
		}
		if (this.GlowBrush != null)
		{
			this.GlowBrush.SetDocument(document);
		}
		if (this.HighlightBrush != null)
		{
			this.HighlightBrush.SetDocument(document);
		}
		if (this.BorderBrush != null)
		{
			this.BorderBrush.SetDocument(document);
		}
		if (this.HoverBrush != null)
		{
			this.HoverBrush.SetDocument(document);
		}
		if (this.PressedBrush != null)
		{
			this.PressedBrush.SetDocument(document);
		}
		if (this.DisabledBrush != null)
		{
			this.DisabledBrush.SetDocument(document);
		}
		if (this.NormalAppearance != null)
		{
			this.NormalAppearance.SetDocument(document);
		}
		if (this.RolloverAppearance != null)
		{
			this.RolloverAppearance.SetDocument(document);
		}
		if (this.DownAppearance != null)
		{
			this.DownAppearance.SetDocument(document);
		}
		if (this.AlternateAppearance != null)
		{
			this.AlternateAppearance.SetDocument(document);
		}
		if (this.DefaultBrush != null)
		{
			this.DefaultBrush.SetDocument(document);
		}
	}

	internal override void UpdateAppearance()
	{
		// Identity matrix. When drawFrame is set the order is frame, then a fill over the full
		// box, then text. The whole "AP" dictionary is replaced, discarding any other keys.
		PdfDictionary2 appearance = new PdfDictionary2();
		ImageContent content = new ImageContent(this.Width2, this.Height2, new float[]
		{
			1f,
			0f,
			0f,
			1f,
			0f,
			0f
		});
		bool flag = this.drawFrame;
		if (flag)
		{
			this.DrawFrame(content);
			this.DrawFill(content);
			this.DrawSignatureText(content);
		}
		appearance.Set("N", content.GetContent());
		base.Properties.Set("AP", appearance);
	}

	private void DrawFill(ImageContent content)
	{
		bool flag = this.StrokeStyle != null;
		if (flag)
		{
			BrushBase image = new SolidBrush2(this.StrokeStyle);
			content.FillRectangle(image, new System.Drawing.RectangleF(0f, 0f, this.Width2, this.Height2));
		}
	}

	private void DrawFrame(ImageContent content)
	{
		// Repeats Annotation3.DrawBorder step for step.
		ColorModel fillStyle = this.FillStyle;
		if (fillStyle == null)
		{
			return;
		}
		Annotation4 pen = new PathSink(this.FillStyle);
		pen.LineWidth = this.GraphicsState.Thickness;
		if (this.GraphicsState.LineEnding == BorderStyleKind.Underline)
		{
			content.StrokeLine(pen, 0f, this.Height2 - pen.LineWidth / 2f, this.Width2, this.Height2 - pen.LineWidth / 2f);
			return;
		}
		System.Drawing.RectangleF rect = new System.Drawing.RectangleF(pen.LineWidth / 2f, pen.LineWidth / 2f, this.Width2 - pen.LineWidth, this.Height2 - pen.LineWidth);
		if (this.GraphicsState.LineEnding == BorderStyleKind.Dashed)
		{
			pen.DashPattern = this.GraphicsState.DashPattern;
		}
		content.StrokeRectangle(pen, rect);
		if (this.GraphicsState.LineEnding == BorderStyleKind.Inset)
		{
			Annotation4 shadowPen = new PathSink(new RgbColor(128, 128, 128));
			shadowPen.LineWidth = this.GraphicsState.Thickness;
			content.StrokeLine(shadowPen, shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, this.Width2 - shadowPen.LineWidth, 1.5f * shadowPen.LineWidth);
			content.StrokeLine(shadowPen, 1.5f * shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, 1.5f * shadowPen.LineWidth, this.Height2 - shadowPen.LineWidth);
		}
		if (this.GraphicsState.LineEnding != BorderStyleKind.Inset && this.GraphicsState.LineEnding != BorderStyleKind.Beveled)
		{
			return;
		}
		float thickness = this.GraphicsState.Thickness;
		GraphicsPath2 path = new GraphicsPath2();
		path.MoveTo(thickness, this.Height2 - thickness);
		path.LineTo(2f * thickness, this.Height2 - 2f * thickness);
		path.LineTo(this.Width2 - 2f * thickness, this.Height2 - 2f * thickness);
		path.LineTo(this.Width2 - 2f * thickness, 2f * thickness);
		path.LineTo(this.Width2 - thickness, thickness);
		path.LineTo(this.Width2 - thickness, this.Height2 - thickness);
		path.CloseFigure();
		BrushBase shadingFill = new SolidBrush2(new RgbColor(192, 192, 192));
		content.FillPath(shadingFill, path);
	}

	private void DrawSignatureText(ImageContent content)
	{
		StringBuilder stringBuilder = new StringBuilder();
		// Lines are joined with CRLF, and the note comes last without one. Location is stored but
		// never drawn. The date line is always present, so the text is never empty. The date uses
		// ToString's current-culture format.
		bool flag0 = this.signerName != null && this.signerName != "";
		if (flag0)
		{
			stringBuilder.Append("Name: " + this.signerName + "\r\n");
		}
		if (this.signingDate == null)
		{
			stringBuilder.Append("Date: " + DateTime.Now.ToString() + "\r\n");
		}
		else
		{
			stringBuilder.Append("Date: " + this.signingDate.ToString() + "\r\n");
		}
		bool flag = this.reason != null && this.reason != "";
		if (flag)
		{
			stringBuilder.Append("Reason: " + this.reason + "\r\n");
		}
		bool flag2 = this.note != null && this.note != "";
		if (flag2)
		{
			stringBuilder.Append("Note: " + this.note);
		}
		string text2 = stringBuilder.ToString();
		bool flag3 = !string.IsNullOrEmpty(text2);
		if (flag3)
		{
			content.RestartLayer();
			// Translates the origin by Height2 inside its own layer before drawing the text.
			content.ApplyMatrix(1f, 0f, 0f, 1f, 0f, this.Height2);
			this.DrawText(text2, content);
			content.EndLayer();
		}
	}

	private void DrawText(string text, ImageContent content)
	{
		// The padding is twice the thickness, doubled again for Beveled or Inset. With thickness 1
		// and Inset, num = 4, so the rectangle is (4, 6.5, W-8, H-8).
		float num = this.GraphicsState.Thickness * 2f;
		if (this.GraphicsState.LineEnding == BorderStyleKind.Beveled || this.GraphicsState.LineEnding == BorderStyleKind.Inset)
		{
			num *= 2f;
		}
		RenderSettings settings = new RenderSettings();
		settings.Style = HorizontalAlignment.Top;
		settings.Alignment = VerticalAlignment.Left;
		content.DrawTextInRectWithOptions(text, this.font, new SolidBrush2(this.textColor), new System.Drawing.RectangleF(num, num + 2.5f, this.Width2 - 2f * num, this.Height2 - 2f * num), settings);
	}
}

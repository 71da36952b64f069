/*
 * Builds a field that reports itself as ElementKind2.Signature and renders its own appearance. The
 * constructors set a type-name entry and flags 132, and the positioned ones also choose Helvetica
 * 12 with black text and a black border. Each then calls Reset before it stores the value
 * dictionary. Reset draws the border, the background and a caption onto a PageTemplate the size of
 * the field, and stores the page as the appearance entry. CreateFor returns a copy when the field
 * already sits on a page and otherwise attaches this instance; Attach pushes the context into
 * every brush and appearance.
 */
using System.Text;

internal class TextElement4 : FormField
{
    /// <summary>
    /// drawAppearance stays false here, so Reset stores a page with nothing drawn, and no font or
    /// colors are set.
    /// </summary>
    public TextElement4(string title, PdfDictionary2 value) : base(0, 0, 0, 0, title, null)
    {
        this.Properties.Set(ResourceStrings.DecodeString(",8<@A", 59680), new PdfName(ResourceStrings.DecodeString("4*A", 58487)));
        // 132 sets the bits with values 128 and 4.
        Flags = 132u;
        Reset();
        this.Properties.Set(ResourceStrings.DecodeString("=;5=<.", 60867), value);
    }

    public TextElement4(float x, float y, float width, float height, string title, PdfDictionary2 value) : base(x, y, width, height, title, null)
    {
        this.Properties.Set(ResourceStrings.DecodeString(")89<*", 59300), new PdfName(ResourceStrings.DecodeString("7/;", 58409)));
        Flags = 132u;
        drawAppearance = true;
        font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12);
        textColor = new RgbColor(0, 0, 0);
        EndCap = new RgbColor(0, 0, 0);
        // font and textColor must be assigned before Reset, because DrawCaptionText reads them.
        Reset();
        this.Properties.Set(ResourceStrings.DecodeString(";<*5", 61320), value);
    }

    public TextElement4(float x, float y, float width, float height, string title, PdfDictionary2 value, string reason, string contact, string location) : base(x, y, width, height, title, null)
    {
        this.Properties.Set(ResourceStrings.DecodeString("489<8*", 58703), new PdfName(ResourceStrings.DecodeString("90%", 61861)));
        Flags = 132u;

        // The signer name is taken only when the entry is a PdfString; otherwise it stays null and
        // the caption omits it.
        if (value[ResourceStrings.DecodeString("49:3*", 59526)] is PdfString signer) signerName = signer.ToString();
        this.reason = reason;
        this.contact = contact;
        this.location = location;

        drawAppearance = true;
        font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12);
        textColor = new RgbColor(0, 0, 0);
        EndCap = new RgbColor(0, 0, 0);
        Reset();

        this.Properties.Set(ResourceStrings.DecodeString("508*", 57568), value);
    }

    public override ElementKind2 Appearance
    { get { return ElementKind2.Signature; } }

    /// <summary>
    /// Field values keep their defaults here: drawAppearance is false and font is null until
    /// CreateFor copies a font in.
    /// </summary>
    internal TextElement4(PdfDictionary2 properties, Context context) : base(properties, context)
    { }

    /// <summary>
    /// When the field already belongs to a page, the copy is built from the extracted properties
    /// plus CopyDictionaryEntries. It is attached to the old page with false and to the annotation
    /// with true, and it receives the same font and appearance state. Otherwise this instance is
    /// attached to the annotation and then to the context, and returned.
    /// </summary>
    internal override LayoutElement CreateFor(Context context, Annotation annotation)
    {
        if (this.Page != null)
        {
            var properties = PropertyCopier.ExtractProperties(this.Properties);
            FormField.CopyDictionaryEntries(this.Properties, properties);
            var copy = new TextElement4(properties, context);
            copy.AttachToPage(this.Page, false);
            copy.AttachToPage(annotation, true);
            copy.font = font;
            // Runs after the copy is constructed, so the appearance setters bind the nodes to the
            // copy's Owner.
            FormField.CopyAppearanceState(this, copy);
            return copy;
        }
        AttachToPage(annotation, false);
        Attach(context);
        return this;
    }

    /// <summary>
    /// Owner is set before anything else because the appearance getters may load their nodes here,
    /// and LoadAppearance wraps them with Owner.
    /// </summary>
    internal override void Attach(Context context)
    {
        this.Owner = context;
        if(this.FillBrush!=null)
            this.FillBrush.Propagate(context);
        if (this.LineBrush != null)
            this.LineBrush.Propagate(context);
        if (TextBrush != null)
            TextBrush.Propagate(context);
        if (ShadowBrush != null)
            ShadowBrush.Propagate(context);
        if (HighlightBrush != null)
            HighlightBrush.Propagate(context);
        if (HoverBrush != null)
            HoverBrush.Propagate(context);
        if (PressedBrush != null)
            PressedBrush.Propagate(context);
        if (DisabledBrush != null)
            DisabledBrush.Propagate(context);
        if (FocusBrush != null)
            FocusBrush.Propagate(context);
        if (SelectedBrush != null)
            SelectedBrush.Propagate(context);
        if (NormalAppearance != null)
            NormalAppearance.Propagate(context);
        if (RollOverAppearance != null)
            RollOverAppearance.Propagate(context);
        if (DownAppearance != null)
            DownAppearance.Propagate(context);
        if (AlternateAppearance != null)
            AlternateAppearance.Propagate(context);
        if (this.BackgroundBrush != null)
            this.BackgroundBrush.Propagate(context);
    }

    /// <summary>
    /// Every call replaces the whole appearance entry of Properties with a fresh dictionary holding
    /// only the newly rendered page.
    /// </summary>
    internal override void Reset()
    {
        var appearances = new PdfDictionary2();
        var page = new PageTemplate(this.Width11, this.Height10, new float[]
        { 1, 0, 0, 1, 0, 0 });

        // Border, background and caption are drawn in that order, and only when drawAppearance is
        // set.
        if (drawAppearance)
        {
            DrawBorder(page);

            DrawBackground(page);

            DrawCaption(page);
        }

        appearances.Set(ResourceStrings.DecodeString("8<>;2", 58442), page.GetDocument());
        this.Properties.Set(ResourceStrings.DecodeString(">34?=", 59082), appearances);
    }

    /// <summary>
    /// Fills the full Width11 by Height10 rectangle with StartCap; skipped when StartCap is null.
    /// </summary>
    private void DrawBackground(PageTemplate page)
    {
        if (this.StartCap != null)
        {
            var background = new SolidFillShape(StartCap);
            page.FillRectBounds(background, new System.Drawing.RectangleF(0, 0, this.Width11, this.Height10));
        }
    }

    /// <summary>
    /// Uses the same style selection and geometry as PaintBorder in FormField.
    /// </summary>
    private void DrawBorder(PageTemplate page)
    {
        if (this.EndCap == null)
            return;

        ShapeBase2 pen = new PathShape2(EndCap);
        pen.LineWidth = Outline.Thickness;

        if (Outline.Units == Placement.Underline)
        {
            page.StrokeLine(pen, 0, this.Height10 - pen.LineWidth / 2, this.Width11, this.Height10 - pen.LineWidth / 2);
            return;
        }

        var bounds = new System.Drawing.RectangleF(pen.LineWidth / 2, pen.LineWidth / 2, this.Width11 - pen.LineWidth, this.Height10 - pen.LineWidth);

        if (Outline.Units == Placement.Dashed) pen.Fill = Outline.Dimensions;

        page.StrokeRectBounds(pen, bounds);

        if (Outline.Units == Placement.Inset)
        {
            ShapeBase2 shadow = new PathShape2(new RgbColor(128, 128, 128))
            {
                LineWidth = Outline.Thickness
            };

            page.StrokeLine(shadow, shadow.LineWidth, 1.5f * shadow.LineWidth, this.Width11 - shadow.LineWidth, 1.5f * shadow.LineWidth);

            page.StrokeLine(shadow, 1.5f * shadow.LineWidth, 1.5f * shadow.LineWidth, 1.5f * shadow.LineWidth, this.Height10 - shadow.LineWidth);
        }

        if (Outline.Units == Placement.Inset || Outline.Units == Placement.Beveled)
        {
            var inset = Outline.Thickness;
            var path = new PathBuilder();

            path.MoveTo(inset, this.Height10 - inset);

            path.LineTo(2 * inset, this.Height10 - 2 * inset);
            path.LineTo(this.Width11 - 2 * inset, this.Height10 - 2 * inset);
            path.LineTo(this.Width11 - 2 * inset, 2 * inset);
            path.LineTo(this.Width11 - inset, inset);
            path.LineTo(this.Width11 - inset, this.Height10 - inset);

            path.ClosePath();

            var bevel = new SolidFillShape(new RgbColor(192, 192, 192));

            page.FillPath(bevel, path);
        }
    }

    /// <summary>
    /// The signer name and reason lines appear only when non-empty, and location comes last without
    /// a trailing string. The current local time is always included, so each Reset produces a
    /// different caption.
    /// </summary>
    private void DrawCaption(PageTemplate page)
    {
        var caption = new StringBuilder();
        if (signerName != null && signerName != "") caption.Append(ResourceStrings.DecodeString("2i9F=7XVX", 58957) + signerName + ResourceStrings.DecodeString("D4,@5", 58080));

        caption.Append(ResourceStrings.DecodeString("2i9F=7XVX", 58933) + System.DateTime.Now.ToString() + ResourceStrings.DecodeString("D4,@5", 58080));

        if (reason != null && reason != "") caption.Append(ResourceStrings.DecodeString("2i;<F7XVX", 58673) + reason + ResourceStrings.DecodeString("D4,@5", 58080));

        if (location != null && location != "") caption.Append(ResourceStrings.DecodeString("2i:>D4D@60RXV", 63045) + location);

        var text = caption.ToString();
        if (!string.IsNullOrEmpty(text))
        {
            page.SaveState();
            // Shifts the origin by Height10 along y inside a save and restore pair, so the shift
            // does not affect later drawing.
            page.ConcatMatrix(1, 0, 0, 1, 0, this.Height10);
            DrawCaptionText(text, page);
            page.RestoreState();
        }
    }

    private void DrawCaptionText(string text, PageTemplate page)
    {
        // The margin is twice the border thickness, doubled again for beveled or inset borders. On
        // a 100 by 40 field with thickness 1 and a bevel, the margin is 4 and the text rectangle
        // is (4, 6.5, 92, 32).
        var margin = Outline.Thickness * 2;

        if (Outline.Units == Placement.Beveled || Outline.Units == Placement.Inset)
        {
            margin *= 2;
        }

        var style = new StyleSettings();
        style.Border = VerticalAlignment2.Top;
        style.Mode = TextAlignment2.Left;

        page.ShowFormattedTextInRect(text, font, new SolidFillShape(textColor), new System.Drawing.RectangleF(margin, margin + 2.5f, this.Width11 - 2 * margin, this.Height10 - 2 * margin), style);
    }

    private PdfFont2 font;
    private ColorModel textColor;
    /// <summary>
    /// True only in the two positioned constructors; Reset skips all drawing while it is false.
    /// </summary>
    private bool drawAppearance;
    private string signerName;
    private string reason;
    private string contact;
    private string location;
}

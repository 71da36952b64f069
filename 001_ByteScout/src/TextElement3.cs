/*
 * Represents a free-text annotation element whose appearance is a drawn picture of its text, font
 * and colour. Any change to the text, font, colour, or the font's size calls Reset, which redraws
 * the background, border and centred text into a new template and stores it in the element's
 * properties. CreateFor places the element for a target annotation: an element already on a page
 * is cloned from a copy of its properties, and one that is not yet placed attaches itself. The two
 * internal constructors build an element from an existing property dictionary and can leave font
 * and colour for the caller to fill in.
 */
using System;
using Bytescout.PDF;
using System.Drawing;

internal class TextElement3 : Element2 {
    
    
    /// <summary>
    /// Font used to draw the text; while assigned, its SizeChanged event is wired to OnFontChanged
    /// so a size change redraws the appearance.
    /// </summary>
    private PdfFont2 font;
    
    /// <summary>
    /// Colour of the drawn text, separate from the stroke and fill colours kept on Fill.
    /// </summary>
    private ColorModel color;
    
    public override ElementKind2 Appearance {
        get {
            return ElementKind2.FreeText;
        }
    }
    
    /// <summary>
    /// The getter reads the stored entry with an "as PdfName" cast, so an entry of any other type
    /// reaches NameToIntent as null; the setter writes the converted name back into Properties.
    /// </summary>
    public Intent Resources {
        get {
            return AnnotationConverters.NameToIntent(this.Properties[ResourceStrings.DecodeString("\uE140\u0BB7\u167C\uF8CD\u0E12\uE0A9\uFBED\u13E9\u32EA\u6E9D\u6015\uD093\u9FD3\u9A43\uBBE8\uEDCE\u4189\u3340\u2F7E\u65A5\u2ACC\u4BF4\uAC35\uBE23\u9118\uB05E\uF8A7\uC80C\u139D\u1A61\u2EEE\uBDDC\uB5E4\uB8D0\u52F2\u2779\uB2D7\u5F3E\u265D\u2503\uD26E\u9E1F\uBE16\uE48E\u29FB\uB361\u33CD\u2107\uDAF4\uB47E\u8520\u000A\u3C1F\u94AE\u703F\u51DB\u1AA6\u8178\u8E8C\uEE70\u7278\u4125\uD74D\u61B1\uD459\u8B1F\uBC0A\uD20E\uA59C\uA54B\u68A4\uC4AE\uB620\u5272\u7346\u36A9\u1D83\u6F5D\u2EA6\uC831\uA007\u5916\u5FB3\u4DCD\u22E6\u108F\u2615\u34E9\uF043\u51E5\uC2B1\uFC7D\uA3E9\uD27B\u07A8\u14C8\u18B4\u5C10\uA681\u0EDC\u3589\u7988\u3A31\uFA22\uDE9F\uCEEB\u6F96\uA0B7\uD932\uFE0F\uF1AE\u3CA3\uD01B\u1150\u5019\uB548\uF19B\uEA42\u6EC9\u98AE\u2D2B\uFC28\u547B\uFF9C\u9DC4\u847B\u3937\u4CBD\u7915\u629A\uA333\u5DD5\uA68A\u662D\uD0DC\u8B0D", 60671)] as PdfName);
        }
        set {
            this.Properties.Set(ResourceStrings.DecodeString("\uE16A\u0BAC\u1675\uF8A9\u0E5D\uE0C2\uFBE5\u13A9\u3239\u6EF8\u6070\uD06F\u9FDB\u9A2D\uBB82\uED91\u41D7\u3328\u2F70\u6560\u2A2B\u4BD2\uAC12\uBE7C\u91F2\uB08E\uF887\uC809\u1300\u1A71\u2EC4\uBDB8\u5C03\u5B86\u28D3\u5446\u3F83\uD237\u938E\u6B69\u08E3\u17B9\u9535\u6C67\u1879\u2DD4\u8A29\u34BE\u6753\u3CC8\u2496\u7C53\u7485\u776B\u632D\u6424\u37F5\u8428\u13E3\u07B6\u8676\u8D76\u296F\u1E3E\uB177\u08EB\u932E\u1D03\u47A1\u0206\u6D92\u57E1\u3B8A\u313A\u52EF\u7E08\u2086\u2B5D\u46A8\uBC82\uB9ED\uC090\uB05B\uB62B\uC314\uDE4C\u19FC\u6BBE\u503B\uAABB\uB315\u1B29\u776C\u0C9B\u494E\u3531\u6303\u4182\u1158\u0887\u0728\u4384\u16FE\u0F92\u94A0\u7950\u51D7\u1A3E\uBB1D\u85CF\uD300\u6DD0\u54D7\uE1F9\u3384\u5501\u19D4\uDC55\uD646\u1865\u444B\uAF2A\uB05A\u7C28\u316E\u2113\uB537\u7B3B\uB434\u85A6\u29AA\u601A\u598F\uB4B5\uE7B9\uE6C2\uAB9C\uE7F7\uA791\uEB70\u095E\u8D9F\u6F69\u3908\u0F25\u5B46\u6F8D\u293E\u2790\u138E\u0947\u0E55\u774B\u35F0\u3DF0\u95B6\u8F4C\u56BA\u7EE7\u406F\u40C2\uF643\u59CF\u2171\u475F\u52C9\u1D75\u144D\u2459\u6A9E\u560F\u3315\u6D24\u328F\u7CD9\uB643\u56DF", 62862), AnnotationConverters.IntentToName(value));
        }
    }
    
    /// <summary>
    /// The text is kept in Fill.Title, and setting it calls Reset so the stored appearance shows
    /// the new string.
    /// </summary>
    public string Text {
        get {
            return Fill.Title;
        }
        set {
            Fill.Title = value;
            this.Reset();
        }
    }
    
    public PdfFont2 Typeface {
        get {
            return this.font;
        }
        // A null font throws before the old font is touched. The old font is unsubscribed first,
        // so its later size changes no longer redraw this element.
        set {
            if ((value == null)) {
                throw new NullReferenceException();
            }
            this.font.SizeChanged -= new ActionHandler(this.OnFontChanged);
            this.font = value;
            this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
            this.Reset();
        }
    }
    
    public ColorModel Brush {
        get {
            return this.color;
        }
        // Null is rejected, and a new colour calls Reset because DrawText reads this field.
        set {
            if ((value == null)) {
                throw new NullReferenceException();
            }
            this.color = value;
            this.Reset();
        }
    }
    
    /// <summary>
    /// Font and colour must be set before the final Reset, because DrawText reads both. The
    /// defaults are Helvetica at 12, black text, a stroke of gray 153 and a black fill.
    /// </summary>
    public TextElement3(float left, float top, float width, float height, string name) : 
            base(left, top, width, height, name, null) {
        this.Printable = true;
        Fill.Stroke = new GrayColor(153);
        Fill.Fill = new RgbColor(0, 0, 0);
        this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
        this.color = new RgbColor(0, 0, 0);
        this.Reset();
    }
    
    public TextElement3(RectangleF bounds, string name) : 
            this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name) {
    }
    
    internal TextElement3(PdfDictionary2 properties, Context context) : 
            this(properties, context, true) {
    }
    
    /// <summary>
    /// When initialize is false, font and colour stay null and Reset is not called, so the
    /// appearance already in the dictionary is left as it is. The caller must assign both fields,
    /// as CreateFor does.
    /// </summary>
    internal TextElement3(PdfDictionary2 properties, Context context, bool initialize) : 
            base(properties, context) {
        if (initialize) {
            this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
            this.font.SizeChanged += new ActionHandler(this.OnFontChanged);
            this.color = new RgbColor(0, 0, 0);
        }
    }
    
    /// <summary>
    /// When the element already has a page, a copy is built from copied property entries and
    /// returned, and the original is left in place. Otherwise this element is attached to the
    /// context and target and returns itself.
    /// </summary>
    internal override LayoutElement CreateFor(Context context, Annotation target) {
        if ((this.Page != null)) {
            PdfDictionary2 properties = PropertyCopier.ExtractProperties(this.Properties);
            FormField.CopyDictionaryEntries(this.Properties, properties);
            TextElement3 copy = new TextElement3(properties, context, false);
            copy.AttachToPage(this.Page, false);
            copy.AttachToPage(target, true);
            // The copy gets the same colour and font references, and it subscribes to that font's
            // SizeChanged. One size change then redraws both the original and the copy.
            copy.color = this.color;
            copy.font = this.font;
            copy.font.SizeChanged += new ActionHandler(copy.OnFontChanged);
            FormField.CopyAppearanceState(this, copy);
            return copy;
        }
        this.Attach(context);
        this.AttachToPage(target, true);
        return this;
    }
    
    /// <summary>
    /// Owner is set first, then each non-null brush and appearance is propagated to the same
    /// context. Brushes and appearances that are null are skipped.
    /// </summary>
    internal override void Attach(Context context) {
        this.Owner = context;
        if ((this.BackgroundBrush != null)) {
            this.BackgroundBrush.Propagate(context);
        }
        if ((this.FillBrush != null)) {
            this.FillBrush.Propagate(context);
        }
        if ((this.LineBrush != null)) {
            this.LineBrush.Propagate(context);
        }
        if ((this.TextBrush != null)) {
            this.TextBrush.Propagate(context);
        }
        if ((this.ShadowBrush != null)) {
            this.ShadowBrush.Propagate(context);
        }
        if ((this.HighlightBrush != null)) {
            this.HighlightBrush.Propagate(context);
        }
        if ((this.HoverBrush != null)) {
            this.HoverBrush.Propagate(context);
        }
        if ((this.PressedBrush != null)) {
            this.PressedBrush.Propagate(context);
        }
        if ((this.DisabledBrush != null)) {
            this.DisabledBrush.Propagate(context);
        }
        if ((this.FocusBrush != null)) {
            this.FocusBrush.Propagate(context);
        }
        if ((this.SelectedBrush != null)) {
            this.SelectedBrush.Propagate(context);
        }
        if ((this.NormalAppearance != null)) {
            this.NormalAppearance.Propagate(context);
        }
        if ((this.RollOverAppearance != null)) {
            this.RollOverAppearance.Propagate(context);
        }
        if ((this.DownAppearance != null)) {
            this.DownAppearance.Propagate(context);
        }
        if ((this.AlternateAppearance != null)) {
            this.AlternateAppearance.Propagate(context);
        }
    }
    
    /// <summary>
    /// Each call builds a new appearance dictionary, so the previous one in Properties is replaced
    /// rather than edited.
    /// </summary>
    internal override void Reset() {
        PdfDictionary2 appearance = new PdfDictionary2();
        // The matrix 1,0,0,1,0,0 is the identity, so the template's coordinates match the
        // element's own Width by Height box with no scaling or offset.
        PageTemplate template = new PageTemplate(this.Width, this.Height, new float[] {
                    1f,
                    0f,
                    0f,
                    1f,
                    0f,
                    0f});
        // Background, border and text are painted in this order, so each layer draws over the one
        // before it and the text ends up on top.
        this.PaintBackground(template);
        this.PaintBorder(template);
        this.DrawText(template);
        // The same template document is stored under both keys of the appearance dictionary.
        appearance.Set(ResourceStrings.DecodeString("\uE140\u0BB7\u167C\uF8CD\u0E12\uE0A9\uFBED\u13E9\u32EA\u6E9D\u6015\uD093\u42F7\u66A8", 58259), template.GetDocument());
        appearance.Set(ResourceStrings.DecodeString("\uE165\u0BAF\u1679\uF8C9\u0E06\uE0AD\uFBE7\u13A7\u3240\u6ED9\u6045\uD006\u428D\u5AE9\u34F8\uB33C\u3182\uCC37\u47D3\u7934\u2D48\u17DA\uCF5E\u3E33\u6D09\u13EA", 63260), template.GetDocument());
        this.Properties.Set(ResourceStrings.DecodeString("\uE140\u0BB7\u167C\uF8CD\u0E12\uE0A9\uFBED\u13E9\u32EA\u6E9D\u6015\uD093\u9FD3\u9A43\uBBE8\uEDCE\u4189\u3340\u3240\u6ED7\u6015\uD07A\u42F7\u66A8\u42F7\u66A8", 62116), appearance);
    }
    
    private void DrawText(PageTemplate template) {
        StyleSettings settings = new StyleSettings();
        settings.Mode = TextAlignment2.Center;
        settings.Border = VerticalAlignment2.Center;
        // The text is centred both across and down the whole box from 0,0 to Width,Height. For a
        // 200 by 50 element, a single line is placed around the middle at 100,25.
        template.ShowFormattedTextInRect(this.Text, this.font, new SolidFillShape(this.color), new RectangleF(0, 0, this.Width, this.Height), settings);
    }
    
    /// <summary>
    /// Runs when the font raises SizeChanged and rebuilds the appearance for the new size.
    /// </summary>
    private void OnFontChanged(object sender) {
        this.Reset();
    }
}

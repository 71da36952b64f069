/*
 * Implements an editable text form field that keeps its settings in a PDF dictionary and redraws
 * its appearance whenever a setting that affects rendering changes. Boolean options are packed as
 * 1-based bits in Flags2. Max length, alignment, stored value and default appearance fall back to
 * a chain of parent dictionaries when the field's own dictionary lacks the entry. Setters call
 * UpdateAppearance, which draws into an ImageContent sized and rotated by GetContentWidth,
 * GetContentHeight and GetContentMatrix. The Value setter instead builds a normal appearance
 * through SetNormalAppearance and can repaint same-named fields on other pages. Font and colour
 * also feed UpdateDefaultAppearance, whose string LoadDefaultAppearance parses back when a field
 * is loaded.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

internal partial class EditBoxField : Annotation3
{
    /// <summary>
    /// Current font. OnFontChanged is subscribed to its Changed event, so edits made to the font
    /// object itself trigger a redraw. CreateCopy hands the same object to copies.
    /// </summary>
    private PdfFont2 font;

    /// <summary>
    /// Colour used both for drawing text and for the colour part of the default-appearance string.
    /// The setter rejects null.
    /// </summary>
    private ColorModel textColor;

    public override Bytescout.PDF.AnnotationType Type
    {
        get
        {
            return Bytescout.PDF.AnnotationType.EditBox;
        }
    }

    /// <summary>
    /// Stored in flag bit 13 (mask 1 &lt;&lt; 12 = 4096). It redraws because DrawText picks the
    /// multiline layout from this flag before any other layout.
    /// </summary>
    public bool Multiline
    {
        get
        {
            return this.GetFlag(13);
        }
        set
        {
            this.SetFlag(13, value);
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// Bit 14. When set, PrepareText replaces the shown characters with asterisks, and the comb
    /// layout is skipped.
    /// </summary>
    public bool Password
    {
        get
        {
            return this.GetFlag(14);
        }
        set
        {
            this.SetFlag(14, value);
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// Bit 21. This setter does not redraw.
    /// </summary>
    public bool FileSelect
    {
        get
        {
            return this.GetFlag(21);
        }
        set
        {
            this.SetFlag(21, value);
        }
    }

    /// <summary>
    /// Stored inverted: true clears bit 23 and false sets it, so a field with no flags reads as
    /// true.
    /// </summary>
    public bool SpellCheck
    {
        get
        {
            return !this.GetFlag(23);
        }
        set
        {
            this.SetFlag(23, !value);
        }
    }

    /// <summary>
    /// Also stored inverted, in bit 24, and it does not redraw.
    /// </summary>
    public bool Scrollable
    {
        get
        {
            return !this.GetFlag(24);
        }
        set
        {
            this.SetFlag(24, !value);
        }
    }

    /// <summary>
    /// The setter is silently ignored, for clearing as well as setting, while MaxLength is -1 or
    /// Password or Multiline is on. Set MaxLength and clear the other two first.
    /// </summary>
    public bool Comb
    {
        get
        {
            return this.GetFlag(25);
        }
        set
        {
            if (this.MaxLength == -1)
            {
                return;
            }
            if (this.Password)
            {
                return;
            }
            if (this.Multiline)
            {
                return;
            }
            this.SetFlag(25, value);
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// Bit 26. This setter does not redraw.
    /// </summary>
    public bool RichText
    {
        get
        {
            return this.GetFlag(26);
        }
        set
        {
            this.SetFlag(26, value);
        }
    }

    /// <summary>
    /// The getter takes the number from the field's own dictionary, or else climbs the parent chain
    /// to the first ancestor holding it. It returns -1 when none is found. Example: a field with no
    /// entry whose parent holds 10 reports 10. The number is truncated to int.
    /// </summary>
    public int MaxLength
    {
        get
        {
            PdfNumber number = this.Properties[StringTable.GetString(281765)] as PdfNumber;
            if (number == null && this.Properties[StringTable.GetString(281788)] != null)
            {
                PdfDictionary2 parent = this.Properties[StringTable.GetString(281788)] as PdfDictionary2;
                while (parent[StringTable.GetString(281765)] == null && parent[StringTable.GetString(281788)] != null)
                {
                    parent = parent[StringTable.GetString(281788)] as PdfDictionary2;
                }
                number = parent[StringTable.GetString(281765)] as PdfNumber;
            }
            if (number == null)
            {
                return -1;
            }
            return (int)number.GetValue();
        }
        // -1 removes the entry and any value below -1 throws. The write goes to the own
        // dictionary, unless that has no number but does have a parent link. In that case it goes
        // to the first ancestor with the entry, or to the top of the chain.
        set
        {
            if (value < -1)
            {
                throw new ArgumentOutOfRangeException();
            }
            PdfDictionary2 target = this.Properties;
            if (!(this.Properties[StringTable.GetString(281787)] is PdfNumber) && this.Properties[StringTable.GetString(281778)] != null)
            {
                target = this.Properties[StringTable.GetString(281778)] as PdfDictionary2;
                while (target[StringTable.GetString(281787)] == null && target[StringTable.GetString(281778)] != null)
                {
                    target = target[StringTable.GetString(281778)] as PdfDictionary2;
                }
            }
            if (value == -1)
            {
                target.Remove(StringTable.GetString(281787));
            }
            else
            {
                target.Set(StringTable.GetString(281787), new PdfNumber(value));
            }
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// A null value throws NullReferenceException. The handler is removed from the old font before
    /// replacing it, so that font no longer redraws this field. The default appearance and the
    /// appearance are rebuilt before the handler is attached to the new font.
    /// </summary>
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
            if (this.font != null)
            {
                this.font.Changed -= new FontChangedHandler(this.OnFontChanged);
            }
            this.font = value;
            this.UpdateDefaultAppearance();
            this.UpdateAppearance();
            this.font.Changed += new FontChangedHandler(this.OnFontChanged);
        }
    }

    /// <summary>
    /// A null value throws. Otherwise it rebuilds the default appearance string and then the drawn
    /// appearance.
    /// </summary>
    public ColorModel TextColor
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
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// The getter resolves the number like MaxLength, from the own dictionary or the first ancestor
    /// up the parent chain. If nothing is found, null is handed to RealToScaleKind.
    /// </summary>
    public AutoSizeMode Alignment
    {
        get
        {
            if (!(this.Properties[StringTable.GetString(281737)] is PdfNumber) && this.Properties[StringTable.GetString(281739)] != null)
            {
                PdfDictionary2 parent = this.Properties[StringTable.GetString(281739)] as PdfDictionary2;
                while (parent[StringTable.GetString(281737)] == null && parent[StringTable.GetString(281739)] != null)
                {
                    parent = parent[StringTable.GetString(281739)] as PdfDictionary2;
                }
                return PdfEnumMapper.RealToScaleKind(parent[StringTable.GetString(281737)] as PdfNumber);
            }
            return PdfEnumMapper.RealToScaleKind(this.Properties[StringTable.GetString(281737)] as PdfNumber);
        }
        // Chooses the dictionary to write with the same own-or-ancestor rule, then stores the
        // mapped number and redraws.
        set
        {
            PdfDictionary2 target = this.Properties;
            if (!(this.Properties[StringTable.GetString(281730)] is PdfNumber) && this.Properties[StringTable.GetString(281756)] != null)
            {
                target = this.Properties[StringTable.GetString(281756)] as PdfDictionary2;
                while (target[StringTable.GetString(281730)] == null && target[StringTable.GetString(281756)] != null)
                {
                    target = target[StringTable.GetString(281756)] as PdfDictionary2;
                }
            }
            target.Set(StringTable.GetString(281730), PdfEnumMapper.ScaleKindToReal(value));
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// Reads the text from the own dictionary or the nearest ancestor that has it, and returns an
    /// empty string when no string is found at any level.
    /// </summary>
    private string GetStoredValue()
    {
        PdfString text = this.Properties[StringTable.GetString(281755)] as PdfString;
        if (text == null && this.Properties[StringTable.GetString(281749)] != null)
        {
            PdfDictionary2 parent = this.Properties[StringTable.GetString(281749)] as PdfDictionary2;
            while (parent[StringTable.GetString(281755)] == null && parent[StringTable.GetString(281749)] != null)
            {
                parent = parent[StringTable.GetString(281749)] as PdfDictionary2;
            }
            text = parent[StringTable.GetString(281755)] as PdfString;
        }
        if (text == null)
        {
            return "";
        }
        return text.GetText();
    }

    /// <summary>
    /// Null is treated as an empty string. If the new value equals the stored one, only the normal
    /// appearance is rebuilt, and only when the own dictionary has no entry under the key the other
    /// branches store the value in.
    /// </summary>
    public string Value
    {
        get
        {
            return this.GetStoredValue();
        }
        set
        {
            if (value == null)
            {
                value = "";
            }
            if (value == this.GetStoredValue())
            {
                if (this.Properties[StringTable.GetString(281836)] == null)
                {
                    this.SetNormalAppearance(value);
                }
                return;
            }
            // With no parent link, or with both checked keys present locally, the value lives on
            // this field. It is stored under two keys next to a fresh normal appearance.
            if (this.Properties[StringTable.GetString(281838)] == null || (this.Properties[StringTable.GetString(281829)] != null && this.Properties[StringTable.GetString(281824)] != null))
            {
                this.SetNormalAppearance(value);
                this.Properties.Set(StringTable.GetString(281836), new PdfString(value, false));
                this.Properties.Set(StringTable.GetString(281855), new PdfString(value, false));
                return;
            }
            // Inherited case: redraw this field first, then decide whether other fields get the
            // font. They do only if the document is an ItemView reporting IsReady.
            this.SetNormalAppearance(value);
            bool copyFont = false;
            if (this.Document is ItemView)
            {
                copyFont = (this.Document as ItemView).IsReady();
            }
            // Climbs to the first ancestor holding the checked key, or to the top of the chain,
            // and stores the value there so that every field sharing that ancestor sees it.
            PdfDictionary2 parent = this.Properties[StringTable.GetString(281838)] as PdfDictionary2;
            while (parent[StringTable.GetString(281829)] == null && parent[StringTable.GetString(281838)] != null)
            {
                parent = parent[StringTable.GetString(281838)] as PdfDictionary2;
            }
            parent.Set(StringTable.GetString(281836), new PdfString(value, false));
            if (parent[StringTable.GetString(281826)] == null || !(this.Document is ItemView))
            {
                return;
            }
            // Walks every element of every page and repaints each other EditBoxField with the same
            // FullName. SetNormalAppearance is called directly, not through Value, so the walk
            // does not recurse. Assigning Font runs that setter's redraw and subscription.
            ItemView view = this.Document as ItemView;
            for (int i = 0; i < view.Count; i++)
            {
                Page page = view.GetPage(i);
                for (int j = 0; j < page.Elements.Count; j++)
                {
                    EditBoxField field = page.Elements[j] as EditBoxField;
                    if (field != null && field != this && field.FullName == this.FullName)
                    {
                        if (copyFont)
                        {
                            field.Font = this.Font;
                        }
                        field.SetNormalAppearance(value);
                    }
                }
            }
        }
    }

    /// <summary>
    /// The orientation decides whether content width and height are swapped and which matrix
    /// GetContentMatrix returns, so a change redraws.
    /// </summary>
    public IconType Rotation2
    {
        get
        {
            return this.TextState.Orientation;
        }
        set
        {
            this.TextState.Orientation = value;
            this.UpdateAppearance();
        }
    }

    /// <summary>
    /// The document is null here, so UpdateDefaultAppearance does nothing until SetDocument runs.
    /// The defaults are Helvetica 12 with black text, and FillStyle black, which DrawBorder uses as
    /// the border colour.
    /// </summary>
    public EditBoxField(float left, float top, float width, float height, string name) : base(left, top, width, height, name, (PdfDocument3)null)
    {
        this.Properties.Set(StringTable.GetString(281850), new PdfName(StringTable.GetString(281845)));
        this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
        this.font.Changed += new FontChangedHandler(this.OnFontChanged);
        this.textColor = new RgbColor(0, 0, 0);
        this.FillStyle = new RgbColor(0, 0, 0);
        this.UpdateAppearance();
    }

    /// <summary>
    /// Convenience overload that unpacks the rectangle's left, top, width and height.
    /// </summary>
    public EditBoxField(RectangleF bounds, string name) : this(bounds.Left, bounds.Top, bounds.Width, bounds.Height, name)
    {
    }

    internal EditBoxField(PdfDictionary2 dictionary, PdfDocument3 document) : this(dictionary, document, true)
    {
    }

    /// <summary>
    /// Passing false skips parsing the default appearance, as CreateCopy does before assigning font
    /// and colour itself. font and textColor stay unset here unless LoadDefaultAppearance assigns
    /// them.
    /// </summary>
    internal EditBoxField(PdfDictionary2 dictionary, PdfDocument3 document, bool loadAppearance) : base(dictionary, document)
    {
        if (loadAppearance)
        {
            this.LoadDefaultAppearance();
        }
    }

    /// <summary>
    /// A field not yet on a page is not copied. It is attached to the given page, bound to the
    /// document and returned itself.
    /// </summary>
    internal override AnnotationBase CreateCopy(PdfDocument3 document, Page page)
    {
        if (this.Page == null)
        {
            this.AttachPage(page, true);
            this.SetDocument(document);
            return this;
        }
        // Otherwise the exported properties, the appearance data and clones of three extra entries
        // form the dictionary for a new field. The new field is built without parsing the default
        // appearance, because font and colour are taken from this field.
        PdfDictionary2 dictionary = AnnotationSerializer.ExportProperties(this.Properties);
        Annotation3.CopyAppearanceData(this.Properties, dictionary);
        string[] keys = new string[] { StringTable.GetString(281840), StringTable.GetString(281807), StringTable.GetString(281801) };
        for (int i = 0; i < keys.Length; i++)
        {
            PdfObject item = this.Properties[keys[i]];
            if (item != null)
            {
                dictionary.Set(keys[i], item.Clone());
            }
        }
        EditBoxField copy = new EditBoxField(dictionary, document, false);
        copy.AttachPage(this.Page, false);
        copy.AttachPage(page, true);
        // The copy reuses this field's font and colour objects and subscribes its own handler. A
        // change made through that font therefore redraws both fields.
        copy.font = this.font;
        copy.font.Changed += new FontChangedHandler(copy.OnFontChanged);
        copy.textColor = this.textColor;
        copy.UpdateDefaultAppearance();
        Annotation3.CopyTo(this, copy);
        return copy;
    }

    /// <summary>
    /// Rebuilds the default appearance first, because the font name can only be resolved through a
    /// document. It then binds each non-null brush and appearance to the new document.
    /// </summary>
    internal override void SetDocument(PdfDocument3 document)
    {
        this.Document = document;
        this.UpdateDefaultAppearance();
        if (this.FillBrush != null)
        {
            this.FillBrush.BindDocument(document);
        }
        if (this.StrokeBrush != null)
        {
            this.StrokeBrush.BindDocument(document);
        }
        if (this.TextBrush != null)
        {
            this.TextBrush.BindDocument(document);
        }
        if (this.ShadowBrush != null)
        {
            this.ShadowBrush.BindDocument(document);
        }
        if (this.GlowBrush != null)
        {
            this.GlowBrush.BindDocument(document);
        }
        if (this.HighlightBrush != null)
        {
            this.HighlightBrush.BindDocument(document);
        }
        if (this.BorderBrush != null)
        {
            this.BorderBrush.BindDocument(document);
        }
        if (this.HoverBrush != null)
        {
            this.HoverBrush.BindDocument(document);
        }
        if (this.PressedBrush != null)
        {
            this.PressedBrush.BindDocument(document);
        }
        if (this.DisabledBrush != null)
        {
            this.DisabledBrush.BindDocument(document);
        }
        if (this.NormalAppearance != null)
        {
            this.NormalAppearance.BindDocument(document);
        }
        if (this.RolloverAppearance != null)
        {
            this.RolloverAppearance.BindDocument(document);
        }
        if (this.DownAppearance != null)
        {
            this.DownAppearance.BindDocument(document);
        }
        if (this.AlternateAppearance != null)
        {
            this.AlternateAppearance.BindDocument(document);
        }
        if (this.DefaultBrush != null)
        {
            this.DefaultBrush.BindDocument(document);
        }
    }

    /// <summary>
    /// Builds a new dictionary holding one stream and replaces the stored entry instead of editing
    /// it. Border, background and value are drawn in that order, each on top of the previous one.
    /// </summary>
    internal override void UpdateAppearance()
    {
        PdfDictionary2 appearance = new PdfDictionary2();
        ImageContent content = new ImageContent(this.GetContentWidth(), this.GetContentHeight(), this.GetContentMatrix());
        this.DrawBorder(content);
        this.DrawBackground(content);
        this.DrawValue(content);
        appearance.Set(StringTable.GetString(281796), content.GetContent());
        this.Properties.Set(StringTable.GetString(281798), appearance);
    }

    /// <summary>
    /// Reuses the existing appearance dictionary and replaces only its one stream entry, or creates
    /// the dictionary when it is missing. The explicit cast throws if that entry holds another
    /// object type.
    /// </summary>
    private void SetNormalAppearance(string text)
    {
        PdfDictionary2 appearance = (PdfDictionary2)this.Properties[StringTable.GetString(281793)];
        if (appearance == null)
        {
            appearance = new PdfDictionary2();
            appearance.Set(StringTable.GetString(281820), this.CreateAppearanceStream(text));
            this.Properties.Set(StringTable.GetString(281793), appearance);
            return;
        }
        appearance.Set(StringTable.GetString(281820), this.CreateAppearanceStream(text));
    }

    /// <summary>
    /// Same drawing sequence as UpdateAppearance, but it draws the given text rather than Value. It
    /// also sets UseLegacyNames on the resources before anything is drawn.
    /// </summary>
    private PdfStream2 CreateAppearanceStream(string text)
    {
        ImageContent content = new ImageContent(this.GetContentWidth(), this.GetContentHeight(), this.GetContentMatrix());
        ExportProfile profile = content.Resources;
        profile.UseLegacyNames = true;
        this.DrawBorder(content);
        this.DrawBackground(content);
        this.DrawText(content, text);
        return content.GetContent();
    }

    /// <summary>
    /// A font size of 0 means auto-size. The fitted font's size is then handed to
    /// RewriteStreamContent; otherwise 0 is passed. The fitting runs even when the object turns out
    /// not to be a stream.
    /// </summary>
    private void RefreshAppearanceStream(PdfObject stream, string text, PdfDictionary2 target)
    {
        float fontSize = 0f;
        PdfFont2 usedFont = this.Font;
        if (this.Font.Size == 0f)
        {
            usedFont = this.GetFittingFont(text);
            fontSize = usedFont.Size;
        }
        if (stream == null || !(stream is PdfStream2))
        {
            return;
        }
        PdfStream2 content = stream as PdfStream2;
        // An offset of -1 is passed unless the alignment is Right. In that case offset = Width2 -
        // 2 × border width - text width; for example 100 - 2 - 40 = 58.
        float offset = -1f;
        if (this.Alignment == AutoSizeMode.Right)
        {
            offset = this.Width2 - this.GraphicsState.Width * 2f - usedFont.GetTextWidth(text);
        }
        // If the existing stream cannot be rewritten in place, a full new stream is drawn and
        // stored into target.
        if (!TextHelpers.RewriteStreamContent(content, text, fontSize, offset))
        {
            content = this.CreateAppearanceStream(text);
            target.Set(StringTable.GetString(281822), content);
        }
    }

    /// <summary>
    /// Fills the whole content rectangle with StrokeStyle as the colour, and draws nothing when
    /// that is null.
    /// </summary>
    private void DrawBackground(ImageContent content)
    {
        if (this.StrokeStyle != null)
        {
            BrushBase brush = new SolidBrush2((ColorBase)this.StrokeStyle);
            content.FillRectangle(brush, new RectangleF(0f, 0f, this.GetContentWidth(), this.GetContentHeight()));
        }
    }

    /// <summary>
    /// Uses FillStyle as the pen colour. Nothing is drawn without a colour or when the width is not
    /// above zero, a test that also rejects NaN.
    /// </summary>
    private void DrawBorder(ImageContent content)
    {
        if (this.FillStyle == null)
        {
            return;
        }
        if (!(this.GraphicsState.Width > 0f))
        {
            return;
        }
        Annotation4 pen = new PathSink((ColorBase)this.FillStyle);
        pen.Width = this.GraphicsState.Width;
        if (this.GraphicsState.Style == BorderStyleKind.Underline)
        {
            // Underline draws one line half a pen width in from the content-height edge and no
            // rectangle.
            content.StrokeLine(pen, 0f, this.GetContentHeight() - pen.Width / 2f, this.GetContentWidth(), this.GetContentHeight() - pen.Width / 2f);
            return;
        }
        // The rectangle is inset by half the pen width so the stroke stays inside. Example: pen 2
        // on 100×20 gives (1, 1, 98, 18).
        RectangleF bounds = new RectangleF(pen.Width / 2f, pen.Width / 2f, this.GetContentWidth() - pen.Width, this.GetContentHeight() - pen.Width);
        if (this.GraphicsState.Style == BorderStyleKind.Dashed)
        {
            pen.DashPattern = this.GraphicsState.DashPattern;
        }
        content.StrokeRectangle(pen, bounds);
        if (this.GraphicsState.Style == BorderStyleKind.Inset)
        {
            // Inset adds two grey (128) lines along two edges, one pen width in.
            Annotation4 shadowPen = new PathSink((ColorBase)new RgbColor(128, 128, 128));
            shadowPen.Width = this.GraphicsState.Width;
            content.StrokeLine(shadowPen, shadowPen.Width, 1.5f * shadowPen.Width, this.Width2 - shadowPen.Width, 1.5f * shadowPen.Width);
            content.StrokeLine(shadowPen, 1.5f * shadowPen.Width, 1.5f * shadowPen.Width, 1.5f * shadowPen.Width, this.GetContentHeight() - shadowPen.Width);
        }
        if (this.GraphicsState.Style != BorderStyleKind.Inset && this.GraphicsState.Style != BorderStyleKind.Beveled)
        {
            return;
        }
        // Inset and Beveled both get a light grey (192) polygon that fills a strip along the two
        // remaining edges, between one and two widths in.
        float width = this.GraphicsState.Width;
        GraphicsPath2 path = new GraphicsPath2();
        path.MoveTo(width, this.GetContentHeight() - width);
        path.LineTo(2f * width, this.GetContentHeight() - 2f * width);
        path.LineTo(this.Width2 - 2f * width, this.GetContentHeight() - 2f * width);
        path.LineTo(this.GetContentWidth() - 2f * width, 2f * width);
        path.LineTo(this.GetContentWidth() - width, width);
        path.LineTo(this.GetContentWidth() - width, this.GetContentHeight() - width);
        path.CloseFigure();
        BrushBase brush = new SolidBrush2((ColorBase)new RgbColor(192, 192, 192));
        content.FillPath(brush, path);
    }

    /// <summary>
    /// Does nothing until a document, a font and a colour all exist, because the font name must be
    /// resolved through the document.
    /// </summary>
    private void UpdateDefaultAppearance()
    {
        if (this.Document == null || this.font == null || this.textColor == null)
        {
            return;
        }
        string fontName = this.Document.ResolveName(this.font);
        // Concatenates a prefix, the resolved font name, a separator, the formatted size, a
        // separator and the colour's text. It then appends the operator for 1-, 3- or 4-channel
        // colour spaces; any other count gets no suffix.
        string appearance = StringTable.GetString(281816) + fontName + StringTable.GetString(281818) + TextHelpers.FormatDecimal(this.font.Size) + StringTable.GetString(281812) + this.textColor.ToString();
        switch (this.textColor.Space.ChannelCount)
        {
            case 1:
                appearance += StringTable.GetString(281809);
                break;
            case 3:
                appearance += StringTable.GetString(281644);
                break;
            case 4:
                appearance += StringTable.GetString(281640);
                break;
        }
        // Encoding.ASCII turns any non-ASCII character in the font name into '?'.
        this.Properties.Set(StringTable.GetString(281643), new PdfString(Encoding.ASCII.GetBytes(appearance), false));
    }

    /// <summary>
    /// Bits are 1-based. Subtraction binds tighter than the shift, so bit 13 tests Flags2 &gt;&gt;
    /// 12, and % 2u reads its lowest bit.
    /// </summary>
    private bool GetFlag(byte bit)
    {
        return (this.Flags2 >> bit - 1) % 2u != 0u;
    }

    /// <summary>
    /// Clearing ANDs with uint.MaxValue ^ mask, which is the complement of the mask. For example,
    /// bit 14 clears 8192 and keeps every other bit.
    /// </summary>
    private void SetFlag(byte bit, bool value)
    {
        if (value)
        {
            this.Flags2 = this.Flags2 | 1u << bit - 1;
            return;
        }
        this.Flags2 = this.Flags2 & (uint.MaxValue ^ 1u << bit - 1);
    }

    private void DrawValue(ImageContent content)
    {
        this.DrawText(content, this.Value);
    }

    /// <summary>
    /// Empty or null text opens no layer at all. The origin is shifted by the content height before
    /// any layout draws.
    /// </summary>
    private void DrawText(ImageContent content, string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        content.RestartLayer();
        content.ApplyMatrix(1f, 0f, 0f, 1f, 0f, this.GetContentHeight());
        string shown = this.PrepareText(text);
        // Multiline always wins. The comb layout needs a length limit, no password and the comb
        // flag, and everything else is drawn as a single line.
        if (this.Multiline)
        {
            this.DrawMultilineText(shown, content);
        }
        else if (this.MaxLength != -1 && !this.Password && !this.Multiline && this.Comb)
        {
            this.DrawCombText(shown, content);
        }
        else
        {
            this.DrawSingleLineText(shown, content);
        }
        content.EndLayer();
    }

    /// <summary>
    /// Truncates first and masks afterwards, so the asterisk count never exceeds MaxLength.
    /// Example: "secret123" with limit 6 and Password gives "******".
    /// </summary>
    private string PrepareText(string text)
    {
        string result = text;
        if (this.MaxLength != -1 && result.Length > this.MaxLength)
        {
            result = result.Substring(0, this.MaxLength);
        }
        if (this.Password)
        {
            return new string('*', result.Length);
        }
        return result;
    }

    /// <summary>
    /// Draws MaxLength - 1 dividers at cell boundaries, each Height2 long. Example: width 100 with
    /// limit 5 gives cells of 20 and lines at 20, 40, 60 and 80. A Dashed Transform uses a 3-unit
    /// dash.
    /// </summary>
    private void DrawCombSeparators(ImageContent content)
    {
        if (this.FillStyle == null)
        {
            return;
        }
        float cellWidth = this.GetContentWidth() / this.MaxLength;
        Annotation4 pen = new PathSink((ColorBase)this.FillStyle);
        if (this.Transform == BorderStyleKind.Dashed)
        {
            pen.DashPattern = new OffsetValues(new float[] { 3f });
        }
        float x = 0f;
        for (int i = 1; i < this.MaxLength; i++)
        {
            x += cellWidth;
            content.StrokeLine(pen, x, 0f, x, this.Height2);
        }
    }

    /// <summary>
    /// Separators are drawn only for a Dashed or Solid Transform.
    /// </summary>
    private void DrawCombText(string text, ImageContent content)
    {
        if (this.Transform == BorderStyleKind.Dashed || this.Transform == BorderStyleKind.Solid)
        {
            this.DrawCombSeparators(content);
        }
        float x = 0f;
        float y = 0f;
        float height = this.GetContentHeight();
        float cellWidth = this.GetContentWidth() / this.MaxLength;
        // Right alignment starts after the unused cells. Center uses integer division, so with 5
        // cells and 2 characters the text starts (5 - 2) / 2 = 1 cell in, at x = 20 for width 100.
        if (this.Alignment == AutoSizeMode.Right)
        {
            x = (this.MaxLength - text.Length) * cellWidth;
        }
        else if (this.Alignment == AutoSizeMode.Center)
        {
            x = (this.MaxLength - text.Length) / 2 * cellWidth;
        }
        RenderSettings settings = new RenderSettings();
        settings.Alignment = VerticalAlignment.Center;
        settings.Style = HorizontalAlignment.Center;
        BrushBase brush = new SolidBrush2((ColorBase)this.TextColor);
        // A size of 0 selects a fitted font. At the first character missing from the base font,
        // the font is rebuilt by name with the same size and styles, and the scan stops there.
        PdfFont2 usedFont = this.Font.Size == 0f ? this.GetFittingFont(text) : this.Font;
        for (int i = 0; i < text.Length; i++)
        {
            if (!usedFont.BaseFont.ContainsGlyph(text[i]))
            {
                usedFont = new PdfFont2(usedFont.BaseFont.Name, usedFont.Size, usedFont.Bold, usedFont.Italic, usedFont.Underline, usedFont.Strikeout);
                break;
            }
        }
        // Each character is drawn centred in its own full-height cell, left to right.
        for (int i = 0; i < text.Length; i++)
        {
            content.DrawTextInRectWithOptions(new string(text[i], 1), usedFont, brush, new RectangleF(x, y, cellWidth, height), settings);
            x += cellWidth;
        }
    }

    /// <summary>
    /// The starting size is (Height2 - 2 × Rotation) / 1.42, for example (20 - 2) / 1.42 ≈ 12.68.
    /// It drops by 0.5 while the text is wider than Width2 truncated to an int, and stops shrinking
    /// once the size is 4.5 or less.
    /// </summary>
    private PdfFont2 GetFittingFont(string text)
    {
        int maxWidth = (int)this.Width2;
        float step = 0.5f;
        float height = this.Height2 - this.Rotation * 2;
        PdfFont2 result = new PdfFont2(this.Font.BaseFont);
        result.Size = height / 1.42f;
        result.Bold = this.Font.Bold;
        result.Italic = this.Font.Italic;
        result.Underline = this.Font.Underline;
        result.Strikeout = this.Font.Strikeout;
        while (result.GetTextWidth(text) > maxWidth && result.Size > 4f + step)
        {
            result.Size -= step;
        }
        return result;
    }

    /// <summary>
    /// Always starts at 12 and only shrinks, by 0.1 at a time, while the line count exceeds
    /// floor(Height2 / line height / 1.7). The size stays above 1. Example: height 60 and line
    /// height 12 allow floor(2.94) = 2 lines.
    /// </summary>
    private PdfFont2 GetFittingMultilineFont(string text)
    {
        PdfFont2 result = new PdfFont2(this.Font.Name, 12f, this.Font.Bold, this.Font.Italic, this.Font.Underline, this.Font.Strikeout);
        float step = 0.1f;
        while (this.CountLines(text, result) > Math.Floor(this.Height2 / result.GetTextHeight() / 1.7) && result.Size > 1f + step)
        {
            result.Size = result.Size - step;
        }
        return result;
    }

    /// <summary>
    /// Empty text counts as one line. Text is first split by a pattern and the parts counted
    /// recursively; each empty part still adds one.
    /// </summary>
    private int CountLines(string text, PdfFont2 usedFont)
    {
        if (text.Length == 0)
        {
            return 1;
        }
        int count = 0;
        int maxWidth = (int)this.Width2;
        string[] parts = Regex.Split(text, StringTable.GetString(281638));
        if (parts.Length > 1)
        {
            for (int i = 0; i < parts.Length; i++)
            {
                count += this.CountLines(parts[i], usedFont);
            }
            return count;
        }
        // Greedy word wrap: from each start it keeps the longest run of words whose joined width
        // fits. A single word too wide for the line is counted alone as one line instead of being
        // broken.
        parts = text.Split(new char[] { ' ' });
        if (parts.Length > 1)
        {
            int start = 0;
            while (start < parts.Length)
            {
                int end = parts.Length;
                for (; end > 0; end--)
                {
                    StringBuilder line = new StringBuilder();
                    for (int i = start; i < end; i++)
                    {
                        line.Append(parts[i]);
                        if (i < end - 1)
                        {
                            line.Append(' ');
                        }
                    }
                    if (!(usedFont.GetTextWidth(line.ToString()) > maxWidth))
                    {
                        break;
                    }
                }
                if (end <= start)
                {
                    end = start + 1;
                }
                start = end;
                count++;
            }
            return count;
        }
        // Without spaces, characters are added while the line is still narrower than the width.
        // Each counted line therefore ends with the character that reaches or passes the width.
        int position = 0;
        while (position < text.Length)
        {
            StringBuilder line = new StringBuilder();
            while ((line.Length == 0 || usedFont.GetTextWidth(line.ToString()) < maxWidth) && position < text.Length)
            {
                line.Append(text[position]);
                position++;
            }
            count++;
        }
        return count;
    }

    private void DrawSingleLineText(string text, ImageContent content)
    {
        // Padding is twice the border width and doubled again for Beveled or Inset. For example,
        // width 1 gives 2, or 4 when beveled.
        float padding = this.GraphicsState.Width * 2f;
        if (this.GraphicsState.Style == BorderStyleKind.Beveled || this.GraphicsState.Style == BorderStyleKind.Inset)
        {
            padding *= 2f;
        }
        PdfFont2 usedFont = this.Font.Size == 0f ? this.GetFittingFont(text) : this.Font;
        for (int i = 0; i < text.Length; i++)
        {
            if (!usedFont.BaseFont.ContainsGlyph(text[i]))
            {
                usedFont = new PdfFont2(usedFont.BaseFont.Name, usedFont.Size, usedFont.Bold, usedFont.Italic, usedFont.Underline, usedFont.Strikeout);
                break;
            }
        }
        RenderSettings settings = new RenderSettings();
        settings.Style = HorizontalAlignment.Center;
        // This vertical position centres the font's text height in the content height, and the
        // left-aligned paths use it.
        float y = this.GetContentHeight() / 2f - usedFont.GetTextHeight() / 2f;
        if (this.Alignment == AutoSizeMode.Left)
        {
            settings.Alignment = VerticalAlignment.Left;
            content.DrawTextWithOptions(text, usedFont, new SolidBrush2((ColorBase)this.TextColor), padding, y, settings);
            return;
        }
        // Center and Right use the aligned rectangle only when the text fits within content width
        // - 4 × padding + 1. Otherwise they fall back to drawing left-aligned at the padding, so
        // overflow starts at the left.
        if (this.Alignment == AutoSizeMode.Center)
        {
            if (usedFont.GetTextWidth(text) <= this.GetContentWidth() - 4f * padding + 1f)
            {
                settings.Alignment = VerticalAlignment.Center;
                content.DrawTextInRectWithOptions(text, usedFont, new SolidBrush2((ColorBase)this.TextColor), new RectangleF(0f, 0f, this.GetContentWidth(), this.GetContentHeight()), settings);
                return;
            }
            settings.Alignment = VerticalAlignment.Left;
            content.DrawTextWithOptions(text, usedFont, new SolidBrush2((ColorBase)this.TextColor), padding, y, settings);
            return;
        }
        // Alignment values other than Left, Center and Right draw nothing.
        if (this.Alignment != AutoSizeMode.Right)
        {
            return;
        }
        if (usedFont.GetTextWidth(text) <= this.GetContentWidth() - 4f * padding + 1f)
        {
            settings.Alignment = VerticalAlignment.Right;
            content.DrawTextInRectWithOptions(text, usedFont, new SolidBrush2((ColorBase)this.TextColor), new RectangleF(padding, 0f, this.GetContentWidth() - 2f * padding, this.GetContentHeight()), settings);
            return;
        }
        settings.Alignment = VerticalAlignment.Left;
        content.DrawTextWithOptions(text, usedFont, new SolidBrush2((ColorBase)this.TextColor), padding, y, settings);
    }

    /// <summary>
    /// Draws into the content rectangle inset by the padding on every side, top-anchored. Unmatched
    /// alignments keep the default setting of RenderSettings.
    /// </summary>
    private void DrawMultilineText(string text, ImageContent content)
    {
        float padding = this.GraphicsState.Width * 2f;
        if (this.GraphicsState.Style == BorderStyleKind.Beveled || this.GraphicsState.Style == BorderStyleKind.Inset)
        {
            padding *= 2f;
        }
        PdfFont2 usedFont = this.Font.Size == 0f ? this.GetFittingMultilineFont(text) : this.Font;
        for (int i = 0; i < text.Length; i++)
        {
            if (!usedFont.BaseFont.ContainsGlyph(text[i]))
            {
                usedFont = new PdfFont2(usedFont.BaseFont.Name, usedFont.Size, usedFont.Bold, usedFont.Italic, usedFont.Underline, usedFont.Strikeout);
                break;
            }
        }
        RenderSettings settings = new RenderSettings();
        settings.Style = HorizontalAlignment.Top;
        if (this.Alignment == AutoSizeMode.Center)
        {
            settings.Alignment = VerticalAlignment.Center;
        }
        else if (this.Alignment == AutoSizeMode.Left)
        {
            settings.Alignment = VerticalAlignment.Left;
        }
        else if (this.Alignment == AutoSizeMode.Right)
        {
            settings.Alignment = VerticalAlignment.Right;
        }
        content.DrawTextInRectWithOptions(text, usedFont, new SolidBrush2((ColorBase)this.TextColor), new RectangleF(padding, padding, this.GetContentWidth() - 2f * padding, this.GetContentHeight() - 2f * padding), settings);
    }

    /// <summary>
    /// With no document, nothing is loaded and font and colour stay unset. Otherwise the source is
    /// the own or nearest ancestor string, then the document root data, and with neither of those
    /// Helvetica 12 in black is used.
    /// </summary>
    private void LoadDefaultAppearance()
    {
        if (this.Document == null)
        {
            return;
        }
        byte[] data = null;
        PdfString appearance = this.Properties[StringTable.GetString(281660)] as PdfString;
        if (appearance == null && this.Properties[StringTable.GetString(281663)] != null)
        {
            PdfDictionary2 parent = this.Properties[StringTable.GetString(281663)] as PdfDictionary2;
            while (parent[StringTable.GetString(281660)] == null && parent[StringTable.GetString(281663)] != null)
            {
                parent = parent[StringTable.GetString(281663)] as PdfDictionary2;
            }
            appearance = parent[StringTable.GetString(281660)] as PdfString;
        }
        if (appearance != null)
        {
            data = appearance.GetBytes();
        }
        else
        {
            PdfString rootAppearance = this.Document.GetRootData();
            if (rootAppearance != null)
            {
                data = rootAppearance.GetBytes();
            }
        }
        if (data == null)
        {
            this.textColor = new RgbColor(0, 0, 0);
            this.font = new PdfFont2(Bytescout.PDF.StandardFonts.Helvetica, 12f);
            this.font.Changed += new FontChangedHandler(this.OnFontChanged);
            return;
        }
        // All operators are read before being applied, font operators first and colour operators
        // second.
        ContentParser parser = new ContentParser(new MemoryStream(data));
        List<IContentOperator> operators = new List<IContentOperator>();
        IContentOperator item;
        while ((item = parser.ReadOperator()) != null)
        {
            operators.Add(item);
        }
        this.ApplyFontOperators(operators);
        this.ApplyColorOperators(operators);
    }

    /// <summary>
    /// For 90 or 270 degrees, width and height are swapped, so a 100×20 field draws into a 20-wide,
    /// 100-tall content area.
    /// </summary>
    private float GetContentHeight()
    {
        if (this.Rotation2 == IconType.Rotate90 || this.Rotation2 == IconType.Rotate270)
        {
            return this.Width2;
        }
        return this.Height2;
    }

    private float GetContentWidth()
    {
        if (this.Rotation2 == IconType.Rotate90 || this.Rotation2 == IconType.Rotate270)
        {
            return this.Height2;
        }
        return this.Width2;
    }

    /// <summary>
    /// Returns a six-number affine matrix. 180 degrees negates both axes without translation, and
    /// 90 and 270 rotate and shift by Width2.
    /// </summary>
    private float[] GetContentMatrix()
    {
        if (this.Rotation2 == IconType.Rotate180)
        {
            return new float[] { -1f, 0f, 0f, -1f, 0f, 0f };
        }
        if (this.Rotation2 == IconType.Rotate90)
        {
            return new float[] { 0f, 1f, -1f, 0f, this.Width2, 0f };
        }
        if (this.Rotation2 == IconType.Rotate270)
        {
            return new float[] { 0f, -1f, 1f, 0f, this.Width2, 0f };
        }
        return new float[] { 1f, 0f, 0f, 1f, 0f, 0f };
    }

    /// <summary>
    /// Both outputs depend on the font, since the default-appearance string embeds the font's name
    /// and size.
    /// </summary>
    private void OnFontChanged(object sender)
    {
        this.UpdateAppearance();
        this.UpdateDefaultAppearance();
    }
}

/*
 * Implements a base for form fields whose title, names, flags and description are read from and
 * written to entries of the Properties dictionary, under keys produced by
 * ResourceStrings.DecodeString. Four appearance nodes are cached in private fields. Each is loaded
 * from a nested dictionary on first read and written back through ApplyAppearance, so the cache
 * and the dictionary change together. Hidden, Printable and FlagSeven are single bits of the
 * numeric Flags3 entry. Drawing helpers paint a background fill and one of several border styles
 * onto a PageTemplate, and static helpers copy dictionary entries and brush and appearance state
 * from one field to another.
 */
using System;
using System.Text;

internal abstract class FormField : FieldGeometry
{
    /// <summary>
    /// The base constructor runs first, then a null or empty title throws ArgumentNullException; a
    /// valid title goes through the Title setter into Properties.
    /// </summary>
    internal FormField(float x, float y, float width, float height, string title, Context context) : base(x, y, width, height, context)
    {
        if (!string.IsNullOrEmpty(title))
            Title = title;
        else
            throw new ArgumentNullException(ResourceStrings.DecodeString("2*F8@<", 59268));
    }

    /// <summary>
    /// Wraps an existing property dictionary with no title check, so Title falls back to an empty
    /// string when its entry is absent.
    /// </summary>
    internal FormField(PdfDictionary2 properties, Context context) : base(properties, context)
    { }

    /// <summary>
    /// Eight keys are cloned when present. Three more get special handling: one nested dictionary
    /// is set without a Clone call, and the other two are cloned through
    /// StrokeState.CloneProperties and TextStyle.CloneStyle. For these three, a missing entry or
    /// one that is not a dictionary leaves target unchanged.
    /// </summary>
    internal static void CopyDictionaryEntries(PdfDictionary2 source, PdfDictionary2 target)
    {
        var keys = new string[]
        { ResourceStrings.DecodeString("M?:", 60184), ResourceStrings.DecodeString(";84<3", 60421), ResourceStrings.DecodeString("1=80<3", 59519), ResourceStrings.DecodeString("2=3:21<3", 61981), ResourceStrings.DecodeString("B2?@A", 63294), ResourceStrings.DecodeString("?;.<3", 60275), ResourceStrings.DecodeString(";84<3D", 58450), ResourceStrings.DecodeString("8>3@<", 61213) };

        foreach (var key in keys)
        {
            var result = source[key];
            // Missing keys are skipped, so target keeps whatever it already held under that name.
            if (result != null)
                target.Set(key, result.Clone());
        }

        if (source[ResourceStrings.DecodeString("03=@A", 59115)] is PdfDictionary2 nested)
            target.Set(ResourceStrings.DecodeString("03=@A", 59115), nested);

        if (source[ResourceStrings.DecodeString("9<=@6", 62687)] is PdfDictionary2 border)
            target.Set(ResourceStrings.DecodeString("9<=@6", 62687), StrokeState.CloneProperties(border));

        if (source[ResourceStrings.DecodeString("43@6<:D", 58154)] is PdfDictionary2 textStyle)
            target.Set(ResourceStrings.DecodeString("43@6<:D", 58154), TextStyle.CloneStyle(textStyle));
    }

    /// <summary>
    /// Fills the whole field rectangle, from (0,0) to Width11 by Height10, with StartCap; nothing
    /// is drawn when StartCap is null.
    /// </summary>
    internal void PaintBackground(PageTemplate page)
    {
        if (base.StartCap != null)
        {
            var background = new SolidFillShape(StartCap);
            page.FillRectBounds(background, new System.Drawing.RectangleF(0, 0, base.Width11, base.Height10));
        }
    }

    /// <summary>
    /// Strokes in the EndCap color at Outline.Thickness, and draws nothing when EndCap is null.
    /// Outline.Units picks the style: an underline only, a plain or dashed rectangle, or the
    /// rectangle plus a gray shadow and a light bevel.
    /// </summary>
    internal void PaintBorder(PageTemplate page)
    {
        if (base.EndCap == null)
            return;

        ShapeBase2 pen = new PathShape2(EndCap);
        pen.LineWidth = Outline.Thickness;

        // The underline sits half a line width above y = Height10; with thickness 2 and height 20
        // it runs at y = 19. The early return skips the rectangle.
        if (Outline.Units == Placement.Underline)
        {
            page.StrokeLine(pen, 0, base.Height10 - pen.LineWidth / 2, base.Width11, base.Height10 - pen.LineWidth / 2);
            return;
        }

        // Insetting by half the line width keeps the whole stroke inside the field; thickness 2 on
        // a 100 by 20 field gives the rectangle (1, 1, 98, 18).
        var bounds = new System.Drawing.RectangleF(pen.LineWidth / 2, pen.LineWidth / 2, base.Width11 - pen.LineWidth, base.Height10 - pen.LineWidth);

        // Only the dashed style replaces the pen's Fill with Outline.Dimensions.
        if (Outline.Units == Placement.Dashed) pen.Fill = Outline.Dimensions;

        page.StrokeRectBounds(pen, bounds);

        // The inset style adds two gray lines, 1.5 line widths in from the x = 0 and y = 0 edges,
        // one horizontal and one vertical.
        if (Outline.Units == Placement.Inset)
        {
            ShapeBase2 shadow = new PathShape2(new RgbColor(128, 128, 128));
            shadow.LineWidth = Outline.Thickness;

            page.StrokeLine(shadow, shadow.LineWidth, 1.5f * shadow.LineWidth, base.Width11 - shadow.LineWidth, 1.5f * shadow.LineWidth);

            page.StrokeLine(shadow, 1.5f * shadow.LineWidth, 1.5f * shadow.LineWidth, 1.5f * shadow.LineWidth, base.Height10 - shadow.LineWidth);
        }

        // Both inset and beveled styles fill a light gray L-shaped band between distance t and 2t
        // from the y = Height10 and x = Width11 edges. With t = 1 on a 100 by 20 field the path
        // runs (1,19), (2,18), (98,18), (98,2), (99,1), (99,19) and then closes.
        if (Outline.Units == Placement.Inset || Outline.Units == Placement.Beveled)
        {
            var inset = Outline.Thickness;
            var path = new PathBuilder();

            path.MoveTo(inset, base.Height10 - inset);
            path.LineTo(2 * inset, base.Height10 - 2 * inset);
            path.LineTo(base.Width11 - 2 * inset, base.Height10 - 2 * inset);
            path.LineTo(base.Width11 - 2 * inset, 2 * inset);
            path.LineTo(base.Width11 - inset, inset);
            path.LineTo(base.Width11 - inset, base.Height10 - inset);

            path.ClosePath();

            var bevel = new SolidFillShape(new RgbColor(192, 192, 192));

            page.FillPath(bevel, path);
        }
    }

    /// <summary>
    /// Assigns the ten state brushes, BackgroundBrush and the four appearance properties from
    /// source to target. Reading a source appearance can load it from source's dictionary. Each
    /// appearance assignment runs ApplyAppearance on target, which binds the node to target.Owner
    /// and records it, or removes the entry when the value is null.
    /// </summary>
    internal static void CopyAppearanceState(FormField source, FormField target)
    {
        target.FillBrush = source.FillBrush;
        target.LineBrush = source.LineBrush;
        target.TextBrush = source.TextBrush;
        target.ShadowBrush = source.ShadowBrush;
        target.HighlightBrush = source.HighlightBrush;
        target.HoverBrush = source.HoverBrush;
        target.PressedBrush = source.PressedBrush;
        target.DisabledBrush = source.DisabledBrush;
        target.FocusBrush = source.FocusBrush;
        target.SelectedBrush = source.SelectedBrush;
        target.NormalAppearance = source.NormalAppearance;
        target.RollOverAppearance = source.RollOverAppearance;
        target.DownAppearance = source.DownAppearance;
        target.AlternateAppearance = source.AlternateAppearance;
        target.BackgroundBrush = source.BackgroundBrush;
    }

    /// <summary>
    /// Bits are numbered from 1: bit n tests the value 1 &lt;&lt; (n - 1), so bit 3 checks 4.
    /// Shifting right and taking the remainder by 2 isolates that bit.
    /// </summary>
    private bool IsFlagSet(byte bit)
    {
        if (((Flags3 >> (bit - 1)) % 2) == 0) return false;
        return true;
    }

    /// <summary>
    /// Subtraction binds tighter than shifts, so the mask is 1u &lt;&lt; (bit - 1). Clearing ANDs
    /// with that mask XORed against uint.MaxValue; bit 2 gives 0xFFFFFFFD. Every call rewrites the
    /// whole Flags3 entry.
    /// </summary>
    private void SetFlag(byte bit, bool enabled)
    {
        if (enabled)
            Flags3 |= 1u << bit - 1;
        else
            Flags3 &= (uint.MaxValue ^ 1u << bit - 1);
    }

    /// <summary>
    /// Looks up key inside a nested dictionary of Properties and caches a wrapped node. If the
    /// outer or inner entry is missing or is not a dictionary, the cache stays null and the getter
    /// tries again on each read.
    /// </summary>
    private void LoadAppearance(string key)
    {
        if (this.Properties[ResourceStrings.DecodeString("<5=5@A=:", 62811)] is PdfDictionary2 appearances)
            if (appearances[key] is PdfDictionary2 appearance)
                StoreAppearance(new EncodedTextNode(appearance, this.Owner), key);
    }

    /// <summary>
    /// A non-null node is bound to Owner and cached, and its GetConfig result is stored under key
    /// in a nested dictionary created on demand. A null value clears the cache and removes key, and
    /// drops the nested dictionary once it is empty.
    /// </summary>
    private void ApplyAppearance(EncodedTextNode appearance, string key)
    {
        EncodedTextNode bound = appearance;
        if (bound != null)
        {
            bound = (EncodedTextNode) appearance.Bind(this.Owner);
            StoreAppearance(bound, key);

            if (!(this.Properties[ResourceStrings.DecodeString(":=>3:", 57892)] is PdfDictionary2))
                this.Properties.Set(ResourceStrings.DecodeString(":=>3:", 57892), new PdfDictionary2());

            (this.Properties[ResourceStrings.DecodeString(":=>3:", 57892)] as PdfDictionary2).Set(key, bound.GetConfig());
        }
        else
        {
            StoreAppearance(null, key);

            if (this.Properties[ResourceStrings.DecodeString(":=>3:", 57892)] is PdfDictionary2 appearances)
            {
                appearances.Remove(key);
                if (appearances.Count == 0)
                    this.Properties.Remove(ResourceStrings.DecodeString(":=>3:", 57892));
            }
        }
    }

    /// <summary>
    /// Picks one of the four cache fields by comparing key with four decoded names; any other key
    /// is ignored.
    /// </summary>
    private void StoreAppearance(EncodedTextNode appearance, string key)
    {
        if (key == ResourceStrings.DecodeString("=?>", 61042))
            normalAppearance = appearance;
        else if (key == ResourceStrings.DecodeString("4:9A", 60930))
            rollOverAppearance = appearance;
        else if (key == ResourceStrings.DecodeString("7<=5", 63627))
            downAppearance = appearance;
        else if (key == ResourceStrings.DecodeString("Ba<3", 59400)) alternateAppearance = appearance;
    }

    /// <summary>
    /// Held only in the private text field and never written to Properties.
    /// </summary>
    public string Text
    { get { return text; }
        internal set { text = value; } }

    /// <summary>
    /// Returns an empty string when the entry is missing or is not a PdfString; the setter ignores
    /// null and keeps the existing title.
    /// </summary>
    public string Title
    { get { return (((this.Properties[ResourceStrings.DecodeString("@<>B", 63640)] as PdfString)?.GetText()) ?? ""); }
        internal set
        {
            if (value == null) return;
            this.Properties.Set(ResourceStrings.DecodeString("@<>B", 61480), new PdfString(value));
        }
    }

    public string FullName
    {
        get
        {
            // Starts from the field's own name entry, or, for a RadioButton without one, from its
            // non-empty GroupName. Each ancestor name is then prepended with a separator, so c
            // under b under a yields a, separator, b, separator, c; unnamed ancestors add nothing.
            var builder = new StringBuilder();
            if (this.Properties[ResourceStrings.DecodeString("30?6", 58998)] is PdfString partialName)
                builder.Append(partialName.GetText());
            else if (this is RadioButton)
            {
                if (((( RadioButton) this).GroupName) != "")
                    builder.Append((( RadioButton) this).GroupName);
            }

            if (this.Properties[ResourceStrings.DecodeString(":43@68<", 60023)] is PdfDictionary2 parent)
            {
                do
                {
                    if (parent[ResourceStrings.DecodeString("30?6", 58998)] is PdfString parentName)
                        builder.Insert(0, string.Concat((parentName.GetText()), ResourceStrings.DecodeString("4", 58796)));
                } while ((parent = parent[ResourceStrings.DecodeString(":43@68<", 60023)] as PdfDictionary2) != null);
            }

            return builder.ToString();
        }
        // Splits on '.', gives the last segment to this field and hands the remaining segments,
        // right to left, to the parent chain.
        internal set
        {
            if (value == null) return;
            var parts = value.Split(new[] { '.' });
            // An empty value, or one ending in '.', removes the name entry instead; parts still
            // drives the parent walk below.
            if (value.Length > 0 && parts[parts.Length - 1] != "")
            {
                string suffix = "";
                string prefix;
                if (this.Properties[ResourceStrings.DecodeString("4;=>2<:,A2;", 63522)] != null && this.Properties[ResourceStrings.DecodeString("7<:@4D4@", 60720)] != null)
                {
                    prefix = this.Properties[ResourceStrings.DecodeString("4;=>2<:,A2;", 63522)].ToString();
                    // The second entry keeps its text with every occurrence of the old name
                    // removed: old name x and entry xy give suffix y, so renaming to z stores zy.
                    suffix = this.Properties[ResourceStrings.DecodeString("7<:@4D4@", 60720)].ToString().Replace((prefix), "");
                }

                this.Properties.Set(ResourceStrings.DecodeString("4;=>2<:,A2;", 63522), new PdfString(parts[parts.Length - 1]));
                if (this.Properties[ResourceStrings.DecodeString("7<:@4D4@", 60720)] != null)
                    this.Properties.Set(ResourceStrings.DecodeString("7<:@4D4@", 60720), new PdfString(parts[parts.Length - 1] + suffix));
            }
            else
                this.Properties.Remove(ResourceStrings.DecodeString("4;=>2<:,A2;", 63522));

            var parent = this.Properties[ResourceStrings.DecodeString("92<8=B", 59091)] as PdfDictionary2;
            // For a.b.c the field gets c, its parent b and the grandparent a; segments beyond the
            // available parents are dropped.
            if (parent != null)
                for (var index = parts.Length - 2; index >= 0; index--)
                    if (parent != null)
                    {
                        parent.Set(ResourceStrings.DecodeString("4;=>2<:,A2;", 63522), new PdfString(parts[index]));

                        parent = parent[ResourceStrings.DecodeString("92<8=B", 59091)] as PdfDictionary2;
                    }
                    else
                        break;
        }
    }

    /// <summary>
    /// The getter returns an empty string when the entry is absent; the setter stores an empty
    /// string for null.
    /// </summary>
    internal string Label
    { get { return (((this.Properties[ResourceStrings.DecodeString("952:", 61281)] as PdfString)?.GetText()) ?? ""); } set { this.Properties.Set(ResourceStrings.DecodeString("C6588?6,C<:A0Q2434;", 62491), new PdfString((value) ?? "")); } }

    /// <summary>
    /// The three flag properties map to bits 1, 2 and 3 of Flags3, that is, the values 1, 2 and 4.
    /// </summary>
    public override bool FlagSeven
    { get { return IsFlagSet(1); }
        set { SetFlag(1, value); } }

    public bool Hidden
    { get { return IsFlagSet(2); }
        set { SetFlag(2, value); } }

    public bool Printable
    { get { return IsFlagSet(3); }
        set { SetFlag(3, value); } }

    /// <summary>
    /// Each appearance getter loads from the dictionary only while its cache field is null, so a
    /// stored node is not reloaded.
    /// </summary>
    public EncodedTextNode NormalAppearance
    { get { if (normalAppearance == null) LoadAppearance(ResourceStrings.DecodeString("1*", 59222)); return normalAppearance; }
        set { ApplyAppearance(value, ResourceStrings.DecodeString("%$", 60549)); } }

    public EncodedTextNode RollOverAppearance
    { get { if (rollOverAppearance == null) LoadAppearance(ResourceStrings.DecodeString("#\"", 62352)); return rollOverAppearance; }
        set { ApplyAppearance(value, ResourceStrings.DecodeString(")\"", 61570)); } }

    public EncodedTextNode DownAppearance
    { get { if (downAppearance == null) LoadAppearance(ResourceStrings.DecodeString("\"\"", 62852)); return downAppearance; }
        set { ApplyAppearance(value, ResourceStrings.DecodeString("'&", 63592)); } }

    public EncodedTextNode AlternateAppearance
    { get { if (alternateAppearance == null) LoadAppearance(ResourceStrings.DecodeString("*'", 59082)); return alternateAppearance; }
        set { ApplyAppearance(value, ResourceStrings.DecodeString("!&", 60449)); } }

    internal string Description
    { get { return (((this.Properties[ResourceStrings.DecodeString("5;;>A", 61912)] as PdfString)?.GetText()) ?? ""); }
        set
        {
            if (value == null) return;
            this.Properties.Set(ResourceStrings.DecodeString("?31<1[7D=2", 61866), new PdfString(value));
        }
    }

    /// <summary>
    /// A missing or non-numeric entry reads as 0; each write replaces the entry with a new
    /// PdfNumber.
    /// </summary>
    internal uint Flags3
    { get { return (uint) ((this.Properties[ResourceStrings.DecodeString("80;9", 57634)] as PdfNumber)?.GetValue() ?? 0); }
        set { this.Properties.Set(ResourceStrings.DecodeString("5:4:B", 58439), new PdfNumber(value)); } }

    /// <summary>
    /// Null here means either not yet loaded or not present in the dictionary.
    /// </summary>
    private EncodedTextNode normalAppearance;
    private EncodedTextNode rollOverAppearance;
    private EncodedTextNode downAppearance;
    private EncodedTextNode alternateAppearance;
    private string text;
}

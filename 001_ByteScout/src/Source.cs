/// <summary>
/// A positioned layout element built either from a ResourceProperties object plus a rectangle, or
/// from an existing dictionary and context. It exposes geometry, a title string and a lazily
/// created graphics-state table, all stored in its property dictionary. CreateFor reuses the
/// instance while it has no page, and otherwise clones selected entries into a new Source for the
/// annotation.
/// </summary>
internal class Source : LayoutElement
{
    private readonly ResourceProperties document;
    private GraphicsStateProperties values;
    public override ElementKind2 Appearance
    {
        get
        {
            return ElementKind2.Source;
        }
    }
    public float Left
    {
        get
        {
            return X;
        }
        set
        {
            X = value;
        }
    }
    public float Top
    {
        get
        {
            return Y;
        }
        set
        {
            Y = value;
        }
    }
    public float Width10
    {
        get
        {
            return Width;
        }
        set
        {
            Width = value;
        }
    }
    public float Height9
    {
        get
        {
            return Height;
        }
        set
        {
            Height = value;
        }
    }
    public ResourceProperties Owner2
    {
        get
        {
            return document;
        }
    }
    public GraphicsStateProperties Resources
    {
        get
        {
            // The table is built on first read and cached in the field, so later reads return the
            // same object.
            if (values == null)
                LoadValues();
            return values;
        }
    }
    public string Title
    {
        get
        {
            PdfString text = Properties[ResourceStrings.DecodeString("", 58212)] as PdfString;
            // A missing entry, or one that is not a PdfString, reads as an empty string rather
            // than null.
            if (text == null)
                return "";
            return text.GetText();
        }
        set
        {
            // Null or empty input removes the entry instead of storing an empty string.
            if (string.IsNullOrEmpty(value))
                Properties.Remove(ResourceStrings.DecodeString("", 61482));
            else
                Properties.Set(ResourceStrings.DecodeString("", 61482), new PdfString(value));
        }
    }
    public Source(ResourceProperties document, float left, float top, float width, float height)
        : base(left, top, width, height, null)
    {
        if (document == null)
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 60626));
        // The type name is set before the document's properties are stored, and the same decoded
        // string serves as both the type value and the key for those properties.
        Properties.Set(ResourceStrings.DecodeString("", 57819), new PdfName(ResourceStrings.DecodeString("", 62484)));
        this.document = document;
        Properties.Set(ResourceStrings.DecodeString("", 62484), this.document.GetProperties());
    }
    public Source(ResourceProperties document, System.Drawing.RectangleF bounds)
        : this(document, bounds.Left, bounds.Top, bounds.Width, bounds.Height)
    {
    }
    internal Source(PdfDictionary2 properties, Context context)
        : base(properties, context)
    {
    }
    internal override LayoutElement CreateFor(Context context, Annotation annotation)
    {
        // An element not yet on a page is bound in place and returned itself, so no copy is made
        // the first time it is placed.
        if (Page == null)
        {
            Attach(context);
            AttachToPage(annotation, true);
            return this;
        }
        PdfDictionary2 copy = PropertyCopier.ExtractProperties(Properties);
        PdfObject first = Properties[ResourceStrings.DecodeString("", 62809)];
        if (first != null)
            copy.Set(ResourceStrings.DecodeString("", 62809), first.Clone());
        // The dictionary entry goes through ValueCloner, while the entry before it uses a plain
        // Clone.
        PdfDictionary2 dictionary = Properties[ResourceStrings.DecodeString("", 60118)] as PdfDictionary2;
        if (dictionary != null)
            copy.Set(ResourceStrings.DecodeString("", 60118), ValueCloner.Clone(dictionary));
        // This entry may hold a boolean, which is cloned, or a dictionary, which is wrapped; any
        // other type is left out of the copy.
        PdfObject state = Properties[ResourceStrings.DecodeString("", 60413)];
        if (state is PdfBoolean)
            copy.Set(ResourceStrings.DecodeString("", 60413), state.Clone());
        else if (state is PdfDictionary2)
            copy.Set(ResourceStrings.DecodeString("", 60413), ValueWrapper.Wrap(state as PdfDictionary2));
        Source result = new Source(copy, context);
        result.AttachToPage(Page, false);
        result.AttachToPage(annotation, true);
        return result;
    }
    internal override void Attach(Context context)
    {
        Owner = context;
    }
    internal override void Reset()
    {
    }
    private void LoadValues()
    {
        PdfDictionary2 table = Properties[ResourceStrings.DecodeString("", 58900)] as PdfDictionary2;
        // An existing table is wrapped as it stands, so changes through Resources go into the
        // stored dictionary.
        if (table != null)
        {
            values = new GraphicsStateProperties(table);
            return;
        }
        // With no stored table, an empty one is created and its values are written back under the
        // same key, so the next load finds it.
        values = new GraphicsStateProperties();
        Properties.Set(ResourceStrings.DecodeString("", 58900), values.GetValues());
    }
}

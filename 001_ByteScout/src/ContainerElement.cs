/// <summary>
/// A layout element with no appearance kind, wrapping a property dictionary. CreateFor builds a
/// fresh copy bound to the given context and annotation, carrying over one cloned entry. AdoptState
/// stores another element's whole dictionary inside this one.
/// </summary>
internal class ContainerElement : LayoutElement
{
    internal ContainerElement(PdfDictionary2 properties, Context context)
        : base(properties, context)
    {
    }
    public override ElementKind2 Appearance
    {
        get
        {
            return ElementKind2.None;
        }
    }
    internal override LayoutElement CreateFor(Context context, Annotation annotation)
    {
        PdfDictionary2 copy = PropertyCopier.ExtractProperties(Properties);
        PdfObject value = Properties[ResourceStrings.DecodeString("", 59051)];
        // The entry is copied only when present and is cloned rather than shared, so the copy can
        // change it without touching this element's dictionary.
        if (value != null)
            copy.Set(ResourceStrings.DecodeString("", 59051), value.Clone());
        ContainerElement result = new ContainerElement(copy, context);
        result.AttachToPage(Page, false);
        result.AttachToPage(annotation, true);
        return result;
    }
    internal override void Reset()
    {
    }
    internal override void Attach(Context context)
    {
        Owner = context;
    }
    internal void AdoptState(LayoutElement element)
    {
        Properties.Set(ResourceStrings.DecodeString("", 62964), element.Properties);
    }
}

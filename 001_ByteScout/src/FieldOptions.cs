/// <summary>
/// Wraps a PDF dictionary holding a value object and two boolean flags, read and written through
/// properties. A missing or non-boolean flag entry reads as false. The parameterless constructor
/// seeds a new dictionary with two name entries, the other wraps the given one without copying, and
/// GetStore returns that same dictionary so its owner can store it.
/// </summary>
internal class FieldOptions
{

    private readonly PdfDictionary2 dict;

    internal PdfObject Value
    {
        get { return dict[ResourceStrings.DecodeString("", 59055)]; }
        set { dict.Set(ResourceStrings.DecodeString("", 62456), value); }
    }

    internal bool IsEnabled
    {
        get
        {
            PdfBoolean resources = dict[ResourceStrings.DecodeString("", 61592)] as PdfBoolean;

            if (resources == null)
                return false;

            return resources.GetValue();
        }

        set
        {
            dict.Set(ResourceStrings.DecodeString("", 62783), new PdfBoolean(value));
        }
    }

    internal bool IsVisible
    {
        get
        {
            PdfBoolean procset = dict[ResourceStrings.DecodeString("", 62989)] as PdfBoolean;

            if (procset == null)
                return false;

            return procset.GetValue();
        }

        set
        {
            dict.Set(ResourceStrings.DecodeString("", 63514), new PdfBoolean(value));
        }
    }

    /// <summary>
    /// Used by Annotation when no options entry exists; the returned store is then set into the
    /// annotation's dictionary.
    /// </summary>
    public FieldOptions()
    {

        dict = new PdfDictionary2();

        dict.Set(ResourceStrings.DecodeString("", 62109), new PdfName(ResourceStrings.DecodeString("", 57800)));
        dict.Set(ResourceStrings.DecodeString("", 57892), new PdfName(ResourceStrings.DecodeString("", 60121)));
    }

    public FieldOptions(PdfDictionary2 dict)
    {

        this.dict = dict;
    }

    internal PdfDictionary2 GetStore()
    {

        return dict;
    }
}

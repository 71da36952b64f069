/// <summary>
/// Presents a PDF dictionary as a layer with a text name, and the dictionary is its only state.
/// Each constructor stores the wrapper in the dictionary's Tag, so Wrap can return the existing
/// wrapper instead of making a second one over the same dictionary. GetPropertyBag exposes the
/// dictionary to callers that place it in a PDF array.
/// </summary>
internal class Layer2
{
    private readonly PdfDictionary2 dictionary;

    public string Name
    {
        get
        {
            PdfString text = dictionary[ResourceStrings.DecodeString("", 60844)] as PdfString;
            if (text == null)
            {
                // A missing entry, or one that is not a PdfString, reads as an empty name and
                // never as null.
                return "";
            }
            return text.GetText();
        }
        set
        {
            // Null and empty values both store an empty PdfString rather than removing the entry.
            if (string.IsNullOrEmpty(value))
            {
                dictionary.Set(ResourceStrings.DecodeString("", 59354), new PdfString(""));
            }
            else
            {
                dictionary.Set(ResourceStrings.DecodeString("", 59354), new PdfString(value));
            }
        }
    }

    public Layer2(string name)
    {
        if (name == null)
        {
            throw new System.NullReferenceException();
        }
        dictionary = new PdfDictionary2();
        dictionary.Set(ResourceStrings.DecodeString("", 59964), new PdfString(name));
        dictionary.Set(ResourceStrings.DecodeString("", 59874), new PdfName(ResourceStrings.DecodeString("", 61609)));
        dictionary.Tag = this;
    }

    private Layer2(PdfDictionary2 source)
    {
        dictionary = source;
        dictionary.Tag = this;
    }

    internal static Layer2 Wrap(PdfDictionary2 source)
    {
        if (source.Tag is Layer2)
        {
            return source.Tag as Layer2;
        }
        return new Layer2(source);
    }

    public override string ToString()
    {
        return Name;
    }

    internal PdfDictionary2 GetPropertyBag()
    {
        return dictionary;
    }
}

/// <summary>
/// Adapts a MapDocument to Context by sending each call on to the document's Features, Styles or
/// Theme. Font registration and removal pass fields to Theme's AddEntry and RemoveEntry. Theme's
/// Options handles the name lookups.
/// </summary>
internal class NodeAccessor : Context {
    private readonly MapDocument document;

    internal NodeAccessor(MapDocument document) {
        this.document = document;
    }

    public Annotation GetItemByKey(PdfDictionary2 key) {
        return document.Features.FindPage(key);
    }

    public Annotation GetItemAt(int index) {
        // An out-of-range index returns null instead of throwing.
        if (index >= document.Features.Count || index < 0) {
            return null;
        }

        return document.Features[index];
    }

    public int Count {
        get { return document.Features.Count; }
    }

    /// <summary>
    /// The cached entry may be the array itself or a dictionary that holds it; anything else, or no
    /// entry, gives null.
    /// </summary>
    public PdfArray FindFamily(string name) {
        PdfObject entry = document.Styles.RangeStyleCache.Evaluate(name);
        if (entry == null) {
            return null;
        }

        if (entry is PdfArray) {
            return entry as PdfArray;
        }

        if (entry is PdfDictionary2) {
            return ((PdfDictionary2)entry)[ResourceStrings.DecodeString("", 62943)] as PdfArray;
        }

        return null;
    }

    public void RegisterFont(FormField field) {
        document.Theme.AddEntry(field);
    }

    public void UnregisterFont(FormField field) {
        // Removal is keyed by the field's Properties dictionary, not by the field object.
        document.Theme.RemoveEntry(field.Properties);
    }

    public string DescribeFont(PdfFont2 font) {
        return document.Theme.Options.Resolve(ResourceKind.Font, font.Backend.GetContext());
    }

    public PdfDictionary2 CreateFontFace(string name) {
        return document.Theme.Options.Lookup(name, ResourceKind.Font) as PdfDictionary2;
    }

    public PdfString GetFontCatalog() {
        return document.Theme.Storage;
    }
}

/// <summary>
/// Wraps a PdfDictionary2 with a style name mapped through PdfEnumMapper and a numeric line width
/// that reads 0 when missing. Each setter writes its entry and then raises Changed. The store is
/// either created fresh or adopted from the caller and returned by GetStore.
/// </summary>
internal class BorderStyleSettings {
    private readonly PdfDictionary2 dictionary;
    internal event ChangedHandler Changed;
    public BoolKind Style {
        get {
            return PdfEnumMapper.NameToBoolKind(dictionary[StringTable.GetString(280517)] as PdfName);
        }
        set {
            dictionary.Set(StringTable.GetString(280519), PdfEnumMapper.BoolKindToName(value));
            if (Changed != null) {
                Changed(this);
            }
        }
    }
    public float LineWidth {
        get {
            PdfNumber number = dictionary[StringTable.GetString(280513)] as PdfNumber;
            if (number == null) {
                return 0f;
            }
            return (float)number.GetValue();
        }
        set {
            // The range is inclusive, so 0 and 2 pass while 2.5 throws CacheErrorOne before
            // anything is written.
            if (value < 0f || value > 2f) {
                throw new CacheErrorOne();
            }
            dictionary.Set(StringTable.GetString(280515), new PdfNumber(value));
            if (Changed != null) {
                Changed(this);
            }
        }
    }
    internal BorderStyleSettings() {
        dictionary = new PdfDictionary2();
    }
    internal BorderStyleSettings(PdfDictionary2 dictionary) {
        this.dictionary = dictionary;
    }
    internal PdfDictionary2 GetStore() {
        return dictionary;
    }
}

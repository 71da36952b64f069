/// <summary>
/// Wraps a PdfDictionary2 and exposes typed views of its entries, looked up through StringTable
/// keys and converted with PdfEnumMapper (numbers and color arrays) or PdfString (text). Getters
/// fall back to null for colors and "" for text when an entry is missing or has another type.
/// Setters remove the entry on null or empty input instead of storing it. The parameterless
/// constructor starts a fresh dictionary, while the other adopts the caller's instance, which
/// GetStore returns again, so edits are shared with whoever holds it.
/// </summary>
internal class AnnotationInfo {
    /// <summary>
    /// Backing store for every property; values are read from it and written to it on each access,
    /// and nothing is cached in fields.
    /// </summary>
    private readonly PdfDictionary2 dictionary;
    public IconType Alignment {
        get {
            return PdfEnumMapper.RealToRotationAngleKind(dictionary[StringTable.GetString(280358)] as PdfNumber);
        }
        set {
            dictionary.Set(StringTable.GetString(280352), PdfEnumMapper.RotationAngleKindToReal(value));
        }
    }
    public ColorModel Destination {
        get {
            PdfArray array = dictionary[StringTable.GetString(280354)] as PdfArray;
            // An empty array is treated like a missing one, so ArrayToColor only receives arrays
            // with at least one element; Action below follows the same rule.
            if (array == null || array.Count == 0) {
                return null;
            }
            return PdfEnumMapper.ArrayToColor(array);
        }
        set {
            // A null color removes the entry instead of writing an empty array.
            if (value == null) {
                dictionary.Remove(StringTable.GetString(280381));
                return;
            }
            dictionary.Set(StringTable.GetString(280381), PdfEnumMapper.ColorToArray(value));
        }
    }
    public ColorModel Action {
        get {
            PdfArray array = dictionary[StringTable.GetString(280376)] as PdfArray;
            if (array == null || array.Count == 0) {
                return null;
            }
            return PdfEnumMapper.ArrayToColor(array);
        }
        set {
            if (value == null) {
                dictionary.Remove(StringTable.GetString(280379));
                return;
            }
            dictionary.Set(StringTable.GetString(280379), PdfEnumMapper.ColorToArray(value));
        }
    }
    public string Text {
        get {
            PdfString text = dictionary[StringTable.GetString(280374)] as PdfString;
            if (text != null) {
                return text.GetText();
            }
            return "";
        }
        set {
            // Null and empty input both remove the entry, so this setter never stores a
            // zero-length PdfString; Author and Subject behave the same way.
            if (string.IsNullOrEmpty(value)) {
                dictionary.Remove(StringTable.GetString(280369));
                return;
            }
            dictionary.Set(StringTable.GetString(280369), new PdfString(value, false));
        }
    }
    public string Author {
        get {
            PdfString text = dictionary[StringTable.GetString(280332)] as PdfString;
            if (text != null) {
                return text.GetText();
            }
            return "";
        }
        set {
            if (string.IsNullOrEmpty(value)) {
                dictionary.Remove(StringTable.GetString(280335));
                return;
            }
            dictionary.Set(StringTable.GetString(280335), new PdfString(value, false));
        }
    }
    public string Subject {
        get {
            PdfString text = dictionary[StringTable.GetString(280330)] as PdfString;
            if (text != null) {
                return text.GetText();
            }
            return "";
        }
        set {
            if (string.IsNullOrEmpty(value)) {
                dictionary.Remove(StringTable.GetString(280325));
                return;
            }
            dictionary.Set(StringTable.GetString(280325), new PdfString(value, false));
        }
    }
    internal AnnotationInfo() {
        dictionary = new PdfDictionary2();
    }
    internal AnnotationInfo(PdfDictionary2 dictionary) {
        this.dictionary = dictionary;
    }
    internal PdfDictionary2 GetStore() {
        return dictionary;
    }
    /// <summary>
    /// Only reads source. Each of the eight listed entries that is present is cloned into the new
    /// dictionary and absent ones are left out. Each of the three stream entries is replaced by
    /// what ImageContent.Decode returns for it.
    /// </summary>
    internal static PdfDictionary2 ExtractTextData(PdfDictionary2 source) {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[]{StringTable.GetString(280320), StringTable.GetString(280322), StringTable.GetString(280349), StringTable.GetString(280344), StringTable.GetString(280347), StringTable.GetString(280342), StringTable.GetString(280337), StringTable.GetString(280428)};
        for (int i = 0; i < keys.Length; i++) {
            PdfObject value = source[keys[i]];
            if (value != null) {
                result.Set(keys[i], value.Clone());
            }
        }
        string[] streamKeys = new string[]{StringTable.GetString(280431), StringTable.GetString(280425), StringTable.GetString(280420)};
        for (int i = 0; i < streamKeys.Length; i++) {
            // An entry under a stream key that is not a PdfStream2 is skipped, not cloned.
            PdfStream2 stream = source[streamKeys[i]] as PdfStream2;
            if (stream != null) {
                result.Set(streamKeys[i], ImageContent.Decode(stream));
            }
        }
        return result;
    }
}

/// <summary>
/// Wraps a PdfDictionary2 holding a border width, a line style and a dash array, and raises Updated
/// after each successful set so an owner can react. Thickness reads 1 when missing, and DashPattern
/// reads a single 3. Setting the style to Dashed also fills in that default dash when the checked
/// entry is absent, and because that assignment raises Updated itself, the event fires twice in
/// that case. ExtractBorderData is static and copies border entries out of another dictionary.
/// </summary>
internal class BorderSettings {
    private readonly PdfDictionary2 dictionary;
    internal event UpdatedHandler Updated;
    public float Thickness {
        get {
            PdfNumber number = dictionary[StringTable.GetString(280541)] as PdfNumber;
            if (number == null) {
                return 1f;
            }
            return (float)number.GetValue();
        }
        set {
            // Negative widths throw before anything is written, so the store and listeners are
            // untouched; zero is accepted.
            if (value < 0f) {
                throw new System.ArgumentOutOfRangeException();
            }
            dictionary.Set(StringTable.GetString(280543), new PdfNumber(value));
            if (Updated != null) {
                Updated(this);
            }
        }
    }
    public BorderStyleKind LineEnding {
        get {
            return PdfEnumMapper.NameToDashKind(dictionary[StringTable.GetString(280537)] as PdfName);
        }
        set {
            dictionary.Set(StringTable.GetString(280539), PdfEnumMapper.DashKindToName(value));
            // Example: setting Dashed on a store with no dash entry writes the style, assigns the
            // default pattern {3} (whose setter raises Updated), and then raises Updated again
            // below.
            if (value == BorderStyleKind.Dashed && dictionary[StringTable.GetString(280533)] == null) {
                DashPattern = new OffsetValues(new float[]{3f});
            }
            if (Updated != null) {
                Updated(this);
            }
        }
    }
    public OffsetValues DashPattern {
        get {
            PdfArray array = dictionary[StringTable.GetString(280535)] as PdfArray;
            if (array == null) {
                return new OffsetValues(new float[]{3f});
            }
            float[] values = new float[array.Count];
            for (int i = 0; i < array.Count; i++) {
                PdfNumber number = array[i] as PdfNumber;
                // A non-number stops the copy and the remaining slots stay 0, so [2, name, 4]
                // gives {2, 0, 0}.
                if (number == null) {
                    break;
                }
                values[i] = (float)number.GetValue();
            }
            return new OffsetValues(values);
        }
        set {
            if (value == null) {
                throw new System.NullReferenceException();
            }
            PdfArray array = new PdfArray();
            float[] values = value.GetValues();
            for (int i = 0; i < values.Length; i++) {
                array.Add(new PdfNumber(values[i]));
            }
            dictionary.Set(StringTable.GetString(280529), array);
            if (Updated != null) {
                Updated(this);
            }
        }
    }
    internal BorderSettings() {
        dictionary = new PdfDictionary2();
    }
    internal BorderSettings(PdfDictionary2 dictionary) {
        this.dictionary = dictionary;
    }
    internal PdfDictionary2 GetStore() {
        return dictionary;
    }
    /// <summary>
    /// Clones the three plain entries that are present and rebuilds the array entry from clones of
    /// its elements; a non-array value under that key is left out.
    /// </summary>
    internal static PdfDictionary2 ExtractBorderData(PdfDictionary2 source) {
        PdfDictionary2 result = new PdfDictionary2();
        string[] keys = new string[]{StringTable.GetString(280531), StringTable.GetString(280360), StringTable.GetString(280362)};
        for (int i = 0; i < keys.Length; i++) {
            PdfObject value = source[keys[i]];
            if (value != null) {
                result.Set(keys[i], value.Clone());
            }
        }
        PdfArray array = source[StringTable.GetString(280356)] as PdfArray;
        if (array != null) {
            PdfArray copy = new PdfArray();
            for (int i = 0; i < array.Count; i++) {
                copy.Add(array[i].Clone());
            }
            result.Set(StringTable.GetString(280356), copy);
        }
        return result;
    }
}

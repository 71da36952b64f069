/// <summary>
/// Holds one text value and always reports kind code 65.
/// </summary>
internal struct CodedText42 : ILabeledItem {
    private string text;
    public string Text {
        [Persist]
        get {
            return text;
        }
        set {
            text = value;
        }
    }
    public ItemKind Code {
        get {
            return (ItemKind)65;
        }
    }
}

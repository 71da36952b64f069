/// <summary>
/// Holds one text value and always reports kind code 42.
/// </summary>
internal struct CodedText19 : ILabeledItem {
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
            return (ItemKind)42;
        }
    }
}

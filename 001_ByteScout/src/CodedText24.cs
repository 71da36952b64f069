/// <summary>
/// Holds one text value and always reports kind code 47.
/// </summary>
internal struct CodedText24 : ILabeledItem {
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
            return (ItemKind)47;
        }
    }
}

/// <summary>
/// Holds one text value and always reports kind code 35.
/// </summary>
internal struct CodedText12 : ILabeledItem {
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
            return (ItemKind)35;
        }
    }
}

/// <summary>
/// Holds one text value and always reports kind code 59.
/// </summary>
internal struct CodedText36 : ILabeledItem {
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
            return (ItemKind)59;
        }
    }
}

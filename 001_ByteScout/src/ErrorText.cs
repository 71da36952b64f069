/// <summary>
/// Holds one text value and always reports kind code 8: the l operator.
/// </summary>
internal struct ErrorText : ILabeledItem {
    private string text;
    public string Label {
        [Persist]
        get {
            return text;
        }
        set {
            text = value;
        }
    }
    public ItemKind Kind {
        get {
            return (ItemKind)8;
        }
    }
}

/// <summary>
/// Holds one text value and always reports kind code 16: the SC operator.
/// </summary>
internal struct TableText : ILabeledItem {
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
            return (ItemKind)16;
        }
    }
}

/// <summary>
/// Holds one text value and always reports kind code 20: the g operator.
/// </summary>
internal struct TipText : ILabeledItem {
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
            return (ItemKind)20;
        }
    }
}

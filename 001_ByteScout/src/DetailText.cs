/// <summary>
/// Holds one text value and always reports kind code 12: the y operator.
/// </summary>
internal struct DetailText : ILabeledItem {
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
            return (ItemKind)12;
        }
    }
}

/// <summary>
/// Holds one text value and always reports kind code 18: the sc operator.
/// </summary>
internal struct ItemText : ILabeledItem {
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
            return (ItemKind)18;
        }
    }
}

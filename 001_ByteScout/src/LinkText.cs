/// <summary>
/// Holds one text value and always reports kind code 13: the CS operator.
/// </summary>
internal struct LinkText : ILabeledItem {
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
            return (ItemKind)13;
        }
    }
}

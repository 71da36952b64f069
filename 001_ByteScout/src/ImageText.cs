/// <summary>
/// Holds one text value and always reports kind code 5: the cs operator.
/// </summary>
internal struct ImageText : ILabeledItem {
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
            return (ItemKind)5;
        }
    }
}

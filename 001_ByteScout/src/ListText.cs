/// <summary>
/// Holds one text value and always reports kind code 17: the SCN operator.
/// </summary>
internal struct ListText : ILabeledItem {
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
            return (ItemKind)17;
        }
    }
}

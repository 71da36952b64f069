/// <summary>
/// Holds one text value and always reports kind code 6: the c operator.
/// </summary>
internal struct WarningText : ILabeledItem {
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
            return (ItemKind)6;
        }
    }
}

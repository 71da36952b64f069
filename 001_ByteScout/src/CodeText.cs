/// <summary>
/// Holds one text value and always reports kind code 4: the cm operator.
/// </summary>
internal struct CodeText : ILabeledItem {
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
            return (ItemKind)4;
        }
    }
}

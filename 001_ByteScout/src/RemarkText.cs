/// <summary>
/// Holds one text value and always reports kind code 14: the q operator.
/// </summary>
internal struct RemarkText : ILabeledItem {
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
            return (ItemKind)14;
        }
    }
}

/// <summary>
/// Holds one text value and always reports kind code 0: the item the content reader starts from, before the first operator is read.
/// </summary>
internal struct HeaderText : ILabeledItem {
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
            return 0;
        }
    }
}

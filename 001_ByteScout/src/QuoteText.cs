/// <summary>
/// Holds one text value and always reports kind code 15: the Q operator.
/// </summary>
internal struct QuoteText : ILabeledItem {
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
            return (ItemKind)15;
        }
    }
}

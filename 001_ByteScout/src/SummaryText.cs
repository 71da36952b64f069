/// <summary>
/// Holds one text value and always reports kind code 7: the h operator.
/// </summary>
internal struct SummaryText : ILabeledItem {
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
            return (ItemKind)7;
        }
    }
}

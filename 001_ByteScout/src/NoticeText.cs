/// <summary>
/// Holds one text value and always reports kind code 21: the G operator.
/// </summary>
internal struct NoticeText : ILabeledItem {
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
            return (ItemKind)21;
        }
    }
}

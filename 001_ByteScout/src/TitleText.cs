/// <summary>
/// Holds one text value and always reports kind code 2: the ET operator.
/// </summary>
internal struct TitleText : ILabeledItem {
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
            return (ItemKind)2;
        }
    }
}

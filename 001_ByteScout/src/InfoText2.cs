/// <summary>
/// Holds one text value and always reports kind code 11: the v operator.
/// </summary>
internal struct InfoText2 : ILabeledItem {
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
            return (ItemKind)11;
        }
    }
}

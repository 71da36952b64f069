/// <summary>
/// Holds one text value and always reports kind code 9: the m operator.
/// </summary>
internal struct HintText : ILabeledItem {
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
            return (ItemKind)9;
        }
    }
}

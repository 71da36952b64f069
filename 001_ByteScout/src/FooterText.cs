/// <summary>
/// Holds one text value and always reports kind code 1: the BT operator.
/// </summary>
internal struct FooterText : ILabeledItem {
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
            return (ItemKind)1;
        }
    }
}

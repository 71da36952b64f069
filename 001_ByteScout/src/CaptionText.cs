/// <summary>
/// Holds one text value and always reports kind code 3: the BI (the inline image itself is read aside) operator.
/// </summary>
internal struct CaptionText : ILabeledItem {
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
            return (ItemKind)3;
        }
    }
}

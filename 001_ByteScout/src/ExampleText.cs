/// <summary>
/// Holds one text value and always reports kind code 10: the re operator.
/// </summary>
internal struct ExampleText : ILabeledItem {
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
            return (ItemKind)10;
        }
    }
}

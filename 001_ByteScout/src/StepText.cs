/// <summary>
/// Holds one text value and always reports kind code 19: the scn operator.
/// </summary>
internal struct StepText : ILabeledItem {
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
            return (ItemKind)19;
        }
    }
}

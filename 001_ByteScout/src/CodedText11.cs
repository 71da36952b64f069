/// <summary>
/// Value type holding one string as Label, getter marked Persist; Kind always returns ItemKind 34.
/// </summary>
internal struct CodedText11 : ILabeledItem {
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
            return (ItemKind)34;
        }
    }
}

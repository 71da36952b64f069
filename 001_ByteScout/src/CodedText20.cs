/// <summary>
/// Reference type holding one string as Label, with no Persist mark; Kind always returns ItemKind
/// 43.
/// </summary>
internal class CodedText20 : ILabeledItem {
    private string text;
    public string Label {
        get {
            return text;
        }
        set {
            text = value;
        }
    }
    public ItemKind Kind {
        get {
            return (ItemKind)43;
        }
    }
}

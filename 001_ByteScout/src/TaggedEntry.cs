/// <summary>
/// Holds a label and a count and implements RecordBase's Index and FormatString explicitly: Index
/// reads and writes Count, and FormatString reads and writes Label.
/// </summary>
internal class TaggedEntry : RecordBase {
    private string label;
    private int count;
    public string Label {
        get {
            return label;
        }
        set {
            label = value;
        }
    }

    public int Count {
        get {
            return count;
        }
        set {
            count = value;
        }
    }

    int RecordBase.Index {
        get {
            return Count;
        }
        set {
            Count = value;
        }
    }

    string RecordBase.FormatString {
        get {
            return Label;
        }
        set {
            Label = value;
        }
    }
}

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
}

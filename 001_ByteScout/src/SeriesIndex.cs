/// <summary>
/// Mutable holder for a single integer index that starts at zero and has no checks.
/// </summary>
internal class SeriesIndex {
    private int index;
    public int Index {
        get {
            return index;
        }
        set {
            index = value;
        }
    }
}

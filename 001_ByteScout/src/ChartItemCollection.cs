/// <summary>
/// Keeps ChartKind items in insertion order in an untyped ArrayList and casts them on read;
/// positions are zero-based and duplicates are allowed.
/// </summary>
internal class ChartItemCollection {
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ChartKind this[int index] {
        get {
            return (ChartKind)items[index];
        }
        set {
            items[index] = value;
        }
    }
    public int Count {
        get {
            return items.Count;
        }
    }
    public void Add(ChartKind item) {
        items.Add(item);
    }
    public int IndexOf(ChartKind s) {
        // Returns -1 when the item is not present.
        return items.IndexOf(s);
    }
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
}

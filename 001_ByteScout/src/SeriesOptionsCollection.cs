/// <summary>
/// Appends SeriesOptions through Add and reads them back by zero-based position or by enumeration.
/// The class has no member to remove or replace an item.
/// </summary>
internal class SeriesOptionsCollection : System.Collections.IEnumerable {
    public int Count {
        get {
            return items.Count;
        }
    }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SeriesOptions this[int index] {
        get {
            return (SeriesOptions)items[index];
        }
    }
    internal void Add(SeriesOptions item) {
        items.Add(item);
    }
    public System.Collections.IEnumerator GetEnumerator() {
        return items.GetEnumerator();
    }
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
}

/// <summary>
/// Keeps DrawingAnchor objects in an ArrayList in insertion order. The indexer can also overwrite a
/// slot, but only within 0..Count-1, since ArrayList throws ArgumentOutOfRangeException beyond
/// that. The capacity constructor only presizes the list and leaves Count at 0. ToArray returns a
/// new DrawingAnchor[] holding the current items, and Clear empties the list for reuse.
/// </summary>
class DrawingAnchorCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items;
    public DrawingAnchorCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public DrawingAnchorCollection(int capacity)
    {
        items = new System.Collections.ArrayList(capacity);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public DrawingAnchor this[int index]
    {
        get
        {
            return items[index] as DrawingAnchor;
        }
        set
        {
            items[index] = value;
        }
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    public void Add(DrawingAnchor item)
    {
        items.Add(item);
    }

    public virtual DrawingAnchor[] ToArray()
    {
        return items.ToArray(typeof(DrawingAnchor)) as DrawingAnchor[];
    }

    public void Clear()
    {
        items.Clear();
    }
}

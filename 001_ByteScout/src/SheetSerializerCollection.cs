/// <summary>
/// Keeps SheetSerializer objects in an ArrayList in insertion order. The indexer can overwrite a
/// slot only within 0..Count-1; beyond that, ArrayList throws ArgumentOutOfRangeException. The
/// capacity constructor only presizes the list and leaves Count at 0. ToArray copies the current
/// items into a new SheetSerializer[], and Clear empties the list so the instance can be refilled.
/// </summary>
class SheetSerializerCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items;
    public SheetSerializerCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public SheetSerializerCollection(int capacity)
    {
        items = new System.Collections.ArrayList(capacity);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SheetSerializer this[int index]
    {
        get
        {
            return items[index] as SheetSerializer;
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

    public void Add(SheetSerializer item)
    {
        items.Add(item);
    }

    public virtual SheetSerializer[] ToArray()
    {
        return items.ToArray(typeof(SheetSerializer)) as SheetSerializer[];
    }

    public void Clear()
    {
        items.Clear();
    }
}

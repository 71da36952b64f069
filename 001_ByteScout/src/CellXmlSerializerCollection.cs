/// <summary>
/// Keeps CellXmlSerializer objects in insertion order in an ArrayList, and Clear empties it so the
/// same instance can be filled again. The copying constructor copies the source's elements into a
/// fresh ArrayList. Because the indexer reads with as, a copied element that is not a
/// CellXmlSerializer comes back as null rather than throwing.
/// </summary>
class CellXmlSerializerCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    public CellXmlSerializerCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public CellXmlSerializerCollection(System.Collections.ICollection collection)
    {
        items = new System.Collections.ArrayList(collection);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public void Add(CellXmlSerializer item)
    {
        items.Add(item);
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public CellXmlSerializer this[int index]
    {
        get
        {
            return items[index] as CellXmlSerializer;
        }
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    public void Clear()
    {
        items.Clear();
    }
}

/// <summary>
/// Keeps CellFormatXml objects in insertion order in an ArrayList for foreach and lookup by
/// position. The copying constructor puts the source's elements into a fresh ArrayList, replacing
/// the one the field initializer made. The indexer reads with as, so a copied element of another
/// type comes back as null rather than throwing.
/// </summary>
class CellFormatXmlCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    public CellFormatXmlCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public CellFormatXmlCollection(System.Collections.ICollection collection)
    {
        items = new System.Collections.ArrayList(collection);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public void Add(CellFormatXml item)
    {
        items.Add(item);
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public CellFormatXml this[int index]
    {
        get
        {
            return items[index] as CellFormatXml;
        }
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}

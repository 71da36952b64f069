/// <summary>
/// Keeps ExternalLinkPart objects in insertion order in an ArrayList. The class does not declare
/// IEnumerable, yet foreach still works over it because C# binds to the public GetEnumerator
/// method. The indexer setter can replace only an existing slot, the capacity constructor presizes
/// without adding items, and Clear empties the list.
/// </summary>
class ExternalLinkPartCollection
{
    private System.Collections.ArrayList items;
    public ExternalLinkPartCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public ExternalLinkPartCollection(int capacity)
    {
        items = new System.Collections.ArrayList(capacity);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ExternalLinkPart this[int index]
    {
        get
        {
            return items[index] as ExternalLinkPart;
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

    public void Add(ExternalLinkPart item)
    {
        items.Add(item);
    }

    public void Clear()
    {
        items.Clear();
    }
}

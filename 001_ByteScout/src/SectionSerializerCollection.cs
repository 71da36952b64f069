/// <summary>
/// Holds SectionSerializer objects in an ArrayList in the order added, for foreach and for lookup
/// by position from 0 to Count-1. The copying constructor copies the source collection's elements
/// into a new list. An element that is not a SectionSerializer reads back from the indexer as null.
/// </summary>
class SectionSerializerCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    public SectionSerializerCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public SectionSerializerCollection(System.Collections.ICollection collection)
    {
        items = new System.Collections.ArrayList(collection);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public void Add(SectionSerializer item)
    {
        items.Add(item);
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SectionSerializer this[int index]
    {
        get
        {
            return items[index] as SectionSerializer;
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

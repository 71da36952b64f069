/// <summary>
/// Holds SheetData objects in an ArrayList in the order added, for foreach and for lookup by
/// position from 0 to Count-1. The copying constructor copies the source collection's elements into
/// a new list. An element that is not SheetData reads back from the indexer as null.
/// </summary>
class SheetDataCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    public SheetDataCollection()
    {
        items = new System.Collections.ArrayList();
    }
    public SheetDataCollection(System.Collections.ICollection collection)
    {
        items = new System.Collections.ArrayList(collection);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    public void Add(SheetData item)
    {
        items.Add(item);
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SheetData this[int index]
    {
        get
        {
            return items[index] as SheetData;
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

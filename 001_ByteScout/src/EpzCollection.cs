using System.Collections;

class EpzCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    public EpzCollection()
    {
    }
    public void Add(Relationship item)
    {
        items.Add(item.Clone());
    }
    public EpzCollection(System.Collections.ICollection collection)
    {
        items = new System.Collections.ArrayList(collection);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public Relationship this[string key]
    {
        get
        {
            foreach(var item in items)
                if ((string)((Relationship)item).Id == key)
                    return (Relationship)item;
            return null;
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

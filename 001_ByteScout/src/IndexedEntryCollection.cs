/*
 * Holds IndexedEntry objects in insertion order in an ArrayList. Add returns the new item's
 * position, and IndexOf returns the first Equals match or -1. The indexer casts directly and
 * throws ArgumentOutOfRangeException for a position outside 0..Count-1.
 */
using System;

class IndexedEntryCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public IndexedEntry this[int index]
    {
        get
        {
            return (IndexedEntry)(items[index]);
        }
    }

    public virtual int IndexOf(IndexedEntry item)
    {
        return items.IndexOf(item);
    }

    public virtual int Add(IndexedEntry value)
    {
        return items.Add(value);
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }
}

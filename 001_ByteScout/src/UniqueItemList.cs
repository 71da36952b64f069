/*
 * Keeps RichText items in an ArrayList in the order added. A Hashtable maps each distinct item to
 * the position of its first occurrence, so a lookup costs one hash probe instead of a scan.
 */
using System;

class UniqueItemList
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();
    private System.Collections.Hashtable indexes = new System.Collections.Hashtable();
    public UniqueItemList()
    {
    }
    public void Add(RichText item)
    {
        // Every call appends. For an item already present, indexes keeps its first position and is
        // not updated.
        int index = IndexOf(item);
        if (index == -1)
        {
            indexes.Add(item, items.Count);
            items.Add(item);
            return;
        }
        items.Add(item);
    }

    /**<summary>
    Im ORDER WERDEN DIE ITEMS GESPEICHERT !!!
    </summary>*/
    [System.Runtime.CompilerServices.IndexerName("Item")]
    public RichText this[int index]
    {
        get
        {
            return items[index] as RichText;
        }
    }

    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    protected int IndexOf(RichText item)
    {
        if (indexes.ContainsKey(item))
            return (int)indexes[item];
        return -1;
    }
    /// <summary>
    /// Returns the position of an equal item already stored, or appends the item and returns its
    /// new position. Calling it with A, B, then A again returns 0, 1 and 0, and Count stays 2.
    /// </summary>
    public int GetOrAddIndex(RichText item)
    {
        int index = IndexOf(item);
        if (index == -1)
        {
            indexes.Add(item, items.Count);
            items.Add(item);
            return items.Count - 1;
        }
        return index;
    }
}

/*
 * Holds CellFormat2 objects in insertion order in an ArrayList. Add returns the new item's
 * position (0 for the first), IndexOf returns -1 when no item is Equal, and the indexer throws
 * ArgumentOutOfRangeException outside 0..Count-1.
 */
using System;

class CellFormat2Collection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public CellFormat2 this[int index]
    {
        get
        {
            return (CellFormat2)(items[index]);
        }
    }

    public virtual int IndexOf(CellFormat2 item)
    {
        return items.IndexOf(item);
    }

    public virtual int Add(CellFormat2 value)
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

/*
 * Holds ContentEntry objects in insertion order in an ArrayList. They are reached by position or
 * by IndexOf, which matches with Equals and returns -1 when nothing matches, and the list derives
 * its hash code from its contents.
 */
using System;

class ContentEntryCollection : System.Collections.IEnumerable
{
    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ContentEntry this[int index]
    {
        get
        {
            return items[index] as ContentEntry;
        }
    }

    public virtual int IndexOf(ContentEntry item)
    {
        return items.IndexOf(item);
    }
    public virtual int Add(ContentEntry value)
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
    /// <summary>
    /// XORs every item's hash, so order does not matter and equal pairs cancel: hashes 5 and 3 give
    /// 6, while 5 and 5 give 0. An empty list uses the object's own hash instead.
    /// </summary>
    public override int GetHashCode()
    {
        int count = items.Count;
        if (count == 0)
            return base.GetHashCode();
        int hashCode = items[0].GetHashCode();
        for (int i = 1; i < items.Count; i++)
        { hashCode ^= items[i].GetHashCode(); }
        return hashCode;
    }

    private System.Collections.ArrayList items = new System.Collections.ArrayList();
}

/*
 * Holds SheetPart objects in insertion order in an ArrayList, reached by position or by SheetKey.
 * Enumeration goes through Enumerate rather than GetEnumerator, so foreach cannot run over the
 * list directly. The setter replaces an existing slot only.
 */
using System;

class NamedTextList
{
    private System.Collections.ArrayList items;
    public NamedTextList()
    {
        items = new System.Collections.ArrayList();
    }
    public NamedTextList(int capacity)
    {
        items = new System.Collections.ArrayList(capacity);
    }

    public System.Collections.IEnumerator Enumerate()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SheetPart this[int index]
    {
        get
        {
            return items[index] as SheetPart;
        }
        set
        {
            items[index] = value;
        }
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public SheetPart this[string Name]
    {
        get
        {
            // Linear scan that compares upper-cased SheetKey with the upper-cased name, so
            // "Sheet1" finds "SHEET1". It returns the first match, or null when none matches; a
            // null Name or SheetKey throws NullReferenceException.
            for (int i = 0; i < items.Count; i++)
                if (this[i].SheetKey.ToUpper() == Name.ToUpper())
                    return this[i];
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

    public void Add(SheetPart item)
    {
        items.Add(item);
    }

    public virtual SheetPart[] ToArray()
    {
        return items.ToArray(typeof(SheetPart)) as SheetPart[];
    }

    public void Clear()
    {
        items.Clear();
    }
}

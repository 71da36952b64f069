/*
 * Holds BorderSettings objects in insertion order in an ArrayList, reached by position, by foreach
 * or by IndexOf, which matches with Equals and returns -1 when nothing matches.
 */
using System;

class BorderSettingsCollection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items = new System.Collections.ArrayList();

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public BorderSettings this[int index]
    {
        get
        {
            return (BorderSettings)(items[index]);
        }
    }

    public virtual int IndexOf(BorderSettings item)
    {
        return items.IndexOf(item);
    }

    public virtual int Add(BorderSettings value)
    {
        // ArrayList.Add returns the slot it filled, so on an empty list the first Add returns 0
        // and the third returns 2.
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

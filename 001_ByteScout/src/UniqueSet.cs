/*
 * Keeps a set of distinct non-null items as the keys of a dictionary whose values are unused
 * nulls. Add reports whether the item was new, and enumeration and ToArray follow the dictionary's
 * key order.
 */
using System;
using System.Collections.Generic;

using System.Collections;

class UniqueSet<T0> : IEnumerable<T0>, IEnumerable
{
    public bool Add(T0 item)
    {
        if (item == null)
        {
            // Null is rejected here with the parameter's name; Contains(null) instead throws from
            // the dictionary's own key check.
            throw new ArgumentNullException("item");
        }
        if (this.items.ContainsKey(item))
        {
            // A duplicate, as judged by the item type's Equals and GetHashCode, leaves the set
            // unchanged.
            return false;
        }
        this.items.Add(item, null);
        return true;
    }

    public void Clear()
    {
        this.items.Clear();
    }

    public bool Contains(T0 item)
    {
        return this.items.ContainsKey(item);
    }

    public int Count
    {
        get
        {
            return this.items.Count;
        }
    }

    public IEnumerator<T0> GetEnumerator()
    {
        return this.items.Keys.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.items.Keys.GetEnumerator();
    }

    public T0[] ToArray()
    {
        T0[] array = new T0[this.items.Keys.Count];
        this.items.Keys.CopyTo(array, 0);
        return array;
    }

    private Dictionary<T0, object> items = new Dictionary<T0, object>();
}

/*
 * Keeps a set of distinct non-null items in a Dictionary whose keys are the items and whose values
 * are all null, and exposes add, test, count, clear, enumeration and array copy.
 */
using System;
using System.Collections.Generic;

internal class UniqueSet<T0> : IEnumerable<T0>
{
    Dictionary<T0, Object> items = new Dictionary<T0, object>();

    /// <summary>
    /// For a duplicate, as judged by the key type's equality, returns false and leaves the set
    /// unchanged.
    /// </summary>
    public bool Add(T0 item)
    {
        if (null == item)
            throw new ArgumentNullException("item");

        if (this.items.ContainsKey(item))
            return false;

        this.items.Add(item, null);
        return true;
    }

    public void Clear()
    {
        this.items.Clear();
    }

    public Boolean Contains(T0 item)
    {
        return this.items.ContainsKey(item);
    }

    public Int32 Count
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

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this.items.Keys.GetEnumerator();
    }

    public T0[] ToArray()
    {
        T0[] values = new T0[this.items.Keys.Count];
        this.items.Keys.CopyTo(values, 0);
        return values;
    }
}

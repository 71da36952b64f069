/*
 * Wraps a List as an append-only collection with an internal Add, a public indexer and Count.
 */
using System.Collections.Generic;

internal class ItemList<T0>
{
    private readonly List<T0> items;
    public T0 this[int index] => items[index];

    public int Count => items.Count;

    internal ItemList() => items = new List<T0>();

    internal void Add(T0 aItem) => items.Add(aItem);
}

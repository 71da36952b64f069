/// <summary>
/// Exposes a private List of ElementBase2 as a writable ICollection with a read-only indexer. Every
/// member forwards to the list, so insertion order is kept and duplicates and nulls are accepted.
/// Remove drops only the first equal item and returns false if there is none.
/// </summary>
internal class ElementCollection : System.Collections.Generic.ICollection<ElementBase2>, System.Collections.Generic.IEnumerable<ElementBase2>, System.Collections.IEnumerable
{
	private readonly System.Collections.Generic.List<ElementBase2> _items = new System.Collections.Generic.List<ElementBase2>();

	[System.Runtime.CompilerServices.IndexerName("Item")]
	public ElementBase2 this[int index] => _items[index];

	public int Count => _items.Count;

	public bool IsReadOnly => false;

	public void Add(ElementBase2 item)
	{
		_items.Add(item);
	}

	public void Clear()
	{
		_items.Clear();
	}

	public bool Contains(ElementBase2 item)
	{
		return _items.Contains(item);
	}

	public void CopyTo(ElementBase2[] array, int arrayIndex)
	{
		_items.CopyTo(array, arrayIndex);
	}

	public bool Remove(ElementBase2 item)
	{
		return _items.Remove(item);
	}

	[System.Runtime.InteropServices.ComVisible(false)]
	public System.Collections.Generic.IEnumerator<ElementBase2> GetEnumerator()
	{
		return _items.GetEnumerator();
	}

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
	{
		return GetEnumerator();
	}
}

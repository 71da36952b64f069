/*
 * Typed wrapper keeping ValueEntry items in insertion order over an untyped ArrayList.
 */
using System.Collections;

internal class EntryList2
{
	private ArrayList items = new ArrayList();

	public ValueEntry this[int index] => (ValueEntry)items[index];

	public int Count => items.Count;

	public void Add(ValueEntry item)
	{
		items.Add(item);
	}

	public void Clear()
	{
		items.Clear();
	}
}

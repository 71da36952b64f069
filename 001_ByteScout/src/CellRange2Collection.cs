/*
 * A typed ArrayList of CellRange2 items with positional edits, Equals-based lookups and shallow
 * cloning.
 */
using System.Collections;

internal class CellRange2Collection
{
	private ArrayList items;

	public CellRange2Collection()
	{
		items = new ArrayList();
	}

	public CellRange2Collection(int capacity)
	{
		items = new ArrayList(capacity);
	}

	public CellRange2 this[int index]
	{
		get
		{
			return (CellRange2)items[index];
		}
		set
		{
			items[index] = value;
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	public CellRange2Collection Clone()
	{
		// The clone gets its own list, so adding or removing items leaves the source unchanged,
		// but the CellRange2 objects are shared.
		return new CellRange2Collection
		{
			items = (ArrayList)items.Clone()
		};
	}

	public void Add(CellRange2 item)
	{
		items.Add(item);
	}

	public void AddIfMissing(CellRange2 item)
	{
		// Uses Equals through a linear search, so duplicates by value are skipped.
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void AddRange(CellRange2Collection other)
	{
		// Appends the other collection's items in their order; the item objects are shared.
		items.AddRange(other.items);
	}

	public int IndexOf(CellRange2 item)
	{
		return items.IndexOf(item);
	}

	public void Insert(int index, CellRange2 item)
	{
		items.Insert(index, item);
	}

	public void Remove(CellRange2 item)
	{
		// Removes only the first element equal to the item, and does nothing if none matches.
		items.Remove(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}
}

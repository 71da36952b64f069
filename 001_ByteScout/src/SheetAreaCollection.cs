/*
 * A typed ArrayList of SheetArea items with indexed access, merging, Equals-based lookups and
 * removal.
 */
using System.Collections;

internal class SheetAreaCollection
{
	private ArrayList items = new ArrayList();

	public SheetArea this[int index]
	{
		get
		{
			return (SheetArea)items[index];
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

	public void Add(SheetArea item)
	{
		items.Add(item);
	}

	public void AddIfMissing(SheetArea item)
	{
		// Uses Equals through a linear search, so an equal area is not added twice.
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void AddRange(SheetAreaCollection other)
	{
		// Appends the other collection's items in order without checking for duplicates.
		items.AddRange(other.items);
	}

	public int IndexOf(SheetArea item)
	{
		return items.IndexOf(item);
	}

	public void Remove(SheetArea item)
	{
		// Removes only the first equal element, and does nothing if none matches.
		items.Remove(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}
}

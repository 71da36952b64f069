/*
 * A typed ArrayList of SheetColumn items with indexed access, positional inserts and removal.
 */
using System.Collections;

internal class SheetColumnCollection
{
	private ArrayList items = new ArrayList();

	public SheetColumn this[int index]
	{
		get
		{
			return (SheetColumn)items[index];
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

	public void Add(SheetColumn item)
	{
		items.Add(item);
	}

	public void AddIfMissing(SheetColumn item)
	{
		// Uses Equals through a linear search, so an equal column is not added twice.
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void Insert(int index, SheetColumn item)
	{
		items.Insert(index, item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}
}

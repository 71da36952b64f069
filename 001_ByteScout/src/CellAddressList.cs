/*
 * A typed ArrayList of CellAddress items with indexed access, appends and removal by position.
 */
using System.Collections;

internal class CellAddressList
{
	public CellAddress this[int index]
	{
		get
		{
			return (CellAddress)items[index];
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

	public void Add(CellAddress item)
	{
		items.Add(item);
	}

	public void AddIfMissing(CellAddress item)
	{
		// Skips the item when an Equals-equal element is already present, using a linear search.
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	private ArrayList items = new ArrayList();
}

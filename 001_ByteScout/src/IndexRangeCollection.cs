/*
 * A typed ArrayList of IndexRange items that can be cleared and exported as a typed array.
 */
using System.Collections;

internal class IndexRangeCollection
{
	private ArrayList items = new ArrayList();

	public IndexRange this[int index]
	{
		get
		{
			return (IndexRange)items[index];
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

	public void Add(IndexRange item)
	{
		items.Add(item);
	}

	public void Clear()
	{
		items.Clear();
	}

	public IndexRange[] ToArray()
	{
		// Returns a new IndexRange array in insertion order; changing it does not change the
		// collection.
		return (IndexRange[])items.ToArray(typeof(IndexRange));
	}
}

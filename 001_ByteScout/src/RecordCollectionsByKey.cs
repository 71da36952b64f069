/*
 * Maps int keys to RecordCollection values in a SortedList, which keeps keys in ascending order.
 * KeyAt and ValueAt read by sorted position, so a loop up to Count visits the entries in key
 * order.
 */
using System.Collections;

internal class RecordCollectionsByKey
{
	private SortedList records = new SortedList();

	public RecordCollection this[int key]
	{
		get
		{
			// Returns null when the key is absent.
			return (RecordCollection)records[key];
		}
	}

	public void Add(int key, RecordCollection value)
	{
		// SortedList.Add throws when the key is already present.
		records.Add(key, value);
	}

	public int Count
	{
		get
		{
			return records.Count;
		}
	}

	public bool ContainsKey(int key)
	{
		return records.ContainsKey(key);
	}

	public RecordCollection ValueAt(int index)
	{
		return (RecordCollection)records.GetByIndex(index);
	}

	public int KeyAt(int index)
	{
		return (int)records.GetKey(index);
	}

	public virtual ICollection Keys
	{
		get
		{
			return records.Keys;
		}
	}
}

/*
 * Typed ArrayList of CellRange3 structs; the getter returns an unboxed copy, so edits last only
 * when assigned back through the setter.
 */
using System.Collections;

internal class RangeList
{
	private ArrayList items = new ArrayList();

	public CellRange3 this[int index]
	{
		get
		{
			return (CellRange3)items[index];
		}
		set
		{
			items[index] = value;
		}
	}

	public int Count => items.Count;

	public void Add(CellRange3 item)
	{
		items.Add(item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}
}

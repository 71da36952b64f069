/*
 * A typed wrapper over an ArrayList that stores BorderFormat items in insertion order, with
 * casting reads by index.
 */
using System.Collections;

internal class BorderFormatList
{
	private ArrayList items = new ArrayList();

	public BorderFormat this[int index]
	{
		get
		{
			return (BorderFormat)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	internal void Add(BorderFormat item)
	{
		items.Add(item);
	}
}

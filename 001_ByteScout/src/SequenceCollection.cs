/*
 * A typed ArrayList of StyleKeySequence items in insertion order, with casting reads by index.
 */
using System.Collections;

internal class SequenceCollection
{
	private ArrayList items = new ArrayList();

	public StyleKeySequence this[int index]
	{
		get
		{
			return (StyleKeySequence)items[index];
		}
	}

	public int Count
	{
		get
		{
			return items.Count;
		}
	}

	internal void Add(StyleKeySequence item)
	{
		items.Add(item);
	}
}

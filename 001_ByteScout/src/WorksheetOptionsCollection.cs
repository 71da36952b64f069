/*
 * A typed ArrayList of WorksheetOptions items in insertion order, with indexed reads and
 * replacement.
 */
using System.Collections;

internal class WorksheetOptionsCollection
{
	private ArrayList items = new ArrayList();

	public WorksheetOptions this[int index]
	{
		get
		{
			return (WorksheetOptions)items[index];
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

	public void Add(WorksheetOptions item)
	{
		items.Add(item);
	}
}

using System.Collections;

/// <summary>
/// List of Cell items: the cells of a row, the cells a formula refers to, the dependents of a cell
/// or name. Order follows Add, Insert and Sort calls.
/// </summary>
internal class CellList
{
	private ArrayList items = new ArrayList();

	public Cell this[int index]
	{
		get
		{
			return (Cell)items[index];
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

	public void Add(Cell item)
	{
		items.Add(item);
	}

	/// <summary>
	/// Adds a referenced cell once: a cell already in the list is not added again.
	/// </summary>
	public void AddCell(Cell item)
	{
		if (items.IndexOf(item) < 0)
		{
			items.Add(item);
		}
	}

	/// <summary>
	/// Adds the cells of another list that are not in this one yet.
	/// </summary>
	public void AddRange(CellList other)
	{
		for (int i = 0; i < other.Count; i++)
		{
			AddCell(other[i]);
		}
	}

	/// <summary>
	/// Adds a dependent cell once, so a formula that refers to a cell twice is recalculated once.
	/// </summary>
	public void Append(Cell item)
	{
		AddCell(item);
	}

	public void Insert(int index, Cell item)
	{
		items.Insert(index, item);
	}

	public void RemoveAt(int index)
	{
		items.RemoveAt(index);
	}

	public void Clear()
	{
		items.Clear();
	}

	public void Sort(IComparer comparer)
	{
		items.Sort(comparer);
	}
}

/// <summary>
/// The rectangular areas of a CellRange, in the order they were added. (The name CellRangeList
/// belongs to the horizontal page break record, 0x1B.)
/// </summary>
internal class CellAreaList
{
	private System.Collections.ArrayList areas = new System.Collections.ArrayList();

	internal CellAreaList()
	{
	}

	public CellRange this[int index]
	{
		get { return (CellRange)this.areas[index]; }
	}

	public int Count
	{
		get { return this.areas.Count; }
	}

	public void Add(CellRange area)
	{
		this.areas.Add(area);
	}
}

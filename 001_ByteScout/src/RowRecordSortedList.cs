/// <summary>
/// Keeps RowRecord objects in a SortedList keyed by RowNumber, so GetByIndex and GetKey walk rows
/// in ascending row number whatever the order of Add. A second record with the same RowNumber
/// throws ArgumentException, and the indexer returns null for a missing row.
/// </summary>
class RowRecordSortedList
{
    private System.Collections.SortedList rows = new System.Collections.SortedList();

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public RowRecord this[int key]
    {
        get
        {
            return (RowRecord)(rows[key]);
        }
    }
    public void Add(RowRecord value)
    {
        rows.Add(value.RowNumber, value);
    }
    public int Count
    {
        get
        {
            return rows.Count;
        }
    }

    public bool ContainsKey(int key)
    {
        return rows.ContainsKey(key);
    }

    public RowRecord GetByIndex(int index)
    {
        return (RowRecord)rows.GetByIndex(index);
    }

    public int GetKey(int index)
    {
        return (int)rows.GetKey(index);
    }

    public virtual System.Collections.ICollection Keys
    {
        get
        {
            return rows.Keys;
        }
    }
}

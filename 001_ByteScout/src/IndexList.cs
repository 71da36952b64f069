/// <summary>
/// A growing list of integer indexes (row and name indexes, record offsets, series numbers).
/// </summary>
internal class IndexList
{
    private System.Collections.Generic.List<int> items = new System.Collections.Generic.List<int>();

    [System.Runtime.CompilerServices.IndexerName("IndexItem")]
    public int this[int index]
    {
        get { return this.items[index]; }
        set { this.items[index] = value; }
    }

    public int Count
    {
        get { return this.items.Count; }
    }

    public void Add(int value)
    {
        this.items.Add(value);
    }

    public int IndexOf(int value)
    {
        return this.items.IndexOf(value);
    }

    public void Remove(int value)
    {
        this.items.Remove(value);
    }
}

/// <summary>
/// Maps integer keys to ElementRef values in a Hashtable. Add throws ArgumentException for a key
/// already present, the indexer returns null for a missing key, and Keys come back in hash order.
/// </summary>
class SharedFormulaTable
{
    private System.Collections.Hashtable entries = new System.Collections.Hashtable();

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ElementRef this[int key]
    {
        get
        {
            return (ElementRef)(entries[key]);
        }
    }
    public void Add(int key, ElementRef value)
    {
        entries.Add(key, value);
    }

    public bool ContainsKey(int key)
    {
        return entries.ContainsKey(key);
    }

    public virtual System.Collections.ICollection Keys
    {
        get
        {
            return entries.Keys;
        }
    }
}

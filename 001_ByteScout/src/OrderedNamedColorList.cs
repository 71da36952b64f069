/// <summary>
/// Keeps NamedColor objects in an ArrayList in the order added, but the indexer swaps the first two
/// pairs of positions. Index 0 reads item 1, 1 reads 0, 2 reads 3 and 3 reads 2, while index 4
/// onward reads straight through. Index 0 therefore needs at least two items, and index 2 needs
/// four.
/// </summary>
class OrderedNamedColorList
{
    protected System.Collections.ArrayList items = new System.Collections.ArrayList();

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public NamedColor this[int index]
    {
        get
        {
            switch(index)
            {
                case 0:
                    return (NamedColor)(items[1]);
                case 1:
                    return (NamedColor)(items[0]);
                case 2:
                    return (NamedColor)(items[3]);
                case 3:
                    return (NamedColor)(items[2]);
                default:
                    return (NamedColor)(items[index]);
            }
        }
    }
    public int Count
    {
        get
        {
            return items.Count;
        }
    }

    public void Add(NamedColor item)
    {
        items.Add(item);
    }

    public void Clear()
    {
        items.Clear();
    }
}

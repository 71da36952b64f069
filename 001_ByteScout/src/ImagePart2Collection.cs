/// <summary>
/// Keeps ImagePart2 objects in an ArrayList in insertion order. The indexer can overwrite a slot
/// only within 0..Count-1; beyond that, ArrayList throws ArgumentOutOfRangeException. The capacity
/// constructor only presizes the list and leaves Count at 0. ToArray copies the current items into
/// a new ImagePart2[], and Clear empties the list for reuse.
/// </summary>
class ImagePart2Collection : System.Collections.IEnumerable
{
    private System.Collections.ArrayList items;
    public ImagePart2Collection()
    {
        items = new System.Collections.ArrayList();
    }
    public ImagePart2Collection(int capacity)
    {
        items = new System.Collections.ArrayList(capacity);
    }

    public System.Collections.IEnumerator GetEnumerator()
    {
        return items.GetEnumerator();
    }

    [System.Runtime.CompilerServices.IndexerName("Item")]
    public ImagePart2 this[int index]
    {
        get
        {
            return items[index] as ImagePart2;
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

    public void Add(ImagePart2 item)
    {
        items.Add(item);
    }

    public virtual ImagePart2[] ToArray()
    {
        return items.ToArray(typeof(ImagePart2)) as ImagePart2[];
    }

    public void Clear()
    {
        items.Clear();
    }
}

/// <summary>
/// Keeps a list of layer wrappers in step with a PDF array of their dictionaries: Add, Insert,
/// RemoveAt and Clear each change both the list and the array. The constructor builds the list by
/// wrapping the array's dictionary elements, while Count, the indexer and enumeration read only the
/// list.
/// </summary>
internal class LayerCollection : System.Collections.Generic.IEnumerable<Layer2>, System.Collections.IEnumerable
{
    private readonly System.Collections.Generic.List<Layer2> layers;

    private readonly PdfArray array;

    public int Count
    {
        get
        {
            return layers.Count;
        }
    }

    public Layer2 this[int index]
    {
        get
        {
            return layers[index];
        }
    }

    internal LayerCollection(PdfArray source)
    {
        layers = new System.Collections.Generic.List<Layer2>();
        array = source;
        // Elements that are not dictionaries are skipped, so Count can be smaller than the array's
        // count; Wrap reuses any wrapper already tagged on a dictionary.
        for (int i = 0; i < array.Count; i++)
        {
            PdfDictionary2 entry = array[i] as PdfDictionary2;
            if (entry != null)
            {
                layers.Add(Layer2.Wrap(entry));
            }
        }
    }

    public void Add(Layer2 layer)
    {
        if (layer == null)
        {
            throw new System.NullReferenceException();
        }
        layers.Add(layer);
        array.Add(layer.GetPropertyBag());
    }

    public void Insert(int index, Layer2 layer)
    {
        if (layer == null)
        {
            throw new System.ArgumentNullException(ResourceStrings.DecodeString("", 58057));
        }
        // An index equal to Count is allowed and appends; for example, with 3 layers, Insert(3, x)
        // adds at the end of both the list and the array.
        if (index < 0 || index > Count)
        {
            throw new System.IndexOutOfRangeException();
        }
        layers.Insert(index, layer);
        array.InsertAt(index, layer.GetPropertyBag());
    }

    public void RemoveAt(int index)
    {
        if (index < 0 || index >= Count)
        {
            throw new System.IndexOutOfRangeException();
        }
        layers.RemoveAt(index);
        array.RemoveAt(index);
    }

    public void Clear()
    {
        layers.Clear();
        array.Clear();
    }

    [System.Runtime.InteropServices.ComVisible(false)]
    public System.Collections.Generic.IEnumerator<Layer2> GetEnumerator()
    {
        return layers.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }
}

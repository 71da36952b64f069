/// <summary>
/// Wraps an array object.
/// </summary>
internal class ListHolder
{
    private readonly PdfArray _items;

    internal PdfArray Items
    {
        get { return _items; }
    }

    internal ListHolder()
    {
        _items = new PdfArray();
    }

    /// <summary>
    /// Keeps the given array itself rather than a copy, so edits through Items reach the caller's
    /// array.
    /// </summary>
    internal ListHolder(PdfArray items)
    {
        _items = items;
    }
}

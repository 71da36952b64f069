/// <summary>
/// Wraps a dictionary of properties.
/// </summary>
internal class PropertyHolder
{
    private readonly PdfDictionary2 _node;

    internal PropertyHolder()
    {
        _node = new PdfDictionary2();
    }

    /// <summary>
    /// Wraps the given dictionary as is, so GetProperties returns that same object and changes made
    /// through either one reach both.
    /// </summary>
    internal PropertyHolder(PdfDictionary2 textNode)
    {
        _node = textNode;
    }

    internal PdfDictionary2 GetProperties()
    {
        return _node;
    }
}

/// <summary>
/// Wraps a PartReference and an EmptyMarker built from the same model and id, and writes them as
/// the first and second children of one enclosing element.
/// </summary>
class PartWrapper
{
    private PartReference reference;
    private EmptyMarker marker;
    public PartWrapper(ChartModel a, int b)
    {
        reference = new PartReference(a, b);
        marker = new EmptyMarker();
    }

    public void WriteContent(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 61631));
        reference.WriteElement(a);
        marker.WriteMarker(a);
        a.WriteEndElement();
    }
}

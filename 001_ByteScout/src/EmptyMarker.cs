/// <summary>
/// Writes a single element with no attributes or content and keeps no state.
/// </summary>
class EmptyMarker
{
    public void WriteMarker(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 62231));
        a.WriteEndElement();
    }

    public EmptyMarker()
    {
    }
}

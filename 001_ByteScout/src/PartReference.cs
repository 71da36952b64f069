/// <summary>
/// Captures an integer id and the model's Title when constructed and writes them as two attributes
/// of one element. A later change to the model's title is not reflected.
/// </summary>
class PartReference
{
    private int id;
    private string name;
    public PartReference(ChartModel a, int b)
    {
        id = b;
        name = a.Title;
    }

    public void WriteElement(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 58011));
        a.WriteAttributeString(ResourceStrings.DecodeString("", 62056), id.ToString());
        a.WriteAttributeString(ResourceStrings.DecodeString("", 58903), name);
        a.WriteEndElement();
    }
}

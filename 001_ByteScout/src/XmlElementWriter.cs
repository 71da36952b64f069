/// <summary>
/// Writes a ChartElement to an XmlWriter, writing nothing when Text is null or empty. Otherwise it
/// writes an element named by ResourceStrings.DecodeString, which holds the container output, an
/// empty w:fldChar and an empty w:instrText with xml:space set to preserve.
/// </summary>
class XmlElementWriter
{
    public static void WriteElement(System.Xml.XmlWriter writer, ChartElement element)
    {
        string text = element.Text;
        if (text == null) return;
        if (element.Text != "")
        {
            writer.WriteStartElement(ResourceStrings.DecodeString("", 60796));
            ContainerSerializer.WriteContainer(writer, element);
            writer.WriteElementString("w:fldChar", "");
            writer.WriteStartElement("w:instrText");
            writer.WriteAttributeString("xml:space", "preserve");
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}

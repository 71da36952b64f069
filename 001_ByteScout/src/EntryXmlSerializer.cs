/// <summary>
/// Converts one CellRange3 to and from an element with a single attribute that holds the range as
/// text. CellRange3.ParseRange parses it on read, and ColorUtility.FormatCellRange formats it on
/// write.
/// </summary>
class EntryXmlSerializer
{
    public static void ReadEntry(System.Xml.XmlReader a, Worksheet b)
    {
        string ext = a.GetAttribute(ResourceStrings.DecodeString("", 60079));
        // An entry without the attribute is skipped rather than added as an empty range.
        if (ext != null)
        {
            CellRange3 ff = CellRange3.ParseRange(ext);
            b.Shapes.Add(ff);
        }
    }

    public static void WriteEntry(System.Xml.XmlWriter a, CellRange3 b)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 63420));
        a.WriteAttributeString(ResourceStrings.DecodeString("", 62908), ColorUtility.FormatCellRange(b));
        a.WriteEndElement();
    }

    public EntryXmlSerializer()
    {
    }
}

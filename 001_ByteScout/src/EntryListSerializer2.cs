/// <summary>
/// Reads and writes a worksheet's Shapes collection of CellRange3 entries as one list element,
/// handing each entry to EntryXmlSerializer. Reading adds the matching child entries to the
/// existing collection without clearing it. Writing emits nothing when the collection is empty.
/// </summary>
class EntryListSerializer2
{
    public static void ReadEntries(System.Xml.XmlReader a, Worksheet b)
    {
        bool c = a.IsEmptyElement;
        if (!c)
        {
            int d = a.Depth;
            while (a.Read() && a.Depth > d)
            {
                if (a.IsStartElement() && a.LocalName == ResourceStrings.DecodeString("", 61947))
                {
                    EntryXmlSerializer.ReadEntry(a, b);
                }
            }
        }
    }

    public static void WriteEntries(System.Xml.XmlWriter a, Worksheet b)
    {
        RangeList c = b.Shapes;
        // The trailing break makes this loop run at most once, so it acts only as a check that
        // Shapes is not null.
        while (c != null)
        {
            if (b.Shapes.Count != 0)
            {
                a.WriteStartElement(ResourceStrings.DecodeString("", 63651));
                // The count is written with the invariant culture, so the attribute holds the same
                // digits on every machine.
                a.WriteAttributeString(ResourceStrings.DecodeString("", 58007), b.Shapes.Count.ToString(System.Globalization.CultureInfo.InvariantCulture));
                for (int d = 0; d < b.Shapes.Count; d++)
                {
                    EntryXmlSerializer.WriteEntry(a, b.Shapes[d]);
                }
                a.WriteEndElement();
            }
            break;
        }
    }

    public EntryListSerializer2()
    {
    }
}

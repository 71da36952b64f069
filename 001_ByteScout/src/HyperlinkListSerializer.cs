/// <summary>
/// Reads and writes a worksheet's hyperlink collection as one list element, passing each link to
/// HyperlinkSerializer. The relationships part goes along with each link so that relationship ids
/// can be resolved or created. Reading adds to the existing collection, and writing skips the
/// element when the collection is null or empty.
/// </summary>
class HyperlinkListSerializer
{
    public static void ReadHyperlinks(RelationshipsPart a, System.Xml.XmlReader b, Worksheet c)
    {
        bool d = b.IsEmptyElement;
        if (!d)
        {
            int e = b.Depth;
            while (b.Read() && b.Depth > e)
            {
                if (b.IsStartElement() && b.LocalName == ResourceStrings.DecodeString("", 59896))
                {
                    HyperlinkSerializer.ReadHyperlink(a, b, c);
                }
            }
        }
    }

    public static void WriteHyperlinks(RelationshipsPart a, System.Xml.XmlWriter b, Worksheet c)
    {
        HyperlinkCollection d = c.Hyperlinks;
        // The break makes this loop run at most once, so it serves only as a null check on
        // Hyperlinks.
        while (d != null)
        {
            if (c.Hyperlinks.Count > 0)
            {
                b.WriteStartElement(ResourceStrings.DecodeString("", 60227));
                for (int e = 0; e < c.Hyperlinks.Count; e++)
                {
                    HyperlinkSerializer.WriteHyperlink(a, b, c.Hyperlinks[e]);
                }
                b.WriteEndElement();
            }
            break;
        }
    }

    public HyperlinkListSerializer()
    {
    }
}

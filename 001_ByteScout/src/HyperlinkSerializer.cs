/// <summary>
/// Converts one CellReference to and from an element whose attributes carry a cell range, an
/// optional target and three optional strings. On read, the target comes from looking up the
/// attribute's relationship id in the RelationshipsPart. On write, a relationship is added to that
/// part for a non-empty SheetName, and the returned id is written in its place. Reading and writing
/// must therefore each be given the relationships part that belongs to the worksheet being
/// processed.
/// </summary>
class HyperlinkSerializer
{
    public const string HyperlinkRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink";
    public static void ReadHyperlink(RelationshipsPart a, System.Xml.XmlReader b, Worksheet c)
    {
        // Every field starts as an empty string, so a missing attribute leaves an empty value,
        // which WriteHyperlink treats the same as no value.
        string id = "";
        string sub = "";
        string dest = "";
        string invalidUrl = "";
        string tooltip = "";
        while (b.MoveToNextAttribute())
        {
            string name = b.Name;
            if (name == ResourceStrings.DecodeString("", 61881))
            {
                tooltip = b.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 62487))
            {
                // The attribute holds a relationship id; the indexer maps it to a relationship
                // whose Target becomes the stored destination.
                dest = a[b.Value].Target;
            }
            else if (name == ResourceStrings.DecodeString("", 61340))
            {
                invalidUrl = b.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 58408))
            {
                sub = b.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 63158))
            {
                id = b.Value;
            }
        }
        // Returns the reader from the attribute list to the element, so the caller's Read loop
        // continues from the element node.
        b.MoveToElement();
        // The value kept in tooltip is the one parsed as the cell range. The remaining strings map
        // as dest to SheetName, invalidUrl to Suffix, sub to Tag and id to Prefix, and
        // WriteHyperlink reads these same properties back.
        CellReference e = new CellReference(
                        new CellRange2(tooltip));
        e.SheetName = dest;
        e.Suffix = invalidUrl;
        e.Tag = sub;
        e.Prefix = id;
        c.Hyperlinks.Add(e);
    }
    public static void WriteHyperlink(RelationshipsPart a, System.Xml.XmlWriter b, CellReference c)
    {
        b.WriteStartElement(ResourceStrings.DecodeString("", 61692));
        // The text form of Owner supplies the range attribute.
        System.String e = c.Owner.ToString();
        b.WriteAttributeString(ResourceStrings.DecodeString("", 57660), e);
        if (c.SheetName != null && c.SheetName.Length > 0)
        {
            // The element records the id that Add returns, and the new relationship's TargetMode
            // is set right after adding it.
            System.String d = a.Add(
                                    ResourceStrings.DecodeString("", 57658), c.SheetName);
            a[d].TargetMode = ResourceStrings.DecodeString("", 58665);
            b.WriteAttributeString(ResourceStrings.DecodeString("", 59979), d);
        }
        if (c.Suffix != null && c.Suffix.Length > 0)
        {
            b.WriteAttributeString(ResourceStrings.DecodeString("", 62675), c.Suffix);
        }
        if (c.Prefix != null && c.Prefix.Length > 0)
        {
            b.WriteAttributeString(ResourceStrings.DecodeString("", 61188), c.Prefix);
        }
        if (c.Tag != null)
        {
            if (c.Tag.Length > 0)
            {
                b.WriteAttributeString(ResourceStrings.DecodeString("", 58774), c.Tag);
            }
        }
        b.WriteEndElement();
    }

    public HyperlinkSerializer()
    {
    }
}

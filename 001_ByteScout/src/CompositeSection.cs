/// <summary>
/// Holds a PropertySet2 and a ToggleSection, built either from a ChartImage and an integer or by
/// reading child elements from an XmlReader. WriteSection writes them inside one enclosing element,
/// with the properties child first and the toggle child second. When the object is read from XML, a
/// missing child leaves its field null, and WriteSection calls methods on both fields. Both must
/// therefore be set before writing.
/// </summary>
class CompositeSection
{
    private PropertySet2 properties;
    private ToggleSection toggle;
    public CompositeSection(ChartImage a, int b)
    {
        properties = new PropertySet2(a, b);
        toggle = new ToggleSection(a);
    }

    public CompositeSection(System.Xml.XmlReader a)
    {
        // An empty element has no children, so reading on would move into the elements that follow
        // it.
        if (!a.IsEmptyElement)
        {
            int b = a.Depth;
            // The starting depth bounds the scan, so the loop stops at this element's end tag. Any
            // descendant with a matching local name, at any depth, is handed over, and a later
            // match replaces an earlier one.
            while (a.Read() && a.Depth > b)
            {
                if (a.IsStartElement())
                {
                    string c = a.LocalName;
                    if (c == ResourceStrings.DecodeString("", 63348))
                    {
                        Properties = new PropertySet2(a);
                    }
                    else if (c == ResourceStrings.DecodeString("", 60598))
                    {
                        Toggle = new ToggleSection(a);
                    }
                }
            }
        }
    }

    public PropertySet2 Properties
    {
        get
        {
            return properties;
        }
        set
        {
            properties = value;
        }
    }

    public ToggleSection Toggle
    {
        get
        {
            return toggle;
        }
        set
        {
            toggle = value;
        }
    }

    public void WriteSection(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 60667));
        properties.WriteProperties(a);
        toggle.WriteToggle(a);
        a.WriteEndElement();
    }
}

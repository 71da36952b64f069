/// <summary>
/// Reads three optional parts from the child elements of the current XML element: a
/// FlagAttributeReader and two Range values, each chosen by its element's local name. It exposes
/// them as settable properties. The scan stops at this element's end tag. Any child that is not
/// present leaves its property null, and a repeated name replaces the earlier value.
/// </summary>
class SheetElements
{
    private FlagAttributeReader primary;
    private Range secondary;
    private Range tertiary;
    public SheetElements(System.Xml.XmlReader a)
    {
        // Skipping empty elements stops Read from moving past this element into the elements that
        // follow it.
        if (!a.IsEmptyElement)
        {
            int b = a.Depth;
            while (a.Read() && a.Depth > b)
            {
                if (a.IsStartElement())
                {
                    string c = a.LocalName;
                    if (c == ResourceStrings.DecodeString("", 57392))
                    {
                        primary = new FlagAttributeReader(a);
                    }
                    else if (c == ResourceStrings.DecodeString("", 59554))
                    {
                        secondary = new Range(a);
                    }
                    else if (c == ResourceStrings.DecodeString("", 60251))
                    {
                        tertiary = new Range(a);
                    }
                }
            }
        }
    }

    public FlagAttributeReader Primary
    {
        get
        {
            return primary;
        }
        set
        {
            primary = value;
        }
    }

    public Range Secondary
    {
        get
        {
            return secondary;
        }
        set
        {
            secondary = value;
        }
    }

    public Range Tertiary
    {
        get
        {
            return tertiary;
        }
        set
        {
            tertiary = value;
        }
    }
}

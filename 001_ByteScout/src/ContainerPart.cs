/// <summary>
/// Reads a SheetElements and a PropertySet2 from the child elements of the current XML element and
/// exposes them as settable properties; the class has no writer. The scan runs until this element's
/// end tag. A child that is absent leaves its property null, and a repeated name keeps only the
/// last one read.
/// </summary>
class ContainerPart
{
    private SheetElements group;
    private PropertySet2 detail;
    public ContainerPart(System.Xml.XmlReader a)
    {
        if (!a.IsEmptyElement)
        {
            int b = a.Depth;
            while (a.Read() && a.Depth > b)
            {
                if (a.IsStartElement())
                {
                    string c = a.LocalName;
                    if (c == ResourceStrings.DecodeString("", 60499))
                    {
                        group = new SheetElements(a);
                    }
                    else if (c == ResourceStrings.DecodeString("", 58742))
                    {
                        detail = new PropertySet2(a);
                    }
                }
            }
        }
    }

    public SheetElements Group
    {
        get
        {
            return group;
        }
        set
        {
            group = value;
        }
    }

    public PropertySet2 Detail
    {
        get
        {
            return detail;
        }
        set
        {
            detail = value;
        }
    }
}

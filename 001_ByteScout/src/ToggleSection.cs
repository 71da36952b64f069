/// <summary>
/// Holds a flag and a BooleanOptions, taken either from a ChartImage or from an XML element. In the
/// XML form an attribute sets the flag and a child supplies the options, and WriteToggle writes
/// both as one element. The flag defaults to true and is written only when false, so a missing
/// attribute reads back as true.
/// </summary>
class ToggleSection
{
    private bool enabled = true;
    /// <summary>
    /// This initializer gives the XML path a default options object, so WriteToggle still has
    /// options when the element lacks that child.
    /// </summary>
    private BooleanOptions options = new BooleanOptions();
    public ToggleSection(ChartImage a)
    {
        enabled = a.scaledFromOriginal;
        options = new BooleanOptions(a);
    }

    public ToggleSection(System.Xml.XmlReader a)
    {
        System.String ifContent = a.GetAttribute(ResourceStrings.DecodeString("", 62758));
        if (ifContent != null)
        {
            // bool.Parse throws FormatException on any value other than true or false.
            Enabled = bool.Parse(ifContent);
        }
        if (!a.IsEmptyElement)
        {
            int d = a.Depth;
            while (a.Read() && a.Depth > d)
            {
                if (a.IsStartElement())
                {
                    if (a.LocalName == ResourceStrings.DecodeString("", 58169))
                    {
                        Options = new BooleanOptions(a);
                    }
                }
            }
        }
    }

    public bool Enabled
    {
        get
        {
            return enabled;
        }
        set
        {
            enabled = value;
        }
    }

    public BooleanOptions Options
    {
        get
        {
            return options;
        }
        set
        {
            options = value;
        }
    }

    public void WriteToggle(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 58465));
        // WriteOptions must write only attributes here, because XmlWriter rejects an attribute
        // that follows child content.
        options.WriteOptions(a);
        if (!enabled)
        {
            a.WriteAttributeString(
                                   ResourceStrings.DecodeString("", 60280), ResourceStrings.DecodeString("", 59867));
        }
        a.WriteEndElement();
    }
}

/// <summary>
/// Holds five settings: an order number, a reference string, an optional identifier, a flag and an
/// optional description. They are filled either from a ChartImage and an integer or from the
/// attributes of the current XML element. WriteProperties writes them back as attributes of one
/// element, writing order and reference every time and the other three only when set.
/// </summary>
class PropertySet2
{
    private string identifier;
    private bool isEnabled;
    private int order;
    private string reference;
    private string description;
    /// <summary>
    /// Only order and reference receive values here. Identifier and description stay null, so
    /// WriteProperties leaves their attributes out, and the flag starts false.
    /// </summary>
    public PropertySet2(ChartImage a, int b)
    {
        identifier = null;
        isEnabled = false;
        order = b;
        reference = a.Description;
        description = null;
    }

    public PropertySet2(System.Xml.XmlReader a)
    {
        // Attributes are matched by name in any order. Unknown ones are ignored, and missing ones
        // leave the field defaults of null, false or 0.
        while (a.MoveToNextAttribute())
        {
            string name = a.Name;
            if (name == ResourceStrings.DecodeString("", 58059))
            {
                Identifier = a.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 57723))
            {
                // bool.Parse accepts only true or false, in any letter case and with surrounding
                // whitespace, so a value such as 1 throws FormatException.
                IsEnabled = bool.Parse(a.Value);
            }
            else if (name == ResourceStrings.DecodeString("", 60873))
            {
                // The invariant culture makes the number parse the same everywhere, and a
                // non-numeric or out-of-range value throws.
                Order = int.Parse(a.Value, System.Globalization.CultureInfo.InvariantCulture);
            }
            else if (name == ResourceStrings.DecodeString("", 60064))
            {
                Reference = a.Value;
            }
            else if (name == ResourceStrings.DecodeString("", 59416))
            {
                Description = a.Value;
            }
        }
        // Moves back from the last attribute to the element, so callers scanning for child
        // elements continue from the right node.
        a.MoveToElement();
    }

    public string Identifier
    {
        get
        {
            return identifier;
        }
        set
        {
            identifier = value;
        }
    }

    public bool IsEnabled
    {
        get
        {
            return isEnabled;
        }
        set
        {
            isEnabled = value;
        }
    }

    public int Order
    {
        get
        {
            return order;
        }
        set
        {
            order = value;
        }
    }

    public string Reference
    {
        get
        {
            return reference;
        }
        set
        {
            reference = value;
        }
    }

    public string Description
    {
        get
        {
            return description;
        }
        set
        {
            description = value;
        }
    }
    public void WriteProperties(System.Xml.XmlWriter a)
    {
        a.WriteStartElement(ResourceStrings.DecodeString("", 59230));
        a.WriteAttributeString(ResourceStrings.DecodeString("", 59623), order.ToString());
        a.WriteAttributeString(ResourceStrings.DecodeString("", 62035), reference);
        if (identifier != null)
        {
            a.WriteAttributeString(ResourceStrings.DecodeString("", 59547), identifier);
        }
        // A false flag writes no attribute at all, which leaves the flag false when it is read
        // back.
        if (isEnabled)
        {
            a.WriteAttributeString(ResourceStrings.DecodeString("", 61687), ResourceStrings.DecodeString("", 59372));
        }
        if (description != null)
        {
            a.WriteAttributeString(ResourceStrings.DecodeString("", 58665), description);
        }
        a.WriteEndElement();
    }
}

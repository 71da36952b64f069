/// <summary>
/// Pairs a text value with an optional ElementTarget and moves that pair to and from XML. An entry
/// is built either from text and a font, or from an XmlReader sitting on either a wrapper element
/// or a bare text element. WriteTo emits a wrapper element that holds the target's own XML and an
/// inner text element. Resolve turns the pair into display text by using the target's description
/// as a format pattern and the content as its argument. Equality and hashing both take the content
/// and the target together.
/// </summary>
internal class ContentEntry
{
    private ElementTarget target;
        
    private string content;

    /// <summary>
    /// A null font leaves target null, so Resolve later builds a temporary target from whatever
    /// font it is given.
    /// </summary>
    public ContentEntry(string content, Font2 font)
    {
        this.content = content;
        if (font != null)
        {
            target = new ElementTarget(font);
        }
    }

    /// <summary>
    /// The reader must sit on a start element; any element matching neither expected name leaves
    /// both fields null.
    /// </summary>
    public ContentEntry(System.Xml.XmlReader reader, OrderedNamedColorList dataManager)
    {
        if (reader.LocalName == ResourceStrings.DecodeString("", 61342))
        {           
            if (!reader.IsEmptyElement) 
            {
                int depth = reader.Depth;
                // Read walks the descendants and stops once depth falls back to the wrapper's own
                // level, at its end tag; a later matching child overwrites an earlier one.
                while (reader.Read() && reader.Depth > depth)
                {
                    if (reader.IsStartElement())
                    {
                        if (reader.LocalName == ResourceStrings.DecodeString("", 62450))
                        {
                            target = new ElementTarget(reader, dataManager);
                        }
                        else if (reader.LocalName == ResourceStrings.DecodeString("", 57385))
                        {
                            content = reader.ReadString();
                        }
                    }
                }
            }
        }
        else if (reader.LocalName == ResourceStrings.DecodeString("", 57385))
        {
            content = reader.ReadString();
        }
    }

    public string Value
    {
        get
        {
            return content;
        }
        set
        {
            content = value;
        }
    }

    public override int GetHashCode()
    {
        // Null fields drop out of the XOR: both null gives 0, and one null gives the other's hash
        // alone.
        if (content == null)
            if (target != null)
                return target.GetHashCode();
            else
                return 0;
        else
            if (target != null)
                return content.GetHashCode() ^ target.GetHashCode();
            else
                return content.GetHashCode();
    }

    public static bool operator == (ContentEntry left, ContentEntry right)
    {
        if (left == (object)right)
        {
            return true;
        }
        if ((object)left == null || (object)right == null)
        {
            return false;
        }
        // Content uses ordinal string equality, while the targets are compared through
        // ElementTarget's own == operator.
        if (left.content == right.content && left.target == right.target)
        {
            return true;
        }
        return false;
    }

    public static bool operator !=(ContentEntry left, ContentEntry right)
    {
        return !(left == right);
    }

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }
        ContentEntry typedPropertyValue = obj as ContentEntry;
        if ((object)typedPropertyValue == null)
        {
            return false;
        }
        return this == typedPropertyValue;
    }

    public string Resolve(Font2 font)
    {
        string value;
        // With no stored target, a temporary one built from the caller's font supplies the
        // pattern.
        if (target == null)
        {
            ElementTarget temp = new ElementTarget(font);
            value = temp.Describe();
        }
        else
        {
            value = target.Describe();
        }
        // The description is the format pattern and content fills {0}; for example, a pattern
        // "x{0}y" with content "ab" gives "xaby", and null content formats as an empty string.
        return string.Format(value, content);
    }

    public void WriteTo(System.Xml.XmlWriter writer)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 58589));
        if (target != null)
        {
            target.WriteXml(writer);
        }
        writer.WriteStartElement(ResourceStrings.DecodeString("", 57841));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 62879), ResourceStrings.DecodeString("", 62320));
        writer.WriteString(content);
        writer.WriteEndElement();
        writer.WriteEndElement();
    }
}

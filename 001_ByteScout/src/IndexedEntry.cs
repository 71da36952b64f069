/*
 * Holds a label, a width, an optional index and two flags that are read from, or written to, a
 * single XML element. The reader constructor resets every field, fills them from the element's
 * attributes and returns the reader to the element. The other constructor sets label, width and
 * index directly and clears both flags. WriteXml always writes label and width, writes the index
 * only when one is set, and writes one fixed attribute only when the first flag is true.
 */
using System.Xml;

internal class IndexedEntry {
    private bool firstFlag;
    private bool secondFlag;
    /// <summary>
    /// -1 means no index, and WriteXml omits the attribute in that case. A parsed index always
    /// falls in 0..65535 because it comes from ushort.Parse.
    /// </summary>
    private int index = -1;
    private ushort extraValue;
    private string label;
    private ushort width;
    public IndexedEntry(StylesPart part, XmlReader reader) {
        ReadAttributes(part, reader);
    }
    public IndexedEntry(string label, ushort width, int index) {
        this.label = label;
        this.width = width;
        this.index = index;
        firstFlag = false;
        secondFlag = false;
    }
    public string Label {
        get {
            return label;
        }
        set {
            label = value;
        }
    }
    public ushort Width {
        get {
            return width;
        }
        set {
            width = value;
        }
    }
    public void WriteXml(XmlWriter writer) {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59572));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 59856), label);
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 57674), width.ToString());
        if (index > -1) {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 63094), index.ToString());
        }
        if (firstFlag) {
            writer.WriteAttributeString(ResourceStrings.DecodeString("", 61996), ResourceStrings.DecodeString("", 58117));
        }
        writer.WriteEndElement();
    }
    /// <summary>
    /// Fields are reset first, so an attribute that is absent or fails to parse leaves its default:
    /// index -1, flags false, label empty, width 0.
    /// </summary>
    private void ReadAttributes(StylesPart part, XmlReader reader) {
        index = -1;
        firstFlag = false;
        secondFlag = false;
        label = "";
        width = 0;
        while (reader.MoveToNextAttribute()) {
            // Each attribute is parsed on its own. For example, "abc" or "70000" for the index
            // makes ushort.Parse throw; the catch drops that value, the index stays -1, and the
            // loop moves on to the next attribute.
            try {
                string name = reader.Name;
                if (name == ResourceStrings.DecodeString("", 61509)) {
                    index = ushort.Parse(reader.Value);
                } else if (name == ResourceStrings.DecodeString("", 62296)) {
                    // The flag is true when the value matches either of two decoded strings;
                    // anything else gives false.
                    firstFlag = reader.Value == ResourceStrings.DecodeString("", 60873) || reader.Value == ResourceStrings.DecodeString("", 58879);
                } else if (name == ResourceStrings.DecodeString("", 62203)) {
                    secondFlag = reader.Value == ResourceStrings.DecodeString("", 60873) || reader.Value == ResourceStrings.DecodeString("", 58879);
                } else if (name == ResourceStrings.DecodeString("", 59417)) {
                    extraValue = ushort.Parse(reader.Value);
                } else if (name == ResourceStrings.DecodeString("", 58671)) {
                    label = reader.Value;
                } else if (name == ResourceStrings.DecodeString("", 60175)) {
                    width = ushort.Parse(reader.Value);
                }
            } catch (System.Exception) {
            }
        }
        // Returns the reader to the element node, so the caller carries on from the element rather
        // than from an attribute.
        reader.MoveToElement();
    }
}

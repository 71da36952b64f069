/*
 * Reads one XML element into a parsed attribute value, two optional child objects and a flag. The
 * reading constructor parses one attribute before moving the reader, then walks every deeper node,
 * building PageSettings or XmlReadContext from matching start elements and setting the flag on a
 * third name. The properties expose these values for reading and replacement.
 */
using System.Xml;

internal class BlockConfig {
    private Position qualifier;
    private PageSettings section;
    private XmlReadContext spec;
    private bool flagged = false;
    /// <summary>
    /// Leaves the two child objects unset and the flag false.
    /// </summary>
    public BlockConfig() {
    }
    public BlockConfig(XmlReader reader, OpenXmlPackage package) {
        string value = reader.GetAttribute(ResourceStrings.DecodeString("", 61759));
        // When the attribute is absent, qualifier keeps its default value.
        if (value != null)
            this.qualifier = ColorUtility.ParseThemeColorIndex(value);

        if (!reader.IsEmptyElement) {
            int depth = reader.Depth;
            // Stops once depth returns to the element's own level, so the end tag is consumed; a
            // repeated child replaces the earlier one.
            while (reader.Read() && reader.Depth > depth) {
                if (reader.IsStartElement()) {
                    string name = reader.LocalName;
                    if (name == ResourceStrings.DecodeString("", 58909)) {
                        this.section = new PageSettings(reader, package);
                    } else if (name == ResourceStrings.DecodeString("", 60774)) {
                        this.spec = new XmlReadContext(reader);
                    } else if (name == ResourceStrings.DecodeString("", 60260)) {
                        // Only the presence of this element counts; its content is skipped by the
                        // loop.
                        flagged = true;
                    }
                }
            }
        }
    }
    public Position Qualifier {
        get {
            return qualifier;
        }
        set {
            qualifier = value;
        }
    }
    public PageSettings Section {
        get {
            return section;
        }
        set {
            section = value;
        }
    }
    public XmlReadContext Spec {
        get {
            return spec;
        }
        set {
            spec = value;
        }
    }

    public bool Flagged
    {
        get { return flagged; }
        set { flagged = value; }
    }
}

/*
 * Holds two booleans, Enabled and Visible. They come from defaults, from the hidden and locked
 * properties of a Cell, SheetColumn, StyledRange or BorderFormat2, from an XML element's
 * attributes, or are passed in directly. Hidden always feeds Enabled and locked feeds Visible.
 * WriteXml writes one childless element with both values as attributes, and equality, hashing and
 * Clone use both fields.
 */
using System.Xml;

internal class ToggleSettings {
    private bool enabled;
    /// <summary>
    /// The defaults, false and true, match what the XML constructor leaves when neither attribute
    /// is present.
    /// </summary>
    public ToggleSettings() : this(false, true) {
    }
    public ToggleSettings(Cell cell) : this(cell.FormulaHidden, cell.Locked) {
    }
    public ToggleSettings(SheetColumn column) : this(column.FormulaHidden, column.Locked) {
    }
    public ToggleSettings(StyledRange range) : this(range.FormulaHidden, range.Locked) {
    }
    public ToggleSettings(BorderFormat2 format) : this(format.IsHidden, format.IsLocked) {
    }
    /// <summary>
    /// This initializer matters for the XmlReader constructor, which chains to no other
    /// constructor. There Visible starts true and Enabled starts false until an attribute changes
    /// them.
    /// </summary>
    private bool visible = true;
    public ToggleSettings(bool enabled, bool visible) {
        this.enabled = enabled;
        this.visible = visible;
    }
    public ToggleSettings(XmlReader reader) {
        while (reader.MoveToNextAttribute()) {
            string name = reader.Name;
            if (name == ResourceStrings.DecodeString("", 63286)) {
                // Both attributes are compared with the same decoded string. An attribute that is
                // present but does not match sets its value to false, so Visible can be turned off
                // this way.
                Enabled = reader.Value == ResourceStrings.DecodeString("", 57863);
            } else if (name == ResourceStrings.DecodeString("", 57400)) {
                Visible = reader.Value == ResourceStrings.DecodeString("", 57863);
            }
        }
        reader.MoveToElement();
    }
    public object Clone() {
        return new ToggleSettings(enabled, visible);
    }
    /// <summary>
    /// With bool hashes of 1 and 0, (true, false) and (false, true) both hash to 1. They collide
    /// even though they compare unequal.
    /// </summary>
    public override int GetHashCode() {
        return enabled.GetHashCode() ^ visible.GetHashCode();
    }
    /// <summary>
    /// As in the other settings types, the object casts keep the reference and null tests from
    /// calling this operator again. Values are equal only when both fields match.
    /// </summary>
    public static bool operator ==(ToggleSettings left, ToggleSettings right) {
        if (left == (object)right) {
            return true;
        }
        if ((object)left == null || (object)right == null) {
            return false;
        }
        return left.enabled == right.enabled && left.visible == right.visible;
    }
    public static bool operator !=(ToggleSettings left, ToggleSettings right) {
        return !(left == right);
    }
    public override bool Equals(object obj) {
        if (obj == null) {
            return false;
        }
        ToggleSettings other = obj as ToggleSettings;
        if ((object)other == null) {
            return false;
        }
        return this == other;
    }
    public bool Enabled {
        get {
            return enabled;
        }
        set {
            enabled = value;
        }
    }
    public bool Visible {
        get {
            return visible;
        }
        set {
            visible = value;
        }
    }
    /// <summary>
    /// Attributes are written straight after the start tag and the element is closed with no
    /// content.
    /// </summary>
    public void WriteXml(XmlWriter writer) {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 61314));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 62587), ColorUtility.FormatXmlBool(Enabled));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 58870), ColorUtility.FormatXmlBool(Visible));
        writer.WriteEndElement();
    }
}

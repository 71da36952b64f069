/// <summary>
/// Writes one attribute, with name and value from decoded resource strings, to the XML writer.
/// </summary>
internal class AttributeWriter {
    public AttributeWriter(ChartModel model) {
    }
    public void WriteAttribute(System.Xml.XmlWriter wr) {
        wr.WriteAttributeString(ResourceStrings.DecodeString("", 59062), ResourceStrings.DecodeString("", 60805));
    }
}

/// <summary>
/// Writes one XML element per registered attribute writer, with that writer's attribute inside it.
/// The constructor registers exactly one AttributeWriter, so as built it produces a single element.
/// </summary>
internal class ElementWriter {
    private System.Collections.ArrayList writers = new System.Collections.ArrayList();
    public ElementWriter(ChartModel model) {
        AttributeWriter writer = new AttributeWriter(model);
        writers.Add(writer);
    }
    public void WriteElements(System.Xml.XmlWriter wr) {
        for (int i = 0; i < writers.Count; i++) {
            AttributeWriter writer = writers[i] as AttributeWriter;

            wr.WriteStartElement(ResourceStrings.DecodeString("", 58639));
            writer.WriteAttribute(wr);
            wr.WriteEndElement();
        }
    }
}

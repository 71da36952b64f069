using System.Xml;

/// <summary>
/// The extent that follows the offset (Counters) in a chart frame's transform. A chart anchored
/// in a drawing takes its size from the anchor, so both values stay 0, like the offset's.
/// </summary>
internal class OleRuleTable
{
	private long width;

	private long height;

	public OleRuleTable(ChartModel model)
	{
		width = 0;
		height = 0;
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("a", "ext", Bytescout.Spreadsheet.OpenXmlNamespaces.DrawingMainNamespace);
		writer.WriteAttributeString("cx", width.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteAttributeString("cy", height.ToString(System.Globalization.CultureInfo.InvariantCulture));
		writer.WriteEndElement();
	}
}

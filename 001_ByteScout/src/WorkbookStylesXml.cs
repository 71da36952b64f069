/*
 * Writes an oleRules element containing the Counters output followed by the OleRuleTable output,
 * both built from the ChartModel given to the constructor.
 */
#pragma warning disable 1591

using System.Xml;

internal class WorkbookStylesXml
{
	public WorkbookStylesXml(ChartModel model)
	{
		_ole = new OleRuleTable(model);
		_format = new Counters(model);
	}

	//-----------------------------------------------------------------------
	public void WriteXml(XmlWriter w)
	{
		w.WriteStartElement("oleRules");

		_format.WriteCounters(w);
		_ole.WriteXml(w);

		w.WriteEndElement();
	}

	private OleRuleTable _ole;
	private Counters _format;
}

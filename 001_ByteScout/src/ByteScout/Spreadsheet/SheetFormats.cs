using System.Xml;

namespace Bytescout.Spreadsheet
{
    /// <summary>
    /// The graphic of a chart frame in a drawing: graphic data of the chart kind that points at the
    /// chart part through its relationship id.
    /// </summary>
    class SheetFormats
    {
        public SheetFormats(ChartModel model)
        {
        }

        public void WriteXml(XmlWriter writer, string relationshipId)
        {
            writer.WriteStartElement("a", "graphic", OpenXmlNamespaces.DrawingMainNamespace);
            writer.WriteStartElement("a", "graphicData", OpenXmlNamespaces.DrawingMainNamespace);
            writer.WriteAttributeString("uri", ChartPart.ChartNamespace);
            writer.WriteStartElement("c", "chart", ChartPart.ChartNamespace);
            writer.WriteAttributeString("r", "id", OpenXmlNamespaces.DocumentRelationshipsNamespace, relationshipId);
            writer.WriteEndElement();
            writer.WriteEndElement();
            writer.WriteEndElement();
        }
    }
}

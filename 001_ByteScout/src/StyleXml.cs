/*
 * Reads and writes a worksheet's layout group. The reader passes each dataFields child to
 * CellFormatXml.ReadCellFormat for the sheet's layout, and the writer wraps
 * CellFormatXml.WriteCellFormat's output in an RcFieldsGroup element.
 */
#pragma warning disable 1591

using System.Xml;

/// <summary>
/// Utility for serializing/deserializing the layout group of a worksheet.
/// </summary>
internal class StyleXml
{
	public static void ReadStyle(XmlReader r, Worksheet sheet)
	{
		int d = r.Depth;

		bool isEmptyElement = r.IsEmptyElement;
		while(!isEmptyElement && r.Read() && r.Depth > d)
		{
			if(r.IsStartElement())
			{
				switch(r.LocalName)
				{
					case "dataFields":
						CellFormatXml.ReadCellFormat(r, sheet.Layout);
						break;
				}
			}
		}
	}

	public static void WriteStyle(XmlWriter w, Worksheet sheet)
	{
		w.WriteStartElement("RcFieldsGroup");

		CellFormatXml.WriteCellFormat(w, sheet);

		w.WriteEndElement();
	}
}

/*
 * Moves page-break column spans between a worksheet and XML. Reading adds each matching child
 * element's parsed span to worksheet.PageBreaks. Writing emits one wrapper element that holds
 * every entry, or nothing at all.
 */
using System.Xml;
internal class EntryListSerializer
{
	public static void ReadEntries(XmlReader reader, Worksheet worksheet)
	{
		bool isEmpty = reader.IsEmptyElement;
		if (!isEmpty)
		{
			int depth = reader.Depth;
			while (reader.Read())
			{
				// A depth at or above the start element's depth means its end tag has been
				// reached, so stopping here leaves sibling elements unread.
				if (reader.Depth <= depth)
				{
					break;
				}
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 60848))
				{
					worksheet.PageBreaks.Add(ColumnXml.ReadColumnSpan(reader));
				}
			}
		}
	}

	public static void WriteEntries(XmlWriter writer, WordRangeList entries)
	{
		if (entries != null && entries.Count > 0)
		{
			writer.WriteStartElement("x_elms");
			writer.WriteAttributeString("x_cleft", entries.Count.ToString());
			writer.WriteAttributeString("x_cright", entries.Count.ToString());
			for (int i = 0; i < entries.Count; i++)
			{
				ColumnXml.WriteColumnData(writer, entries[i]);
			}
			writer.WriteEndElement();
		}
	}
}

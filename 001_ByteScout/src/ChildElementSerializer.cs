/*
 * Moves column entries between XML and a worksheet. Reading appends one ColumnXml.ReadColumnInfo
 * result to worksheet.Window for each matching descendant start element. Writing wraps
 * ColumnXml.WriteColumnData output for each item in one element.
 */
using System.Xml;

internal class ChildElementSerializer {
    public static void ReadChildElements(XmlReader reader, Worksheet worksheet) {
        if (!reader.IsEmptyElement) {
            int depth = reader.Depth;
            // Reads until depth falls back to the starting element, leaving the reader past its
            // end tag.
            while (reader.Read() && reader.Depth > depth) {
                if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58266)) {
                    worksheet.Window.Add(ColumnXml.ReadColumnInfo(reader));
                }
            }
        }
    }
    public static void WriteChildElements(XmlWriter writer, ByteRangeList items) {
        // A null or empty list writes nothing, not even the wrapper element.
        if (items != null) {
            int count = items.Count;
            if (count > 0) {
                writer.WriteStartElement(ResourceStrings.DecodeString("", 60922));
                // Both attributes carry the same count, so three items write "3" twice.
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 57633), items.Count.ToString());
                writer.WriteAttributeString(ResourceStrings.DecodeString("", 60616), items.Count.ToString());
                for (int index = 0; index < items.Count; index++) {
                    ColumnXml.WriteColumnData(writer, items[index]);
                }
                writer.WriteEndElement();
            }
        }
    }
}

/*
 * Reads and writes one worksheet child element that holds flag entries, and hands each entry to
 * FlagElementXml.
 */
using System.Xml;

internal class SheetContentXml
{
    /// <summary>
    /// Only start elements with one fixed name are handed on. All others are skipped until the
    /// reader is back at the starting depth.
    /// </summary>
    public static void ReadSheetContent(XmlReader reader, Worksheet sheet)
    {
        if (reader.IsEmptyElement)
        {
            return;
        }

        int depth = reader.Depth;
        while (reader.Read() && reader.Depth > depth)
        {
            if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59455))
            {
                FlagElementXml.ReadFlag(reader, sheet);
            }
        }
    }

    /// <summary>
    /// The element is written only when the options are read-only. Otherwise nothing is emitted.
    /// </summary>
    public static void WriteSheetContent(XmlWriter writer, ExportOptions options)
    {
        if (!options.IsReadOnly)
        {
            return;
        }

        writer.WriteStartElement(ResourceStrings.DecodeString("", 62300));
        FlagElementXml.WriteFlag(writer, options);
        writer.WriteEndElement();
    }
}

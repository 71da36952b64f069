/*
 * Reads and writes a list of records as XML, handing each single record to RecordSerializer.
 * Reading collects matching child elements of the current element. Writing wraps all records in
 * one enclosing element.
 */
using System.Xml;

internal class RecordListSerializer
{
    public static EntryList ReadRecordList(XmlReader reader)
    {
        EntryList list = new EntryList();

        if (!reader.IsEmptyElement)
        {
            int depth = reader.Depth;
            // The depth test stops at the list's own end tag, so sibling elements after the list
            // are left unread.
            while (reader.Read() && reader.Depth > depth)
            {
                if (reader.IsStartElement())
                {
                    if (reader.LocalName == ResourceStrings.DecodeString("", 58599))
                    {
                        list.Add(RecordSerializer.ReadRecord(reader));
                    }
                }
            }
        }

        return list;
    }

    public static void WriteRecordList(XmlWriter writer, EntryList list)
    {
        if (list != null)
        {
            // A null or empty list writes nothing, not even the enclosing element.
            if (list.Count != 0)
            {
                writer.WriteStartElement(ResourceStrings.DecodeString("", 62044));

                for (int i = 0; i < list.Count; i++)
                {
                    RecordSerializer.WriteRecord(writer, list[i]);
                }

                writer.WriteEndElement();
            }
        }
    }

    public RecordListSerializer()
    {
    }
}

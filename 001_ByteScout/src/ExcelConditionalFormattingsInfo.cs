#region using directives

using System;
using System.Xml;

#endregion

// Reads and writes text entries of a descriptor
internal class EntrySerializer
{
	#region ReadEntry - read one text entry from Xml

	/// <param name="reader">XmlReader with the entry</param>
	/// <param name="descriptor">descriptor that receives the entry</param>
	public static void ReadEntry(XmlReader reader, Descriptor descriptor)
	{
	    bool first = false;
	    bool second = false;
	    bool third = false;

	    string attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 63382));
	    if (attrStr != null && attrStr.Length > 0)
	        first = ColorUtility.ParseYesNo(attrStr);

	    attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 62672));
	    if (attrStr != null && attrStr.Length > 0)
	        second = ColorUtility.ParseYesNo(attrStr);

	    attrStr = reader.GetAttribute(ResourceStrings.DecodeString("", 63046));
	    if (attrStr != null && attrStr.Length > 0)
	        third = ColorUtility.ParseYesNo(attrStr);

	    // test for absent required text attribute
	    string text = reader.GetAttribute(ResourceStrings.DecodeString("", 57394));
	    if (text == null || text.Length == 0)
	        throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(StringTable.Text17, ResourceStrings.DecodeString("", 57394)));

	    descriptor.Entries.Add(new TextRecord(text, first, second, third));
	}
	#endregion

	#region WriteEntry - write one text entry to Xml

    /// <param name="writer">XmlWriter for the entry</param>
    /// <param name="entry">entry to write</param>
    public static void WriteEntry(XmlWriter writer, TextRecord entry)
    {
	    writer.WriteStartElement(ResourceStrings.DecodeString("", 60076));
	    writer.WriteAttributeString(ResourceStrings.DecodeString("", 60483), entry.Text);

	    if (entry.IsSymbol)
	        writer.WriteAttributeString(ResourceStrings.DecodeString("", 60683), ResourceStrings.DecodeString("", 61181));

	    if (entry.IsWide)
	        writer.WriteAttributeString(ResourceStrings.DecodeString("", 57710), ResourceStrings.DecodeString("", 61181));

	    if (entry.IsBold)
	        writer.WriteAttributeString(ResourceStrings.DecodeString("", 63615), ResourceStrings.DecodeString("", 61181));

	    writer.WriteEndElement();
    }
    #endregion
};

// Reads and writes embedded object references
internal class OleObjectSerializer
{
	public const string RelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/oleObject";

	#region ReadOleObjects - read an object reference and its entries

	/// <param name="reader">XmlReader with the object reference</param>
	/// <param name="relationships">relationships of the part</param>
	/// <param name="workbook">workbook that receives the descriptor</param>
	public static void ReadOleObjects(XmlReader reader, RelationshipsPart relationships, Workbook workbook)
	{
	    string relationId = reader.GetAttribute(ResourceStrings.DecodeString("", 59632));
	    string target = relationships[relationId].Target.Replace(ResourceStrings.DecodeString("", 60527), ResourceStrings.DecodeString("", 60950));

	    // test for absent required attribute
	    string prefix = reader.GetAttribute(ResourceStrings.DecodeString("", 61533));
	    if (prefix == null || prefix.Length == 0)
	        throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(StringTable.Text17, ResourceStrings.DecodeString("", 61533)));

	    // kept as written, not as an encoded path, so the separator the writer splits on stays
	    Descriptor descriptor = new Descriptor(string.Concat(prefix, "\u0003", target).ToCharArray(), workbook, null);

	    if (reader.GetAttribute(ResourceStrings.DecodeString("", 59000)) != null && !reader.IsEmptyElement)
	    {
	        int parentDepth = reader.Depth;

	        // read the entries
	        while (reader.Read())
	        {
	            // stop at the closing tag
	            if (reader.Depth <= parentDepth) break;

	            if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 60149))
	                EntrySerializer.ReadEntry(reader, descriptor);
	        }
	    }

	    workbook.FunctionNames.Add(descriptor);
	}
	#endregion

	#region WriteOleObject - write an object reference and its entries

	/// <param name="writer">XmlWriter for the object reference</param>
	/// <param name="descriptor">descriptor to write</param>
	/// <param name="relationships">relationships of the part</param>
	public static void WriteOleObject(XmlWriter writer, Descriptor descriptor, RelationshipsPart relationships)
	{
	    string raw = descriptor.RawText;
	    int separator = raw.IndexOf('\u0003');
	    string target = "";
	    string prefix = "";

	    // raw text holds prefix and target, separated
	    if (separator > -1)
	    {
	        prefix = raw.Substring(0, separator);
	        target = raw.Substring(separator + 1);
	    }
	    else
	        target = raw;

	    writer.WriteStartElement(ResourceStrings.DecodeString("", 61209));
	    writer.WriteAttributeString(ResourceStrings.DecodeString("", 59739), ResourceStrings.DecodeString("", 61888), null, ResourceStrings.DecodeString("", 59320));

	    string relationId = relationships.Add(ResourceStrings.DecodeString("", 63093), target.Replace(ResourceStrings.DecodeString("", 60990), ResourceStrings.DecodeString("", 60967)), ResourceStrings.DecodeString("", 62112));
	    writer.WriteAttributeString(ResourceStrings.DecodeString("", 61037), relationId);
	    writer.WriteAttributeString(ResourceStrings.DecodeString("", 63119), prefix);

	    // write all entries
	    writer.WriteStartElement(ResourceStrings.DecodeString("", 62841));
	    for (int i = 0; i < descriptor.Entries.Count; i++)
	        EntrySerializer.WriteEntry(writer, descriptor.GetEntry((ushort)i));
	    writer.WriteEndElement();

	    writer.WriteEndElement();
	}
	#endregion
};

// Writes the outer element of a chart element
class ContainerSerializer
{
	/// <param name="writer">XmlWriter for the element</param>
	/// <param name="element">chart element to write</param>
    public static void WriteContainer(XmlWriter writer, ChartElement element)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 60631));
        BodySerializer.WriteBody(writer, element);
        writer.WriteEndElement();
    }
};

// Writes the body of a chart element
class BodySerializer
{
	/// <param name="writer">XmlWriter for the element</param>
	/// <param name="element">chart element to write</param>
    public static void WriteBody(XmlWriter writer, ChartElement element)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 59518));
        writer.WriteElementString(ResourceStrings.DecodeString("", 62699), "");
        writer.WriteElementString(ResourceStrings.DecodeString("", 63015), "");
        DetailSerializer.WriteDetails(writer, element);
        writer.WriteEndElement();
    }
};

// Writes the details of a chart element
class DetailSerializer
{
	/// <param name="writer">XmlWriter for the element</param>
	/// <param name="element">chart element to write</param>
    public static void WriteDetails(XmlWriter writer, ChartElement element)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 58477));

        writer.WriteStartElement(ResourceStrings.DecodeString("", 60781));
        writer.WriteElementString(ResourceStrings.DecodeString("", 59671), "");
        writer.WriteEndElement();

        LeafSerializer.WriteLeaf(writer, element);

        writer.WriteStartElement(ResourceStrings.DecodeString("", 58522));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 63269), element.SheetName);
        writer.WriteEndElement();

        writer.WriteEndElement();
    }
};

// Writes the innermost part of a chart element
class LeafSerializer
{
	/// <param name="writer">XmlWriter for the element</param>
	/// <param name="element">chart element to write</param>
    public static void WriteLeaf(XmlWriter writer, ChartElement element)
    {
        writer.WriteStartElement(ResourceStrings.DecodeString("", 63538));

        writer.WriteStartElement(ResourceStrings.DecodeString("", 62287));
        writer.WriteAttributeString(ResourceStrings.DecodeString("", 59534), element.SheetName);
        writer.WriteEndElement();

        writer.WriteElementString(ResourceStrings.DecodeString("", 62343), element.Text);

        writer.WriteEndElement();
    }
};

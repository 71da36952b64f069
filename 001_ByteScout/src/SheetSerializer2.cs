/*
 * Reads and writes a sheet element whose children each become a Descriptor of named entries in the
 * workbook's FunctionNames. Reading needs two attributes and joins them with a fixed separator
 * into each Descriptor's text. Writing splits RawText at the first U+0003 character into two
 * attributes and writes each entry through FieldSerializer.
 */
using System;
using System.Xml;

internal class SheetSerializer2
{
	public static void ReadSheet(System.Xml.XmlReader reader, Workbook workbook)
	{
		string targetString = reader.GetAttribute(ResourceStrings.DecodeString("", 61618));

		if (targetString == null || targetString.Length == 0)
		{
			// Both attributes are required, and if either is missing or empty the method throws
			// before any child is read.
			throw new Bytescout.Spreadsheet.OpenXMLParserException(
				string.Format(
				StringTable.Text17,
				ResourceStrings.DecodeString("", 61618)));
		}
		string relattionshipIdString = reader.GetAttribute(ResourceStrings.DecodeString("", 59660));
		if (relattionshipIdString == null || relattionshipIdString.Length == 0)
		{
			throw new Bytescout.Spreadsheet.OpenXMLParserException(
				string.Format(
				StringTable.Text17,
				ResourceStrings.DecodeString("", 59660)));
		}

		if (!reader.IsEmptyElement)
		{
			int externalLinkDepth = reader.Depth;

			while (reader.Read() && reader.Depth > externalLinkDepth)
			{
				// Empty child elements are skipped, so they add no Descriptor.
				if (reader.IsStartElement()
					&& reader.LocalName == ResourceStrings.DecodeString("", 63642)
					&& !reader.IsEmptyElement)
				{
					int sheetDepth = reader.Depth;
					// Each child gets its own Descriptor, and all of them share the same joined
					// text.
					Descriptor descriptor = new Descriptor(targetString + ResourceStrings.DecodeString("", 58281) + relattionshipIdString);
					while (reader.Read() && reader.Depth > sheetDepth)
					{
						if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 62316))
						{
							FieldSerializer.ReadField(reader, descriptor);
						}
					}
					workbook.FunctionNames.Add(descriptor);
				}
			}
		}
	}

	public static void WriteSheet(XmlWriter writer, Descriptor descriptor)
	{
		string text = descriptor.RawText;
		int separatorIndex = text.IndexOf('\u0003');
		string firstPart = "";
		string secondPart = "";

		// Without a separator the first attribute is empty and the whole text goes into the
		// second. For example, 'ab' plus U+0003 plus 'cd' splits into 'ab' and 'cd'.
		if (separatorIndex > -1)
		{
			firstPart = text.Substring(0, separatorIndex);
			secondPart = text.Substring(separatorIndex + 1);
		}
		else
		{
			secondPart = text;
		}

		writer.WriteStartElement(ResourceStrings.DecodeString("", 58952));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 59620), ResourceStrings.DecodeString("", 60025), null, ResourceStrings.DecodeString("", 61996));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 60519), firstPart);
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 57999), secondPart);

		writer.WriteStartElement(ResourceStrings.DecodeString("", 60776));
		for (int i = 0; i < descriptor.Entries.Count; i++)
		{
			FieldSerializer.WriteField(writer, descriptor.GetEntry((ushort)i));
		}
		writer.WriteEndElement();

		writer.WriteEndElement();
	}
}

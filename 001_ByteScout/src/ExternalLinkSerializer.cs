/*
 * Converts an external link between its XML part and a Descriptor registered in the workbook's
 * FunctionNames. Reading gathers sheet labels, defined names and sheet data from the element's
 * children. It then builds the Descriptor from the relationship target and the labels, copies the
 * sheet data into it, registers it, and only then resolves each defined name against it. Writing
 * goes the other way: it takes labels from the Descriptor's entry strings, registers a new
 * relationship for its RawText, and writes labels, names and sheet data in that order.
 */
using System;
using System.Xml;

internal class ExternalLinkSerializer
{
	/// <summary>
	/// Open XML relationship type for the path of an external link.
	/// </summary>
	public const string path = @"http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLinkPath";

	public static void ReadExternalLink(System.Xml.XmlReader reader, RelationshipsPart relationships, Workbook workbook)
	{
		string relationshipId = reader.GetAttribute(ResourceStrings.DecodeString("", 61853));
		// The target found under the relationship id has one fixed substring replaced by another
		// before it becomes the Descriptor's text.
		string targetString = relationships[relationshipId].Target.Replace(ResourceStrings.DecodeString("", 59743), ResourceStrings.DecodeString("", 61263));

		StringList labels = new StringList();
		DefinedNameList definedNames = null;
		SheetDataCollection worksheetSets = new SheetDataCollection();

		// An empty element returns here, so no Descriptor is added to the workbook for it.
		if (reader.IsEmptyElement)
		{
			return;
		}

		int externalLinkDepth = reader.Depth;
		while (reader.Read() && reader.Depth > externalLinkDepth)
		{
			if (reader.IsStartElement())
			{
				if (reader.LocalName == ResourceStrings.DecodeString("", 62013))
				{
					if (!reader.IsEmptyElement)
					{
						int sheetNamesDepth = reader.Depth;
						while (reader.Read() && reader.Depth > sheetNamesDepth)
						{
							if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 63166))
							{
								labels.Add(reader.GetAttribute(ResourceStrings.DecodeString("", 61138)));
							}
						}
					}
				}
				else if (reader.LocalName == ResourceStrings.DecodeString("", 63698))
				{
					definedNames = new DefinedNameList(reader);
				}
				else if (reader.LocalName == ResourceStrings.DecodeString("", 62732) && !reader.IsEmptyElement)
				{
					int sheetDataSetDepth = reader.Depth;
					while (reader.Read() && reader.Depth > sheetDataSetDepth)
					{
						if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 61571))
						{
							worksheetSets.Add(new SheetData(reader));
						}
					}
				}
			}
		}

		Descriptor link = new Descriptor(targetString, labels);

		for (int i = 0; i < worksheetSets.Count; i++)
		{
			worksheetSets[i].CopyToPart(link);
		}

		// The link is registered before its names are resolved, so Resolve and AddEntry work on a
		// Descriptor the workbook already holds.
		workbook.FunctionNames.Add(link);
		if (definedNames != null)
		{
			for (int i = 0; i < definedNames.Count; i++)
			{
				definedNames.GetDefinedName(i).Resolve(workbook, link);
			}
		}
	}

	public static void WriteExternalLink(XmlWriter writer, Descriptor link, RelationshipsPart relationships)
	{
		StringList labels = new StringList();
		for (int i = 0; i < link.EntryCount; i++)
		{
			labels.Add(link.GetStringAt(i));
		}

		DefinedNameList definedNames = new DefinedNameList(link.Entries, labels);
		SheetDataCollection worksheetSets = new SheetDataCollection();
		for (int i = 0; i < link.Bindings.Count; i++)
		{
			worksheetSets.Add(new SheetData(link.Bindings.ValueAt(i)));
		}

		writer.WriteStartElement(ResourceStrings.DecodeString("", 60253));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 59170), ResourceStrings.DecodeString("", 62966), null, ResourceStrings.DecodeString("", 60959));

		// relationships.Add returns the id of the new relationship, which the root element then
		// references.
		string targetIdString = relationships.Add(ResourceStrings.DecodeString("", 63258), link.RawText, ResourceStrings.DecodeString("", 60550));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 60279), targetIdString);

		writer.WriteStartElement(ResourceStrings.DecodeString("", 62510));
		for (int i = 0; i < labels.Count; i++)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 62982));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 58453), labels[i]);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();

		definedNames.WriteDefinedNames(writer);

		writer.WriteStartElement(ResourceStrings.DecodeString("", 59962));
		for (int i = 0; i < worksheetSets.Count; i++)
		{
			worksheetSets[i].WriteXml(writer);
		}
		writer.WriteEndElement();

		writer.WriteEndElement();
	}
}

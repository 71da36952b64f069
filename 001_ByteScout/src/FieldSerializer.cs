/*
 * Moves one named entry of a Descriptor between an XML element and a TextRecord. Reading collects
 * three yes/no flags, a required name and an optional item list, encodes the items as array bytes,
 * and appends the record to the Descriptor's entries. Writing emits the name, one attribute for
 * each flag that is set, and the record's array data as an item list.
 */
using System;
using System.Xml;

/// <summary>
/// Reads and writes a single named entry with its array data.
/// </summary>
internal class FieldSerializer
{

	public static void ReadField(XmlReader reader, Descriptor descriptor)
	{
		// Flags whose attributes are missing or empty stay false.
		bool hiddenBool = false;
		bool customMenuBool = false;
		bool functionBool = false;
		ItemList items = null;

		string hiddenString = reader.GetAttribute(ResourceStrings.DecodeString("", 59365));
		if (hiddenString != null && hiddenString.Length > 0)
		{
			hiddenBool = ColorUtility.ParseYesNo(hiddenString);
		}

		string customMenuString = reader.GetAttribute(ResourceStrings.DecodeString("", 58601));
		if (customMenuString != null && customMenuString.Length > 0)
		{
			customMenuBool = ColorUtility.ParseYesNo(customMenuString);
		}

		string functionString = reader.GetAttribute(ResourceStrings.DecodeString("", 58776));
		if (functionString != null && functionString.Length > 0)
		{
			functionBool = ColorUtility.ParseYesNo(functionString);
		}

		string nameString;
		string nameAttribute = reader.GetAttribute(ResourceStrings.DecodeString("", 59255));
		if (nameAttribute != null && nameAttribute.Length > 0)
		{
			nameString = nameAttribute;
		}
		else
		{
			// A missing or empty name stops parsing with an OpenXMLParserException.
			throw new Bytescout.Spreadsheet.OpenXMLParserException(
				String.Format(StringTable.Text17, ResourceStrings.DecodeString("", 59255)));
		}

		if (!reader.IsEmptyElement)
		{
			int definedNameDepth = reader.Depth;
			while (reader.Read() && reader.Depth > definedNameDepth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 59499))
				{
					// If several item-list children appear, the last one read wins. With none,
					// items stays null and is passed to EncodeCells as it is.
					items = new ItemList(reader);
				}
			}
		}

		byte[] data = ArrayValueRecord.EncodeCells(items);
		TextRecord record = new TextRecord(nameString, hiddenBool, customMenuBool, functionBool, data);
		descriptor.Entries.Add(record);
	}

	public static void WriteField(XmlWriter writer, TextRecord record)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 60056));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 62756), record.Text);

		// Each flag attribute is written only when it is true, always with the same value string,
		// so false flags are simply absent.
		if (record.IsItalic)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 60798), ResourceStrings.DecodeString("", 61654));
		}

		if (record.IsWide)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 59993), ResourceStrings.DecodeString("", 61654));
		}

		if (record.IsBold)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63505), ResourceStrings.DecodeString("", 61654));
		}

		ItemList.WriteItems(writer, new ArrayValueRecord(record.RawData, 0));
		writer.WriteEndElement();
	}
}

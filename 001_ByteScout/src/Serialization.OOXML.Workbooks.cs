/*
 * Reads three workbook fields, a password hash and two lock flags, from the current element's
 * attributes, and writes them back as a child element. Reading first resets all three fields, so
 * any attribute missing from the element leaves its default. Writing is skipped entirely when the
 * hash is zero.
 */
using System.Globalization;
using System.Xml;

internal class ElementAttributeXml
{

	public static void ReadAttributes(XmlReader reader, Workbook workbook)
	{
		// The reset keeps values from any earlier read from surviving when an attribute is absent.
		workbook.PasswordHash = 0;
		workbook.LockStructure = false;
		workbook.LockWindows = false;
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			if (name == ResourceStrings.DecodeString("", 62255))
			{
				// The value is parsed as hexadecimal, so "CC3D" gives 0xCC3D; a value above FFFF
				// throws, and nothing here catches it.
				workbook.PasswordHash = ushort.Parse(reader.Value, NumberStyles.HexNumber);
			}
			else if (name == ResourceStrings.DecodeString("", 61430))
			{
				workbook.LockStructure = ColorUtility.ParseYesNo(reader.Value);
			}
			else if (name == ResourceStrings.DecodeString("", 59686))
			{
				workbook.LockWindows = ColorUtility.ParseYesNo(reader.Value);
			}
		}
		// This returns the reader from the last attribute to the element for the caller.
		reader.MoveToElement();
	}
	public static void WriteAttributes(XmlWriter writer, Workbook workbook)
	{
		// A zero hash suppresses the whole element, lock flags included.
		if (workbook.PasswordHash == 0)
		{
			return;
		}
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58838));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 61065), workbook.PasswordHash.ToString(ResourceStrings.DecodeString("", 62726)));
		if (workbook.LockStructure)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63533), ResourceStrings.DecodeString("", 59040));
		}
		if (workbook.LockWindows)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 61879), ResourceStrings.DecodeString("", 59040));
		}
		writer.WriteEndElement();
	}
}

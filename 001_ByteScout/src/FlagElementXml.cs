/*
 * Maps one attribute between an XML element and the IsReadOnly print option; the writer emits the
 * element only when that option is true.
 */
using System.Xml;

internal class FlagElementXml
{
	public static void ReadFlag(XmlReader tr, Worksheet sheet)
	{
		while (tr.MoveToNextAttribute())
		{
			if (tr.Name == ResourceStrings.DecodeString("\"", 60021))
			{
				sheet.PrintOptions.IsReadOnly = ColorUtility.ParseYesNo(tr.Value);
			}
		}
		// Moves the reader from the last attribute back to the element, so the caller's loop
		// resumes there.
		tr.MoveToElement();
	}

	public static void WriteFlag(XmlWriter tw, ExportOptions st)
	{
		if (st.IsReadOnly)
		{
			tw.WriteStartElement(ResourceStrings.DecodeString("\r", 58999));
			if (st.IsReadOnly)
			{
				tw.WriteAttributeString(ResourceStrings.DecodeString("#", 59502), ResourceStrings.DecodeString("\n", 63025));
			}
			tw.WriteEndElement();
		}
	}

	public FlagElementXml()
	{
	}
}

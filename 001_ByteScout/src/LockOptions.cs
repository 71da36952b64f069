/*
 * Carries an anchor's two sheet-linked flags, locking and printing, and reads or writes them as
 * attributes of a single element.
 */
using System.Xml;

internal struct LockOptions
{
	public bool LocksWithSheet;

	public bool PrintsWithSheet;

	public LockOptions(ChartImage image)
	{
		LocksWithSheet = image.IsLocked;
		PrintsWithSheet = image.PrintObject;
	}

	public LockOptions(ChartModel chart)
	{
		// Charts always lock and print with the sheet.
		LocksWithSheet = true;
		PrintsWithSheet = true;
	}

	public LockOptions(XmlReader reader)
	{
		// An absent attribute means true. This matches WriteLocks, which writes an attribute only
		// when its flag is false.
		string attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 60988));
		if (attribute != null)
		{
			LocksWithSheet = ColorUtility.ParseYesNo(attribute);
		}
		else
		{
			LocksWithSheet = true;
		}
		attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 59684));
		if (attribute != null)
		{
			PrintsWithSheet = ColorUtility.ParseYesNo(attribute);
		}
		else
		{
			PrintsWithSheet = true;
		}
	}

	public void WriteLocks(XmlWriter writer)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 58855));
		if (!LocksWithSheet)
		{
			// Both flags are written with the same value string.
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 57773), ResourceStrings.DecodeString("", 60670));
		}
		if (!PrintsWithSheet)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 59612), ResourceStrings.DecodeString("", 60670));
		}
		writer.WriteEndElement();
	}
}

/*
 * Copies the attributes of one element into a ClipTrack and writes a track back as that element.
 * Reading sets Mode to Option3 first and keeps it for any unrecognized value. One attribute sets
 * the Proportional and Selected pair, and a cell address fills StartIndex and EndIndex. The writer
 * omits attributes holding default-like values: zero ticks, a particular address constant, modes
 * without a case, and a non-proportional selection.
 */
using System.Xml;
using System.Globalization;

internal class StyleOptionsXml
{
	public static void ReadStyleOptions(XmlReader tr, ClipTrack track)
	{
		// Set before the loop, so an element without the mode attribute yields Option3.
		track.Mode = Direction22.Option3;
		while (tr.MoveToNextAttribute())
		{
			string name = tr.Name;
			if (name == ResourceStrings.DecodeString("!", 57791))
			{
				string value = tr.Value;
				if (value == ResourceStrings.DecodeString("#", 61800))
				{
					track.Mode = Direction22.Option0;
				}
				else if (value == ResourceStrings.DecodeString("%", 58733))
				{
					track.Mode = Direction22.Option2;
				}
				else if (value == ResourceStrings.DecodeString("\"", 62340))
				{
					track.Mode = Direction22.Option3;
				}
				else
				{
					track.Mode = Direction22.Option3;
				}
			}
			else if (name == ResourceStrings.DecodeString("$", 62573))
			{
				string value = tr.Value;
				if (value == ResourceStrings.DecodeString("%", 62350))
				{
					// Each recognized value sets both flags together. Any other value leaves
					// Proportional and Selected as they were, without resetting them.
					track.Proportional = true;
					track.Selected = true;
				}
				else if (value == ResourceStrings.DecodeString("&", 58663))
				{
					track.Proportional = true;
					track.Selected = false;
				}
			}
			else if (name == ResourceStrings.DecodeString("#", 57596))
			{
				// The column goes to StartIndex and the row to EndIndex.
				CellAddress address = CellAddress.ParseA1(tr.Value);
				track.StartIndex = address.Column;
				track.EndIndex = address.Row;
			}
			else if (name == ResourceStrings.DecodeString("\"", 59471))
			{
				track.StartTicks = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
			else if (name == ResourceStrings.DecodeString("#", 58820))
			{
				track.EndTicks = double.Parse(tr.Value, System.Globalization.CultureInfo.InvariantCulture);
			}
		}
		tr.MoveToElement();
	}

	public static void WriteStyleOptions(XmlWriter tw, ClipTrack track)
	{
		// One is added to EndIndex before formatting, so StartIndex 2 and EndIndex 4 are formatted
		// as FormatCellAddress(2, 5).
		string address = ColorUtility.FormatCellAddress(track.StartIndex, track.EndIndex + 1);
		// Option0 means no selection attribute is written. Proportional tracks pick Option1 or
		// Option2 according to Selected.
		Mode4 selection = Mode4.Option0;
		if (track.Proportional)
		{
			if (track.Selected)
			{
				selection = Mode4.Option1;
			}
			else
			{
				selection = Mode4.Option2;
			}
		}
		tw.WriteStartElement(ResourceStrings.DecodeString("+", 60551));
		// Zero tick values are left out, and reading an element without them never assigns
		// StartTicks or EndTicks.
		if (track.StartTicks != 0.0)
		{
			tw.WriteAttributeString(ResourceStrings.DecodeString("%", 60713), track.StartTicks.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		if (track.EndTicks != 0.0)
		{
			tw.WriteAttributeString(ResourceStrings.DecodeString("'", 62931), track.EndTicks.ToString(System.Globalization.CultureInfo.InvariantCulture));
		}
		if (address != ResourceStrings.DecodeString(")", 60799))
		{
			tw.WriteAttributeString(ResourceStrings.DecodeString("&", 62882), address);
		}
		// Option3 has no case, so it writes no mode attribute, and reading treats a missing
		// attribute as Option3.
		switch (track.Mode)
		{
		case Direction22.Option1:
			tw.WriteAttributeString(ResourceStrings.DecodeString("*", 60989), ResourceStrings.DecodeString("\t", 63029));
			break;
		case Direction22.Option2:
			tw.WriteAttributeString(ResourceStrings.DecodeString("*", 60989), ResourceStrings.DecodeString("\n", 61024));
			break;
		case Direction22.Option0:
			tw.WriteAttributeString(ResourceStrings.DecodeString("*", 60989), ResourceStrings.DecodeString("\r", 59030));
			break;
		}
		if (selection == Mode4.Option1)
		{
			tw.WriteAttributeString(ResourceStrings.DecodeString(".", 61634), ResourceStrings.DecodeString("\n", 63240));
		}
		else if (selection == Mode4.Option2)
		{
			tw.WriteAttributeString(ResourceStrings.DecodeString(".", 61634), ResourceStrings.DecodeString("\n", 61037));
		}
		tw.WriteEndElement();
	}

	public StyleOptionsXml()
	{
	}
}

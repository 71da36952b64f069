/*
 * Builds a sheet-level object from XML. Two attributes give the visible flag and the label, then
 * named child elements are handed to ContainerPart, BlockConfig and PlaceholderReader, and the
 * results are exposed through read-write properties.
 */
using System.Xml;
internal class Sheet
{
	private ContainerPart title;
	private BlockConfig summary;
	private PlaceholderReader details;
	private bool visible;
	private string label;
	public Sheet(XmlReader reader, OpenXmlPackage package)
	{
		// GetAttribute leaves the reader on the element, so the IsEmptyElement and Depth checks
		// below still refer to it; absent attributes leave visible false and label null.
		string attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 58651));
		if (attribute != null)
		{
			visible = ColorUtility.ParseYesNo(attribute);
		}
		attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 63135));
		if (attribute != null)
		{
			label = attribute;
		}
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		// Each child kind is kept once, so a repeated element of the same name replaces the
		// earlier result, and unmatched children are skipped.
		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement())
			{
				switch (reader.LocalName)
				{
				case "fonts":
					title = new ContainerPart(reader);
					break;
				case "fills":
					summary = new BlockConfig(reader, package);
					break;
				case "borders":
					details = new PlaceholderReader(reader);
					break;
				}
			}
		}
	}

	public ContainerPart Title
	{
		get
		{
			return title;
		}
		set
		{
			title = value;
		}
	}

	public PlaceholderReader Details
	{
		get
		{
			return details;
		}
		set
		{
			details = value;
		}
	}

	public BlockConfig Summary
	{
		get
		{
			return summary;
		}
		set
		{
			summary = value;
		}
	}

	public bool Visible
	{
		get
		{
			return visible;
		}
		set
		{
			visible = value;
		}
	}

	public string Label
	{
		get
		{
			return label;
		}
		set
		{
			label = value;
		}
	}
}

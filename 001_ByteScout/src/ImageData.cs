/*
 * Scans one anchor's XML for a picture element and extracts the image it links to: its bytes,
 * resolved part name, relationship id and title. The constructor keeps the XML text, walks to the
 * picture element, and hands the reader to ReadBlip and ReadProperties for its children. ReadBlip
 * resolves a relationship id through the package's current drawing and reads the whole target part
 * into Data. If no such link is found, Data stays null.
 */
using System.IO;
using System.Xml;

internal class ImageData
{
	/// <summary>
	/// Kept verbatim and returned by RawXml.
	/// </summary>
	private string rawXml;

	private byte[] data;

	private string fileName;

	private string description;

	private string title;

	public string RawXml => rawXml;

	public byte[] Data => data;

	public string FileName => fileName;

	public string Description
	{
		get
		{
			return description;
		}
		set
		{
			description = value;
		}
	}

	public string Title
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

	public ImageData(OpenXmlPackage package, string xml)
	{
		rawXml = xml;
		XmlTextReader xmlTextReader = new XmlTextReader(new StringReader(rawXml));
		if (!xmlTextReader.IsEmptyElement)
		{
			while (xmlTextReader.Read())
			{
				if (!xmlTextReader.IsStartElement() || !(xmlTextReader.LocalName == ResourceStrings.DecodeString("", 58966)))
				{
					continue;
				}
				int depth = xmlTextReader.Depth;
				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
					{
						continue;
					}
					string localName = xmlTextReader.LocalName;
					if (localName == ResourceStrings.DecodeString("", 58227))
					{
						ReadBlip(package, xmlTextReader);
					}
					else if (localName == ResourceStrings.DecodeString("", 63169))
					{
						ReadProperties(xmlTextReader);
					}
				}
			}
		}
		xmlTextReader.Close();
	}

	/// <summary>
	/// Parses everything from the first digit to the end of the file name, without its extension.
	/// For example, "image12.png" gives 12, and a name with no digit gives -1. fileName must
	/// already be set by ReadBlip, and int.Parse throws if non-digits follow the first digit, as in
	/// "a1b".
	/// </summary>
	public int GetFileNumber()
	{
		string text = Path.GetFileNameWithoutExtension(fileName);
		int num = -1;
		for (int i = 0; i < text.Length; i++)
		{
			if (char.IsDigit(text[i]))
			{
				num = i;
				break;
			}
		}
		if (num == -1)
		{
			return -1;
		}
		return int.Parse(text.Substring(num));
	}

	private void ReadBlip(OpenXmlPackage package, XmlReader reader)
	{
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement() || !(reader.LocalName == ResourceStrings.DecodeString("", 62061)))
			{
				continue;
			}
			string attribute = reader.GetAttribute(ResourceStrings.DecodeString("", 62968));
			if (attribute == null)
			{
				continue;
			}
			// Relationship ids are looked up in the package's current drawing, so that drawing
			// must be the one this XML came from. The target path is resolved relative to the
			// drawing's part name.
			Relationship relationship = package.CurrentDrawing.Relationships[attribute];
			string text = ColorUtility.ResolveRelativePath(package.CurrentDrawing.PartName, relationship.Target);
			Stream stream = package.GetPartStream(text);
			// The buffer is sized from the stream length. description takes the relationship id
			// until a caller overwrites it.
			data = new byte[stream.Length];
			stream.Read(data, 0, (int)stream.Length);
			fileName = text;
			description = attribute;
		}
	}

	private void ReadProperties(XmlReader reader)
	{
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		while (reader.Read() && reader.Depth > depth)
		{
			if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 58082))
			{
				// The title is null when the attribute is absent, and a later matching element
				// overwrites an earlier one.
				title = reader.GetAttribute(ResourceStrings.DecodeString("", 63138));
			}
		}
	}
}

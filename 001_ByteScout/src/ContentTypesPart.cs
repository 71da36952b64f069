/*
 * Models the package's content-types part as two ordered string maps, each mapping to a content
 * type. Default entries are keyed by file extension and Override entries by part name. The maps
 * are filled either through the Add methods or by parsing the package's part stream in the
 * constructor. They are queried by part name or by content type, and WriteTo serializes them back,
 * emitting every Default before every Override.
 */
using System.IO;
using System.Xml;

internal class ContentTypesPart
{
	/// <summary>
	/// Keyed by extension without a dot. WriteTo reads defaults[i] as the i-th key and
	/// defaults[key] as that key's value.
	/// </summary>
	private OrderedStringMap defaults;

	/// <summary>
	/// Keyed by part name. AddOverride prefixes a slash, but ReadFrom stores names exactly as the
	/// file gives them.
	/// </summary>
	private OrderedStringMap overrides;

	public static string ContentTypesPartName { get; } = "[Content_Types].xml";

	public ContentTypesPart()
	{
		defaults = new OrderedStringMap();
		overrides = new OrderedStringMap();
	}

	public ContentTypesPart(OpenXmlPackage package)
	{
		defaults = new OrderedStringMap();
		overrides = new OrderedStringMap();
		Stream input = package.GetPartStream(ContentTypesPartName);
		ReadFrom(input);
	}

	/// <summary>
	/// The first content type added for a key wins, and later calls with the same key are ignored.
	/// </summary>
	public void AddDefault(string relationshipType, string relationshipId)
	{
		if (!defaults.HasKey(relationshipType))
		{
			defaults.Add(relationshipType, relationshipId);
		}
	}

	public void AddOverride(string id, string target)
	{
		string key = id;
		if (!id.StartsWith("/"))
		{
			key = "/" + id;
		}
		overrides.Add(key, target);
	}

	/// <summary>
	/// Reverse lookup: returns the first part name whose content type equals id, without its
	/// leading slash. For example, "/xl/workbook.xml" gives "xl/workbook.xml". Returns null when no
	/// entry has that value.
	/// </summary>
	public string GetOverride(string id)
	{
		if (overrides.HasValue(id))
		{
			string text = overrides.KeyOf(id);
			if (text != null)
			{
				if (text[0] != '/')
				{
					return text;
				}
				return text.Substring(1);
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// The content type of a part: its Override entry, else the Default entry of its extension,
	/// else an empty string.
	/// </summary>
	public string GetContentType(string partName)
	{
		string key = partName.StartsWith("/") ? partName : "/" + partName;
		if (overrides.HasKey(key))
			return overrides[key];
		// Path.GetExtension keeps the dot, so "media/image1.png" gives ".png" and then "png",
		// which matches a Default key. A name with no extension gives an empty key.
		string extension = Path.GetExtension(partName).TrimStart('.');
		if (defaults.HasKey(extension))
			return defaults[extension];
		return string.Empty;
	}

	/// <summary>
	/// Works like GetOverride but returns every matching part name, stripping the leading slashes
	/// in place in the returned list.
	/// </summary>
	public System.Collections.Generic.List<string> GetOverrideList(string id)
	{
		if (overrides.HasValue(id))
		{
			System.Collections.Generic.List<string> list = overrides.KeysOf(id);
			if (list != null)
			{
				int num = 0;
				while (num < list.Count)
				{
					if (list[num][0] == '/')
					{
						list[num] = list[num].Substring(1);
					}
					num++;
				}
				return list;
			}
			return null;
		}
		return null;
	}

	/// <summary>
	/// Requires an override whose value is the decoded string. Otherwise GetOverride returns null
	/// and Substring throws. If the separator is absent, LastIndexOf gives -1 and Substring throws
	/// ArgumentOutOfRangeException.
	/// </summary>
	public string GetFolderPath()
	{
		string text = GetOverride(ResourceStrings.DecodeString("", 61969));
		return text.Substring(0, text.LastIndexOf(ResourceStrings.DecodeString("", 62286)));
	}

	/// <summary>
	/// Joins the folder, a decoded prefix, the index and a decoded suffix. For example, index 3
	/// places "3" between prefix and suffix.
	/// </summary>
	public string GetNumberedPartName(int index)
	{
		return GetFolderPath() + ResourceStrings.DecodeString("", 57352) + index.ToString() + ResourceStrings.DecodeString("", 62329);
	}

	public void WriteTo(System.Xml.XmlWriter writer)
	{
		// Each entry is written as an element with the key attribute and then the value attribute.
		// Defaults and overrides share the same decoded name for the value attribute.
		writer.WriteStartDocument(standalone: true);
		writer.WriteStartElement(ResourceStrings.DecodeString("", 62348), ResourceStrings.DecodeString("", 63193));
		int i = 0;
		while (i < defaults.Count)
		{
			string text = defaults[i];
			writer.WriteStartElement(ResourceStrings.DecodeString("", 57696), ResourceStrings.DecodeString("", 63193));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 57409), text);
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 60700), defaults[text]);
			writer.WriteEndElement();
			i++;
		}
		for (int j = 0; j < overrides.Count; j++)
		{
			string text2 = overrides[j];
			writer.WriteStartElement(ResourceStrings.DecodeString("", 57843), ResourceStrings.DecodeString("", 63193));
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 63015), text2);
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 60700), overrides[text2]);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndDocument();
	}

	private void ReadFrom(Stream stream)
	{
		System.Xml.XmlTextReader xmlTextReader = new System.Xml.XmlTextReader(stream);
		// A null resolver keeps the reader from fetching external DTDs or entities while parsing.
		xmlTextReader.XmlResolver = null;
		try
		{
			while (xmlTextReader.Read())
			{
				if (xmlTextReader.IsStartElement())
				{
					if (xmlTextReader.LocalName == ResourceStrings.DecodeString("", 58413))
					{
						// Descendants of the matched element are read until Read fails or reaches
						// this depth or shallower.
						int depth = xmlTextReader.Depth;
						while (true)
						{
							if (xmlTextReader.Read() && xmlTextReader.Depth > depth)
							{
								if (xmlTextReader.IsStartElement())
								{
									if (xmlTextReader.LocalName == ResourceStrings.DecodeString("", 63114))
									{
										string attribute = xmlTextReader.GetAttribute(ResourceStrings.DecodeString("", 61481));
										string attribute2 = xmlTextReader.GetAttribute(ResourceStrings.DecodeString("", 60465));
										// One specific extension paired with either of two
										// specific content types is stored as an override under a
										// fixed decoded part name instead of as a default.
										if (attribute == ResourceStrings.DecodeString("", 61598))
										{
											if (attribute2 == ResourceStrings.DecodeString("", 60905) || attribute2 == ResourceStrings.DecodeString("", 58746))
											{
												overrides.Add(ResourceStrings.DecodeString("", 63067), attribute2);
												continue;
											}
										}
										// This writes to the map directly, so unlike AddDefault it
										// does not skip an extension that is already present.
										defaults.Add(attribute, attribute2);
										continue;
									}
									if (xmlTextReader.LocalName == ResourceStrings.DecodeString("", 59019))
									{
										string attribute3 = xmlTextReader.GetAttribute(ResourceStrings.DecodeString("", 62151));
										string attribute4 = xmlTextReader.GetAttribute(ResourceStrings.DecodeString("", 60465));
										overrides.Add(attribute3, attribute4);
									}
									continue;
								}
								continue;
							}
							break;
						}
						continue;
					}
					continue;
				}
				continue;
			}
		}
		finally
		{
			// Closing in finally also runs when parsing throws, for example on malformed XML.
			xmlTextReader.Close();
		}
	}
}

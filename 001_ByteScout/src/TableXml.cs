/*
 * Loads table records from an XML part of a package into the workbook's CellFormatRecords list,
 * and writes one such record back out as a new numbered part. ReadTables streams the part and
 * appends a record for each matching start element. It fills the record from that element's
 * attributes, then walks the element's descendants by depth to set the end, middle and default
 * ranges, the rules (through ReadRules) and the protection flags. WriteTable emits the same
 * structure in a fixed order, hands each rule to WriteRule, and registers the part's content type.
 * Both directions use the ColorUtility and CellRange3 helpers to convert between attribute text
 * and values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Bytescout.Spreadsheet;

internal class TableXml
{
	/// <summary>
	/// Standard Open XML relationship type URI that identifies table parts.
	/// </summary>
	public const string TableRelationshipType = "http://schemas.openxmlformats.org/officeDocument/2006/relationships/table";

	/// <summary>
	/// Records are appended after any that are already in the list, so reading several parts builds
	/// up one shared list, and each new record's Title holds the path of the part it came from.
	/// </summary>
	public static void ReadTables(OpenXmlPackage package, string partPath, Workbook workbook)
	{
		new RelationshipsPart(package, partPath);
		Stream stream = package.GetPartStream(partPath);
		// A part with no stream stops the load with an OpenXMLParserException whose message
		// includes the part path.
		if (stream == null)
		{
			throw new OpenXMLParserException(string.Format(ResourceStrings.Decode("", 58806), partPath));
		}
		XmlTextReader xmlTextReader = new XmlTextReader(stream);
		// With no resolver, the reader does not fetch external DTDs or entities named in the part.
		xmlTextReader.XmlResolver = null;
		try
		{
			while (xmlTextReader.Read())
			{
				// Only start elements with this one name open a new record; every other node at
				// this level is skipped.
				if (!xmlTextReader.IsStartElement() || xmlTextReader.LocalName != ResourceStrings.Decode("", 63412))
				{
					continue;
				}
				if (workbook.CellFormatRecords == null)
				{
					workbook.CellFormatRecords = new List<CellFormatRecord>();
				}
				// count is the index the new record is about to take, and every later assignment
				// goes through it; with two records already loaded, count is 2 and the new record
				// sits at index 2.
				int count = workbook.CellFormatRecords.Count;
				workbook.CellFormatRecords.Add(new CellFormatRecord());
				workbook.CellFormatRecords[count].Title = partPath;
				string indexText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 62894));
				// Absent or empty attributes leave the record's defaults in place; int.Parse
				// throws on non-numeric text, and the finally block still closes the reader.
				if (indexText != null && indexText.Length > 0)
				{
					workbook.CellFormatRecords[count].Index = int.Parse(indexText);
				}
				string formulaText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 63201));
				if (formulaText != null && formulaText.Length > 0)
				{
					workbook.CellFormatRecords[count].Formula = formulaText;
				}
				string messageText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 57636));
				if (messageText != null && messageText.Length > 0)
				{
					workbook.CellFormatRecords[count].Message = messageText;
				}
				string enabledText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 60103));
				if (enabledText != null && enabledText.Length > 0)
				{
					workbook.CellFormatRecords[count].IsEnabled = ColorUtility.ParseYesNo(enabledText);
				}
				string startText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 61263));
				if (startText != null && startText.Length > 0)
				{
					workbook.CellFormatRecords[count].StartFormat = CellRange3.ParseRange(startText);
				}
				// Reads only this record's descendants, stopping once the reader is back at the
				// record element's depth or shallower.
				int depth = xmlTextReader.Depth;
				while (xmlTextReader.Read() && xmlTextReader.Depth > depth)
				{
					if (!xmlTextReader.IsStartElement())
					{
						continue;
					}
					string localName = xmlTextReader.LocalName;
					if (localName == ResourceStrings.Decode("", 60789))
					{
						string endText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 61263));
						if (endText != null && endText.Length > 0)
						{
							workbook.CellFormatRecords[count].EndFormat = CellRange3.ParseRange(endText);
						}
					}
					else if (localName == ResourceStrings.Decode("", 63267))
					{
						string middleText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 61263));
						if (middleText != null && middleText.Length > 0)
						{
							workbook.CellFormatRecords[count].MiddleFormat = CellRange3.ParseRange(middleText);
						}
						// Within the middle element, each matching child sets DefaultFormat, so if
						// there are several, the last one wins.
						int depth2 = xmlTextReader.Depth;
						while (xmlTextReader.Read() && xmlTextReader.Depth > depth2)
						{
							if (xmlTextReader.IsStartElement() && xmlTextReader.LocalName == ResourceStrings.Decode("", 58196))
							{
								string defaultText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 61263));
								if (defaultText != null && defaultText.Length > 0)
								{
									workbook.CellFormatRecords[count].DefaultFormat = CellRange3.ParseRange(defaultText);
								}
							}
						}
					}
					else if (localName == ResourceStrings.Decode("", 61940))
					{
						string countText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 59281));
						if (countText != null && countText.Length > 0)
						{
							// The parsed count is discarded, but int.Parse still throws if the
							// text is not a number; the rules list is built from the child
							// elements that ReadRules actually finds.
							int.Parse(countText);
						}
						ReadRules(xmlTextReader, workbook.CellFormatRecords[count]);
					}
					else if (localName == ResourceStrings.Decode("", 61456))
					{
						// The first protection element creates the options object, and any later
						// one updates the same object attribute by attribute.
						if (workbook.CellFormatRecords[count].Protection == null)
						{
							workbook.CellFormatRecords[count].Protection = new ProtectionOptions();
						}
						string passwordText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 63201));
						if (passwordText != null && passwordText.Length > 0)
						{
							workbook.CellFormatRecords[count].Protection.Password = passwordText;
						}
						string lockedText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 60132));
						if (lockedText != null && lockedText.Length > 0)
						{
							workbook.CellFormatRecords[count].Protection.Locked = ColorUtility.ParseYesNo(lockedText);
						}
						string hiddenText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 59912));
						if (hiddenText != null && hiddenText.Length > 0)
						{
							workbook.CellFormatRecords[count].Protection.Hidden = ColorUtility.ParseYesNo(hiddenText);
						}
						string selectableText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 60195));
						if (selectableText != null && selectableText.Length > 0)
						{
							workbook.CellFormatRecords[count].Protection.Selectable = ColorUtility.ParseYesNo(selectableText);
						}
						string printableText = xmlTextReader.GetAttribute(ResourceStrings.Decode("", 63334));
						if (printableText != null && printableText.Length > 0)
						{
							workbook.CellFormatRecords[count].Protection.Printable = ColorUtility.ParseYesNo(printableText);
						}
					}
				}
			}
		}
		finally
		{
			// Runs on both success and exception, so the reader is closed even when parsing fails
			// partway.
			xmlTextReader.Close();
		}
	}

	/// <summary>
	/// Expects the reader to be on the rules container element, and adds to an existing Rules list
	/// instead of replacing it; an empty container has no children to read, so the method returns
	/// at once.
	/// </summary>
	private static void ReadRules(XmlReader reader, CellFormatRecord table)
	{
		if (reader.IsEmptyElement)
		{
			return;
		}
		int depth = reader.Depth;
		if (table.Rules == null)
		{
			table.Rules = new List<RuleEntry>();
		}
		while (reader.Read() && reader.Depth > depth)
		{
			if (!reader.IsStartElement() || reader.LocalName != ResourceStrings.Decode("", 59511))
			{
				continue;
			}
			// The subtree reader covers only the current rule element, and its first Read places
			// it on that element so the attributes can be read; reading through it also advances
			// the outer reader.
			XmlReader xmlReader = reader.ReadSubtree();
			xmlReader.Read();
			int count = table.Rules.Count;
			table.Rules.Add(new RuleEntry());
			string levelText = xmlReader.GetAttribute(ResourceStrings.Decode("", 62455));
			if (levelText != null && levelText.Length > 0)
			{
				table.Rules[count].Level = int.Parse(levelText);
			}
			string text = xmlReader.GetAttribute(ResourceStrings.Decode("", 58727));
			if (text != null && text.Length > 0)
			{
				table.Rules[count].Text = text;
			}
			string positionText = xmlReader.GetAttribute(ResourceStrings.Decode("", 57653));
			if (positionText != null && positionText.Length > 0)
			{
				table.Rules[count].Position = int.Parse(positionText);
			}
			string labelText = xmlReader.GetAttribute(ResourceStrings.Decode("", 63115));
			if (labelText != null && labelText.Length > 0)
			{
				table.Rules[count].Label = labelText;
			}
			int depth2 = xmlReader.Depth;
			while (xmlReader.Read())
			{
				// Reaching the rule's own depth again means its end element has been hit, so the
				// scan for description children stops there.
				if (xmlReader.Depth <= depth2)
				{
					break;
				}
				if (xmlReader.IsStartElement() && xmlReader.LocalName == ResourceStrings.Decode("", 57813))
				{
					// ReadString takes the element's text content; if a rule has several
					// description children, the last one's text is kept.
					table.Rules[count].Description = xmlReader.ReadString();
				}
			}
		}
	}

	/// <summary>
	/// Builds the part name from a format string and tableNumber, so each table number gives its
	/// own part; table.Rules must not be null, because its Count is read unconditionally.
	/// </summary>
	public static string WriteTable(ContentTypesPart contentTypes, PackageXmlWriter writer, int tableNumber, CellFormatRecord table)
	{
		string partName = string.Format(ResourceStrings.Decode("", 59835), tableNumber);
		writer.BeginEntry(partName);
		// Starts the XML document with a standalone declaration before the root element.
		writer.WriteStartDocument(true);
		writer.WriteStartElement(ResourceStrings.Decode("", 62180));
		writer.WriteAttributeString(ResourceStrings.Decode("", 57814), ResourceStrings.Decode("", 58932));
		writer.WriteAttributeString(ResourceStrings.Decode("", 58018), table.Index.ToString());
		writer.WriteAttributeString(ResourceStrings.Decode("", 58861), table.Formula);
		writer.WriteAttributeString(ResourceStrings.Decode("", 63688), table.Message);
		writer.WriteAttributeString(ResourceStrings.Decode("", 62674), ColorUtility.FormatCellRange(table.StartFormat));
		writer.WriteAttributeString(ResourceStrings.Decode("", 62323), ColorUtility.FormatXmlBool(table.IsEnabled));
		writer.WriteStartElement(ResourceStrings.Decode("", 60047));
		writer.WriteAttributeString(ResourceStrings.Decode("", 62674), ColorUtility.FormatCellRange(table.EndFormat));
		writer.WriteEndElement();
		writer.WriteStartElement(ResourceStrings.Decode("", 61382));
		writer.WriteAttributeString(ResourceStrings.Decode("", 62674), ColorUtility.FormatCellRange(table.MiddleFormat));
		writer.WriteStartElement(ResourceStrings.Decode("", 60922));
		writer.WriteAttributeString(ResourceStrings.Decode("", 62674), ColorUtility.FormatCellRange(table.DefaultFormat));
		writer.WriteEndElement();
		writer.WriteEndElement();
		writer.WriteStartElement(ResourceStrings.Decode("", 60267));
		// The count attribute matches the number of rule elements the loop writes right after it.
		writer.WriteAttributeString(ResourceStrings.Decode("", 58393), table.Rules.Count.ToString());
		for (int i = 0; i < table.Rules.Count; i++)
		{
			WriteRule(writer, table.Rules[i]);
		}
		writer.WriteEndElement();
		// When Protection is null, no protection element is written, so reading the part back also
		// leaves Protection null.
		if (table.Protection != null)
		{
			writer.WriteStartElement(ResourceStrings.Decode("", 59726));
			writer.WriteAttributeString(ResourceStrings.Decode("", 58861), table.Protection.Password);
			writer.WriteAttributeString(ResourceStrings.Decode("", 58619), ColorUtility.FormatXmlBool(table.Protection.Locked));
			writer.WriteAttributeString(ResourceStrings.Decode("", 60906), ColorUtility.FormatXmlBool(table.Protection.Hidden));
			writer.WriteAttributeString(ResourceStrings.Decode("", 60728), ColorUtility.FormatXmlBool(table.Protection.Selectable));
			writer.WriteAttributeString(ResourceStrings.Decode("", 60172), ColorUtility.FormatXmlBool(table.Protection.Printable));
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
		writer.WriteEndDocument();
		// The content type override lists the new part in the package, and the returned part name
		// lets the caller refer to it.
		contentTypes.AddOverride(partName, ResourceStrings.Decode("", 57788));
		return partName;
	}

	/// <summary>
	/// Writes only the level and text attributes; the description child appears only when it has
	/// text, and ReadRules leaves Description unset when that child is absent.
	/// </summary>
	private static void WriteRule(PackageXmlWriter writer, RuleEntry rule)
	{
		writer.WriteStartElement(ResourceStrings.Decode("", 62303));
		writer.WriteAttributeString(ResourceStrings.Decode("", 57891), rule.Level.ToString());
		writer.WriteAttributeString(ResourceStrings.Decode("", 59875), rule.Text);
		if (rule.Description != null && rule.Description.Length > 0)
		{
			writer.WriteStartElement(ResourceStrings.Decode("", 58694));
			writer.WriteString(rule.Description);
			writer.WriteEndElement();
		}
		writer.WriteEndElement();
	}
}

using System;
using System.Xml;
using System.IO;
using Bytescout.Spreadsheet;

/// <summary>
/// Summary description for ExternalLinks.
/// </summary>
internal class ExternalLinkPart
{
	/// <summary>
	/// Relationship Type for External Reference
	/// </summary>
	public const string RelationshipExternalLink = 
		"http://schemas.openxmlformats.org/officeDocument/2006/relationships/externalLink";
	/// <summary>
	/// Loads an externalLink and appends to a spreadsheet's external links
	/// </summary>
	public static void ReadExternalLink(OpenXmlPackage Spreadsheet
		, string Path, Workbook WS)
	{
		RelationshipsPart reader = new RelationshipsPart(Spreadsheet, Path);
		System.IO.Stream	stream = Spreadsheet.GetPartStream(Path);
		if(stream == null)
			throw new OpenXMLParserException(string.Format(ResourceStrings.DecodeString("", 61601), Path));
		XmlTextReader xreader = new XmlTextReader(stream);
		xreader.XmlResolver = null;
		try
		{
			while(xreader.Read())
			{
				if(!xreader.IsStartElement())
					continue;
				string name = xreader.LocalName;
				if(name == ResourceStrings.DecodeString("", 58973))
					SheetSerializer2.ReadSheet(xreader, WS);
				else if(name == ResourceStrings.DecodeString("", 60514))
					ExternalLinkSerializer.ReadExternalLink(xreader, reader, WS);
				else if(name == ResourceStrings.DecodeString("", 57768))
					OleObjectSerializer.ReadOleObjects(xreader, reader, WS);
			}
		}
		finally
		{
			xreader.Close();
		}
	}
	/// <summary>
	/// Writes an external link part to the package and returns its path
	/// </summary>
	/// <param name="Types">content types of the package</param>
	/// <param name="xml">package xml writer</param>
	/// <param name="index">number of the external link</param>
	/// <param name="e">descriptor of the external link</param>
	public static string WriteSheetDrawing(ContentTypesPart Types, PackageXmlWriter xml, int index, Descriptor e)
	{
		string NewPath = string.Format(ResourceStrings.DecodeString("", 59980), index);
		RelationshipsPart links = null;
		xml.BeginEntry(NewPath);
		xml.WriteStartDocument(true);
		xml.WriteStartElement(ResourceStrings.DecodeString("", 63212), ResourceStrings.DecodeString("", 61952));
		if(e.Kind == CellKind2.External)
		{
			links = new RelationshipsPart(NewPath);
			ExternalLinkSerializer.WriteExternalLink(xml, e, links);
		}
		else if(e.Kind == CellKind2.OleLink)
		{
			if(e.Entries.Count > 0 && (e.GetEntry(0).Flags & 16) == 16)
			{
				links = new RelationshipsPart(NewPath);
				OleObjectSerializer.WriteOleObject(xml, e, links);
			}
			else
			{
				SheetSerializer2.WriteSheet(xml, e);
			}
		}
		xml.WriteEndElement();
		xml.WriteEndDocument();
		Types.AddOverride(NewPath, ResourceStrings.DecodeString("", 57397));
		if(links != null)
		{
			xml.BeginEntry(links.Uri);
			links.WriteTo(NewPath, xml.Writer);
		}
		return NewPath;
	}

	public ExternalLinkPart()
	{
	}
}

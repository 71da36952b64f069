/*
 * Reads one package part as soon as it is constructed and collects the cell addresses it lists.
 * Every element whose local name matches contributes an attribute value, parsed in A1 form into
 * Entries. A missing part throws OpenXMLParserException.
 */
using System.IO;
using System.Xml;

internal class SheetListReader
{
	#region fields

	private OpenXmlPackage package_;
	private CellAddressList entries_;
	private string partName;
	#endregion

	#region constructors
	public SheetListReader(OpenXmlPackage aPackage, string aPartName)
	{
		package_ = aPackage;
		partName = aPartName;
		ReadSheets();
	}
	#endregion

	#region interface
	internal CellAddressList Entries
	{
		get
		{
			return entries_;
		}
	}
	#endregion

	public void ReadSheets()
	{
		Stream fileStream = package_.GetPartStream(partName);
		if (fileStream == null)
			throw new Bytescout.Spreadsheet.OpenXMLParserException(string.Format(ResourceStrings.DecodeString("", 58478), partName));

		XmlTextReader reader = new XmlTextReader(fileStream);
		reader.XmlResolver = null;
		entries_ = new CellAddressList();
		try
		{
			while (reader.Read())
			{
				// Matching by local name ignores any prefix; elements without the attribute are
				// skipped.
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 63408))
				{
					string reference = reader.GetAttribute(ResourceStrings.DecodeString("", 57600));
					if (reference != null)
						entries_.Add(CellAddress.ParseA1(reference));
				}
			}
		}
		finally
		{
			// Closing in finally releases the reader even when reading or an address parse throws.
			reader.Close();
		}
	}
}

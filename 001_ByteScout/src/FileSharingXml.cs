using System.Globalization;
using System.Xml;

/// <summary>
/// The workbook's fileSharing element: the write reservation that the XLS reader takes from the
/// WRITEPROT and FILESHARING records (Workbook.ProtectionEnabled) and its password hash
/// (Workbook.ProtectionKey).
/// </summary>
internal class FileSharingXml
{
	public static void ReadAttributes(XmlReader reader, Workbook workbook)
	{
		while (reader.MoveToNextAttribute())
		{
			string name = reader.Name;
			if (name == "readOnlyRecommended")
			{
				workbook.ProtectionEnabled = ColorUtility.ParseYesNo(reader.Value);
			}
			else if (name == "reservationPassword")
			{
				workbook.ProtectionEnabled = true;
				workbook.ProtectionKey = ushort.Parse(reader.Value, NumberStyles.HexNumber);
			}
		}
		reader.MoveToElement();
	}

	public static void WriteElement(XmlWriter writer, Workbook workbook)
	{
		if (!workbook.ProtectionEnabled)
		{
			return;
		}
		writer.WriteStartElement("fileSharing");
		writer.WriteAttributeString("readOnlyRecommended", "1");
		if (workbook.ProtectionKey != 0)
		{
			writer.WriteAttributeString("reservationPassword", workbook.ProtectionKey.ToString("X4", CultureInfo.InvariantCulture));
		}
		writer.WriteEndElement();
	}
}

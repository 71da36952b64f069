/*
 * Keeps an ordered list of DefinedName objects. The list is built either from binary TextRecords,
 * one per record, or from the matching child elements of an XML container, and is written back as
 * one container element.
 */
using System.Collections;
using System.Xml;

internal class DefinedNameList
{
	private ArrayList _arrayList = new ArrayList();

	public DefinedNameList(TextRecordList records, StringList sheetNames)
	{
		for (int i = 0; i < records.Count; i++)
		{
			_arrayList.Add(new DefinedName(records[i], sheetNames));
		}
	}

	public DefinedNameList(XmlReader reader)
	{
		if (reader != null)
		{
			ReadDefinedNames(reader);
		}
	}

	public DefinedName GetDefinedName(int index)
	{
		return (DefinedName)_arrayList[index];
	}

	public int Count
	{
		get
		{
			return _arrayList.Count;
		}
	}

	public void WriteDefinedNames(XmlWriter writer)
	{
		// An empty list writes nothing, not even the container element.
		if (_arrayList.Count != 0)
		{
			writer.WriteStartElement(ResourceStrings.DecodeString("", 61177));
			for (int i = 0; i < _arrayList.Count; i++)
			{
				((DefinedName)_arrayList[i]).WriteTo(writer);
			}
			writer.WriteEndElement();
		}
	}

	private void ReadDefinedNames(XmlReader reader)
	{
		if (!reader.IsEmptyElement)
		{
			int depth = reader.Depth;
			// Reading stops at the end of input, or when the depth drops back to the container's
			// own, which is its end tag. Child elements with other names are passed over.
			while (reader.Read() && reader.Depth > depth)
			{
				if (reader.IsStartElement() && reader.LocalName == ResourceStrings.DecodeString("", 60829))
				{
					_arrayList.Add(new DefinedName(reader));
				}
			}
		}
	}
}

/*
 * Holds one defined name with an optional formula and an optional index, and moves it between
 * three forms: a TextRecord whose token payload becomes formula text through the sheet names, the
 * attributes of an XML element, and a new TextRecord that Resolve adds to a Descriptor. WriteTo
 * writes the same element shape that the XmlReader constructor reads. An index of -1 means none
 * and is not written.
 */
using System;
using System.Xml;

internal class DefinedName
{
	private string _name;
	private string _formula;
	private int _index = -1;

	public DefinedName(TextRecord record, StringList sheetNames)
	{
		_name = record.Text;

		if (record.Payload != null && record.Payload.Length != 0)
		{
			_formula = FormulaParser.TokensToFormula(record.Payload, sheetNames);
		}
		// The stored index is one below the record's Index. An Index of 3 gives 2, and an Index of
		// 0 gives -1, which WriteTo then leaves out.
		_index = record.Index - 1;
	}

	public DefinedName(XmlReader reader)
	{
		string nameString = reader.GetAttribute(ResourceStrings.DecodeString("", 58889));
		if (nameString != null && nameString.Length > 0)
		{
			_name = nameString;
		}
		else
		{
			// The name is required, so a missing or empty attribute stops parsing with an
			// OpenXMLParserException.
			throw new Bytescout.Spreadsheet.OpenXMLParserException(
				String.Format(StringTable.Text17, ResourceStrings.DecodeString("", 58889)));
		}

		string formulaString = reader.GetAttribute(ResourceStrings.DecodeString("", 59054));
		if (formulaString != null && formulaString.Length > 0)
		{
			_formula = formulaString;
		}

		string indexString = reader.GetAttribute(ResourceStrings.DecodeString("", 58997));
		if (indexString != null)
		{
			_index = int.Parse(indexString);
		}
	}

	public string Name
	{
		get
		{
			return _name;
		}
	}

	public string Formula
	{
		get
		{
			return _formula;
		}
	}

	public int Index
	{
		get
		{
			return _index;
		}
	}

	public void Resolve(Workbook workbook, Descriptor descriptor)
	{
		TextRecord record;

		if (_formula == null || _formula == "")
		{
			record = new TextRecord(_name);
		}
		else
		{
			byte[] data;

			// A formula that starts with '#' and ends with '!' is parsed as an external name token
			// against the descriptor's RawText, not as a reference.
			if (_formula[0] == '#' && _formula[_formula.Length - 1] == '!')
			{
				data = FormulaParser.ParseExternalNameToken(descriptor.RawText, _name, workbook).ToBytes();
			}
			else
			{
				string formula;
				// The descriptor's RawText, wrapped in two fixed strings, goes after the first
				// character. When the second character is an apostrophe, it goes after that
				// apostrophe instead. A one-character formula makes this index throw.
				if (_formula[1] == '\'')
				{
					formula = _formula.Insert(2, ResourceStrings.DecodeString("", 62011) + descriptor.RawText + ResourceStrings.DecodeString("", 57363));
				}
				else
				{
					formula = _formula.Insert(1, ResourceStrings.DecodeString("", 62011) + descriptor.RawText + ResourceStrings.DecodeString("", 57363));
				}
				data = FormulaParser.ParseReferenceToBytes(formula, workbook);
			}

			record = new TextRecord(_name, data, _index);
		}

		descriptor.AddEntry(record);
	}

	public void WriteTo(XmlWriter writer)
	{
		writer.WriteStartElement(ResourceStrings.DecodeString("", 61188));
		writer.WriteAttributeString(ResourceStrings.DecodeString("", 60682), _name);

		if (_formula != null && _formula != "")
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 60357), _formula);
		}

		if (_index > -1)
		{
			writer.WriteAttributeString(ResourceStrings.DecodeString("", 62678), _index.ToString());
		}

		writer.WriteEndElement();
	}
}

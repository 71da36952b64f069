using System.Globalization;
using System.Xml;

/// <summary>
/// The formula of a cell in a sheet part (the f element): its text, its type, the range it covers
/// (array and shared formulas) and the index of the shared formula it belongs to.
/// </summary>
internal class FormulaInfo
{
	private Color2 type = Color2.Normal;
	private string text;
	private string reference;
	private int sharedIndex = -1;

	public FormulaInfo()
	{
	}

	/// <summary>
	/// Reads the f element at the reader for the cell at cellReference. The first cell of a shared
	/// formula carries its text and range; they are kept in sharedFormulas under the formula's index
	/// with the cell's address, so that the other cells of the range can be resolved from them.
	/// </summary>
	public FormulaInfo(SharedFormulaTable sharedFormulas, XmlReader reader, string cellReference)
	{
		string value = reader.GetAttribute("t");
		if (value == "array")
			type = Color2.Array;
		else if (value == "dataTable")
			type = Color2.DataTable;
		else if (value == "shared")
			type = Color2.Shared;

		reference = reader.GetAttribute("ref");
		value = reader.GetAttribute("si");
		if (value != null)
			sharedIndex = int.Parse(value, CultureInfo.InvariantCulture);

		text = reader.IsEmptyElement ? string.Empty : reader.ReadString();

		if (type == Color2.Shared && sharedIndex >= 0 && reference != null && text.Length > 0 && !sharedFormulas.ContainsKey(sharedIndex))
			sharedFormulas.Add(sharedIndex, new ElementRef(text, reference, cellReference));
	}

	public Color2 Type
	{
		get { return type; }
		set { type = value; }
	}

	public string Text
	{
		get { return text; }
		set { text = value; }
	}

	public string Reference
	{
		get { return reference; }
		set { reference = value; }
	}

	public int SharedIndex
	{
		get { return sharedIndex; }
		set { sharedIndex = value; }
	}

	/// <summary>
	/// The text of shared formula sharedIndex as it reads in the cell at cellReference: the first
	/// cell's text with its relative references moved by the distance from that cell.
	/// </summary>
	public static string ResolveSharedFormula(SharedFormulaTable sharedFormulas, int sharedIndex, string cellReference)
	{
		if (!sharedFormulas.ContainsKey(sharedIndex))
			throw new Bytescout.Spreadsheet.SpreadsheetFormulaException(StringTable.Text20);

		ElementRef master = sharedFormulas[sharedIndex];
		int masterRow, masterColumn, row, column;
		ColorUtility.ParseCellReference(master.Third, out masterRow, out masterColumn);
		ColorUtility.ParseCellReference(cellReference, out row, out column);
		return FormulaParser.ShiftFormulaRefs(master.First, (uint)(row - masterRow), (uint)(column - masterColumn));
	}

	public void WriteXml(XmlWriter writer)
	{
		writer.WriteStartElement("f");
		if (type == Color2.Array)
			writer.WriteAttributeString("t", "array");
		else if (type == Color2.DataTable)
			writer.WriteAttributeString("t", "dataTable");
		else if (type == Color2.Shared)
			writer.WriteAttributeString("t", "shared");
		if (reference != null)
			writer.WriteAttributeString("ref", reference);
		if (sharedIndex >= 0)
			writer.WriteAttributeString("si", sharedIndex.ToString(CultureInfo.InvariantCulture));
		if (text != null)
			writer.WriteString(text);
		writer.WriteEndElement();
	}
}

using System;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Reads delimited text (CSV) into a worksheet: one row per record, one cell per field. Fields may
/// be quoted with '"'; a quoted field may hold delimiters and line breaks, and "" inside it stands
/// for one quote.
/// </summary>
internal class CsvImporter : IDisposable
{
	private const char Quote = '"';

	private TextReader reader;
	private string delimiter = ",";

	public CsvImporter(string fileName, Encoding encoding)
	{
		reader = new StreamReader(fileName, encoding, true);
	}

	public CsvImporter(Stream stream)
		: this(stream, Encoding.Default)
	{
	}

	public CsvImporter(Stream stream, Encoding encoding)
	{
		reader = new StreamReader(stream, encoding, true);
	}

	/// <summary>
	/// The field delimiter; an empty value keeps the comma.
	/// </summary>
	public string Delimiter
	{
		get { return delimiter; }
		set
		{
			if (!string.IsNullOrEmpty(value))
				delimiter = value;
		}
	}

	/// <summary>
	/// Builds a workbook with one worksheet that holds the text.
	/// </summary>
	/// <param name="owner">The document the workbook belongs to.</param>
	/// <param name="keepText">True stores every field as text; false stores the fields that read
	/// as numbers as numbers.</param>
	public Workbook Import(CacheEvents owner, bool keepText)
	{
		Workbook workbook = new Workbook(owner);
		Worksheet sheet = workbook.Sheets.Add("");
		LoadWorksheet(sheet, keepText);
		return workbook;
	}

	public void LoadWorksheet(Worksheet sheet, bool keepText)
	{
		int row = 0;
		string[] fields;
		while ((fields = ReadRecord()) != null)
		{
			for (int column = 0; column < fields.Length; column++)
			{
				string field = fields[column];
				if (field.Length == 0)
					continue;
				double number;
				if (!keepText && double.TryParse(field, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
					sheet.GetCell(row, column).Value = number;
				else
					sheet.GetCell(row, column).Value = field;
			}
			row++;
		}
	}

	/// <summary>
	/// Reads the fields of the next record, or returns null at the end of the text.
	/// </summary>
	private string[] ReadRecord()
	{
		if (reader.Peek() < 0)
			return null;

		System.Collections.Generic.List<string> fields = new System.Collections.Generic.List<string>();
		StringBuilder field = new StringBuilder();
		bool quoted = false;
		bool fieldStarted = false;
		while (true)
		{
			int next = reader.Read();
			if (next < 0)
				break;
			char ch = (char)next;
			if (quoted)
			{
				if (ch == Quote)
				{
					if (reader.Peek() == Quote)
					{
						reader.Read();
						field.Append(Quote);
					}
					else
					{
						quoted = false;
					}
				}
				else
				{
					field.Append(ch);
				}
				continue;
			}
			if (ch == Quote && !fieldStarted)
			{
				quoted = true;
				fieldStarted = true;
				continue;
			}
			if (ch == '\r' || ch == '\n')
			{
				if (ch == '\r' && reader.Peek() == '\n')
					reader.Read();
				break;
			}
			if (ch == delimiter[0] && MatchesDelimiter(field))
			{
				fields.Add(field.ToString());
				field.Length = 0;
				fieldStarted = false;
				continue;
			}
			field.Append(ch);
			fieldStarted = true;
		}
		fields.Add(field.ToString());
		return fields.ToArray();
	}

	// The first delimiter character has been read; a longer delimiter must follow in full, else
	// the characters read so far are field text.
	private bool MatchesDelimiter(StringBuilder field)
	{
		for (int i = 1; i < delimiter.Length; i++)
		{
			if (reader.Peek() != delimiter[i])
			{
				field.Append(delimiter, 0, i);
				return false;
			}
			reader.Read();
		}
		return true;
	}

	public void Dispose()
	{
		if (reader != null)
		{
			reader.Dispose();
			reader = null;
		}
	}
}

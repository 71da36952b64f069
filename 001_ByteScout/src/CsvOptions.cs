/// <summary>
/// How CsvWriter writes one row: the quotation and separator characters, the text that takes
/// the place of a line break inside a value (null keeps the break and quotes the value), and
/// whether the value of a row with a single column is always quoted (so that an empty or
/// blank one still stands as a record of its own).
/// </summary>
internal class CsvOptions
{
	public char Quotation = '"';

	public char Separator = ',';

	public string LineBreakReplacement;

	public bool QuoteSingleColumn;
}

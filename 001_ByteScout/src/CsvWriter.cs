using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// Writes rows of values as separated text (one CSV line, without the line end).
/// </summary>
internal static class CsvWriter
{
	/// <summary>
	/// Joins the values of row with options.Separator. Null values stay empty. Line breaks
	/// inside a value become options.LineBreakReplacement when it is given. A value that
	/// holds the separator, the quotation character or a line break is put in quotation
	/// characters, with those inside doubled; so is the value of a one-column row when
	/// options.QuoteSingleColumn is set.
	/// </summary>
	public static string ToSeparated(IList<object> row, CsvOptions options)
	{
		StringBuilder line = new StringBuilder();
		string quote = options.Quotation.ToString();
		for (int i = 0; i < row.Count; i++)
		{
			if (i > 0)
			{
				line.Append(options.Separator);
			}
			string value = Convert.ToString(row[i], CultureInfo.InvariantCulture) ?? "";
			if (options.LineBreakReplacement != null)
			{
				value = value.Replace("\r\n", options.LineBreakReplacement).Replace("\r", options.LineBreakReplacement).Replace("\n", options.LineBreakReplacement);
			}
			bool quoted = (options.QuoteSingleColumn && row.Count == 1) ||
				value.IndexOf(options.Separator) >= 0 || value.IndexOf(options.Quotation) >= 0 ||
				value.IndexOf('\r') >= 0 || value.IndexOf('\n') >= 0;
			if (quoted)
			{
				line.Append(quote).Append(value.Replace(quote, quote + quote)).Append(quote);
			}
			else
			{
				line.Append(value);
			}
		}
		return line.ToString();
	}
}

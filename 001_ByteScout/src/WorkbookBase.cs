/// <summary>
/// Workbook-wide flags kept from the file's global records (DATEMODE, COUNTRY, the drawing group)
/// so that they are written back as read.
/// </summary>
internal class WorkbookBase
{
	/// <summary>
	/// Dates count from 1904-01-01 instead of 1900-01-01 (the DATEMODE record).
	/// </summary>
	internal bool Date1904;

	/// <summary>
	/// The default country code of the COUNTRY record; 1 (United States) until a file sets another.
	/// </summary>
	internal ushort CountryDefault = 1;

	/// <summary>
	/// The workbook holds a drawing group record, so its sheets may hold drawings.
	/// </summary>
	internal bool HasDrawing;

	/// <summary>
	/// Cached formula results are not taken from the file; the formulas are calculated instead.
	/// </summary>
	internal bool IgnoreFormulaResults;
}

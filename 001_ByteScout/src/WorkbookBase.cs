/// <summary>
/// The workbook's interface (like the other *Base interfaces of the spreadsheet classes); the
/// workbook's members are called on Workbook itself, so it declares none.
/// </summary>
internal interface WorkbookBase
{
}

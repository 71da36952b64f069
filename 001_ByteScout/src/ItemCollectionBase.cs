/// <summary>
/// The worksheet collection's interface (like the other *Base interfaces of the spreadsheet
/// classes); its members are called on WorksheetCollection itself, so it declares none.
/// </summary>
internal interface ItemCollectionBase
{
}

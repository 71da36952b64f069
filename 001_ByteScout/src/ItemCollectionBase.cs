/// <summary>
/// Base of the spreadsheet's public item collections (WorksheetCollection); the collections hold
/// their own lists, so the base adds no members of its own.
/// </summary>
internal abstract class ItemCollectionBase
{
}

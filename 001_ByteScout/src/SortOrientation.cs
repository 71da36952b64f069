/// <summary>
/// Whether CellRange.Sort orders the rows of the range (by a key column) or its columns (by a key
/// row).
/// </summary>
internal enum SortOrientation
{
	Rows,
	Columns
}

/// <summary>
/// How the layout finds its columns (BlockLayout.GroupMode, set from the extractor's
/// ColumnDetectionMode). None is the default: one set of column edges for the whole page, from
/// content groups and borders, which needs the vector elements parsed. Grouped and GroupedRows take
/// the column edges of each group of boxes, Custom the edges given for each row, and Fixed the page's
/// column edges without gaps.
/// </summary>
internal enum Interpolation
{
	None,
	Grouped,
	GroupedRows,
	Custom,
	Fixed
}

/// <summary>
/// How the layout joins its rows (BlockLayout.RenderMode, from the extractor's LineGroupingMode).
/// </summary>
internal enum RotateMode
{
	None,
	GroupByRows,
	JoinOrphanedRows,
	JoinTextLinesIntoParagraphs
}

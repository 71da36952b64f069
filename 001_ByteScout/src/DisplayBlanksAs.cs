/// <summary>
/// How a chart shows empty cells (ChartModel.BlankCellDisplay): as gaps (the default), spanned by the
/// line, or as zero. The chart writer writes the name in lower case.
/// </summary>
internal enum DisplayBlanksAs
{
	Gap,
	Span,
	Zero
}

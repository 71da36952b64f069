/// <summary>
/// Eleven members valued 0 to 10; default(Position) is None.
/// </summary>
internal enum Position
{
	None,
	Both,
	FitPageHeight,
	RowOrColumn,
	FitPage,
	PrintRow,
	All,
	PageLevel,
	PrintColumn,
	PrintPageWidth,
	PrintColumnOnPage
}

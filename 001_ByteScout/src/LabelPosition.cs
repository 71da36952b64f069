/// <summary>
/// The members as their callers name them: ColorUtility.FormatListKind writes the first five (a
/// chart's ordering option), and OutsideEnd is where LayoutSettings places a label by default.
/// </summary>
internal enum LabelPosition
{
	Ascending,
	Descending,
	Alphabetical,
	Total,
	ByPosition,
	OutsideEnd
}

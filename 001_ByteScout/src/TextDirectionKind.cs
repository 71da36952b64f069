/// <summary>
/// How a category axis lays out its labels (CategoryAxis.Labels), as ColorUtility writes them.
/// </summary>
internal enum TextDirectionKind
{
	AutoPage,
	LayoutRow,
	LayoutColumn
}

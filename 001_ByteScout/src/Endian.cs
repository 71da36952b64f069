/// <summary>
/// Which text edges mark a column (BlockLayout.SnapMode, from the extractor's
/// ColumnDetectionByTextAlignment).
/// </summary>
internal enum Endian
{
	Left,
	Right,
	Both
}

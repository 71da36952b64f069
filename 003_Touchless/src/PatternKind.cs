/// <summary>
/// The PatternType entry of a pattern dictionary: 1 for a tiling pattern, 2 for a shading
/// pattern.
/// </summary>
internal enum PatternKind
{
	Tiling = 1,
	Shading = 2
}

/// <summary>
/// Paint type of a pattern; the value is written as the pattern's PaintType (1: the pattern brings its own colours).
/// </summary>
internal enum PatternPaintKind
{
	Additional = 1
}

/// <summary>
/// Class of an ICC profile (header bytes 12 to 15): display, input, output or colour space
/// conversion.
/// </summary>
internal enum FunctionKind
{
	Input,
	Display,
	Output,
	ColorSpace
}

/// <summary>
/// What an <see cref="ImageFileDialog"/> asks the user for.
/// </summary>
internal enum ScanMode
{
	OpenFile
}

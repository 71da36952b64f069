/// <summary>
/// Which files an <see cref="ImageFileDialog"/> lists.
/// </summary>
internal enum ResultFilterMode
{
	/// <summary>
	/// The image formats the program can read, and every file.
	/// </summary>
	Supported
}

/// <summary>
/// How a document is written: Plain leaves unfiltered streams as they are, Compressed deflates them.
/// </summary>
internal enum OutputMode
{
	Plain,
	Compressed
}

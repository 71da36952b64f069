/// <summary>
/// Whether the writer compresses the streams it writes.
/// </summary>
internal enum OutputMode
{
	Plain,
	Compressed
}

/// <summary>
/// How a document writes its streams: Normal keeps each stream's data and filters as they are,
/// Compressed deflates streams that carry no filter yet.
/// </summary>
internal enum DocumentRenderMode
{
	Normal,
	Compressed
}

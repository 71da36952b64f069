/// <summary>
/// Marks a resource that a content stream names (DocumentLoader: an ICC-based colour space, the
/// array of its family name and its profile stream).
/// </summary>
internal interface IContentResource
{
}

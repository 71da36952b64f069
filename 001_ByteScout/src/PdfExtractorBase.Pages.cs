/// <summary>
/// The page cache, which each extractor builds from the opened document in its own way.
/// </summary>
internal abstract partial class PdfExtractorBase
{
	internal abstract DisposableList<BlockLayout> Pages2 { get; }
}

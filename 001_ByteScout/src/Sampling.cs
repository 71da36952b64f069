/// <summary>
/// How recognised text is cached (BlockLayout.AppendMode, from the extractor's OCRCacheMode): None
/// recognises the whole page again when the area changes; Incremental keeps the recognised area while
/// the new one lies inside it.
/// </summary>
internal enum Sampling
{
	None,
	Incremental
}

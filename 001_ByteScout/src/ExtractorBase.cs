/// <summary>
/// Root of the extractor classes (PdfExtractorBase). Nothing in the library calls through it; the
/// extractor members live on PdfExtractorBase and its subclasses.
/// </summary>
internal abstract class ExtractorBase
{
}

/// <summary>
/// The extractor as a source of documents (opened from a file, a stream or a buffer). Nothing in
/// the library calls through this interface.
/// </summary>
internal interface IExtractionSource
{
}

/// <summary>
/// The extractor as the holder of the extracted results. Nothing in the library calls through
/// this interface.
/// </summary>
internal interface IExtractionResult
{
}

/// <summary>
/// The document options of an extractor; ITextExtractionOptions extends it. Nothing in the
/// library calls through this interface.
/// </summary>
internal interface IDocumentOptions
{
}

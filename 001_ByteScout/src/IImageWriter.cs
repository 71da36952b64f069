/// <summary>
/// A document that writes its pages as images (PdfDocument3 and its page exporter). Nothing in the
/// library calls through this interface.
/// </summary>
internal interface IImageWriter
{
}

/// <summary>
/// A document that exports its pages. Nothing in the library calls through this interface.
/// </summary>
internal interface IPageExporter
{
}

/// <summary>
/// An opened document of the renderer. Nothing in the library calls through this interface.
/// </summary>
internal interface IDocument
{
}

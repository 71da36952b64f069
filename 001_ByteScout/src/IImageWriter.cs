/// <summary>
/// The face of the document classes that write page images (PdfDocument3 and PageImageExporter
/// take it on). Nothing in the library calls through it, so it declares no members.
/// </summary>
internal interface IImageWriter
{
}

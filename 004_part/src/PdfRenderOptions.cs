/// <summary>
/// Whether an <see cref="ImageFileDialog"/> offers PDF documents, whose pages are rendered to
/// images before reading.
/// </summary>
internal enum PdfRenderOptions
{
	RenderAll
}

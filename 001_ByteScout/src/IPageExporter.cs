/// <summary>
/// The face of the page exporter (PageImageExporter: pages rendered to images, image files and
/// TIFF). Nothing in the library calls through it, so it declares no members.
/// </summary>
internal interface IPageExporter
{
}

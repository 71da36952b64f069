/// <summary>
/// Compression of an image added to a document: Flate (lossless) or JPEG.
/// </summary>
internal enum ImageCompression
{
	Flate,
	Jpeg
}

/// <summary>
/// How an ImageAsset stores its picture: Default keeps the samples LoadBitmap wrote, Jpeg
/// re-encodes the picture as JPEG (DCTDecode).
/// </summary>
internal enum ImageMode
{
	Default,
	Jpeg
}

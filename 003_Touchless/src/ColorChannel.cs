/// <summary>
/// A colour byte of a pixel in BitmapBuffer data, valued as its offset within the pixel: the
/// bytes are stored blue, green, red (and alpha for 32-bit pixels).
/// </summary>
internal enum ColorChannel
{
	Blue = 0,
	Green = 1,
	Red = 2,
	Alpha = 3
}

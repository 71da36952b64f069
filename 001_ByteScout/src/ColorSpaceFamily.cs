/// <summary>
/// The family of a special colour space a curve file names: ICC-based (RGB or CMYK), indexed
/// colour, pattern, or separation (one gray-like tint).
/// </summary>
internal enum ColorSpaceFamily
{
	RGBCMYK,
	Color,
	Pattern,
	Gray
}

/// <summary>
/// How a DitheredBitmap turns a picture into bits (plain or cached threshold, dithering
/// variants, smoothing, or data given ready), plus the Medium level a CodecBase starts with.
/// </summary>
internal enum ErrorLevel
{
	None,
	Threshold,
	Cached,
	CachedThreshold,
	ClusterDither,
	Diffusion,
	OrderedDither,
	RandomDither,
	Smoothed,
	Rotated,
	Precomputed,
	Medium
}

/// <summary>
/// Eleven members valued 0 to 10; default(SubToken) is Block.
/// </summary>
internal enum SubToken
{
	Block,
	FixedThreshold,
	Threshold,
	Diffusion,
	Dot,
	AdaptiveAlt,
	Adaptive,
	Smoothed,
	Standard,
	Rotated,
	Cached
}

/// <summary>
/// The TilingType a pattern writes: ConstantSpacing (1) keeps the cells evenly spaced, Normal (2)
/// keeps them undistorted.
/// </summary>
internal enum BlendKind
{
	ConstantSpacing = 1,
	Normal = 2
}

/// <summary>
/// Categories of a resource dictionary (see FileOptions).
/// </summary>
internal enum ResourceKind
{
	ColorSpace,
	ExtGState,
	Font,
	Pattern,
	Properties,
	Shading,
	XObject
}

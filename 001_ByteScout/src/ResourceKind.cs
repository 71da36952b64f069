/// <summary>
/// The categories of a resource dictionary (/Font, /XObject, /ColorSpace, /Pattern, /Shading,
/// /ExtGState, /Properties) under which a page or form names the resources its content uses.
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

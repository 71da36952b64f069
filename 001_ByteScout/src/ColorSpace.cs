/// <summary>
/// Kinds of a destination (read by AnnotationConverters.NameToColorSpace, written by LabelPlacement).
/// </summary>
internal enum ColorSpace
{
	PercentAnchor,
	Centered,
	TopOffset,
	LeftOffset,
	Bounds,
	NoPlacement,
	BottomOffset,
	RightOffset
}

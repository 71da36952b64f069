/// <summary>
/// The FunctionType of a PDF function: 0 sampled, 2 exponential interpolation.
/// </summary>
internal enum SegmentKind
{
	Sampled = 0,
	Exponential = 2
}

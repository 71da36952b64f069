/// <summary>
/// The FunctionType entry of a PDF function dictionary: 0 sampled, 2 exponential interpolation.
/// (003 has the same values as SegmentKind, but 001's own SegmentKind, the JBIG2 segment kinds,
/// hides that name here.)
/// </summary>
internal enum FunctionType
{
	Sampled = 0,
	Exponential = 2
}

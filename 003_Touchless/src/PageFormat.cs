/// <summary>
/// Standard paper sizes; PageSizing.GetPageSize gives their size in points.
/// </summary>
internal enum PageFormat
{
	A0,
	A1,
	A2,
	A3,
	A4,
	A5,
	A6,
	C4,
	B4,
	C3,
	B5,
	C5,
	C6,
	Legal,
	Letter,
	HalfLetter,
	GovernmentLegal,
	Executive,
	MonarchEnvelope
}

/// <summary>
/// Standard paper sizes (see PageSizes.GetPaperSize).
/// </summary>
internal enum PageSize
{
	Letter,
	Legal,
	Executive,
	Statement,
	Folio,
	A0,
	A1,
	A2,
	A3,
	A4,
	A5,
	A6,
	B4,
	B4Jis,
	B5,
	B5Jis,
	EnvelopeC6,
	EnvelopeDL,
	EnvelopeMonarch
}

/// <summary>
/// Mode read and written by WebResource.Mode.
/// </summary>
internal enum DocumentMode
{
	Undefined,
	Normal,
	Compatible,
	PDFX1999
}

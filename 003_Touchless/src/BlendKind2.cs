/// <summary>
/// Kind read and written by PdfEnumMapper (BlendKindToName, NameToBlendKind). Off is what a
/// missing or unknown value reads as.
/// </summary>
internal enum BlendKind2
{
	Off,
	ODi,
	OffO,
	OffOO,
	ODO,
	OIO
}

/// <summary>
/// Kind read and written by PdfEnumMapper (ColorSpaceKindToBytes, NamesToColorSpaceKind).
/// Invalid is what a missing or unknown value reads as.
/// </summary>
internal enum ColorSpaceKind
{
	Invalid,
	Dest,
	FitH,
	FitR,
	XYZ,
	Fit,
	FitBH
}

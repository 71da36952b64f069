/// <summary>
/// Names read and written by AnnotationConverters.StandardFontToName/NameToStandardFont.
/// </summary>
internal enum StandardFont
{
	Unknown,
	Butt,
	CCF,
	CCITTFax,
	CCITTFaxDecode,
	DCT,
	DCTDecode,
	DocMDP,
	DoubtUnfilteredStream,
	Fax,
	JPXDecode,
	Flate,
	FlateDecode,
	Identity,
	JBIG2
}

/// <summary>
/// A stream filter named in a /Filter entry. Unknown stands for any name that is not one of the
/// standard filters.
/// </summary>
internal enum FilterKind
{
	Unknown,
	Ascii85,
	AsciiHex,
	RunLength,
	Lzw,
	Flate,
	CcittFax,
	Jbig2,
	Dct,
	Jpx
}

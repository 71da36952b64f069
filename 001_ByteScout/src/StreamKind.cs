/// <summary>
/// Values read and written by AnnotationConverters.StreamKindToByteString/ByteStringsToStreamKind.
/// </summary>
internal enum StreamKind
{
	None,
	Default,
	Unknown,
	Peacock,
	NameZapfDingbats,
	Courier,
	Times,
	Symbol,
	Helvetica
}

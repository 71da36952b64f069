/// <summary>
/// Kind read and written by PdfEnumMapper (ModeKindToName, NameToModeKind). Unsupported is what
/// a missing or unknown value reads as.
/// </summary>
internal enum ModeKind
{
	Unsupported,
	Date,
	Geographic,
	Text,
	Time,
	Timestamp
}

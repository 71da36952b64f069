/// <summary>
/// Kind read and written by PdfEnumMapper (NameToQuaddingKind, QuaddingKindToName). None is
/// what a missing or unknown value reads as.
/// </summary>
internal enum EncryptionSettings
{
	None,
	Invert,
	Outline,
	Push,
	Toggle,
	Video
}

/// <summary>
/// Kind read and written by PdfEnumMapper (JustifyKindToName, NameToJustifyKind). Quiet is what
/// a missing or unknown value reads as.
/// </summary>
internal enum JustifyKind
{
	Quiet,
	Focus,
	Format,
	Google,
	Names
}

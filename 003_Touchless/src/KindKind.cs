/// <summary>
/// Kind read and written by PdfEnumMapper (NameToKindKind). Pulsated is what a missing or
/// unknown value reads as.
/// </summary>
internal enum KindKind
{
	Pulsated,
	BevelLighting,
	Texturisation,
	Shadow
}

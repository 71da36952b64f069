/// <summary>
/// Kind read and written by PdfEnumMapper (AnnotationTypeToName, NameToAnnotationType).
/// Description is what a missing or unknown value reads as.
/// </summary>
internal enum AnnotationType2
{
	Description,
	Alignment,
	Border,
	Color,
	Creator,
	Distance,
	Domain,
	Format,
	Granularity,
	Indentation,
	InkThickness,
	LineEnd,
	LineStart,
	LineThickness
}

/// <summary>
/// Category of a file record, mapped to and from its name by PdfEnumMapper; Unspecified stands
/// for a record with no name.
/// </summary>
internal enum FillKind
{
	Unspecified,
	Ellipse,
	Flood,
	Cloud,
	Rectangle,
	Sketch
}

/// <summary>
/// Kind read and written by PdfEnumMapper (LineEndingStyleToName, NameToLineEndingStyle). None
/// is what a missing or unknown value reads as.
/// </summary>
internal enum LineEndingStyle
{
	None,
	Butt,
	Circle,
	ClosedArrow,
	Diamond,
	OpenArrow,
	RClosedArrow,
	ROpenArrow,
	Slash,
	Square
}

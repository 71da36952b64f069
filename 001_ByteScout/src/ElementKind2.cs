/// <summary>
/// Kinds of the elements placed on a page (see LayoutElement.Appearance).
/// </summary>
internal enum ElementKind2
{
	None,
	Text,
	text,
	TextBox,
	FreeText,
	Line,
	Polyline,
	Polygon,
	Shape,
	Ellipse,
	Triangle,
	Diamond,
	RoundedRectangle,
	pdfPath,
	Image,
	IMAGE,
	Sound,
	Source,
	Signature,
	Widget,
	TextField,
	CheckBox,
	RadioButton,
	ComboBox,
	ListBox
}

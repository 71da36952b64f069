/// <summary>
/// What a text segment stands for (TextSegment.ControlKind). Plain content text is the default;
/// form-field widgets take the kind BuildFieldWidgets was given; text recognised by OCR is
/// ImageText: its box runs from the start to the end matrix, it is not widened by the font scale,
/// and its space width is the average of its advances. Option9 was set to 9 explicitly, which
/// matches its position.
/// </summary>
internal enum Step
{
	Text,
	Image,
	ImageText,
	TextBox,
	CheckBox,
	RadioButton,
	PushButton,
	ComboBox,
	ListBox,
	Signature = 9
}

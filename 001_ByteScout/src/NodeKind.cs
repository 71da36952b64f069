/// <summary>
/// Kind of a ValueSource node: Text is a part between the open and close delimiters (a TextNode),
/// Tag a part outside them (a TextOverride).
/// </summary>
internal enum NodeKind
{
	Text = 0,
	Tag = 1,
}

/// <summary>
/// Icon names read and written by AnnotationConverters.BlendModeToName/NameToBlendMode.
/// </summary>
internal enum BlendMode
{
	Note,
	Arrow,
	Charts,
	Circle,
	Cross,
	Document,
	Graph,
	Help,
	Insert,
	Key,
	NewParagraph,
	Paragraph,
	Star,
	Tick
}

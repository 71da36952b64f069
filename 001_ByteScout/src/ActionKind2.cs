/// <summary>
/// Kinds of the nodes of the document tree (catalog entries and actions), see their Kind property.
/// </summary>
internal enum ActionKind2
{
	Catalog,
	Pages,
	Outlines,
	Metadata,
	OutputIntents,
	ExtensionDictionary,
	Container,
	GoTo,
	GoToRemote,
	GoToEmbedded,
	Launch,
	Movie,
	Hide,
	Named,
	ImportData,
	JavaScript,
	RefreshTable,
	Resize
}

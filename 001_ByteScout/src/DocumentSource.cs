/// <summary>
/// The specification of a file given by its name (for a launch, go-to-remote or import action).
/// </summary>
internal class DocumentSource : DocumentStore
{
	public DocumentSource(string name)
	{
		Name = name;
		FileName = name;
	}
}

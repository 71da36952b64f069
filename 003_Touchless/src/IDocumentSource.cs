/// <summary>
/// An ICC-based colour space source: the colour space name and the number of colour
/// components the profile declares.
/// </summary>
internal interface IDocumentSource
{
	string Name { get; }

	int ComponentCount { get; }
}

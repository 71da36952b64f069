/// <summary>
/// Page orientation used with a paper size.
/// </summary>
internal enum ScaleMode
{
	Portrait,
	Landscape
}

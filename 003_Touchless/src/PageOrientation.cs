/// <summary>
/// Page orientation: Landscape swaps a format's width and height.
/// </summary>
internal enum PageOrientation
{
	Portrait,
	Landscape
}

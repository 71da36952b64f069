/// <summary>
/// How FreeType loads glyphs for rendering (FontRenderSettings.LoadMode): Antialias with light
/// hinting (the default), CleartypeHorizontal with full hinting (stronger), None as a monochrome
/// bitmap with no smoothing.
/// </summary>
internal enum SegmentMode
{
	Antialias,
	CleartypeHorizontal,
	None
}

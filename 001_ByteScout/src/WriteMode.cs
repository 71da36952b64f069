/// <summary>
/// Rendering quality of text, vectors and images (the page renderer's RulesA/B/C, from
/// GraphicsTransformationQuality).
/// </summary>
internal enum WriteMode
{
	HighQuality,
	HighSpeed
}

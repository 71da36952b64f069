/// <summary>
/// Intersecting is 0 and Contained is 1; default(ScaleQuality) is Intersecting.
/// </summary>
internal enum ScaleQuality
{
	Intersecting,
	Contained
}

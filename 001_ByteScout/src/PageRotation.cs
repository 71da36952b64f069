/// <summary>
/// Rotation of a page (its /Rotate entry).
/// </summary>
internal enum PageRotation
{
	Rotate0,
	Rotate90,
	Rotate180,
	Rotate270
}

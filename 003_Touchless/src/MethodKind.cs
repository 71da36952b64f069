/// <summary>
/// Data colour space of an ICC profile (header bytes 16 to 19).
/// </summary>
internal enum MethodKind
{
	Gray,
	Rgb,
	Cmyk,
	Lab
}

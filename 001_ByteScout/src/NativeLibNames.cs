/// <summary>
/// Native library base names for Leptonica and Tesseract, which differ from the names in
/// LibVersions.
/// </summary>
internal static class NativeLibNames
{
	public const string Leptonica = "liblept174";

	public const string Tesseract = "libtesseract305";
}

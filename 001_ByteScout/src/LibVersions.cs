/// <summary>
/// Base names of the Leptonica and Tesseract native libraries, with a major and minor version pair
/// of 1 and 0.
/// </summary>
internal static class LibVersions
{
	public const string LeptonicaName = "liblept1780";

	public const string TesseractName = "libtesseract410";

	public const int MajorVersion = 1;

	public const int MinorVersion = 0;
}

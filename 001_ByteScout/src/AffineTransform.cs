/// <summary>
/// How the cells of a tiling pattern are laid on the device, written into the pattern dictionary
/// as its number: ConstantSpacing is the PDF tiling type 1, NotForeground 2.
/// </summary>
internal enum AffineTransform
{
	ConstantSpacing = 1,
	NotForeground = 2
}

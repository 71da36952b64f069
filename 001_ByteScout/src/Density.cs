/// <summary>
/// A picture's colour mode (ChartImage.LineStyle), in the order of the Office picture colour types:
/// Automatic (1, the default), Grayscale, BlackAndWhite, Washout (4) and Custom (5, set when the
/// brightness or contrast leaves 0.5).
/// </summary>
internal enum Density : byte
{
	Automatic = 1,
	Grayscale,
	BlackAndWhite,
	Washout,
	Custom
}

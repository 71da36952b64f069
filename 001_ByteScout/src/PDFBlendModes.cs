namespace PDFCore.Rendering
{
	/// <summary>
	/// Blend modes of the graphics state; the member names are the PDF names of the /BM entry
	/// (PageContentReader parses them by name).
	/// </summary>
	internal enum PDFBlendModes
	{
		Normal,
		Compatible,
		Multiply,
		Screen,
		Overlay,
		Darken,
		Lighten,
		ColorDodge,
		ColorBurn,
		HardLight,
		SoftLight,
		Difference,
		Exclusion,
		Hue,
		Saturation,
		Color,
		Luminosity
	}
}

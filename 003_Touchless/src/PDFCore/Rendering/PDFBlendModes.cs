namespace PDFCore.Rendering
{
	/// <summary>
	/// The blend modes of the PDF specification; the names are those of the BM entry of a graphics
	/// state, so a name read from a file parses straight into a member.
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

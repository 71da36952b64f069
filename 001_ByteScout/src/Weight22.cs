/// <summary>
/// A gradient's colour type (Shape2.Alignment): LineFillType (1) is the one-colour gradient that
/// Shape2.Apply sets with its darkness, ArrowFillType (2) the two-colour gradient, then the preset
/// and multi-colour gradients.
/// </summary>
internal enum Weight22 : byte
{
	LineFillType = 1,
	ArrowFillType,
	Option3,
	Option4
}

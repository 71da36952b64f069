/// <summary>
/// How a drawing anchor is written: between two cells, from one cell with a size, or at an
/// absolute position.
/// </summary>
internal enum Edge2
{
	TwoCell,
	OneCell,
	Absolute
}

/// <summary>
/// Mode of a pattern colour space; MatrixCurveKind writes the value as TilingType.
/// </summary>
internal enum CapStyle
{
	NoTiling = 1,
	Uncolored = 2
}

/// <summary>
/// Fill rules of a path.
/// </summary>
internal enum FillMode3
{
	NonZero,
	EvenOdd
}

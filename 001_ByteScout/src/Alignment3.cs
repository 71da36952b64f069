/// <summary>
/// Quadding of a form field (the /Q entry: 0 left, 1 centre, 2 right).
/// </summary>
internal enum Alignment3
{
	Left,
	Center,
	Right
}

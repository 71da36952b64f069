/// <summary>
/// Left is 0 and Right is 1; default(Pair) is Left.
/// </summary>
internal enum Pair
{
	Left,
	Right
}

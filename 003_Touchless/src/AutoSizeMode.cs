/// <summary>
/// Text alignment of a field, the Q entry: 0 is Left, 1 Center, 2 Right; any other value reads
/// as Left.
/// </summary>
internal enum AutoSizeMode
{
	Left,
	Center,
	Right
}

/// <summary>
/// Byte-backed and starting at 1, so default(Scale2), which is 0, names no member.
/// </summary>
internal enum Scale2 : byte
{
	MoveAndSize = 1,
	Move,
	FreeFloating
}

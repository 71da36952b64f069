/// <summary>
/// Byte-backed, with values 0 to 2; default(Fill2) is Expand.
/// </summary>
internal enum Fill2 : byte
{
	Expand,
	Reject,
	Option2
}

/// <summary>
/// Backed by ushort; None is 0, so default(Marker) is None.
/// </summary>
internal enum Marker : ushort
{
	None,
	Option1
}

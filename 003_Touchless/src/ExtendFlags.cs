/// <summary>
/// The PaintType a pattern writes: Start (1) paints with the pattern's own colours, Uncolored (2)
/// takes the colour from where the pattern is used.
/// </summary>
internal enum ExtendFlags
{
	Start = 1,
	Uncolored = 2
}

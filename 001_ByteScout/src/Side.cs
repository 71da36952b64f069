/// <summary>
/// The side of a text block on which a neighbour is looked for (see ColumnLayout.FindNeighbor).
/// </summary>
internal enum Side
{
	Top,
	Bottom,
	Left,
	Right
}

/// <summary>
/// An integer X and Y position with a float Width and Height.
/// </summary>
internal struct Rect
{
	public int X;

	public int Y;

	public float Width;

	public float Height;
}

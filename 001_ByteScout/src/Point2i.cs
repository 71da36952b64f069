/// <summary>
/// A mutable integer point; default(Point2i) is (0, 0).
/// </summary>
internal struct Point2i
{
	public int X;

	public int Y;
}

/// <summary>
/// A located symbol: its four corners, the values decoded from it and a score for how sure the
/// read is. Drawn as an outline the corners go BottomLeft, BottomRight, TopRight, TopLeft.
/// </summary>
internal class Contour
{
	public FloatPoint BottomLeft;

	public FloatPoint BottomRight;

	public FloatPoint TopLeft;

	public FloatPoint TopRight;

	/// <summary>
	/// The decoded data, or null while nothing has been decoded.
	/// </summary>
	public Value[] Values;

	public float Score;

	/// <summary>
	/// Set by a detector that runs several passes, to tell the contours of one pass from another.
	/// </summary>
	public bool Marked;

	public Contour()
	{
	}

	public Contour(FloatPoint bottomLeft, FloatPoint bottomRight, FloatPoint topLeft, FloatPoint topRight)
	{
		this.BottomLeft = bottomLeft;
		this.BottomRight = bottomRight;
		this.TopLeft = topLeft;
		this.TopRight = topRight;
	}

	/// <summary>
	/// True when the point lies inside the quadrilateral or on its edges; the corners may run
	/// either way round.
	/// </summary>
	public bool Contains(OptionalPoint point)
	{
		FloatPoint[] corners = new FloatPoint[] { this.BottomLeft, this.BottomRight, this.TopRight, this.TopLeft };
		bool hasPositive = false;
		bool hasNegative = false;
		for (int i = 0; i < 4; i++)
		{
			FloatPoint a = corners[i];
			FloatPoint b = corners[(i + 1) % 4];
			float cross = (b.X - a.X) * (point.Y - a.Y) - (b.Y - a.Y) * (point.X - a.X);
			if (cross > 0f)
			{
				hasPositive = true;
			}
			else if (cross < 0f)
			{
				hasNegative = true;
			}
		}
		return !(hasPositive && hasNegative);
	}
}

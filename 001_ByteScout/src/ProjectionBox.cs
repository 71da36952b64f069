using System;
using System.Drawing;

/// <summary>
/// A rectangle laid along a text line: it runs from the centre of the first character to the
/// centre of the last, half a character step longer at each end, and is one step high, centred
/// on the line. Points are projected onto its length, and box coordinates (along, across) in
/// pixels are turned back into image points, so a slanted line can be copied out straight.
/// </summary>
internal class ProjectionBox
{
	private FloatPoint origin;
	private Direction2 along;
	private Direction2 across;
	private FloatPoint corner;
	private float length;
	private float span;

	/// <summary>
	/// origin is the first character's centre, axis runs from it to the last character's centre,
	/// step is the character step (the box's height and the margin added at each end).
	/// </summary>
	public ProjectionBox(GridPoint origin, Offset axis, float step)
	{
		this.origin = origin;
		Direction2 direction = axis;
		float axisLength = direction.Length;
		along = axisLength > 0f ? direction / axisLength : new Direction2(1f, 0f);
		// A quarter turn of (1, 0) gives (0, 1): across points down the image for a line read left
		// to right.
		across = new Direction2(-along.Y, along.X);
		span = step;
		length = axisLength + step;
		corner = this.origin - along * (step / 2f) - across * (step / 2f);
	}

	/// <summary>
	/// Widens [low, high] to take in the point's position along the line, measured from the first
	/// centre: high takes the largest position, low the smallest, so start with high at
	/// float.MinValue and low at float.MaxValue; high - low is then the extent of the points.
	/// </summary>
	public void Project(GridPoint point, ref float high, ref float low)
	{
		float position = ((FloatPoint)point - origin) * along;
		if (position > high)
			high = position;
		if (position < low)
			low = position;
	}

	/// <summary>
	/// The box's height across the line, in pixels.
	/// </summary>
	public float GetAcrossSpan()
	{
		return span;
	}

	/// <summary>
	/// The outline for a result: top left, bottom left, bottom right, top right and top left again.
	/// </summary>
	public Point[] GetCornerPoints()
	{
		Point topLeft = (Point)GetCorner(0f, 0f);
		return new Point[]
		{
			topLeft,
			(Point)GetCorner(0f, span),
			(Point)GetCorner(length, span),
			(Point)GetCorner(length, 0f),
			topLeft
		};
	}

	/// <summary>
	/// The box in its own coordinates: placed at its top left corner in the image, as wide as the
	/// box is long and as high as its span, rounded up to whole pixels. A straight copy of the line
	/// is this size.
	/// </summary>
	public Rectangle GetBoundingRect()
	{
		return new Rectangle((int)Math.Round(corner.X), (int)Math.Round(corner.Y), (int)Math.Ceiling(length), (int)Math.Ceiling(span));
	}

	/// <summary>
	/// The image point that lies x pixels along the box and y pixels across it from its top left
	/// corner.
	/// </summary>
	public FloatPoint GetCorner(float x, float y)
	{
		return corner + along * x + across * y;
	}
}

/// <summary>
/// Computes the axis-aligned box around a decode result's points and tests points and other results
/// against it. Contains is inclusive on all four edges, and Overlaps is true when at least one of
/// the other result's points lies inside this box, so it is not symmetric. A result with no points
/// leaves min above max, so nothing is contained.
/// </summary>
internal class BoundingBox3
{
	private int minX;

	private int minY;

	private int maxX;

	private int maxY;

	private DecodeResult source = null;

	public DecodeResult Source => source;

	public BoundingBox3(DecodeResult result)
	{
		source = result;
		minX = (minY = int.MaxValue);
		maxX = (maxY = 0);
		System.Drawing.Point[] points = result.Points;
		foreach (System.Drawing.Point point in points)
		{
			if (point.X < minX)
			{
				minX = point.X;
			}
			if (point.X > maxX)
			{
				maxX = point.X;
			}
			if (point.Y < minY)
			{
				minY = point.Y;
			}
			if (point.Y > maxY)
			{
				maxY = point.Y;
			}
		}
	}

	public bool Contains(System.Drawing.Point point)
	{
		if (point.X >= minX && point.X <= maxX && point.Y >= minY)
		{
			if (point.Y <= maxY)
			{
				return true;
			}
		}
		return false;
	}

	public bool Overlaps(BoundingBox3 other)
	{
		int num = 0;
		System.Drawing.Point[] points = other.source.Points;
		foreach (System.Drawing.Point point in points)
		{
			if (Contains(point))
			{
				num++;
			}
		}
		return num > 0;
	}
}

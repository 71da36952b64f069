/// <summary>
/// Has an int width and height, Contains and Overlaps tests for a GridPoint, and an Intersect that
/// returns floats for a pair of points.
/// </summary>
internal interface IRegionSet
{
	int Width
	{
		get;
	}

	int Height
	{
		get;
	}

	bool Contains(GridPoint point);

	bool Overlaps(GridPoint point);

	float[] Intersect(GridPoint start, GridPoint end);
}

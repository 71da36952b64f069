internal interface IRegionSet
{
	int LeftIndex
	{
		get;
	}

	int RightIndex
	{
		get;
	}

	bool Contains(GridPoint point);

	bool Overlaps(GridPoint point);

	float[] Intersect(GridPoint start, GridPoint end);
}

/// <summary>
/// Read-write drawing properties: a colour, a Pattern, a Cap of type Joint, a double width and a
/// closed flag.
/// </summary>
internal interface IGeometry
{
	System.Drawing.Color Color
	{
		get;
		set;
	}

	Pattern Pattern
	{
		get;
		set;
	}

	Joint Cap
	{
		get;
		set;
	}

	double Width
	{
		get;
		set;
	}

	bool IsClosed
	{
		get;
		set;
	}
}

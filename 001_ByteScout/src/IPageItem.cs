/// <summary>
/// A placed item with an Image; left, top, right and bottom edges; rotation, zoom and scale; a
/// label; lock, hidden and selected flags; four margins; and X and Y offsets. Several properties
/// have types that differ from their names: Anchor is a Density, Layer a Scale2, Alignment a
/// SeriesFormat and Border a Shape2. Move takes an amount and a relative flag, and Resize takes a
/// factor and a keep-aspect flag.
/// </summary>
internal interface IPageItem
{
	System.Drawing.Image Image
	{
		get;
	}

	int Left
	{
		get;
		set;
	}

	int Top
	{
		get;
		set;
	}

	int Right
	{
		get;
		set;
	}

	int Bottom
	{
		get;
		set;
	}

	int Rotation
	{
		get;
		set;
	}

	int Zoom
	{
		get;
		set;
	}

	double Scale
	{
		get;
		set;
	}

	string Label
	{
		get;
		set;
	}

	Scale2 Layer
	{
		get;
		set;
	}

	bool IsLocked
	{
		get;
		set;
	}

	bool IsHidden
	{
		get;
		set;
	}

	double MarginLeft
	{
		get;
		set;
	}

	double MarginTop
	{
		get;
		set;
	}

	double MarginRight
	{
		get;
		set;
	}

	double MarginBottom
	{
		get;
		set;
	}

	double OffsetX
	{
		get;
		set;
	}

	double OffsetY
	{
		get;
		set;
	}

	Density Anchor
	{
		get;
		set;
	}

	bool IsSelected
	{
		get;
		set;
	}

	SeriesFormat Alignment
	{
		get;
		set;
	}

	Shape2 Border
	{
		get;
		set;
	}

	void Move(double amount, bool relative);

	void Resize(double factor, bool keepAspect);
}

/// <summary>
/// Fill, Stroke, Opacity and IsVisible can be set directly; Pattern, Weight, Kind and Index are
/// get-only. Apply and Remove take a Thickness and an index, Apply also takes a double value, and
/// Reset takes no arguments.
/// </summary>
internal interface IStroke
{
	System.Drawing.Color Fill
	{
		get;
		set;
	}

	System.Drawing.Color Stroke
	{
		get;
		set;
	}

	Weight22 Pattern
	{
		get;
	}

	double Weight
	{
		get;
	}

	Thickness Kind
	{
		get;
	}

	int Index
	{
		get;
	}

	double Opacity
	{
		get;
		set;
	}

	bool IsVisible
	{
		get;
		set;
	}

	void Apply(Thickness thickness, int index, double value);

	void Remove(Thickness thickness, int index);

	void Reset();
}

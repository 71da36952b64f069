/// <summary>
/// Start takes either a whole BitRow or a region of it given by x, y, width and height; the target
/// then exposes a Candidate2 canvas, an IsExact flag and start, mid and end indices.
/// </summary>
internal interface IDrawTarget
{
	void Start(BitRow row);

	void Start(BitRow row, int x, int y, int width, int height);

	Candidate2 GetCanvas();

	bool IsExact
	{
		get;
	}

	int StartIndex
	{
		get;
	}

	int EndIndex
	{
		get;
	}

	int MidIndex
	{
		get;
	}
}

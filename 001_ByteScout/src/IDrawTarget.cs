internal interface IDrawTarget
{
	void Start(BitRow row);

	void Start(BitRow row, int x, int y, int width, int height);

	Candidate2 GetCanvas();

	bool IsDirty
	{
		get;
	}

	int Rows
	{
		get;
	}

	int Columns
	{
		get;
	}

	int Depth
	{
		get;
	}
}

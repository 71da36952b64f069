/// <summary>
/// An indexed, counted and enumerable set of ChartImage objects. The Add overloads take a picture
/// file name and place it by top row and left column (with an optional width and height, or with a
/// bottom-right cell), or by left and top position as int or double values. Each overload returns a
/// ChartImage.
/// </summary>
internal interface IItemCollection : System.Collections.IEnumerable
{
	[System.Runtime.CompilerServices.IndexerName("Item")]
	ChartImage this[int index]
	{
		get;
	}

	int Count
	{
		get;
	}

	ChartImage Add(int topRow, int leftColumn, string ImageFileName);

	ChartImage Add(int topRow, int leftColumn, string ImageFileName, int width, int height);

	ChartImage AddFromCellsFile(int topRow, int leftColumn, int bottomRow, int rightColumn, string imageFileName);

	ChartImage Add(string ImageFileName, int left, int top);

	ChartImage Add(string ImageFileName, int left, int top, int width, int height);

	ChartImage Add(double left, double top, string ImageFileName);

	ChartImage AddFromFileScaled(string imageFileName, double left, double top, double width, double height);
}

/// <summary>
/// A disposable source that gives its width and height, a System.Drawing bitmap, the pixel bytes of
/// one row through GetPixels, and a Clone.
/// </summary>
internal interface IBitmapSource : System.IDisposable
{
	int Width
	{
		get;
	}

	int Height
	{
		get;
	}

	System.Drawing.Bitmap Image
	{
		get;
	}

	byte[] GetPixels(int row);

	IBitmapSource Clone();
}

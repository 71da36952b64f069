/// <summary>
/// A disposable resource that opens named streams as IDisposable, offers a Tesseract4Page to
/// TryAccept and reports a Count.
/// </summary>
internal interface IResource : System.IDisposable
{
	System.IDisposable OpenStream(string name);

	bool TryAccept(Tesseract4Page page);

	int Count
	{
		get;
	}
}

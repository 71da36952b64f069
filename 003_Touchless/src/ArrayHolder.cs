/// <summary>
/// Wraps a PdfArray, creating an empty one when none is supplied.
/// </summary>
internal class ArrayHolder
{
	private readonly PdfArray items;

	internal PdfArray Array { get { return items; } }

	internal ArrayHolder()
	{
		items = new PdfArray();
	}

	internal ArrayHolder(PdfArray items)
	{
		this.items = items;
	}
}

using System;

/// <summary>
/// The name a PdfCanvas passes with its ContentAdded event.
/// </summary>
internal class ChangeArgs : EventArgs
{
	private readonly PdfName name;

	public PdfName Name
	{
		get
		{
			return this.name;
		}
	}

	public ChangeArgs(PdfName name)
	{
		this.name = name;
	}
}

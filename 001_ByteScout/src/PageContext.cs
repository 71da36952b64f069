/*
 * Mutable holder for a page's dictionary, location and text.
 */
using System.Collections.Generic;

internal class PageContext
{
	public PdfDictionary Dictionary;
	public ObjectRef Location = new ObjectRef(-1, 0);
	public string Text = "";
	#region .ctor
	public PageContext()
	{
	}
	#endregion
}

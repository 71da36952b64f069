using System.Windows.Forms;
using System.Drawing;

/// <summary>
/// Reads an enhanced metafile when constructed and exposes the ImageContent built from it.
/// </summary>
class MetafileLoader
{
	private readonly MetafileReader reader;

	internal ImageContent Size
	{
		get
		{
			return this.reader.Size;
		}
	}

	public MetafileLoader(string path)
	{
		this.reader = new MetafileReader(path);
	}
}

using System.IO;

/// <summary>
/// A drawing surface that writes content stream operators into Content and registers the
/// resources they name (fonts, images, patterns...) in Resources; pages, form XObjects and
/// patterns each have one. Width and Height give the size of the surface in points.
/// </summary>
internal class PdfGraphics
{
	private readonly MemoryStream content;

	private readonly ExportProfile resources;

	private readonly float width;

	private readonly float height;

	/// <summary>
	/// A surface with an empty content stream and resources of its own.
	/// </summary>
	public PdfGraphics(float width, float height) : this(new MemoryStream(), new ExportProfile(), width, height)
	{
	}

	/// <summary>
	/// A surface that appends to the given content and registers into the given resources.
	/// </summary>
	public PdfGraphics(MemoryStream content, ExportProfile resources, float width, float height)
	{
		this.content = content;
		this.resources = resources;
		this.width = width;
		this.height = height;
	}

	public MemoryStream Content
	{
		get
		{
			return this.content;
		}
	}

	public ExportProfile Resources
	{
		get
		{
			return this.resources;
		}
	}

	public float Width
	{
		get
		{
			return this.width;
		}
	}

	public float Height
	{
		get
		{
			return this.height;
		}
	}
}

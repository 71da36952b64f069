using System.IO;

/// <summary>
/// One part of an OpenXML package: its name, content type and content.
/// </summary>
internal class PackagePart
{
	private string name;
	private string contentType;
	private Stream stream;

	public PackagePart(string name, string contentType, Stream stream)
	{
		this.name = name;
		this.contentType = contentType ?? string.Empty;
		this.stream = stream;
	}

	public string Name
	{
		get { return name; }
	}

	public string ContentType
	{
		get { return contentType; }
	}

	public Stream Stream
	{
		get { return stream; }
	}
}

using System.Collections.Generic;

/// <summary>
/// The media parts (pictures and embedded objects) of an OpenXML package that the workbook keeps
/// as read (Workbook.Encryptor), so that they can be written back.
/// </summary>
internal class FileEncryptor
{
	private List<PackagePart> parts = new List<PackagePart>();

	public PackagePart this[int index]
	{
		get { return parts[index]; }
	}

	public int Count
	{
		get { return parts.Count; }
	}

	public void Add(PackagePart part)
	{
		parts.Add(part);
	}
}

using System.IO;

/// <summary>
/// Builds the default names of the files the program writes beside an image.
/// </summary>
internal static class FileNameHelper
{
	/// <summary>
	/// The name of the image file without its extension, followed by the given suffix.
	/// </summary>
	public static string Build(string fileName, string suffix)
	{
		return Path.GetFileNameWithoutExtension(fileName) + suffix;
	}
}

using System;

/// <summary>
/// Thrown when an image file (or one of its pages) cannot be read as an image.
/// </summary>
internal class ImageLoadException : Exception
{
	public ImageLoadException(string message, Exception innerException)
		: base(message, innerException)
	{
	}
}

using System;

/// <summary>
/// Thrown when a colour does not have as many components as the colour space it is used with.
/// </summary>
internal class ColorSpaceMismatchException : ArgumentException
{
	public ColorSpaceMismatchException()
	{
	}
}

using System;

/// <summary>
/// Thrown when an image file or bitmap is of a kind or pixel format that the image readers cannot
/// turn into a PDF image, and when a sound file is of no kind the sound reader knows.
/// </summary>
internal class UnsupportedFormatException : Exception
{
}

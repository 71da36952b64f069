using System;

/// <summary>
/// Thrown when a PDF document or one of its objects cannot be read.
/// </summary>
internal class LoadException : Exception
{
}

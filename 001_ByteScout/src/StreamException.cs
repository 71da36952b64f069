using System;

/// <summary>
/// Thrown when the data of a stream object cannot be read or decoded.
/// </summary>
internal class StreamException : Exception
{
}

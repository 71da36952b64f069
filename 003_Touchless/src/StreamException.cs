using System;

/// <summary>
/// Thrown for a stream or buffer argument that cannot be used, such as a null one.
/// </summary>
internal class StreamException : Exception
{
	public StreamException(string message) : base(message)
	{
	}
}

using System;

/// <summary>
/// Thrown when a stream is encoded with a filter that is not decoded here.
/// </summary>
internal class UnsupportedFilterException : Exception
{
	public UnsupportedFilterException(string message)
		: base(message)
	{
	}
}
